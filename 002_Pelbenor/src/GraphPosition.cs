using System;
using System.Drawing;

namespace Pelbenor
{
	/// <summary>
	/// Where the graph is printed: Bounds on a page of size Limits, both in print units.
	/// </summary>
	public class GraphPosition
	{
		public Rectangle Bounds;
		public Size Limits;

		/// <summary>
		/// The text the property grid shows, as FormGraphPosition's caption.
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0}; {1}; {2}; {3}", Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
		}
	}
}
