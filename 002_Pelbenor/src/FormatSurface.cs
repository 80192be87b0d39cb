using System;

namespace Pelbenor
{
	/// <summary>
	/// Shows the weight column of the surface-carbon models. It holds the entered surface (cm²)
	/// or weight (mg) divided by 100, which the models calculate with; the entered value is
	/// shown, as FormatWeight shows it.
	/// </summary>
	public class FormatSurface : ICustomFormatter
	{
		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if(arg.GetType()!=typeof(double))
				return "!"+arg.ToString();
			return FormatWeight.Format((double)arg*100);
		}

		public static string Format(object val)
		{
			return new FormatSurface().Format(null,val,null);
		}
	}
}
