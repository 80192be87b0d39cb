using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Pelbenor;
using Xunit;

public class WindowTests
{
	/// <summary>
	/// Shows a window inside a host whose text box keeps the focus, so that no Hutton looks up its
	/// help text on opening.
	/// </summary>
	private static Form Host(Form window)
	{
		Form host = new Form();
		host.Controls.Add(new TextBox());
		window.TopLevel = false;
		host.Controls.Add(window);
		window.Show();
		host.Show();
		Application.DoEvents();
		return host;
	}

	/// <summary>
	/// Every help key of a window in Txt names a button of that window, since Hutton sends
	/// "window.button" as the key.
	/// </summary>
	[Fact]
	public void EveryWindowOpensWithAButtonForEachOfItsHelpKeys()
	{
		Form[] windows = { new ChildState(), new ChildComTest(), new ChildLoader(true), new ChildLinearity(), new FormLinearityEdit(),
			new FormHeaterPID(), new FormPreview(), new FormMenuRename(), new FormMPCalibrationAdd(), new FormBalance() };
		foreach (Form window in windows)
			using (Host(window))
			{
				Assert.True(window.Visible && window.Controls.Count > 0, window.Name);
				foreach (FieldInfo key in typeof(Txt).GetNestedType(window.Name)?.GetFields() ?? new FieldInfo[0])
				{
					string id = (string)key.GetValue(null);
					if (!id.StartsWith(window.Name + ".hutton")) continue;
					Control[] found = window.Controls.Find(id.Substring(window.Name.Length + 1), true);
					Assert.True(found.Length == 1 && found[0] is Hutton, id);
				}
			}
	}

	/// <summary>
	/// The pages are rendered through the printer driver, so without an installed printer the
	/// preview stays empty and says why.
	/// </summary>
	[Fact]
	public void PreviewShowsTheDocumentPageByPage()
	{
		PrintDocument document = new PrintDocument();
		int page = 0;
		document.BeginPrint += (sender, e) => page = 0;
		document.PrintPage += (sender, e) =>
		{
			e.Graphics.DrawString("Page " + ++page, SystemFonts.DefaultFont, Brushes.Black, e.MarginBounds.Location);
			e.HasMorePages = page < 3;
		};
		FormPreview preview = new FormPreview();
		FormPreview.Assign(document, new ChildGraph.Properties());
		using (Host(preview))
		{
			Func<string, Control> find = name => preview.Controls.Find(name, true)[0];
			if (PrinterSettings.InstalledPrinters.Count == 0)
			{
				Assert.Equal("0 / 0", find("labelPage").Text);
				Assert.NotEqual("", find("statusBar").Text);
				return;
			}
			Assert.Equal("1 / 3", find("labelPage").Text);
			((Button)find("huttonPageLast")).PerformClick();
			Assert.Equal("3 / 3", find("labelPage").Text);
		}
	}

	/// <summary>
	/// The profile stores the window states and layout slots; every state type needs an XML name
	/// of its own, or the profile cannot be written at all.
	/// </summary>
	[Fact]
	public void ProfileTypesSerializeAndLayoutSlotsReadBack()
	{
		new XmlSerializer(typeof(Profile));

		string file = Path.Combine(Path.GetTempPath(), "pelbenor-layout.xml");
		Layout.LayoutWindow window = new Layout.LayoutWindow();
		window.Name = "ChildLoader";
		window.Layouts = new ChildLayout[] { new ChildLayout { X = 12, W = 300, V = true } };
		Assert.True(App.Serialize(file, new Layout.LayoutWindow[] { window }));
		ChildLayout slot = ((Layout.LayoutWindow[])App.Deserialize(file, typeof(Layout.LayoutWindow[])))[0].Layouts[0];
		Assert.Equal(new object[] { 12, 0, 300, true }, new object[] { slot.X, slot.Y, slot.W, slot.V });
	}

	[Fact]
	public void TcpListenerReceivesOneRecordPerLineAndSendReachesThePeer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		Tcp tcp = new Tcp();
		string received = null;
		ManualResetEvent got = new ManualResetEvent(false);
		tcp.Event += (type, message) => { if (type == Tcp.EventType.Received) { received = message; got.Set(); } };
		tcp.Start(port);
		try
		{
			using (TcpClient client = new TcpClient("127.0.0.1", port))
			{
				NetworkStream stream = client.GetStream();
				byte[] line = Encoding.ASCII.GetBytes("SAMPLE01 0.5012\r\n");
				stream.Write(line, 0, line.Length);
				Assert.True(got.WaitOne(5000));
				Assert.Equal("SAMPLE01 0.5012", received);

				Assert.True(tcp.Send("C=0.12\r\n"));
				stream.ReadTimeout = 5000;
				Assert.Equal("C=0.12", new StreamReader(stream, Encoding.ASCII).ReadLine());
			}
		}
		finally
		{
			tcp.Stop();
		}
	}

	[Fact]
	public void TcpSendWithoutPeerFails()
	{
		Tcp tcp = new Tcp();
		tcp.Stop();
		Assert.False(tcp.Send("C=0.12\r\n"));
	}
}
