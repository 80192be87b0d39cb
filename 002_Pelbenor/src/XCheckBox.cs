/*
 * Shows a checkbox's Tooltip text below it after the pointer rests on it for half a second, and
 * hides it when the pointer leaves. Pressing Enter moves focus to the next control instead of
 * reaching the box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using static Pelbenor.Common;
using Pelbenor;

namespace Pelbenor
{
	[DesignerCategory("Code")]
	public class XCheckBox : CheckBox, ITooltip
	{
		[Description("Tooltip."), Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)), DefaultValue("")]
		public string Tooltip { get { return _tooltip; } set { _tooltip = value; } }
		string _tooltip = "";
		ToolTip _toolTip = new ToolTip();
		Timer _timerTip = new Timer();
		
		public XCheckBox()
		{
			// MouseEnter starts the timer and MouseLeave stops it, so a pointer that passes
			// through in under 500 ms shows no tip.
			_timerTip.Interval = 500;
			_timerTip.Tick += _timerTip_Tick;
			
			_toolTip.UseAnimation = false;
			_toolTip.UseFading = false;
			if(!App.IsDesigner) this.Cursor = Res.GetCursor("Cursors.dot.cur");
		}
		void _timerTip_Tick(object sender, EventArgs e)
		{
			// The timer is stopped first so the tip is shown once per hover rather than every 500
			// ms.
			_timerTip.Stop();
			// Mono's ToolTip casts the top-level control to Form, which a popup is not.
			try { _toolTip.Show(_tooltip, this, 0, this.Height); } catch (InvalidCastException) { }
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Enter is swallowed, then focus moves forward to the next tab-stop control, searching
			// nested children and wrapping around after the last one.
			if(e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				this.Parent.SelectNextControl(this, true, true, true, true);
			}
			base.OnKeyDown(e);
		}
		protected override void OnMouseEnter(EventArgs e)
		{
			_timerTip.Start();
			base.OnMouseEnter(e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			_toolTip.Hide(this);
			_timerTip.Stop();
			base.OnMouseLeave(e);
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				_timerTip.Dispose();
				_toolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
