using System;

namespace Pelbenor
{
	/// <summary>
	/// Shows a sample weight in mg with up to three decimals, NaN as "***". Anything that isn't a
	/// double gets a "!" prefix.
	/// </summary>
	public class FormatWeight : ICustomFormatter
	{
		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if(arg.GetType()!=typeof(double))
				return "!"+arg.ToString();
			double val=(double)arg;
			if(double.IsNaN(val))
				return "***";
			return val.ToString("0.0##",App.NumberFormat);
		}

		public static string Format(object val)
		{
			return new FormatWeight().Format(null,val,null);
		}
	}
}
