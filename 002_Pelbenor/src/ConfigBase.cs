using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Pelbenor
{
	/// <summary>
	/// Settings shared by every device model. Each model keeps its own settings in a nested Config
	/// class derived from this one. The device's current settings are config.xml in the profile
	/// folder; an application is a copy saved under a name as application###.xml beside it.
	/// </summary>
	public abstract class ConfigBase : ICloneable
	{
		#region Units

		public enum UnitHEnum
		{
			H,
			H2O,
			Ml100gmet
		}

		/// <summary>
		/// Units.cs casts list positions to this enum, so the order must stay.
		/// </summary>
		public enum UnitSEnum
		{
			S,
			SO3,
			SO4
		}

		/// <summary>
		/// Units.cs casts list positions to this enum, so the order must stay.
		/// </summary>
		public enum UnitXEnum
		{
			ConcentrationC,
			ConcentrationCO2,
			AreaMkgMm2,
			AreaMkgCm2,
			AreaMkgDm2,
			AreaMgMm2,
			AreaMgCm2,
			AreaMgDm2,
			AreaMgM2,
			AreaGCm2,
			AreaGDm2,
			AreaGM2
		}

		#endregion

		#region Static

		const string _applicationFiles = "application*.xml";

		/// <summary>
		/// Set while Deserialize runs, so the setters hit by the XML reader do not raise Changed.
		/// </summary>
		static bool _deserialize = false;

		/// <summary>
		/// Applications by name: file and description. Filled by Enumerate(false).
		/// </summary>
		static Dictionary<string, string> _files = null;
		static Dictionary<string, string> _descriptions = null;
		static Type _filesType = null;

		public static event Action Changed;

		public static void OnChanged()
		{
			if (!_deserialize && Changed != null)
				Changed();
		}

		/// <summary>
		/// Null when the file is missing or does not hold a configuration of the given type.
		/// </summary>
		public static object Deserialize(string file, Type type)
		{
			_deserialize = true;
			object config = App.Deserialize(file, type);
			_deserialize = false;

			return config;
		}

		/// <summary>
		/// The application files of the profile. Throws when the profile folder is missing.
		/// </summary>
		public static IEnumerable<string> EnumerateFilesUnsafe()
		{
			return Directory.GetFiles(Profile.Instance.FullPath, _applicationFiles);
		}

		/// <summary>
		/// Names of the applications saved for the current device's configuration type. With
		/// cached false the files are read again; this runs at once, so a call for the side
		/// effect alone refreshes the list.
		/// </summary>
		public static IEnumerable<string> Enumerate(bool cached)
		{
			Type type = Devices.Current.GetConfig().GetType();

			if (!cached || _files == null || _filesType != type)
			{
				_files = new Dictionary<string, string>();
				_descriptions = new Dictionary<string, string>();
				_filesType = type;

				foreach (string file in EnumerateFilesUnsafe())
				{
					try
					{
						// Only the name and description are read, so the setters of the saved
						// settings do not run.
						XmlDocument xml = new XmlDocument();
						xml.Load(file);

						if (xml.DocumentElement.Name != type.Name)
							continue;

						string name = xml.DocumentElement["Name"].InnerText;
						_files[name] = file;
						_descriptions[name] = xml.DocumentElement["Description"].InnerText;
					}
					catch (Exception e)
					{
						App.DumpError(e, "ConfigBase.Enumerate(" + file + ")");
					}
				}
			}

			return _files.Keys.ToArray();
		}

		public static string GetDescription(string name)
		{
			string description;
			_descriptions.TryGetValue(name, out description);
			return description;
		}

		/// <summary>
		/// The file of the named application, or null when there is none.
		/// </summary>
		public static string GetFile(string name)
		{
			string file;
			_files.TryGetValue(name, out file);
			return file;
		}

		/// <summary>
		/// The first free application###.xml in the profile folder.
		/// </summary>
		public static string GetNewFileName()
		{
			for (int i = 1; ; i++)
			{
				string file = Path.Combine(Profile.Instance.FullPath, "application" + i.ToString("000", App.NumberFormat) + ".xml");

				if (!File.Exists(file))
					return file;
			}
		}

		/// <summary>
		/// When the current configuration came from an application that still exists, its
		/// settings are written back to that file, unless the application is the one named, which
		/// the caller saves itself.
		/// </summary>
		public static void CheckAndSave(string name)
		{
			ConfigBase config = Devices.Current.GetConfig();
			string file = GetFile(config.Name);

			if (file != null && config.Name != name)
				config.Serialize(file);
		}

		/// <summary>
		/// Makes the named application the device's current configuration. An unknown name or an
		/// unreadable file leaves the configuration as it is.
		/// </summary>
		public static void Select(string name)
		{
			string file = GetFile(name);

			if (file == null)
				return;

			ConfigBase config = (ConfigBase)Deserialize(file, Devices.Current.GetConfig().GetType());

			if (config == null)
				return;

			Devices.Current.SetConfig(config);
			OnChanged();
		}

		#endregion

		#region Methods

		protected ConfigBase()
		{
			DefaultAttribute.ConvertDefaults(GetType());
		}

		/// <summary>
		/// The copy has its own factors and counters, so an analysis working on it is not
		/// affected by later edits.
		/// </summary>
		public object Clone()
		{
			ConfigBase config = (ConfigBase)MemberwiseClone();

			config.Factors = Factors.Select(factor => (Factor)factor.Clone()).ToArray();
			config.Deficiency = (double[])Deficiency.Clone();
			config.CalibrationModified = (long[])CalibrationModified.Clone();
			config.BlankModified = (long[])BlankModified.Clone();

			return config;
		}

		public void Serialize(string file)
		{
			App.Serialize(file, this);
		}

		/// <summary>
		/// Changes the [Default] of a setting for this model. The attribute is shared by every
		/// configuration type that has the setting.
		/// </summary>
		protected void SetDefault(string property, object value)
		{
			PropertyDescriptor p = TypeDescriptor.GetProperties(GetType())[property];
			(p.Attributes[typeof(DefaultAttribute)] as DefaultAttribute).Default = DefaultAttribute.ConvertTo(value, p.PropertyType);
		}

		#endregion

		#region Application

		/// <summary>
		/// Set by PopupApplication when the configuration is saved as an application.
		/// </summary>
		public string Name = "";
		public string Description = "";

		#endregion

		#region Analysis

		int _timeMin = 40;
		int _timeMax = 120;
		int _timeMin1 = 40, _timeMin2 = 40, _timeMin3 = 40, _timeMin4 = 40;
		int _timeMax1 = 120, _timeMax2 = 120, _timeMax3 = 120, _timeMax4 = 120;

		/// <summary>
		/// Seconds. Setting it sets the time of every channel too; the channel times follow it in
		/// the XML file, so saved channel times are read back after it.
		/// </summary>
		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Default(40)]
		public int TimeMin
		{
			get { return _timeMin; }
			set { _timeMin = _timeMin1 = _timeMin2 = _timeMin3 = _timeMin4 = value; OnChanged(); }
		}

		/// <summary>
		/// Seconds, the length of an analysis. Setting it sets the time of every channel too.
		/// </summary>
		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Default(120)]
		public int TimeMax
		{
			get { return _timeMax; }
			set { _timeMax = _timeMax1 = _timeMax2 = _timeMax3 = _timeMax4 = value; OnChanged(); }
		}

		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Channel(0), Default(40)]
		public int TimeMin1 { get { return _timeMin1; } set { _timeMin1 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Channel(1), Default(40)]
		public int TimeMin2 { get { return _timeMin2; } set { _timeMin2 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Channel(2), Default(40)]
		public int TimeMin3 { get { return _timeMin3; } set { _timeMin3 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Channel(3), Default(40)]
		public int TimeMin4 { get { return _timeMin4; } set { _timeMin4 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Channel(0), Default(120)]
		public int TimeMax1 { get { return _timeMax1; } set { _timeMax1 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Channel(1), Default(120)]
		public int TimeMax2 { get { return _timeMax2; } set { _timeMax2 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Channel(2), Default(120)]
		public int TimeMax3 { get { return _timeMax3; } set { _timeMax3 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Channel(3), Default(120)]
		public int TimeMax4 { get { return _timeMax4; } set { _timeMax4 = value; OnChanged(); } }

		/// <summary>
		/// A new array of the four channel times on every call.
		/// </summary>
		[Browsable(false), XmlIgnore]
		public int[] TimeMinArray
		{
			get { return new int[] { _timeMin1, _timeMin2, _timeMin3, _timeMin4 }; }
		}

		bool _channel1 = true, _channel2 = true, _channel3 = true, _channel4 = true;

		/// <summary>
		/// A channel switched off is left out of the analysis.
		/// </summary>
		[Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Channel(0), Default(true)]
		public bool Channel1 { get { return _channel1; } set { _channel1 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Channel(1), Default(true)]
		public bool Channel2 { get { return _channel2; } set { _channel2 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Channel(2), Default(true)]
		public bool Channel3 { get { return _channel3; } set { _channel3 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Channel(3), Default(true)]
		public bool Channel4 { get { return _channel4; } set { _channel4 = value; OnChanged(); } }

		double _comporator1 = 1, _comporator2 = 1, _comporator3 = 1, _comporator4 = 1;

		/// <summary>
		/// Comparator level of each channel, read by Comparator and stored with every result.
		/// </summary>
		[Category("Analysis"), TypeConverter(typeof(ConverterDouble)), Channel(0), Default(1.0)]
		public double Comporator1 { get { return _comporator1; } set { _comporator1 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterDouble)), Channel(1), Default(1.0)]
		public double Comporator2 { get { return _comporator2; } set { _comporator2 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterDouble)), Channel(2), Default(1.0)]
		public double Comporator3 { get { return _comporator3; } set { _comporator3 = value; OnChanged(); } }

		[Category("Analysis"), TypeConverter(typeof(ConverterDouble)), Channel(3), Default(1.0)]
		public double Comporator4 { get { return _comporator4; } set { _comporator4 = value; OnChanged(); } }

		/// <summary>
		/// A new array on every call, so a result keeps the levels it was measured with.
		/// </summary>
		[Browsable(false), XmlIgnore]
		public double[] ComporatorArray
		{
			get { return new double[] { _comporator1, _comporator2, _comporator3, _comporator4 }; }
		}

		double _blankWeight = 1;

		/// <summary>
		/// Grams. Gas calibrations and blanks are calculated with it.
		/// </summary>
		[Category("Analysis"), TypeConverter(typeof(ConverterDouble)), Default(1.0)]
		public double BlankWeight { get { return _blankWeight; } set { _blankWeight = value; OnChanged(); } }

		bool _allowNegative = false;
		[Category("Analysis"), Admin, TypeConverter(typeof(ConverterBoolOnOff)), Default(false)]
		public bool AllowNegative { get { return _allowNegative; } set { _allowNegative = value; OnChanged(); } }

		double _balanceMinimumWeight = 0;

		/// <summary>
		/// An analysis with a smaller weight is refused.
		/// </summary>
		[Category("Analysis"), TypeConverter(typeof(ConverterDouble)), Default(0.0)]
		public double BalanceMinimumWeight { get { return _balanceMinimumWeight; } set { _balanceMinimumWeight = value; OnChanged(); } }

		/// <summary>
		/// Four factors, one per channel.
		/// </summary>
		public Factor[] Factors = new Factor[] { new Factor(), new Factor(), new Factor(), new Factor() };

		/// <summary>
		/// Ticks of the last calibration and blank determination per channel.
		/// </summary>
		public long[] CalibrationModified = new long[4];
		public long[] BlankModified = new long[4];

		/// <summary>
		/// Percent of each of the five consumables used by one analysis; 0 counts nothing.
		/// Edited through PopupDeficiency.
		/// </summary>
		public double[] Deficiency = new double[5];

		#endregion

		#region Device

		int _timeFlow = 0;

		/// <summary>
		/// Seconds of idle gas flow before the gas is saved; 0 never saves it.
		/// </summary>
		[Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Default(0)]
		public int TimeFlow { get { return _timeFlow; } set { _timeFlow = value; OnChanged(); } }

		double _normalFlow = 2.5;
		[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(2.5)]
		public double NormalFlow { get { return _normalFlow; } set { _normalFlow = value; OnChanged(); } }

		#endregion

		#region Baseline

		int _baseLineTime = 30;
		int _baseLineOldDeviation = 10;
		int _baseLineFastJump = 100;
		int _baseLineStep = 10;

		/// <summary>
		/// Seconds the baseline must stay within the deviation to count as stable.
		/// </summary>
		[Category("BaseLine"), Admin, TypeConverter(typeof(ConverterIntTime)), Default(30)]
		public int BaseLineTime { get { return _baseLineTime; } set { _baseLineTime = value; OnChanged(); } }

		/// <summary>
		/// Millivolts; also the window of the baseline graph.
		/// </summary>
		[Category("BaseLine"), Admin, TypeConverter(typeof(ConverterInt)), Default(10)]
		public int BaseLineOldDeviation { get { return _baseLineOldDeviation; } set { _baseLineOldDeviation = value; OnChanged(); } }

		/// <summary>
		/// Millivolts above which the baseline correction takes its step at once.
		/// </summary>
		[Category("BaseLine"), Admin, TypeConverter(typeof(ConverterInt)), Default(100)]
		public int BaseLineFastJump { get { return _baseLineFastJump; } set { _baseLineFastJump = value; OnChanged(); } }

		/// <summary>
		/// Millivolts of one baseline correction step.
		/// </summary>
		[Category("BaseLine"), Admin, TypeConverter(typeof(ConverterInt)), Default(10)]
		public int BaseLineStep { get { return _baseLineStep; } set { _baseLineStep = value; OnChanged(); } }

		#endregion

		#region Units

		bool _co2 = false;
		UnitSEnum _unitS = UnitSEnum.S;
		int _digitPpm = 1;
		int _digitPercent = 4;
		double _ppmFactor = 0.01;

		/// <summary>
		/// Carbon shown as CO2.
		/// </summary>
		[Category("Units"), TypeConverter(typeof(ConverterBoolOnOff)), Default(false)]
		public bool CO2 { get { return _co2; } set { _co2 = value; OnChanged(); Devices.Current.ChangeUnits(); } }

		[Category("Units"), Default(UnitSEnum.S)]
		public UnitSEnum UnitS { get { return _unitS; } set { _unitS = value; OnChanged(); Devices.Current.ChangeUnits(); } }

		/// <summary>
		/// Decimals of results shown in ppm.
		/// </summary>
		[Category("Units"), TypeConverter(typeof(ConverterInt)), Default(1)]
		public int DigitPpm { get { return _digitPpm; } set { _digitPpm = value; OnChanged(); } }

		/// <summary>
		/// Decimals of results shown in percent.
		/// </summary>
		[Category("Units"), TypeConverter(typeof(ConverterInt)), Default(4)]
		public int DigitPercent { get { return _digitPercent; } set { _digitPercent = value; OnChanged(); } }

		/// <summary>
		/// Percent below which a result is shown in ppm.
		/// </summary>
		[Category("Units"), TypeConverter(typeof(ConverterDouble)), Default(0.01)]
		public double PpmFactor { get { return _ppmFactor; } set { _ppmFactor = value; OnChanged(); } }

		#endregion

		#region UI

		string _formatCalibrate = "0.0000";
		string _formatIdAutoNumber = "{0} {1}";
		string _formatPDFValue = "0.0000";
		string _formatStatistic = "0.0000";
		string _pdfLogo = "";

		/// <summary>
		/// Number format of the calibration window.
		/// </summary>
		[Category("UI"), Admin, Default("0.0000")]
		public string FormatCalibrate { get { return _formatCalibrate; } set { _formatCalibrate = value; OnChanged(); } }

		/// <summary>
		/// Sample id with automatic numbering: {0} is the id, {1} the number.
		/// </summary>
		[Category("UI"), Admin, Default("{0} {1}")]
		public string FormatIdAutoNumber { get { return _formatIdAutoNumber; } set { _formatIdAutoNumber = value; OnChanged(); } }

		[Category("UI"), Admin, Default("0.0000")]
		public string FormatPDFValue { get { return _formatPDFValue; } set { _formatPDFValue = value; OnChanged(); } }

		[Category("UI"), Admin, Default("0.0000")]
		public string FormatStatistic { get { return _formatStatistic; } set { _formatStatistic = value; OnChanged(); } }

		/// <summary>
		/// Image file of the calibration PDF; empty uses the built-in logo.
		/// </summary>
		[Category("UI"), Admin, Editor(typeof(EditorOpenFile), typeof(UITypeEditor)), Default("")]
		public string PDFLogo { get { return _pdfLogo; } set { _pdfLogo = value; OnChanged(); } }

		#endregion

		#region LIMS

		bool _limsAuto = false;
		string _limsConverter = "";
		string _limsExport = "";
		string _limsImport = "";

		/// <summary>
		/// Every result is exported to LIMS when it is stored.
		/// </summary>
		[Category("Misc"), Admin, TypeConverter(typeof(ConverterBoolOnOff)), Default(false)]
		public bool LimsAuto { get { return _limsAuto; } set { _limsAuto = value; OnChanged(); } }

		/// <summary>
		/// Program run on every LIMS file, relative to the Bin folder.
		/// </summary>
		[Category("Misc"), Admin, Editor(typeof(EditorOpenFile), typeof(UITypeEditor)), Default("")]
		public string LimsConverter { get { return _limsConverter; } set { _limsConverter = value; OnChanged(); } }

		/// <summary>
		/// Settings file of the LIMS export.
		/// </summary>
		[Category("Misc"), Admin, Editor(typeof(EditorOpenFile), typeof(UITypeEditor)), Default("")]
		public string LimsExport { get { return _limsExport; } set { _limsExport = value; OnChanged(); } }

		/// <summary>
		/// Settings file of the LIMS import.
		/// </summary>
		[Category("Misc"), Admin, Editor(typeof(EditorOpenFile), typeof(UITypeEditor)), Default("")]
		public string LimsImport { get { return _limsImport; } set { _limsImport = value; OnChanged(); } }

		#endregion
	}
}
