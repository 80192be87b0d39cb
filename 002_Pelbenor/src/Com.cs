/*
 * Runs the serial protocol with the controller, and all of its state is static. Open sets up the
 * port at 19200 baud and feeds arriving bytes to the DataReceived state machine. That state
 * machine frames packets, parses each one under a lock in DataParse, raises two events and answers
 * with a link byte. DataParse updates the counter, digital inputs and outputs, ADC, DAC and
 * internal ADC values. Commands are short byte arrays written by WriteBytes under a separate lock.
 * When logging is on, each step fills cells of one shared CSV row, which is appended to a daily
 * file.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace Pelbenor
{
    /// <summary>
    /// Helios communication protocol handler
    /// </summary>
    public class Com
    {
        /// <summary>
        /// These are the columns of one diagnostic CSV row. Info starts the free-text part and Max
        /// is its last column, leaving seven columns from Info to Max.
        /// </summary>
        enum CSV
        {
            /// <summary>
            /// Enum values are the cell indexes in _csv. With Counter at 0, the ADC cells run from
            /// 3 to 18, DAC from 19 to 22, IADC from 23 to 27, and Info is 28.
            /// </summary>
            Counter =0,
            Inputs,
            Outputs,
            ADC0,
            ADC1,
            ADC2,
            ADC3,
            ADC4,
            ADC5,
            ADC6,
            ADC7,
            ADC8,
            ADC9,
            ADC10,
            ADC11,
            ADC12,
            ADC13,
            ADC14,
            ADC15,
            DAC0,
            DAC1,
            DAC2,
            DAC3,
            IADC0,
            IADC1,
            IADC2,
            IADC3,
            IADC4,
            Info,
            /// <summary>
            /// Max equals 34, so _csv holds 35 cells. CSVAdd fills cells one after another, so no
            /// more than seven values may start at Info.
            /// </summary>
            Max = Info + 6
        }

        /// <summary>
        /// The value 256 can never come from a byte. It marks that no counter has arrived yet, and
        /// DataParse skips the sequence check while it holds.
        /// </summary>
        static int _counter = 256;
        static object _digitalOutputsLock = new object();
        /// <summary>
        /// This is the last output state that was written or accepted from the device. It is read
        /// and changed under _digitalOutputsLock by the setter and by SendDigitalOutputs.
        /// </summary>
        static uint _digitalOutputs = 0; // by default all outputs off
        static uint _digitalInputs = 0; // by default all inputs off
        static bool _deviceTC = false;

        /// <summary>
        /// This row is shared by every logging caller and is only touched under _csvLock. It is
        /// replaced by an empty row after each write, so cells not set since the last write stay
        /// empty.
        /// </summary>
        static string[] _csv = new string[(int)CSV.Max + 1];
        static object _csvLock = new object();

        #region Exported values

        /// <summary>
        /// These three fields hold values from the most recent packet that was parsed.
        /// </summary>
        static byte _packetVersion = 0;
        static byte _packetType = 0;
        static byte _flag = 0;

        /// <summary>
        /// Get last packet version
        /// </summary>
        public static byte PacketVersion
        {
            get
            {
                return _packetVersion;
            }
        }

        /// <summary>
        /// Get last packet type
        /// </summary>
        public static byte PacketType
        {
            get
            {
                return _packetType;
            }
        }

        /// <summary>
        /// Get last packet flag
        /// </summary>
        public static byte Flag
        {
            get
            {
                return _flag;
            }
        }

        /// <summary>
        /// Get last communication counter
        /// </summary>
        public static byte Counter
        {
            // The cast turns the 256 sentinel into 0, so before the first packet this reads as 0.
            get
            {
                return (byte)_counter;
            }
        }

        #region Digital I/O

        #region Digital I/O Bit controls definitions

        /// <summary>
        /// Several names share one bit value, so the same output bit can be reached under more than
        /// one name. DigitalOutputAll masks the 16 bits that are sent.
        /// </summary>
        public const ushort DigitalOutputAll = 0xffff;
        public const ushort DigitalOutputBeep = 1;
        public const ushort DigitalOutputGenerator = 2;
        public const ushort DigitalOutputBypass = 4;
        public const ushort DigitalOutputGasSaving = 4;
        public const ushort DigitalOutputLance = 8;
        public const ushort DigitalOutputTCcell = 8;
        public const ushort DigitalOutputOutFlow = 0x10;
        public const ushort DigitalOutputTrigger = 0x10;
        public const ushort DigitalOutputFlow = 0x20;
        public const ushort DigitalOutputPump = 0x20;
        public const ushort DigitalOutputChamber = 0x40;
        public const ushort DigitalOutputPurgeValve = 0x40;
        public const ushort DigitalOutputDiverting = 0x40;
        public const ushort DigitalOutputCoil = 0x80;
        public const ushort DigitalOutputSampleDrop = 0x80;
        public const ushort DigitalOutputExternalChamberSmall = 0x100;
        public const ushort DigitalOutputAlternativeGas = 0x100;
        public const ushort DigitalOutputLanceClose = 0x100;
        public const ushort DigitalOutputExternalChamberBig = 0x200;
        public const ushort DigitalOutputFurnaceBlower = 0x200;
        public const ushort DigitalOutputHeliosCover = 0x400;
        public const ushort DigitalOutputCalibrationOut = 0x800;
        public const ushort DigitalOutputCalibrationIn = 0x1000;
        public const ushort DigitalOutputCarrier = 0x2000;
        public const ushort DigitalOutputLoaderStart = 0x4000;
        public const ushort DigitalOutputPneumatic = 0x8000;

        /// <summary>
        /// Input bits, tested against DigitalInputs, which is built from bytes 3 and 4 of a status
        /// packet. Some names share a bit.
        /// </summary>
        public const ushort DigitalInputPressureSwitch = 1;
        public const ushort DigitalInputWaterFlow = 2;
        public const ushort DigitalInputPowerSwitch = 2;
        public const ushort DigitalInputOverheating = 4;
        public const ushort DigitalInputFurnaceType = 0x0010;
        public const ushort DigitalInputCode = 0x0010;
        public const ushort DigitalInputExternalChamber = 0x0200;
        public const ushort DigitalInputLoaderBusy = 0x8000;

        #endregion

        /// <summary>
        /// This counts output writes made in the last 750 ms. While it is not zero, DataParse does
        /// not overwrite _digitalOutputs with the state the device echoes back.
        /// </summary>
        static int _digitalOutputsNew = 0;

        /// <summary>
        /// Get or set digital output state
        /// </summary>
        public static uint DigitalOutputs
        {
            get
            {
                return _digitalOutputs;
            }

            set
            {
                // Monitor locks are reentrant, so SendDigitalOutputs can call this setter while it
                // already holds the same lock.
                lock (_digitalOutputsLock)
                {
                    _digitalOutputsNew++;
                    // Each write starts a one-shot 750 ms timer that decrements the pending count.
                    // Two writes in quick succession keep received states ignored until 750 ms
                    // after the second one.
                    var timer = new System.Timers.Timer(750);
                    timer.AutoReset = false;
                    timer.Elapsed += timer_Elapsed;
                    timer.Start();

                    _digitalOutputs = value;
                    // The command byte 2 is followed by the low and then the high byte of the
                    // outputs. Bits above 15 are not sent.
                    WriteBytes(new[] { (byte)2, (byte)value, (byte)(value >> 8) });

                    CSVAdd(CSV.Outputs, App.BitString((ushort)value));
                    CSVAddWrite("Send outputs");
                }
            }
        }

        /// <summary>
        /// This is the timer callback that matches the increment in the setter. It takes the same
        /// lock, so the count stays consistent with the setter.
        /// </summary>
        private static void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_digitalOutputsLock)
            {
                _digitalOutputsNew--;
            }
        }

        static uint _digitalOutputsReceived = 0;

        /// <summary>
        /// Get digital outputs received last packet status
        /// </summary>
        public static uint DigitalOutputsReceived
        {
            get
            {
                return _digitalOutputsReceived;
            }
        }

        /// <summary>
        /// Get digital inputs status
        /// </summary>
        public static uint DigitalInputs
        {
            get
            {
                return _digitalInputs;
            }
        }

        /// <summary>
        /// Is true if device is 2nd model TC or does not have external chamber support
        /// </summary>
        public static bool DeviceTC
        {
            get
            {
                return _deviceTC;
            }

            set
            {
                _deviceTC = value;
            }
        }
        #endregion Digital I/O

        #region Analog I/O

        #region Analog I/O enumerations
        
        /// <summary>
        /// Indexes into Adc. Index 6 has no name but is still scaled in DataParse, and AdcIRPNew
        /// and AdcIRTVNew both point to index 13.
        /// </summary>
        public const int AdcIR0 = 0;
        public const int AdcIR1 = 1;
        public const int AdcIR2 = 2;
        public const int AdcIR3 = 3;
        public const int AdcIRTV = 4;

        public const int AdcTCTV = 5;
        public const int AdcFlow = 7;
        public const int AdcValvePump = 8;

        public const int AdcFlowNew = 9;
        public const int AdcPumpNew = 10;
        public const int AdcValveNew = 11;
        public const int AdcIRTNew = 12;
        public const int AdcIRPNew = 13;
        public const int AdcIRTVNew = 13;

        public const int AdcTpm10 = 14;
        public const int AdcTpm15 = 15;

        /// <summary>
        /// Indexes into AdcInternal, which is filled from packets of type 0x02.
        /// </summary>
        public const int IAdcTpp24 = 0;
        public const int IAdcTpp15 = 1;
        public const int IAdcTpp10 = 2;
        public const int IAdcTpp5 = 3;
        public const int IAdcPressure = 4;

        #endregion

        static double[] _adcInternal = new double[5];
        /// <summary>
        /// Internal furnace ADC values
        /// </summary>
        public static double[] AdcInternal
        {
            get
            {
                return _adcInternal;
            }
        }

        static double[] _adc = new double[16];
        /// <summary>
        /// Get Helios ADC values
        /// </summary>
        public static double[] Adc
        {
            get
            {
                return _adc;
            }
        }

        static double[] _dac = new double[4];
        /// <summary>
        /// Get Helios DAC values
        /// </summary>
        public static double[] Dac
        {
            get
            {
                return _dac;
            }
        }
        #endregion Analog I/O

        #endregion

        #region Communication events
        /// <summary>
        /// ComEvent handlers are marshalled to the thread of the control given to SetInvoke through
        /// BeginInvoke. They are dropped if that control has no handle yet.
        /// </summary>
        static event Action _comEvent = null;
        /// <summary>
        /// Flag for serial port receive packet event
        /// </summary>
        public static event Action ComEvent
        {
            add
            {
                _comEvent += value;
            }
            remove
            {
                _comEvent -= value;
            }
        }

        /// <summary>
        /// ComEventUnsafe handlers run synchronously on the thread that parsed the packet. They
        /// must not touch UI controls and they delay the parser.
        /// </summary>
        static event Action _comEventUnsafe = null;
        /// <summary>
        /// Event raised directly from the serial port receive thread
        /// </summary>
        public static event Action ComEventUnsafe
        {
            add
            {
                _comEventUnsafe += value;
            }
            remove
            {
                _comEventUnsafe -= value;
            }
        }
        #endregion

        /// <summary>
        /// Log to comYYYYMMDD.csv
        /// </summary>
        /// <param name="vals">Parameters</param>
        static void CSVAddWrite(params object[] vals)
        {
            // This puts the values into the free-text cells starting at Info, then flushes the
            // whole row.
            CSVAdd(CSV.Info, vals);
            CSVWrite();
        }

        static void CSVAdd(CSV at, params object[] vals)
        {
            // When logging is off, calls return at once and the row is left unchanged.
            if (!ChildComTest.IsLog)
                return;

            var a = (int)at;
            lock (_csvLock)
            {
                // Values fill consecutive cells. Passing three values at Info fills cells 28, 29
                // and 30.
                foreach (var val in vals)
                    _csv[a++] = val.ToString();
            }
        }

        static void CSVWrite()
        {
            if (!ChildComTest.IsLog)
                return;

            lock (_csvLock)
            {
                // A new file is used each calendar day, inside the profile folder. The header is
                // written only when that day's file does not exist yet.
                var file = Path.Combine(Profile.Instance.FullPath, "com" + DateTime.Now.ToString("yyyyMMdd") + ".csv");
                if (!File.Exists(file))
                {
                    // The header row is built from the enum names placed at their indexes. Cells
                    // 29 to 33 have no name and stay empty, and cell 34 reads Max.
                    var row2 = new string[_csv.Length];
                    foreach (CSV val in Enum.GetValues(typeof(CSV)))
                        row2[(int)val] = val.ToString();
                    CSVWrite(file, false, row2);
                }

                CSVWrite(file, true, _csv);
                _csv = new string[_csv.Length];
            }
        }

        static void CSVWrite(string file, bool timestamp, string[] row)
        {
            // The file is opened in append mode and closed again for each row.
            using (var sw = new StreamWriter(file, true))
            {
                if (timestamp)
                {
                    var now = DateTime.Now;
                    // A data row starts with date, time and the tick count. The header starts with
                    // matching column titles, so the columns line up.
                    sw.Write(now.ToString("dd.MM.yyyy;"));
                    sw.Write(now.ToString("HH:mm:ss;"));
                    sw.Write(now.Ticks.ToString());
                    sw.Write(';');
                }
                else
                    sw.Write("Date;Time;Ticks(100ns);");
                // Cells are separated by semicolons and there is no trailing separator. Null cells
                // come out as empty fields.
                for (int i = 0; i < row.Length; i++)
                {
                    sw.Write(row[i]);
                    if (i < row.Length - 1)
                        sw.Write(';');
                }
                sw.WriteLine();
            }
        }

        /// <summary>
        /// Set bit and reset bit of digital outputs
        /// </summary>
        /// <param name="bitSet">Bits will be set</param>
        /// <param name="bitReset">Bits will be reset</param>
        public static void SendDigitalOutputs(uint bitSet, uint bitReset = 0)
        {
            lock (_digitalOutputsLock)
            {
                // The set bits are OR-ed in first, then the reset bits are cleared. For example,
                // 0x41 with set 0x20 and reset 0x40 gives 0x61 and then 0x21, so reset wins when a
                // bit is in both.
                uint value = _digitalOutputs;

                value |= bitSet;
                value &= DigitalOutputAll ^ bitReset;

                // The setter is called only when the value changes. It sends the outputs, logs
                // them and starts the 750 ms hold.
                if (DigitalOutputs != value)
                    DigitalOutputs = value;
            }
        }

        static Control _invoke = null;

        /// <summary>
        /// Set invoker control for event callback
        /// </summary>
        public static void SetInvoke(Control control)
        {
            _invoke = control;
        }

        /// <summary>
        /// Parsing byte buffer to specified variables
        /// </summary>
        /// <param name="data">Packet data sequence</param>
        static void DataParse(byte[] data)
        {
            // The version comes from the frame header that DataReceived read. Byte 0 of the
            // payload gives the packet type.
            _packetVersion = _comReadVersion;
            _packetType = data[0];

            if (_packetVersion == 0x10 && _packetType == 0x00)
            {
                // A status packet has a type byte, flag, counter, 2 input bytes and 2 output
                // bytes. Then come 16 three-byte ADC values at bytes 7 to 54 and 4 two-byte DAC
                // values at bytes 55 to 62, 63 bytes in all.
                if (data.Length != 63)
                    throw new Exception(string.Format("Wrong packet (0x10.0) size: {0}, expected 63", data.Length));

                // The byte cast makes the expected counter wrap around, so a counter of 255
                // expects 0.
                if (_counter != 256 && data[2] != (byte)(_counter + 1))
                {
                    CSVAddWrite("Error counter", _counter, data[2]);
                    App.DumpError(null, string.Format("Counter check error: {0} -> {1}", _counter, data[2]));

                    // A jump of exactly two is logged as recovered. Both events are raised here
                    // once, before the usual raise at the end, and then the thread pauses for 250
                    // ms.
                    if (data[2] == (byte)(_counter + 2))
                    {
                        App.DumpError(null, "Counter check error recovered");
                        if (_comEventUnsafe != null)
                            _comEventUnsafe();
                        if (_invoke != null && _invoke.IsHandleCreated && _comEvent != null)
                            _invoke.BeginInvoke(_comEvent);
                        Thread.Sleep(250);
                    }
                }

                _flag = data[1];                                // Flag
                _counter = data[2];                             // Counter
                CSVAdd(CSV.Counter, _counter);

                // The digital inputs are stored little-endian.
                _digitalInputs = (uint)data[3] + ((uint)data[4] << 8); // Digital inputs
                CSVAdd(CSV.Inputs, App.BitString((ushort)_digitalInputs));

                _digitalOutputsReceived = (uint)data[5] + ((uint)data[6] << 8);  // Digital outputs received
                CSVAdd(CSV.Outputs, App.BitString((ushort)_digitalOutputsReceived));

                // The echoed outputs replace the local state only when no write is still in its
                // 750 ms hold.
                if (_digitalOutputsNew == 0)
                {
                    _digitalOutputs = _digitalOutputsReceived;   //update controls
                }

                for (int i = 0; i < 16; i++)
                {

                    // Each ADC value is 24 bits, little-endian.
                    _adc[i] = (double)(data[7 + i * 3] + (data[8 + i * 3] << 8) + (data[9 + i * 3] << 16));
                    // Values are two's complement. For example, bytes FF FF FF give 16777215,
                    // which becomes -1 and then -0.000305 after scaling.
                    if (_adc[i] > 8388607)
                        _adc[i] -= 16777216;
                    _adc[i] *= 0.000305;
                }
                // After the common 0.000305 factor, each channel is divided by its own divisor.
                // Channels 14 and 15 are divided by 10.5.
                _adc[AdcIR0] /= 256;
                _adc[AdcIR1] /= 256;
                _adc[AdcIR2] /= 256;
                _adc[AdcIR3] /= 256;
                _adc[AdcIRTV] /= 22;
                _adc[AdcTCTV] /= 22;
                _adc[6] /= 22;
                _adc[AdcFlow] /= 22;
                _adc[AdcValvePump] /= 21;
                _adc[AdcFlowNew] /= 21;
                _adc[AdcPumpNew] /= 21;
                _adc[AdcValveNew] /= 21;
                _adc[AdcIRTNew] /= 21;
                _adc[AdcIRPNew] /= 21;
                _adc[AdcTpm10] /= 21.0 / 2;
                _adc[AdcTpm15] /= 21.0 / 2;

                // On a TC device channel IR0 is swapped with IR1 and IR2 with IR3. The named
                // indexes therefore mean the same thing on both device kinds.
                if (_deviceTC)
                {
                    double swap = _adc[AdcIR0];
                    _adc[AdcIR0] = _adc[AdcIR1];
                    _adc[AdcIR1] = swap;

                    swap = _adc[AdcIR2];
                    _adc[AdcIR2] = _adc[AdcIR3];
                    _adc[AdcIR3] = swap;
                }

                for (int i = 0; i < _adc.Length; i++)
                    CSVAdd((CSV)((int)CSV.ADC0 + i), _adc[i]);

                // The raw values 0 to 4095 map to -10 up to just under +10 volts, so 2048 gives
                // 0.0. DAC0 and DAC1 are swapped for TC, which matches SendSetDac.
                for (int i = 0; i < 4; i++)
                    _dac[i] = (data[55 + i * 2] + (data[56 + i * 2] << 8)) * 20.0 / 4096 - 10.0;

                if (_deviceTC)
                {
                    double swap = _dac[0];
                    _dac[0] = _dac[1];
                    _dac[1] = swap;
                }

                for (int i = 0; i < _dac.Length; i++)
                    CSVAdd((CSV)((int)CSV.DAC0 + i), _dac[i]);

                CSVAddWrite("Status");
            }
            else if (_packetVersion == 0x10 && _packetType == 0x02) // Internal temperature parameters
            {
                // An internal packet has a type byte, a flag and five two-byte values, 12 bytes in
                // all.
                if (data.Length != 12)
                    throw new Exception(string.Format("Wrong packet (0x10.2) size: {0}, expected 12", data.Length));

                // This packet carries no counter, so the local counter is advanced with byte
                // wrap-around. The next status packet's check then expects one more than that.
                if (_counter != 256)
                    _counter = (byte)(_counter + 1);
                CSVAdd(CSV.Counter, _counter);
                _flag = data[1];

                // Each raw value is scaled by 5.0 / 1024 before the factor for its own channel is
                // applied.
                for (int i = 0; i < 5; i++)
                    _adcInternal[i] = (data[2 + i * 2] + (data[3 + i * 2] << 8)) * 5.0 / 1024;

                _adcInternal[0] *= 5.545;   // TV24
                _adcInternal[1] *= 3.564;   // TV15
                _adcInternal[2] *= 2.2195;  // TV10
                _adcInternal[3] *= 1.12195; // TV5
                // This value is computed from _adcInternal[3] after that entry has been scaled, so
                // the line must stay after the scaling lines.
                _adcInternal[4] = (0.1518 + _adcInternal[4] / _adcInternal[3]) / 0.010591;

                for (int i = 0; i < _adcInternal.Length; i++)
                    CSVAdd((CSV)((int)CSV.IADC0 + i), _adcInternal[i]);

                CSVAddWrite("TP");
            }
            else
                throw new Exception(string.Format("Unknown packet: 0x{0:x}.{1} expected (0x10.0 or 0x10.2)", _packetVersion, _packetType));

            // The events are raised only after a packet was parsed without error. An exception
            // skips them and goes to the catch in DataReceived.
            if (_comEventUnsafe != null)
                _comEventUnsafe();
            if (_invoke != null && _invoke.IsHandleCreated && _comEvent != null)
                _invoke.BeginInvoke(_comEvent);
        }

        #region Asynchronous packet parser

        /// <summary>
        /// COM port where packet listener work
        /// </summary>
        static SerialPort _port = null;

        /// <summary>
        /// Asynchronous packet listener state machine states
        /// </summary>
        enum ComReadState
        {
            Lead,
            Size,
            Packet
        }

        static ComReadState _comReadState = ComReadState.Lead;
        static byte _comReadVersion = 0;
        static byte _comReadSize = 0;

        /// <summary>
        /// Asynchronous data receive callback.
        /// Send: _port.ReadTimeout = 500;
        /// Recv: use _port.DataReceived event for notification
        /// </summary>
        static void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // http://stackoverflow.com/questions/23072354/message-driven-serial-port-communication-receiveddatahandler-multithreaded-issue
            if (!_port.IsOpen)
                return;

            // A frame is 0x12, 0x34, a version byte, a size byte and then size bytes of payload.
            // When too few bytes are buffered the method returns, and the next notification
            // resumes in the same state.
            switch (_comReadState)
            {
                case ComReadState.Lead:
                    {
                        if (_port.BytesToRead < 1) break;

                        // Bytes other than 0x12 are dropped one at a time. The recursive call
                        // keeps scanning what is already buffered.
                        int first = _port.ReadByte();
                        if (first == 0x12)
                            _comReadState = ComReadState.Size;
                        DataReceived(sender, e);
                        break;
                    }
                case ComReadState.Size:
                    {
                        // It waits until the second lead byte, the version and the size are all
                        // buffered. Then it reads them together, or only the second lead byte if
                        // that byte is not 0x34.
                        if (_port.BytesToRead < 3) break;

                        int last = _port.ReadByte();
                        if (last == 0x34)
                        {
                            _comReadVersion = (byte)_port.ReadByte();
                            _comReadSize = (byte)_port.ReadByte();
                            _comReadState = ComReadState.Packet;
                        }
                        else
                            _comReadState = ComReadState.Lead;
                        DataReceived(sender, e);
                        break;
                    }
                case ComReadState.Packet:
                    {
                        // The size is a single byte, so a payload is at most 255 bytes.
                        if (_port.BytesToRead < _comReadSize) break;

                        var data1 = new byte[_comReadSize];
                        _port.Read(data1, 0, _comReadSize);
                        _comReadState = ComReadState.Lead;

                        try
                        {
                            // This lock serializes parsing when the method is entered from more
                            // than one source. Framing state is read outside the lock.
                            lock (_dataReceivedLock)
                            {
                                DataParse(data1);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A parse failure is logged and the frame is dropped. The link byte is
                            // still sent.
                            App.DumpError(ex, "Com.DataReceived");
                            CSVAddWrite("Error", ex.Message);
                        }

                        // Every framed packet gets a link byte back, whether or not parsing
                        // succeeded. The recursive call then handles any packet that is already
                        // queued.
                        SendLink();
                        DataReceived(sender, e);
                        break;
                    }
            }
        }

        static object _dataReceivedLock = new object();
        static object _writeBytesLock = new object();

        /// <summary>
        /// Write bytes to serial port
        /// </summary>
        /// <param name="buf">Buffer with bytes</param>
        static void WriteBytes(byte[] buf)
        {
            // Writes made while the port is closed or not opened are silently dropped.
            if (_port == null || !_port.IsOpen)
                return;

            // This lock keeps the bytes of one command together when several threads write at
            // once.
            lock (_writeBytesLock)
            {
                _port.Write(buf, 0, buf.Length);
            }
        }
        #endregion

        #region Port control and commands

        /// <summary>
        /// Open COM port
        /// </summary>
        /// <param name="comPort">Com port name</param>
        public static bool Open(string comPort)
        {
            try
            {
                // Any earlier port is closed first, so only one port is ever in use.
                Close();

                _port = new SerialPort();
                _port.PortName = comPort;
                _port.Open();
                // The baud rate is set after Open, and then both buffers are emptied so stale
                // bytes do not reach the parser.
                _port.BaudRate = 19200;
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();
                _port.DataReceived += DataReceived;
                // Incoming bytes reach DataReceived through the port event and also through
                // SerialPoll.
                SerialPoll.Start(_port, DataReceived);
                _port.WriteTimeout = 1000;
                _port.ReadTimeout = 500;

                return true;
            }
            catch (Exception ex)
            {
                App.DumpError(ex, "Com open error");
                // Failure is reported only by returning false. The error is logged.
                return false;
            }
        }

        /// <summary>
        /// Close the communication interface
        /// </summary>
        public static void Close()
        {
            if (_port != null)
            {
                // After Close, _port is null and WriteBytes writes nothing.
                _port.Close();
                _port = null;
            }
        }

        /// <summary>
        /// Send clean error packet
        /// </summary>
        public static void SendClearError()
        {
            // Each command starts with a code byte: 2 outputs, 3 clear error, 4 DAC, 5 get TP, 6
            // link, 7 EEPROM outputs.
            byte[] packet = new byte[] { 3 };
            WriteBytes(packet);
        }

        /// <summary>
        /// Send set DAC
        /// </summary>
        /// <param name="dac">DAC values</param>
        public static void SendSetDac(double[] dac)
        {
            for (int i = 0; i < dac.Length; i++)
                CSVAdd((CSV)((int)CSV.DAC0 + i), dac[i]);
            CSVAddWrite("Send DAC");

            // The packet is the code byte followed by four little-endian values. Only dac[0] to
            // dac[3] are sent, so dac needs at least four entries.
            byte[] packet = new byte[9];
            packet[0] = 4;
            for (int i = 0; i < 4; i++)
            {
                double value = dac[i];
                // Values are clamped to ±9.9. For example, -9.9 maps to 0.1 × 204.8 = 20.48, which
                // is sent as low byte 20 and high byte 0.
                if (value > 9.9)
                    value = 9.9;
                if (value < -9.9)
                    value = -9.9;
                value = (value + 10.0) * 4096.0 / 20.0;
                packet[1 + i * 2] = (byte)value;
                packet[2 + i * 2] = (byte)((int)value >> 8);
            }

            // For TC, bytes 1-2 and 3-4, which hold DAC0 and DAC1, are swapped. This mirrors the
            // swap applied when parsing.
            if (_deviceTC)
            {
                byte swap = packet[1];
                packet[1] = packet[3];
                packet[3] = swap;

                swap = packet[2];
                packet[2] = packet[4];
                packet[4] = swap;
            }

            WriteBytes(packet);
        }

        /// <summary>
        /// Send get TP command
        /// </summary>
        public static void SendGetTp()
        {
            CSVAddWrite("Send TP");

            // The device answers with an internal packet of type 0x02, which DataParse stores in
            // AdcInternal.
            byte[] packet = new byte[] { 5 };
            WriteBytes(packet);
        }

        /// <summary>
        /// Send link packet acknowledging the received packet
        /// </summary>
        public static void SendLink()
        {
            CSVAddWrite("Link");

            // This byte is sent after every framed packet that is received.
            byte[] packet = new byte[] { 6 };
            WriteBytes(packet);
        }

        #region Experimental functions
        public static void SendEepromDigitalOutputs(uint state)
        {
            // The layout matches the outputs command, with code 7 and the two low bytes of state.
            byte[] packet = new byte[] { 7, (byte)state, (byte)(state >> 8) };
            WriteBytes(packet);
        }
        #endregion

        #endregion
    }
}
