// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class Tcp { public enum EventType {Connected, Disconnected, Received, ConnectionError} public delegate void EventDelegate(EventType type, string message); public event EventDelegate Event; }
public partial class Tcp { public void Start(int port) {} public void Connect(string hostPort) {} public void Stop() {} public bool Send(string s) { return false; } public int Timeout = 1000; public string RemoteHost = ""; }
}
