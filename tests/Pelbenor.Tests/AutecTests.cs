using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

public class AutecTests
{
	const int STX = 0x02, ETX = 0x03, DLE = 0x10, NAK = 0x15;
	// Autec is internal to the program.
	static readonly Type Autec = typeof(App).Assembly.GetType("Pelbenor.Autec");

	/// <summary>
	/// The automation master: the far end of a pseudo-terminal whose other end Autec opens as its
	/// port (test.sh preloads the pty shim, as start.sh does for the program).
	/// </summary>
	sealed class Master : IDisposable
	{
		[StructLayout(LayoutKind.Sequential)] struct PollFd { public int Fd; public short Events, Revents; }
		[DllImport("libc")] static extern int posix_openpt(int flags);
		[DllImport("libc")] static extern int grantpt(int fd);
		[DllImport("libc")] static extern int unlockpt(int fd);
		[DllImport("libc")] static extern IntPtr ptsname(int fd);
		[DllImport("libc")] static extern int poll(ref PollFd fd, uint count, int timeout);
		[DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
		[DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
		[DllImport("libc")] static extern int close(int fd);

		readonly int _fd = posix_openpt(0x102);    // O_RDWR | O_NOCTTY
		public readonly string Port;

		public Master()
		{
			grantpt(_fd);
			unlockpt(_fd);
			Port = Marshal.PtrToStringAnsi(ptsname(_fd));
		}

		public void Send(params int[] bytes)
		{
			write(_fd, bytes.Select(b => (byte)b).ToArray(), (IntPtr)bytes.Length);
		}

		/// <summary>The next byte, or -1 after the timeout (ms).</summary>
		public int Read(int timeout = 1500)
		{
			byte[] b = new byte[1];
			for (DateTime end = DateTime.Now.AddMilliseconds(timeout); DateTime.Now < end; Thread.Sleep(10))
			{
				PollFd fd = new PollFd { Fd = _fd, Events = 1 };
				if (poll(ref fd, 1, 10) > 0 && (fd.Revents & 1) != 0 && (long)read(_fd, b, (IntPtr)1) == 1) return b[0];
			}
			return -1;
		}

		/// <summary>The payload with DLE doubled, DLE ETX and BCC: the XOR of all of them.</summary>
		public static int[] Frame(params int[] payload)
		{
			List<int> frame = payload.SelectMany(b => b == DLE ? new[] { b, b } : new[] { b }).Concat(new[] { DLE, ETX }).ToList();
			frame.Add(frame.Aggregate((a, b) => a ^ b));
			return frame.ToArray();
		}

		/// <summary>STX, and once DLE invites it, the frame; the byte that answers the frame.</summary>
		public int Request(int[] frame)
		{
			Send(STX);
			Assert.Equal(DLE, Read());
			Send(frame);
			return Read();
		}

		/// <summary>Autec's reply to an acknowledged request, unstuffed; null when none comes.</summary>
		public int[] Reply()
		{
			if (Read() != STX) return null;
			Send(DLE);
			List<int> frame = new List<int>();
			// DLE ETX ends it where the DLE is not the second of a doubled pair.
			while (frame.Count < 2 || frame[frame.Count - 2] != DLE || frame[frame.Count - 1] != ETX || frame.Count(b => b == DLE) % 2 == 0)
			{
				frame.Add(Read());
				if (frame.Last() < 0) return null;
			}
			Assert.Equal(frame.Aggregate((a, b) => a ^ b), Read());
			Send(DLE);
			List<int> payload = new List<int>();
			for (int i = 0; i < frame.Count - 2; i++) payload.Add(frame[frame[i] == DLE ? i++ : i]);
			return payload.ToArray();
		}

		public int[] Ask(params int[] payload)
		{
			Assert.Equal(DLE, Request(Frame(payload)));
			return Reply();
		}

		public void Dispose()
		{
			close(_fd);
		}
	}

	/// <summary>
	/// The program offline with a new profile of the model, its main window up and the link
	/// started as App.Run starts it, on the port the configuration names. Disposing closes the
	/// window, which ends the link, and restores the statics it changed.
	/// </summary>
	sealed class Link : IDisposable
	{
		const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;
		static readonly FieldInfo[] _statics = new[] { typeof(App).GetField("IsOfflineMode"), typeof(App).GetField("_isLng", Static),
			typeof(FormMain).GetField("_instance", Static), typeof(Profile).GetField("_instance", Static), typeof(Devices).GetField("Current"),
			typeof(ConfigBase).GetField("Changed", Static), typeof(Profile).GetField("Changed", Static) }
			.Concat(new[] { "_port", "_autecClose", "_autecRestart", "_autecCommunication", "AutecStatus", "AutecDescription" }.Select(name => Autec.GetField(name, Static))).ToArray();
		readonly object[] _values = _statics.Select(field => field.GetValue(null)).ToArray();
		readonly FormMain _main;
		public readonly Master Master = new Master();

		public Link(string model)
		{
			_statics[0].SetValue(null, true);
			_statics[1].SetValue(null, true);
			Fixture.LoadNewProfile("autec", model);
			Devices.Current.CreateProfile();
			DataBase.CheckProfile();
			Devices.Current.DataInit();
			_main = new FormMain();
			((Common.IAutec)Devices.Current.GetConfig()).UseAutecCommunication = Master.Port;
			Autec.GetMethod("Start").Invoke(null, null);
			_main.Show();
			// Autec sends NAK once it has the port open and set up.
			Assert.Equal(NAK, Master.Read(5000));
		}

		public void Dispose()
		{
			_main.Close();
			// The link notices the flag within one read timeout, or one idle second when it has no
			// port; the flag also ends it when a failed test left an analysis that keeps the
			// window open. It must have ended before the flag is put back.
			_statics[8].SetValue(null, true);
			Thread.Sleep(1500);
			((IDisposable)_statics[7].GetValue(null))?.Dispose();
			_main.Dispose();
			Master.Dispose();
			for (int i = 0; i < _statics.Length; i++) _statics[i].SetValue(null, _values[i]);
		}
	}

	[Fact]
	public void MasterReadsTheStatusAndStartsAndAbortsAnAnalysisWithItsWeightAndId()
	{
		using (Link link = new Link("CS802"))
		{
			// Ready, whatever the flow and furnace flags, at description Ready.
			int[] status = link.Master.Ask(1);
			Assert.Equal(new[] { 1, 0, 0 }, new[] { status[0], status[1] & 1, status[2] });

			// 1234.5 as a big-endian float, then the id in 16 bytes.
			int[] start = new[] { 4, 0x44, 0x9A, 0x50, 0x00 }.Concat("AUTEC-1".Select(c => (int)c)).Concat(new int[9]).ToArray();
			Assert.Equal(new[] { 4, 0 }, link.Master.Ask(start));
			for (int i = 0; i < 100 && !Analysis.IsRunning; i++) { Application.DoEvents(); Thread.Sleep(20); }
			Assert.True(Analysis.IsRunning);
			Assert.Equal("AUTEC-1", typeof(Analysis).GetField("_id", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
			Assert.Equal(1234.5, typeof(Analysis).GetField("_weight", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));

			Assert.Equal(new[] { 5, 1 }, link.Master.Ask(5));
			for (int i = 0; i < 200 && Analysis.IsRunning; i++) { Application.DoEvents(); Thread.Sleep(20); }
			Assert.False(Analysis.IsRunning);
		}
	}

	[Fact]
	public void WrongBccIsRefusedAndARequestShorterThanItsCommandGetsNoReply()
	{
		using (Link link = new Link("CS802"))
		{
			int[] status = Master.Frame(1);
			status[status.Length - 1] ^= 0xFF;
			Assert.Equal(NAK, link.Master.Request(status));
			Assert.Equal(-1, link.Master.Read());

			Assert.Equal(DLE, link.Master.Request(Master.Frame(4, 0x44, 0x9A)));
			Assert.Null(link.Master.Reply());
			Application.DoEvents();
			Assert.False(Analysis.IsRunning);
		}
	}

	[Fact]
	public void DleInARequestAndInAReplyGoesDoubledAndTimesAboveAByteGoAs255()
	{
		using (Link link = new Link("CS802"))
		{
			// Reset flags 10 0 0 0 0 reset the first counter only.
			Profile.Instance.Deficiency.Elements[0].Value = Profile.Instance.Deficiency.Elements[1].Value = 50;
			Assert.Equal(new[] { 9, 1 }, link.Master.Ask(9, DLE, 0, 0, 0, 0));
			Assert.Equal(new[] { 100.0, 50.0 }, Profile.Instance.Deficiency.Elements.Take(2).Select(e => e.Value));

			Devices.Current.GetConfig().TimeMin = DLE;
			Devices.Current.GetConfig().TimeMax = 300;
			int[] config = link.Master.Ask(2);
			Assert.Equal(99, config.Length);
			Assert.Equal(new[] { DLE, 255 }, config.Skip(6).Take(2));
		}
	}

	[Fact]
	public void ReplyMeetingTheMastersStxIsDroppedWithNak()
	{
		using (Link link = new Link("CS802"))
		{
			Assert.Equal(DLE, link.Master.Request(Master.Frame(1)));
			Assert.Equal(STX, link.Master.Read());
			link.Master.Send(STX);
			Assert.Equal(NAK, link.Master.Read());
			Assert.Equal(-1, link.Master.Read());
			Assert.Equal(1, link.Master.Ask(1)[0]);
		}
	}

	[Fact]
	public void CleanerOnTheOldBoardKeepsTheOtherOutputs()
	{
		uint outputs = Com.DigitalOutputs;
		using (Link link = new Link("CS800"))
		{
			Com.DigitalOutputs = 0x20;
			Assert.Equal(new[] { 12, 1 }, link.Master.Ask(12));
			Assert.Equal(0x2Cu, Com.DigitalOutputs);
		}
		Com.DigitalOutputs = outputs;
	}
}
