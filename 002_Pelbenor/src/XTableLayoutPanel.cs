/*
 * A TableLayoutPanel with a transparent default background whose OnPaint draws nothing and skips
 * the base call, so no Paint event handlers are raised.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Pelbenor
{
    [DesignerCategory("Code")]
    public class XTableLayoutPanel : TableLayoutPanel
    {
        /// <summary>
        /// DefaultValue matches the constructor, so the designer does not serialize Transparent.
        /// </summary>
        [DefaultValue(typeof(Color), "Transparent")]
        public new Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        public XTableLayoutPanel()
            : base()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e)
        { }
    }
}
