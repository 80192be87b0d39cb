/*
 * Turns stored measurement records, keyed by their DateTime id, into text and delivers it to a
 * file, a TCP peer, or both. The text layout and all switches come from a line-based settings
 * file. Parse resets every switch to its default and rebuilds the item list; Export filters by
 * manual or automatic mode and hands ids to ExportFile and to the TCP queue. In connect-once mode
 * a connection is opened per record, the Tcp Connected event drives ExportTcp, and a timer gives
 * up on a slow connect. Results are reported through Event on the thread of the control given to
 * Init.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Static exporter. Record IDs for TCP queue in _ids, and each Generate call turns one id into
	/// one block of text laid out by _items. Settings come from the file named in the device config
	/// and are reloaded only when that file name changes.
	/// </summary>
	public class LimsExport
	{
		/// <summary>
		/// Raised through BeginInvoke on the Init control, so handlers run on that control's thread
		/// and are skipped while it has no handle.
		/// </summary>
		public static event EventDelegate Event;

		private static Tcp _tcp = new Tcp();
		private static Control _invoke;
		/// <summary>
		/// Settings file currently loaded; ConfigBase_ConfigChanged compares the device config
		/// against it to decide whether to reparse.
		/// </summary>
		private static string _path;
		private static ArrayList _ids = new ArrayList();
		/// <summary>
		/// Ordered Item list; Generate walks it from start to end for every record.
		/// </summary>
		private static ArrayList _items = new ArrayList();

		// config
		private static bool _exportAuto;
		private static bool _exportManual;
		private static bool _notifyError;
		private static bool _notifyOk;
		// file
		private static bool _fileEnabled;
		private static string _filePath;
		private static string _fileOpenWith;
		private static string _decimalPoint;
		// tcp
		private static bool _tcpEnabled;
		private static bool _tcpConnectOnce;
		private static bool _tcpServer;
		private static int _tcpPort;
		private static string _tcpHost;
		private static int _tcpTimeoutConnect;

		/// <summary>
		/// Used only in connect-once mode; a tick means no Connected event arrived within
		/// _tcpTimeoutConnect milliseconds.
		/// </summary>
		private static Timer _tcpTimerConnect;

		/// <summary>
		/// Must run before the first config change or Export, because Parse and Export use the
		/// timer created here.
		/// </summary>
		public static void Init(Control control)
		{
			_invoke = control;
			_tcpTimerConnect = new Timer();
			_tcpTimerConnect.Tick += new EventHandler(TcpTimerConnect_Tick);

			// A config change reparses the settings only when it names a different settings file.
			ConfigBase.Changed += new Action(ConfigBase_ConfigChanged);
			_tcp.Event += new Tcp.EventDelegate(Tcp_Event);
		}

		public static void DeInit()
		{
			_tcpTimerConnect.Stop();
			_tcp.Stop();
		}

		/// <summary>
		/// With export=manual, automatic calls return here at once, and the reverse for
		/// export=auto. File and TCP can both run for the same ids.
		/// </summary>
		public static void Export(bool manual, DateTime[] ids)
		{
			if (manual && !_exportManual) return;
			if (!manual && !_exportAuto) return;
			if (_fileEnabled) ExportFile(ids);
			if (_tcpEnabled)
			{
				foreach (DateTime id in ids) _ids.Add(id);
				if (_tcpConnectOnce)
				{
					// A running timer means a connection is already pending; the ids just queued
					// are sent by that cycle, which reconnects for each remaining id.
					if (_tcpTimerConnect.Enabled) return;
					TcpConnect();
					// Reset each time because Parse can change _tcpTimeoutConnect.
					_tcpTimerConnect.Interval = _tcpTimeoutConnect;
					_tcpTimerConnect.Start();
				}
				else ExportTcp();
			}
		}

		/// <summary>
		/// Server mode listens on _tcpPort; client mode connects to "host:port", e.g. host lims and
		/// port 12345 give "lims:12345".
		/// </summary>
		private static void TcpConnect()
		{
			if (_tcpServer) _tcp.Start(_tcpPort);
			else _tcp.Connect(_tcpHost + ":" + _tcpPort);
		}

		/// <summary>
		/// Sends one record per Send. A failed send discards the whole queue, not just the current
		/// record. The id leaves the queue before anything can throw.
		/// </summary>
		private static void ExportTcp()
		{
			// Expects at least one queued id.
			DateTime id = (DateTime)_ids[0];
			_ids.RemoveAt(0);
			string data = Generate(id);
			if (!_tcp.Send(data))
			{
				_ids.Clear();
				if (_notifyError) DoEvent(EventType.Error, "tcp export");
			}
			else
			{
				// Connect-once closes after each record and reconnects for the next, whose
				// Connected event calls this method again; Ok is raised only after the last one.
				if (_tcpConnectOnce)
				{
					_tcp.Stop();
					if (_ids.Count > 0)
					{
						TcpConnect();
						return;
					}
				}
				else if (_ids.Count > 0)
				{
					// In always-connected mode the queue is drained by recursion on the open
					// connection.
					ExportTcp();
					return;
				}

				if (_notifyOk) DoEvent(EventType.Ok, null);
			}
		}

		/// <summary>
		/// Writes all the records into a single file.
		/// </summary>
		private static void ExportFile(DateTime[] ids)
		{
			// Every id is concatenated into one string, so all records of one Export call land in
			// a single file.
			string data = "";
			foreach (DateTime id in ids) data += Generate(id);
			// _filePath is a composite format with DateTime.Now as {0}, e.g.
			// "out_{0:yyyyMMddHHmmss}.txt" gives a new name per second; a path without
			// placeholders is overwritten each export.
			string filename = string.Format(_filePath, DateTime.Now);
			string directory = System.IO.Directory.GetCurrentDirectory();
			try
			{
				// Relative file names resolve against the profile folder; the finally block
				// restores the previous directory even when writing fails.
				System.IO.Directory.SetCurrentDirectory(Profile.Instance.FullPath);
				using (StreamWriter sw = new StreamWriter(filename, false)) sw.Write(data);
				// The configured program is started with the file name as its argument.
				if (_fileOpenWith != "") Process.Start(_fileOpenWith, filename);
				System.IO.Directory.SetCurrentDirectory(directory);
				if (_notifyOk) DoEvent(EventType.Ok, null);
			}
			catch (Exception ex)
			{
				App.DumpError(ex, "LimsExport.ExportFile");
				if (_notifyError) DoEvent(EventType.Error, "file export");
			}
			finally
			{
				System.IO.Directory.SetCurrentDirectory(directory);
			}
		}

		/// <summary>
		/// syntax records the step reached, for the error message; on an exception the text built
		/// so far is returned, so a record can end early.
		/// </summary>
		private static string Generate(DateTime id)
		{
			string syntax = "blob";
			string data = "";
			try
			{
				BLOBBase blob = Devices.Current.GetBLOB(id);
				double[][] graphs = Common.DecodeForCalculation(blob.Data);
				syntax = "array";
				foreach (Item item in (Item[])_items.ToArray(typeof(Item)))
				{
					// Literal text is itself passed as the format string, so "{11}" inside it
					// becomes CRLF, as for every item.
					if (!item.Parameter)
					{
						data += ApplyFormat(item.Value, null);
						continue;
					}
					syntax = "syntax " + item.Value + " format " + item.Format;
					// Variable names arrive lowercased from Parse.
					if (item.Value == "datetimenow")
					{
						data += ApplyFormat(item.Format, DateTime.Now);
						continue;
					}
					if (item.Value == "winuser")
					{
						data += ApplyFormat(item.Format, WindowsIdentity.GetCurrent().Name);
						continue;
					}
					if (item.Value == "user")
					{
						data += ApplyFormat(item.Format, App.ParameterUser);
						continue;
					}
					if (item.Value == "profile")
					{
						data += ApplyFormat(item.Format, Profile.Instance.Name);
						continue;
					}
					if (item.Value == "device")
					{
						data += ApplyFormat(item.Format, Profile.Instance.DeviceFullName);
						continue;
					}
					if (item.Value == "datetime")
					{
						data += ApplyFormat(item.Format, id);
						continue;
					}
					if (item.Value == "id")
					{
						data += ApplyFormat(item.Format, blob.SampleID);
						continue;
					}
					if (item.Value == "application")
					{
						// Starts from the device config name, then a public field named
						// Application overrides it, then a property named Application; a member
						// the blob type lacks throws and is ignored.
						string app = Devices.Current.GetConfig().Name;
						try { app = blob.GetType().GetField("Application").GetValue(blob).ToString(); }
						catch { }
						try { app = blob.GetType().GetProperty("Application").GetValue(blob, null).ToString(); }
						catch { }
						data += ApplyFormat(item.Format, app);
						continue;
					}
					if (item.Value == "time")
					{
						data += ApplyFormat(item.Format, blob.FieldTime);
						continue;
					}
					if (item.Value == "timemin")
					{
						data += ApplyFormat(item.Format, blob.TimeMin);
						continue;
					}
					if (item.Value == "timemax")
					{
						data += ApplyFormat(item.Format, blob.TimeMax);
						continue;
					}
					if (item.Value == "weight")
					{
						data += ApplyFormat(item.Format, blob.SampleWeight);
						continue;
					}
					if (item.Value == "channels")
					{
						data += ApplyFormat(item.Format, Common.DecodeChannels(blob.Channels));
						continue;
					}
					// The last character selects the channel and the rest the quantity, e.g.
					// "result3" gives syntax2 "result" and ch 2. A letter is resolved by
					// Common.GetChannelForResult. A digit 0 gives ch -1, and so does a channel at
					// or beyond Channel.Instance.Count; -1 yields NaN, false, or no output.
					string syntax2 = item.Value.Substring(0, item.Value.Length - 1);
					char c = item.Value.ToUpper()[item.Value.Length - 1];
					int ch = char.IsDigit(c) ? c - '1' : Common.GetChannelForResult(c, blob);
					if (ch >= Channel.Instance.Count) ch = -1;
					if (syntax2 == "result")
					{
						data += ApplyFormat(item.Format, (ch == -1 ? double.NaN : blob.Results[ch]));
						continue;
					}
					if (syntax2 == "blank")
					{
						data += ApplyFormat(item.Format, (ch == -1 ? double.NaN : blob.Factors[ch].Blank));
						continue;
					}
					if (syntax2 == "cal")
					{
						data += ApplyFormat(item.Format, (ch == -1 ? double.NaN : blob.Factors[ch].Calibration));
						continue;
					}
					if (syntax2 == "bcal")
					{
						data += ApplyFormat(item.Format, (ch == -1 ? double.NaN : blob.Factors[ch].BaseCalibration));
						continue;
					}
					if (syntax2 == "lin")
					{
						data += ApplyFormat(item.Format, (ch == -1 ? double.NaN : blob.Factors[ch].Linearity));
						continue;
					}
					if (syntax2 == "avg")
					{
						data += ApplyFormat(item.Format, (ch == -1 ? double.NaN : blob.Averages[ch]));
						continue;
					}
					if (syntax2 == "en")
					{
						data += ApplyFormat(item.Format, (ch == -1 ? false : blob.Channels[ch]));
						continue;
					}
					if (syntax2 == "comp")
					{
						data += ApplyFormat(item.Format, (ch == -1 ? double.NaN : blob.Comporator[ch]));
						continue;
					}
					if (syntax2 == "area")
					{
						// Area is computed from the decoded graph with the channel's linearity and
						// fixed remaining arguments.
						data += ApplyFormat(item.Format, (ch == -1 ? double.NaN : Factor.CalculateResult(
							graphs[ch], blob.Factors[ch].Linearity, 1, 1, 1, null, 0, 100)));
						continue;
					}
					if (syntax2 == "arraygraph")
					{
						// One piece per sample: {0} is the value, {1} is i/2 (sample 5 gives 2.5),
						// {2} the index; a format ending in {11} puts each on its own line.
						if (ch != -1 && blob.Data[ch] != null)
							for (int i = 0; i < blob.Data[ch].Length; i++) data += ApplyFormat(item.Format, blob.Data[ch][i], i / 2d, i);
						continue;
					}
					if (syntax2 == "arraympcal")
					{
						// One piece per calibration point: {0} result, {1} standard, {2} index.
						if (ch != -1 && blob.Factors[ch] != null && blob.Factors[ch].MPCalibration != null)
							for (int i = 0; i < blob.Factors[ch].MPCalibration.Length; i++)
								data += ApplyFormat(item.Format, blob.Factors[ch].MPCalibration[i].Result, blob.Factors[ch].MPCalibration[i].Standart, i);
						continue;
					}
					// An unknown name stops the record; items already formatted stay in the
					// returned text.
					throw new Exception("Unknown value " + item.Value);
				}
			}
			catch (Exception ex)
			{
				App.DumpError(ex, "LimsExport.Generate " + syntax);
				if (_notifyError) DoEvent(EventType.Error, Msg.Lims.ExportParse + " " + syntax);
			}
			return data;
		}

		/// <summary>
		/// {0} to {2} take the values and {11} is CRLF; {3} to {10} are null.
		/// </summary>
		private static string ApplyFormat(string format, object value, object value2 = null, object index = null)
		{
			// Cloned so changing the separator leaves App.NumberFormat untouched; with
			// decimalpoint=, the format {0:0.0} renders 1.5 as "1,5".
			System.Globalization.NumberFormatInfo decimalHelper = (System.Globalization.NumberFormatInfo)App.NumberFormat.Clone();
			decimalHelper.NumberDecimalSeparator = _decimalPoint;
			return string.Format(decimalHelper, format, value, value2, index, null, null, null, null, null, null, null, "\r\n");
		}

		/// <summary>
		/// The connection did not arrive in time: the socket is stopped and every waiting id is
		/// dropped.
		/// </summary>
		private static void TcpTimerConnect_Tick(object sender, EventArgs e)
		{
			(sender as Timer).Stop();
			App.DumpError("Connection timeout " + _tcpTimeoutConnect, "LimsExport.TimerConnect");
			_tcp.Stop();
			_ids.Clear();
			if (_notifyError) DoEvent(EventType.Error, null);
		}

		private static void Tcp_Event(Tcp.EventType type, string message)
		{
			try
			{
				// Connection errors are logged only for user levels above 12.
				if (type == Tcp.EventType.ConnectionError && App.UserLevel > 12) App.DumpError(message, "LimsExport tcp error");
				// In always-connected mode Connected triggers nothing here; sending is driven by
				// Export.
				if (type == Tcp.EventType.Connected && _tcpConnectOnce)
				{
					_tcpTimerConnect.Stop();
					ExportTcp();
				}
			}
			catch (Exception ex)
			{
				App.DumpError(ex, "LimsExport.TcpEvent( " + type + ", " + message + ")");
			}
		}

		private static void ConfigBase_ConfigChanged()
		{
			if (Devices.Current.GetConfig().LimsExport != _path)
			{
				_path = Devices.Current.GetConfig().LimsExport;
				Parse();
			}
		}

		private static void DoEvent(EventType type, string message)
		{
			// BeginInvoke does not wait, so Tcp callbacks are not blocked by UI handlers.
			if (_invoke != null && _invoke.IsHandleCreated && Event != null) _invoke.BeginInvoke(Event, new object[] { type, message });
		}

		/// <summary>
		/// Stops the TCP link and timer first, restores defaults, then applies the file line by
		/// line; a failure keeps defaults plus the lines read so far and shows a message naming the
		/// step.
		/// </summary>
		private static void Parse()
		{
			string syntax = "deinit";
			try
			{
				_tcp.Stop();
				_tcpTimerConnect.Stop();

				// defaults
				syntax = "set default";
				_items.Clear();
				_exportAuto = true; _exportManual = true;
				_notifyError = true; _notifyOk = false;
				_decimalPoint = ".";
				_fileEnabled = false; _filePath = ""; _fileOpenWith = "";
				_tcpEnabled = false; _tcp.Timeout = 1000;
				_tcpServer = false; _tcpConnectOnce = false; _tcpTimeoutConnect = 5000;
				_tcpEnabled = false; _tcpPort = 12345; _tcpHost = "";

				// No settings file leaves everything at defaults, with file and TCP output off.
				if (string.IsNullOrEmpty(_path)) return;

				// open file
				syntax = "open file";
				using (StreamReader sr = new StreamReader(_path))
				{
					string line;
					// A format applies only to the next var and then reverts, e.g.
					// format={0:0.00}{11}, var=result1, var=avg1 gives avg1 the plain "{0}".
					string formatTemp = "{0}";

					// read line
					syntax = "read line";
					while ((line = sr.ReadLine()) != null)
					{
						// Lines are not trimmed, so only a ';' in the first column marks a
						// comment. A line without '=' fails at the value split and aborts parsing.
						if (line.Length <= 0 || line[0] == ';') continue;
						syntax = "syntax " + line;

						// Split into at most two parts so a value may itself contain '='.
						string param = line.Split(new char[] { '=' }, 2)[0].Trim().ToLower();
						string value = line.Split(new char[] { '=' }, 2)[1];
						string valuelc = value.Trim().ToLower();

						// A known parameter with an unrecognised value falls through to the final
						// throw.
						if (param == "destination")
						{
							// Giving destination twice, once tcp and once file, enables both.
							if (valuelc == "tcp") { _tcpEnabled = true; continue; }
							if (valuelc == "file") { _fileEnabled = true; continue; }
						}
						if (param == "export")
						{
							if (valuelc == "manual") { _exportAuto = false; _exportManual = true; continue; }
							if (valuelc == "auto") { _exportAuto = true; _exportManual = false; continue; }
							if (valuelc == "both") { _exportAuto = true; _exportManual = true; continue; }
						}
						if (param == "notify")
						{
							if (valuelc == "error") { _notifyError = true; _notifyOk = false; continue; }
							if (valuelc == "ok") { _notifyError = false; _notifyOk = true; continue; }
							if (valuelc == "both") { _notifyError = true; _notifyOk = true; continue; }
						}
						if (param == "mode")
						{
							if (valuelc == "server") { _tcpServer = true; continue; }
							if (valuelc == "client") { _tcpServer = false; continue; }
						}
						if (param == "port") { _tcpPort = int.Parse(valuelc); continue; }
						if (param == "host") { _tcpHost = valuelc; continue; }
						if (param == "connected")
						{
							if (valuelc == "always") { _tcpConnectOnce = false; continue; }
							if (valuelc == "once") { _tcpConnectOnce = true; continue; }
						}

						if (param == "timeoutconnect") { _tcpTimeoutConnect = int.Parse(valuelc); continue; }
						if (param == "timeoutsend") { _tcp.Timeout = int.Parse(valuelc); continue; }
						// path, openwith, decimalpoint, text and char values keep their original
						// spacing and case.
						if (param == "path") { _filePath = value; continue; }
						if (param == "openwith") { _fileOpenWith = value; continue; }
						if (param == "decimalpoint") { _decimalPoint = value; continue; }
						if (param == "text") { _items.Add(new Item(false, value)); continue; }
						// char takes a decimal code, e.g. 9 gives a tab; charhex takes hex, e.g.
						// 0D gives a carriage return.
						if (param == "char") { _items.Add(new Item(false, ((char)int.Parse(value)).ToString())); continue; }
						if (param == "charhex") { _items.Add(new Item(false, ((char)int.Parse(value, System.Globalization.NumberStyles.HexNumber)).ToString())); continue; }
						if (param == "var") { _items.Add(new Item(true, valuelc, formatTemp)); formatTemp = "{0}"; continue; }
						if (param == "format") { formatTemp = value; continue; }

						throw new Exception("Unknown parameter or value " + param + "=" + valuelc);
					}
				}

				// tcp connect
				syntax = "tcp connect";
				// Always-connected mode connects now; connect-once waits for Export.
				if (_tcpEnabled && !_tcpConnectOnce) TcpConnect();
			}
			catch (Exception ex)
			{
				App.DumpError(ex, string.Format("LimsExport.Parse {0} {1}", syntax, _path));
				MessageBox.Show(Msg.Lims.ExportParse + " " + syntax, Msg.Lims.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Either literal text, where Parameter is false and Value serves as the format, or a
		/// variable whose lowercased name is Value and whose format is Format.
		/// </summary>
		private class Item
		{
			public bool Parameter;
			public string Value;
			public string Format;

			public Item(bool parameter, string value)
			{
				Parameter = parameter;
				Value = value;
			}

			public Item(bool parameter, string value, string format)
			{
				Parameter = parameter;
				Value = value;
				Format = format;
			}

			public override string ToString()
			{
				return "Item(" + Parameter + ", \"" + Value + "\", \"" + Format + "\"";
			}
		}

		public enum EventType { Error, Ok }
		public delegate void EventDelegate(EventType type, string message);
	}
}
