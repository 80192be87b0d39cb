/*
 * Talks to a controller board over a serial port using framed packets. Each frame is lead byte 42,
 * the total frame length, a command byte, its payload and a one-byte checksum. Outgoing commands
 * go through DataSend, which builds the frame and checksum. Incoming bytes are assembled by the
 * DataReceived state machine and handed to DataParse, which checks the checksum, updates the
 * shared static state (outputs, inputs, ADC, DAC, PWM and temperatures) and raises events. The
 * expected order is Connect, which asks for the version, then ConnectConfirm, which sends a link
 * frame every 2 seconds, and finally Disconnect. When ChildComTest.IsLog is set, sent commands and
 * parsed values are also appended as rows to a daily semicolon-separated log file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Timers;

namespace Pelbenor
{
public class PelbenorCom
{
	/// <summary>
	/// A version is supported when it begins with one of these prefixes; a one-byte version reply
	/// of 0x31, for example, becomes "3.1" and matches "3.".
	/// </summary>
	public static readonly string[] SupportedRomPrefixes = new string[] { "3.", "pelbenor1." };
	static string _version = "";
	public static string Version { get { return _version; }	}
	/// <summary>
	/// False while no version has been received, because _version starts out empty.
	/// </summary>
	public static bool IsVersionSupported { get { return !String.IsNullOrEmpty(_version) ? SupportedRomPrefixes.Any(o => _version.StartsWith(o)) : false; } }
	/// <summary>
	/// Selects the 24-bit output format (commands 7 and 3) over the 16-bit one; false before any
	/// version arrives.
	/// </summary>
	public static bool IsVersion2 { get { return _version.Contains("pelbenor"); } }

	/// <summary>
	/// 256 lies outside the byte range and marks that no status frame has been seen yet, which
	/// switches off the sequence check for the first frame; Counter reports it as 0 until then.
	/// </summary>
	static int _counter = 256;
	public static byte Counter { get { return (byte)_counter; } }
	static object _digitalOutputsLock = new object();
	/// <summary>
	/// Number of output writes made in the last 750 ms. While it is above zero, status frames do
	/// not overwrite _digitalOutputs with the board's reported state, so a report sent before the
	/// board applied a new value cannot undo it.
	/// </summary>
	static int _digitalOutputsNew = 0;
	static uint _digitalOutputs = 0;
	static uint _digitalOutputsReceived = 0;
	public static uint DigitalOutputs
	{
		get
		{
			return _digitalOutputs;
		}
		set
		{
			// SetOut calls this setter while already holding the same lock, which works because C#
			// locks are reentrant.
			lock (_digitalOutputsLock)
			{
				_digitalOutputsNew++;
				// One-shot timer whose handler, timer_Elapsed, takes this increment back after 750
				// ms.
				var timer = new System.Timers.Timer(750);
				timer.AutoReset = false;
				timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
				timer.Start();

				_digitalOutputs = value;
				// Boards whose version contains "pelbenor" take 24 output bits with command 7. Others
				// take 16 bits with command 2, and the upper bits are dropped.
				if (IsVersion2)
				{
					DataSend(new byte[] { 
					7, 
					(byte)value,
					(byte)(value >> 8),
					(byte)(value >> 16),
				 });
					CSVAdd(CSV.Outputs, App.BitString((ushort)(value >> 16)).Substring(9) + " " + App.BitString((ushort)value));
				}
				else
				{
					DataSend(new byte[] { 
					2, 
					(byte)value,
					(byte)(value >> 8),
				 });
					CSVAdd(CSV.Outputs, App.BitString((ushort)value));
				}
				CSVAddWrite("Send outputs");
			}
		}
	}

	/// <summary>
	/// Bit masks for DigitalOutputs, used with SetOut and IsOut; names that share a bit (4, 6, 7,
	/// 9, 10) address the same output line, so setting one sets the other.
	/// </summary>
	public	const uint OutBypass		= 1u << 0;
	public	const uint OutLance		= 1u << 1;
	public	const uint OutOutflow		= 1u << 2;
	public	const uint OutPurge		= 1u << 3;
	public	const uint OutCoilCooling	= 1u << 4;
	public	const uint OutIRFCooling	= 1u << 4;
	public	const uint OutGasInlet		= 1u << 5;
	public	const uint OutGasOutlet		= 1u << 6;
	public	const uint OutPiercerCloseFurnace = 1u << 6;
	public	const uint OutVacuumCleaner	= 1u << 7;
	public	const uint OutPiercerBypass	= 1u << 7;
	public	const uint OutCatalyst		= 1u << 9;
	public	const uint OutIRFflow		= 1u << 9;
	public	const uint OutLanceClose	= 1u << 10;
	public	const uint OutPiercerAnalysis= 1u << 10;
	public	const uint OutPiercerPierce	= 1u << 11;
	public	const uint OutGasSelect		= 1u << 12;
	public	const uint OutGasSaving		= 1u << 13;
	public	const uint OutPneumatic		= 1u << 15;
	public	const uint OutLoaderStart	= 1u << 16;
	public	const uint OutCalibrationGasCarrier = 1u << 17;
	public	const uint OutCalibrationGasIn	= 1u << 18;
	public	const uint OutCalibrationGasOut	= 1u << 19;
	public	const uint OutStartFlow		= 1u << 21;
	public	const uint OutPumpStart		= 1u << 22;
	/// <summary>
	/// All 32 bits set; SetOut XORs a reset mask with it to get the bits to keep.
	/// </summary>
	public	const uint OutAll		= 0xFFFFFFFF;
	/// <summary>
	/// Output state exactly as the board last reported it, without the 750 ms hold-off that applies
	/// to DigitalOutputs.
	/// </summary>
	public static uint DigitalOutputsReceived
	{
		get
		{
			return _digitalOutputsReceived;
		}
	}

	/// <summary>
	/// Ends one hold-off window opened by the DigitalOutputs setter.
	/// </summary>
	static void timer_Elapsed(object sender, ElapsedEventArgs e)
	{
		lock (_digitalOutputsLock)
			_digitalOutputsNew--;
	}

	static ushort _digitalInputs = 0;
	public static ushort DigitalInputs
	{
		get
		{
			return _digitalInputs;
		}
	}

	/// <summary>
	/// Bit masks for DigitalInputs, tested with IsIn.
	/// </summary>
	public	const ushort InPressureSwitch = 1 << 0;
	public	const ushort InPowerSwitch = 1 << 3;
	public	const ushort InFurnacePlatformUp = 1 << 5;
	public	const ushort InLoaderBusy = 1 << 7;
	public	const ushort InAll = 0xFFFF;

	static byte[] _eeprom = new byte[512];
	public static byte[] EEPROM { get { return _eeprom; } }

	/// <summary>
	/// Indexes into Adc and AdcCounter; some names share an index (24 and 26). Channels 0 to 15
	/// arrive together in a command 1 status frame, and any channel up to 31 can arrive alone in a
	/// command 4 frame.
	/// </summary>
	public	const int AdcIR0		= 0;
	public	const int AdcIR1		= 1;
	public	const int AdcIR2		= 2;
	public	const int AdcIR3		= 3;
	public	const int AdcPCU		= 4;
	public	const int AdcPCI		= 5;
	public	const int AdcPowerSwitch2	= 6;
	public	const int AdcIRTemperature	= 10;
	public	const int AdcIRPower		= 11;
	public	const int AdcAtmosphericPressure	= 16;
	public	const int AdcTpp5		= 17;
	public	const int AdcTpm12		= 18;
	public	const int AdcTpp24		= 19;
	public	const int AdcTpp12		= 20;
	public	const int AdcBlowerWindSensor	= 23;
	public	const int AdcGridCurrent	= 24;
	public	const int AdcPowerSwitchPosition3	= 24;
	public	const int AdcPressureSensor	= 25;
	public	const int AdcValveFlow		= 26;
	public	const int AdcIRFWaterFlow	= 26;
	public	const int AdcValveV		= 27;
	public	const int AdcPumpFlow		= 28;
	public	const int AdcPumpV		= 29;
	public	const int AdcFurnaceTemperature	= 30;
	public	const int AdcTref		= 31;
	/// <summary>
	/// Indexes into AdcInternal and AdcInternalVolts, which are filled by command 2 frames.
	/// </summary>
	public	const int IAdcPressure		= 0;
	public	const int IAdcTpp5		= 1;
	public	const int IAdcTpp10		= 2;
	public	const int IAdcTpp15		= 3;
	public	const int IAdcTpp24		= 4;

	/// <summary>
	/// Per-channel averages: the signed sum from the board times 0.000305, divided by the sample
	/// count held at the same index in _adcCounter.
	/// </summary>
	static double[] _adc = new double[32];
	public static double[] Adc { get { return _adc; } }
	static int[] _adcCounter = new int[32];
	public static int[] AdcCounter { get { return _adcCounter; } }
	/// <summary>
	/// DAC values as last reported by the board, in the range -10 to +10.
	/// </summary>
	static double[] _dac = new double[4];
	public static double[] Dac { get { return _dac; } }

	static double[] _adcInternal = new double[5];
	public static double[] AdcInternal { get { return _adcInternal; } }
	static double[] _adcInternalVolts = new double[5];
	public static double[] AdcInternalVolts { get { return _adcInternalVolts; } }

	static byte _blower = 0;
	public static byte Blower
	{
		get
		{
			return _blower;
		}
		set
		{
			_blower = value;
			// Sends command byte 10 (the value of AdcIRTemperature) with the blower setting as its
			// only payload byte.
			DataSend(new byte[] { 
			(byte)AdcIRTemperature, 
			value,
		 });
			CSVAddWrite("Blower", value);
		}
	}

	static int _pwmISet = 0;
	public static int PwmISet { get { return _pwmISet; } }
	static double _pwmISetA = 0;
	public static double PwmISetA { get { return _pwmISetA; } }
	static int _pwmINow = 0;
	public static int PwmINow { get { return _pwmINow; } }
	static double _pwmINowA = 0;
	public static double PwmINowA { get { return _pwmINowA; } }

	static int _pwmUSet = 0;
	public static int PwmUSet { get { return _pwmUSet; } }
	static double _pwmUSetV = 0;
	public static double PwmUSetV { get { return _pwmUSetV; } }
	static int _pwmUNow = 0;
	public static int PwmUNow { get { return _pwmUNow; } }
	static double _pwmUNowV = 0;
	public static double PwmUNowV { get { return _pwmUNowV; } }

	static int _pwmPSet = 0;
	public static int PwmPSet { get { return _pwmPSet; } }
	static double _pwmPSetW = 0;
	public static double PwmPSetW { get { return _pwmPSetW; } }
	static int _pwmPNow = 0;
	public static int PwmPNow { get { return _pwmPNow; } }
	static double _pwmPNowW = 0;
	public static double PwmPNowW { get { return _pwmPNowW; } }

	static int _pwmNow = 0;
	public static int PwmNow { get { return _pwmNow; } }
	static int _pwmMax = 0;
	public static int PwmMax { get { return _pwmMax; } }
	static int _pwmZero = 0;
	public static int PwmZero { get { return _pwmZero; } }

	static double _tRef = 0;
	public static double TRef { get { return _tRef; } }
	static double _tCouple = 0;
	public static double TCouple { get { return _tCouple; } }
	static double _tCoupleOriginal = 0;
	public static double TCoupleOriginal { get { return _tCoupleOriginal; } }

	/// <summary>
	/// The row being collected for the next log line, one slot per CSV column; CSVWrite swaps in an
	/// empty array once the row is written.
	/// </summary>
	static string[] _csv = new string[(int)CSV.Max + 1];
	static object _csvLock = new object();
	/// <summary>
	/// Column order of the log file; each member's value is its column index. Max = Info + 6 leaves
	/// room after Info for the extra values passed to CSVAddWrite, and the row array has Max + 1
	/// entries.
	/// </summary>
	enum CSV : int	{ Counter, Inputs, Outputs,
			  ADC0, ADC1, ADC2, ADC3, ADC4, ADC5, ADC6, ADC7,
			  ADC8, ADC9, ADC10, ADC11, ADC12, ADC13, ADC14, ADC15,
			  ADC16, ADC17, ADC18, ADC19, ADC20, ADC21, ADC22, ADC23,
			  ADC24, ADC25, ADC26, ADC27, ADC28, ADC29, ADC30, ADC31,
			  DAC0, DAC1, DAC2, DAC3,
			  IADC0, IADC1, IADC2, IADC3, IADC4,
			  PWMISET, PWMISETA, PWMINOW, PWMINOWA,
			  PWMUSET, PWMUSETV, PWMUNOW, PWMUNOWV,
			  PWMPSET, PWMPSETKW, PWMPNOW, PWMPNOWKW,
			  PWMNOW, PWMMAX, PWMZERO,
			  TREF, TCOUPLE, TCOUPLENOMP,
			  Info,
			  Max = Info + 6 };
	/// <summary>
	/// Stores the values in consecutive columns starting at at, so CSVAdd(CSV.Info, "Error
	/// counter", 254, 101) fills Info and the two columns after it. All values must fit between at
	/// and the end of the row.
	/// </summary>
	static void CSVAdd(CSV at, params object[] values)
	{
		if (!ChildComTest.IsLog)
			return;
		int i = (int)at;
		lock (_csvLock)
			foreach (var v in values)
				_csv[i++] = v.ToString();
	}
	/// <summary>
	/// Puts a label and any extra values in the Info columns, then emits the whole row, so values
	/// added earlier by CSVAdd go out on the same line.
	/// </summary>
	static void CSVAddWrite(params object[] values)
	{
		CSVAdd(PelbenorCom.CSV.Info, values);
		CSVWrite();
	}
	/// <summary>
	/// Takes the collected row under _csvLock so that later values start a fresh row, then appends
	/// it to today's file. When that file does not exist yet, a header built from the enum names is
	/// written first.
	/// </summary>
	static void CSVWrite()
	{
		if (!ChildComTest.IsLog)
			return;
		lock (_csvLock)
		{
			var row = _csv;
			_csv = new string[_csv.Length];
			// One file per day, named from the current date and placed in the profile's folder.
			var file = System.IO.Path.Combine(Profile.Instance.FullPath, "unicom" + DateTime.Now.ToString("yyyyMMdd") + ".csv");
			if (!System.IO.File.Exists(file))
			{
				var cap = new string[row.Length];
				// Columns Info+1 to Info+5 have no enum member, so their header cells stay empty.
				foreach (CSV c in Enum.GetValues(typeof(CSV)))
					cap[(int)c] = c.ToString();
				CSVWrite(file, false, cap);
			}
			CSVWrite(file, true, row);
		}
	}
	/// <summary>
	/// Appends one semicolon-separated line. Data rows start with the date, the time and the
	/// DateTime ticks, and the header starts with the names of those three columns. Null entries
	/// are written as empty cells.
	/// </summary>
	static void CSVWrite(string file, bool timestamp, string[] row)
	{
		using (var w = new System.IO.StreamWriter(file, true))
		{
			if (timestamp)
			{
				var dt = DateTime.Now;
				w.Write(dt.ToString("dd.MM.yyyy;"));
				w.Write(dt.ToString("HH:mm:ss;"));
				w.Write(dt.Ticks.ToString());
				w.Write(';');
			}
			else
				w.Write("Date;Time;Ticks(100ns);");
			for (int i = 0; i < row.Length; i++)
			{
				w.Write(row[i]);
				if (i < row.Length - 1)
					w.Write(';');
			}
			w.WriteLine();
		}
	}

	/// <summary>
	/// Set when the last Connect was refused access to the port; cleared at the start of every
	/// Connect.
	/// </summary>
	public static bool IsAccessDenied { get; private set; }
	static SerialPort _port = null;
	/// <summary>
	/// Receive state: waiting for lead byte 42, then for the length byte, then for the rest of the
	/// frame.
	/// </summary>
	enum ComReadState { Lead, Size, Packet }
	static ComReadState _comReadState = ComReadState.Lead;
	/// <summary>
	/// Total length of the frame being received, counting the lead, length and checksum bytes.
	/// </summary>
	static byte _comReadSize = 0;
	/// <summary>
	/// Control whose thread receives the marshalled events; those events are raised only when it is
	/// set and its handle exists.
	/// </summary>
	static Control _invoke = null;
	public static event Action VersionUpdated;
	public static event Action StatusUpdated;
	/// <summary>
	/// Raised directly on the thread that parses the frame, without going through _invoke.
	/// </summary>
	public static event Action StatusUpdatedUnsafe;
	public static event Action AdcIntUpdated;
	public static event Action EEPROMUpdated;
	/// <summary>
	/// Opens the port at 19200 baud with cleared buffers, hooks both the port's DataReceived event
	/// and SerialPoll to the frame reader, and requests the version. Returns false if the port is
	/// already open or cannot be opened; an access refusal also sets IsAccessDenied.
	/// </summary>
	public static bool Connect(string port)
	{
		IsAccessDenied = false;
		try
		{
			if (_port != null && _port.IsOpen)
				throw new Exception("Already connected: " + _port.PortName);
			_port = new SerialPort();
			_port.PortName = port;
			_port.Open();
			_port.BaudRate = 19200;
			_port.DiscardInBuffer();
			_port.DiscardOutBuffer();
			_port.DataReceived += new SerialDataReceivedEventHandler(DataReceived);
			SerialPoll.Start(_port, DataReceived);
			_port.WriteTimeout = 1000;
			_port.ReadTimeout = 500;
			SendGetVersion();
			return true;
		}
		catch (UnauthorizedAccessException x)
		{
			App.DumpError(x, "PelbenorCom.Connect");
			IsAccessDenied = true;
			return false;
		}
		catch (Exception x)
		{
			App.DumpError(x, "PelbenorCom.Connect");
			return false;
		}
	}
	static System.Timers.Timer _timer = null;
	/// <summary>
	/// Sends a link frame now and then every 2 seconds until Disconnect, because the timer repeats
	/// by default.
	/// </summary>
	public static void ConnectConfirm()
	{
		SendLink();
		_timer = new System.Timers.Timer(2000);
		_timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
		_timer.Start();
	}
	static void _timer_Elapsed(object sender, ElapsedEventArgs e)
	{
		SendLink();
	}
	/// <summary>
	/// Stops the link timer before closing the port; either step is skipped when there is nothing
	/// to stop.
	/// </summary>
	public static void Disconnect()
	{
		if (_timer != null)
		{
			_timer.Stop();
			_timer = null;
		}
		if (_port != null)
		{
			_port.Close();
			_port = null;
		}
	}
	public static void SetInvoke(Control control)
	{
		_invoke = control;
	}
	/// <summary>
	/// Handles one step of the frame per call, then calls itself to continue with the bytes already
	/// buffered, and returns as soon as too few bytes are waiting. The state lives in
	/// _comReadState, so a frame can span several calls.
	/// </summary>
	static void DataReceived(object sender, SerialDataReceivedEventArgs e)
	{
		if (!_port.IsOpen)
			return;
		switch (_comReadState)
		{
			case ComReadState.Lead:
				if (_port.BytesToRead < 1)
					return;
				// Any byte other than 42 is dropped, so reading resynchronises on the next lead
				// byte after noise.
				if (_port.ReadByte() == 42)
					_comReadState = ComReadState.Size;
				DataReceived(sender, e);
				break;
			case ComReadState.Size:
				if (_port.BytesToRead < 1)
					return;
				_comReadSize = (byte)_port.ReadByte();
				// A length below 2 cannot be a frame, so the reader goes back to looking for a
				// lead byte.
				_comReadState = _comReadSize < 2 ? ComReadState.Lead : ComReadState.Packet;
				DataReceived(sender, e);
				break;
			case ComReadState.Packet:
				// Waits until the remaining size - 2 bytes, including the checksum, are buffered.
				if (_port.BytesToRead < _comReadSize - 2)
					return;
				// The frame is rebuilt with lead and length in front, so DataParse sees the same
				// layout the checksum was computed over.
				byte[] data = new byte[_comReadSize];
				data[0] = 42;
				data[1] = _comReadSize;
				_port.Read(data, 2, _comReadSize - 2);
				// The state is reset before parsing, so a frame that fails to parse is dropped and
				// reading carries on with the next one.
				_comReadState = ComReadState.Lead;
				try
				{
					DataParse(data);
				}
				catch (Exception x)
				{
					CSVAddWrite("Error", x.Message);
					App.DumpError(x, "PelbenorCom.DataReceived");
				}
				DataReceived(sender, e);
				break;
		}
	}
	static bool _recovery = false;
	/// <summary>
	/// Checks the checksum, then either stores the version (command 0) or, once the version is
	/// supported, updates the state for the command in data[2] and raises the matching events.
	/// Board error reports and unknown commands throw, and DataReceived logs them.
	/// </summary>
	static void DataParse(byte[] data)
	{
		// The checksum covers every byte but the last: each byte is XORed in and the result is
		// rotated left by one bit. For the frame 42, 4, 0: 42 gives 0x54, XOR 4 and shift gives
		// 0xA0, and XOR 0 with the top bit set gives 0x41, so the last byte must be 65.
		byte crc = 0;
		for (int i = 0; i < data[1] - 1; i++)
		{
			crc ^= data[i];
			if ((crc & 0x80) != 0)
			{
				crc <<= 1;
				crc++;
			}
			else
				crc <<= 1;
		}
		if (crc != data[data[1] - 1])
			throw new Exception(String.Format("CRC error. Received: {0}, calculated: {1}", data[data[1] - 1], crc));
		if (data[2] == 0)
		{
			// A 5-byte frame carries one version byte, read as high and low nibble, so 0x31 gives
			// "3.1". Longer frames carry the version as ASCII text of length data[1] - 4.
			if (data[1] == 5)
				_version =
					String.Format("{0}.{1}", data[3] / 16, data[3] % 16);
			else
				_version = Encoding.ASCII.GetString(data, 3, data[1] - 4);
			// A supported version is answered at once with a link frame.
			if (IsVersionSupported)
				SendLink();
			if (_invoke != null && _invoke.IsHandleCreated && VersionUpdated != null)
				_invoke.BeginInvoke(VersionUpdated);
			if (StatusUpdatedUnsafe != null)
				StatusUpdatedUnsafe();
		}
		else
		{
			// Every frame except the version reply is ignored until a supported version is known.
			if (!IsVersionSupported)
				return;
			switch (data[2])
			{
				// Full status frame: counter in byte 3, 16 output bits in 4-5, 16 input bits in
				// 6-7, current and voltage set points in 8-11, a 32-bit power set point in 12-15,
				// three PWM bytes in 16-18, sixteen 6-byte ADC records from 19, and four 2-byte
				// DAC values from 115.
				case 1:
					// The counter must rise by one with each frame, and 255 must be followed by
					// 101; there is no check while _counter is still 256. A jump of two (254 to
					// 101 and 255 to 102 also count) is logged as recovered and pushes an extra
					// status update before a 250 ms pause. Any other jump is only logged.
					if (_counter != 256 &&
						!(_counter == 255 && data[3] == 101) &&
						!(_counter != 255 && data[3] == _counter + 1))
					{
						App.DumpError(null, String.Format("Counter check error: {0} -> {1}", _counter, data[3]));
						CSVAddWrite("Error counter", _counter, data[3]);
						if (_counter == 254 && data[3] == 101 ||
							_counter == 255 && data[3] == 102 ||
							_counter != 254 && _counter != 255 && data[3] == _counter + 2)
						{
							App.DumpError(null, "Counter check error recovered");
							if (StatusUpdatedUnsafe != null)
								StatusUpdatedUnsafe();
							if (_invoke != null && _invoke.IsHandleCreated && StatusUpdated != null)
								_invoke.BeginInvoke(StatusUpdated);
							System.Threading.Thread.Sleep(250);
						}
					}
					// The received counter is always taken, so checking resumes from it even after
					// an error.
					_counter = data[3];
					CSVAdd(CSV.Counter, _counter);
					// The reported outputs are copied into _digitalOutputs only when no write is
					// being held off.
					_digitalOutputsReceived = (ushort)(data[4] + (data[5] << 8));
					CSVAdd(CSV.Outputs, App.BitString((ushort)_digitalOutputsReceived));
					if (_digitalOutputsNew == 0)
						_digitalOutputs = _digitalOutputsReceived;
					_digitalInputs = (ushort)(data[6] + (data[7] << 8));
					CSVAdd(CSV.Inputs, App.BitString(_digitalInputs));
					_pwmISet = data[8] + (data[9] << 8);
					_pwmUSet = data[10] + (data[11] << 8);
					_pwmPSet = data[12] + (data[13] << 8) + (data[14] << 16) + (data[15] << 24);
					_pwmNow = data[16];
					_pwmMax = data[17];
					_pwmZero = data[18];
					// Each ADC record holds a 32-bit little-endian sum followed by a 16-bit sample
					// count.
					for (int i = 0; i < AdcAtmosphericPressure; i++)
					{
						double v = data[19 + i * 6] + (data[20 + i * 6] << 8) + (data[21 + i * 6] << 16) + (data[22 + i * 6] << 24);
						_adcCounter[i] = data[23 + i * 6] + (data[24 + i * 6] << 8);
						// Reads the sum as a signed 32-bit value: bytes FF FF FF FF give
						// 4294967295, and subtracting 4294967296 gives -1.
						if (v > (int.MaxValue))
							v -= uint.MaxValue + 1L;
						// Channels 4 and 5 also keep their raw average, before scaling, as the
						// current and voltage readings.
						if (i == 4)
							_pwmINow = (int)(v / _adcCounter[i]);
						if (i == 5)
							_pwmUNow = (int)(v / _adcCounter[i]);
						v *= 0.000305;
						_adc[i] = v / _adcCounter[i];
					}
					// With Com.DeviceTC set, channels 2 and 3 trade places.
					if (Com.DeviceTC)
					{
						var temp = _adc[2];
						_adc[2] = _adc[3];
						_adc[3] = temp;
					}
					_adc[14] *= 2;
					_adc[15] *= 2;
					for (int i = 0; i < AdcAtmosphericPressure; i++)
						CSVAdd((CSV)(CSV.ADC0 + i), _adc[i]);
					for (int i = 0; i < 4; i++)
						_dac[i] = (data[115 + i * 2] + (data[116 + i * 2] << 8)) * 20.0 / 4096 - 10;
					for (int i = 0; i < _dac.Length; i++)
						CSVAdd((CSV)((int)CSV.DAC0 + i), _dac[i]);
					//temperature
					_tRef = _adc[8] * 100 - 300 + 27;
					// TRef is channel 8 times 100, minus 273, so 3.0 gives 27. The thermocouple
					// value comes from channel 7 through Heater's conversion and its multi-point
					// calibration, and the uncalibrated value is kept as TCoupleOriginal.
					_tCoupleOriginal = Heater.VoltsToTemperature(_adc[7]);
					_tCouple = Heater.ApplyTCMultiPointCalibration(_tCoupleOriginal);
					CSVAdd(CSV.TREF, _tRef);
					CSVAdd(CSV.TCOUPLE, _tCouple);
					CSVAdd(CSV.TCOUPLENOMP, _tCoupleOriginal);
					//PWM calibration
					_pwmPNow = _pwmINow * _pwmUNow;
					// Raw power is current times voltage. Each calibrated value is the square root
					// of the raw one times the profile's factor, so a raw 400 with a factor of 0.5
					// gives 10.
					_pwmISetA = Math.Sqrt(PwmISet) * Profile.Instance.HeaterPwmIFactor;
					_pwmINowA = Math.Sqrt(PwmINow) * Profile.Instance.HeaterPwmIFactor;
					_pwmUSetV = Math.Sqrt(PwmUSet) * Profile.Instance.HeaterPwmUFactor;
					_pwmUNowV = Math.Sqrt(PwmUNow) * Profile.Instance.HeaterPwmUFactor;
					_pwmPSetW = Math.Sqrt(PwmPSet) * Profile.Instance.HeaterPwmPFactor;
					_pwmPNowW = Math.Sqrt(PwmPNow) * Profile.Instance.HeaterPwmPFactor;
					//CSV
					CSVAdd(CSV.PWMISET, PwmISet);
					CSVAdd(CSV.PWMISETA, PwmISetA);
					CSVAdd(CSV.PWMINOW, PwmINow);
					CSVAdd(CSV.PWMINOWA, PwmINowA);
					CSVAdd(CSV.PWMUSET, PwmUSet);
					CSVAdd(CSV.PWMUSETV, PwmUSetV);
					CSVAdd(CSV.PWMUNOW, PwmUNow);
					CSVAdd(CSV.PWMUNOWV, PwmUNowV);
					CSVAdd(CSV.PWMPSET, PwmPSet);
					CSVAdd(CSV.PWMPSETKW, PwmPSetW);
					CSVAdd(CSV.PWMPNOW, PwmPNow);
					CSVAdd(CSV.PWMPNOWKW, PwmPNowW);
					CSVAdd(CSV.PWMNOW, PwmNow);
					CSVAdd(CSV.PWMMAX, PwmMax);
					CSVAdd(CSV.PWMZERO, PwmZero);
					// Writes the row and notifies listeners only after all status values are in
					// place.
					CSVAddWrite("Status");
					if (_invoke != null && _invoke.IsHandleCreated && StatusUpdated != null)
						_invoke.BeginInvoke(StatusUpdated);
					if (StatusUpdatedUnsafe != null)
						StatusUpdatedUnsafe();
					break;
				// Internal test-point readings: five 10-bit values on a 5 V scale, stored in
				// reverse order so that the first pair lands in index 4; raw 512 reads 2.5 V.
				case 2:
					for (int i = 0; i < 5; i++)
						_adcInternalVolts[4 - i] = (data[3 + i * 2] + (data[4 + i * 2] << 8)) * 5.0 / 1024;
					_adcInternal[1] = _adcInternalVolts[1] * 1.12195;
					_adcInternal[2] = _adcInternalVolts[2] * 2.2195;
					_adcInternal[3] = _adcInternalVolts[3] * 3.564;
					_adcInternal[4] = _adcInternalVolts[4] * 5.545;
					// Index 0 is derived from the raw voltage at 0 and the scaled value at 1, so
					// index 1 must be computed first.
					_adcInternal[0] = (0.1518 + _adcInternalVolts[0] / _adcInternal[1]) / 0.010591;
					for (int i = 0; i < _adcInternal.Length; i++)
						CSVAdd((CSV)((int)CSV.IADC0 + i), _adcInternal[i]);
					CSVAddWrite("TP");
					if (_invoke != null && _invoke.IsHandleCreated && AdcIntUpdated != null)
						_invoke.BeginInvoke(AdcIntUpdated);
					break;
				// Shorter status frame for 24-bit boards: counter in byte 3, 24 output bits in 4-6
				// and 8 input bits in 7. The counter is checked as for command 1, but a recovered
				// jump only sets _recovery, and the next command 5 frame acts on it.
				case 3:
					if (_counter != 256 &&
						!(_counter == 255 && data[3] == 101) &&
						!(_counter != 255 && data[3] == _counter + 1))
					{
						App.DumpError(null, String.Format("Counter check error: {0} -> {1}", _counter, data[3]));
						CSVAddWrite("Error counter", _counter, data[3]);
						if (_counter == 254 && data[3] == 101 ||
							_counter == 255 && data[3] == 102 ||
							_counter != 254 && _counter != 255 && data[3] == _counter + 2)
						{
							App.DumpError(null, "Counter check error recovered");
							_recovery = true;
						}
					}
					_counter = data[3];
					CSVAdd(CSV.Counter, _counter);
					_digitalOutputsReceived = (uint)(data[4] + (data[5] << 8) + (data[6] << 16));
					if (_digitalOutputsNew == 0)
						_digitalOutputs = _digitalOutputsReceived;
					CSVAdd(CSV.Outputs, App.BitString((ushort)(_digitalOutputsReceived >> 16)).Substring(9) + " " + App.BitString((ushort)_digitalOutputsReceived));
					_digitalInputs = data[7];
					CSVAdd(CSV.Inputs, App.BitString(_digitalInputs).Substring(9));
					break;
				// Single ADC channel: address in byte 3, 32-bit signed sum in 4-7 and an 8-bit
				// sample count in 8; addresses of 32 and above are ignored.
				case 4:
					int maddress = data[3];
					if (maddress >= 32)
						break;
					double mv = data[4] + (data[5] << 8) + (data[6] << 16) + (data[7] << 24);
					_adcCounter[maddress] = data[8];
					if (mv > (int.MaxValue))
						mv -= uint.MaxValue + 1L;
					switch (maddress)
					{
						// Here AdcPCI (5) sets the current reading and AdcPCU (4) sets the voltage
						// reading.
						case AdcPCI:
							_pwmINow = (int)(mv / _adcCounter[maddress]);
							break;
						case AdcPCU:
							_pwmUNow = (int)(mv / _adcCounter[maddress]);
							break;
					}
					mv *= 0.000305;
					_adc[maddress] = mv / _adcCounter[maddress];
					CSVAdd((CSV)((int)CSV.ADC0 + maddress), _adc[maddress]);
					// Temperatures are refreshed only when their own channel arrives: 30 for the
					// thermocouple, 31 for TRef.
					switch (maddress)
					{
						case AdcFurnaceTemperature:
							_tCoupleOriginal = Heater.VoltsToTemperature(_adc[maddress]);
							_tCouple = Heater.ApplyTCMultiPointCalibration(_tCoupleOriginal);
							CSVAdd(CSV.TCOUPLENOMP, _tCoupleOriginal);
							CSVAdd(CSV.TCOUPLE, _tCouple);
							break;
						case AdcTref:
							_tRef = _adc[maddress] * 100 - 300 + 27;
							CSVAdd(CSV.TREF, _tRef);
							break;
					}
					break;
				// PWM frame: current and voltage set points in bytes 3-6, 32-bit power in 7-10,
				// then max, now and zero in 11-13. Derived values use the latest current and
				// voltage taken from command 4 frames.
				case 5:
					_pwmISet = data[3] + (data[4] << 8);
					_pwmUSet = data[5] + (data[6] << 8);
					_pwmPSet = data[7] + (data[8] << 8) + (data[9] << 16) + (data[10] << 24);
					_pwmMax = data[11];
					_pwmNow = data[12];
					_pwmZero = data[13];
					//PWM calibration
					_pwmPNow = _pwmINow * _pwmUNow;
					_pwmISetA = Math.Sqrt(PwmISet) * Profile.Instance.HeaterPwmIFactor;
					_pwmINowA = Math.Sqrt(PwmINow) * Profile.Instance.HeaterPwmIFactor;
					_pwmUSetV = Math.Sqrt(PwmUSet) * Profile.Instance.HeaterPwmUFactor;
					_pwmUNowV = Math.Sqrt(PwmUNow) * Profile.Instance.HeaterPwmUFactor;
					_pwmPSetW = Math.Sqrt(PwmPSet) * Profile.Instance.HeaterPwmPFactor;
					_pwmPNowW = Math.Sqrt(PwmPNow) * Profile.Instance.HeaterPwmPFactor;

					// Finishes a recovery flagged by command 3 with an extra status update, then a
					// 250 ms pause.
					if (_recovery)
					{
						if (_invoke != null && _invoke.IsHandleCreated && StatusUpdated != null)
							_invoke.BeginInvoke(StatusUpdated);
						if (StatusUpdatedUnsafe != null)
							StatusUpdatedUnsafe();
						System.Threading.Thread.Sleep(250);
						_recovery = false;
					}

					CSVAdd(CSV.PWMISET, PwmISet);
					CSVAdd(CSV.PWMISETA, PwmISetA);
					CSVAdd(CSV.PWMINOW, PwmINow);
					CSVAdd(CSV.PWMINOWA, PwmINowA);
					CSVAdd(CSV.PWMUSET, PwmUSet);
					CSVAdd(CSV.PWMUSETV, PwmUSetV);
					CSVAdd(CSV.PWMUNOW, PwmUNow);
					CSVAdd(CSV.PWMUNOWV, PwmUNowV);
					CSVAdd(CSV.PWMPSET, PwmPSet);
					CSVAdd(CSV.PWMPSETKW, PwmPSetW);
					CSVAdd(CSV.PWMPNOW, PwmPNow);
					CSVAdd(CSV.PWMPNOWKW, PwmPNowW);
					CSVAdd(CSV.PWMNOW, PwmNow);
					CSVAdd(CSV.PWMMAX, PwmMax);
					CSVAdd(CSV.PWMZERO, PwmZero);
					CSVAddWrite("Status");
					if (_invoke != null && _invoke.IsHandleCreated && StatusUpdated != null)
						_invoke.BeginInvoke(StatusUpdated);
					if (StatusUpdatedUnsafe != null)
						StatusUpdatedUnsafe();
					break;
				case 6://read EEPROM
					// Stores one byte at the 16-bit address in bytes 3-4; reaching address 511,
					// the last of the 512, tells listeners that the read is complete.
					_eeprom[data[3] + (data[4] << 8)] = data[5];
					if (data[3] + (data[4] << 8) == 511 && _invoke != null && _invoke.IsHandleCreated && EEPROMUpdated != null)
						_invoke.BeginInvoke(EEPROMUpdated);
					break;
				// Error report from the board: byte 3 is the error code and byte 4 its parameter.
				// Each code becomes an exception that DataReceived logs.
				case 255:
					switch (data[3])
					{
						case 1:
							throw new Exception(String.Format("MC error: wrong lead byte {0}", data[4]));
						case 2:
							throw new Exception(String.Format("MC error: wrong crc for command {0}", data[4]));
						case 3:
							throw new Exception(String.Format("MC error: command is not supported {0}", data[4]));
						case 4:
							throw new Exception(String.Format("MC error: link lost"));
						case 5:
							throw new Exception(String.Format("MC error: data too big {0}", data[4]));
						default:
							throw new Exception(String.Format("MC error: unknown {0} with parameter {1}", data[3], data[4]));
					}
				default:
					throw new Exception("Unknown command received " + data[2]);
			}
		}
	}
	static object _dataSendLock = new object();
	/// <summary>
	/// Wraps the command and payload in a frame of lead 42, total length, data and checksum, using
	/// the same checksum as DataParse. The frame is written under _dataSendLock so frames from
	/// different threads do not interleave. Does nothing when the port is closed; write errors are
	/// logged, not thrown.
	/// </summary>
	static void DataSend(byte[] data)
	{
		try
		{
			if (_port == null || !_port.IsOpen)
				return;
			byte[] data2 = new byte[data.Length + 3];
			data2[0] = 42;
			// The length counts the lead, length and checksum bytes, so a one-byte command gives
			// 4.
			data2[1] = (byte)data2.Length;
			data.CopyTo(data2, 2);
			byte crc = 0;
			for (int i = 0; i < data2.Length - 1; i++)
			{
				crc ^= data2[i];
				if ((crc & 0x80) != 0)
				{
					crc <<= 1;
					crc++;
				}
				else
					crc <<= 1;
			}
			data2[data2.Length - 1] = crc;
			lock (_dataSendLock)
			{
				_port.Write(data2, 0, data2.Length);
			}
		}
		catch (Exception x)
		{
			App.DumpError(x, "PelbenorCom.DataSend");
		}
	}
	/// <summary>
	/// The reply arrives as a command 0 frame, which DataParse handles.
	/// </summary>
	public static void SendGetVersion()
	{
		DataSend(new byte[] { 
			0, 
	 });
	}
	/// <summary>
	/// Logged, then sent; ConnectConfirm's timer repeats it.
	/// </summary>
	public static void SendLink()
	{
		CSVAddWrite("Link");
		DataSend(new byte[] { 
			1, 
	 });
	}
	/// <summary>
	/// Command 3 with the 16 output bits, low byte first.
	/// </summary>
	public static void SendStoreOutputs(ushort outputs)
	{
		DataSend(new byte[] { 
			3, 
			(byte)(outputs),
			(byte)(outputs >> 8),
		 });
	}
	/// <summary>
	/// Logs the requested values, then sends command 4 with four 12-bit codes, so dac needs at
	/// least four entries. Each value is clamped to ±9.9 and mapped from -10..+10 onto 0..4096: 0
	/// gives 2048, and 9.9 gives 4075. With Com.DeviceTC set, the first two channels are swapped.
	/// </summary>
	public static void SendSetDac(double[] dac)
	{
		for (int i = 0; i < dac.Length; i++)
			CSVAdd((CSV)((int)CSV.DAC0 + i), dac[i]);
		CSVAddWrite("Send DAC");

		byte[] data = new byte[9];
		data[0] = 4;
		for (int i = 0; i < 4; i++)
		{
			double value = dac[i];
			if (value > 9.9)
				value = 9.9;
			if (value < -9.9)
				value = -9.9;
			value = (value + 10) * 4096 / 20;
			data[1 + i * 2] = (byte)(int)value;
			data[2 + i * 2] = (byte)((int)value >> 8);
		}
		if (Com.DeviceTC)
		{
			var temp = data[1];
			data[1] = data[3];
			data[3] = temp;
			temp = data[2];
			data[2] = data[4];
			data[4] = temp;
		}
		DataSend(data);
	}
	public static void SendAdcInternal()
	{
		CSVAddWrite("Send TP");
		DataSend(new byte[] { 
			5, 
	 });
	}
	/// <summary>
	/// Clamps current and voltage to 16 bits, power to 24 bits and max to 8 bits, then sends
	/// command 6. For an induction furnace configuration with the OutPneumatic bit clear, all four
	/// values are sent as zero and the method returns false; otherwise it returns true.
	/// </summary>
	public static bool SendPwm(int i, int u, int p, int max)
	{
		bool ret = true;
		if (i < 0)
			i = 0;
		if (i > 0xFFFF)
			i = 0xFFFF;
		if (u < 0)
			u = 0;
		if (u > 0xFFFF)
			u = 0xFFFF;
		if (p < 0)
			p = 0;
		if (p > 0xFFFFFF)
			p = 0xFFFFFF;
		if (max < 0)
			max = 0;
		if (max > 0xFF)
			max = 0xFF;
		if(Devices.Current.GetConfig() is Common.IFurnaceInduction)
			if (IsVersion2 && (DigitalOutputs & OutPneumatic) == 0 || !IsVersion2 && (DigitalOutputs & OutPneumatic) == 0)
			{
				i = u = p = max = 0;
				ret = false;
			}
		CSVAddWrite("Send PWM", i, u, p, max);
		DataSend(new byte[] { 
			6, 
			(byte)i,
			(byte)(i >> 8),
			(byte)u,
			(byte)(u >> 8),
			(byte)p,
			(byte)(p >> 8),
			(byte)(p >> 16),
			(byte)(p >> 24),
			(byte)max,
		 });
		return ret;
	}
	/// <summary>
	/// The board answers with one command 6 frame per byte.
	/// </summary>
	public static void ReadEEPROM()
	{
		DataSend(new byte[] { 
			8, 
	 });
	}
	/// <summary>
	/// Sends command 9 with a 16-bit address and the byte, waits 50 ms, and always returns true.
	/// </summary>
	public static bool StoreEEPROM(int address, byte value)
	{
		DataSend(new byte[] { 
			9, 
			(byte)address,
			(byte)(address >> 8),
			value,
		 });
		System.Threading.Thread.Sleep(50);
		return true;
	}
	/// <summary>
	/// Sets the bits in bitSet and clears those in bitReset in a single output write; a bit in both
	/// ends up cleared. Example: 0101 with set 0010 and reset 0001 gives 0110.
	/// </summary>
	public static void SetOut(uint bitSet, uint bitReset = 0)
	{
		lock (_digitalOutputsLock)
		{
			var buf = _digitalOutputs;
			buf |= bitSet;
			buf &= OutAll ^ bitReset;
			DigitalOutputs = buf;
		}
	}
	/// <summary>
	/// True only when every bit of value is set.
	/// </summary>
	public static bool IsOut(uint value)
	{
		return (DigitalOutputs & value) == value;
	}
	/// <summary>
	/// True only when every bit of value reads zero.
	/// </summary>
	public static bool IsIn(ushort value)
	{
		return (DigitalInputs & value) == 0;
	}
}
}
