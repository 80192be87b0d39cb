using System;

namespace Pelbenor
{
	/// <summary>
	/// Shows a result held in percent, as FormatH does without its ml/100g case: NaN as "***",
	/// 1000 or more as "---", below PpmFactor as ppm (times 10000, DigitPpm decimals), otherwise
	/// as percent (DigitPercent decimals). Anything that isn't a double gets a "!" prefix.
	/// </summary>
	public class FormatResult : ICustomFormatter
	{
		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if(arg.GetType()!=typeof(double))
				return "!"+arg.ToString();
			double val=(double)arg;
			if(double.IsNaN(val))
				return "***";
			if(val>=1000)
				return "---";
			if(val < 0 && !Devices.Current.GetConfig().AllowNegative)
				val=0;
			if(Math.Abs(val)<Devices.Current.GetConfig().PpmFactor)
				return (val*10000).ToString(Digits(Devices.Current.GetConfig().DigitPpm),App.NumberFormat)+" "+Msg.Units.Ppm;
			return val.ToString(Digits(Devices.Current.GetConfig().DigitPercent),App.NumberFormat)+" %";
		}

		/// <summary>
		/// "0." followed by one 0 per decimal.
		/// </summary>
		public static string Digits(int decimals)
		{
			return "0."+new string('0',decimals);
		}

		public static string Format(object val)
		{
			return new FormatResult().Format(null,val,null);
		}
	}
}
