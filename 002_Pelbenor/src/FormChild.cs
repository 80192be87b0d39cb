/*
 * A child form with no control box, icon or minimize and maximize buttons that is dragged by its
 * body. A left press on the form, or on a Panel, TableLayoutPanel or Hider container added to it,
 * starts a move that follows the mouse until release. IsSizeable and IsFixed choose between a
 * sizable and a fixed border, and IsFixed also turns dragging off. A user close only hides the
 * form and releases its toolbar button, so the same instance can be shown again.
 */
using C = System.ComponentModel;
using static Pelbenor.Common;

namespace Pelbenor
{
    public class FormChild : System.Windows.Forms.Form
    {
        System.Drawing.Icon _toolbarIcon = null;
        [C.Browsable(false)]
        public System.Drawing.Icon ToolbarIcon {
            get { return _toolbarIcon; }
            set { _toolbarIcon = value; }
        }

        bool _isSizeable = true;
        [C.Description("If true - allow window to be resized")]
        public bool IsSizeable {
            get { return _isSizeable; }
            set {
                _isSizeable = value;
                if (_isSizeable) FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                else             FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog; 
            }
        }

        bool _isFixed = false;
        public bool IsFixed {
            get { return _isFixed; }
            set {
                _isFixed = value;
                // IsFixed changes the border only while the form is sizable, and the outer size is
                // saved and restored so it stays the same across the border change.
                if (_isSizeable) {
                    var s = Size;
                    if (value) FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                    else FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;                
                    Size = s;
                }
            }
        }

        System.Windows.Forms.ToolBarButton _barButton = null;
        [C.Browsable(false)]
        public System.Windows.Forms.ToolBarButton BarButton {
            get { return _barButton; }
            set { _barButton = value; }
        }

        [C.Description("Event rised when main form is closed.")]
        public event System.EventHandler CloseChild;

        [C.Browsable(false)]
        public new string Text { get; set; }

        public void OnCloseChild()
        {
            if (CloseChild != null) CloseChild(this, new System.EventArgs());
        }

        #region -Move-

        bool _isMoved = false;
        System.Drawing.Point _pointMove = new System.Drawing.Point(0);

        public FormChild()
        {
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            ControlBox = false;
            MinimumSize = new System.Drawing.Size(200, 70);
            ShowIcon = false;
            MinimizeBox = false;
            MaximizeBox = false;
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // _pointMove holds the press point in client coordinates; with the mouse captured,
            // later moves arrive in the same coordinates.
            if (!_isFixed && e.Button == System.Windows.Forms.MouseButtons.Left) {
                _pointMove.X = e.X;
                _pointMove.Y = e.Y;
                _isMoved     = true;

                Cursor = System.Windows.Forms.Cursors.SizeAll;
                Capture = true;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (_isMoved) {
                _isMoved = false;

                Cursor = System.Windows.Forms.Cursors.Default;
                Capture = false;
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (_isMoved) {
                // The form moves by the pointer's offset from the press point, keeping the grabbed
                // point under the pointer: pressed at (10,5), a move at (14,7) shifts the form 4
                // right and 2 down.
                this.Left = this.Left + (e.X - _pointMove.X);
                this.Top  = this.Top  + (e.Y - _pointMove.Y);
            }
            base.OnMouseMove(e);
        }

        protected override void OnControlAdded(System.Windows.Forms.ControlEventArgs e)
        {
            // Presses on these containers do not reach the form by themselves, so they are
            // forwarded through Control_MouseDown.
            if (e.Control is System.Windows.Forms.Panel) e.Control.MouseDown += Control_MouseDown;
            else if (e.Control is System.Windows.Forms.TableLayoutPanel) e.Control.MouseDown += Control_MouseDown;
            if (e.Control is Hider) (e.Control as Hider).GetContainer.MouseDown += Control_MouseDown;

            base.OnControlAdded(e);
        }

        private void Control_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var p = new System.Drawing.Point(e.X, e.Y);
            // The press point goes from the panel's coordinates to the form's through the screen,
            // so OnMouseMove measures its offset in the form's client space.
            p = (sender as System.Windows.Forms.Panel).PointToScreen(p);
            p = this.PointToClient(p);

            OnMouseDown(new System.Windows.Forms.MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }

        #endregion

        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            // Only user closes become hiding; other close reasons go ahead. BarButton must be set
            // by then.
            if (e.CloseReason == System.Windows.Forms.CloseReason.UserClosing) {
                e.Cancel = true;
                Visible = false;
                BarButton.Pushed = false;
            }
            base.OnFormClosing(e);
        }
    }
}
