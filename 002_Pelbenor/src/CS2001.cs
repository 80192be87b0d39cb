/*
 * Runs an analyzer that has two furnace modes, read from digital input bit 0x10, and keeps its
 * results, per-sample moisture corrections, reports and LIMS export. The status-update handler
 * hooked in Init polls the device while no analysis runs. It detects a furnace change and hands
 * the UI switch to ChangeFurnaceType on the main form's thread, and it times out outputs 0x20 and
 * 0x80. AnalysisStart runs one measurement on clones of the two configurations, sampling ADC
 * values each tick into a BLOB that ResultAdd stores. UpdateRow then derives the visible DataTable
 * columns from that BLOB and the moisture table. GetConfig, SetConfig and the poll handler rely on
 * _configInduction and _configResistance, which Init loads from disk and CreateProfile builds
 * fresh.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
    public class CS2001 : DeviceBase, Common.IMoisture
    {
        /// <summary>
        /// Moisture percentages keyed by DateTime.ToBinary() of the result id, as long keys; a
        /// missing key reads as 0 in GetMoisture.
        /// </summary>
        private Hashtable _moisture = new Hashtable();
        /// <summary>
        /// Induction-mode settings, also read by the poll handler for TimeFlow and TimeCoil, so it
        /// must be set before polling relies on it.
        /// </summary>
        private ConfigInduction _configInduction = null;
        private ConfigResistance _configResistance = null;
        /// <summary>
        /// Current furnace mode, starting as induction; only the poll handler changes it, and
        /// GetConfig, AnalysisStart and EnableFlow branch on it.
        /// </summary>
        private bool _furnaceInduction = true;
        /// <summary>
        /// Consecutive poll updates during which output 0x20 has been on; reset when the output is
        /// off, when EnableFlow runs and at analysis start.
        /// </summary>
        private int _flowTime = 0;
        /// <summary>
        /// Consecutive poll updates during which output 0x80 has been on in induction mode.
        /// </summary>
        private int _coilTime = 0;

        /// <summary>
        /// One persisted moisture entry; arrays of these are what moisture.xml holds, with ID being
        /// the DateTime.ToBinary() form of the result id.
        /// </summary>
        [Serializable]
        public class Moisture
        {
            [XmlAttribute]
            public long ID;
            public double Value;

            public Moisture()
            {
                ID = 0;
                Value = 0;
            }

            public Moisture(long id, double value)
            {
                ID = id;
                Value = value;
            }
        }

        /// <summary>
        /// File name under Profile.Instance.FullPath where the moisture table is saved.
        /// </summary>
        private const string _moistureDB = "moisture.xml";
        /// <summary>
        /// Resistance-mode settings file; the induction settings go to config.xml.
        /// </summary>
        private const string Config2Name = "config2.xml";

        /// <summary>
        /// Rebuilds the moisture table from moisture.xml. A missing file or a null deserialize
        /// result leaves the table empty, and a duplicate ID keeps the last value read.
        /// </summary>
        private void LoadMoisture()
        {
            _moisture = new Hashtable();
            var file = Path.Combine(Profile.Instance.FullPath, _moistureDB);
            if (!File.Exists(file)) return;
            var moistures = (Moisture[])App.Deserialize(file, typeof(Moisture[]));
            if (moistures == null) return;
            for (var i = 0; i < moistures.Length; i++)
                _moisture[moistures[i].ID] = moistures[i].Value;
        }

        /// <summary>
        /// Looks up the moisture for a result id through its ToBinary key and returns 0 when none
        /// was stored.
        /// </summary>
        public double GetMoisture(DateTime id)
        {
            var value = _moisture[id.ToBinary()];
            return value != null ? (double)value : 0;
        }

        /// <summary>
        /// Stores a new moisture value, refreshes the matching result row so its corrected columns
        /// use it, then rewrites the whole moisture file. The id must exist in _results, because
        /// the row found there is passed straight to UpdateRow.
        /// </summary>
        public void EditMoisture(DateTime id, double value)
        {
            _moisture[id.ToBinary()] = value;
            UpdateRow(_results.Rows.Find(id));

            // Copies the whole Hashtable into an array on every edit, so the file always holds the
            // full table rather than just the change.
            var array = new Moisture[_moisture.Count];
            var count = 0;
            foreach (DictionaryEntry i in _moisture)
                array[count++] = new Moisture((long)i.Key, (double)i.Value);
            App.Serialize(Path.Combine(Profile.Instance.FullPath, _moistureDB), array);
        }

        #region Config

        /// <summary>
        /// Settings used while the induction furnace is detected; each property setter calls
        /// OnChanged, and several setters clamp the value before doing so.
        /// </summary>
        public class ConfigInduction : ConfigBase, Common.IFurnaceInduction, Common.IDevice
        {
            private bool _furnaceOpen = true;
            private int _integrationDelay = 4;
            private int _analysisPrepurging = 0;
            private int _analysisPostwaiting = 0;

            /// <summary>
            /// Device defaults for the induction mode; ConfigResistance has its own, different pump
            /// valve defaults.
            /// </summary>
            private double _deviceIRTMin = 45;
            private double _deviceIRTMax = 60;
            private double _deviceNormalFlow = 180;
            private double _devicePumpValveK = -3.9667;
            private double _devicePumpValveB = 20.095;
            private double _devicePumpValveMin = 6;
            private double _devicePumpValveMax = 14;

            private int _timePurge = 5;
            private int _timeChamber = 1;
            private int _timeLance = 1;
            private int _timeCoil = 15;
            private int _timeGenerator = 15;

            /// <summary>
            /// Admin-only switch read at the end of AnalysisStart: when on, the furnace is opened
            /// again after an induction run.
            /// </summary>
            [Category("Analysis")]
            [Admin]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true)]public bool FurnaceOpen
            {
                get { return _furnaceOpen; }
                set { _furnaceOpen = value; OnChanged(); }
            }

            /// <summary>
            /// Delay in seconds before integration starts in induction mode; AnalysisStart skips
            /// IntegrationDelay*2 ticks before collecting data.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(4)]public int IntegrationDelay
            {
                get { return _integrationDelay; }
                // Only an upper bound of 8 is applied; a value of 0 or below makes AnalysisStart
                // stop the baseline before the run instead of at the end of the delay.
                set { _integrationDelay = value; if (_integrationDelay > 8) _integrationDelay = 8; OnChanged(); }
            }

            /// <summary>
            /// Seconds of waiting before an induction run, used only when
            /// Profile.Instance.ChildAnalysisPrepurge is set.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(0)]public int AnalysisPrepurging
            {
                get { return _analysisPrepurging; }
                // Clamped to 0..180; for example 200 is stored as 180 and -5 as 0.
                set { _analysisPrepurging = value; if (_analysisPrepurging < 0) _analysisPrepurging = 0; if (_analysisPrepurging > 180) _analysisPrepurging = 180; OnChanged(); }
            }

            /// <summary>
            /// Seconds of waiting after an induction run, used only when
            /// Profile.Instance.ChildAnalysisPostwaiting is set; clamped to 0..180 like prepurging.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(0)]public int AnalysisPostwaiting
            {
                get { return _analysisPostwaiting; }
                set { _analysisPostwaiting = value; if (_analysisPostwaiting < 0) _analysisPostwaiting = 0; if (_analysisPostwaiting > 180) _analysisPostwaiting = 180; OnChanged(); }
            }

            /// <summary>
            /// Admin-only device constants, stored and converted as plain doubles without range
            /// checks.
            /// </summary>
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(45.0)]
            public double DeviceIRTMin { get { return _deviceIRTMin; } set { _deviceIRTMin = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(60.0)]
            public double DeviceIRTMax { get { return _deviceIRTMax; } set { _deviceIRTMax = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(180.0)]
            public double DeviceNormalFlow { get { return _deviceNormalFlow; } set { _deviceNormalFlow = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(-3.9667)]
            public double DevicePumpValveK { get { return _devicePumpValveK; } set { _devicePumpValveK = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(20.095)]
            public double DevicePumpValveB { get { return _devicePumpValveB; } set { _devicePumpValveB = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(6.0)]
            public double DevicePumpValveMin { get { return _devicePumpValveMin; } set { _devicePumpValveMin = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(14.0)]
            public double DevicePumpValveMax { get { return _devicePumpValveMax; } set { _devicePumpValveMax = value; OnChanged(); } }

            /// <summary>
            /// TimePurge is kept in 1..10, so 0 becomes 1 and 12 becomes 10.
            /// </summary>
            [Category("Valves")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(5)]public int TimePurge
            {
                get { return _timePurge; }
                set
                {
                    _timePurge = value; if (_timePurge < 1) _timePurge = 1; if (_timePurge > 10) _timePurge = 10; OnChanged();
                }
            }

            /// <summary>
            /// TimeChamber and TimeLance only reject negatives; AnalysisStart uses them as the
            /// two-tick counts after which outputs 0x8 and 0x40 are switched off.
            /// </summary>
            [Category("Valves")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(1)]public int TimeChamber
            {
                get { return _timeChamber; }
                set
                {
                    _timeChamber = value; if (_timeChamber < 0) _timeChamber = 0; OnChanged();
                }
            }

            [Category("Valves")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(1)]public int TimeLance
            {
                get { return _timeLance; }
                set
                {
                    _timeLance = value; if (_timeLance < 0) _timeLance = 0; OnChanged();
                }
            }

            /// <summary>
            /// Lower bound of 10 only; the poll handler switches output 0x80 off after TimeCoil*2
            /// updates.
            /// </summary>
            [Category("Valves")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(15)]public int TimeCoil
            {
                get { return _timeCoil; }
                set
                {
                    _timeCoil = value; if (_timeCoil < 10) _timeCoil = 10; OnChanged();
                }
            }

            /// <summary>
            /// Generator time in AnalysisStart, where output 0x2 is switched off once Ticks passes
            /// TimeGenerator*2.
            /// </summary>
            [Category("Valves")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Admin]
            [Default(15)]
            public int TimeGenerator
            {
                get { return _timeGenerator; }
                // Clamped to at least 10 and then to the profile maximum; because the maximum
                // check runs last, a profile maximum below 10 wins over the lower bound.
                set { _timeGenerator = value; if (_timeGenerator < 10) _timeGenerator = 10; if (_timeGenerator > Profile.Instance.HiddenInductionFurnaceGeneratorTimeMax) _timeGenerator = Profile.Instance.HiddenInductionFurnaceGeneratorTimeMax; OnChanged(); }
            }

            /// <summary>
            /// Registers ConfigBase defaults for the timing and flow keys; BaseLineOldDeviation
            /// gets a default only when the profile uses the new IR path.
            /// </summary>
            public ConfigInduction()
            {
                SetDefault("TimeMax", 60);
                SetDefault("TimeMax1", 60);
                SetDefault("TimeMax2", 60);
                SetDefault("TimeMax3", 60);
                SetDefault("TimeMax4", 60);
                SetDefault("TimeMin", 30);
                SetDefault("TimeMin1", 30);
                SetDefault("TimeMin2", 30);
                SetDefault("TimeMin3", 30);
                SetDefault("TimeMin4", 30);
                SetDefault("NormalFlow", 2.42);
                if (Profile.Instance.NewIR) SetDefault("BaseLineOldDeviation", 5);
            }
        }

        /// <summary>
        /// Settings used while the resistance furnace is detected; it adds the start and stop beep
        /// options and has no valve timing.
        /// </summary>
        public class ConfigResistance : ConfigBase, Common.IDevice
        {
            private bool _analysisStartBeep = true;
            private bool _analysisStopBeep = true;

            private double _deviceIRTMin = 45;
            private double _deviceIRTMax = 60;
            private double _deviceNormalFlow = 180;
            /// <summary>
            /// Pump valve defaults for resistance mode, on a much larger scale than the induction
            /// defaults.
            /// </summary>
            private double _devicePumpValveK = -28.32;
            private double _devicePumpValveB = 216.77;
            private double _devicePumpValveMin = 100;
            private double _devicePumpValveMax = 195;

            private bool _beepWav = true;

            /// <summary>
            /// Controls both the beep before baseline stabilization and the one just before
            /// integration in resistance runs.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true)]public bool AnalysisStartBeep
            {
                get { return _analysisStartBeep; }
                set { _analysisStartBeep = value; OnChanged(); }
            }

            /// <summary>
            /// Controls the beep after a resistance run has finished.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true)]public bool AnalysisStopBeep
            {
                get { return _analysisStopBeep; }
                set { _analysisStopBeep = value; OnChanged(); }
            }

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(45.0)]
            public double DeviceIRTMin { get { return _deviceIRTMin; } set { _deviceIRTMin = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(60.0)]
            public double DeviceIRTMax { get { return _deviceIRTMax; } set { _deviceIRTMax = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(180.0)]
            public double DeviceNormalFlow { get { return _deviceNormalFlow; } set { _deviceNormalFlow = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(-28.32)]
            public double DevicePumpValveK { get { return _devicePumpValveK; } set { _devicePumpValveK = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(216.77)]
            public double DevicePumpValveB { get { return _devicePumpValveB; } set { _devicePumpValveB = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(100.0)]
            public double DevicePumpValveMin { get { return _devicePumpValveMin; } set { _devicePumpValveMin = value; OnChanged(); } }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(195.0)]
            public double DevicePumpValveMax { get { return _devicePumpValveMax; } set { _devicePumpValveMax = value; OnChanged(); } }

            /// <summary>
            /// Passed to Beep.Play as its second argument in every resistance-mode beep.
            /// </summary>
            [Category("Misc")]
            [TypeConverter(typeof(ConverterBoolWav))]
            [Default(true)]public bool BeepWav
            {
                get { return _beepWav; }
                set { _beepWav = value; OnChanged(); }
            }
        }

        #endregion Config

        #region BLOB

        /// <summary>
        /// Stored measurement record serialized into the "blob" column; it adds a version tag,
        /// fraction values and the furnace mode to BLOBBase.
        /// </summary>
        [Serializable]
        public class BLOB : BLOBBase, Common.IBlobXml
        {
            private string _version;
            public string Version
            {
                get { return _version; }
                set { _version = value; }
            }

            /// <summary>
            /// Four channels by five fractions, exported by LimsExport entry by entry.
            /// </summary>
            private double[][] _fractions;
            public double[][] Fractions { get { return _fractions; } set { _fractions = value; } }

            /// <summary>
            /// Furnace mode at the time of the run; UpdateRow prefixes the channels text with "I "
            /// or "R " from it.
            /// </summary>
            private bool _furnaceInduction = true;
            public bool FurnaceInduction { get { return _furnaceInduction; } set { _furnaceInduction = value; } }

            /// <summary>
            /// Allocates the 4x5 fraction grid and sets every entry to NaN.
            /// </summary>
            public BLOB()
            {
                _fractions = new[] { new double[5], new double[5], new double[5], new double[5] };
                for (var i = 0; i < 4; i++)
                    for (var j = 0; j < 5; j++)
                        _fractions[i][j] = double.NaN;
            }

            /// <summary>
            /// Hides BLOBBase.Create so new records carry this class's version tag; AnalysisStart
            /// uses it for each run.
            /// </summary>
            public new static BLOB Create()
            {
                var blob = new BLOB();
                blob._version = "cs2001.1.1";
                return blob;
            }
        }

        #endregion BLOB

        /// <summary>
        /// Applies the current furnace mode to the outputs and the UI; it touches forms, so the
        /// poll handler marshals it onto the main form's thread.
        /// </summary>
        private void ChangeFurnaceType()
        {
            // Entering resistance mode changes output masks 0x2c and 0xd2; nothing is written on
            // entering induction mode.
            if (!_furnaceInduction) PelbenorCom.SetOut(0x2c, 0xd2);
            // With an autoloader profile, the loader window is disabled in resistance mode.
            if (Profile.Instance.AutoLoader) ChildLoader.Disable = !_furnaceInduction;

            // Purge and furnace controls appear in the analysis window only in induction mode.
            if (_furnaceInduction)
                ChildAnalysis.ShowItems(ChildAnalysis.Item.Purge | ChildAnalysis.Item.Furnace, ChildAnalysis.Item.None);
            else
                ChildAnalysis.ShowItems(ChildAnalysis.Item.None, ChildAnalysis.Item.Purge | ChildAnalysis.Item.Furnace);
            // GetConfig now returns the other configuration, so the config list is re-enumerated
            // and change listeners are notified.
            ConfigBase.Enumerate(false);
            ConfigBase.OnChanged();
            // Induction mode shows valve state and resistance mode shows pump state in the state
            // window.
            if (_furnaceInduction)
                ChildState.ShowItems(ChildState.Item.Valve, ChildState.Item.Pump);
            else
                ChildState.ShowItems(ChildState.Item.Pump, ChildState.Item.Valve);
            // Refreshes the unit display after the mode change.
            Units.DisplayUnits();
        }

        /// <summary>
        /// Poll handler attached in Init to PelbenorCom.StatusUpdatedUnsafe. While no analysis runs
        /// it requests ADC data, tracks the furnace mode and times out outputs; BaselineCheck runs
        /// on every update.
        /// </summary>
        private void PelbenorCom_StatusUpdatedUnsafe()
        {
            if (!Analysis.IsRunning)
            {
                // Requests internal ADC values once every 20 Counter values, such as 0, 20 and 40.
                if (!Analysis.IsRunning && PelbenorCom.Counter % 20 == 0) PelbenorCom.SendAdcInternal();
                // A clear input bit 0x10 means induction and a set bit means resistance.
                bool furnanceInduction = ((PelbenorCom.DigitalInputs & 0x10) == 0);
                if (furnanceInduction != _furnaceInduction)
                {
                    _furnaceInduction = furnanceInduction;
                    // ChangeFurnaceType touches forms, so it is queued on the main form's thread
                    // when this handler runs elsewhere; the flag itself is already updated.
                    if (FormMain.Instance.InvokeRequired) FormMain.Instance.BeginInvoke(new MethodInvoker(() => { ChangeFurnaceType(); }));
                    else ChangeFurnaceType();
                }
                // Gas saving applies only in induction mode with TimeFlow above 0: output 0x20 is
                // dropped after TimeFlow*2 consecutive updates with it on.
                if (_furnaceInduction && _configInduction.TimeFlow > 0)
                {
                    if ((PelbenorCom.DigitalOutputs & 0x20) != 0)
                    {
                        _flowTime++;
                        // Strictly greater: with TimeFlow 30 the output is dropped on the 61st
                        // consecutive update, and the count restarts at 0.
                        if (_flowTime > _configInduction.TimeFlow * 2)
                        {
                            ChildStatus.AddStatus(Msg.Status.GasSaving, true);
                            // In this class SetOut takes a mask of bits to switch on first and
                            // bits to switch off second, as EnableFlow's SetOut(0x20, 0) and this
                            // call show.
                            PelbenorCom.SetOut(0, 0x20);
                            _flowTime = 0;
                        }
                    }
                    else _flowTime = 0;
                }
                // Switches output 0x80 off after TimeCoil*2 updates. _coilTime restarts whenever
                // the output is off.
                if (_furnaceInduction && (PelbenorCom.DigitalOutputs & 0x80) != 0)
                {
                    _coilTime++;
                    // With TimeCoil 15 the output goes off on the 31st update in a row.
                    if (_coilTime > _configInduction.TimeCoil * 2)
                    {
                        PelbenorCom.SetOut(0, 0x80);
                        _coilTime = 0;
                    }
                }
                else _coilTime = 0;
            }
            // Runs on every status update, during an analysis too.
            Common.BaselineCheck();
        }

        /// <summary>
        /// Re-enables output 0x20 and clears the gas-saving status. Init attaches it to Hook.Event
        /// and calls it once; it acts only in induction mode when idle and online.
        /// </summary>
        private void EnableFlow()
        {
            if (_furnaceInduction && !Analysis.IsRunning && !App.IsOfflineMode)
            {
                ChildStatus.DeleteStatus(Msg.Status.GasSaving);
                _flowTime = 0;
                // Writes the output only when bit 0x20 is actually off, so repeated events do not
                // resend it.
                if ((PelbenorCom.DigitalOutputs & 0x20) == 0)
                    PelbenorCom.SetOut(0x20, 0);
            }
        }

        /// <summary>
        /// Recomputes a result row's visible columns from its stored BLOB and the moisture table;
        /// called by ResultAdd-style updates and by EditMoisture.
        /// </summary>
        protected override void UpdateRow(DataRow row)
        {
            var blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
            // Moisture correction used below multiplies by 100/(100-moisture): with 2 % moisture a
            // raw 0.5 becomes 0.5*100/98 ≈ 0.5102.
            var moisture = GetMoisture((DateTime)row["id"]);
            row["moisture"] = moisture;
            row["sample"] = blob.SampleID;
            row["weight"] = blob.SampleWeight;
            // Ticks are counted in half-second units here, so 120 ticks are shown as 60.
            row["time"] = blob.Ticks / 2;
            row["application"] = blob.Application;
            // The c and s columns exist only when DataInit created them for those elements, which
            // is why the same checks guard the writes.
            if (Channel.Instance.IsElement('C')) row["c"] = Common.GetResult('C', blob, false) * 100.0 / (100.0 - moisture);
            if (Channel.Instance.IsElement('S')) row["s"] = Common.GetResult('S', blob, false) * 100.0 / (100.0 - moisture);
            var data = Common.DecodeForCalculation(blob.Data);
            // Unused channels get NaN in both the channel and area columns so they show no stale
            // value.
            for (var i = 0; i < Channel.Instance.Count; i++)
                if (blob.Channels[i])
                {
                    row[Extension.AddIndex("channel", i)] = blob.Results[i] * 100.0 / (100.0 - moisture);
                    // Area is the raw integrated signal with only the channel's linearity applied,
                    // then moisture-corrected like the results.
                    row[Extension.AddIndex("area", i)] = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100) * 100.0 / (100.0 - moisture);
                }
                else
                {
                    row[Extension.AddIndex("channel", i)] = Double.NaN;
                    row[Extension.AddIndex("area", i)] = Double.NaN;
                }
            row["channels"] = (blob.FurnaceInduction ? "I " : "R ") + Common.DecodeChannels(blob.Channels);
        }

        /// <summary>
        /// Reads and deserializes the stored BLOB for an id; any failure, including an id not
        /// present in _results, is logged and null is returned.
        /// </summary>
        public override BLOBBase GetBLOB(DateTime id)
        {
            try
            {
                return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
            }
            catch (Exception ex)
            {
                App.DumpError(ex, "Can't CS2001.GetBLOB for id = " + id);
                return null;
            }
        }

        /// <summary>
        /// Checks the config files and, when online, the interface version and the stored output
        /// word; returns false to stop startup.
        /// </summary>
        public override bool StartupTest()
        {
            if (!Common.CheckConfigFiles(typeof(ConfigInduction), typeof(ConfigResistance), Config2Name)) return false;
            if (!App.IsOfflineMode)
            {
                // A version 2 interface is refused with an error message.
                if (PelbenorCom.IsVersion2)
                {
                    FormStartup.LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
                    return false;
                }
                // Expected stored output word; only the low 15 bits are compared, so 0x800c passes
                // while 0x000d is rewritten to 0x0c and stored.
                ushort values = 0x0c;
                if (values != (PelbenorCom.DigitalOutputs & 0x7fff))
                {
                    FormStartup.LogMessage(Msg.Startup.Eeprom);
                    FormStartup.LogMessage(String.Format("{0}, {1}", PelbenorCom.DigitalOutputs, values));
                    PelbenorCom.DigitalOutputs = values;
                    PelbenorCom.SendStoreOutputs(values);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the child windows, hooks the poll handler and flow event, loads moisture and both
        /// configurations, then runs the base Init and applies the furnace mode.
        /// </summary>
        public override void Init(FormMain parent, bool config)
        {
            new ChildComTest { MdiParent = parent };
            // Linearity and MP calibration windows are created only for users above CommonUser.
            if (App.UserLevel > (int)UserType.CommonUser)
            {
                new ChildLinearity { MdiParent = parent };
                new ChildMPCalibration { MdiParent = parent };
            }
            new ChildState { MdiParent = parent }; ChildState.ShowItems(ChildState.Item.CS2001, ChildState.Item.None);
            new ChildBaseLineOld { MdiParent = parent };
            new ChildConfig { MdiParent = parent };
            new ChildGraph(10, false) { MdiParent = parent };
            new ChildAnalysis { MdiParent = parent }; ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.None);
            new ChildDataBase { MdiParent = parent };
            new ChildStatus { MdiParent = parent };
            new ChildReport { MdiParent = parent };
            new ChildLoader(false) { MdiParent = parent };
            new ChildCalibrate { MdiParent = parent };

            // The handler is attached before the configurations below are loaded, and it reads
            // _configInduction.TimeFlow on idle updates.
            PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
            Hook.Event += EnableFlow; EnableFlow();
            // Moisture is loaded before base.Init so that row updates made there can find the
            // stored values.
            LoadMoisture();

            // Induction settings live in config.xml and resistance settings in config2.xml; Deinit
            // writes the same two files.
            _configInduction = (ConfigInduction)ConfigBase.Deserialize(Path.Combine(Profile.Instance.FullPath, "config.xml"), typeof(ConfigInduction));
            _configResistance = (ConfigResistance)ConfigBase.Deserialize(Path.Combine(Profile.Instance.FullPath, Config2Name), typeof(ConfigResistance));
            ConfigBase.OnChanged();

            base.Init(parent, false);
            // Runs last so the windows created above and by base.Init reflect the starting mode.
            ChangeFurnaceType();
        }

        /// <summary>
        /// Saves both configurations to their files; CreateProfile also calls it to write fresh
        /// defaults.
        /// </summary>
        public override void Deinit()
        {
            _configInduction.Serialize(Path.Combine(Profile.Instance.FullPath, "config.xml"));
            _configResistance.Serialize(Path.Combine(Profile.Instance.FullPath, Config2Name));
        }

        /// <summary>
        /// Builds new default configurations for a new profile, writes them through Deinit and
        /// resets the graph colours.
        /// </summary>
        public override void CreateProfile()
        {
            _configInduction = new ConfigInduction();
            _configResistance = new ConfigResistance();
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                // Channels for element C get linearity 10 and channels for S get 30 in both
                // configurations; other channels keep their defaults.
                if (Channel.Instance.Channels[i] == 'C') { _configInduction.Factors[i].Linearity = 10.0; _configResistance.Factors[i].Linearity = 10.0; }
                if (Channel.Instance.Channels[i] == 'S') { _configInduction.Factors[i].Linearity = 30.0; _configResistance.Factors[i].Linearity = 30.0; }
            }
            _configInduction.TimeMax = 60;
            _configInduction.TimeMin = 30;
            _configInduction.NormalFlow = 2.42;

            _configResistance.NormalFlow = 2.42;

            // New IR profiles also get a BaseLineOldDeviation of 5 in both configurations.
            if (Profile.Instance.NewIR)
            {
                _configInduction.BaseLineOldDeviation = 5;
                _configResistance.BaseLineOldDeviation = 5;
            }

            Deinit();
            ChildGraph.InitColors();
            ChildBaseLineOld.InitColors();

        }

        /// <summary>
        /// Returns the configuration of the detected furnace mode, creating default objects if
        /// either is still null.
        /// </summary>
        public override ConfigBase GetConfig()
        {
            if (_configInduction == null) _configInduction = new ConfigInduction();
            if (_configResistance == null) _configResistance = new ConfigResistance();
            return (_furnaceInduction ? (ConfigBase)_configInduction : (ConfigBase)_configResistance);
        }

        /// <summary>
        /// Replaces the stored configuration matching the object's type; anything that is not a
        /// ConfigInduction is cast to ConfigResistance, which throws InvalidCastException for other
        /// types.
        /// </summary>
        public override void SetConfig(ConfigBase config)
        {
            if (config is ConfigInduction) _configInduction = (ConfigInduction)config;
            else _configResistance = (ConfigResistance)config;
            base.SetConfig(config);
        }

        #region Measurement

        /// <summary>
        /// Runs one measurement: optional loader cycle, furnace close, flow and baseline waits,
        /// beeps, prepurge, the sampling loop, postwait, and then storing the result unless the run
        /// was aborted. A stop before sampling returns false; otherwise it returns true.
        /// </summary>
        public override bool AnalysisStart(double sampleWeight, string sampleId)
        {
            using (var wait = new ComWait())
            {
                // Works on clones so configuration edits during the run do not change the timings
                // or factors being used.
                var configInduction = (ConfigInduction)_configInduction.Clone();
                var configResistance = (ConfigResistance)_configResistance.Clone();
                var config = (ConfigBase)(_furnaceInduction ? configInduction : configResistance);

                if (_furnaceInduction)
                {
                    #region Loader

                    // Loader handshake: raise output 0x4000, wait for input 0x8000 to clear, drop
                    // 0x4000, then wait for 0x8000 to come back.
                    if (_useLoader)
                    {
                        ChildStatus.SetStatus(Msg.Status.Loader, false);
                        _useLoader = false;
                        // The furnace is opened for the loader if it is not already open.
                        if (!Furnace.IsOpened(false)) Furnace.Use(true, false);
                        PelbenorCom.SetOut(0x4000, 0x00);
                        while ((PelbenorCom.DigitalInputs & 0x8000) != 0)
                        {
                            ChildStatus.SetInfo(Msg.Status.Info.LoaderWait);
                            wait.Wait();
                            // A stop while waiting here drops 0x4000 before returning so the
                            // loader request does not stay raised.
                            if (Analysis.IsStop) { PelbenorCom.SetOut(0x0000, 0x4000); return false; }
                        }
                        PelbenorCom.SetOut(0x0000, 0x4000);
                        while ((PelbenorCom.DigitalInputs & 0x8000) == 0)
                        {
                            ChildStatus.SetInfo(Msg.Status.Info.LoaderBusy);
                            wait.Wait();
                            if (Analysis.IsStop) return false;
                        }
                    }

                    #endregion Loader

                    // Closes the furnace if open and waits until it reports closed; a stop returns
                    // false.
                    if (Furnace.IsOpened(true)) Furnace.Use(false, false);
                    while (Furnace.IsOpened(true))
                    {
                        wait.Wait();
                        if (Analysis.IsStop) return false;
                    }
                }

                // Holds until the state window reports the flow as OK.
                ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
                while (!ChildState.IsFlowOk)
                {
                    wait.Wait();
                    if (Analysis.IsStop) return false;
                }

                #region Beep
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                // Resistance mode beeps here only when the baseline is not yet stable, to signal
                // the wait that follows.
                if (!_furnaceInduction && configResistance.AnalysisStartBeep && !ChildBaseLineOld.IsStable)
                    Beep.Play(true, configResistance.BeepWav);
                #endregion Beep

                #region Prepurging

                ChildStatus.SetStatus(Msg.Status.Prepurge, false);
                if (_furnaceInduction && Profile.Instance.ChildAnalysisPrepurge && configInduction.AnalysisPrepurging > 0)
                {
                    // Sleeps 500 ms AnalysisPrepurging*2 times, so a setting of 10 waits about 10
                    // s, checking for a stop after each step.
                    for (int i = 0; i < configInduction.AnalysisPrepurging * 2; i++)
                    {
                        Thread.Sleep(500);
                        if (Analysis.IsStop) return false;
                    }
                }

                #endregion Prepurging

                #region Stabilizing
                ChildStatus.SetStatus(Msg.Status.Baseline, false);
                while (!ChildBaseLineOld.IsStable)
                {
                    wait.Wait();
                    if (Analysis.IsStop) return false;
                }
                // The baseline is frozen now unless an induction integration delay is set; in that
                // case it is frozen when Ticks reaches the delay, inside the loop.
                if (!_furnaceInduction || configInduction.IntegrationDelay <= 0)
                    ChildBaseLineOld.Stop();
                #endregion Stabilizing

                #region Beep

                // Second resistance beep, just before sampling, again governed by
                // AnalysisStartBeep.
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (!_furnaceInduction && configResistance.AnalysisStartBeep)
                    Beep.Play(false, configResistance.BeepWav);

                #endregion Beep

                #region Analysis

                // One growing sample list per channel, pre-sized to TimeMinArray[i]*2 entries.
                ArrayList[] list = new ArrayList[Channel.Instance.Count];
                for (int i = 0; i < Channel.Instance.Count; i++) list[i] = new ArrayList(config.TimeMinArray[i] * 2);
                var blob = BLOB.Create();
                blob.FurnaceInduction = _furnaceInduction;
                blob.SampleID = sampleId;
                blob.SampleWeight = sampleWeight;
                blob.TimeMax = config.TimeMax;
                blob.Ticks = 0;
                blob.Application = config.Name;
                blob.Pressure = ChildState.AtmosphericPressure;
                for (int i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
                // A channel is recorded only if the instrument has it and the configuration
                // enables it.
                if (Channel.Instance.IsChannel(0) && config.Channel1) blob.Channels[0] = true;
                if (Channel.Instance.IsChannel(1) && config.Channel2) blob.Channels[1] = true;
                if (Channel.Instance.IsChannel(2) && config.Channel3) blob.Channels[2] = true;
                if (Channel.Instance.IsChannel(3) && config.Channel4) blob.Channels[3] = true;
                // Comparator settings and cloned factors are stored with the record, so later
                // config edits do not change how its result was produced.
                blob.Comporator = config.ComporatorArray;
                for (int i = 0; i < Channel.Instance.Count; i++) blob.Factors[i] = (Factor)config.Factors[i].Clone();

                // Configured times are in seconds and ticks are half seconds, so each is doubled;
                // for example TimeChamber 1 gives 2.
                var timeChamber = configInduction.TimeChamber * 2;
                // The lance time counts from the end of the chamber time: TimeChamber 1 and
                // TimeLance 1 give 4, so its output changes on tick 5.
                var timeLance = configInduction.TimeLance * 2 + timeChamber;
                // These induction timings are computed in resistance mode too, but they are only
                // used inside the induction branch of the loop.
                var timeGenerator = configInduction.TimeGenerator * 2;
                // IntegrationDelay 4 gives 8 ticks: ticks 0 to 7 collect nothing, and tick 8
                // freezes the baseline and starts sampling.
                var timeDelay = configInduction.IntegrationDelay * 2;

                Comparator cmp = new Comparator(config);

                var message = String.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n", Msg.Status.Info.SampleId, sampleId, Msg.Status.Info.SampleWeight, sampleWeight, Msg.Status.Info.Channels,
                    blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");

                // Induction runs start by switching on output bits 0xa2.
                if (_furnaceInduction) PelbenorCom.SetOut(0xa2, 0x00);
                if (_furnaceInduction && timeDelay > 0)
                    ChildStatus.SetStatus(Msg.Status.IntegrationDelay, false);
                else
                    ChildStatus.SetStatus(Msg.Status.Analysis, false);

                // Resets both poll counters so timing after the run starts from zero.
                _flowTime = 0;
                _coilTime = 0;
                // Loops once per ComWait tick until a stop or the comparator ends the run; Ticks
                // keeps the last tick reached.
                for (blob.Ticks = 0; true; blob.Ticks++)
                {
                    // A timed-out wait is only logged; the tick still counts and sampling
                    // continues.
                    if (!wait.Wait()) App.DumpError(null, "Analysis error - timeout");
                    if (Analysis.IsStop) { break; }
                    if (_furnaceInduction)
                    {
                        // Setting a limit to int.MaxValue after it fires makes each output change
                        // happen once; with the chamber limit 2, this fires on tick 3.
                        if (blob.Ticks > timeChamber) { PelbenorCom.SetOut(0x100, 0x8); timeChamber = int.MaxValue; }
                        if (blob.Ticks > timeLance) { PelbenorCom.SetOut(0x000, 0x40); timeLance = int.MaxValue; }
                        // A generator time of 0 is skipped by the first check.
                        if (timeGenerator > 0 && blob.Ticks > timeGenerator) { PelbenorCom.SetOut(0x000, 0x2); timeGenerator = int.MaxValue; }
                        if (blob.Ticks < timeDelay) continue;
                        // The baseline averages are read again at the end of the delay, replacing
                        // those taken before the loop.
                        if (blob.Ticks == timeDelay)
                        {
                            ChildStatus.SetStatus(Msg.Status.Analysis, false);
                            ChildBaseLineOld.Stop();
                            for (var i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
                        }
                    }
                    // Channels the comparator has already stopped receive no more samples.
                    for (var i = 0; i < Channel.Instance.Count; i++)
                        if (blob.Channels[i] && !cmp.IsStopped[i])
                        {
                            // New IR mode scales the drop below the baseline: with average 100,
                            // ADC 90 and factor 20 it gives 10*20/(20-8+100) ≈ 1.786. Old mode
                            // takes ADC minus average, so ADC 1200 over average 1000 gives 200.
                            var value = Profile.Instance.NewIR
                                ? (blob.Averages[i] - PelbenorCom.Adc[i]) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i])
                                : PelbenorCom.Adc[i] - blob.Averages[i];
                            list[i].Add(value);
                            // The whole list is copied into blob.Data each tick so the graph and
                            // EndCheck always see every sample so far.
                            blob.Data[i] = (double[])list[i].ToArray(typeof(double));
                        }
                    ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10);
                    if (cmp.EndCheck(blob, config, false)) break;

                    // Shows elapsed seconds (Ticks/2) against TimeMax under the sample, weight and
                    // channel header.
                    var status = String.Format("{0}{1}: {2}/{3}", message, Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
                    ChildStatus.SetInfo(status);
                }
                // Clears the live info text once the loop ends.
                ChildStatus.SetInfo(null);

                #endregion Analysis

                #region Postwaiting
                ChildStatus.SetStatus(Msg.Status.Postwaiting, false);
                if (_furnaceInduction && Profile.Instance.ChildAnalysisPostwaiting && configInduction.AnalysisPostwaiting > 0)
                {
                    // Postwait switches on bits 0x68 and off bits 0x102; a stop only cuts the wait
                    // short, so the cleanup and result saving below still run.
                    PelbenorCom.SetOut(0x68, 0x102);
                    for (int i = 0; i < configInduction.AnalysisPostwaiting * 2; i++)
                    {
                        Thread.Sleep(500);
                        if (Analysis.IsStop) break;
                    }
                }
                // Induction runs end by switching on 0x40 and off 0x2, whether or not a postwait
                // ran.
                if (_furnaceInduction) PelbenorCom.SetOut(0x40, 0x2);
                ChildStatus.SetStatus(null, false);
                if (_furnaceInduction && configInduction.FurnaceOpen) Furnace.Use(true, false);
                #endregion Postwaiting

                // A stop that is not an abort still computes and saves the partial result; only an
                // abort discards it.
                if (!Analysis.IsAbort)
                {
                    // Results come from the decoded data through each channel's cloned factor,
                    // with the sample weight and the pressure recorded at setup.
                    double[][] dataArray = Common.DecodeForCalculation(blob.Data);
                    for (int i = 0; i < Channel.Instance.Count; i++)
                        blob.Results[i] = blob.Factors[i].CalculateResult(dataArray[i], blob.SampleWeight, blob.Pressure);
                    ResultAdd(blob);
                    ChildStatus.SetResults(blob, new FormatResult(), 'C', 'S', ' ', ' ');
                }

                #region Beep

                // Final beep in resistance mode only, governed by AnalysisStopBeep.
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (!_furnaceInduction && configResistance.AnalysisStopBeep) Beep.Play(false, configResistance.BeepWav);

                #endregion Beep
            }
            return true;
        }

        #endregion Measurement

        #region DataBase

        /// <summary>
        /// Defines the results table; the columns written by UpdateRow must exist here with the
        /// same names and conditions.
        /// </summary>
        public override void DataInit()
        {
            _results = new DataTable();
            DataColumn column;

            column = _results.Columns.Add("id", typeof(DateTime));
            column.Caption = Msg.Column.DateTime;
            // The id column is the primary key, which Rows.Find(id) in EditMoisture and GetBLOB
            // relies on.
            _results.PrimaryKey = new[] { column };
            column.ExtendedProperties.Add("Formatter", new FormatId());

            // The serialized BLOB is kept hidden and every other column is derived from it in
            // UpdateRow.
            column = _results.Columns.Add("blob", typeof(byte[]));
            column.ColumnMapping = MappingType.Hidden;

            column = _results.Columns.Add("sample", typeof(string));
            column.Caption = Msg.Column.SampleId;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            // C and S columns exist only for elements the channel setup measures, matching the
            // guards in UpdateRow and the report code.
            if (Channel.Instance.IsElement('C'))
            {
                column = _results.Columns.Add("c", typeof(double));
                column.Caption = Msg.Column.Carbon;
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

            // One result column and one area column per channel, named by Extension.AddIndex with
            // the channel index.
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

            column = _results.Columns.Add("moisture", typeof(double));
            column.Caption = Msg.Column.Moisture;
            column.ExtendedProperties.Add("ColumnAdjustable", null);
            column.ExtendedProperties.Add("Formatter", new FormatResult());

            // The default view is sorted by id because DataView.Find searches on the sort key, and
            // GetSampleDescription and GetReportItem use it.
            _results.DefaultView.Sort = String.Format("{0} ASC", "id");
        }

        #endregion DataBase

        #region DataChanged

        /// <summary>
        /// Loads the graph for the selected ids and builds the info lines: per-channel details for
        /// power users and C/S statistics when more than one id is selected. A null selection shows
        /// an empty graph and returns null.
        /// </summary>
        public override string[] CurrentChanged(DateTime[] ids)
        {
            if (ids != null)
            {
                // The first id supplies the detailed channel info and the starting TimeMax.
                var blob = GetBLOB(ids[0]);
                // Four graph slots per selected sample: sample i fills slots i*4 to i*4+3, and
                // samples without data leave theirs null.
                double[][] dataArray = new double[ids.Length * 4][];
                var timeMax = blob.TimeMax;
                for (int i = 0; i < ids.Length; i++)
                {
                    var blob2 = GetBLOB(ids[i]);
                    if (blob2.Data != null)
                    {
                        for (int j = 0; j < blob2.Data.Length; j++)
                            dataArray[i * 4 + j] = blob2.Data[j];
                    }
                    // The graph's time axis spans the longest TimeMax among the selected samples.
                    if (blob2.TimeMax > timeMax) timeMax = blob2.TimeMax;
                }
                ChildGraph.LoadGraph(dataArray, ids, timeMax, 10);

                var array = new ArrayList();
                var format = new FormatResult();

                if (App.UserLevel > (int)UserType.CommonUser)
                {
                    array.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
                    for (int i = 0; i < Channel.Instance.Count; i++)
                    {
                        String temp = String.Format("- {0}: ", i);
                        // Disabled channels are marked with "* ", and the sample count is added
                        // when data exists.
                        if (!blob.Channels[i]) temp += "* ";
                        if (blob.Data[i] != null) temp += String.Format("[{0}]", blob.Data[i].Length);
                        array.Add(temp);

                        // First line: the stored result with unit correction, followed by the raw
                        // stored value.
                        var value = blob.Results[i];
                        value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), value, false);
                        array.Add(String.Format("{0} ({1})", FormatResult.Format(value), blob.Results[i].ToString(App.NumberFormat)));

                        // Second line: the result recalculated with the current configuration's
                        // factor for the detected furnace, moisture-corrected, then
                        // unit-corrected.
                        value = GetConfig().Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure) * 100.0 / (100.0 - GetMoisture(ids[0]));
                        value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), value, false);
                        array.Add(String.Format("{0} ({1})", FormatResult.Format(value), value.ToString(App.NumberFormat)));
                    }
                }

                // Statistics need at least two selected samples.
                if (ids != null && ids.Length > 1)
                {
                    var tempC = new ArrayList();
                    var tempS = new ArrayList();
                    foreach (var id in ids)
                    {
                        blob = GetBLOB(id);
                        double tempResult = Common.GetResult('C', blob, false) * 100.0 / (100.0 - GetMoisture(id));
                        // Results of 1000 or more are left out of the statistics, the same limit
                        // the report uses to turn values into NaN.
                        if (tempResult < 1000) tempC.Add(tempResult);
                        tempResult = Common.GetResult('S', blob, false) * 100.0 / (100.0 - GetMoisture(id));
                        if (tempResult < 1000) tempS.Add(tempResult);
                    }
                    // For C values 0.50 and 0.52 the average is 0.51; the relative deviation
                    // printed below is deviation*100/average.
                    var average = App.CalculateAverage((double[])tempC.ToArray(typeof(double)));
                    var deviation = App.CalculateDeviation((double[])tempC.ToArray(typeof(double)));
                    // A NaN deviation skips the whole C block, including its heading.
                    if(!Double.IsNaN(deviation))
                    {
                        array.Add(null);
                        array.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
                        array.Add(average.ToString("F5"));
                        array.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
                    }
                    average = App.CalculateAverage((double[])tempS.ToArray(typeof(double)));
                    deviation = App.CalculateDeviation((double[])tempS.ToArray(typeof(double)));
                    if (!Double.IsNaN(deviation))
                    {
                        array.Add(null);
                        array.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
                        array.Add(average.ToString("F5"));
                        array.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
                    }
                }

                return (string[])array.ToArray(typeof(string));
            }
            // With no selection the graph is cleared and scaled to the current configuration's
            // TimeMax.
            ChildGraph.LoadGraph(null, null, GetConfig().TimeMax, 10);
            return null;
        }

        /// <summary>
        /// Builds "sample (c) (s)" text from the row's displayed values, including only the
        /// elements that have columns.
        /// </summary>
        public override String GetSampleDescription(DateTime id)
        {
            var row = _results.DefaultView[_results.DefaultView.Find(id)];
            var result = row["sample"].ToString();
            if (Channel.Instance.IsElement('C')) result += String.Format(" ({0})", FormatResult.Format(row["c"]));
            if (Channel.Instance.IsElement('S')) result += String.Format(" ({0})", FormatResult.Format(row["s"]));
            return result;
        }

        #endregion DataChanged

        #region Report

        /// <summary>
        /// Lists the report fields, which must come in the same order as the sub-items
        /// GetReportItem produces. Per-channel and moisture fields are hidden by default, and the
        /// numeric ones take part in statistics.
        /// </summary>
        public override ChildReport.FieldInfo[] GetReportFields()
        {
            var array = new ArrayList();
            ChildReport.FieldInfo field;

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.DateTime;
            array.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.SampleId;
            array.Add(field);

            if (Channel.Instance.IsElement('C'))
            {
                field = new ChildReport.FieldInfo();
                field.Name = Msg.Column.Carbon;
                field.Statistic = true;
                array.Add(field);
            }
            if (Channel.Instance.IsElement('S'))
            {
                field = new ChildReport.FieldInfo();
                field.Name = Msg.Column.Sulphur;
                field.Statistic = true;
                array.Add(field);
            }

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Channels;
            array.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Weight;
            array.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Time;
            array.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Application;
            array.Add(field);

            // Each per-channel group walks channels 0 to 3 and keeps only those the instrument
            // has, just as GetReportItem does.
            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    field.Statistic = true;
                    field.Display = false;
                    array.Add(field);
                }
            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    field.Statistic = true;
                    field.Display = false;
                    array.Add(field);
                }
            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    field.Statistic = true;
                    field.Display = false;
                    array.Add(field);
                }
            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Area, i);
                    field.Statistic = true;
                    field.Display = false;
                    array.Add(field);
                }

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Moisture;
            field.Statistic = true;
            field.Display = false;
            array.Add(field);

            return (ChildReport.FieldInfo[])array.ToArray(typeof(ChildReport.FieldInfo));
        }

        /// <summary>
        /// Builds one report line for an id, in the same order as GetReportFields, from the sorted
        /// row and its BLOB.
        /// </summary>
        public override ChildReport.ItemInfo GetReportItem(DateTime id)
        {
            var row = _results.DefaultView[_results.DefaultView.Find(id)];
            var blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));

            var data = Common.DecodeForCalculation(blob.Data);
            var array = new ArrayList();
            ChildReport.SubItemInfo item;

            item = new ChildReport.SubItemInfo();
            item.Name = Msg.Column.DateTime;
            item.Text = FormatId.Format(id);
            item.Value = id;
            array.Add(item);

            item = new ChildReport.SubItemInfo();
            item.Name = Msg.Column.SampleId;
            item.Text = blob.SampleID.ToString();
            array.Add(item);

            if (Channel.Instance.IsElement('C'))
            {
                item = new ChildReport.SubItemInfo();
                item.Name = Msg.Column.Carbon;
                item.Value = row["c"];
                item.Text = FormatResult.Format(item.Value);
                // The text keeps the formatted value, but a value of 1000 or more becomes NaN in
                // Value so report statistics ignore it.
                if ((double)item.Value >= 1000.0) item.Value = Double.NaN;
                array.Add(item);
            }
            if (Channel.Instance.IsElement('S'))
            {
                item = new ChildReport.SubItemInfo();
                item.Name = Msg.Column.Sulphur;
                item.Value = row["s"];
                item.Text = FormatResult.Format(item.Value);
                if ((double)item.Value >= 1000.0) item.Value = Double.NaN;
                array.Add(item);
            }

            item = new ChildReport.SubItemInfo();
            item.Name = Msg.Column.Channels;
            item.Text = row["channels"].ToString();
            array.Add(item);

            item = new ChildReport.SubItemInfo();
            item.Name = Msg.Column.Weight;
            item.Text = FormatWeight.Format(row["weight"]);
            array.Add(item);

            item = new ChildReport.SubItemInfo();
            item.Name = Msg.Column.Time;
            item.Text = row["time"].ToString();
            array.Add(item);

            item = new ChildReport.SubItemInfo();
            item.Name = Msg.Column.Application;
            item.Text = row["application"].ToString();
            array.Add(item);

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    item = new ChildReport.SubItemInfo();
                    item.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    item.Value = blob.Results[i];
                    item.Text = FormatResult.Format(item.Value);
                    if ((double)item.Value >= 1000.0) item.Value = Double.NaN;
                    array.Add(item);
                }
            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    item = new ChildReport.SubItemInfo();
                    item.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    // Recalculated with the current configuration of the detected furnace mode,
                    // then unit-corrected, with no moisture correction.
                    item.Value = GetConfig().Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
                    item.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)item.Value, false);
                    item.Text = FormatResult.Format(item.Value);
                    if ((double)item.Value >= 1000.0) item.Value = Double.NaN;
                    array.Add(item);
                }
            // The calibration values come from the factors cloned into the BLOB at measurement
            // time.
            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    item = new ChildReport.SubItemInfo();
                    item.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    item.Value = blob.Factors[i].Calibration;
                    item.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
                    array.Add(item);
                }
            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    item = new ChildReport.SubItemInfo();
                    item.Name = Extension.AddIndex(Msg.Column.Area, i);
                    // Area is the raw signal with only linearity applied, as in UpdateRow, but
                    // without the moisture correction used there.
                    item.Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
                    item.Text = ((double)item.Value).ToString(App.NumberFormat);
                    array.Add(item);
                }

            item = new ChildReport.SubItemInfo();
            item.Name = Msg.Column.Moisture;
            // Moisture is taken from the row, which UpdateRow filled from the moisture table.
            item.Value = row["moisture"];
            item.Text = FormatResult.Format(row["moisture"]);
            array.Add(item);

            var info = new ChildReport.ItemInfo();
            // The SubItemInfo array becomes the item's Index, one entry per field.
            info.Index = array.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];

            return info;
        }

        #endregion Report

        #region LIMS

        /// <summary>
        /// Builds the LIMS record for a result: furnace mode, per-channel fractions, and
        /// moisture-corrected C and S with derived co2, so3 and so4 values.
        /// </summary>
        public override LimsData LimsExport(DateTime id)
        {
            // GetBLOB returns null on failure, and this method then uses the record without
            // checking.
            var blob = GetBLOB(id) as BLOB;
            var data = new LimsData();

            // The furnace mode is sent as the bool's text, "True" or "False".
            data.AddCustomResult("induction", blob.FurnaceInduction.ToString());

            // Each present channel exports its five fractions; entries never filled keep the NaN
            // from the BLOB constructor.
            if (Channel.Instance.IsChannel(0))
            {
                data.AddResult(LimsData.Element.f11, blob.Fractions[0][0]);
                data.AddResult(LimsData.Element.f12, blob.Fractions[0][1]);
                data.AddResult(LimsData.Element.f13, blob.Fractions[0][2]);
                data.AddResult(LimsData.Element.f14, blob.Fractions[0][3]);
                data.AddResult(LimsData.Element.f15, blob.Fractions[0][4]);
            }
            if (Channel.Instance.IsChannel(1))
            {
                data.AddResult(LimsData.Element.f21, blob.Fractions[1][0]);
                data.AddResult(LimsData.Element.f22, blob.Fractions[1][1]);
                data.AddResult(LimsData.Element.f23, blob.Fractions[1][2]);
                data.AddResult(LimsData.Element.f24, blob.Fractions[1][3]);
                data.AddResult(LimsData.Element.f25, blob.Fractions[1][4]);
            }
            if (Channel.Instance.IsChannel(2))
            {
                data.AddResult(LimsData.Element.f31, blob.Fractions[2][0]);
                data.AddResult(LimsData.Element.f32, blob.Fractions[2][1]);
                data.AddResult(LimsData.Element.f33, blob.Fractions[2][2]);
                data.AddResult(LimsData.Element.f34, blob.Fractions[2][3]);
                data.AddResult(LimsData.Element.f35, blob.Fractions[2][4]);
            }
            if (Channel.Instance.IsChannel(3))
            {
                data.AddResult(LimsData.Element.f41, blob.Fractions[3][0]);
                data.AddResult(LimsData.Element.f42, blob.Fractions[3][1]);
                data.AddResult(LimsData.Element.f43, blob.Fractions[3][2]);
                data.AddResult(LimsData.Element.f44, blob.Fractions[3][3]);
                data.AddResult(LimsData.Element.f45, blob.Fractions[3][4]);
            }

            double moisture = GetMoisture(id);
            if (Channel.Instance.IsElement('C'))
            {
                // Uses GetResult with true here, where the table and report use false, then
                // applies the same 100/(100-moisture) correction.
                double result = Common.GetResult('C', blob, true) * 100.0 / (100.0 - moisture);
                data.AddResult(LimsData.Element.c, result);
                // co2 is C times 3.664; for C 0.5 it is 1.832.
                double result2 = result * 3.664;
                data.AddResult(LimsData.Element.co2, result2);
            }
            if (Channel.Instance.IsElement('S'))
            {
                double result = Common.GetResult('S', blob, true) * 100.0 / (100.0 - moisture);
                data.AddResult(LimsData.Element.s, result);
                // so3 is S times 2.497 and so4 is S times 2.996; for S 0.02 these are 0.04994 and
                // 0.05992.
                double result2 = result * 2.497;
                data.AddResult(LimsData.Element.so3, result2);
                double result3 = result * 2.996;
                data.AddResult(LimsData.Element.so4, result3);
            }

            return data;
        }

        #endregion LIMS
    }
}
