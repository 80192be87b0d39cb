/*
 * Shows one blinking warning label in a borderless, always-on-top window at the bottom-right of
 * its screen's working area. SetMessage builds the window only when none exists, so a call while
 * one is shown keeps the first text. ClearMessage disposes the timer and closes the window. The
 * FormClosing handler cancels any close while _timer is set, so only ClearMessage, which nulls it
 * first, can close the window. Both methods take _lock.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor {
	public class Warning {

		private object _lock;
		private Form _form;
		private Timer _timer;

		private static readonly Lazy<Warning> _instance = new Lazy<Warning>(() => new Warning());

		/// <summary>
		/// Gets the singleton instance of Warning.
		/// </summary>
		public static Warning Instance {
			get { return _instance.Value; }
		}

		public Warning() {
			_lock = new object();
		}

		public void SetMessage(string message) {
			lock (_lock) {
				if (_form == null) {
					// Fuchsia as both back color and transparency key makes the form's background
					// invisible, leaving only the label.
					_form = new Form {
						TopMost = true, TopLevel = true, ShowInTaskbar = false,
						FormBorderStyle = FormBorderStyle.None, ControlBox = false, BackColor = Color.Fuchsia,
						TransparencyKey = Color.Fuchsia, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink
					};

					_form.FormClosing += (s, e) => e.Cancel = (_timer != null);

					// The label stays hidden until the first tick has placed the window.
					Label activeLabel = new Label {
						Text = message, BackColor = Color.White,
						AutoSize = false, BorderStyle = BorderStyle.Fixed3D, Visible = false
					};
					// The font is tripled before AutoSize is turned on, so the label sizes to the
					// larger text.
					activeLabel.Font = new Font(activeLabel.Font.FontFamily, activeLabel.Font.Size * 3);
					activeLabel.AutoSize = true;
					_form.Controls.Add(activeLabel);

					// The first tick fires almost at once; it then switches to a 500 ms interval
					// for blinking.
					_timer = new Timer { Interval = 1, Enabled = true };
					_timer.Tick += (s, e) => {
						activeLabel.Visible = true;
						_timer.Interval = 500;
						activeLabel.ForeColor = (activeLabel.ForeColor == Color.Red) ? Color.Black : Color.Red;

						// Position is recomputed on every tick because the auto-sized form's Width
						// and Height follow the label.
						Screen screen = Screen.FromControl(_form);
						_form.Location = new Point(
							screen.WorkingArea.Left + screen.WorkingArea.Width - _form.Width,
							screen.WorkingArea.Top + screen.WorkingArea.Height - _form.Height);
					};

					// Showing the form would take focus, so the previously active form, if any, is
					// reactivated.
					Form saveform = Form.ActiveForm;
					_form.Show();
					if (saveform != null) saveform.Activate();
				}
			}
		}

		public void ClearMessage() {
			lock (_lock) {
				if (_form != null) {
					_timer.Dispose();
					_timer = null;
					_form.Close();
					_form = null;
				}
			}
		}
	}
}
