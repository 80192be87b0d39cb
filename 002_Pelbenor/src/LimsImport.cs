/*
 * Reads a sample id and a weight from LIMS input, arriving as TCP messages or as a polled file,
 * and reports them through Event on the thread of the control given to Init. Parse loads the
 * settings file named in the device config, resets defaults, opens the TCP link and starts the
 * file timer; ConfigBase_ConfigChanged reruns it only when that file name changes. Fields are
 * found by character offset and length in a text line or message, or by column index in a CSV
 * line. Ids starting with the cancel prefix become IdCancel events over TCP and are skipped in
 * files.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Pelbenor
{
	public class LimsImport
	{
		public static event EventDelegate Event;

		/// <summary>
		/// An offset or column of -1 means the field is not configured.
		/// </summary>
		public static bool IsId { get { return _id != -1; } }
		public static bool IsWeight { get { return _weight != -1; } }
		/// <summary>
		/// Prefix marking a cancelled id; empty disables the check.
		/// </summary>
		public static string IDCancel { get { return _idCancel; } }

		private static Tcp _tcp = new Tcp();
		private static Timer _fileTimer;
		private static Control _invoke;
		private static string _path;

		//config
		private static int _id;
		/// <summary>
		/// A length of 0 means the field runs to the end of the line or message.
		/// </summary>
		private static int _idLength;
		private static int _weight;
		private static int _weightLength;

		private static string _idCancel;

		//file
		private static bool _fileEnabled;
		private static string _filePath;
		private static int _fileInterval;
		private static bool _fileTypeCSV;
		private static string _fileDelimiter;

		//tcp
		private static bool _tcpEnabled;
		private static bool _tcpServer;
		private static int _tcpPort;
		private static string _tcpHost;

		public static void Init(Control control)
		{
			_invoke = control;
			ConfigBase.Changed += new Action(ConfigBase_ConfigChanged);
			_tcp.Event += new Tcp.EventDelegate(Tcp_Event);

			_fileTimer = new Timer();
			_fileTimer.Tick += new EventHandler(FileTimer_Tick);
		}

		public static void DeInit()
		{
			_tcp.Stop();
			_fileTimer.Stop();
		}

		private static void Tcp_Event(Tcp.EventType type, string message)
		{
			try
			{
				if (type == Tcp.EventType.Received)
				{
					if (_id != -1)
					{
						// E.g. id=2, idlength=4 on "AB1234XY" gives "1234"; idlength=0 gives
						// "1234XY". A message too short throws, is logged, and reports nothing
						// further.
						string id = _idLength > 0 ? message.Substring(_id, _idLength) : message.Substring(_id);
						// The cancel payload is the id without the IDCancel prefix. No weight event
						// follows.
						if (_idCancel.Length > 0 && id.StartsWith(_idCancel)) { DoEvent(EventType.IdCancel, id.Substring(IDCancel.Length)); return; }
						DoEvent(EventType.Id, id);
					}
					if (_weight != -1)
					{
						string weight = _weightLength > 0 ? message.Substring(_weight, _weightLength) : message.Substring(_weight);
						DoEvent(EventType.Weight, weight);
					}
				}
				if (type == Tcp.EventType.ConnectionError && App.UserLevel > 12) App.DumpError(message, "LimsImport tcp error");
				// The Connected event carries the remote host.
				if (type == Tcp.EventType.Connected) DoEvent(EventType.Connected, _tcp.RemoteHost);
				if (type == Tcp.EventType.Disconnected) DoEvent(EventType.Disconnected, null);
			}
			catch (Exception ex)
			{
				App.DumpError(ex, "LimsImport.TcpEvent( " + type + ", " + message + ")");
			}
		}

		/// <summary>
		/// Each tick reads the whole file, reports its lines in order and then deletes it; an
		/// exception before the delete leaves the file to be read again next tick. Relative paths
		/// resolve against the profile folder, and the previous directory is restored.
		/// </summary>
		private static void FileTimer_Tick(object sender, EventArgs e)
		{
			string directory = System.IO.Directory.GetCurrentDirectory();
			try
			{
				System.IO.Directory.SetCurrentDirectory(Profile.Instance.FullPath);
				if (!System.IO.File.Exists(_filePath)) return;
				using (StreamReader sr = new StreamReader(_filePath))
				{
					while (sr.Peek() >= 0)
					{
						string line = sr.ReadLine();
						if (_fileTypeCSV)
						{
							// The delimiter is a whole string, so it may be several characters
							// long.
							string[] parts = line.Split(new string[] { _fileDelimiter }, StringSplitOptions.None);
							// A line without the columns, a blank one too, is skipped, so that it
							// cannot stop the file before its delete and repeat the lines before it.
							if (parts.Length <= Math.Max(_id, _weight)) continue;
							if (_id != -1)
							{
								// In files a cancelled id is skipped without any event, and so is
								// the weight on that line.
								if (_idCancel.Length > 0 && parts[_id].StartsWith(_idCancel)) continue;
								DoEvent(EventType.Id, parts[_id]);
							}
							if (_weight != -1) DoEvent(EventType.Weight, parts[_weight]);
						}
						else
						{
							// The same for a line that ends before the id or weight.
							if (line.Length < Math.Max(_id + _idLength, _weight + _weightLength)) continue;
							if (_id != -1)
							{
								string id = _idLength > 0 ? line.Substring(_id, _idLength) : line.Substring(_id);
								if (_idCancel.Length > 0 && id.StartsWith(_idCancel)) continue;
								DoEvent(EventType.Id, id);
							}
							if (_weight != -1)
							{
								string weight = _weightLength > 0 ? line.Substring(_weight, _weightLength) : line.Substring(_weight);
								DoEvent(EventType.Weight, weight);
							}
						}
					}
				}
				// Deleted only after every line is read, so each line is reported once.
				System.IO.File.Delete(_filePath);
				System.IO.Directory.SetCurrentDirectory(directory);
			}
			catch (Exception ex)
			{
				App.DumpError(ex, "LimsImport.TimerTick");
			}
			finally
			{
				System.IO.Directory.SetCurrentDirectory(directory);
			}
		}

		private static void ConfigBase_ConfigChanged()
		{
			if (Devices.Current.GetConfig().LimsImport != _path)
			{
				_path = Devices.Current.GetConfig().LimsImport;
				Parse();
			}
		}

		private static void DoEvent(EventType type, string message)
		{
			if (_invoke != null && _invoke.IsHandleCreated && Event != null) _invoke.BeginInvoke(Event, new object[] { type, message });
		}

		/// <summary>
		/// Raises ConfigEmpty when no settings file is named, ConfigExists after a successful read,
		/// and ConfigError with a message box on any failure.
		/// </summary>
		private static void Parse()
		{
			string syntax = "deinit";
			try
			{
				_tcp.Stop();
				_fileTimer.Stop();

				//set default
				syntax = "set default";
				_id = -1; _idLength = 0;
				_weight = -1; _weightLength = 0;
				_fileEnabled = false; _filePath = ""; _fileInterval = 1; _fileTypeCSV = false; _fileDelimiter = ";";
				_tcpEnabled = false;
				_tcpServer = false; _tcpPort = 12345; _tcpHost = "";
				_idCancel = "";

				if (string.IsNullOrEmpty(_path)) { DoEvent(EventType.ConfigEmpty, null); return; }

				//open file
				syntax = "open file";
				using (StreamReader sr = new StreamReader(_path))
				{
					//read line
					syntax = "read line";
					string line;
					while ((line = sr.ReadLine()) != null)
					{
						// Lines are trimmed here, so indented comments are allowed.
						line = line.Trim();
						if (line.Length <= 0 || line[0] == ';') continue;
						syntax = "syntax " + line;

						string param = line.Split(new char[] { '=' })[0].Trim().ToLower();
						string value = line.Split(new char[] { '=' }, 2)[1];
						string valuelc = value.Trim().ToLower();

						if (param == "source")
						{
							if (valuelc == "tcp") { _tcpEnabled = true; continue; }
							if (valuelc == "file") { _fileEnabled = true; continue; }
						}
						if (param == "id") { _id = int.Parse(valuelc); continue; }
						if (param == "idlength") { _idLength = int.Parse(valuelc); continue; }
						if (param == "weight") { _weight = int.Parse(valuelc); continue; }
						if (param == "weightlength") { _weightLength = int.Parse(valuelc); continue; }
						// The path is trimmed; delimiter and idcancel keep their spaces, and the
						// cancel prefix matches case-sensitively.
						if (param == "path") { _filePath = value.Trim(); continue; }
						if (param == "interval") { _fileInterval = int.Parse(valuelc); continue; }
						if (param == "type")
						{
							if (valuelc == "csv") { _fileTypeCSV = true; continue; }
							if (valuelc == "text") { _fileTypeCSV = false; continue; }
						}
						if (param == "delimiter") { _fileDelimiter = value; continue; }
						if (param == "mode")
						{
							if (valuelc == "server") { _tcpServer = true; continue; }
							if (valuelc == "client") { _tcpServer = false; continue; }
						}
						if (param == "port") { _tcpPort = int.Parse(valuelc); continue; }
						if (param == "host") { _tcpHost = valuelc; continue; }
						if (param == "idcancel") { _idCancel = value; continue; }

						throw new Exception("Unknown parameter or value " + param + "=" + valuelc);
					}
				}

				// Raised before connecting, so a connection failure below yields ConfigError after
				// ConfigExists.
				DoEvent(EventType.ConfigExists, null);

				//tcp connect
				syntax = "tcp connect";
				if (_tcpEnabled)
				{
					if (_tcpServer) _tcp.Start(_tcpPort);
					else _tcp.Connect(_tcpHost + ":" + _tcpPort);
				}

				//file
				if (_fileEnabled)
				{
					// The interval is in seconds, e.g. interval=5 gives 5000 ms; the default is 1
					// s.
					_fileTimer.Interval = _fileInterval * 1000;
					_fileTimer.Start();
				}
			}
			catch (Exception ex)
			{
				App.DumpError(ex, string.Format("LimsImport.Parse {0} {1}", syntax, _path));
				DoEvent(EventType.ConfigError, null);
				MessageBox.Show(Msg.Lims.ImportParse + " " + syntax, Msg.Lims.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public enum EventType { ConfigEmpty, ConfigExists, ConfigError, Connected, Disconnected, Id, Weight, IdCancel }
		public delegate void EventDelegate(EventType type, string message);
	}
}
