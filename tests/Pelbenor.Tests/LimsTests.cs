/*
 * Tests that take LIMS data both ways through the running program: sample ids and weights come in
 * over TCP or from a CSV file and end up in the analysis window, and a stored result goes out over
 * TCP, into a text file and into an XML file. The Program helper builds a CS902 profile whose
 * config points at the LIMS import and export settings written for the test. It starts the main
 * window and the LIMS parts the way App.Run does, and on Dispose restores every static it
 * replaced. Loopback listeners stand in for the LIMS server; the program connects to them as a
 * client.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Pelbenor;
using Xunit;

public class LimsTests
{
	/// <summary>
	/// Non-public static: the binding for the program's private statics read and replaced below.
	/// </summary>
	const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;

	/// <summary>
	/// A CS902 profile whose config names the given LIMS import and export files, started offline
	/// with the LIMS parts joined to the main window as App.Run joins them. The LIMS events start
	/// empty, as in a new program, so no window closed by an earlier test handles them. Disposing
	/// stops them and restores the statics the program changes.
	/// </summary>
	sealed class Program : IDisposable
	{
		static readonly FieldInfo[] _statics = { typeof(App).GetField("IsOfflineMode"), typeof(App).GetField("_isLng", Hidden),
			typeof(FormMain).GetField("_instance", Hidden), typeof(ConfigBase).GetField("Changed", Hidden), typeof(Profile).GetField("Changed", Hidden),
			typeof(LimsImport).GetField("Event", Hidden), typeof(LimsExport).GetField("Event", Hidden),
			typeof(Profile).GetField("_instance", Hidden), typeof(Devices).GetField("Current"), typeof(App).GetField("_numberFormat", Hidden),
			typeof(LimsImport).GetField("_tcp", Hidden), typeof(LimsExport).GetField("_tcp", Hidden), typeof(ChildStatus).GetField("_instance", Hidden) };
		/// <summary>
		/// Saved by the field initializer before the constructor replaces indices 0, 1, 5, 6 and 9
		/// to 11; Dispose writes all thirteen back.
		/// </summary>
		readonly object[] _values = _statics.Select(field => field.GetValue(null)).ToArray();
		public readonly FormMain Main;
		public readonly string Folder;

		public Program(string import, string export)
		{
			_statics[0].SetValue(null, true);
			_statics[1].SetValue(null, true);
			// Clearing both LIMS events means handlers left by windows of earlier tests do not
			// receive this test's data.
			_statics[5].SetValue(null, null);
			_statics[6].SetValue(null, null);
			// A point decimal separator, so weights and results read and print as in the expected
			// strings, such as 250.0.
			_statics[9].SetValue(null, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." });
			// Each of import and export gets its own Tcp object, so no connection is left over
			// from an earlier test.
			_statics[10].SetValue(null, new Tcp());
			_statics[11].SetValue(null, new Tcp());
			Folder = Path.Combine(App.PathProfiles, Fixture.LoadNewProfile("lims", "CS902"));
			Devices.Current.CreateProfile();
			ConfigBase config = Devices.Current.GetConfig();
			config.LimsAuto = true;
			// Each settings text is written to a file in the profile folder and its path is stored
			// in the config; a null argument leaves that side unconfigured.
			if (import != null) File.WriteAllText(config.LimsImport = Path.Combine(Folder, "import.txt"), import);
			if (export != null) File.WriteAllText(config.LimsExport = Path.Combine(Folder, "export.txt"), export);
			Devices.Current.Deinit();

			DataBase.CheckProfile();
			Devices.Current.DataInit();
			Main = new FormMain();
			// The LIMS parts are joined to the main window after DataInit and before Show, in the
			// order the helper's summary describes.
			LimsImport.Init(Main);
			LimsExport.Init(Main);
			FormLIMS.Init();
			Main.Show();
			Application.DoEvents();
		}

		public void Dispose()
		{
			// The LIMS parts are shut down before the main window they were joined to is disposed.
			LimsImport.DeInit();
			LimsExport.DeInit();
			Main.Dispose();
			for (int i = 0; i < _statics.Length; i++) _statics[i].SetValue(null, _values[i]);
		}
	}

	static T Field<T>(object owner, string name)
	{
		// Reads a private instance field by the object's runtime type, so it works for any window
		// or Tcp object.
		return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	static FormLIMS Lims()
	{
		return (FormLIMS)typeof(FormLIMS).GetField("_instance", Hidden).GetValue(null);
	}

	static string Ids()
	{
		// The LIMS list as one string, for example S-2(1100.0) for one id with its weight.
		return string.Join(",", Field<ListBox>(Lims(), "listBoxId").Items.Cast<object>());
	}

	static TcpListener Listen()
	{
		// Port 0 lets the system choose a free loopback port; Port reads the port it chose.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		return listener;
	}

	static int Port(TcpListener listener)
	{
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	static TcpClient Accept(TcpListener listener)
	{
		// Fixture.Until polls for 10 s at most, so a client that never connects fails here instead
		// of blocking in AcceptTcpClient.
		Assert.True(Fixture.Until(listener.Pending));
		return listener.AcceptTcpClient();
	}

	[Fact]
	public void IdsFromTheLimsServerReachTheAnalysisThroughTheLimsList()
	{
		TcpListener lims = Listen();
		// The import settings make the program a client of the listener at the port just chosen,
		// with the weight at offset 0 and 6 long, the id from offset 7, and X as the cancel
		// prefix.
		using (Program program = new Program("source=tcp\nmode=client\nhost=127.0.0.1\nport=" + Port(lims) + "\nweight=0\nweightlength=6\nid=7\nidcancel=X\n", null))
		using (TcpClient client = Accept(lims))
		{
			// Weight in the first six characters, the id from the 8th on; the last record cancels S-1.
			byte[] records = Encoding.ASCII.GetBytes("1000.0 S-1\r\n1100.0 S-2\r\n------ XS-1\r\n");
			client.GetStream().Write(records, 0, records.Length);
			Assert.True(Fixture.Until(() => Ids() == "S-2(1100.0)"), Ids());

			ChildAnalysis analysis = program.Main.MdiChildren.OfType<ChildAnalysis>().Single();
			// The LIMS button does not return until the list is closed, so a timer checks every
			// 100 ms and clicks huttonSelect once the list is visible; the checks below rely on
			// that click.
			System.Windows.Forms.Timer pick = new System.Windows.Forms.Timer { Interval = 100 };
			pick.Tick += (sender, e) => { if (Lims().Visible) { pick.Stop(); Field<Button>(Lims(), "huttonSelect").PerformClick(); } };
			pick.Start();
			Button button = Field<Button>(analysis, "xButtonLIMS");
			typeof(ChildAnalysis).GetMethod("xButtonLIMS_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(analysis, new object[] { button, EventArgs.Empty });
			Assert.Equal("S-2", Field<Control>(analysis, "xComboBoxId").Text);
			Assert.Equal("1100.0", Field<Control>(analysis, "xTextBoxWeight").Text);
		}
		lims.Stop();
	}

	[Fact]
	public void CsvFileInTheProfileFolderGivesIdAndWeightColumnsAndIsDeleted()
	{
		using (Program program = new Program("source=file\ntype=csv\ndelimiter=;\nid=1\nweight=2\npath=Import/Samples.csv\nidcancel=X\n", null))
		{
			string file = Path.Combine(program.Folder, "Import", "Samples.csv");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// A blank line and one without its weight column are skipped.
			File.WriteAllText(file, "1;S-7;900.5\n\n2;XS-8;0\n3;S-9\n");
			// The file disappearing shows the import has read it.
			Assert.True(Fixture.Until(() => !File.Exists(file)));
			// XS-8 carries the cancel prefix in front of S-8, which is not in the list, so only
			// S-7 remains.
			Assert.True(Fixture.Until(() => Ids() == "S-7(900.5)"), Ids());
		}
	}

	[Fact]
	public void StoredResultGoesToTheLimsOverTcpAndIntoTheFileAndTheXml()
	{
		TcpListener lims = Listen();
		// The template prints ID, the id, ;, the weight as 0.0, ;, carbon as 0.0000, and CR LF:
		// weight 250 and result 0.01234 give ID 4711;250.0;0.0123.
		string template = "text=ID \nvar=id\nchar=59\nformat={0:0.0}\nvar=weight\nchar=59\nformat={0:0.0000}\nvar=resultc\nchar=13\nchar=10\n";
		using (Program program = new Program(null, "destination=tcp\ndestination=file\nexport=auto\nmode=client\nhost=127.0.0.1\nport=" + Port(lims) + "\npath=out.txt\n" + template))
		using (TcpClient client = Accept(lims))
		{
			Tcp tcp = (Tcp)typeof(LimsExport).GetField("_tcp", Hidden).GetValue(null);
			// The export connection must be up before the result is stored, or the line could be
			// missed on the socket.
			Assert.True(Fixture.Until(() => Field<TcpClient>(tcp, "_client") != null));
			CS902.BLOB blob = CS902.BLOB.Create();
			blob.SampleID = "4711";
			blob.SampleWeight = 250;
			blob.Channels[0] = true;
			blob.Data[0] = new double[] { 0, 1, 0 };
			// The blob uses the config's factors so the stored result carries the profile's
			// calibration.
			blob.Factors = Devices.Current.GetConfig().Factors;
			blob.Results[0] = 0.01234;
			// With export=auto, storing the result is what sends it to both destinations.
			typeof(DeviceBase).GetMethod("ResultAdd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Devices.Current, new object[] { blob });

			client.GetStream().ReadTimeout = 5000;
			// ReadLine drops the CR LF that the file copy below keeps.
			Assert.Equal("ID 4711;250.0;0.0123", new StreamReader(client.GetStream(), Encoding.ASCII).ReadLine());
			Assert.Equal("ID 4711;250.0;0.0123\r\n", File.ReadAllText(Path.Combine(program.Folder, "out.txt")));

			XmlDocument xml = new XmlDocument();
			xml.Load(Directory.GetFiles(program.Folder, "lims????.xml").Single());
			Assert.Equal("4711", xml.SelectSingleNode("/pelbenor/analyse/number").InnerText);
			// Compared to nine decimals after parsing with the program's number format.
			Assert.Equal(0.01234, double.Parse(xml.SelectSingleNode("/pelbenor/results/element[name='c']/value").InnerText, App.NumberFormat), 9);
		}
		lims.Stop();
	}
}
