/*
 * A hand-painted label that can size itself to its text, blink its text red a given number of
 * times, and show a tooltip once the pointer has rested on it for half a second. While AutoSize is
 * true, OnPaint measures the text, and if the client size differs it resizes and returns without
 * drawing, leaving the text to a later paint. Blinking and the tooltip each run on their own 500
 * ms timer, and Dispose releases both timers and the tooltip.
 */
using static Pelbenor.Common;
using C = System.ComponentModel;

namespace Pelbenor
{
	[C.DesignerCategory("Code")]
    public class XLabel : System.Windows.Forms.Label, ITooltip
	{
        bool _autoSize = true;
        [C.DefaultValue(true)]
        public bool AutoSize {
            get { return _autoSize; }
            set { _autoSize = value; Invalidate(); }
        }

        string _tooltip = "";
        [C.Description("Tooltip.")]
        [C.Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        [C.DefaultValue("")]
        public string Tooltip {
            get { return _tooltip; }
            set { _tooltip = value; }
        }

        bool _focus;
        int _blink;
        System.Windows.Forms.ToolTip _toolTip = new System.Windows.Forms.ToolTip();
        System.Windows.Forms.Timer _timerTip       = new System.Windows.Forms.Timer();
        System.Windows.Forms.Timer _timerBlink = new System.Windows.Forms.Timer();
        
        public XLabel()
        {
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
            _timerBlink.Interval = 500;
            _timerBlink.Tick += new System.EventHandler(_timerBlink_Tick);

            _timerTip.Interval = 500;
            _timerTip.Tick += new System.EventHandler(_timerTip_Tick);

            _toolTip.UseAnimation = false;
            _toolTip.UseFading = false;

            if (!App.IsDesigner) Cursor = Res.GetCursor("Cursors.dot.cur");
        }

        public void Blink(int count = -1)
        {
            // _blink drops by one per tick and the text is red while it is odd: count 3 gives 5,
            // red at 5, 3 and 1, then normal at 0, and the next tick stops the timer. The default
            // -1 gives -3, which never reaches 0 going down, so the label keeps blinking; 0 stops
            // on the first tick.
            _blink = count == 0 ? 0 : count * 2 - 1;
            _timerBlink.Enabled = true;
            Invalidate();
        }

        public System.Drawing.Size GetAutoSize(System.Drawing.Graphics graphics = null)
        {
            // Without a Graphics, one is created for the control, passed to the recursive call and
            // disposed.
            if (graphics == null) using (var g = CreateGraphics()) return GetAutoSize(g);
            var s = graphics.MeasureString(Text, Font);
            // The float size is truncated and padded by one pixel each way: 40.6 by 13.2 gives 41
            // by 14.
            return new System.Drawing.Size((int)s.Width + 1, (int)s.Height + 1);
        }

        public void AutoResize(int width)
        {
            using (var g = CreateGraphics()) {
                // The text wraps at the given width, so long text makes the label taller instead
                // of wider.
                var s = g.MeasureString(Text, Font, width);
                Size = new System.Drawing.Size((int)s.Width + 1, (int)s.Height + 1);
            }
        }

        private void _timerBlink_Tick(object sender, System.EventArgs e)
        {
            if (_blink == 0) _timerBlink.Enabled = false;
            else {
                _blink--;
                Invalidate();
            }
        }

        private void _timerTip_Tick(object sender, System.EventArgs e)
        {
            _timerTip.Stop();
            // Mono's ToolTip casts the top-level control to Form, which a popup is not.
            try { _toolTip.Show(_tooltip, this, 0, Height); } catch (System.InvalidCastException) { }
        }
		
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
            if (AutoSize) {
                var s = GetAutoSize(e.Graphics);
                if (ClientSize.Width < s.Width || ClientSize.Width > s.Width || ClientSize.Height < s.Height || ClientSize.Height > s.Height) {
                    ClientSize = s;
                    return;
                }
            }

            // Odd _blink values paint red; even ones, including 0 when no blink runs, use
            // ForeColor.
            var color = _blink % 2 == 0 ? ForeColor : System.Drawing.Color.Red;
            if (_focus) {
                // Under the pointer, the text fades from its color to light gray along the
                // diagonal.
                using (var pen = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, color, System.Drawing.Color.LightGray, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal))
                    e.Graphics.DrawString(Text, Font, pen, ClientRectangle);
            } else {
                using (var pen = new System.Drawing.SolidBrush(color))
                    e.Graphics.DrawString(Text, Font, pen, ClientRectangle);
            }
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            _focus = true;
            Invalidate();

            // The tip appears only if the pointer stays 500 ms, because leaving stops this timer
            // first.
            _timerTip.Start();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            _focus = false;
            Invalidate();

            _toolTip.Hide(this);
            _timerTip.Stop();
            base.OnMouseLeave(e);
        }

        protected override void Dispose(bool disposing)
        {
            // A tip timer started under the mouse would show its tip on the closed label and throw.
            if (disposing)
            {
                _timerTip.Dispose();
                _timerBlink.Dispose();
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
	}
}
