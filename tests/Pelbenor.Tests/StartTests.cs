using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

public class StartTests
{
	/// <summary>
	/// Keeps the statics a start changes (profile, device, offline and language flags, main window
	/// and the events its windows subscribe to) and gives them back, after closing the board link
	/// as App.Run does at its end.
	/// </summary>
	sealed class Kept : IDisposable
	{
		/// <summary>The board links' and the hook's events, which the devices and windows subscribe to.</summary>
		static readonly FieldInfo[] _events = Fixture.Events(typeof(PelbenorCom), typeof(Com), typeof(Hook));
		static readonly FieldInfo _status = typeof(ChildStatus).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
		static readonly FieldInfo[] _statics = new[] { typeof(Profile).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(Devices).GetField("Current"), typeof(App).GetField("IsOfflineMode"), typeof(App).GetField("_isLng", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(FormMain).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static), _status,
			typeof(ConfigBase).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static), typeof(Profile).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static) }.Concat(_events).ToArray();
		readonly object[] _values = _statics.Select(field => field.GetValue(null)).ToArray();

		/// <summary>The events start empty, as in a new program: no device of an earlier test switches outputs,
		/// and no status window of an earlier test's main window takes the units.</summary>
		public Kept()
		{
			foreach (FieldInfo field in _events) field.SetValue(null, null);
			_status.SetValue(null, null);
			// The outputs are unknown until the board reports them; no write of an earlier test waits for its echo.
			foreach (string name in new[] { "_digitalOutputsNew", "_digitalOutputs" })
				typeof(PelbenorCom).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, name.EndsWith("New") ? (object)0 : 0u);
		}

		public void Dispose()
		{
			Com.Close();
			PelbenorCom.Disconnect();
			for (int i = 0; i < _statics.Length; i++) _statics[i].SetValue(null, _values[i]);
		}
	}

	/// <summary>A new profile made by the new-profile dialog, its board port set, loaded as the profile manager loads it.</summary>
	static void NewProfile(string model, string port)
	{
		typeof(App).GetField("_isLng", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		string name = "start-test-" + Guid.NewGuid().ToString("N");
		using (FormProfileNew form = new FormProfileNew())
		{
			Func<string, Control> field = n => (Control)typeof(FormProfileNew).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			field("xTextBoxName").Text = name;
			((ComboBox)field("xComboBoxDevice")).SelectedItem = model.Substring(0, model.Length - 1) + "0";
			((ComboBox)field("xComboBoxType")).SelectedItem = model;
			Profile.CreateNew();
		}
		Profile.Instance.CommunicationPort = port;
		Profile.Instance.Save();
		Assert.True(Profile.Load(name));
	}

	/// <summary>board.py for the model on the port in the working folder, where Mono opens the port.</summary>
	static Process Board(string model, string port, string args = "")
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "stubs", "board.py"))) dir = Path.GetDirectoryName(dir);
		ProcessStartInfo info = new ProcessStartInfo("python3", string.Format("\"{0}\" --model {1} --port {2} --dir . {3}", Path.Combine(dir, "stubs", "board.py"), model, port, args))
			{ UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Environment.CurrentDirectory };
		info.EnvironmentVariables.Remove("LD_PRELOAD");
		Process board = Process.Start(info);
		board.StandardOutput.ReadLine(); // printed once the port link is there
		return board;
	}

	static void Stop(Process board, string port)
	{
		board.Kill();
		board.WaitForExit();
		File.Delete(port);
	}

	/// <summary>
	/// The start-up window as App.Run shows it: the test starts once it is shown, and it closes
	/// itself with OK when the test and the preload have passed. When the test stops on an error,
	/// Offline is clicked if asked, else the window is closed. Returns the messages it showed.
	/// </summary>
	static string[] Startup(out DialogResult result, bool offline = false)
	{
		using (FormStartup form = new FormStartup())
		using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
		{
			Func<string, object> field = n => typeof(FormStartup).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			ListView list = (ListView)field("listView");
			Button buttonOffline = (Button)field("huttonOffline");
			timer.Tick += (sender, e) =>
			{
				if (!buttonOffline.Enabled || list.Items.Count == 0) return;
				timer.Stop();
				if (offline) buttonOffline.PerformClick(); else form.Close();
			};
			timer.Start();
			result = form.ShowDialog();
			return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
		}
	}

	[Theory]
	[InlineData("CS500", "COM17")]
	[InlineData("CS501", "COM18")]
	[InlineData("CS902", "COM19")]
	public void StartupTestPassesAgainstTheBoardOfEachLinkKind(string model, string port)
	{
		using (new Kept())
		{
			NewProfile(model, port);
			Process board = Board(model, port);
			try
			{
				DialogResult result;
				string[] messages = Startup(out result);
				Assert.Equal(DialogResult.OK, result);
				Assert.Contains(string.Format(Lngo.Txt("FormStartup.Test.Com.Open.Ok"), port), messages);
				Assert.Contains(Lngo.Txt("FormStartup.Test.Passed"), messages);
				Assert.DoesNotContain(Msg.Startup.Eeprom, messages);
			}
			finally { Stop(board, port); }
		}
	}

	[Theory]
	[InlineData("CS500")]
	[InlineData("CS902")]
	public void WithoutTheBoardTheTestStopsOnThePortAndOfflineStillStarts(string model)
	{
		using (new Kept())
		{
			NewProfile(model, "COM16");
			DialogResult result;
			string[] messages = Startup(out result, true);
			Assert.Equal(DialogResult.OK, result);
			Assert.Contains(string.Format(Lngo.Txt("FormStartup.Test.Com.Open.Error"), "COM16"), messages);
			Assert.DoesNotContain(Lngo.Txt("FormStartup.Test.Passed"), messages);
			Assert.True(App.IsOfflineMode);
		}
	}

	[Fact]
	public void OldBoardEepromIsWrittenOnceWhenItsPowerOnOutputsDiffer()
	{
		using (new Kept())
		{
			NewProfile("CS500", "COM15");
			Process board = Board("CS500", "COM15", "--eeprom-outputs 0");
			try
			{
				DialogResult result;
				Assert.Contains(Msg.Startup.Eeprom, Startup(out result));
				Com.Close();
				Thread.Sleep(1500); // the board takes its power-on state again once the port is closed
				Assert.DoesNotContain(Msg.Startup.Eeprom, Startup(out result));
				Assert.Equal(DialogResult.OK, result);
			}
			finally { Stop(board, "COM15"); }
		}
	}

	[Fact]
	public void ClosedMainWindowKeepsItsWindowsShownForTheNextStart()
	{
		using (new Kept())
		{
			NewProfile("CS902", "COM1");
			App.IsOfflineMode = true;
			DataBase.CheckProfile();
			Devices.Current.DataInit();
			FormMain main = new FormMain();
			foreach (Pelbenor.Layout.LayoutWindow window in Profile.Instance.LayoutData) window.Layouts[0].V = true;
			main.Show();
			main.Close();
			Assert.All(Profile.Instance.LayoutData, window => Assert.True(window.Layouts[0].V, window.Name));
		}
	}

	/// <summary>
	/// A size byte below 2 after the lead byte is noise: the board link goes on to the next frame,
	/// here the "3.1" board's answer to the version request.
	/// </summary>
	[Fact]
	public void NoiseBeforeAFrameLeavesTheBoardLinkReading()
	{
		FieldInfo[] parser = new[] { "_version", "_comReadState", "_comReadSize" }.Select(name => typeof(PelbenorCom).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)).ToArray();
		object[] values = parser.Select(field => field.GetValue(null)).ToArray();
		using (new Kept())
		{
			// A pty on COM14 that answers the version request with 2A 00, then 2A 05 00 31 CRC.
			ProcessStartInfo info = new ProcessStartInfo("python3", "-c \"import os, pty, tty, time; m, s = pty.openpty(); tty.setraw(s); os.symlink(os.ttyname(s), 'COM14'); print(flush=True); "
				+ "os.read(m, 4); os.write(m, bytes([0x2A, 0, 0x2A, 5, 0, 0x31, 0xE8])); time.sleep(60)\"") { UseShellExecute = false, RedirectStandardOutput = true };
			info.EnvironmentVariables.Remove("LD_PRELOAD");
			Process board = Process.Start(info);
			board.StandardOutput.ReadLine();
			try
			{
				Assert.True(PelbenorCom.Connect("COM14"));
				Assert.True(Fixture.Until(() => PelbenorCom.Version == "3.1"));
			}
			finally
			{
				PelbenorCom.Disconnect();
				Stop(board, "COM14");
				for (int i = 0; i < parser.Length; i++) parser[i].SetValue(null, values[i]);
			}
		}
	}
}
