using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Pelbenor;
using Xunit;

public class WindowTests
{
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
