using System.Globalization;

namespace Pelbenor
{
	/// <summary>
	/// String helpers shared by the whole program.
	/// </summary>
	public static class Extension
	{
		/// <summary>string.Format with the program's number format.</summary>
		public static string F(this string format, params object[] args)
		{
			return string.Format(App.NumberFormat, format, args);
		}

		/// <summary>Appends the 1-based number of a 0-based index: ("channel", 0) gives "channel1".</summary>
		public static string AddIndex(this string text, int index)
		{
			return text + (index + 1);
		}

		/// <summary>The number in the text, with a point or a comma as decimal separator; NaN if there is none.</summary>
		public static double Double(string text)
		{
			double value;
			if (text == null || !double.TryParse(text.Replace(',', '.'), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out value))
				return double.NaN;
			return value;
		}
	}
}
