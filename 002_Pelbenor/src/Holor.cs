/*
 * A small colour swatch that shows its BackColor, reports a help id while the pointer is over it,
 * and lets the user pick a new colour from a dialog. Mouse capture taken on the first move and
 * released when the pointer leaves serves as the hover flag, so OnPaint picks the border from it.
 * HelpEvent gets the form-qualified id on entry and null on exit, while ColorSet fires only after
 * a dialog choice is accepted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor {

    [System.ComponentModel.DesignerCategory("Code")]
    public class Holor : PictureBox {

        public delegate void HelpDelegate(object sender, string id);

        [Description("Event for receiving message from control"),
        Category("Help")]
        public event HelpDelegate HelpEvent;

        [Description("Event fired when color was set by using dialog"),
        Category("Help")]
        public event Action ColorSet;

        public Holor() {
            // These styles make each resize repaint the whole swatch through OnPaint,
            // double-buffered.
            SetStyle( ControlStyles.ResizeRedraw, true ); 
            SetStyle( ControlStyles.DoubleBuffer, true );
            SetStyle( ControlStyles.UserPaint, true );
            SetStyle( ControlStyles.AllPaintingInWmPaint, true );
            
            Cursor = Cursors.Hand;
            Width = 16;
            Height = 16;
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            if( Capture ) {
                // While captured, moves outside the client area still arrive, which is how leaving
                // is detected; the repaint then drops the black border.
                if( !ClientRectangle.Contains( e.X, e.Y ) ) {
                    Capture = false;
                    Invalidate();
                    if( HelpEvent != null ) 
                        HelpEvent( this, null );
                }
            } else {
                Capture = true;
                Invalidate();

                if( HelpEvent != null ) {
                    Control ctr = this; 
                    // Climbs parents to the nearest Form, giving ids such as "MainForm.colorBox".
                    do ctr = ctr.Parent; while( !(ctr is Form) );
                    HelpEvent( this, ctr.Name + "." + Name );
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            // DrawRectangle covers width plus one pixels, so a 16x16 swatch uses a 15x15 rectangle
            // whose outline lands on pixels 0 through 15.
            Rectangle r = new Rectangle( 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1 );
            using( SolidBrush sb = new SolidBrush( BackColor ) ) {
                g.FillRectangle( sb, r );
            }
            if( Capture )
                g.DrawRectangle( Pens.Black, r );
            else
                g.DrawRectangle( Pens.Gray, r );
        }

        protected override void OnClick(EventArgs e) {
            // Capture is released first so the hover border clears before the modal dialog opens.
            Capture = false;
            Invalidate();
            ColorDialog cd = new ColorDialog();
            cd.Color = BackColor;
            if( cd.ShowDialog() == DialogResult.OK ) {
                BackColor = cd.Color;
                if( ColorSet != null )
                    ColorSet();
            }
        }

        protected override void OnBackColorChanged(EventArgs e) {
            Invalidate();
            base.OnBackColorChanged( e );
        }
    }
}
