/*
 * Draws a horizontal indicator bar that shades from red at both ends to green in the middle, with
 * a marker line at the current value. The range rangeMin..rangeMax fills the middle half of the
 * width, so the bar also shows half a range beyond each end. Mouse2X maps a pixel back to a value
 * on the same scale. Mouse capture tracks whether the pointer is over the control, which turns the
 * border black.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Pelbenor
{
    [DesignerCategory("Code")]
    public class Sensor : PictureBox
    {
        /// <summary>
        /// Returns the top window under a screen point. OnMouseMove compares it with Handle to
        /// notice when another window covers the pointer.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        private static extern IntPtr WindowFromPointNative(int x, int y);

        // Mono has no WindowFromPoint: there the pointer inside the control is over its window.
        private IntPtr WindowFromPoint(int x, int y)
        {
            try { return WindowFromPointNative(x, y); }
            catch (TypeLoadException) { return Handle; }
        }

        /// <summary>
        /// The value range shown in the middle half, and the marked value: 0..24 and 12 by default.
        /// </summary>
        private double _rangeMin = 0;
        private double _rangeMax = 24;
        private double _point = 12;


        public Sensor()
            : base()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Pixel 0 maps to rangeMin minus half the range, and the full width maps to rangeMax plus
        /// half. Example: width 200, range 0..24, pixel 100 gives 100 * 2 * 24 / 200 - 12 = 12.
        /// </summary>
        public double Mouse2X(int x)
        {
            return x * 2 * (_rangeMax - _rangeMin) / ClientSize.Width + _rangeMin - (_rangeMax - _rangeMin) / 2;
        }

        /// <summary>
        /// A NaN point keeps the current marker.
        /// </summary>
        public void Init(double rangeMin, double rangeMax, double point)
        {
            _rangeMin = rangeMin;
            _rangeMax = rangeMax;
            if (!double.IsNaN(point)) _point = point;
            Invalidate();
        }

        public void NewPoint(double point)
        {
            _point = point;
            Invalidate();
        }

        /// <summary>
        /// The two gradients meet at the center, where the left one overlaps the right by 2 pixels.
        /// Marker example: width 200, range 0..24 and value 12 give 50 + 200 / 24 * 12 / 2 = 100,
        /// the center. Values beyond the drawn scale are pinned 2 pixels inside an edge and drawn
        /// yellow.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rect = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            Rectangle r1 = new Rectangle(0, 0, ClientSize.Width / 2 + 2, ClientSize.Height - 1);
            Rectangle r2 = new Rectangle(ClientSize.Width / 2, 0, ClientSize.Width / 2, ClientSize.Height - 1);
            using (var gr1 = new LinearGradientBrush(r2, Color.Green, Color.Red, LinearGradientMode.Horizontal))
                g.FillRectangle(gr1, r2);
            using (var gr2 = new LinearGradientBrush(r1, Color.Red, Color.Green, LinearGradientMode.Horizontal))
                g.FillRectangle(gr2, r1);

            int xp = (int)(ClientSize.Width / 4 + ClientSize.Width / (_rangeMax - _rangeMin) * (_point - _rangeMin) / 2);
            Brush curBr = Brushes.Black;
            if (xp < 2)
            {
                curBr = Brushes.Yellow;
                xp = 2;
            }
            if (xp > (ClientSize.Width - 2))
            {
                curBr = Brushes.Yellow;
                xp = ClientSize.Width - 2;
            }
            using (var pn = new Pen(curBr, 3))
                g.DrawLine(pn, xp, 0, xp, ClientSize.Height);

            if (Capture)
                g.DrawRectangle(Pens.Black, rect);
            else
                g.DrawRectangle(Pens.Gray, rect);
        }

        /// <summary>
        /// Capture serves as the hover state. The first move over the control captures the mouse
        /// and turns the border black; while capture is held, moving outside the client area or
        /// under another window releases it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Capture)
            {
                Point p = PointToScreen(new Point(e.X, e.Y));
                if ((!ClientRectangle.Contains(e.X, e.Y)) || (WindowFromPoint(p.X, p.Y) != Handle))
                {
                    Capture = false;
                    Invalidate();
                }
            }
            else
            {
                Capture = true;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

    }
}
