using System;
using System.IO.Ports;
using System.Threading;

namespace Pelbenor
{
	/// <summary>
	/// Mono never raises SerialPort.DataReceived: the bytes wait in BytesToRead. There a
	/// background thread calls the port's receive handler while bytes are waiting, as the event
	/// does on Windows, until the port is closed.
	/// </summary>
	public static class SerialPoll
	{
		public static readonly bool IsNeeded = Type.GetType("Mono.Runtime") != null;

		public static void Start(SerialPort port, SerialDataReceivedEventHandler handler)
		{
			if (!IsNeeded) return;

			Thread thread = new Thread(() =>
			{
				try
				{
					// The handler returns early on a part of a frame; it runs again once more bytes
					// have come.
					int left = 0;
					while (port.IsOpen)
					{
						int count = port.BytesToRead;
						if (count > 0 && count != left)
						{
							handler(port, null);
							left = port.BytesToRead;
						}
						else Thread.Sleep(10);
					}
				}
				catch (Exception e)
				{
					// Closing the port while a byte is read ends the loop the same way.
					if (port.IsOpen) App.DumpError(e, "SerialPoll: " + port.PortName);
				}
			});
			thread.IsBackground = true;
			thread.Name = "SerialPoll " + port.PortName;
			thread.Start();
		}
	}
}
