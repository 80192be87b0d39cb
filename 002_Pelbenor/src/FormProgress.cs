/*
 * A borderless progress dialog: static methods record a maximum, a step count, a text, an error
 * flag and a stop request on the one live instance, and the timer copies them to the labels on
 * each tick. An error halts the animation and the timer. A stop request, from Stop or from the
 * button, closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor {
    public partial class FormProgress : XForm {
        /// <summary>
        /// Set only by a constructor that passes the App.IsLng check. Every static member reads
        /// through it, so such an instance must exist first.
        /// </summary>
        private static FormProgress _instance;

        private int _max;
        private int _counter;

        private bool _stop;

        private string _text;
        private bool _error;

        public static bool IsStopped { get { return _instance._stop; } }

        public FormProgress() {
            InitializeComponent();
            Lng.ParentAdd(this, components);

            if (!App.IsLng) return;

            _instance = this;

            // Icon
            Icon = App.Icon;

            // Buttons
            xButtonStop.Image = Res.GetImage("Buttons.Abort.ico");

            xBusy.Running = true;
        }

        public static void Start(int max) {
            _instance._max = max;
        }

        public static void Stop() {
            _instance._stop = true;
        }

        public static void Step() {
            _instance._counter++;
        }

        public static void SetText(string text) {
            _instance._text = text;
        }

        public static void SetError() {
            _instance._error = true;
        }

        /// <summary>
        /// After Start(10) and three Step calls, the label reads "3 / 10".
        /// </summary>
        private void timerUpdate_Tick(object sender, EventArgs e) {
            // Progress
            xLabelProgress.Text = string.Format("{0} / {1}", _counter, _max);

            // Text
            xLabelText.Text = _text;

            // Error
            if (_error) {
                xBusy.Running = false;
                xLabelText.Blink(-1);

                // Once the timer has stopped, a later Stop call no longer closes the form; only
                // the button still does.
                timerUpdate.Stop();
            }

            // Stop
            if (_stop) Close();
        }

        private void xButtonStop_Click(object sender, EventArgs e) {
            // Animate then stop
            Animate.Fancy(sender, xTableLayoutPanel);

            // Keeps IsStopped reporting true after the form has closed.
            _stop = true;

            Close();
        }

        private void FormProgress_FormClosed(object sender, FormClosedEventArgs e) {
            // Release
            Lng.ParentDelete(this);
        }
    }
}
