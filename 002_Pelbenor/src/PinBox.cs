/*
 * Shows a row of checkboxes inside a GroupBox, one per bit, and reads or writes them by index or
 * as a packed number. BitCount rebuilds the boxes in a panel kept right-aligned inside a filling
 * container, with bit 0 at the right. Each box's CheckedChanged is routed to ChangedEvent with
 * that box's index, including changes made through Set and SetFromFlag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
    [DesignerCategory("Code")]
    public class PinBox : GroupBox
    {
        /// <summary>
        /// Each box is 8 pixels wide, with an extra 8-pixel gap after every eighth box. For 8 bits
        /// the panel is (8 + 8/8) * 8 = 72 pixels and box 0 sits at 64; for 16 bits it is 144
        /// pixels and box 8 sits at 64. The old boxes are disposed first, and a value of zero or
        /// less leaves no boxes.
        /// </summary>
        [Description("Get or set number of pins for control")]
        public int BitCount
        {
            get
            {
                return _bitCount;
            }
            set
            {
                _bitCount = value;
                if (_bits != null)
                    foreach (CheckBox box in _bits) box.Dispose();
                _bits = null;
                _panel.Controls.Clear();
                if (_bitCount > 0)
                {
                    _bits = new CheckBox[value];
                    _panel.Width=(value + value/8) * 8;
                    _panel.Left = _container.Width - _panel.Width;
                    for (int n = 0, k = _panel.Width - 8; n < value; n++, k-=8)
                    {
                        _bits[n] = new CheckBox();
                        _panel.Controls.Add(_bits[n]);
                        _bits[n].Bounds = new Rectangle(k, 0, 8, 16);
                        if ((n % 8) == 7) k -= 8;
                        _bits[n].FlatStyle = FlatStyle.System;
                        _bits[n].TabIndex = n;
                        _bits[n].CheckedChanged += new EventHandler(PinBox_CheckedChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Disables the inner panel, so the boxes ignore clicks but Set and SetFromFlag can still
        /// change them.
        /// </summary>
        [Description("Readonly state for bits")]
        public bool ReadOnly
        {
            get
            {
                return !_panel.Enabled;
            }
            set
            {
                _panel.Enabled = !value;
            }
        }

        private CheckBox[] _bits = null;
        private Panel _panel = new Panel();
        private Panel _container = new Panel();
        private int _bitCount = 0;

        [Description("Event fired then bit was changed")]

        public event ChangedDelegate ChangedEvent = null;
        /// <summary>
        /// Receives the bit index and the box's new state.
        /// </summary>
        public delegate void ChangedDelegate(object sender, int index, bool state);

        /// <summary>
        /// The container fills the group box, and the panel sits at the container's right edge; the
        /// SizeChanged handler keeps it there after resizes.
        /// </summary>
        public PinBox()
            : base()
        {
            Controls.Add(_container);
            _container.Dock = DockStyle.Fill;
            _container.Controls.Add(_panel);
            _panel.Top = 0;
            _panel.Height = 16;
            FlatStyle = FlatStyle.System;
            Size = new Size(72, 32);
            BitCount = 8;
            BitCount = 8;
            _container.SizeChanged += new EventHandler(_container_SizeChanged);
        }

        private void _container_SizeChanged(object sender, EventArgs e)
        {
            _panel.Left = _container.Width - _panel.Width;
        }

        /// <summary>
        /// An index at or past BitCount reads as false.
        /// </summary>
        public bool Get(int index)
        {
            if (index < _bitCount) return _bits[index].Checked;
            else return false;
        }

        /// <summary>
        /// Box n sets bit n, for up to 64 boxes; for example, boxes 0 and 2 checked give 5.
        /// </summary>
        public ulong GetBits()
        {
            ulong res = 0;
            ulong bit = 1;
            for (int n = 0; n < _bitCount && n < 64; n++, bit *= 2)
                if (_bits[n].Checked) res += bit;
            return res;
        }

        public void Set(int index)
        {
            Set(index, true);
        }

        public void Set(int index, bool state)
        {
            if (index < _bitCount) _bits[index].Checked = state;
        }

        /// <summary>
        /// Box i takes bit i of flag, and each box whose state changes raises ChangedEvent.
        /// </summary>
        public void SetFromFlag(uint flag)
        {
            uint bit = 1;
            for (int i = 0; i < _bitCount; i++, bit *= 2)
                _bits[i].Checked = (flag & bit)!=0;
        }


        /// <summary>
        /// Finds the sender's index by scanning _bits from the start.
        /// </summary>
        private void PinBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ChangedEvent !=null)
            {
                int index=0;
                while (_bits[index] != sender) index++;
                ChangedEvent(this, index, _bits[index].Checked);
            }
        }
    }
}
