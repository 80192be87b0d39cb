using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Pelbenor
{
	/// <summary>
	/// One TCP connection for the LIMS import and export: either a listener that serves one client
	/// at a time (Start) or a client that keeps reconnecting to a host (Connect). Text goes out as
	/// it is given to Send; text coming in is cut into records at line ends, CR, LF or CRLF, and
	/// each non-empty record raises one Received event.
	/// </summary>
	public class Tcp
	{
		public enum EventType { Connected, Disconnected, Received, ConnectionError }

		public delegate void EventDelegate(EventType type, string message);

		/// <summary>
		/// Raised through the synchronization context of the thread that called Start or Connect,
		/// so on the UI thread when that is where the connection was set up, otherwise on the
		/// socket thread.
		/// </summary>
		public event EventDelegate Event;

		/// <summary>
		/// Send timeout in milliseconds.
		/// </summary>
		public int Timeout = 1000;

		/// <summary>
		/// Address of the peer of the current or last connection.
		/// </summary>
		public string RemoteHost = "";

		private const int _retryDelay = 1000;

		private object _lock = new object();
		/// <summary>
		/// Stop counts up the session, so threads and queued events of an earlier session fall
		/// silent.
		/// </summary>
		private int _session = 0;
		private TcpListener _listener = null;
		private TcpClient _client = null;
		private SynchronizationContext _context = null;

		public void Start(int port)
		{
			Stop();
			_context = SynchronizationContext.Current;
			int session = _session;
			try
			{
				TcpListener listener = new TcpListener(IPAddress.Any, port);
				listener.Start();
				lock (_lock) _listener = listener;
				Thread thread = new Thread(() => Listen(listener, session));
				thread.IsBackground = true;
				thread.Start();
			}
			catch (Exception ex)
			{
				DoEvent(session, EventType.ConnectionError, ex.Message);
			}
		}

		/// <summary>
		/// Connects to "host:port" in the background and connects again after a failure or a lost
		/// connection until Stop.
		/// </summary>
		public void Connect(string hostPort)
		{
			Stop();
			_context = SynchronizationContext.Current;
			int session = _session;
			try
			{
				int colon = hostPort.LastIndexOf(':');
				string host = hostPort.Substring(0, colon);
				int port = int.Parse(hostPort.Substring(colon + 1));
				Thread thread = new Thread(() => Dial(host, port, session));
				thread.IsBackground = true;
				thread.Start();
			}
			catch (Exception ex)
			{
				DoEvent(session, EventType.ConnectionError, ex.Message);
			}
		}

		public void Stop()
		{
			bool connected;
			lock (_lock)
			{
				_session++;
				connected = _client != null;
				if (_listener != null) _listener.Stop();
				if (_client != null) _client.Close();
				_listener = null;
				_client = null;
			}
			if (connected) DoEvent(_session, EventType.Disconnected, null);
		}

		/// <summary>
		/// Writes the text to the connected peer and returns false when there is none or the write
		/// fails.
		/// </summary>
		public bool Send(string data)
		{
			TcpClient client;
			lock (_lock) client = _client;
			if (client == null) return false;
			try
			{
				byte[] bytes = Encoding.Default.GetBytes(data);
				client.SendTimeout = Timeout;
				client.GetStream().Write(bytes, 0, bytes.Length);
				return true;
			}
			catch (Exception ex)
			{
				DoEvent(_session, EventType.ConnectionError, ex.Message);
				return false;
			}
		}

		private void Listen(TcpListener listener, int session)
		{
			try
			{
				while (true) Serve(listener.AcceptTcpClient(), session);
			}
			catch (Exception ex)
			{
				DoEvent(session, EventType.ConnectionError, ex.Message);
			}
		}

		private void Dial(string host, int port, int session)
		{
			bool reported = false;
			while (session == _session)
			{
				TcpClient client = new TcpClient();
				try
				{
					client.Connect(host, port);
				}
				catch (Exception ex)
				{
					client.Close();
					// A server that stays away is reported once, not on every retry.
					if (!reported) DoEvent(session, EventType.ConnectionError, ex.Message);
					reported = true;
					Thread.Sleep(_retryDelay);
					continue;
				}
				reported = false;
				Serve(client, session);
				Thread.Sleep(_retryDelay);
			}
		}

		/// <summary>
		/// Reads from one connection until the peer closes it or Stop closes it.
		/// </summary>
		private void Serve(TcpClient client, int session)
		{
			lock (_lock)
			{
				if (session != _session)
				{
					client.Close();
					return;
				}
				_client = client;
				RemoteHost = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
			}
			DoEvent(session, EventType.Connected, RemoteHost);

			StringBuilder record = new StringBuilder();
			try
			{
				NetworkStream stream = client.GetStream();
				Decoder decoder = Encoding.Default.GetDecoder();
				byte[] buffer = new byte[4096];
				char[] chars = new char[Encoding.Default.GetMaxCharCount(buffer.Length)];
				int count;
				while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					int length = decoder.GetChars(buffer, 0, count, chars, 0);
					for (int i = 0; i < length; i++)
					{
						if (chars[i] == '\r' || chars[i] == '\n') Received(record, session);
						else record.Append(chars[i]);
					}
				}
			}
			catch (Exception ex)
			{
				DoEvent(session, EventType.ConnectionError, ex.Message);
			}
			// A last record the peer sent without a line end before closing still counts.
			Received(record, session);

			bool own;
			lock (_lock)
			{
				own = _client == client;
				if (own) _client = null;
			}
			client.Close();
			if (own) DoEvent(session, EventType.Disconnected, null);
		}

		private void Received(StringBuilder record, int session)
		{
			if (record.Length == 0) return;
			DoEvent(session, EventType.Received, record.ToString());
			record.Length = 0;
		}

		private void DoEvent(int session, EventType type, string message)
		{
			EventDelegate handler = Event;
			if (handler == null || session != _session) return;
			if (_context == null) handler(type, message);
			else _context.Post(state => { if (session == _session) handler(type, message); }, null);
		}
	}
}
