using System.IO;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Opens the help file beside the program at the topic of the form that asks: the topic of
	/// FormMain is "FormMain.htm".
	/// </summary>
	public static class Help
	{
		public static string File
		{
			get { return Path.Combine(App.PathBin, "Pelbenor.chm"); }
		}

		public static void DisplayTopic(Control control)
		{
			Form form = control as Form ?? control.FindForm();
			string topic = (form ?? control).Name + ".htm";

			if (!System.IO.File.Exists(File))
			{
				FormMessage.Show(File + "\n" + topic, MessageBoxButtons.OK);
				return;
			}

			System.Windows.Forms.Help.ShowHelp(control, File, HelpNavigator.Topic, topic);
		}
	}
}
