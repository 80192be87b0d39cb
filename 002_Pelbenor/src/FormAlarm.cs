/*
 * Shows one modal alarm window over the main form when the device is off, with a warning picture,
 * a blinking label and a background thread that beeps until the window closes. AlarmDeviceOff
 * moves creation onto the main form's thread, and closing the window sets the flag that ends the
 * beep loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Allows to alarm that device is off.
	/// </summary>
	public partial class FormAlarm : XForm
	{
		private static FormAlarm _instance = null;

		/// <summary>
		/// Alarm that the device is off.
		/// </summary>
		public static void AlarmDeviceOff()
		{
			if (_instance == null) FormMain.Instance.BeginInvoke(new MethodInvoker(() =>
			{
				// Checked again on the UI thread, because several calls can be queued before the
				// first one opens the dialog.
				if (_instance != null) return;
				_instance = new FormAlarm();
				_instance.ShowDialog(FormMain.Instance);
				_instance.Dispose();
				_instance = null;
			}));
		}

		private bool _stop = false;

		public FormAlarm()
		{
			InitializeComponent();
			Lng.ParentAdd(this, components);
			if (App.IsLng)
			{
				this.Icon = App.Icon;
				this.xButtonClose.Image = Res.GetImage("Buttons.Abort.ico");
				this.pictureBox.Image = Res.GetImage("Images.Danger.png");
				// The window takes half the working area and is offset by a quarter, which centres
				// it: a 1920x1040 area at 0,0 gives 960x520 at 480,260.
				this.Width = SystemInformation.WorkingArea.Width / 2;
				this.Height = SystemInformation.WorkingArea.Height / 2;
				this.Left = SystemInformation.WorkingArea.Width / 4 + SystemInformation.WorkingArea.Left;
				this.Top = SystemInformation.WorkingArea.Height / 4 + SystemInformation.WorkingArea.Top;
				this.xLabelDeviceOff.Font = new System.Drawing.Font(this.xLabelDeviceOff.Font.FontFamily, this.Height / 10, System.Drawing.FontStyle.Regular);
				this.xLabelDeviceOff.Blink(-1);

				new Thread(() => { while (!_stop) Beep.Alarm(); }).Start();
			}
		}

		private void xButtonClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void FormAlarm_FormClosed(object sender, FormClosedEventArgs e)
		{
			this._stop = true;
			Lng.ParentDelete(this);
		}
	}
}
