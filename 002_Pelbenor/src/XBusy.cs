/*
 * Shows an animated wait indicator. A 100 ms timer advances a counter through twelve steps and
 * repaints, and OnPaint draws nine gray spokes around the centre whose angles move with that
 * counter. Running starts and stops the timer, and the spokes are drawn only while it runs.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Pelbenor
{
    // Элемент пиктограммы ожидания
    [DesignerCategory("Code")]
    public class XBusy : PictureBox
    {
        [DefaultValue(typeof(Color), "Transparent")]
        public new Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [Browsable(false)]
        public bool Running
        {
            get { return _timer.Enabled; }
            // Invalidate makes stopping clear the spokes at once, since no further tick would
            // repaint the control.
            set { _timer.Enabled = value; Invalidate(); }
        }

        // Поля
        private Timer _timer = new Timer();
        /// <summary>
        /// Step of the rotation, from 0 to 11; each step is 30 degrees, so a full turn takes 12
        /// ticks, about 1.2 s.
        /// </summary>
        private int _counter = 0;

        // Конструктор
        public XBusy()
        {
            // Установка возможности перерисовки элемента в методе OnPaint
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // Фон по умолчанию прозрачный
            BackColor = Color.Transparent;

            // Инициализация таймера (период 100ms)
            _timer.Interval = 100;
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            _counter++;
            if (_counter == 12) _counter = 0;
            Invalidate();
        }

        /// <summary>
        /// The timer is created by this control, so it is disposed with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) _timer.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.Transparent, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);

            if (Running)
            {
                // The radius is half the shorter side, so the spokes fit inside the client area.
                int r = ClientSize.Width > ClientSize.Height ? ClientSize.Height / 2 : ClientSize.Width / 2;

                // Spoke i runs from r/5 to r - r/5 from the centre at an angle of (i + counter) ×
                // 30 degrees, with alpha 25 × i from 25 to 225, so the spokes fade in one after
                // another around the circle.
                for (int i = 1; i < 10; i++)
                    using (Pen p = new Pen(Color.FromArgb(25 * i, Color.Gray), 2.0f))
                        e.Graphics.DrawLine(
                            p,
                            (int)(ClientSize.Width / 2 + Math.Sin((Math.PI / 6.0) * (i + _counter)) * (r / 5.0)),
                            (int)(ClientSize.Height / 2 + Math.Cos((Math.PI / 6.0) * (i + _counter)) * (r / 5.0)),
                            (int)(ClientSize.Width / 2 + Math.Sin((Math.PI / 6.0) * (i + _counter)) * (r - r / 5)),
                            (int)(ClientSize.Height / 2 + Math.Cos((Math.PI / 6.0) * (i + _counter)) * (r - r / 5)));
            }
        }
    }
}
