/*
 * Two WinForms controls with designer defaults. XButton autosizes with its image left of its text,
 * shows its Tooltip text just below itself after the pointer rests on it for half a second, and
 * clicks when Space or Return is pressed. XComboBox, while its AutoSize flag is set, resizes its
 * width to fit the current text whenever the text or the selection changes. The re-declared
 * properties carry DefaultValue attributes equal to the values the constructor or field sets, so
 * the designer treats those values as unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Pelbenor
{
    [DesignerCategory("Code")]
    public class XButton : Button, Common.ITooltip
    {
        [DefaultValue(typeof(Size), "75, 0")]
        public new Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; }
        }
        [DefaultValue(ContentAlignment.MiddleLeft)]
        public new ContentAlignment ImageAlign
        {
            get { return base.ImageAlign; }
            set { base.ImageAlign = value; }
        }
        [DefaultValue(TextImageRelation.ImageBeforeText)]
        public new TextImageRelation TextImageRelation
        {
            get { return base.TextImageRelation; }
            set { base.TextImageRelation = value; }
        }
        [DefaultValue(true)]
        public new bool AutoSize
        {
            get { return base.AutoSize; }
            set { base.AutoSize = value; }
        }
        [DefaultValue(AutoSizeMode.GrowAndShrink)]
        public new AutoSizeMode AutoSizeMode
        {
            get { return base.AutoSizeMode; }
            set { base.AutoSizeMode = value; }
        }
        [Description("Tooltip.")]
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        public string Tooltip { get { return _tooltip; } set { _tooltip = value; } }
        private string _tooltip = "";
        /// <summary>
        /// The button owns this tooltip and timer and disposes both when it is disposed.
        /// </summary>
        private ToolTip _toolTip = new ToolTip();
        private Timer _timerTip = new Timer();
        public XButton()
        {
            MinimumSize = new Size(75, 0);
            ImageAlign = ContentAlignment.MiddleLeft;
            TextImageRelation = TextImageRelation.ImageBeforeText;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // This is a 500 ms delay from mouse enter to showing the tip.
            _timerTip.Interval = 500;
            _timerTip.Tick += new EventHandler(_timerTip_Tick);
            _toolTip.UseAnimation = false;
            _toolTip.UseFading = false;
            if(!App.IsDesigner) this.Cursor = Res.GetCursor("Cursors.dot.cur");
        }
        void _timerTip_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the tip show once per hover rather than every 500 ms.
            _timerTip.Stop();
            if (this.IsDisposed) return;
            // Mono's ToolTip casts the top-level control to Form, which a popup (a
            // ToolStripDropDown) is not; Windows shows the tip there too.
            try { _toolTip.Show(_tooltip, this, 0, this.Height); } catch (InvalidCastException) { }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timerTip.Stop();
                _timerTip.Dispose();
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            _timerTip.Start();
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving hides a visible tip and, by stopping the timer, cancels one still pending,
            // so a pass shorter than 500 ms shows nothing.
            _toolTip.Hide(this);
            _timerTip.Stop();
            base.OnMouseLeave(e);
        }
        protected override void OnKeyDown(KeyEventArgs kevent)
        {
            // Space and Return click on key-down; SuppressKeyPress is set, and base.OnKeyDown is
            // skipped for these keys.
            if (kevent.KeyCode == Keys.Space || kevent.KeyCode == Keys.Return)
            {
                kevent.SuppressKeyPress = true;
                PerformClick();
            }
            else base.OnKeyDown(kevent);
        }
    }
    [DesignerCategory("Code")]
    public class XComboBox : ComboBox
    {
        [DefaultValue(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new bool AutoSize
        {
            // This hides ComboBox.AutoSize and only stores the flag; the base property is never
            // set. Setting it to true resizes at once, while false keeps the current width.
            get { return _autoSize; }
            set { _autoSize = value; WidthUpdate(); }
        }
        private bool _autoSize = true;
        public XComboBox()
        {
        }
        private void WidthUpdate()
        {
            // The width is the measured text plus the system vertical scroll-bar width, e.g. 80 px
            // of text and a 17 px scroll bar give 97 px; empty text leaves little more than the
            // scroll-bar width.
            if (_autoSize) this.Width = TextRenderer.MeasureText(this.Text, this.Font).Width + SystemInformation.VerticalScrollBarWidth;
        }
        protected override void OnTextChanged(EventArgs e)
        {
            WidthUpdate();
            base.OnTextChanged(e);
        }
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // This catches selection changes too, so choosing an item also resizes the box.
            WidthUpdate();
            base.OnSelectedIndexChanged(e);
        }
    }
}
