using System;

namespace Pelbenor
{
	/// <summary>
	/// Shows a result id, the time the result was stored, as "dd.MM.yyyy HH:mm:ss". Anything that
	/// isn't a DateTime gets a "!" prefix.
	/// </summary>
	public class FormatId : ICustomFormatter
	{
		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if(arg.GetType()!=typeof(DateTime))
				return "!"+arg.ToString();
			return ((DateTime)arg).ToString("dd.MM.yyyy HH:mm:ss",System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string Format(object val)
		{
			return new FormatId().Format(null,val,null);
		}
	}
}
