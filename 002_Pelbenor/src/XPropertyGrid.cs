using System.ComponentModel;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// The property grid of the settings window. It shows a ConfigWrapper, which supplies the
	/// translated names, descriptions, defaults and read-only states.
	/// </summary>
	[DesignerCategory("Code")]
	public class XPropertyGrid : PropertyGrid
	{
	}
}
