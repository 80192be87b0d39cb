/*
 * A custom-drawn bar fills Value/Maximum of its width, writes the whole-number part of Value in
 * its middle and shows Tooltip below itself while the mouse is over it. Setting Value or Maximum
 * repaints the bar, and between BeginInit and EndInit painting is skipped entirely.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// A bar filled by Value of Maximum, with the value written on it and a tooltip on hover. The
	/// settings window shows the consumables with it: the analyses left of the analyses a full
	/// consumable lasts.
	/// </summary>
	[DesignerCategory("Code")]
	public class XProgressBar : Control, ISupportInitialize, Common.ITooltip
	{
		double _value = 0;
		double _maximum = 100;
		string _tooltip = "";
		bool _init = false;
		ToolTip _toolTip = new ToolTip();

		[DefaultValue(0.0)]
		public double Value
		{
			get { return _value; }
			set { _value = value; Invalidate(); }
		}

		[DefaultValue(100.0)]
		public double Maximum
		{
			get { return _maximum; }
			set { _maximum = value; Invalidate(); }
		}

		[Description("Tooltip.")]
		[DefaultValue("")]
		public string Tooltip
		{
			get { return _tooltip; }
			set { _tooltip = value; }
		}

		public XProgressBar()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			_toolTip.UseAnimation = false;
			_toolTip.UseFading = false;

			if (!App.IsDesigner) Cursor = Res.GetCursor("Cursors.dot.cur");
		}

		public void BeginInit()
		{
			_init = true;
		}

		public void EndInit()
		{
			_init = false;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_init)
				return;

			Rectangle frame = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
			// The fill ratio is clamped to the range 0 to 1, and a Maximum of 0 or less gives an
			// empty bar instead of a division. Value 150 of 100 fills the whole bar, and -5 fills
			// nothing.
			double part = _maximum > 0 ? Math.Max(0, Math.Min(1, _value / _maximum)) : 0;

			e.Graphics.FillRectangle(SystemBrushes.Window, frame);
			e.Graphics.FillRectangle(SystemBrushes.Highlight, 0, 0, (int)(frame.Width * part), ClientSize.Height);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, frame);

			// The text is Value floored, not rounded: 49.9 shows "49" and -0.5 shows "-1".
			TextRenderer.DrawText(e.Graphics, Math.Floor(_value).ToString(NumberFormatInfo.InvariantInfo), Font, ClientRectangle, ForeColor,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// The tooltip appears at the control's left edge, just below its bottom.
			_toolTip.Show(_tooltip, this, 0, Height);
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_toolTip.Hide(this);
			base.OnMouseLeave(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _toolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
