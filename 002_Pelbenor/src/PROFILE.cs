/*
 * Holds a profile's settings in one shared object: window positions and sizes, plain tuning
 * fields, and attribute-tagged properties whose setters call the static OnChanged, which raises
 * Changed unless a load is running. Load reads profile.xml from the profile's folder into the
 * shared instance, rejects unknown devices and selects the device for the rest of the program.
 * CreateNew instead builds a profile from the new-profile form's choices, prepares its folder and
 * saves it. Lock and Unlock read the shared instance's path, so they belong after a successful
 * Load or CreateNew.
 */
namespace Pelbenor
{
	using System;
	using System.Drawing.Design;
	using System.IO;
	using System.Linq;
	using System.Xml.Serialization;
	using System.ComponentModel;

	#region Profile

    public partial class Profile : ConfigRoot
    {
        #region Form States

        /// <summary>
        /// X and Y start at zero; W and H have no initializer, so a new profile also holds 0 for
        /// them until a window stores its size.
        /// </summary>
        public int FormHeaterFractionsX = 0;
        public int FormHeaterFractionsY = 0;
        public int FormHeaterFractionsW;
        public int FormHeaterFractionsH;
        public bool FormHeaterFractionsM = false;

        public int FormHeaterPIDX = 0;
        public int FormHeaterPIDY = 0;
        public int FormHeaterPIDW;
        public int FormHeaterPIDH;
        public bool FormHeaterPIDM = false;

        /// <summary>
        /// Each window's state object is created together with the profile, so none of these is
        /// null in a profile built by the constructor.
        /// </summary>
        public FormStartup.FormState FormStartupState = new FormStartup.FormState();
        public FormMain.FormState FormMainState = new FormMain.FormState();
        public FormMenuRename.FormState FormMenuRenameState = new FormMenuRename.FormState();
        public FormCalibration.FormState FormCalibrationState = new FormCalibration.FormState();
        public FormBaseCalibration.FormState FormBaseCalibrationState = new FormBaseCalibration.FormState();
        public FormBlankValue.FormState FormBlankValueState = new FormBlankValue.FormState();
        public FormMPCalibrationAdd.FormState FormMPCalibrationAddState = new FormMPCalibrationAdd.FormState();
        public FormLinearityEdit.FormState FormLinearityEditState = new FormLinearityEdit.FormState();
        public FormDataBaseFilter.FormState FormDataBaseFilterState = new FormDataBaseFilter.FormState();
        public FormReportAdd.FormState FormReportAddState = new FormReportAdd.FormState();
        public FormPreview.FormState FormPreviewState = new FormPreview.FormState();
        public FormTCLevelAdd.FormState FormTCLevelAddState = new FormTCLevelAdd.FormState();
        public FormDrift.FormState FormDriftState = new FormDrift.FormState();
        public FormFractions.FormState FormFractionsState = new FormFractions.FormState();
        public FormLIMS.FormState FormLIMSState = new FormLIMS.FormState();

        public ChildBaseLineOld.FormState ChildBaseLineOldState = new ChildBaseLineOld.FormState();
        public ChildDataBase.FormState ChildDataBaseState = new ChildDataBase.FormState();
        public ChildGraph.FormState ChildGraphState = new ChildGraph.FormState();
        public ChildLinearity.FormState ChildLinearityState = new ChildLinearity.FormState();
        public ChildMPCalibration.FormState ChildMPCalibrationState = new ChildMPCalibration.FormState();
        public ChildReport.FormState ChildReportState = new ChildReport.FormState();
        public ChildPower.FormState ChildPowerState = new ChildPower.FormState();
        public ChildHeater.FormState ChildHeaterState = new ChildHeater.FormState();
        public ChildLoader.FormState ChildLoaderState = new ChildLoader.FormState();

        #endregion

        public bool ChildAnalysisAutoNumber = false;
		public bool ChildAnalysisPrepurge = false;
		public bool ChildAnalysisPostwaiting = false;
        public bool ChildAnalysisAlternativeFurnace = false;
        /// <summary>
        /// No initializer: this array stays null in a new profile until something assigns it, so
        /// readers must allow for null.
        /// </summary>
        public string[] ChildAnalysisId;

        public bool PopupAnalysisIdAutoAdd = true;
        public int PopupAnalysisdW;
        public int PopupAnalysisIdH;
        public bool PopupAnalysisIdSort = false;

        public int PopupApplicationW;
        public int PopupApplicationH;

        public int PopupDeficiencyW;
        public int PopupDeficiencyH;

        public int PopupSurfaceW;
        public int PopupSurfaceH;
        public double PopupSurfaceValueA = 0;
        public double PopupSurfaceValueB = 0;
        public double PopupSurfaceValueD = 0;
        public double PopupSurfaceValueH = 0;
        public double PopupSurfaceValueF = 0;
        public bool PopupSurfaceFocus = false;

        public string Device;
        public string DisplayDevice;
        /// <summary>
        /// Null in a new profile until the layout data is assigned.
        /// </summary>
        public Layout.LayoutWindow[] LayoutData;

        #region Heater

        /// <summary>
        /// Backing fields for the Heater properties declared further down; the starting values
        /// match those properties' Default attributes (0.4, 1.3, 0.00055 and 10.0).
        /// </summary>
        double _heaterPwmIFactor = 0.4;
        double _heaterPwmUFactor = 1.3;
        double _heaterPwmPFactor = 0.00055;
        double _heaterUnfreezeI = 10.0;

        /// <summary>
        /// An empty string here makes IsMaxthermo false whatever the device.
        /// </summary>
        string _maxthermo = "";

        #endregion

        #region Hidden

        /// <summary>
        /// Plain fields rather than properties, so writing one does not call OnChanged and raises
        /// no Changed event.
        /// </summary>
        public int HiddenLeakageT1 = 30;
        public int HiddenLeakageT2 = 30;
        public double HiddenLeakageThreshold = 0.02;
        public int HiddenLeakageCHNST1 = 30;
        public int HiddenLeakageCHNST2 = 90;
        public double HiddenLeakageCHNHSThreshold = 0.02;
        public int HiddenSampleShakePulse = 100;
        public int HiddenSoftOverheatingThreshold = 20;
        public int HiddenFurnaceTcPurgeTime = 20;
        public int HiddenHeaterAverageTemperatureTime = 60;
        public int HiddenHeaterAverageTemperatureIRFTime = 5;
        public int HiddenHeaterSlopeTime = 10;
        public double HiddenHeaterMultiplyPFactor = 3.0;
        public double HiddenHeaterUnfreezeITimeout = 10.0;
        public int HiddenInductionFurnaceGeneratorTimeMax = 120;
        public bool HiddenHeaterResetPIDOnSetpoint = true;

        public double HiddenUFurnacePressureHigh = 0.5;
        public double HiddenUFurnacePressureLow = 0.05;

        public double HiddenBallastFillPressure = 0.3;
        public double HiddenAliqoutFillPressure = 0.1;
        public double HiddenDepressurizePressure = 0.2;

        #endregion

        public double AutoLinearityFrom = 1.0;
        public double AutoLinearityTo = 100.0;
        public double AutoLinearityStep = 0.1;

        /// <summary>
        /// Four entries, starting as 0, 0, 2000 and 2000.
        /// </summary>
        public int[] HeaterTCFactor = new int[4] { 0, 0, 2000, 2000 };

        /// <summary>
        /// Stays null in a new Profile() until CreateNew assigns a Channel or a load supplies one;
        /// DeviceFullName and Load both read Channels.Channels.
        /// </summary>
        public Channel Channels = null;

        /// <summary>
        /// Read only through the Deficiency property, which replaces a missing or malformed value
        /// on each read.
        /// </summary>
        Deficiency _deficiency = null;

        public int LayoutNumber = 0;
        public bool LayoutLock = false;
        public string LayoutName1 = "1";
        public string LayoutName2 = "2";
        public string LayoutName3 = "3";
        public string LayoutName4 = "4";
        public string LayoutName5 = "5";
        public string LayoutName6 = "6";
        public string LayoutName7 = "7";
        public string LayoutName8 = "8";
        public string LayoutName9 = "9";
        public string LayoutName0 = "0";

        // UI
        bool _hideIR = false;
		/// <summary>
		/// Like most properties below, the field's starting value matches the Default attribute,
		/// and the setter stores the value and calls OnChanged.
		/// </summary>
		[Category("UI")]
		[Device("CS501,CS801,H501,CHS501,CW801,CS2001")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Admin, Restart, Default(false)]
		public bool HideIR
		{
			get
			{
				return _hideIR;
			}
			set
			{
				_hideIR = value;
				// OnChanged is static, so this notifies every Changed subscriber, except while
				// Load is deserializing.
				OnChanged();
			}
		}

		bool _hideTCTV = false;
		[Category("UI")]
		[Device("H500,OH900,ON900,ONH2000")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Admin, Restart, Default(false)]
		public bool HideTCTV
		{
			get
			{
				return _hideTCTV;
			}
			set
			{
				_hideTCTV = value;
				OnChanged();
			}
		}

		/// <summary>
		/// The setter checks no range, so zero or a negative number is stored as given.
		/// </summary>
		int _limitResults = 1000;
		[Category("UI")]
		[Default(1000)]
		public int LimitResults
		{
			get
			{
				return _limitResults;
			}
			set
			{
				_limitResults = value;
				OnChanged();
			}
		}

		bool _graphDrift = false;
		[Category("UI")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[DriftCompensate(true)]
		[Default(false)]
		public bool GraphDrift
		{
			get
			{
				return _graphDrift;
			}
			set
			{
				_graphDrift = value;
				OnChanged();
			}
		}

		// Device
		Balance _balanceSettings = new Balance();
		/// <summary>
		/// Only assigning a whole new Balance passes this setter and raises Changed; changing
		/// members of the held Balance object does not.
		/// </summary>
		[Category("Device")]
		[Admin, Restart]
		[TypeConverter(typeof(ConverterBalance)), Editor(typeof(EditorBalance), typeof(UITypeEditor))]
		public Balance BalanceSettings
		{
			get
			{
				return _balanceSettings;
			}
			set
			{
				_balanceSettings = value;
				OnChanged();
			}
		}

		bool _autoLoader = false;
		[Category("Device")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Device("CS2000,CS2001,CS2002,CS800,CS801,CS802,CS900,CS902")]
		[Admin, Restart]
		[Default(false)]
		public bool AutoLoader
		{
			get
			{
				return _autoLoader;
			}
			set
			{
				_autoLoader = value;
				OnChanged();
			}
		}

		bool _gasSaving = false;
		[Category("Device")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Device("CS900,H500,H501")]
		[Admin, Restart]
		[Default(false)]
		public bool GasSaving
		{
			get
			{
				return _gasSaving;
			}
			set
			{
				_gasSaving = value;
				OnChanged();
			}
		}

		bool _newIR = false;
		[Category("Device")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Device("CHS500,CHS501,CS2000,CS2001,CS500,CS501,CS800,CS801,CS900,CW800,CW801,OH900,OH901,ON900,ON901,ONH2000,SC500,SC800")]
		[Admin, Restart]
		[Default(false)]
		public bool NewIR
		{
			get
			{
				// Reports the stored value only when the current device name occurs in this list.
				// For any other device it always returns true, whatever was saved; with no device
				// selected it reports the stored value. The test is a substring search on the whole
				// comma-separated string: for example "CS502" is not found, so it yields true.
				return Devices.Current == null || "CHS500,CHS501,CS2000,CS2001,CS500,CS501,CS800,CS801,CS900,CW800,CW801,OH900,OH901,ON900,ON901,ONH2000,SC500,SC800".Contains(Devices.Current.GetName) ? _newIR : true;
			}
			// The value is stored whatever the device; only the getter applies the device list.
			set
			{
				_newIR = value;
				OnChanged();
			}
		}

		bool _newTC = false;
		[Category("Device")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Device("OH901,ON901,ONH2000")]
		[Admin, Restart]
		[Default(false)]
		public bool NewTC
		{
			get
			{
				return _newTC;
			}
			set
			{
				_newTC = value;
				OnChanged();
			}
		}

		bool _divertingValve = false;
		[Category("Device")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Device("CS900")]
		[Admin, Restart]
		[Default(false)]
		public bool DivertingValve
		{
			get
			{
				return _divertingValve;
			}
			set
			{
				_divertingValve = value;
				OnChanged();
			}
		}

		bool _IRfurnace = false;
		[Category("Device")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Device("H502,CW802,SC802")]
		[Admin, Restart]
		[Default(false)]
		public bool IRFurnace
		{
			get
			{
				return _IRfurnace;
			}
			set
			{
				_IRfurnace = value;
				OnChanged();
			}
		}

		bool _TICfurnace = false;
		[Category("Device")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Device("CS501,CS502,CW802")]
		[Admin, Restart]
		[Default(false)]
		public bool TICFurnace
		{
			get
			{
				return _TICfurnace;
			}
			set
			{
				_TICfurnace = value;
				OnChanged();
			}
		}

		bool _simpleRights = false;
		[Category("Device")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Admin, Restart]
		[Default(false)]
		public bool SimpleRights
		{
			get
			{
				return _simpleRights;
			}
			set
			{
				_simpleRights = value;
				OnChanged();
			}
		}

		string _communicationPort = "COM1";
		/// <summary>
		/// No check is made that the port exists or is well formed; the string is stored as given.
		/// </summary>
		[Category("Device")]
		[TypeConverter(typeof(ConverterStringCom))]
		[Admin, Restart]
		[Default("COM1")]
		public string CommunicationPort
		{
			get
			{
				return _communicationPort;
			}
			set
			{
				_communicationPort = value;
				OnChanged();
			}
		}

		bool _driftCompensate = false;
		[Category("Device")]
		[Admin, Restart]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Default(false)]
		public bool DriftCompensate
		{
			get
			{
				return _driftCompensate;
			}
			set
			{
				_driftCompensate = value;
				OnChanged();
			}
		}

		bool _furnacePlatform = false;
		[Category("Device")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Device("CS902")]
		[Admin]
		[Default(false)]
		public bool FurnacePlatform
		{
			get
			{
				return _furnacePlatform;
			}
			set
			{
				_furnacePlatform = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Starts as Unspecified, the enum member with value 0.
		/// </summary>
		BoardVersion _boardVersion = BoardVersion.Unspecified;
		[TypeConverter(typeof(ConverterBoardVersion))]
		[Category("Device")]
		[NotDevice("CHS500,CS2000,CS500,CS800,CS900,CW800,H500,OH900,ON900,ONH2000,SC500,SC800")]
		[Admin]
		[Default(BoardVersion.Unspecified)]
		public BoardVersion PelbenorBoardVersion
		{
			get { return _boardVersion; }
			set
			{
				_boardVersion = value;
				OnChanged();
			}
		}

		// Heater
		[Category("Heater")]
		[Device("CS501,CS502,H501,CW801,CW802,H502,CS902,CHS502,SC802,CS802")]
		[TypeConverter(typeof(ConverterDouble))]
		[Admin]
		[Default(0.4)]
		public double HeaterPwmIFactor
		{
			// The backing fields for this and the next three properties live in the Heater region
			// near the top of the class.
			get
			{
				return _heaterPwmIFactor;
			}
			set
			{
				_heaterPwmIFactor = value;
				OnChanged();
			}
		}

		[Category("Heater")]
		[Device("CS501,CS502,H501,CW801,CW802,H502,CS902,CHS502,SC802,CS802")]
		[TypeConverter(typeof(ConverterDouble))]
		[Admin]
		[Default(1.3)]
		public double HeaterPwmUFactor
		{
			get
			{
				return _heaterPwmUFactor;
			}
			set
			{
				_heaterPwmUFactor = value;
				OnChanged();
			}
		}

		[Category("Heater")]
		[Device("CS501,CS502,H501,CW801,CW802,H502,CS902,CHS502,SC802,CS802")]
		[TypeConverter(typeof(ConverterDouble))]
		[Admin]
		[Default(0.00055)]
		public double HeaterPwmPFactor
		{
			get
			{
				return _heaterPwmPFactor;
			}
			set
			{
				_heaterPwmPFactor = value;
				OnChanged();
			}
		}

		[Category("Heater")]
		[Device("CS501,CS502,H501,CW801,CW802,H502,CS902,CHS502,SC802,CS802")]
		[TypeConverter(typeof(ConverterDouble))]
		[Admin]
		[Default(10.0)]
		public double HeaterUnfreezeI
		{
			get
			{
				return _heaterUnfreezeI;
			}
			set
			{
				_heaterUnfreezeI = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Shares the converter used for CommunicationPort; the default is given with the standard
		/// DefaultValue attribute rather than the Default attribute used elsewhere.
		/// </summary>
		[Category("Heater")]
		[Device("CS501, CS502")]
		[TypeConverter(typeof(ConverterStringCom))]
		[Admin]
		[DefaultValue("")]
		public string Maxthermo
		{
			get { return _maxthermo; }
			set
			{
				_maxthermo = value;
				OnChanged();
			}
		}

		// Misc
		[Browsable(false)]
		public bool IsMaxthermo
		{
			// True only when a Maxthermo value is set and the current device's name is found
			// inside "CS501, CS502". The test is a substring search, so the names "CS501" and
			// "CS502" both match.
			get { return "CS501, CS502".Contains(Devices.Current.GetName) && !String.IsNullOrEmpty(_maxthermo); }
		}

		[Browsable(false)]
		public string DeviceFullName
		{
			get
			{
				// Example: Device "CS800", channels "CS", AutoLoader on and NewIR true gives
				// "CS800 CS L I". If the current device's name contains "02", the name stops after
				// the loader flag. The "02" test reads Devices.Current, not the Device field.
				string s = Device + " " + Channels.Channels + (AutoLoader ? " L" : "");
				if (Devices.Current != null &&
					Devices.Current.GetName.Contains("02")) return s;
				// NewIR can read true for devices outside its list even when it was saved off, so
				// " I" appears for those devices.
				return s +
					(GasSaving ? " G" : "") +
					(NewIR ? " I" : "") +
					(NewTC ? " T" : "") +
					(DivertingValve ? " D" : "") +
					(IRFurnace ? " R" : "");
			}
		}

		[Browsable(false)]
		public double[] NewIRFactor
		{
			get
			{
				// Builds a new array on each read in channel order 0 to 3, so writing into the
				// returned array leaves the four factors unchanged.
				return new double[] { _newIRFactor1, _newIRFactor2, _newIRFactor3, _newIRFactor4 };
			}
		}

		[Browsable(false)]
		public Deficiency Deficiency
		{
			get
			{
				// Any stored object without exactly 5 elements is dropped: for example, one loaded
				// with 4 elements is replaced by a fresh Deficiency on the next read.
				if (_deficiency == null ||
					_deficiency.Elements == null ||
					_deficiency.Elements.Length != 5) _deficiency = new Deficiency();

				return _deficiency;
			}
			set
			{
				// Unlike the other setters, this one does not call OnChanged, so assigning it
				// raises no Changed event; a malformed value is replaced only when next read.
				_deficiency = value;
			}
		}

		bool _blankLinearity = false;
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Category("Misc")]
		[Admin]
		[Default(false)]
		public bool BlankLinearity
		{
			get
			{
				return _blankLinearity;
			}
			set
			{
				_blankLinearity = value;
				OnChanged();
			}
		}

		/// <summary>
		/// The four factors carry ChannelAttribute indices 0 to 3 and fill NewIRFactor in the same
		/// order.
		/// </summary>
		double _newIRFactor1 = 20.0;
		[TypeConverter(typeof(ConverterDouble))]
		[Category("Misc")]
		[NotDevice("H500,H501,H502,SC500")]
		[ChannelAttribute(0)]
		[Admin]
		[Default(20.0)]
		public double NewIRFactor1
		{
			get
			{
				return _newIRFactor1;
			}
			set
			{
				_newIRFactor1 = value;
				OnChanged();
			}
		}

		double _newIRFactor2 = 20.0;
		[TypeConverter(typeof(ConverterDouble))]
		[Category("Misc")]
		[NotDevice("H500,H501,H502,SC500")]
		[ChannelAttribute(1)]
		[Admin]
		[Default(20.0)]
		public double NewIRFactor2
		{
			get
			{
				return _newIRFactor2;
			}
			set
			{
				_newIRFactor2 = value;
				OnChanged();
			}
		}

		double _newIRFactor3 = 20.0;
		[TypeConverter(typeof(ConverterDouble))]
		[Category("Misc")]
		[NotDevice("H500,H501,H502,SC500")]
		[ChannelAttribute(2)]
		[Admin]
		[Default(20.0)]
		public double NewIRFactor3
		{
			get
			{
				return _newIRFactor3;
			}
			set
			{
				_newIRFactor3 = value;
				OnChanged();
			}
		}

		double _newIRFactor4 = 20.0;
		[TypeConverter(typeof(ConverterDouble))]
		[Category("Misc")]
		[NotDevice("H500,H501,H502,SC500")]
		[ChannelAttribute(3)]
		[Admin]
		[Default(20.0)]
		public double NewIRFactor4
		{
			get
			{
				return _newIRFactor4;
			}
			set
			{
				_newIRFactor4 = value;
				OnChanged();
			}
		}

		bool _pressureCompensate = false;
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Category("Misc")]
		[Admin]
		[Default(false)]
		public bool PressureCompensate
		{
			get
			{
				return _pressureCompensate;
			}
			set
			{
				_pressureCompensate = value;
				OnChanged();
			}
		}

		bool _monitorGenerator = false;
		[Category("Monitor")]
		[TypeConverter(typeof(ConverterBoolOnOff))]
		[Admin]
		[Device("CHS500,CS2000,CS500,CS800,CS900,CW800,H500,SC500,SC800")]
		[Default(false)]
		public bool MonitorGenerator
		{
			get
			{
				return _monitorGenerator;
			}
			set
			{
				_monitorGenerator = value;
				OnChanged();
			}
		}

		[Serializable]
		public enum BoardVersion
		{
			/// <summary>
			/// The numeric values are 0, 107 and 205, so a cast from an int or a stored number maps
			/// 107 and 205 to the named boards.
			/// </summary>
			Unspecified = 0,
			Pelbenor107 = 107,
			Pelbenor205 = 205
		}
	}

    #endregion

    #region singleton

    public partial class Profile
    {
        /// <summary>
        /// Public, so instances can be built outside the Instance accessor.
        /// </summary>
        public Profile() { }
        /// <summary>
        /// Replaced by Load, which sets it to null when the device is unknown, and by CreateNew.
        /// </summary>
        private static Profile _instance = null;
        public static Profile Instance
        {
            get
            {
                // If nothing has been loaded or created, the first read creates a blank profile
                // with no name and no Channels.
                if (_instance == null)
                    _instance = new Profile();

                return _instance;
            }
        }
    }

    #endregion

    #region events

    public partial class Profile
    {
        /// <summary>
        /// Static, so one subscription hears changes from any Profile instance, since OnChanged is
        /// static as well.
        /// </summary>
        public static event Action Changed = null;
    }
    #endregion

    #region Persistence

    partial class Profile
    {
        /// <summary>
        /// Both files live directly inside each profile's own folder under the profiles path.
        /// </summary>
        const string _profileFileName = "profile.xml";
        const string _lockFileName = "lock";

        /// <summary>
        /// True only between the two assignments in Load; any setter run by the deserializer then
        /// calls OnChanged while this is set and so raises nothing.
        /// </summary>
        private static bool _deserialize = false;
        /// <summary>
        /// Static: held open from a successful Lock until Unlock closes it.
        /// </summary>
        private static FileStream _lockFile = null;

        /// <summary>
        /// Set only by Load and CreateNew; Name has no setter, so the folder a profile saves to
        /// cannot be changed through it.
        /// </summary>
        private string _name;
        [Browsable(false)]
        public string Name
        {
            get
            {
                return _name;
            }
        }

        [Browsable(false)]
        public string FullPath
        {
            get
            {
                // Combines the profiles folder with the name; for example, name "Lab" gives the
                // "Lab" subfolder of App.PathProfiles.
                return GetPath(_name);
            }
        }

        #region static

        public static string[] Enumerate()
        {
            // Each subfolder of the profiles folder counts as one profile. Only its folder name is
            // returned.
            string[] names = Directory.GetDirectories(App.PathProfiles);

            for (int i = 0; i < names.Length; i++)
                names[i] = Path.GetFileName(names[i]);

            return names;
        }

        private static string GetPath(string name)
        {
            return Path.Combine(App.PathProfiles, name);
        }

        /// <summary>
        /// Returns the newest write time among the folder itself and the files directly in it;
        /// subfolders are not searched. For example, folder 10:00 and files 09:00 and 11:30 give
        /// 11:30.
        /// </summary>
        public static DateTime LastAccess(string profileName)
        {
            string path = GetPath(profileName);
            DateTime last = Directory.GetLastWriteTime(path);

            foreach (string file in Directory.GetFiles(path))
            {
                DateTime time = File.GetLastWriteTime(file);

                if (time > last) last = time;
            }

            return last;
        }

        public static bool Load(string name)
        {
            string path = Path.Combine(GetPath(name), _profileFileName);

            // The flag is raised around the read so that changes made while deserializing do not
            // raise Changed.
            _deserialize = true;
            _instance = (Profile)App.Deserialize(path, typeof(Profile));
            _deserialize = false;

            // A null result from the read leaves _instance null and yields false.
            if (_instance != null)
            {
                _instance._name = name;

                if (!Devices.IsValidDevice(_instance.Device))
                {
                    // The unknown device is logged and the shared instance is cleared, so a failed
                    // load does not leave a profile in place.
                    App.DumpError(name, "Cannot load unknown device: " + _instance.Device);
                    _instance = null;

                    return false;
                }
                else
                {
                    // A stored channel set of "CW" is renamed to "KW" in memory; the file keeps
                    // "CW" until the next Save.
                    if (_instance.Channels.Channels == "CW") _instance.Channels.Channels = "KW";

                    // Selecting the device makes Devices.Current match the profile, which NewIR,
                    // DeviceFullName and IsMaxthermo read.
                    Devices.SelectDevice(_instance.Device);
                    return true;
                }
            }

            return false;
        }

        #endregion

        public void Save()
        {
            // Writes profile.xml inside FullPath, so the profile needs a name; CreateNew creates
            // the folder before its first save.
            App.Serialize(Path.Combine(FullPath, _profileFileName), this);
        }

        public static bool IsValidName(string name)
        {
            // Rejects empty or all-whitespace names.
            if (name.Trim().Length == 0)
                return false;

            // Rejects any separator character, so for example "a\b" or "C:x" cannot point outside
            // one folder level.
            if (name.IndexOfAny(new char[] { Path.PathSeparator, Path.VolumeSeparatorChar, 
                                             Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) != -1)
                return false;

            string path = GetPath(name);

            // An existing folder means the name is taken, so duplicates are refused.
            if (Directory.Exists(path))
                return false;

            return true;
        }

        /// <summary>
        /// The order matters: the folder is created first, then the instance is filled from the
        /// form, the default layout is imported, the device is selected and prepares the profile,
        /// and only then is the file saved. Setters raise Changed along the way, since _deserialize
        /// is false.
        /// </summary>
        public static void CreateNew()
        {
            try
            {
                Directory.CreateDirectory(GetPath(FormProfileNew.GetName));

                _instance = new Profile();

                _instance._name = FormProfileNew.GetName;
                _instance.Device = FormProfileNew.GetDeviceType;
                _instance.Channels = new Channel();
                _instance.Channels.Channels = FormProfileNew.GetChannels;
                _instance.AutoLoader = FormProfileNew.GetLoader;
                _instance.GasSaving = FormProfileNew.GetGasSaving;
                _instance.NewIR = FormProfileNew.GetNewIR;
                _instance.NewTC = FormProfileNew.GetNewTC;
                _instance.DivertingValve = FormProfileNew.GetDivertingValve;
                _instance.IRFurnace = FormProfileNew.GetIRFurnace;
                _instance.TICFurnace = FormProfileNew.GetTICFurnace;
                _instance.DisplayDevice = FormProfileNew.GetDevice;

                Layout.ImportDefault();

                Devices.SelectDevice(FormProfileNew.GetDeviceType);
                Devices.Current.CreateProfile();

                _instance.Save();
            }
            catch (Exception ex)
            {
                // Failures are only logged; if the folder was already created, _instance stays as
                // the partly set-up new profile.
                App.DumpError(ex, "Create new profile failed");
            }
        }

        public static bool Lock()
        {
            try
            {
                // FileShare.None keeps the file exclusive, so a second open of the same profile's
                // lock fails while this stream is held.
                _lockFile = File.Open(Path.Combine(_instance.FullPath, _lockFileName), FileMode.Create, FileAccess.ReadWrite, FileShare.None);

                return true;
            }
            catch { }

            // Any failure to open the lock file, whatever the cause, is swallowed and reported as
            // false.
            return false;
        }

        public void Unlock()
        {
            // The stream is closed before the delete because an exclusively opened file cannot be
            // deleted while it is held.
            _lockFile.Close();
            File.Delete(Path.Combine(FullPath, _lockFileName));
        }

        public static void OnChanged(bool changed = true)
        {
            // Calls nothing while Load is deserializing or when no handler is subscribed.
            if (!_deserialize && Changed != null)
                Changed();
        }
    }

    #endregion
}
