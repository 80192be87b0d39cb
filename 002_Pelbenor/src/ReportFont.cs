using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace Pelbenor
{
	/// <summary>
	/// A print font that can be stored in XML (report.cfg): the font itself is written as its
	/// FontConverter text, e.g. "Arial, 9pt, style=Bold".
	/// </summary>
	public class ReportFont
	{
		[XmlIgnore]
		public Font font;

		public ReportFont()
		{
		}

		public ReportFont(Font font)
		{
			this.font = font;
		}

		public string Value
		{
			get { return new FontConverter().ConvertToInvariantString(font); }
			set { font = (Font)new FontConverter().ConvertFromInvariantString(value); }
		}

		/// <summary>
		/// The text the property grid shows.
		/// </summary>
		public override string ToString()
		{
			return Value;
		}
	}
}
