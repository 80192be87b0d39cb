/*
 * A system-styled push button that sends a help id to HelpEvent listeners when the pointer enters
 * it or it gains focus, and null when the pointer leaves or focus goes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelbenor {

    [System.ComponentModel.DesignerCategory("Code")]
    public class Hutton : Button {

        public delegate void HelpDelegate(object sender, string id);

        [Description("Event for receiving message from button")]
        public event HelpDelegate HelpEvent = null;

        public Hutton() {
            FlatStyle = FlatStyle.System;
            Cursor = Cursors.Hand;
            Width = 72;
            Height = 24;
        }

        /// <summary>
        /// True sends the enclosing Form's Name and the button's Name joined by a dot, such as
        /// "MainForm.okButton", while false sends null so listeners can clear their text; nothing
        /// is sent without subscribers.
        /// </summary>
        public void DoEvent(bool notEmpty) {
            if( HelpEvent != null ) {
                if( notEmpty ) {
                    Control ctr = this; 
                    do ctr = ctr.Parent; while( !(ctr is Form) );
                    HelpEvent( this, ctr.Name + "." + Name );
                } else
                    HelpEvent( this, null );
            }
        }

        protected override void OnMouseEnter(EventArgs e) {
            DoEvent(true);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e) {
            DoEvent(false);
            base.OnMouseLeave(e);
        }

        protected override void OnGotFocus(EventArgs e) {
            DoEvent(true);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e) {
            DoEvent(false);
            base.OnLostFocus(e);
        }
    }
}
