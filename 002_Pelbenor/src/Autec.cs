/*
 * Acts as the responding side of a serial link to an external controller, executing its one-byte
 * commands against the analyzer. A background thread opens the configured port and waits for a
 * peer STX. It then receives a DLE-stuffed frame closed by DLE ETX and an XOR block check, and
 * hands the unstuffed payload to ParseRead. ParseRead performs the command and sends any reply
 * with the same framing and handshake. All state is static and shared between that thread and the
 * rest of the program: the port, the close and restart flags, and the result fields that command 7
 * reports.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Every member is static, so only one link can be served per process.
	/// </summary>
	class Autec
	{
		//  Device constant variables
		//  Timeout between bytes in read frame, ms
		const int _zvz = 220;
		//  Timeout between request and first answer byte, ms
		const int _qvz = 1000;
		//  Repetitions numder before DLE-NAK sending
		const int _rep = 3;
		// Attemptions number before restart
		const int _att = 3;

		// protocol constants
		private const byte _stx = 0x02; //STX - начало связи
		private const byte _dle = 0x10; //DLE - разделитель
		private const byte _etx = 0x03; //ETX - конец передачи
		private const byte _nak = 0x15; //NAK - ошибка

		// Enumerations
		// Protocol read mode
		private enum ReadMode
		{
			Normal,
			Dle,
			DleEtx,
			End
		}

		// Applying static global variables
		// Device closing flag
		static bool _autecClose = false;
		// Device restarting flag
		static bool _autecRestart = false;
		// Current autec port
		static string _autecCommunication = "";
		// Analyzer comport object
		static SerialPort _port = null;
		// Analyzer read data buffer
		static byte[] _readBuf = new byte[1];

		// Device statuses
		public enum Status : byte
		{
			/// <summary>
			/// Only Analysis (1) and the 2, 16 and 32 flags are combined with OR in command 1;
			/// Ready is 0 and adds nothing.
			/// </summary>
			Ready = 0,
			Analysis = 1,
			FurnaceOpened = 2,
			OxygenFlowWrong = 16,
			OxygenValveWrong = 32
		}
		// Current status
		public static Status AutecStatus = Status.Ready;

		// Status descriptions
		public enum StatusDescription : byte
		{
			/// <summary>
			/// Sent as a raw byte in the command 1 reply; commands 7 and 8 set it back to Ready.
			/// </summary>
			Ready = 0,
			FurnaceClose = 10,
			FlowCheck = 20,
			Prepurging = 30,
			BaselineStability = 40,
			Analysis = 50,
			Postwaiting = 60,
			FurnaceOpen = 70,
			Finalizing = 80,
			ResultReady = 90
		}
		// Current status description
		public static StatusDescription AutecDescription = StatusDescription.Ready;

		// Mesurement result variables - timing
		public static DateTime ResultDateTime = DateTime.MinValue;
		// Mesurement result variables - result values
		public static double ResultC = default(double);
		/// <summary>
		/// All result fields are read by command 7. While ResultDateTime is still
		/// DateTime.MinValue, command 8 is refused.
		/// </summary>
		public static double ResultCo2 = 0;
		public static double ResultS = default(double);
		public static double ResultSo3 = 0;
		// Mesurement result variables - channel codes
		public static string ResultCChannel = "*";
		/// <summary>
		/// Only the first ASCII byte of each channel string goes into the command 7 reply.
		/// </summary>
		public static string ResultSChannel = "*";
		// Mesurement result variables - test time
		public static int ResultTime = default(int);
		// Mesurement result variables - elements results
		public static double Result1 = default(double);
		public static double Result2 = default(double);
		public static double Result3 = default(double);
		public static double Result4 = default(double);

		// Methods
		private static byte GetByte { get { return _readBuf[0]; } }
		//  Starting Autec communication
		public static void Start()
		{
			// Without an IAutec configuration, nothing is subscribed and no thread is started.
			if (Devices.Current.GetConfig() as Common.IAutec == null) return;
			FormMain.Instance.Closed += FormMain_Closed;
			CheckConfig();
			// A new Thread is a foreground thread by default, so it keeps the process alive until
			// _autecClose is set.
			Thread t = new Thread(ThreadAutec);
			t.Start();
		}
		//  Refreshing communication configuration
		public static void CheckConfig()
		{
			// A changed port name sets _autecRestart, which ends the inner loop of ThreadAutec so
			// the port is closed and reopened under the new name.
			if (_autecCommunication != (Devices.Current.GetConfig() as Common.IAutec).UseAutecCommunication)
			{
				_autecCommunication = (Devices.Current.GetConfig() as Common.IAutec).UseAutecCommunication;
				_autecRestart = true;
			}
		}
		//  Listening close event to stop communication
		static void FormMain_Closed(object sender, EventArgs e)
		{
			// ThreadAutec checks this flag in both of its loops and closes the port on the way
			// out.
			_autecClose = true;
		}
		//  Platform invocked Windows API methods
		[DllImport("User32.dll")]
		public static extern bool ExitWindowsEx(uint uFlags, uint dwReason);

		[DllImport("Advapi32.dll")]
		public static extern bool OpenProcessToken(IntPtr ProcessHandle, int DesiredAccess, out IntPtr TokenHandle);

		[DllImport("kernel32.dll")]
		public static extern bool CloseHandle(IntPtr hObject);

		[StructLayout(LayoutKind.Sequential)]
		public struct LUID
		{
			public int LowPart;
			public int HighPart;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct LUID_AND_ATTRIBUTES
		{
			public LUID Luid;
			public uint Attributes;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct TOKEN_PRIVILEGES
		{
			public int PrivilegeCount;
			public LUID_AND_ATTRIBUTES Privileges;
		}

		[DllImport("Advapi32.dll")]
		public static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, out LUID pluid);

		[DllImport("Advapi32.dll")]
		public static extern bool AdjustTokenPrivileges(IntPtr TokenHandle, bool DisableAllPrivileges, ref TOKEN_PRIVILEGES NewState, int BufferLength, out TOKEN_PRIVILEGES PreviousState, out int ReturnLength);
		//  Port timeouts setting
		private static void Timeouts(int timeout)
		{
			// Only the read timeout changes; writes keep the port's own setting.
			_port.ReadTimeout = timeout;
		}
		//  Single byte sending
		private static void SendByte(byte data)
		{
			_port.Write(new byte[] { data }, 0, 1);
		}
		//  Single byte reading
		private static bool ReadByte()
		{
			// Fills the shared one-byte buffer read by GetByte. On a timeout it returns false, and
			// GetByte still holds the previous byte.
			try { return _port.Read(_readBuf, 0, 1) == 1; }
			catch (TimeoutException) { return false; }
		}
		//  Analysis start wrapper
		private static void AutecAnalysisStart(string id, double weight)
		{
			// Another start request arriving while an analysis runs is silently ignored.
			if (!Analysis.IsRunning) Analysis.Start(id, weight);
		}
		//  ArrayList to byte array parser
		private static byte[] ArrayToBytes(ArrayList array)
		{
			byte[] result = new byte[array.Count];
			// Convert.ToByte turns a bool into 0 or 1 and throws OverflowException for numbers
			// outside 0–255, so every element must fit in one byte.
			for (int i = 0; i < array.Count; i++) result[i] = Convert.ToByte((array[i]));
			return result;
		}
		//  Minimal request frame length for the command
		private static int RequestLength(byte command)
		{
			// Lengths include the command byte. For example, 21 for command 4 is 1 + 4 weight
			// bytes + 16 id bytes; 25 for command 8 is 1 + 4 flags + 16 float bytes + 4 flags.
			switch (command)
			{
				case 4: return 21;
				case 8: return 25;
				case 9: return 6;
				case 10:
				case 13: return 2;
				default: return 1;
			}
		}
		//  Reboot windows procedure
		private static bool Reboot()
		{
			IntPtr ph = IntPtr.Zero;
			try
			{
				IntPtr cp = Process.GetCurrentProcess().Handle;
				// Asks for TOKEN_ADJUST_PRIVILEGES and TOKEN_QUERY access, which
				// AdjustTokenPrivileges needs.
				if (!OpenProcessToken(cp, 0x20 | 0x8, out ph)) throw new Exception();
				LUID luidSE_SHUTDOWN_NAME;
				if (!LookupPrivilegeValue(null, "SeShutdownPrivilege", out luidSE_SHUTDOWN_NAME)) throw new Exception();
				LUID_AND_ATTRIBUTES luidAndAttrSE_SHUTDOWN_NAME = new LUID_AND_ATTRIBUTES();
				luidAndAttrSE_SHUTDOWN_NAME.Luid = luidSE_SHUTDOWN_NAME;
				// 0x2 is SE_PRIVILEGE_ENABLED: the shutdown privilege is switched on for this
				// process token.
				luidAndAttrSE_SHUTDOWN_NAME.Attributes = 0x2;
				TOKEN_PRIVILEGES tp2 = new TOKEN_PRIVILEGES();
				tp2.PrivilegeCount = 1;
				tp2.Privileges = luidAndAttrSE_SHUTDOWN_NAME;
				TOKEN_PRIVILEGES tpPrevious;
				int cbPrevious;
				if (!AdjustTokenPrivileges(ph, false, ref tp2, Marshal.SizeOf(typeof(TOKEN_PRIVILEGES)), out tpPrevious, out cbPrevious)) throw new Exception();
				// Requests a forced reboot (EWX_REBOOT | EWX_FORCE) with a planned-maintenance
				// reason code. Any failing step jumps to the catch and returns false.
				if (!ExitWindowsEx(0x00000002 | 0x00000004, 0x80000000 | 0x00020000 | 0x00000001)) throw new Exception();
				return true;
			}
			catch { return false; }
			finally { if (ph != IntPtr.Zero) CloseHandle(ph); }
		}
		//  Parsing received data
		private static void ParseRead(byte[] data)
		{
			ArrayList writeBuffer;
			byte[] writeBytes = null;
			// Frames shorter than their command's minimum are dropped without a reply. The empty
			// check must come first because RequestLength reads data[0].
			if (data == null || data.Length == 0 || data.Length < RequestLength(data[0])) return;
			switch (data[0])
			{
				//  Check ready
				case 1:
					// Example: AutecStatus Analysis (1) with the furnace open gives 1 | 2 = 3. A
					// bad flow adds both 16 and 32, giving 51.
					byte status = (byte)AutecStatus;
					if (Furnace.IsOpened(false)) status |= (byte)Status.FurnaceOpened;
					if (!ChildState.IsFlowOk)
					{
						status |= (byte)Status.OxygenFlowWrong;
						status |= (byte)Status.OxygenValveWrong;
					}
					writeBytes = new byte[] { 1, status, (byte)AutecDescription };
					break;
				//  Get configuration
				case 2:
					ArrayList buffer2 = new ArrayList(43);
					buffer2.Add((byte)2);
					buffer2.Add((byte)Channel.Instance.Count);
					// Padding makes the four-byte reads safe when fewer than four channels are
					// defined; unused places go out as ASCII spaces.
					buffer2.Add(Encoding.ASCII.GetBytes(Channel.Instance.Channels.PadRight(4).ToCharArray())[0]);
					buffer2.Add(Encoding.ASCII.GetBytes(Channel.Instance.Channels.PadRight(4).ToCharArray())[1]);
					buffer2.Add(Encoding.ASCII.GetBytes(Channel.Instance.Channels.PadRight(4).ToCharArray())[2]);
					buffer2.Add(Encoding.ASCII.GetBytes(Channel.Instance.Channels.PadRight(4).ToCharArray())[3]);
					// One byte each: times above 255 s are sent as 255.
					buffer2.Add(Math.Min(Devices.Current.GetConfig().TimeMin, 255));
					buffer2.Add(Math.Min(Devices.Current.GetConfig().TimeMax, 255));
					buffer2.Add(Devices.Current.GetConfig().Channel1);
					buffer2.Add(Devices.Current.GetConfig().Channel2);
					buffer2.Add(Devices.Current.GetConfig().Channel3);
					buffer2.Add(Devices.Current.GetConfig().Channel4);
					buffer2.Add(Devices.Current.GetConfig().AllowNegative);
					// StructureToPtr writes the float in native order, and reading bytes 3 down to
					// 0 reverses it. On a little-endian machine 1.0f (0x3F800000) goes out as 3F
					// 80 00 00, most significant byte first.
					IntPtr p2 = Marshal.AllocHGlobal(4);
					for (int i = 0; i < 4; i++)
					{
						Marshal.StructureToPtr((float)Devices.Current.GetConfig().Factors[i].Linearity, p2, false);
						buffer2.Add(Marshal.ReadByte(p2, 3));
						buffer2.Add(Marshal.ReadByte(p2, 2));
						buffer2.Add(Marshal.ReadByte(p2, 1));
						buffer2.Add(Marshal.ReadByte(p2, 0));

						Marshal.StructureToPtr((float)Devices.Current.GetConfig().Factors[i].Calibration, p2, false);
						buffer2.Add(Marshal.ReadByte(p2, 3));
						buffer2.Add(Marshal.ReadByte(p2, 2));
						buffer2.Add(Marshal.ReadByte(p2, 1));
						buffer2.Add(Marshal.ReadByte(p2, 0));

						Marshal.StructureToPtr((float)Devices.Current.GetConfig().Factors[i].BaseCalibration, p2, false);
						buffer2.Add(Marshal.ReadByte(p2, 3));
						buffer2.Add(Marshal.ReadByte(p2, 2));
						buffer2.Add(Marshal.ReadByte(p2, 1));
						buffer2.Add(Marshal.ReadByte(p2, 0));

						Marshal.StructureToPtr((float)Devices.Current.GetConfig().Factors[i].Blank, p2, false);
						buffer2.Add(Marshal.ReadByte(p2, 3));
						buffer2.Add(Marshal.ReadByte(p2, 2));
						buffer2.Add(Marshal.ReadByte(p2, 1));
						buffer2.Add(Marshal.ReadByte(p2, 0));
					}
					buffer2.Add(Devices.Current.GetConfig().CO2);
					// This bool becomes 1 or 0 in ArrayToBytes.
					buffer2.Add(Devices.Current.GetConfig().UnitS == ConfigBase.UnitSEnum.S);
					// Exactly five deficiency elements are sent, matching the five flags that
					// command 9 accepts.
					for (int i = 0; i < 5; i++)
					{
						Marshal.StructureToPtr((float)Profile.Instance.Deficiency.Elements[i].Value, p2, false);
						buffer2.Add(Marshal.ReadByte(p2, 3));
						buffer2.Add(Marshal.ReadByte(p2, 2));
						buffer2.Add(Marshal.ReadByte(p2, 1));
						buffer2.Add(Marshal.ReadByte(p2, 0));
					}
					Marshal.FreeHGlobal(p2);
					writeBytes = ArrayToBytes(buffer2);
					break;
				//  Check states
				case 3:
					writeBuffer = new ArrayList(52);
					writeBuffer.Add((byte)3);
					IntPtr p3 = Marshal.AllocHGlobal(4);
					Marshal.StructureToPtr((float)ChildState.Tpp24, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					Marshal.StructureToPtr((float)ChildState.Tpp15, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					Marshal.StructureToPtr((float)ChildState.Tpp10, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					Marshal.StructureToPtr((float)ChildState.Tpp5, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					Marshal.StructureToPtr((float)ChildState.Tpm10, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					Marshal.StructureToPtr((float)ChildState.Tpm15, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					Marshal.StructureToPtr((float)ChildState.AtmosphericPressure, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					Marshal.StructureToPtr((float)ChildState.PumpFlowV, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					Marshal.StructureToPtr((float)ChildState.PumpFlowLH, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					Marshal.StructureToPtr((float)ChildState.ValveVoltage, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					// The value slot is the same for both boards; only its source changes, and the
					// matching range check follows below.
					if (Devices.IsOldCom) Marshal.StructureToPtr((float)ChildState.IRTV, p3, false);
					else Marshal.StructureToPtr((float)ChildState.IRT, p3, false);
					writeBuffer.Add(Marshal.ReadByte(p3, 3));
					writeBuffer.Add(Marshal.ReadByte(p3, 2));
					writeBuffer.Add(Marshal.ReadByte(p3, 1));
					writeBuffer.Add(Marshal.ReadByte(p3, 0));

					// Each flag is 1 only when the reading lies strictly inside its range; for
					// example, a Tpp5 of exactly 5.5 reports 0.
					writeBuffer.Add(ChildState.Tpp24 > 23.0 && ChildState.Tpp24 < 25.0);
					writeBuffer.Add(ChildState.Tpp15 > 14.0 && ChildState.Tpp15 < 16.0);
					writeBuffer.Add(ChildState.Tpp10 > 9.0 && ChildState.Tpp10 < 11.0);
					writeBuffer.Add(ChildState.Tpp5 > 4.5 && ChildState.Tpp5 < 5.5);
					writeBuffer.Add(ChildState.Tpm10 > -11.0 && ChildState.Tpm10 < -9.0);
					writeBuffer.Add(ChildState.Tpm15 > -16.0 && ChildState.Tpm15 < -14.0);
					writeBuffer.Add(ChildState.AtmosphericPressure > 90.0 && ChildState.AtmosphericPressure < 110.0);

					// IsFlowOk is sent twice, mirroring command 1, where one flow check sets both
					// the 16 and 32 bits.
					writeBuffer.Add(ChildState.IsFlowOk);
					writeBuffer.Add(ChildState.IsFlowOk);
					writeBuffer.Add(ChildState.IsValveVoltageOk);

					if (Devices.IsOldCom)
					{
						writeBuffer.Add(ChildState.IRTV > 3.25 && ChildState.IRTV < 7.25);
					}
					else
					{
						Common.IDevice c = (Common.IDevice)Devices.Current.GetConfig();
						writeBuffer.Add(ChildState.IRT > c.DeviceIRTMin && ChildState.IRT < c.DeviceIRTMax);
					}
					Marshal.FreeHGlobal(p3);
					writeBytes = ArrayToBytes(writeBuffer);
					break;
				//  Start analysis
				case 4:
					IntPtr p4 = Marshal.AllocHGlobal(4);
					// Bytes are reversed into native order: data[4] lands at offset 0 and data[1]
					// at offset 3, so data[1] is the most significant byte.
					for (int i = 0; i < 4; i++) Marshal.WriteByte(p4, i, data[4 - i]);
					double weight = Convert.ToDouble(Marshal.PtrToStructure(p4, typeof(float)));
					Marshal.FreeHGlobal(p4);
					// The 16-byte id field is cut at its first NUL; a field without NUL keeps all
					// 16 characters.
					string id = Encoding.ASCII.GetString(data, 5, 16).Split(new char[] { '\0' }, 2)[0];
					// Analysis.Start runs on the UI thread. With BeginInvoke the reply below can
					// be sent before the analysis has actually started.
					if (FormMain.Instance.InvokeRequired) FormMain.Instance.BeginInvoke(new MethodInvoker(delegate
					{
						AutecAnalysisStart(id, weight);
					}));
					else AutecAnalysisStart(id, weight);
					// The reply is the same whether or not an analysis was already running.
					writeBytes = new byte[] { 4, 0 };
					break;
				//  Stop analysis
				case 5:
					Analysis.Stop(true);
					writeBytes = new byte[] { 5, 1 };
					break;
				//  Reboot
				case 6:
					writeBytes = new byte[] { 6, Convert.ToByte(Reboot()) };
					break;
				//  Get result data
				case 7:
					ArrayList buffer7 = new ArrayList(45);
					buffer7.Add((byte)7);
					buffer7.Add((byte)ResultDateTime.Day);
					buffer7.Add((byte)ResultDateTime.Month);
					buffer7.Add((byte)ResultDateTime.Year);
					buffer7.Add((byte)(ResultDateTime.Year >> 8));
					buffer7.Add((byte)ResultDateTime.Hour);
					buffer7.Add((byte)ResultDateTime.Minute);
					buffer7.Add((byte)ResultDateTime.Second);
					IntPtr p7 = Marshal.AllocHGlobal(4);
					Marshal.StructureToPtr((float)ResultC, p7, false);
					buffer7.Add(Marshal.ReadByte(p7, 3));
					buffer7.Add(Marshal.ReadByte(p7, 2));
					buffer7.Add(Marshal.ReadByte(p7, 1));
					buffer7.Add(Marshal.ReadByte(p7, 0));
					Marshal.StructureToPtr((float)ResultCo2, p7, false);
					buffer7.Add(Marshal.ReadByte(p7, 3));
					buffer7.Add(Marshal.ReadByte(p7, 2));
					buffer7.Add(Marshal.ReadByte(p7, 1));
					buffer7.Add(Marshal.ReadByte(p7, 0));
					Marshal.StructureToPtr((float)ResultS, p7, false);
					buffer7.Add(Marshal.ReadByte(p7, 3));
					buffer7.Add(Marshal.ReadByte(p7, 2));
					buffer7.Add(Marshal.ReadByte(p7, 1));
					buffer7.Add(Marshal.ReadByte(p7, 0));
					Marshal.StructureToPtr((float)ResultSo3, p7, false);
					buffer7.Add(Marshal.ReadByte(p7, 3));
					buffer7.Add(Marshal.ReadByte(p7, 2));
					buffer7.Add(Marshal.ReadByte(p7, 1));
					buffer7.Add(Marshal.ReadByte(p7, 0));
					buffer7.Add(Encoding.ASCII.GetBytes(ResultCChannel)[0]);
					buffer7.Add(Encoding.ASCII.GetBytes(ResultSChannel)[0]);
					buffer7.Add((byte)ResultTime);
					buffer7.Add((byte)(ResultTime >> 8));
					Marshal.StructureToPtr((float)Result1, p7, false);
					buffer7.Add(Marshal.ReadByte(p7, 3));
					buffer7.Add(Marshal.ReadByte(p7, 2));
					buffer7.Add(Marshal.ReadByte(p7, 1));
					buffer7.Add(Marshal.ReadByte(p7, 0));
					Marshal.StructureToPtr((float)Result2, p7, false);
					buffer7.Add(Marshal.ReadByte(p7, 3));
					buffer7.Add(Marshal.ReadByte(p7, 2));
					buffer7.Add(Marshal.ReadByte(p7, 1));
					buffer7.Add(Marshal.ReadByte(p7, 0));
					Marshal.StructureToPtr((float)Result3, p7, false);
					buffer7.Add(Marshal.ReadByte(p7, 3));
					buffer7.Add(Marshal.ReadByte(p7, 2));
					buffer7.Add(Marshal.ReadByte(p7, 1));
					buffer7.Add(Marshal.ReadByte(p7, 0));
					Marshal.StructureToPtr((float)Result4, p7, false);
					buffer7.Add(Marshal.ReadByte(p7, 3));
					buffer7.Add(Marshal.ReadByte(p7, 2));
					buffer7.Add(Marshal.ReadByte(p7, 1));
					buffer7.Add(Marshal.ReadByte(p7, 0));
					Marshal.FreeHGlobal(p7);
					writeBytes = ArrayToBytes(buffer7);
					AutecDescription = StatusDescription.Ready;
					break;
				//  Set result data
				case 8:
					// No result has been recorded yet, so there is nothing to calibrate against.
					if (ResultDateTime == DateTime.MinValue)
					{
						writeBytes = new byte[] { 8, 0 };
						break;
					}
					double[] results = new double[4];
					IntPtr p8 = Marshal.AllocHGlobal(4);
					for (int j = 0; j < 4; j++)
					{
						// For result j, data[8 + 4j] goes to offset 0 and data[5 + 4j] to offset
						// 3. Result 0 therefore comes from bytes 5–8 and result 3 from bytes
						// 17–20, most significant byte first.
						for (int i = 0; i < 4; i++) Marshal.WriteByte(p8, i, data[8 - i + j * 4]);
						results[j] = Convert.ToDouble(Marshal.PtrToStructure(p8, typeof(float)));
						// A zero flag in data[1..4] marks that result as missing.
						if (!Convert.ToBoolean(data[1 + j])) results[j] = double.NaN;

						// Flags data[21..24] are read only for defined channels. A zero flag
						// applies the divisor for C or S channels; channels of other elements keep
						// the raw value.
						if (Channel.Instance.IsChannel(j))
						{
							bool water = Convert.ToBoolean(data[21 + j]);
							if (Channel.Instance.ChannelElement(j) == 'C' && !water) results[j] = results[j] / 3.664;
							if (Channel.Instance.ChannelElement(j) == 'S' && !water) results[j] = results[j] / 2.497;
						}
					}
					Marshal.FreeHGlobal(p8);
					// Calibration uses the stored result time, with one value per channel slot.
					Devices.Current.DoCalibration(new DateTime[] { ResultDateTime }, results);
					writeBytes = new byte[] { 8, 1 };
					AutecDescription = StatusDescription.Ready;
					break;
				//  Set deficiency
				case 9:
					Profile.Instance.Deficiency.Reset(data[1] != 0, data[2] != 0, data[3] != 0, data[4] != 0, data[5] != 0);
					writeBytes = new byte[] { 9, 1 };
					break;
				//  Set furnace temperature
				case 10:
					// The furnace setting is refused with a 0 reply whenever AutecStatus is
					// anything other than Ready.
					if (AutecStatus == Status.Ready)
					{
						Furnace.Use(data[1] != 0, true);
						writeBytes = new byte[] { 10, 1 };
					}
					else writeBytes = new byte[] { 10, 0 };
					break;
				//  Set profile
				case 11:
					// Three or more bytes select the profile named by everything after the command
					// byte; a shorter frame asks for the current name instead.
					if (data.Length > 2)
					{
						ConfigBase.Select(System.Text.Encoding.ASCII.GetString(data, 1, data.Length - 1));
						writeBytes = new byte[] { 11, 0 };
					}
					else
					{
						// Reply layout: 11, the ASCII name, then a terminating 0.
						byte[] names = Encoding.ASCII.GetBytes(Devices.Current.GetConfig().Name);
						writeBytes = new byte[names.Length + 2];
						writeBytes[0] = 11;
						writeBytes[names.Length + 1] = 0;
						names.CopyTo(writeBytes, 1);
					}
					break;
				//  Cleaner check
				case 12:
					if (!Analysis.IsRunning && !Furnace.IsBusy)
					{
						// Sets bits 0x0008 and 0x0004 and keeps the other outputs, on both boards.
						if (Devices.IsOldCom) Com.SendDigitalOutputs(0x000C, 0x0000);
						else PelbenorCom.SetOut(0x000C, 0x0000);
						writeBytes = new byte[] { 12, 1 };
					}
					else writeBytes = new byte[] { 12, 0 };
					break;
				//  Local gas input
				case 13:
					// Uses the same board split as command 12. A zero data[1] passes 0x0020 as the
					// second mask, and any other value passes it as the first.
					if (data[1] == 0)
					{
						if (Devices.IsOldCom) Com.SendDigitalOutputs(0x0000, 0x0020);
						else PelbenorCom.SetOut(0x0000, 0x0020);
					}
					else
					{
						if (Devices.IsOldCom) Com.SendDigitalOutputs(0x0020, 0x0000);
						else PelbenorCom.SetOut(0x0020, 0x0000);
					}
					// The flow timer is reset on both paths, after the output has changed.
					Devices.Current.AutecResetFlowTimer();
					writeBytes = new byte[] { 13, 1 };
					break;
				//  Restart program
				case 14:
					// On restart no reply is built: writeBytes stays null, so the method returns
					// before sending, and the close flag ends ThreadAutec.
					if (!Analysis.IsRunning)
					{
						Process.Start("Restart.exe");
						Application.Exit();
						_autecClose = true;
					}
					else writeBytes = new byte[] { 14, 0 };
					break;
			}
			// Unknown commands leave writeBytes null and get no reply.
			if (writeBytes == null) return;
			writeBuffer = new ArrayList();
			// Each data byte equal to DLE is doubled so the receiver cannot mistake it for the DLE
			// of the closing DLE ETX.
			for (int i = 0; i < writeBytes.Length; i++)
			{
				writeBuffer.Add(writeBytes[i]);
				if (writeBytes[i] == _dle) writeBuffer.Add(_dle);
			}
			writeBuffer.Add(_dle);
			writeBuffer.Add(_etx);
			// The block check is the XOR of every framed byte including the doubled DLEs and the
			// closing DLE ETX, the same rule ThreadAutec uses on receipt.
			byte crc = 0;
			for (int i = 0; i < writeBuffer.Count; i++)
			{
				crc ^= (byte)writeBuffer[i];
			}
			writeBuffer.Add(crc);
			writeBytes = (byte[])writeBuffer.ToArray(typeof(byte));
			int t = 0;
			// Each attempt sends STX and waits up to 1000 ms for DLE. It then sends the whole
			// frame and waits again for a DLE acknowledgement. Silence or any other byte uses up
			// one of the three attempts.
			while (t < _att)
			{
				SendByte(_stx);
				Timeouts(_qvz);
				bool received = ReadByte();
				Timeouts(_zvz);
				if (!received)
				{
					t++;
					continue;
				}
				// The peer began its own transmission at the same moment; the reply is abandoned
				// with NAK so the peer's frame can be handled.
				if (GetByte == _stx)
				{
					SendByte(_nak);
					return;
				}
				else if (GetByte != _dle)
				{
					t++;
					continue;
				}
				else
				{
					for (int i = 0; i < writeBytes.Length; i++) SendByte(writeBytes[i]);
					Timeouts(_qvz);
					received = ReadByte();
					Timeouts(_zvz);
					if (!received)
					{
						t++;
						continue;
					}
					if (GetByte != _dle)
					{
						t++;
						continue;
					}
					break;
				}
			}
			// After three failed attempts the reply is lost; only a log entry records it.
			if (t == _att) App.DumpError("Attemptions limit exceed: " + t, "Autec communication");
		}
		//  Second thread - analyzer communication
		static void ThreadAutec()
		{
			// The outer loop reopens the port after every restart request and exits only on close.
			while (!_autecClose)
			{
				if (_port != null)
				{
					_port.Close();
					_port = null;
				}
				// With no port configured, it polls once a second until CheckConfig supplies a
				// name.
				if (_autecCommunication == "")
				{
					Thread.Sleep(_qvz);
					continue;
				}
				// The flag is cleared before opening, so a configuration change arriving after
				// this point starts another cycle.
				_autecRestart = false;
				_port = new SerialPort();
				_port.PortName = _autecCommunication;
				try { _port.Open(); }
				catch
				{
					App.DumpError("Can't open comport " + _autecCommunication, "Autec communication");
					// Clearing the name stops retries until CheckConfig is called again and finds
					// the configured name differs from the empty one.
					_autecCommunication = "";
					continue;
				}
				// The link runs at 9600 baud with even parity; other settings keep the SerialPort
				// defaults.
				_port.BaudRate = 9600;
				_port.Parity = Parity.Even;
				_port.DiscardInBuffer();
				_port.DiscardOutBuffer();
				Timeouts(_zvz);
				// An initial NAK after opening tells the peer any exchange in progress was lost.
				SendByte(_nak);
				int repCounter = 0;
				//  Wait for request loop
				while (!_autecRestart && !_autecClose)
				{
					// Three failed frames in a row, counted across requests, force a reopen of the
					// port. A good frame resets the count.
					if (repCounter == _rep)
					{
						App.DumpError("Repetitions limit exceed: " + repCounter, "Autec communication");
						SendByte(_nak);
						_autecRestart = true;
						continue;
					}
					// An idle line only times out every 220 ms, so the loop keeps checking the
					// restart and close flags.
					if (!ReadByte()) continue;
					if (GetByte == _nak)
					{
						// A NAK from the peer needs no answer; the 220 ms pause lets the line
						// settle.
						Thread.Sleep(_zvz);
					}
					else if (GetByte != _stx)
					{
						// Any byte other than STX or NAK is rejected with NAK after a pause.
						Thread.Sleep(_zvz);
						SendByte(_nak);
					}
					else
					{
						// DLE tells the peer it may send its frame.
						SendByte(_dle);
						ArrayList dataBytes = new ArrayList(3);

						ReadMode mode = ReadMode.Normal;
						//  Byte read loop
						while (mode != ReadMode.End)
						{
							//  On read timeout
							if (!ReadByte())
							{
								// A gap longer than 220 ms inside a frame rejects it and counts as
								// one repetition.
								SendByte(_nak);
								repCounter++;
								break;
							}

							switch (mode)
							{
								case ReadMode.Normal:
									// Every byte, escapes included, is buffered because the block
									// check covers the frame exactly as sent.
									if (GetByte == _dle) mode = ReadMode.Dle;
									dataBytes.Add(GetByte);
									break;
								case ReadMode.Dle:
									// After a DLE, a second DLE is an escaped data byte, ETX ends
									// the frame, and anything else is a framing error.
									switch (GetByte)
									{
										case _dle:
											mode = ReadMode.Normal;
											break;
										case _etx:
											mode = ReadMode.DleEtx;
											break;
										default:
											SendByte(_nak);
											repCounter++;
											mode = ReadMode.End;
											break;
									}
									dataBytes.Add(GetByte);
									break;
								case ReadMode.DleEtx:
									// The byte after DLE ETX is the block check: the XOR of all
									// buffered bytes, including doubled DLEs and the DLE ETX.
									byte crc = 0;
									for (int i = 0; i < dataBytes.Count; i++) crc ^= (byte)dataBytes[i];
									if (crc != GetByte)
									{
										SendByte(_nak);
										repCounter++;
										mode = ReadMode.End;
										break;
									}
									SendByte(_dle);
									// Drops the trailing ETX and DLE, leaving only the stuffed
									// payload.
									dataBytes.RemoveAt(dataBytes.Count - 1);
									dataBytes.RemoveAt(dataBytes.Count - 1);
									// Removing the byte after each DLE undoes the stuffing. For
									// example, 08 10 10 05 becomes 08 10 05, and the loop then
									// moves on to 05.
									for (int i = 0; i < dataBytes.Count; i++) if ((byte)dataBytes[i] == _dle) dataBytes.RemoveAt(i + 1);
									ParseRead((byte[])dataBytes.ToArray(typeof(byte)));
									// The count is reset only after ParseRead returns, so its
									// reply exchange happens before the next request is read.
									repCounter = 0;
									mode = ReadMode.End;
									break;
							}
						}
					}
				}
			}
			// Reached only after close; the port is released before the thread ends.
			if (_port != null)
			{
				_port.Close();
				_port = null;
			}
		}
	}
}
