/*
 * A single-line text box that holds plain text, a decimal, an integer or a time in seconds, as
 * chosen by the Set methods. The mode they store decides whether OnTextChanged colours invalid
 * input red and whether losing focus reformats a time. The Get and Is properties parse Text on
 * every read. Enter moves focus to the next control, and a read-only box hides its caret instead
 * of selecting its text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace Pelbenor
{
    // Однострочное поле ввода
    [DesignerCategory("Code")]
    public class XTextBox : TextBox
    {
        [DllImport("user32.dll")]
        private static extern bool HideCaret(IntPtr hWnd);

        public enum Modes { Text, Double, Int, Time }

        [Browsable(false)]
        public string GetText { get { return Text; } }

        [Browsable(false)]
        public double GetDouble
        {
            get
            {
                double x;
                // Commas become points before invariant parsing, so "1,5" reads as 1.5 and "1,000"
                // as 1; unparsable text gives 0.
                double.TryParse(Text.Replace(',', '.'), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out x);
                return x;
            }
        }

        [Browsable(false)]
        public bool IsDoubleOk
        {
            get
            {
                double t;
                return double.TryParse(Text.Replace(',', '.'), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out t);
            }
        }

        [Browsable(false)]
        public int GetInt
        {
            get
            {
                int x;
                // There is no comma handling here, and unparsable text gives 0.
                int.TryParse(Text, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out x);
                return x;
            }
        }

        [Browsable(false)]
        public bool IsIntOk
        {
            get
            {
                int t;
                return int.TryParse(Text, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out t);
            }
        }

        [Browsable(false)]
        public int GetTime
        {
            get
            {
                try
                {
                    // One part is seconds, two are minutes:seconds and three are
                    // hours:minutes:seconds, so "1:02:03" gives 3723. Any parse error, or more
                    // than three parts, gives 0.
                    string[] str = Text.Split(':');

                    switch (str.Length)
                    {
                        case 1: return int.Parse(str[0], NumberFormatInfo.InvariantInfo);
                        case 2: return int.Parse(str[0], NumberFormatInfo.InvariantInfo) * 60 + int.Parse(str[1], NumberFormatInfo.InvariantInfo);
                        case 3: return int.Parse(str[0], NumberFormatInfo.InvariantInfo) * 3600 + int.Parse(str[1], NumberFormatInfo.InvariantInfo) * 60 + int.Parse(str[2], App.NumberFormat);
                    }
                }
                catch
                { }

                return 0;
            }
        }

        [Browsable(false)]
        public bool IsTimeOk
        {
            get
            {
                try
                {
                    // Every colon-separated part must parse and be non-negative. The number of
                    // parts is not checked, and empty text fails because its single part does not
                    // parse.
                    foreach (string s in Text.Split(':'))
                        if (int.Parse(s, App.NumberFormat) < 0)
                            return false;

                    return true;
                }
                catch
                { }

                return false;
            }
        }

        // Поля
        private Modes _mode = Modes.Text;

        // Конструктор
        public XTextBox()
        { }

        // Операции
        public void SetText(string value = "")
        {
            // The mode is set before Text so that the OnTextChanged raised by the assignment
            // colours the text by the new mode.
            _mode = Modes.Text;
            Text = value;
        }

        public void SetDouble()
        {
            _mode = Modes.Double;
            // Empty text does not parse, so the box shows red until a value is typed.
            Text = "";
        }

        public void SetDouble(double value)
        {
            _mode = Modes.Double;
            Text = value.ToString(NumberFormatInfo.InvariantInfo);
        }

        public void SetDouble(double value, string format)
        {
            _mode = Modes.Double;
            Text = value.ToString(format, NumberFormatInfo.InvariantInfo);
        }

        public void SetInt()
        {
            _mode = Modes.Int;
            Text = "";
        }

        public void SetInt(int value)
        {
            _mode = Modes.Int;
            Text = value.ToString(NumberFormatInfo.InvariantInfo);
        }

        public void SetTime(int value)
        {
            _mode = Modes.Time;
            Text = value.ToString(NumberFormatInfo.InvariantInfo);
            FormatTime();
        }

        private void FormatTime()
        {
            if (IsTimeOk)
            {
                int time = GetTime;

                // Examples: 45 stays "45", 75 becomes "01:15" and 3723 becomes "01:02:03". Text
                // that fails IsTimeOk is left as typed.
                if (time < 60) Text = time.ToString();
                else if (time < 3600) Text = String.Format("{0:00}:{1:00}", time / 60, time % 60);
                else Text = String.Format("{0:00}:{1:00}:{2:00}", time / 3600, time % 3600 / 60, time % 60);
            }
        }

        // Перегрузки
        protected override void WndProc(ref Message m)
        {
            // Messages with this number are dropped without reaching the base TextBox.
            if (m.Msg != 0x1503) base.WndProc(ref m);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Цвет текста красный, если введенные данные не соответствуют требованиям, иначе обычный
            switch (_mode)
            {
                case Modes.Double: ForeColor = IsDoubleOk ? SystemColors.WindowText : Color.Red; break;
                case Modes.Int: ForeColor = IsIntOk ? SystemColors.WindowText : Color.Red; break;
                case Modes.Time: ForeColor = IsTimeOk ? SystemColors.WindowText : Color.Red; break;
            }

            base.OnTextChanged(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (_mode == Modes.Time)
                FormatTime();

            base.OnLostFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter нажимаем- переходим к следующему полю
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                // Handled and SuppressKeyPress keep the key out of the box; focus then moves
                // forward among tab stops, wrapping past the last one.
                Parent.SelectNextControl(this, true, true, true, true);
            }

            base.OnKeyDown(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // A read-only box skips SelectAll and also skips base.OnGotFocus, so its GotFocus
            // event is not raised.
            if (ReadOnly)
            {
                // Mono has no HideCaret; the caret then stays.
                try { HideCaret(Handle); } catch (TypeLoadException) { }
            }
            else
            {
                // Selecting all the text lets typing replace the whole value.
                SelectAll();
                base.OnGotFocus(e);
            }
        }
    }
}
