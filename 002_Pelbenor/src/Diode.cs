/*
 * Draws a round indicator in ColorOn or ColorOff by State, outlined in black while the pointer is
 * over it and in gray otherwise. Hover is tracked through Capture: the first move over the control
 * captures the mouse, and a later move that lands outside the client area or over another window
 * releases it, so OnPaint reads Capture as the hover flag. Each property setter invalidates, so a
 * change repaints at once.
 */
using System.Runtime.InteropServices;
using C = System.ComponentModel;

namespace Pelbenor
{
	[C.DesignerCategory("Code")]
    public class Diode : System.Windows.Forms.PictureBox
	{
        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        private static extern System.IntPtr WindowFromPointNative(int x, int y);

        // Mono has no WindowFromPoint: there the pointer inside the control is over its window.
        private System.IntPtr WindowFromPoint(int x, int y) {
            try { return WindowFromPointNative(x, y); }
            catch (System.TypeLoadException) { return Handle; }
        }

        System.Drawing.Color _colorOn = System.Drawing.Color.Green;
        public System.Drawing.Color ColorOn {
            get { return _colorOn; }
            set { _colorOn = value; Invalidate(); }
        }

        System.Drawing.Color _colorOff = System.Drawing.Color.Red;
        public System.Drawing.Color ColorOff {
            get { return _colorOff; }
            set { _colorOff = value; Invalidate(); }
        }

        bool _state = false;
        public bool State {
            get { return _state; }
            set { _state = value; Invalidate(); }
        }

		public Diode()
		{
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.DoubleBuffer, true);
		}

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            var g = e.Graphics;

            // r2 and r3 are the same size, one pixel apart, so the gray ellipse at r3 shows as a
            // shadow below and right of the colored one at r2. For a 16x16 client, r2 is
            // (0,0,14,14) and r3 is (1,1,14,14), and r1 stops one pixel short of each edge.
            var r1 = new System.Drawing.Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            var r2 = new System.Drawing.Rectangle(0, 0, ClientSize.Width - 2, ClientSize.Height - 2);
            var r3 = new System.Drawing.Rectangle(1, 1, ClientSize.Width - 2, ClientSize.Height - 2);

            using (var brush = new System.Drawing.SolidBrush(BackColor))
                g.FillRectangle(brush, r1);

            var color = _colorOff;
            if (_state) color = _colorOn;

            g.FillEllipse(System.Drawing.Brushes.Gray, r3);
            using (var brush = new System.Drawing.SolidBrush(color))
                g.FillEllipse(brush, r2);

            if (Capture) g.DrawEllipse(System.Drawing.Pens.Black, r2);
            else         g.DrawEllipse(System.Drawing.Pens.Gray, r2);
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (Capture) {
                var p = PointToScreen(new System.Drawing.Point(e.X, e.Y));
                // Capture keeps move events coming after the pointer leaves, so leaving is
                // detected here: outside the client rectangle, or over a window that covers this
                // one at that screen point.
                if (!ClientRectangle.Contains(e.X, e.Y) || WindowFromPoint(p.X, p.Y) != Handle) {
                    Capture = false;
                    Invalidate();
                }
            } else {
                Capture = true;
                Invalidate();
            }
            base.OnMouseMove(e);
        }
	}
}
