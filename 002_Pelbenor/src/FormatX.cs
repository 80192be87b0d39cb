using System;

namespace Pelbenor
{
	/// <summary>
	/// Shows a surface-carbon result in the configured X unit. Concentrations are shown as
	/// FormatResult shows them; area units with DigitPercent decimals and the unit's name.
	/// </summary>
	public class FormatX : ICustomFormatter
	{
		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if(arg.GetType()!=typeof(double) || !Units.IsUnitXSurface)
				return FormatResult.Format(arg);
			double val=(double)arg;
			if(double.IsNaN(val))
				return "***";
			if(val < 0 && !Devices.Current.GetConfig().AllowNegative)
				val=0;
			return val.ToString(FormatResult.Digits(Devices.Current.GetConfig().DigitPercent),App.NumberFormat)+" "+Units.UnitXName;
		}

		public static string Format(object val)
		{
			return new FormatX().Format(null,val,null);
		}
	}
}
