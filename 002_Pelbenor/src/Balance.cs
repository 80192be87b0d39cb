using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

using static Pelbenor.Common;

namespace Pelbenor
{
    /// <summary>
    /// Balance communication object
    /// </summary>
    public class Balance
    {
        /// <summary>
        /// Balance communication flow control enum
        /// </summary>
        public enum FlowControlEnum
        {
            None,
            Hardware
        }

        /// <summary>
        /// Balance communication COM port
        /// </summary>
        public string ComPort { get; set; } = "COM2";

        /// <summary>
        /// Balance communication baud rate
        /// </summary>
        public int BaudRate { get; set; } = 9600;
        
        private byte _byteSize = 7;

        /// <summary>
        /// Balance communication byte size
        /// </summary>
        public byte ByteSize
        {
            get
            {
                return _byteSize;
            }

            set
            {
                // Values outside 5..8 are ignored and the previous size stays (7 by default). This
                // is the same range SerialPort.DataBits accepts.
                if (value < 5 || value > 8)
                    return;

                _byteSize = value;
            }
        }

        /// <summary>
        /// Balance communication parity
        /// </summary>
        [XmlElement("SetParity")]
        public Parity Parity { get; set; } = Parity.Odd;

        /// <summary>
        /// Balance communication stop bits
        /// </summary>
        [XmlElement("SetStopBits")]
        public StopBits StopBits { get; set; } = StopBits.One;

        /// <summary>
        /// Balance communication packet length
        /// </summary>
        public int PacketLength { get; set; } = 16;

        /// <summary>
        /// Balance flow control
        /// </summary>
        public FlowControlEnum FlowControl { get; set; } = FlowControlEnum.Hardware;

        /// <summary>
        /// Balance request command
        /// </summary>
        public string CommandRequest { get; set; } = @"\027P\013\010";

        /// <summary>
        /// Balance tare command
        /// </summary>
        public string CommandTare { get; set; } = @"\027T\013\010";

        /// <summary>
        /// Flag for balance status update event
        /// </summary>
        public static event Action StatusUpdated;

        /// <summary>
        /// Result balance weight string from balance
        /// </summary>
        public static string BalanceString { get; private set; }

        /// <summary>
        /// Result balance weight formatted as string
        /// </summary>
        public static string BalanceWeight { get; private set; }
        
        /// <summary>
        /// Result balance weight converted to double value
        /// </summary>
        public static double BalanceValue { get; private set; }
        
        /// <summary>
        /// Flag that balance port set
        /// </summary>
        public bool CanWork
        {
            get
            {
                // An empty port name disables all balance communication.
                return ComPort != "";
            }
        }

        /// <summary>
        /// Flag for test for communicate balance
        /// </summary>
        public bool CanRequest
        {
            get
            {
                // A request command of "#" marks a balance that cannot be polled and must send
                // weights by itself.
                return CanWork && CommandRequest != "#";
            }
        }

        /// <summary>
        /// Flag for test for tare balance
        /// </summary>
        public bool CanTare
        {
            get
            {
                // Taring needs a pollable balance and a non-empty tare command.
                return CanRequest && CommandTare.Length > 0;
            }
        }

        private static Control _invoke = null;

        /// <summary>
        /// Set invoker control for event callback
        /// </summary>
        public static void SetInvoke(Control control)
        {
            _invoke = control;
        }

        bool _stopListening = false;

        /// <summary>
        /// Start listening Serial Ports
        /// </summary>
        public void Start()
        {
            if (!CanWork)
                return;

            // The listening thread runs only for balances without a request command. Pollable
            // balances are read through Communicate instead.
            if (CanRequest)
                return;

            // Closing the main form ends the loop on its next pass, and the finally block then
            // closes the port.
            FormMain.Instance.Closed += (s, e) => _stopListening = true;

            Thread thread = new Thread(ThreadBalance);
            thread.Start();
        }

        /// <summary>
        /// Background thread listening packets form balance
        /// </summary>
        private void ThreadBalance()
        {
            SerialPort port = null;

            try
            {
                port = new SerialPort();
                port.PortName = ComPort;
                // The port is opened before the line settings are assigned, so each setting is
                // applied to the open port.
                port.Open();
                port.BaudRate = BaudRate;
                port.DataBits = ByteSize;
                port.Parity = Parity;
                port.StopBits = StopBits;
                port.DtrEnable = FlowControl == FlowControlEnum.Hardware;
                port.RtsEnable = FlowControl == FlowControlEnum.Hardware;
                port.Handshake = FlowControl == FlowControlEnum.Hardware ? Handshake.None : Handshake.RequestToSend;
                // Bytes left from before opening are dropped, so the first read starts on fresh
                // data.
                port.DiscardInBuffer();
                port.DiscardOutBuffer();
                // A read that gets nothing within 500 ms throws TimeoutException. The inner catch
                // swallows it and the loop continues.
                port.ReadTimeout = 500;
                port.WriteTimeout = 1000;

                var buf = new byte[PacketLength];

                while (!_stopListening)
                {
                    Thread.Sleep(500);

                    try
                    {
                        // Only a read that fills the whole packet is parsed. A shorter read is
                        // dropped, and the next read starts wherever the stream is.
                        var cnt = port.Read(buf, 0, PacketLength);
                        if (cnt == PacketLength)
                        {
                            ParseBalance(buf);
                            // The handler runs on the UI thread. Until an invoke control with a
                            // created handle is set, packets are parsed but not announced.
                            if (_invoke != null && _invoke.IsHandleCreated && StatusUpdated != null)
                                _invoke.BeginInvoke(StatusUpdated);
                        }
                    }
                    catch (TimeoutException)
                    {   //no data
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other error ends listening, and nothing in this thread restarts it.
                App.DumpError(ex, "Balance communication error");
            }
            finally
            {
                if (port != null)
                    port.Close();
            }
        }

        [ThreadStatic]
        static bool _tare;

        /// <summary>
        /// Communicate with balance
        /// </summary>
        /// <param name="tare"></param>
        /// <remarks>Fire and forget method, if something wrong an exception will be thrown</remarks>
        public void Communicate(bool tare = false)
        {
            Thread thread = new Thread(() => { _tare = tare; ThreadCommunicate(); });
            thread.Start();
        }

        /// <summary>
        /// Background thread communicating with balance
        /// </summary>
        /// <remarks>Exceptions inside this method cannot be cought by caller method in main thread. Must be handled at it's own code</remarks>
        private void ThreadCommunicate()
        {
            SerialPort port = null;

            try
            {
                port = new SerialPort();
                port.PortName = ComPort;
                port.Open();
                port.BaudRate = BaudRate;
                port.DataBits = ByteSize;
                port.Parity = Parity;
                port.StopBits = StopBits;
                port.DtrEnable = FlowControl == FlowControlEnum.Hardware;
                port.RtsEnable = FlowControl == FlowControlEnum.Hardware;
                port.Handshake = FlowControl == FlowControlEnum.Hardware ? Handshake.None : Handshake.RequestToSend;
                port.DiscardInBuffer();
                port.DiscardOutBuffer();
                port.ReadTimeout = 1000;
                port.WriteTimeout = 1000;

                var cmds = new System.Collections.Generic.List<byte>();
                string src = _tare ? CommandTare : CommandRequest;
                // A backslash must be followed by exactly three decimal digits giving one byte, so
                // "\027P\013\010" sends 27, 80, 13, 10. Fewer characters or non-digits throw, and
                // the catch below reports an error weight.
                for (int i = 0; i < src.Length; i++)
                    if (src[i] != '\\') // not escape symbol
                        cmds.Add((byte)src[i]);
                    else
                    {
                        cmds.Add(byte.Parse(src.Substring(i + 1, 3)));
                        i += 3;
                    }

                var cmd = cmds.ToArray();

                port.Write(cmd, 0, cmd.Length);

                if (_tare)
                {
                    // Taring waits for no reply, and the shown weight is reset to zero at once.
                    BalanceString = string.Empty;
                    BalanceValue = 0;
                    BalanceWeight = "0";
                }
                else
                {
                    var buf = new byte[PacketLength];

                    // The balance gets 500 ms to answer because only a single Read follows.
                    Thread.Sleep(500);

                    var cnt = port.Read(buf, 0, PacketLength);
                    // One Read may return fewer bytes than asked, and a partial answer counts as a
                    // failure.
                    if (cnt != PacketLength)
                        throw new Exception(string.Format("Error reading {0} bytes. Recieved {1}", PacketLength, cnt));

                    ParseBalance(buf);
                }
            }
            catch (Exception ex)
            {
                // NaN together with the error text tells the UI the reading failed.
                BalanceValue = double.NaN;
                BalanceWeight = Msg.Balance.Error;
                App.DumpError(ex, "Balance communication error");
            }
            finally
            {
                if (port != null)
                    port.Close();

                // Listeners are notified after both success and failure.
                if (_invoke != null && _invoke.IsHandleCreated && StatusUpdated != null)
                    _invoke.BeginInvoke(StatusUpdated);
            }
        }

        /// <summary>
        /// Parsing balance status packet to BalanceString and BalanceWeight
        /// </summary>
        /// <param name="buf">Buffer with packet</param>
        static void ParseBalance(byte[] buf)
        {
            if (buf == null)
                return;

            // Every character is scanned. Anything other than digits, '-' and '.' is skipped, so
            // units and spaces are ignored, and a '-' anywhere makes the result negative.
            BalanceString = Encoding.ASCII.GetString(buf);

            double weight = 0;
            bool neg = false;
            bool commaYes = false;
            // This is the place value of the next digit after the point: 0.1, then 0.01, and so
            // on.
            double placeValue = 0.1;

            for (int i = 0; BalanceString != null && i < BalanceString.Length; i++)
            {
                switch (BalanceString[i])
                {
                    case '-':
                        neg = true;
                        break;
                    case '.':
                        commaYes = true;
                        break;
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        // After the first '.', every further digit is fractional, even digits of a
                        // later number in the packet.
                        if (commaYes == true)
                        {
                            weight += placeValue * (BalanceString[i]-'0');
                            placeValue /= 10;
                        }
                        else
                            weight = weight * 10 + (BalanceString[i] - '0');
                        break;
                }
            }
            if (neg == true)
                weight *= -1;

            // The parsed number is scaled by 1000, so "  1.234 " gives 1234. A packet without
            // digits gives 0.
            weight *= 1000;
            BalanceValue = weight;
            // The value is formatted with the application's number format for display.
            BalanceWeight = weight.ToString(App.NumberFormat);
        }
    }
}
