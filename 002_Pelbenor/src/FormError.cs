using System;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Shows an error that App.DumpError has logged, in a PopupError on the current main form.
	/// Callable from any thread; before a form is shown the error is only in the log.
	/// </summary>
	public static class FormError
	{
		public static void Error(DateTime time, object error, string description)
		{
			Form parent = App.ParentForm;
			if (parent == null || parent.IsDisposed || !parent.IsHandleCreated) return;

			string text = string.Format("[{0:HH:mm:ss}] {1}", time, description);
			if (error is Exception) text += "\n" + (error as Exception).Message;

			try
			{
				parent.BeginInvoke(new Action(() =>
				{
					if (!parent.IsDisposed) PopupError.Show(text, parent, 0, 0);
				}));
			}
			catch (InvalidOperationException)
			{
				// The form closed meanwhile: the error stays in the log.
			}
		}
	}
}
