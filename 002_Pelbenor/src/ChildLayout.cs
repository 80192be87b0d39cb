using System.Xml.Serialization;

namespace Pelbenor
{
	/// <summary>
	/// Bounds and visibility of one child window in one of the ten layouts. Layout keeps ten of
	/// them per window in the profile and writes the current one on every move, resize and show.
	/// </summary>
	public class ChildLayout
	{
		[XmlAttribute]
		public int X = 0;
		[XmlAttribute]
		public int Y = 0;
		[XmlAttribute]
		public int W = 0;
		[XmlAttribute]
		public int H = 0;
		[XmlAttribute]
		public bool V = false;
	}
}
