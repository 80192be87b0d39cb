/*
 * Lets the user place and size a rectangle inside a bounded area by pointing on a scaled-down
 * picture of that area. The constructor takes the starting rectangle and the area limits and works
 * out how many picture pixels stand for one unit. Every mouse press or drag goes through
 * ChangePosition, which converts pixels back to units, updates _position and calls RedrawPosition
 * to refresh the labels, caption and picture. The caller reads GraphPosition after the dialog
 * closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
    public partial class FormGraphPosition : Form
    {
        public FormGraphPosition(Rectangle position, Size limits)
        {
            InitializeComponent();
            this.Icon = App.Icon;
            _position = position;
            // Pixels per unit across: a 200-pixel picture over a limit width of 1000 gives 0.2, so
            // each pixel stands for five units.
            _dx = (double)(pictureBox.ClientSize.Width) / (double)(limits.Width);
            _dy = (double)(pictureBox.ClientSize.Height) / (double)(limits.Height);
            RedrawPosition();
        }

        /// <summary>
        /// Rectangle is a value type, so callers get a copy and cannot change the form's rectangle
        /// through it.
        /// </summary>
        public Rectangle GraphPosition
        {
            get { return _position; }
        }

        private void RedrawPosition()
        {
            labelX.Text = _position.X.ToString();
            labelY.Text = _position.Y.ToString();
            labelW.Text = _position.Width.ToString();
            labelH.Text = _position.Height.ToString();
            this.Text = String.Format("{0}; {1}; {2}; {3}", _position.X, _position.Y, _position.Width, _position.Height);
            pictureBox.Invalidate();
        }

        /// <summary>
        /// A true flag moves the top-left corner to the pointer; false sets the size so the
        /// bottom-right corner lands at the pointer. With _dx 0.2 and X already 250, a pointer at x
        /// 100 gives a width of 100 / 0.2 - 250 = 250.
        /// </summary>
        private void ChangePosition(bool position, int x, int y)
        {
            if (position)
            {
                _position.X = (int)((double)x / _dx);
                _position.Y = (int)((double)y / _dy);
                RedrawPosition();
            }
            if (!position)
            {
                Size size = new Size((int)((double)x / _dx) - _position.X, (int)((double)y / _dy) - _position.Y);
                // A pointer at or left of the corner, or at or above it, would give a zero or
                // negative size; such moves are ignored and the previous size is kept.
                if (size.Width > 0 && size.Height > 0)
                {
                    _position.Size = size;
                    RedrawPosition();
                }
            }
        }

        private void hutton_HelpEvent(object sender, string id)
        {
            string strTip = Lngo.Txt(id);
            statusBar.Text = strTip;
            toolTip.SetToolTip(sender as Control, strTip);
        }

        private void pictureBox_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle graph = new Rectangle(0, 0, pictureBox.ClientSize.Width - 1, pictureBox.ClientSize.Height - 1);
            g.DrawRectangle(_mouseIn ? Pens.Black : Pens.Gray, graph);
            // перемещение
            Rectangle cargo = new Rectangle((int)(_position.X * _dx), (int)(_position.Y * _dy),
                (int)(_position.Width * _dx), (int)(_position.Height * _dy));
            g.FillRectangle(Brushes.Gray, cargo);
        }

        private bool _mouseIn = false;
        private void pictureBox_MouseEnter(object sender, EventArgs e)
        {
            _mouseIn = true;
            pictureBox.Invalidate();
        }

        private void pictureBox_MouseLeave(object sender, EventArgs e)
        {
            _mouseIn = false;
            pictureBox.Invalidate();
        }

        private void huttonOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private double _dx;
        private double _dy;
        private Rectangle _position;

        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) ChangePosition(true, e.X, e.Y);
            if (e.Button == MouseButtons.Right) ChangePosition(false, e.X, e.Y);
        }

        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) ChangePosition(true, e.X, e.Y);
            if (e.Button == MouseButtons.Right) ChangePosition(false, e.X, e.Y);
        }
    }
}
