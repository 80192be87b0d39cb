/*
 * Runs the program: startup shows the profile dialog, a startup dialog and the main window in
 * turn, wiring device and data modules to the main window before it opens and shutting them down
 * after it closes. Around this sit folder paths, a signed XML save and load with one backup, an
 * append-only error file, and small numeric and formatting helpers. Flags set during startup are
 * exposed through read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
public class App
{
	public const string MultilineEditor = "System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
	/// <summary>
	/// Log writes only when this reaches the call's minimum level, default 13, so at 0 nothing is
	/// logged.
	/// </summary>
	public static int UserLevel = 0;
	public static bool IsOfflineMode = false;

	#region Static Variables

	private static NumberFormatInfo _numberFormat = null;
	private static bool _autoload = false;
	private static string _user = "";
	/// <summary>
	/// Set when another process already holds the named mutex; it switches the icon and skips
	/// releasing the mutex at exit.
	/// </summary>
	private static bool _copy = false;
	/// <summary>
	/// Stays true unless Main has run, so IsDesigner is true outside normal startup.
	/// </summary>
	private static bool _designer = true;
	private static bool _isLng = false;
	private static bool _isClosing = false;
	public static Form ParentForm;

	/// <summary>
	/// Parent of the executable's folder; every Path* property below is a subfolder of it.
	/// </summary>
	private static string PathRoot
	{
		get
		{
			return Path.GetDirectoryName(Path.GetDirectoryName(Application.ExecutablePath));
		}
	}

	public static string PathBin
	{
		get
		{
			return Path.Combine(PathRoot, "Bin");
		}
	}

	public static string PathErrors
	{
		get
		{
			return Path.Combine(PathRoot, "Errors");
		}
	}

	public static string PathLibrary
	{
		get
		{
			return Path.Combine(PathRoot, "Library");
		}
	}

	public static string PathLng
	{
		get
		{
			return Path.Combine(PathRoot, "Lng");
		}
	}

	public static string PathProfiles
	{
		get
		{
			return Path.Combine(PathRoot, "Profiles");
		}
	}

	public static string PathSounds
	{
		get
		{
			return Path.Combine(PathRoot, "Sounds");
		}
	}

	public static string PathStandards
	{
		get
		{
			return Path.Combine(PathRoot, "Standards");
		}
	}

	/// <summary>
	/// Assembly version plus the text of the first AssemblyTestVersion attribute, which must exist
	/// or the index throws.
	/// </summary>
	public static string Version
	{
		get
		{
			return Assembly.GetExecutingAssembly().GetName().Version.ToString() +
			       Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTestVersion), false)[0];
		}
	}

	public static NumberFormatInfo NumberFormat
	{
		get
		{
			return _numberFormat;
		}
	}

	public static bool ParameterAutoLoadLastProfile
	{
		get
		{
			return _autoload;
		}
	}

	public static string ParameterUser
	{
		get
		{
			return _user;
		}
	}

	public static Icon Icon
	{
		get
		{
			return Res.GetIcon(_copy ? "Icons.App2.ico" : "Icons.App.ico");
		}
	}

	public static bool IsDesigner
	{
		get
		{
			return _designer;
		}
	}

	public static bool IsLng
	{
		get
		{
			return _isLng;
		}
	}

	public static bool IsClosing
	{
		get
		{
			return _isClosing;
		}
	}

	[STAThread] //важно!
	public static void Main()
	{
		_designer = false;

		// Under a debugger no handlers are installed, so exceptions stop in the debugger.
		if (System.Diagnostics.Debugger.IsAttached) {
			Run();
			}
		else {
			try {
				Application.ThreadException += Application_ThreadException;
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
				Run();
				}
			catch (Exception e) {
				UnhandledException(e);
				}
			}
	}

	private static void Run()
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);

		// WaitOne(0) tests ownership without blocking; failure marks this instance as a copy.
		Mutex mutex = new Mutex(false, "PELBENOR_IMBA_MUTEX");
		if (!mutex.WaitOne(0, false))
		{
			_copy = true;
		}

		// Запуск с параметрами командной строки
		if ((Control.ModifierKeys & Keys.Control) == 0)
		{
			// Holding Ctrl at start skips all switches. Switches match case-insensitively; /user:
			// keeps its value's case, and the last one given wins.
			string[] args = Environment.GetCommandLineArgs();
			for (int i = 1; i < args.Length; i++)
			{
				if (args[i].ToLower() == "/autoloadlastprofile")
				{
					_autoload = true;
				}

				if (args[i].ToLower()
				           .StartsWith("/user:"))
				{
					_user = args[i].Substring(6);
				}

				// Returns before localization, hooks or any dialog are set up.
				if (args[i].ToLower() == "/ballpoint")
				{
					MicrosoftSerialBallPoint.Disable();
					return;
				}
			}
		}

		// Decimal point is '.' regardless of the user's culture.
		_numberFormat = new NumberFormatInfo();
		_numberFormat.NumberDecimalSeparator = ".";
		_numberFormat.NaNSymbol = Msg.App.NumberFormatNaN;
		_numberFormat.NegativeInfinitySymbol = Msg.App.NumberFormatInfMinus;
		_numberFormat.PositiveInfinitySymbol = Msg.App.NumberFormatInfPlus;

		LngInit(); //чтобы заработал Design

		Hook.Install();

		// Профиль
		FormProfileManager profileManager;
		// Retry rebuilds and reshows the profile manager; only OK continues, and any other result
		// goes straight to saving global settings.
		do
		{
			profileManager = new FormProfileManager();
			ParentForm = profileManager;
			profileManager.ShowDialog();
		} while (profileManager.DialogResult == DialogResult.Retry);

		if (profileManager.DialogResult == DialogResult.OK)
		{
			FormStartup startup = new FormStartup();
			ParentForm = startup;
			startup.ShowDialog();

			if (startup.DialogResult == DialogResult.OK)
			{
				FormMain x = new FormMain();
				ParentForm = x;
				Com.SetInvoke(x);
				PelbenorCom.SetInvoke(x);
				Balance.SetInvoke(x);
				Analysis.SetInvoke(x);
				Furnace.SetInvoke(x);
				LimsImport.Init(x);
				LimsExport.Init(x);
				FormLIMS.Init();
				Autec.Start();
				Monitor.Init();
				if (!IsOfflineMode && !Devices.IsOldCom) PelbenorCom.ConnectConfirm();
				x.ShowDialog();
				// Set before the modules are torn down, so shutdown code can check IsClosing.
				_isClosing = true;
				LimsImport.DeInit();
				LimsExport.DeInit();
				Devices.Current.Deinit();
			}

			// Reached whenever a profile was chosen, even if the startup dialog was cancelled.
			Profile.Instance.Save();
			Profile.Instance.Unlock();
			Com.Close();
			PelbenorCom.Disconnect();
		}

		ConfigGlobal.Instance.Serialize();
		Lng.Write();
		Hook.Uninstall();


		// Выход
		if (!_copy)
		{
			// Releasing a mutex this thread does not own throws.
			mutex.ReleaseMutex();
		}
	}

	// Форсирование инициализации локализации
	// (если нужно, загрузка словарей из Локали в позиции перевода)
	// Без этого динамическое создание (не через дизайнер) переведенных
	// объектов не будет работать, т.к. будет пытаться переводить
	// еще не инициализированный объект.
	private static void LngInit()
	{
		// A stored '#' is replaced with Crypto.Language and written back to the global config.
		if (ConfigGlobal.Instance.Language == "#")
		{
			ConfigGlobal.Instance.Language = Crypto.Language;
		}
		Lngo.Culture = ConfigGlobal.Instance.Language;
		// Locale stays null while the forms are constructed and is set only afterwards.
		Lng.Locale = null;

		// Форсирование инициализации локализации
		// (если нужно, загрузка словарей из Локали в позиции перевода)
		// Без этого динамическое рисование (не через дизайнер) переведенных
		// объектов не будет работать, т.к. будет пытаться переводить
		// еще не инициализированный объект
		new FormAlarm();
		new FormHeaterFractions();
		new FormHeaterPID();
		new FormMessage();
		new FormProfileNew();
		new FormProgress();
		new FormStandards();
		new ChildAnalysis();
		new ChildCalibrate();
		new ChildConfig();
		new ChildState();
		new PopupAnalysisId();
		new PopupApplication( PopupApplication.Mode.Select );
		new PopupDeficiency( 0 );
		new PopupError();
		new PopupPassword();
		new PopupPasswordNew();
		new PopupSurface();
		_isLng = true;

		// Детям тут не должно быть места, иначе им негде будет переводиться через диалог выбора языка.
		// Достаточно этого при смене языка на лету, закроем дочерние окна, чтобы они переоткрылись переведенными
		Lng.ParentsClear();

		Lng.Locale = ConfigGlobal.Instance.Language;
	}

	#endregion
	#region Errors Logging

	private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		// If ExceptionObject is not an Exception, null is passed and UnhandledException ends in
		// its fallback box.
		UnhandledException(e.ExceptionObject as Exception);
	}

	private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
	{
		UnhandledException(e.Exception);
	}

	private static void UnhandledException(Exception e)
	{
		try
		{
			// Shown before logging, so the user sees the error even if writing the error file
			// fails.
			MessageBox.Show(e.Message + "\n" + e.StackTrace, Msg.App.UnhandledException, MessageBoxButtons.OK, MessageBoxIcon.Error);
			DumpError(e, "Unhandled exception");
		}
		catch
		{
				MessageBox.Show("Unable to log unhandled exception", Msg.App.UnhandledException, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	#endregion
	#region Static Methods

	// Запуск файла с повышенными илелегиями
	public static System.Diagnostics.Process StartAsAdmin(string parameter)
	{
		try
		{
			System.Diagnostics.ProcessStartInfo p = new System.Diagnostics.ProcessStartInfo(Application.ExecutablePath, parameter);
			// runas asks for elevation; if it is declined, Process.Start throws and the method
			// logs and returns null.
			p.Verb = "runas";
			return System.Diagnostics.Process.Start(p);
		}
		catch (Exception e)
		{
			DumpError(e, Extension.F("App.StartAsAdmin(\"{0}\")", parameter));
			return null;
		}
	}

	public static object Deserialize(string file, Type type)
	{
		try
		{
			// Any failure is logged and yields null.
			using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
			{
				XmlSerializer x = new XmlSerializer(type);
				return x.Deserialize(stream);
			}
		}
		catch (Exception e)
		{
			DumpError(e, string.Format("App.Deserialize({0}, {1}) error", file, type));
			return null;
		}
	}

	// Проверка файла при помощи цифровой подписи
	public static bool IsFileSigned(string file)
	{
		using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
		{
			return IsStreamSigned(stream);
		}
	}

	public static bool IsStreamSigned(Stream stream)
	{
		try
		{
			byte[] data = new byte[stream.Seek(0, SeekOrigin.End)];
			stream.Seek(0, SeekOrigin.Begin);
			stream.Read(data, 0, data.Length);

			// Scans backward, so only the last '<!--' is tested; starting at Length-7 keeps i+3 in
			// range.
			for (int i = data.Length - 7; i >= 0; i--)
			{
				// <!--NNNNNNNNNN-->
				if (data[i + 0] != '<' ||
				    data[i + 1] != '!' ||
				    data[i + 2] != '-' ||
				    data[i + 3] != '-')
				{
					continue;
				}

				// Подсчет ожидаемой суммы
				uint sum = 0;
				// The sum covers bytes before i-2, skipping the CRLF that SerializeSign writes
				// ahead of the marker. Each byte is XORed in, then the 32-bit sum rotates left one
				// bit: 0x41, 0x42 give 0x82, then 0xC0 rotated to 0x180.
				for (int k = 0; k < i - 2; k++)
				{
					sum ^= data[k];
					sum = ((sum & 0x80000000) == 0) ? (sum << 1) : ((sum << 1) + 1);
				}

				// Получение подписанной суммы
				string str = string.Empty;
				// Text after '<!--' up to the first '-' is the stored sum; non-digits make
				// uint.Parse throw, which logs and returns false.
				for (int k = i + 4; k < data.Length; k++)
				{
					if (data[k] == '-')
					{
						return (sum == uint.Parse(str));
					}

					str += ((char)data[k]).ToString();
				}

				break;
			}
		}
		catch (Exception e)
		{
			DumpError(e, string.Format("App.IsStreamSigned({0}) error", stream));
		}

		return false;
	}

	public static bool Serialize(string file, object data)
	{
		try
		{
			// Использование временного файла при записи для предотвращения
			// целостности файла при прерывании записи
			string temp = GetTempFile(file);

			// Serializing and signing in memory first means the target is touched only after both
			// succeed; the empty namespace pair drops the xmlns attributes.
			using (MemoryStream stream = new MemoryStream())
			{
				XmlSerializerNamespaces x = new XmlSerializerNamespaces();
				x.Add(string.Empty, string.Empty);
				XmlSerializer s = new XmlSerializer(data.GetType());
				s.Serialize(stream, data, x);
				SerializeSign(stream);

				using (FileStream out_ = new FileStream(temp, FileMode.Create))
				{
					stream.WriteTo(out_);
				}
			}

			// Переименование старого файла на bak
			if (File.Exists(file))
			{
				// Only one backup is kept: the old .bak is deleted and the current file becomes
				// the new one.
				string backup = file + ".bak";
				if (File.Exists(backup))
				{
					File.Delete(backup);
				}

				File.Move(file, backup);
			}

			File.Move(temp, file);

			return true;
		}
		catch (Exception e)
		{
			DumpError(e, string.Format("App.Serialize({0}, {1}) error", file, data));
			return false;
		}
	}

	public static void SerializeSign(MemoryStream stream)
	{
		// GetBuffer returns the internal array, which may be longer than the data, hence the
		// stream.Length bound. The suffix is appended at the current position, the end after
		// serialization, so it follows the XML.
		byte[] data = stream.GetBuffer();

		uint sum = 0;
		for (int i = 0; i < stream.Length; i++)
		{
			sum ^= data[i];
			sum = ((sum & 0x80000000) == 0) ? (sum << 1) : ((sum << 1) + 1);
		}

		// ASCII only, so each char casts exactly to a byte; a sum of 384 is written as <!--384-->.
		string str = "\r\n<!--" + sum + "-->";
		for (int i = 0; i < str.Length; i++)
		{
			char c = str[i];
			stream.WriteByte((byte)c);
		}
	}

	public static string GetTempFile(string file)
	{
		// Returns the first missing name of temp0.tmp, temp1.tmp and so on in the target's folder,
		// without creating it.
		string fore = Path.Combine(Path.GetDirectoryName(file), "temp");
		int counter = 0;
		string res;
		while (true)
		{
			if (!File.Exists(fore + counter + ".tmp"))
			{
				res = fore + counter + ".tmp";
				break;
			}

			counter++;
		}
		return res;
	}

	#endregion

	private static string _errorFileName = null;
	private static object _errorLock = new object();

	public static void DumpError(object errorObject, string description)
	{
		if (_ignoreErrors)
		{
			return;
		}

		DateTime now = DateTime.Now;

		// Файл ошибок
		if (_errorFileName == null)
		{
			// Built on the first logged error and reused for the whole process, so it carries the
			// version and that first day's date as yyyyMMdd; += on null acts as on an empty
			// string.
			_errorFileName += Path.Combine(PathErrors, Version + ".");
			_errorFileName += now.Year.ToString("D4") + now.Month.ToString("D2") + now.Day.ToString("D2") + ".ERR";
		}

		// Запись ошибки
		lock (_errorLock)
		{
			using (StreamWriter writer_ = new StreamWriter(_errorFileName, true))
			{
				writer_.WriteLine(string.Format("[{0}] {1}", now, description));
				if (errorObject != null)
				{
					writer_.WriteLine(errorObject);	
				}
			}
		}

		// Вывод ошибки
		FormError.Error(now, errorObject, description);
	}

	#region Расчеты

	public static double CalculateAverage(double[] values)
	{
		// NaN entries are skipped; null or all-NaN input gives NaN, and {1, NaN, 3} gives 2.
		if (values == null)
		{
			return double.NaN;
		}

		double sum = 0.0;
		int count = 0;
		foreach (double val in values)
		{
			if (!double.IsNaN(val))
			{
				sum += val;
				count++;
			}
		}

		if (count == 0)
		{
			return double.NaN;
		}

		return sum / count;
	}

	public static double CalculateDeviation(double[] values)
	{
		if (values == null)
		{
			return double.NaN;
		}

		/*
		  n * sum(x^2) - (sum(x))^2
		  ------------------------- = sigma^2 (оценка дисперсии)
		          n * (n-1)
		  sigma = корень из sigma^2
		*/


		double sum = 0.0;
		double sumSquares = 0.0;
		int count = 0;

		foreach (double val in values)
		{
			if (!double.IsNaN(val))
			{
				sum += val;
				sumSquares += val * val;
				count++;
			}
		}

		// Needs two non-NaN values. Example {2, 4}: sum=6, sumSquares=20, (2*20-36)/2/1=2, result
		// about 1.414.
		if (count < 2)
		{
			return double.NaN;
		}

		return Math.Sqrt((count * sumSquares - sum * sum) / count / (count - 1));
	}

	public static double CalculateMax(double[] values)
	{
		if (values == null || values.Length == 0)
		{
			return double.NaN;
		}

		// No NaN check on the seed: comparisons with NaN are false, so {NaN, 5} gives NaN while
		// {5, NaN} gives 5.
		double val = values[0];

		foreach (double value in values)
		{
			if (value > val)
			{
				val = value;
			}
		}

		return val;
	}

	#endregion

	private static bool _ignoreErrors = false;

	/// <summary>
	/// Not a counter: one EndIgnoreErrors clears the flag after any number of Begin calls.
	/// </summary>
	public static void BeginIgnoreErrors()
	{
		_ignoreErrors = true;
	}

	public static void EndIgnoreErrors()
	{
		_ignoreErrors = false;
	}

	public static string GetRelativeFilePath(string file)
	{
		try
		{
			// Compares backslash-split components with the executable's folder, ignoring case.
			// Folder C:\P\Bin and file C:\P\Library\a.xml share two, so one '..\' is added:
			// ..\Library\a.xml. No shared first component throws into the catch, returning the
			// file as given.
			string[] app = Path.GetFullPath(Path.GetDirectoryName(Application.ExecutablePath)).ToLower()
			                   .Split('\\');
			string[] fil = file.Split('\\');

			int i = 0;
			while (i < app.Length && i < fil.Length && app[i] == fil[i].ToLower())
			{
				i++;
			}

			if (i == 0)
			{
				throw new Exception();
			}

			// "..\"
			string res = string.Empty;
			for (int k = i; k < app.Length; k++)
			{
				res += "..\\";
			}

			res += string.Join("\\", fil, i, fil.Length - i);

			return res;
		}
		catch
		{
			return file;
		}
	}

	#region Helpers

	public static string TimeFromSeconds(long seconds, bool hours = true)
	{
		// mm:ss only when hours is false and the value is under an hour, else hh:mm:ss with hours
		// not wrapped: 125 gives 02:05, 90000 gives 25:00:00.
		if (!hours && seconds < 3600)
		{
			return string.Format("{0:00}:{1:00}", (seconds % 3600)/60, seconds % 60);
		}
		else
		{
			return string.Format("{0:00}:{1:00}:{2:00}", seconds/3600, (seconds % 3600)/60, seconds % 60);
		}
	}

	private static object _logLock = new object();

	public static void Log(string file, string message, int minlevel = 13)
	{
		if (UserLevel < minlevel)
		{
			return;
		}
		lock (_logLock)
		{
			using (StreamWriter writer_ = new StreamWriter(Path.Combine(PathErrors, file + ".log"), true))
			{
				writer_.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + " " + message);
			}
		}
	}

	public static void ArrayAdd<T>(ref T[] array, T val)
	{
		// Copies into a new array one longer on each call; null becomes a one-element array.
		if (array == null) {
			array = new T[] { val };
			}
		else {
			T[] result = new T[array.Length + 1];
			array.CopyTo(result, 0);
			result[result.Length - 1] = val;
			array = result;
			}
	}

	/// <summary>
	/// Example: 5 gives 00000000 00000101.
	/// </summary>
	public static string BitString(ushort value)
	{
		// Преобразовать значение в двоичный вид
		string result = Convert.ToString(value, 2).PadLeft(16, '0');

		// Воткнуть пробел в середину
		result = result.Substring(0, 8) + " " + result.Substring(8);

		return result;
	}

	public static double CalculateSlope(List<double> list)
	{
		// Least-squares slope with the index as x: [1, 3, 5] gives (3*13-3*9)/(3*5-3*3)=2. Fewer
		// than two values give 0/0, so NaN.
		double sumX = 0.0;
		double sumY = 0.0;
		double sumXSquares = 0.0;
		double sumXY = 0.0;

		for (int i = 0; i < list.Count; i++)
		{
			sumX += i;
			sumY += list[i];
			sumXSquares += i*i;
			sumXY += i*list[i];
		}

		return (list.Count*sumXY - sumX*sumY)/(list.Count*sumXSquares - sumX*sumX);
	}

	#endregion
}
}
