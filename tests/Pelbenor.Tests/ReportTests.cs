using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

public class ReportTests
{
	/// <summary>
	/// The program offline on a new CS902 profile with its main window and two stored results, as
	/// DeviceTests starts it. Disposing closes the window and restores the flags and events it
	/// changed; the profile and device stay this test's, as in DeviceTests (putting the previous
	/// ones back made a later ConfigTests case fail now and then).
	/// </summary>
	sealed class Program : IDisposable
	{
		static readonly FieldInfo[] _statics = { typeof(App).GetField("IsOfflineMode"), typeof(App).GetField("_isLng", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(FormMain).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(ConfigBase).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(Profile).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static) };
		readonly object[] _values = _statics.Select(field => field.GetValue(null)).ToArray();
		public readonly FormMain Main;
		public readonly DateTime[] Ids;

		public Program()
		{
			_statics[0].SetValue(null, true);
			_statics[1].SetValue(null, true);
			Fixture.LoadNewProfile("report", "CS902");
			Devices.Current.CreateProfile();
			DataBase.CheckProfile();
			Devices.Current.DataInit();
			Main = new FormMain();
			Main.Show();
			Ids = new[] { Result(100, 1), Result(300, 2) };
			Application.DoEvents();
		}

		/// <summary>A stored result of carbon and sulphur: triangles of the given height, height/100 %.</summary>
		static DateTime Result(double weight, double height)
		{
			CS902.BLOB blob = CS902.BLOB.Create();
			blob.SampleWeight = weight;
			for (int channel = 0; channel < 2; channel++)
			{
				blob.Channels[channel] = true;
				blob.Data[channel] = new double[] { 0, height / 2, height, height / 2, 0 };
				blob.Factors[channel] = new Factor();
				blob.Results[channel] = height / 100;
			}
			return (DateTime)typeof(DeviceBase).GetMethod("ResultAdd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Devices.Current, new object[] { blob });
		}

		public T Child<T>() where T : Form
		{
			return Main.MdiChildren.OfType<T>().Single();
		}

		/// <summary>Drops the results on a window, as a right-button drag from the results grid does.</summary>
		public void Drop(Form window)
		{
			Fixture.Drop(window, Ids);
		}

		public void Dispose()
		{
			Main.Dispose();
			for (int i = 0; i < _statics.Length; i++) _statics[i].SetValue(null, _values[i]);
		}
	}

	static void Click(Form window, string menuItem)
	{
		((MenuItem)window.GetType().GetField(menuItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).PerformClick();
	}

	/// <summary>
	/// Runs open, which shows a modal T; a timer reads each T shown and closes it.
	/// </summary>
	internal static string[] Answer<T>(Action open, Func<T, string> read) where T : Form
	{
		string[] seen = new string[0];
		using (Timer timer = new Timer { Interval = 300 })
		{
			timer.Tick += (sender, e) =>
			{
				foreach (T form in Application.OpenForms.OfType<T>().ToArray())
				{
					seen = seen.Concat(new[] { read(form) }).ToArray();
					form.Close();
				}
			};
			timer.Start();
			open();
		}
		return seen;
	}

	[Fact]
	public void StandardReportOfTwoResultsListsTheirValuesAndStatistic()
	{
		using (Program program = new Program())
		{
			ChildReport report = program.Child<ChildReport>();
			program.Drop(report);
			Click(report, "menuItemReportExportNotepad");

			string text = File.ReadAllText(Path.Combine(Profile.Instance.FullPath, "notepad.txt"));
			double[] carbon = program.Ids.Select(id => (double)Devices.Current.Results.Rows.Find(id)["c"]).ToArray();
			Assert.NotEqual(carbon[0], carbon[1]);
			foreach (double c in carbon)
				Assert.Contains(FormatResult.Format(c), text);
			NumberFormatInfo point = new NumberFormatInfo { NumberDecimalSeparator = "." };
			Assert.Contains(string.Format(Lngo.Txt("ChildReport.Statistic.Export.Average"), Msg.Column.Carbon,
				carbon.Average().ToString(Devices.Current.GetConfig().FormatStatistic, point)), text);
		}
	}

	/// <summary>
	/// A custom report takes its fonts and logo from report.cfg, renders its pages in the preview and
	/// stores the properties back, with the fonts the printing filled in.
	/// </summary>
	[Fact]
	public void CustomReportPreviewsItsPagesWithTheStoredPropertiesAndStoresThemBack()
	{
		using (Program program = new Program())
		{
			ChildReport report = program.Child<ChildReport>();
			program.Drop(report);
			string file = Path.Combine(Profile.Instance.FullPath, "report.cfg");
			App.Serialize(file, new ChildReport.Properties { DrawLogo = "", FontItems = new ReportFont(new Font(FontFamily.GenericSansSerif, 12)) });

			string[] pages = Answer<FormPreview>(() => Click(report, "menuItemGenerateCustomReport"), preview => preview.Controls.Find("labelPage", true)[0].Text);

			Assert.Equal(new[] { "1 / 1" }, pages);
			ChildReport.Properties stored = (ChildReport.Properties)App.Deserialize(file, typeof(ChildReport.Properties));
			Assert.Equal("", stored.DrawLogo);
			Assert.Equal(12, stored.FontItems.font.Size);
			Assert.NotNull(stored.FontCaptions);
		}
	}

	/// <summary>
	/// The calibration PDF lists the channel's factors and the dropped results; a second PDF replaces
	/// the first.
	/// </summary>
	[Fact]
	public void CalibrationPdfHoldsTheChannelsValuesEachTimeItIsMade()
	{
		using (Program program = new Program())
		{
			ChildCalibrate calibrate = program.Child<ChildCalibrate>();
			program.Drop(calibrate);
			// The window is hidden in the default layout, where PerformClick does nothing.
			Action pdf = () => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(calibrate.Controls.Find("xButtonPdf", true)[0], new object[] { EventArgs.Empty });
			string file = Path.Combine(Profile.Instance.FullPath, "calibration.pdf");
			Func<string> content = () => Encoding.ASCII.GetString(new iTextSharp.text.pdf.PdfReader(File.ReadAllBytes(file)).GetPageContent(1));

			// No PDF viewer here: the program says so in a message.
			Answer<FormMessage>(pdf, message => "");
			Assert.Contains("(300.0)", content());

			Devices.Current.GetConfig().Factors[0].Calibration = 1.2345;
			Answer<FormMessage>(pdf, message => "");
			Assert.Contains("(1.2345)", content());
		}
	}
}
