using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Small visual effects: the feedback of a clicked button and the showing of popups.
	/// </summary>
	public static class Animate
	{
		public enum Effect
		{
			Slide
		}

		/// <summary>
		/// Shows a hidden control. The effect, its time in milliseconds and its direction in
		/// degrees are hints; a visible control stays as it is, its owner closes it.
		/// </summary>
		public static void Do(Control control, Effect effect, int time, int direction)
		{
			if (!control.Visible) control.Show();
		}

		/// <summary>
		/// Click feedback: the clicked control flashes in the highlight colour for 100 ms.
		/// </summary>
		public static void Fancy(object sender, Control container)
		{
			Control control = sender as Control;
			if (control == null || container == null || !container.Contains(control)) return;

			Color color = control.BackColor;
			control.BackColor = SystemColors.Highlight;
			control.Refresh();

			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += (s, e) =>
			{
				timer.Dispose();
				if (!control.IsDisposed) control.BackColor = color;
			};
			timer.Start();
		}
	}
}
