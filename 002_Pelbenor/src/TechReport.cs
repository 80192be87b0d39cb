/*
 * Builds the service report as a list of text lines and shows it in a print preview, printing the
 * lines in order down each page. Lines gathers the header lines, the board state, every browsable
 * setting of the profile and of the current device's configuration, and then the tail of the
 * newest error log. Preview pages through that fixed list, which is built once before printing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;

namespace Pelbenor
{
	/// <summary>
	/// The technical report for service: program, machine, profile, board state, the profile's and
	/// the device's settings and the last logged errors, shown in the print preview.
	/// </summary>
	public static class TechReport
	{
		public static void Preview()
		{
			List<string> lines = Lines();
			int next = 0;

			PrintDocument document = new PrintDocument();
			document.DocumentName = "Pelbenor technical report";
			// Resetting the index here lets a second print run, after the preview has rendered,
			// start from the first line instead of past the end.
			document.BeginPrint += (s, e) => next = 0;
			document.PrintPage += (s, e) =>
			{
				using (Font font = new Font(FontFamily.GenericMonospace, 8))
				{
					float y = e.MarginBounds.Top;
					for (; next < lines.Count && y + font.Height <= e.MarginBounds.Bottom; next++, y += font.Height)
						e.Graphics.DrawString(lines[next], font, Brushes.Black, e.MarginBounds.Left, y);
				}
				e.HasMorePages = next < lines.Count;
			};

			using (FormPreview preview = new FormPreview())
			{
				FormPreview.Assign(document, null);
				preview.ShowDialog();
			}
		}

		public static List<string> Lines()
		{
			List<string> lines = new List<string>();
			lines.Add("Pelbenor " + App.Version + ", " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
			lines.Add(Environment.OSVersion + ", " + Environment.MachineName + ", user level " + App.UserLevel);
			lines.Add("Profile " + Profile.Instance.Name + ", device " + Profile.Instance.Device + ", channels " + Profile.Instance.Channels.Channels);

			if (App.IsOfflineMode)
				lines.Add("Offline");
			else if (Devices.IsOldCom)
				lines.Add(string.Format("Board version 0x{0:X2}, outputs {1}, inputs {2}", Com.PacketVersion,
					App.BitString((ushort)Com.DigitalOutputs), App.BitString((ushort)Com.DigitalInputs)));
			else
				lines.Add(string.Format("Board version {0}, outputs {1:X6}, inputs {2}", PelbenorCom.Version,
					PelbenorCom.DigitalOutputs, App.BitString(PelbenorCom.DigitalInputs)));

			AddSettings(lines, "Profile settings", Profile.Instance);
			AddSettings(lines, "Device settings (" + Devices.Current.GetConfig().Name + ")", Devices.Current.GetConfig());

			lines.Add("");
			lines.Add("Last errors");
			// If the folder is missing or holds no *.ERR files, only the heading is added.
			string[] logs = Directory.Exists(App.PathErrors) ? Directory.GetFiles(App.PathErrors, "*.ERR") : new string[0];
			if (logs.Length > 0)
			{
				string[] log = File.ReadAllLines(logs.OrderBy(File.GetLastWriteTime).Last());
				// Only the last 40 lines are kept: a 100-line log skips 60 lines, and a 25-line
				// log skips none.
				lines.AddRange(log.Skip(Math.Max(0, log.Length - 40)));
			}

			return lines;
		}

		private static void AddSettings(List<string> lines, string caption, object settings)
		{
			lines.Add("");
			lines.Add(caption);
			// Each browsable property is written through its type converter in the invariant
			// culture, so the output does not depend on the user's locale.
			foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(settings))
				if (p.IsBrowsable)
					lines.Add("  " + p.Name + " = " + p.Converter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, p.GetValue(settings)));
		}
	}
}
