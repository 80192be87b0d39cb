namespace Pelbenor
{
	/// <summary>
	/// Stand-in for the external Maxthermo temperature controller on port Profile.Maxthermo
	/// (CS501, CS502). Its protocol is not known here, so nothing is sent to the port: the
	/// stand-in only keeps the values the heater window shows and sets. The heater's setpoint is
	/// passed on to it (Heater.Setpoint).
	/// </summary>
	public class Maxthermo
	{
		public static readonly Maxthermo Instance = new Maxthermo();

		public int Setpoint;
		public double PID_P;
		public double PID_I;
		public double PID_D;
		public bool AutoTune;

		public void SetAutotune(bool on)
		{
			AutoTune = on;
		}
	}
}
