/*
 * Formats a double result for display. NaN shows as ***, values of 1000 and up as ---, and the
 * rest in ml/100g, ppm or percent, using digit counts from the current device config.
 */
using System;

namespace Pelbenor
{
	public class FormatH : ICustomFormatter
	{
		#region ICustomFormatter Members

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			// Arguments that are not doubles come back marked with a leading "!".
			if(arg.GetType()!=typeof(double))
				return "!"+arg.ToString();
			double val=(double)arg;
			string format2="0.";
			if(double.IsNaN(val))
				return "***";
			if(val>=1000)
				return "---";
			if(val < 0 && !Devices.Current.GetConfig().AllowNegative)
				val=0;
			if(Devices.Current.GetConfig() is Common.IH2O && (Devices.Current.GetConfig() as Common.IH2O).UnitH==ConfigBase.UnitHEnum.Ml100gmet)
			{
				for(int i=0;i<Devices.Current.GetConfig().DigitPpm;i++)
					format2+="0";
				return val.ToString(format2,App.NumberFormat)+" "+Msg.Units.Ml100gmet;
			}
			else if(Math.Abs(val)<Devices.Current.GetConfig().PpmFactor)
			{
				for(int i=0;i<Devices.Current.GetConfig().DigitPpm;i++)
					format2+="0";
				// Values below PpmFactor are percent, and multiplying by 10000 gives ppm: 0.0123
				// becomes 123.
				return (val*10000).ToString(format2,App.NumberFormat)+" "+Msg.Units.Ppm;
			}
			else
			{
				for(int i=0;i<Devices.Current.GetConfig().DigitPercent;i++)
					format2+="0";
				return val.ToString(format2,App.NumberFormat)+" %";
			}
		}

		#endregion

		public static string Format(object val)
		{
			FormatH provider=new FormatH();
			return provider.Format(null,val,null);
		}
	}
}
