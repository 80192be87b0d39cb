/*
 * A base form that paints a one-pixel gray frame around its client area and adds a drop shadow
 * when borderless. It starts with manual placement and a minimum size of 200 by 70.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
	public class XForm : Form
	{
		/// <summary>
		/// This attribute value matches what the constructor sets, so the designer treats it as
		/// unchanged.
		/// </summary>
		[DefaultValue(FormStartPosition.Manual)]
		public new FormStartPosition StartPosition { get { return base.StartPosition; } set { base.StartPosition = value; } }
		
		[DefaultValue(typeof(Size), "200; 70")]
		public new Size MinimumSize { get { return base.MinimumSize; } set { base.MinimumSize = value; } }
		
		protected override CreateParams CreateParams
		{
			get
			{
				var r = base.CreateParams;
				if(FormBorderStyle == FormBorderStyle.None) r.ClassStyle |= 0x20000; //CS_DROPSHADOW
				return r;
			}
		}
		
		protected Pen _border = Pens.Gray;
		
		public XForm()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			
			StartPosition = FormStartPosition.Manual; //the default is set by the base constructor, need to override
			MinimumSize = new Size(200, 70);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			// DrawRectangle with a one-pixel pen covers one pixel past the width and height, so a
			// 300×200 client area gets a frame from 0,0 to 299,199.
			var r = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
			e.Graphics.DrawRectangle(_border, r);
		}
	}
}
