using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Pelbenor
{
	/// <summary>
	/// Extends TabControl.
	/// This tab control paints the themed background of its parent.
	/// </summary>
	[DesignerCategory("Code")]
	public class XTabControl : TabControl
	{
		public XTabControl()
			: base()
		{

		}

		[DllImport("uxtheme", ExactSpelling=true)]
		public extern static Int32 DrawThemeParentBackground(IntPtr hWnd, IntPtr hdc, ref Rectangle pRect);

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The base background is not drawn; the parent's themed background fills the client
			// area instead. The HDC must be released before the Graphics is used again.
			IntPtr hDC = e.Graphics.GetHdc();
			Rectangle rect = this.ClientRectangle;
			try { DrawThemeParentBackground(this.Handle, hDC, ref rect); }
			catch (TypeLoadException)
			{
				// Mono has no uxtheme: the plain background is drawn there.
				e.Graphics.ReleaseHdc(hDC);
				base.OnPaintBackground(e);
				return;
			}
			e.Graphics.ReleaseHdc(hDC);
		}
	}
}
