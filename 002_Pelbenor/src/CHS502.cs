/*
 * Runs one device with carbon, hydrogen and sulphur channels on top of DeviceBase: it reacts to
 * controller status and EEPROM events, keeps a results DataTable whose rows each hold a serialized
 * BLOB plus columns derived from it, and feeds graph, report and LIMS views from those rows. Init
 * builds the child windows and attaches the two event handlers; DataInit defines the table, and
 * UpdateRow fills each row's derived columns from its blob. AnalysisStart clones the current
 * Config, waits for flow and a stable baseline, samples the ADC into a new BLOB once per tick,
 * then computes results and stores the blob. Later readers deserialize the stored blob again, and
 * several of them recalculate with the live _config factors beside the values stored at analysis
 * time. Which element columns, report fields and per-channel entries exist depends on
 * Channel.Instance.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

namespace Pelbenor
{
    /// <summary>
    /// Shares two pieces of state across its methods: _config, the working settings edited while
    /// idle, and _results, the table keyed by analysis id whose hidden blob column is the only
    /// source of every other column.
    /// </summary>
    public class CHS502 : DeviceBase
    {
        #region Com

        /// <summary>
        /// Each of these two constants is a single-bit mask; the first is tested against
        /// DigitalInputs and the second against DigitalOutputs.
        /// </summary>
        private const uint CarrierGasPressureSw = 0x1;
        private const uint CarrierGasValve = 0x400000;
        /// <summary>
        /// Has every bit set except 0x8000, so that one bit is left out of the EEPROM check while
        /// all the others take part.
        /// </summary>
        private const uint EEPROMCheckMask = 0xFFFF7FFF;

        /// <summary>
        /// Runs on every StatusUpdatedUnsafe event once Init has attached it, and keeps the valve
        /// output in step with the pressure input.
        /// </summary>
        private void PelbenorCom_StatusUpdatedUnsafe()
        {
            // Input bit set: the pressure error is raised and the valve is driven off; input bit
            // clear: the error is removed and the valve is driven on.
            if ((PelbenorCom.DigitalInputs & CarrierGasPressureSw) != 0)
            {
                ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
                // SetOut is only called when the output bit is still on, so a command goes to the
                // controller on a change of state rather than on every status update.
                if ((PelbenorCom.DigitalOutputs & CarrierGasValve) != 0) PelbenorCom.SetOut(0, CarrierGasValve);
            }
            else
            {
                ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
                // Mirrors the branch above: SetOut is only called while the valve bit reads off,
                // with the mask now in the first argument.
                if ((PelbenorCom.DigitalOutputs & CarrierGasValve) == 0) PelbenorCom.SetOut(CarrierGasValve, 0);
            }
            // The baseline check runs after the valve logic on every update, whichever branch was
            // taken.
            Common.BaselineCheck();
        }

        #endregion

        #region EEPROM

        /// <summary>
        /// Attached in Init before ReadEEPROM is requested, so if that read raises EEPROMUpdated
        /// the check already runs for it.
        /// </summary>
        private void PelbenorCom_EEPROMUpdated()
        {
            Common.CheckEEPROM(0, EEPROMCheckMask);
        }

        #endregion

        #region DataLoad

        /// <summary>
        /// Rebuilds every derived column of one result row from its blob bytes; the row must
        /// already hold a "blob" value and the columns created by DataInit.
        /// </summary>
        protected override void UpdateRow(DataRow row)
        {
            BLOB blob = (BLOB)BLOB.Deserialize((byte[])row["blob"], typeof(BLOB));
            row["sample"] = blob.SampleID;
            row["weight"] = blob.SampleWeight;
            // Ticks are counted twice per time unit by AnalysisStart, and integer division drops
            // the half: 121 ticks store 60.
            row["time"] = blob.Ticks / 2;
            // These checks match the ones in DataInit; a row has a c, s or h column only for a
            // configured element, and writing to a missing column would throw.
            if (Channel.Instance.IsElement('C')) row["c"] = Common.GetResult('C', blob, false);
            if (Channel.Instance.IsElement('S')) row["s"] = Common.GetResult('S', blob, false);
            if (Channel.Instance.IsElement('H')) row["h"] = Common.GetResult('H', blob, false);
            row["application"] = blob.Application;
            // Decoded once and indexed by channel below, so each area is taken from the same raw
            // series the stored result came from.
            double[][] raws = Common.DecodeForCalculation(blob.Data);
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                if (blob.Channels[i])
                {
                    row[Extension.AddIndex("channel", i)] = blob.Results[i];
                    // The area uses the blob's own stored Linearity with 1 in every other
                    // argument, so it stays the same whatever the sample weight, pressure or
                    // current config.
                    row[Extension.AddIndex("area", i)] = Factor.CalculateResult(raws[i], blob.Factors[i].Linearity, 1, 1, 1);
                }
                else
                {
                    // A channel that was off during the analysis shows NaN in both columns instead
                    // of leaving the cell empty.
                    row[Extension.AddIndex("channel", i)] = Double.NaN;
                    row[Extension.AddIndex("area", i)] = Double.NaN;
                }
            }
            // The channel flags are stored as a display string, the same text GetReportItem later
            // prints.
            row["channels"] = Common.DecodeChannels(blob.Channels);
        }
        
        #endregion

        #region Create

        /// <summary>
        /// Edited in the property grid; the Category, Admin and Default attributes drive that grid,
        /// and each browsable setter calls OnChanged after storing the new value.
        /// </summary>
        public class Config : ConfigBase, Common.IWater, Common.IDevice, Common.IH2O, Common.IHeater, Common.IHeaterCurrent, Common.IHeaterPreheat, Common.IHeaterAlternativeGas
        {
            /// <summary>
            /// Sets base-level defaults for NormalFlow and BaseLineOldDeviation; CreateProfile also
            /// assigns the same values directly after construction.
            /// </summary>
            public Config()
            {
                SetDefault("NormalFlow", 2.5);
                SetDefault("BaseLineOldDeviation", 5);
            }

            #region Analysis
            /// <summary>
            /// Both beep switches are read from the cloned config in AnalysisStart, so a change
            /// during a running analysis does not affect it.
            /// </summary>
            private bool _analysisStartBeep = true;
            [Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Default(true)]
            public bool AnalysisStartBeep
            {
                get { return _analysisStartBeep; }
                set { _analysisStartBeep = value; OnChanged(); }
            }

            private bool _analysisStopBeep = true;
            [Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Default(true)]
            public bool AnalysisStopBeep
            {
                get { return _analysisStopBeep; }
                set { _analysisStopBeep = value; OnChanged(); }
            }
            #endregion

            #region Sensitive
            /// <summary>
            /// Used in AnalysisStart as a multiplier on the hydrogen channel's baseline average.
            /// </summary>
            private double _sensitiveFactor = 1;
            [Category("BaseLine"), Admin, TypeConverter(typeof(ConverterDouble)), Default(1d)]
            public double SensitiveFactor
            {
                get { return _sensitiveFactor; }
                // Clamped to at least 1 after storing: 0.5 becomes 1, while 1.5 is kept.
                set { _sensitiveFactor = value; if (_sensitiveFactor < 1) _sensitiveFactor = 1; OnChanged(); }
            }
            #endregion

            #region Device
            /// <summary>
            /// The Device settings below store any value given, with no clamping and no check that
            /// a Min stays under its Max.
            /// </summary>
            private double _deviceIRTMin = 45;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(45d)]
            public double DeviceIRTMin
            {
                get { return _deviceIRTMin; }
                set { _deviceIRTMin = value; OnChanged(); }
            }

            private double _deviceIRTMax = 60;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(60d)]
            public double DeviceIRTMax
            {
                get { return _deviceIRTMax; }
                set { _deviceIRTMax = value; OnChanged(); }
            }

            private double _deviceNormalFlow = 180;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(180d)]
            public double DeviceNormalFlow
            {
                get { return _deviceNormalFlow; }
                set { _deviceNormalFlow = value; OnChanged(); }
            }

            private double _devicePumpValveK = 5.4545;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(5.4545)]
            public double DevicePumpValveK
            {
                get { return _devicePumpValveK; }
                set { _devicePumpValveK = value; OnChanged(); }
            }

            private double _devicePumpValveB = 0;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(0d)]
            public double DevicePumpValveB
            {
                get { return _devicePumpValveB; }
                set { _devicePumpValveB = value; OnChanged(); }
            }

            private double _devicePumpValveMin = 6;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(6d)]
            public double DevicePumpValveMin
            {
                get { return _devicePumpValveMin; }
                set { _devicePumpValveMin = value; OnChanged(); }
            }

            private double _devicePumpValveMax = 18;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(18d)]
            public double DevicePumpValveMax
            {
                get { return _devicePumpValveMax; }
                set { _devicePumpValveMax = value; OnChanged(); }
            }
            #endregion

            #region Heater
            private int _heaterSetpoint = 0;
            [Category("Heater"), TypeConverter(typeof(ConverterInt)), Default(0)]
            public int HeaterSetpoint
            {
                get { return _heaterSetpoint; }
                // Clamped to the range 0..1550 before OnChanged fires: 2000 is stored as 1550 and
                // -5 as 0.
                set { _heaterSetpoint = value; if (_heaterSetpoint < 0) _heaterSetpoint = 0; if (_heaterSetpoint > 1550) _heaterSetpoint = 1550; OnChanged(); }
            }

            private int _heaterStabilityDeviation = 50;
            [Category("Heater"), Admin, Default(50)]
            public int HeaterStabilityDeviation
            {
                get { return _heaterStabilityDeviation; }
                // Has a floor of 5 and no ceiling: 3 is stored as 5.
                set { _heaterStabilityDeviation = value; if (_heaterStabilityDeviation < 5) _heaterStabilityDeviation = 5; OnChanged(); }
            }

            /// <summary>
            /// Starts as null and has no Default attribute; EditorHeaterPID edits it in the grid as
            /// an array.
            /// </summary>
            private HeaterPID[] _heaterPID = null;
            [Category("Heater"), Editor(typeof(EditorHeaterPID), typeof(UITypeEditor)), TypeConverter(typeof(ConverterArray)), Admin]
            public HeaterPID[] HeaterPID
            {
                get { return _heaterPID; }
                set { _heaterPID = value; OnChanged(); }
            }

            private double _currentSetpoint = 0;
            [Category("Heater"), TypeConverter(typeof(ConverterDouble)), Default(0d)]
            public double CurrentSetpoint
            {
                get { return _currentSetpoint; }
                set { _currentSetpoint = value; OnChanged(); }
            }

            private bool _heaterAlternativeGas = false;
            [Category("Heater"), TypeConverter(typeof(ConverterBoolOnOff)), Default(false)]
            public bool HeaterAlternativeGas
            {
                get { return _heaterAlternativeGas; }
                set { _heaterAlternativeGas = value; OnChanged(); }
            }

            /// <summary>
            /// Negative values are raised to 0, and the value passed to AutorunCheck is taken after
            /// that clamp.
            /// </summary>
            private int _heaterPreheat = 0;
            [Category("Heater"), Admin, TypeConverter(typeof(ConverterInt)), Default(0)]
            public int HeaterPreheat
            {
                get { return _heaterPreheat; }
                // AutorunCheck is called on every assignment, with whether the stored value is
                // nonzero.
                set { _heaterPreheat = value; if (_heaterPreheat < 0) _heaterPreheat = 0; Heater.AutorunCheck(_heaterPreheat != 0); OnChanged(); }
            }
            #endregion

            #region Current

            /// <summary>
            /// The closed-loop settings below are stored exactly as given; unlike HeaterSetpoint,
            /// no setter limits its value or compares a Min with a Max.
            /// </summary>
            private double _currentP = 2;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(2d)]
            public double CurrentP
            {
                get { return _currentP; }
                set { _currentP = value; OnChanged(); }
            }

            private double _currentPMin = -255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(-255d)]
            public double CurrentPMin
            {
                get { return _currentPMin; }
                set { _currentPMin = value; OnChanged(); }
            }

            private double _currentPMax = 0;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(0d)]
            public double CurrentPMax
            {
                get { return _currentPMax; }
                set { _currentPMax = value; OnChanged(); }
            }

            private double _currentIOn = 0.10;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(0.1)]
            public double CurrentIOn
            {
                get { return _currentIOn; }
                set { _currentIOn = value; OnChanged(); }
            }

            private double _currentIOff = 1.30;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(1.3)]
            public double CurrentIOff
            {
                get { return _currentIOff; }
                set { _currentIOff = value; OnChanged(); }
            }

            private double _currentIMin = 68;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(68d)]
            public double CurrentIMin
            {
                get { return _currentIMin; }
                set { _currentIMin = value; OnChanged(); }
            }

            private double _currentIMax = 255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(255d)]
            public double CurrentIMax
            {
                get { return _currentIMax; }
                set { _currentIMax = value; OnChanged(); }
            }

            private double _currentD = 0.1;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(0.1)]
            public double CurrentD
            {
                get { return _currentD; }
                set { _currentD = value; OnChanged(); }
            }

            private double _currentDMin = -255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(-255d)]
            public double CurrentDMin
            {
                get { return _currentDMin; }
                set { _currentDMin = value; OnChanged(); }
            }

            private double _currentDMax = 255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), Default(255d)]
            public double CurrentDMax
            {
                get { return _currentDMax; }
                set { _currentDMax = value; OnChanged(); }
            }

            private int _currentMin = 0;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterInt)), Default(0)]
            public int CurrentMin
            {
                get { return _currentMin; }
                set { _currentMin = value; OnChanged(); }
            }

            private int _currentMax = 255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterInt)), Default(255)]
            public int CurrentMax
            {
                get { return _currentMax; }
                set { _currentMax = value; OnChanged(); }
            }

            /// <summary>
            /// These three are hidden from the grid by Browsable(false), and their setters skip
            /// OnChanged, so changing them raises no change notification.
            /// </summary>
            private double _heaterFactorI = 1.00;
            [Browsable(false), Default(1.00)]
            public double HeaterFactorI
            {
                get { return _heaterFactorI; }
                set { _heaterFactorI = value; }
            }

            private double _heaterThresholdIK = -0.025;
            [Browsable(false), Default(-0.025)]
            public double HeaterThresholdIK
            {
                get { return _heaterThresholdIK; }
                set { _heaterThresholdIK = value; }
            }

            private double _heaterThresholdIB = 50;
            [Browsable(false), Default(50d)]
            public double HeaterThresholdIB
            {
                get { return _heaterThresholdIB; }
                set { _heaterThresholdIB = value; }
            }
            #endregion

            #region Misc
            private bool _beepWav = true;
            [Category("Misc"), TypeConverter(typeof(ConverterBoolWav)), Default(true)]
            public bool BeepWav
            {
                get { return _beepWav; }
                set { _beepWav = value; OnChanged(); }
            }
            #endregion

            #region Units
            private UnitHEnum _unitH = UnitHEnum.H;
            [Category("Units"), TypeConverter(typeof(ConverterEnumH)), Default(UnitHEnum.H)]
            public UnitHEnum UnitH
            {
                get { return _unitH; }
                // OnChanged runs before ChangeUnits, so the new unit is already stored when the
                // device is asked to change units.
                set { _unitH = value; OnChanged(); Devices.Current.ChangeUnits(); }
            }
            #endregion
        }
        /// <summary>
        /// Created on demand by GetConfig, replaced wholesale by CreateProfile and SetConfig.
        /// </summary>
        private Config _config = null;

        /// <summary>
        /// Builds a fresh profile: a new Config with per-element linearity and base defaults, then
        /// resets the device and the two graph windows' colours.
        /// </summary>
        public override void CreateProfile()
        {
            _config = new Config();
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                // Channels are matched by element letter, so the order of channels in
                // Channel.Instance does not matter; a channel with any other letter keeps the
                // Factor's own linearity.
                if (Channel.Instance.Channels[i] == 'C') _config.Factors[i].Linearity = 10;
                if (Channel.Instance.Channels[i] == 'H') _config.Factors[i].Linearity = 10;
                if (Channel.Instance.Channels[i] == 'S') _config.Factors[i].Linearity = 30;
            }
            // Repeats the values the Config constructor gave through SetDefault, assigned here as
            // plain property values.
            _config.NormalFlow = 2.5;
            _config.BaseLineOldDeviation = 5;
            // Deinit is called before the colours are reset, and after _config was replaced.
            Deinit();
            ChildGraph.InitColors();
            ChildBaseLineOld.InitColors();
        }

        public override ConfigBase GetConfig()
        {
            // Lazily creates a default Config the first time, so callers never get null back.
            if (_config == null) _config = new Config();
            return _config;
        }

        public override void SetConfig(ConfigBase config)
        {
            // The cast throws InvalidCastException for any ConfigBase that is not this device's
            // Config, before base.SetConfig is reached.
            _config = (Config)config;
            base.SetConfig(config);
        }

        #endregion

        #region BLOB

        /// <summary>
        /// Serialized into the results table's blob column and read back with BLOB.Deserialize; it
        /// carries the sample data, the per-channel factors and the results of one analysis.
        /// </summary>
        [Serializable]
        public class BLOB : BLOBBase, Common.IBlobXml
        {
            /// <summary>
            /// Set only by Create; a blob made with the plain constructor leaves it null, while a
            /// deserialized blob keeps whatever value was stored.
            /// </summary>
            private string _version;
            public string Version { get { return _version; } set { _version = value; } }

            public static BLOB Create()
            {
                BLOB blob = new BLOB();
                blob._version = "chs502.1.1";
                return blob;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the id is missing or the bytes cannot be
        /// deserialized, after logging the error with the id.
        /// </summary>
        public override BLOBBase GetBLOB(DateTime id)
        {
            try
            {
                // Rows.Find searches the primary key set in DataInit and returns null for an
                // unknown id, so indexing it throws and the catch below handles it.
                return (BLOB)BLOB.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
            }
            catch (Exception ex)
            {
                App.DumpError(ex, "Can't CHS502.GetBLOB for id = " + id);
            }
            return null;
        }

        #endregion

        #region Init

        /// <summary>
        /// Creates the MDI child windows, attaches the controller event handlers, requests an
        /// EEPROM read when online and then hands over to the base Init.
        /// </summary>
        public override void Init(FormMain parent, bool config)
        {
            new ChildComTest() { MdiParent = parent };
            // Linearity and multi-point calibration windows are only created for users above
            // CommonUser.
            if (App.UserLevel > (int)UserType.CommonUser)
            {
                new ChildLinearity() { MdiParent = parent };
                new ChildMPCalibration() { MdiParent = parent };
            }
            new ChildState() { MdiParent = parent };
            // Limits the state window and, below, the analysis window to the item sets this device
            // uses.
            ChildState.ShowItems(ChildState.Item.CHS502, ChildState.Item.None);
            new ChildHeater() { MdiParent = parent };
            new ChildBaseLineOld() { MdiParent = parent };
            new ChildConfig() { MdiParent = parent };
            new ChildGraph(10) { MdiParent = parent };
            new ChildAnalysis() { MdiParent = parent };
            ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.None);
            new ChildDataBase() { MdiParent = parent };
            new ChildStatus() { MdiParent = parent };
            new ChildReport() { MdiParent = parent };
            new ChildLoader(false) { MdiParent = parent };
            new ChildCalibrate() { MdiParent = parent };

            // Attached with += each time Init runs, so a second call without a matching removal
            // would call each handler twice per event.
            PelbenorCom.StatusUpdatedUnsafe += new Action(PelbenorCom_StatusUpdatedUnsafe);
            PelbenorCom.EEPROMUpdated += new Action(PelbenorCom_EEPROMUpdated);
            // In offline mode no EEPROM read is requested, so the EEPROM check only runs if the
            // event comes from elsewhere.
            if (!App.IsOfflineMode) PelbenorCom.ReadEEPROM();
            // Base Init is called last and with true, whatever config argument this method got.
            base.Init(parent, true);
        }

        /// <summary>
        /// Fails on missing or bad config files and, when online, on a controller that does not
        /// report version 2; on success it also clears all digital outputs.
        /// </summary>
        public override bool StartupTest()
        {
            if (!Common.CheckConfigFiles(typeof(Config), null, null)) return false;
            if (!App.IsOfflineMode)
            {
                if (!PelbenorCom.IsVersion2)
                {
                    // The message names the version the controller reported, so the log shows
                    // which one was refused.
                    FormStartup.LogMessage(String.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
                    return false;
                }
                // Written only after the version check passes; in offline mode the outputs are
                // left alone.
                PelbenorCom.DigitalOutputs = 0;
            }
            return true;
        }

        #endregion

        #region Data

        /// <summary>
        /// Defines the results table; UpdateRow, GetSampleDescription and GetReportItem index its
        /// columns by these names, so names added here must match theirs.
        /// </summary>
        public override void DataInit()
        {
            _results = new DataTable();
            DataColumn column;
            column = _results.Columns.Add("id", typeof(DateTime));
            column.Caption = Msg.Column.DateTime;
            // The id column is the primary key, which is what Rows.Find in GetBLOB searches.
            _results.PrimaryKey = new DataColumn[] { column };
            column.ExtendedProperties.Add("Formatter", new FormatId());

            column = _results.Columns.Add("blob", typeof(byte[]));
            // The blob bytes stay in the table but are hidden from column-mapped views and output.
            column.ColumnMapping = MappingType.Hidden;

            column = _results.Columns.Add("sample", typeof(string));
            column.Caption = Msg.Column.SampleId;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            // Element columns exist only for elements present in Channel.Instance; UpdateRow,
            // GetSampleDescription and GetReportItem repeat the same tests before touching them.
            if (Channel.Instance.IsElement('C'))
            {
                column = _results.Columns.Add("c", typeof(double));
                column.Caption = Msg.Column.Carbon;
                column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            if (Channel.Instance.IsElement('H'))
            {
                column = _results.Columns.Add("h", typeof(double));
                column.Caption = Msg.Column.Hydrogen;
                column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            if (Channel.Instance.IsElement('S'))
            {
                column = _results.Columns.Add("s", typeof(double));
                column.Caption = Msg.Column.Sulphur;
                column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            column = _results.Columns.Add("channels", typeof(string));
            column.Caption = Msg.Column.Channels;
            column.ExtendedProperties.Add("ColumnAdjustable", null);
            column = _results.Columns.Add("weight", typeof(double));
            column.Caption = Msg.Column.Weight;
            column.ExtendedProperties.Add("ColumnAdjustable", null);
            column.ExtendedProperties.Add("Formatter", new FormatWeight());
            column = _results.Columns.Add("time", typeof(int));
            column.Caption = Msg.Column.Time;
            column.ExtendedProperties.Add("ColumnAdjustable", null);
            column = _results.Columns.Add("application", typeof(string));
            column.Caption = Msg.Column.Application;
            column.ExtendedProperties.Add("ColumnAdjustable", null);
            // One channel and one area column per channel, named with Extension.AddIndex so that
            // UpdateRow can build the same names from the same index.
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                column = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
                column.Caption = Extension.AddIndex(Msg.Column.Channel, i);
                column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                column = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
                column.Caption = Extension.AddIndex(Msg.Column.Area, i);
                column.ExtendedProperties.Add("ColumnAdjustable", null);
            }
            // The sort on id is what DefaultView.Find uses as its key; GetSampleDescription and
            // GetReportItem depend on it to locate rows by id.
            _results.DefaultView.Sort = String.Format("{0} ASC", "id");
        }

        #endregion

        #region Analysis

        /// <summary>
        /// Returns false only when a stop is requested during the flow or baseline wait; once
        /// measuring has begun it returns true even if stopped, and stores a result unless the run
        /// was aborted.
        /// </summary>
        public override bool AnalysisStart(double sampleWeight, string sampleId)
        {
            using (ComWait wait = new ComWait())
            {
                Config startConfig = (Config)_config.Clone(); // копируем конфиг, в случае, если во время анализа его могут изменить

                // The flow error stays shown while the loop below polls until the state window
                // reports flow as OK.
                ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
                while (!ChildState.IsFlowOk)
                {
                    wait.Wait();
                    // Checked after each wait, so a stop request ends the wait within one wait
                    // period without creating a blob.
                    if (Analysis.IsStop) return false;
                }

                ChildStatus.SetStatus(Msg.Status.Beep, false);
                // The first beep only plays when the baseline still has to settle; when it is
                // already stable, only the beep after the loop sounds.
                if (startConfig.AnalysisStartBeep && (!ChildBaseLineOld.IsStable)) Beep.Play(true, startConfig.BeepWav);
                ChildStatus.SetStatus(Msg.Status.Baseline, false);
                while (!ChildBaseLineOld.IsStable)
                {
                    wait.Wait();
                    if (Analysis.IsStop) return false;
                }
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (startConfig.AnalysisStartBeep) Beep.Play(false, startConfig.BeepWav);

                ArrayList[] values = new ArrayList[Channel.Instance.Count];
                for (int i = 0; i < Channel.Instance.Count; i++)
                {
                    // Presizes each list to twice the channel's minimum time, matching two ticks
                    // per time unit: a minimum of 60 gives room for 120 samples; the list still
                    // grows past that if needed.
                    values[i] = new ArrayList(startConfig.TimeMinArray[i] * 2);
                }

                BLOB blob = BLOB.Create();
                blob.SampleID = sampleId;
                blob.SampleWeight = sampleWeight;
                blob.TimeMax = startConfig.TimeMax;
                blob.Ticks = 0;
                blob.Application = startConfig.Name;
                // Pressure and the per-channel baseline averages are fixed at start and used for
                // every sample and for the final result.
                blob.Pressure = ChildState.AtmosphericPressure;
                for (int i = 0; i < Channel.Instance.Count; i++)
                {
                    blob.Averages[i] = ChildBaseLineOld.Average(i);
                }
                // Only the hydrogen channel's average is scaled, with a factor the config keeps at
                // 1 or above: an average of 200 with factor 1.5 becomes 300.
                if (Channel.Instance.IsElement('H')) blob.Averages[Channel.Instance.ChannelOfElement('H')] *= startConfig.SensitiveFactor;
                // A channel is enabled only when it exists in Channel.Instance and its config
                // switch is on; otherwise its flag is left as the new blob set it.
                if (Channel.Instance.IsChannel(0) && startConfig.Channel1) blob.Channels[0] = true;
                if (Channel.Instance.IsChannel(1) && startConfig.Channel2) blob.Channels[1] = true;
                if (Channel.Instance.IsChannel(2) && startConfig.Channel3) blob.Channels[2] = true;
                blob.Comporator = startConfig.ComporatorArray;
                for (int i = 0; i < Channel.Instance.Count; i++)
                {
                    // Factors are cloned into the blob so that later edits to the config cannot
                    // change the factors saved with this result.
                    blob.Factors[i] = (Factor)startConfig.Factors[i].Clone();
                }
                // Built from the cloned config; it decides per channel when sampling stops and,
                // through EndCheck, when the whole run ends.
                Comparator comparator = new Comparator(startConfig);
                // The fixed part of the status text is built once; the time counter is appended to
                // it on each pass.
                string infoText = String.Format(
                    "{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
                    Msg.Status.Info.SampleId, sampleId,
                    Msg.Status.Info.SampleWeight, sampleWeight,
                    Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : ""
                );
                ChildStatus.SetStatus(Msg.Status.Analysis, false);
                blob.Ticks = 0;
                // Each pass waits one period, samples every active channel, redraws the graph and
                // checks for the end.
                while (true)
                {
                    // A timeout is logged but does not end the loop; sampling continues with
                    // whatever the controller last reported.
                    if (!wait.Wait()) App.DumpError(null, "Analysis error - timeout");
                    // A stop request leaves the loop but still lets the result be calculated and
                    // stored below unless Analysis.IsAbort is set.
                    if (Analysis.IsStop) break;

                    for (int i = 0; i < Channel.Instance.Count; i++)
                    {
                        // Channels that are off, or that the comparator has already stopped, get
                        // no more samples, so their series can be shorter than the others.
                        if (blob.Channels[i] && !comparator.IsStopped[i])
                        {
                            // Converts the ADC reading against the baseline average: average 100,
                            // ADC 90 and factor 50 give 10 * 50 / (50 - 8 + 100) = 3.52.
                            double value = (blob.Averages[i] - PelbenorCom.Adc[i]) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]);
                            values[i].Add(value);
                            // The whole series is copied into a new array on each sample, so
                            // blob.Data always holds every value so far for the graph and for
                            // EndCheck.
                            blob.Data[i] = (double[])values[i].ToArray(typeof(double));
                        }
                    }

                    ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10);

                    // EndCheck runs before Ticks is increased, so when the loop ends on its nth
                    // pass Ticks holds n - 1.
                    if (comparator.EndCheck(blob, startConfig, false)) break;

                    // Ticks / 2 uses integer division, so 7 ticks show as 3 next to TimeMax.
                    string text = String.Format("{0}{1}: {2}/{3}", infoText, Msg.Status.Info.Time, (blob.Ticks / 2), blob.TimeMax);
                    ChildStatus.SetInfo(text);

                    blob.Ticks++;
                }
                ChildStatus.SetInfo(null);
                // Skipped on abort: the blob is then neither calculated nor stored, though the
                // stop beep still plays.
                if (!Analysis.IsAbort)
                {
                    double[][] raws = Common.DecodeForCalculation(blob.Data);
                    for (int i = 0; i < Channel.Instance.Count; i++)
                    {
                        // Results use the blob's cloned factors, sample weight and start pressure,
                        // so they match what later reads of the stored blob see.
                        blob.Results[i] = blob.Factors[i].CalculateResult(raws[i], blob.SampleWeight, blob.Pressure);
                    }
                    ResultAdd(blob);
                    ChildStatus.SetResults(blob, new FormatResult(), 'C', 'H', 'S', ' ');
                }

                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (startConfig.AnalysisStopBeep) Beep.Play(false, startConfig.BeepWav);
            }
            // Also reached after an abort, so true here does not mean a result was stored.
            return true;
        }

        #endregion

        #region CurrentChanged

        /// <summary>
        /// With ids, draws every selected run on one graph and returns info lines; with null,
        /// clears the graph and returns null.
        /// </summary>
        public override string[] CurrentChanged(DateTime[] ids)
        {
            if (ids != null)
            {
                // The first id's blob supplies the starting TimeMax and all the power-user detail
                // lines below.
                BLOB blob = (BLOB)GetBLOB(ids[0]);
                // Each run gets four graph slots, so run i's channel k goes to slot i * 4 + k: the
                // second run's channel 1 lands in slot 5.
                double[][] values = new double[ids.Length * 4][];
                int timeMax = blob.TimeMax;
                for (int i = 0; i < ids.Length; i++)
                {
                    BLOB r = (BLOB)GetBLOB(ids[i]);
                    if (r.Data != null)
                    {
                        for (int k = 0; k < r.Data.Length; k++)
                        {
                            values[i * 4 + k] = r.Data[k];
                        }
                    }
                    // The graph's time axis is the largest TimeMax among the selected runs, so no
                    // run's curve is cut short.
                    if (r.TimeMax > timeMax) timeMax = r.TimeMax;
                }
                ChildGraph.LoadGraph(values, ids, timeMax, 10);

                ArrayList list = new ArrayList();

                // Detail lines are only added for users above CommonUser.
                if (App.UserLevel > (int)UserType.CommonUser)
                {
                    list.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));

                    for (int i = 0; i < Channel.Instance.Count; i++)
                    {
                        string s = String.Format("- {0}: ", i);
                        // A star marks a channel that was off for this run, and the bracketed
                        // figure is the number of samples it holds.
                        if (!blob.Channels[i]) s += "* ";
                        if (blob.Data[i] != null) s += String.Format("[{0}]", blob.Data[i].Length);
                        list.Add(s);
                        double a = blob.Results[i];
                        a = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), a, false);
                        list.Add(String.Format("{0} ({1})", FormatResult.Format(a), blob.Results[i].ToString(App.NumberFormat)));
                        // Recalculated with the live config factors rather than the ones stored in
                        // the blob, so the pair of lines shows the stored result beside what the
                        // current calibration would give.
                        a = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure);
                        a = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), a, false);
                        list.Add(String.Format("{0} ({1})", FormatResult.Format(a), a.ToString(App.NumberFormat)));
                    }
                }
                // Statistics need at least two runs; with one id only the detail lines, if any,
                // are returned.
                if ((ids != null) && (ids.Length > 1))
                {
                    ArrayList c = new ArrayList();
                    ArrayList h = new ArrayList();
                    ArrayList s = new ArrayList();
                    foreach (DateTime id in ids)
                    {
                        blob = (BLOB)GetBLOB(id);
                        double value = Common.GetResult('C', blob, false);
                        // Results of 1000 or more are left out of the statistics for each element.
                        if (value < 1000) c.Add(value);
                        value = Common.GetResult('H', blob, false);
                        if (value < 1000) h.Add(value);
                        value = Common.GetResult('S', blob, false);
                        if (value < 1000) s.Add(value);
                    }
                    double average;
                    double deviation;
                    average = App.CalculateAverage((double[])c.ToArray(typeof(double)));
                    deviation = App.CalculateDeviation((double[])c.ToArray(typeof(double)));
                    // An element is only listed when its deviation is a number; each listed
                    // element starts with a null entry, then its name, average and deviation
                    // lines.
                    if (!Double.IsNaN(deviation))
                    {
                        list.Add(null);
                        list.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
                        list.Add(average.ToString("F5"));
                        // The percentage is the deviation relative to the average: deviation 0.05
                        // on average 2.0 gives 2.5 %.
                        list.Add(String.Format("{0:F5} ({1:F5} %)", deviation, ((deviation * 100) / average)));
                    }
                    average = App.CalculateAverage((double[])h.ToArray(typeof(double)));
                    deviation = App.CalculateDeviation((double[])h.ToArray(typeof(double)));
                    if (!Double.IsNaN(deviation))
                    {
                        list.Add(null);
                        list.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
                        list.Add(average.ToString("F5"));
                        list.Add(String.Format("{0:F5} ({1:F5} %)", deviation, ((deviation * 100) / average)));
                    }
                    average = App.CalculateAverage((double[])s.ToArray(typeof(double)));
                    deviation = App.CalculateDeviation((double[])s.ToArray(typeof(double)));
                    if (!Double.IsNaN(deviation))
                    {
                        list.Add(null);
                        list.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
                        list.Add(average.ToString("F5"));
                        list.Add(String.Format("{0:F5} ({1:F5} %)", deviation, ((deviation * 100) / average)));
                    }
                }

                return (string[])list.ToArray(typeof(string));
            }
            else
            {
                // With no selection the graph is cleared and drawn to the current config's
                // TimeMax.
                ChildGraph.LoadGraph(null, null, _config.TimeMax, 10);
                return null;
            }
        }

        #endregion

        #region GetSampleDescription

        /// <summary>
        /// Builds the sample id followed by one bracketed formatted result per configured element,
        /// in carbon, hydrogen, sulphur order.
        /// </summary>
        public override string GetSampleDescription(DateTime id)
        {
            // DefaultView.Find relies on the id sort set in DataInit and returns -1 for an unknown
            // id, which makes the indexer throw.
            DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
            string s = row["sample"].ToString();
            if (Channel.Instance.IsElement('C')) s += String.Format(" ({0})", FormatResult.Format(row["c"]));
            if (Channel.Instance.IsElement('H')) s += String.Format(" ({0})", FormatResult.Format(row["h"]));
            if (Channel.Instance.IsElement('S')) s += String.Format(" ({0})", FormatResult.Format(row["s"]));
            return s;
        }

        #endregion

        #region Report

        /// <summary>
        /// Lists report columns in the same order and with the same names as the subitems
        /// GetReportItem builds for each row.
        /// </summary>
        public override ChildReport.FieldInfo[] GetReportFields()
        {
            ArrayList fields = new ArrayList();
            ChildReport.FieldInfo field;

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.DateTime;
            fields.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.SampleId;
            fields.Add(field);

            if (Channel.Instance.IsElement('C'))
            {
                field = new ChildReport.FieldInfo();
                field.Name = Msg.Column.Carbon;
                // Element results are marked for statistics and shown; the per-channel fields
                // below are marked for statistics but hidden.
                field.Statistic = true;
                fields.Add(field);
            }
            if (Channel.Instance.IsElement('H'))
            {
                field = new ChildReport.FieldInfo();
                field.Name = Msg.Column.Hydrogen;
                field.Statistic = true;
                fields.Add(field);
            }
            if (Channel.Instance.IsElement('S'))
            {
                field = new ChildReport.FieldInfo();
                field.Name = Msg.Column.Sulphur;
                field.Statistic = true;
                fields.Add(field);
            }

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Channels;
            fields.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Weight;
            fields.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Time;
            fields.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Application;
            fields.Add(field);

            // The channel, recalculated and calibration loops cover indices 0 to 2, and the area
            // loop 0 to 3, each only for channels Channel.Instance reports.
            for (int i = 0; i < 3; i++) if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    field.Statistic = true;
                    field.Display = false;
                    fields.Add(field);
                }
            for (int i = 0; i < 3; i++) if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    field.Statistic = true;
                    field.Display = false;
                    fields.Add(field);
                }
            for (int i = 0; i < 3; i++) if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    field.Statistic = true;
                    field.Display = false;
                    fields.Add(field);
                }
            for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Area, i);
                    field.Statistic = true;
                    field.Display = false;
                    fields.Add(field);
                }
            return (ChildReport.FieldInfo[])fields.ToArray(typeof(ChildReport.FieldInfo));
        }

        /// <summary>
        /// Builds one report row from the table row and its deserialized blob, in the field order
        /// GetReportFields gives.
        /// </summary>
        public override ChildReport.ItemInfo GetReportItem(DateTime id)
        {
            DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
            BLOB blob = (BLOB)BLOB.Deserialize((byte[])row["blob"], typeof(BLOB));
            double[][] raws = Common.DecodeForCalculation(blob.Data);

            ArrayList subItems = new ArrayList();
            ChildReport.SubItemInfo subItem;

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.DateTime;
            subItem.Text = FormatId.Format(id);
            subItem.Value = id;
            subItems.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.SampleId;
            subItem.Text = blob.SampleID.ToString();
            subItems.Add(subItem);

            if (Channel.Instance.IsElement('C'))
            {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Msg.Column.Carbon;
                subItem.Value = row["c"];
                subItem.Text = FormatResult.Format(subItem.Value);
                // The text is formatted before the value check, so a result of 1000 or more still
                // prints while its Value becomes NaN.
                if ((double)subItem.Value >= 1000) subItem.Value = Double.NaN;
                subItems.Add(subItem);
            }
            if (Channel.Instance.IsElement('H'))
            {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Msg.Column.Hydrogen;
                subItem.Value = row["h"];
                subItem.Text = FormatResult.Format(subItem.Value);
                if ((double)subItem.Value >= 1000) subItem.Value = Double.NaN;
                subItems.Add(subItem);
            }
            if (Channel.Instance.IsElement('S'))
            {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Msg.Column.Sulphur;
                subItem.Value = row["s"];
                subItem.Text = FormatResult.Format(subItem.Value);
                if ((double)subItem.Value >= 1000) subItem.Value = Double.NaN;
                subItems.Add(subItem);
            }

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Channels;
            subItem.Text = row["channels"].ToString();
            subItems.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Weight;
            subItem.Text = FormatWeight.Format(row["weight"]);
            subItems.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Time;
            subItem.Text = row["time"].ToString();
            subItems.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Application;
            subItem.Text = row["application"].ToString();
            subItems.Add(subItem);

            for (int i = 0; i < 3; i++) if (Channel.Instance.IsChannel(i))
            {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Extension.AddIndex(Msg.Column.Channel, i);
                subItem.Value = blob.Results[i];
                subItem.Text = FormatResult.Format(subItem.Value);
                if ((double)subItem.Value >= 1000) subItem.Value = Double.NaN;
                subItems.Add(subItem);
            }
            for (int i = 0; i < 3; i++) if (Channel.Instance.IsChannel(i))
            {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                // Uses the live config factors with the blob's weight and pressure, then the unit
                // correction, so this column can differ from the stored channel result after a
                // recalibration.
                subItem.Value = _config.Factors[i].CalculateResult(raws[i], blob.SampleWeight, blob.Pressure);
                subItem.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)subItem.Value, false);
                subItem.Text = FormatResult.Format(subItem.Value);
                if ((double)subItem.Value >= 1000) subItem.Value = Double.NaN;
                subItems.Add(subItem);
            }
            for (int i = 0; i < 3; i++) if (Channel.Instance.IsChannel(i))
            {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                subItem.Value = blob.Factors[i].Calibration;
                subItem.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
                subItems.Add(subItem);
            }
            for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
            {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Extension.AddIndex(Msg.Column.Area, i);
                // Same area calculation as UpdateRow: the blob's linearity with 1 for the
                // remaining arguments.
                subItem.Value = Factor.CalculateResult(raws[i], blob.Factors[i].Linearity, 1, 1, 1);
                subItem.Text = ((double)subItem.Value).ToString(App.NumberFormat);
                subItems.Add(subItem);
            }
            ChildReport.ItemInfo info = new ChildReport.ItemInfo();
            info.Index = (ChildReport.SubItemInfo[])subItems.ToArray(typeof(ChildReport.SubItemInfo));
            return info;
        }

        #endregion

        #region LimsExport

        /// <summary>
        /// Exports each configured element's result, read with true as GetResult's last argument
        /// unlike the other callers, plus values derived from it by fixed factors.
        /// </summary>
        public override LimsData LimsExport(DateTime id)
        {
            BLOB blob = (BLOB)GetBLOB(id);
            LimsData data = new LimsData();
            if (Channel.Instance.IsElement('C'))
            {
                double c = Common.GetResult('C', blob, true);
                data.AddResult(LimsData.Element.c, c);
                // The derived value is the carbon result times 3.664: a result of 2 gives 7.328.
                double co2 = c * 3.664;
                data.AddResult(LimsData.Element.co2, co2);
            }
            if (Channel.Instance.IsElement('H'))
            {
                double h = Common.GetResult('H', blob, true);
                data.AddResult(LimsData.Element.h, h);
                // The hydrogen result times 9: a result of 0.5 gives 4.5.
                double h2o = h * 9.0;
                data.AddResult(LimsData.Element.h2o, h2o);
            }
            if (Channel.Instance.IsElement('S'))
            {
                double s = Common.GetResult('S', blob, true);
                data.AddResult(LimsData.Element.s, s);
                // Two values come from one sulphur result: a result of 1 gives 2.497 and 2.996.
                double so3 = s * 2.497;
                data.AddResult(LimsData.Element.so3, so3);
                double so4 = s * 2.996;
                data.AddResult(LimsData.Element.so4, so4);
            }
            return data;
        }

        #endregion
    }
}
