/*
 * Draws a shaded round indicator, green when State is set and red when not, outlined in black
 * while the pointer is over it. Pulse flashes a set diode pale green until the 100 ms timer ticks
 * once; the tick handler stops the timer and restores the normal color.
 */
using C = System.ComponentModel;

namespace Pelbenor
{
	[C.DesignerCategory("Code")]
    public class XDiode : System.Windows.Forms.PictureBox
	{
        bool _state = false;
        [C.Description("Set state (green) or unset (red).")]
        public bool State {
            get { return _state; }
            set { _state = value; Invalidate(); }
        }

        System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
        bool _pulse = false;

        bool _focus = false;

        public void Pulse()
        {
            // Pulse does nothing on an unset diode.
            if (_state) {
                _timer.Start();
                _pulse = true;
                Invalidate();
            }
        }

		public XDiode()
		{
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.DoubleBuffer, true);

            _timer.Interval = 100;
            _timer.Tick += new System.EventHandler(_timer_Tick);
		}

        private void _timer_Tick(object sender, System.EventArgs e)
        {
            _timer.Stop();
            _pulse = false;
            Invalidate();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            e.Graphics.FillRectangle(System.Drawing.Brushes.Transparent, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);

            // The gray ellipse starts at (1,1) and is one pixel larger than the colored one at
            // (0,0), so it shows as a rim below and right: on a 20x20 client, gray is (1,1,18,18)
            // and color is (0,0,17,17).
            e.Graphics.FillEllipse(System.Drawing.Brushes.Gray, 1, 1, ClientSize.Width - 2, ClientSize.Height - 2);

            var rect = new System.Drawing.Rectangle(0, 0, ClientSize.Width - 3, ClientSize.Height - 3);
            // A pulse overrides the state color.
            var color = _pulse ? System.Drawing.Color.PaleGreen : _state ? System.Drawing.Color.Green : System.Drawing.Color.Red;
            // The fill fades from a faint copy of the color (alpha 50 of 255) at the top left to
            // the full color at the bottom right.
            using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, System.Drawing.Color.FromArgb(50, color), color, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal))
                e.Graphics.FillEllipse(brush, rect);

            e.Graphics.DrawEllipse(_focus ? System.Drawing.Pens.Black : System.Drawing.Pens.Gray, rect);
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            _focus = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            _focus = false;
            Invalidate();
            base.OnMouseLeave(e);
        }
	}
}
