using System;

namespace Pelbenor
{
	/// <summary>
	/// Decides when the integration of an analysis ends. A channel stops once its signal has
	/// fallen below its comparator level (blob.Comporator, the config's ComporatorArray), but not
	/// before its minimum time (TimeMinArray, seconds); a level of 0 or less lets the channel run
	/// to TimeMax. Every channel stops at TimeMax. The analysis ends when every measured channel
	/// has stopped. While a fraction program runs, the program ends the analysis instead.
	/// </summary>
	public partial class Comparator
	{
		/// <summary>
		/// Channels that take no more samples.
		/// </summary>
		public bool[] IsStopped = new bool[4];

		int[] _timeMin;

		public Comparator(ConfigBase config)
		{
			_timeMin = config.TimeMinArray;
		}

		/// <summary>
		/// Called once per tick after the samples are added (blob.Ticks counts half seconds). True
		/// ends the analysis.
		/// </summary>
		public bool EndCheck(BLOBBase blob, ConfigBase cfg, bool fractionProgramRunning)
		{
			if (fractionProgramRunning)
				return false;
			double seconds = blob.Ticks / 2.0;
			bool end = true;
			for (int i = 0; i < IsStopped.Length; i++)
			{
				if (!blob.Channels[i] || IsStopped[i])
					continue;
				double[] data = blob.Data[i];
				if (seconds >= cfg.TimeMax ||
					(seconds >= _timeMin[i] && blob.Comporator[i] > 0 && data != null && data.Length > 0 && data[data.Length - 1] < blob.Comporator[i]))
					IsStopped[i] = true;
				else
					end = false;
			}
			return end;
		}
	}
}
