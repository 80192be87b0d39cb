/*
 * Drives one analyzer model. The nested Config holds its settings, and the outer class reacts to
 * hardware status, runs a measurement, and stores, shows, reports and exports results. Each
 * PelbenorCom status update switches digital outputs for gas saving, carrier pressure loss and
 * furnace water cooling, sharing the _flowTime, _noPressure and _waterTime counters with
 * EnableFlow and AnalysisStart. AnalysisStart waits until the instrument is ready, samples the ADC
 * channels every tick into a BLOB, computes per-channel results and passes the BLOB to ResultAdd.
 * Results sit serialized in the "blob" column of the _results table built by DataInit, and the
 * row, graph, report and export methods deserialize them to derive what they show.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Drawing.Design;
using System.ComponentModel;

namespace Pelbenor
{
    /// <summary>
    /// Device class for this model. Its overrides are called by DeviceBase and the child windows,
    /// and all of them read the single _config instance that GetConfig, SetConfig or CreateProfile
    /// puts in place.
    /// </summary>
    public class SC802 : DeviceBase
    {
        /// <summary>
        /// Editable settings for this device. Almost every setter calls OnChanged, so a change is
        /// signalled even when the stored value is clamped. Each field initializer below repeats
        /// the value in the matching Default attribute.
        /// </summary>
        public class Config : ConfigBase, Common.IGasCalibration, Common.IDevice,
            Common.ISurfaceSpecial, Common.IHeater, Common.IHeaterFraction
        {
            [Category("UI")]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(5.0)]
            public double MinimumSurface
            {
                get { return _minimumSurface; }
                set
                {
                    // Negative input is stored as 0, so -3 becomes 0, while 2.5 is kept unchanged.
                    _minimumSurface = value;
                    if (_minimumSurface < 0) _minimumSurface = 0;
                    OnChanged();
                }
            }

            [Category("Analysis")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true)]
            public bool AnalysisStartBeep
            {
                get { return _analysisStartBeep; }
                set
                {
                    _analysisStartBeep = value;
                    OnChanged();
                }
            }

            [Category("Analysis")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true)]
            public bool AnalysisStopBeep
            {
                get { return _analysisStopBeep; }
                set
                {
                    _analysisStopBeep = value;
                    OnChanged();
                }
            }

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(45.0)]
            public double DeviceIRTMin
            {
                get { return _deviceIRTMin; }
                set
                {
                    _deviceIRTMin = value;
                    OnChanged();
                }
            }

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(60.0)]
            public double DeviceIRTMax
            {
                get { return _deviceIRTMax; }
                set
                {
                    _deviceIRTMax = value;
                    OnChanged();
                }
            }

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(15.0)]
            public double DeviceNormalFlow
            {
                get { return _deviceNormalFlow; }
                set
                {
                    _deviceNormalFlow = value;
                    OnChanged();
                }
            }

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(5.4545)]
            public double DevicePumpValveK
            {
                get { return _devicePumpValveK; }
                set
                {
                    _devicePumpValveK = value;
                    OnChanged();
                }
            }

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(0.0)]
            public double DevicePumpValveB
            {
                get { return _devicePumpValveB; }
                set
                {
                    _devicePumpValveB = value;
                    OnChanged();
                }
            }

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(6.0)]
            public double DevicePumpValveMin
            {
                get { return _devicePumpValveMin; }
                set
                {
                    _devicePumpValveMin = value;
                    OnChanged();
                }
            }

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(18.0)]
            public double DevicePumpValveMax
            {
                get { return _devicePumpValveMax; }
                set
                {
                    _devicePumpValveMax = value;
                    OnChanged();
                }
            }

            [Category("Heater")]
            [TypeConverter(typeof(ConverterInt))]
            [Default(0)]
            public int HeaterSetpoint
            {
                get { return _heaterSetpoint; }
                set
                {
                    // Clamped to the range 0..1000. For example, 1200 is stored as 1000 and -10 is
                    // stored as 0.
                    _heaterSetpoint = value;
                    if (_heaterSetpoint < 0) _heaterSetpoint = 0;
                    if (_heaterSetpoint > 1000) _heaterSetpoint = 1000;
                    OnChanged();
                }
            }

            [Category("Heater")]
            [Admin]
            [Default(50)]
            public int HeaterStabilityDeviation
            {
                get { return _heaterStabilityDeviation; }
                set
                {
                    // Has a floor but no ceiling. A value of 3 is stored as 5, and 80 is stored as
                    // 80.
                    _heaterStabilityDeviation = value;
                    if (_heaterStabilityDeviation < 5) _heaterStabilityDeviation = 5;
                    OnChanged();
                }
            }

            [Category("Heater")]
            [Editor(typeof(EditorHeaterPID), typeof(UITypeEditor))]
            [TypeConverter(typeof(ConverterArray))]
            [Admin]
            public HeaterPID[] HeaterPID
            {
                get { return _heaterPID; }
                set
                {
                    _heaterPID = value;
                    OnChanged();
                }
            }

            [Category("Heater")]
            [Admin]
            [TypeConverter(typeof(ConverterInt))]
            [IRF(true)]
            [Default(150)]
            public int WaterCoolingThreshold
            {
                get { return _waterCoolingThreshold; }
                set
                {
                    _waterCoolingThreshold = value;
                    OnChanged();
                }
            }

            [Category("Heater")]
            [TypeConverter(typeof(ConverterIntTime))]
            [IRF(true)]
            [Default(3600)]
            public int HeaterIRFDuration
            {
                get { return _heaterIRFDuration; }
                set
                {
                    _heaterIRFDuration = value;
                    OnChanged();
                }
            }

            [Category("Heater")]
            [Editor(typeof(EditorHeaterFractions), typeof(UITypeEditor))]
            [TypeConverter(typeof(ConverterArray))]
            public HeaterFraction[] HeaterFraction
            {
                get { return _heaterFraction; }
                set
                {
                    _heaterFraction = value;
                    OnChanged();
                }
            }

            [Category("Misc")]
            [TypeConverter(typeof(ConverterDouble))]
            [Admin]
            [Default(100.0)]
            public double BlankSurface
            {
                get { return _blankSurface; }
                set
                {
                    // Unlike the other setters, this one only signals OnChanged when the value
                    // actually differs.
                    if (_blankSurface != value)
                    {
                        _blankSurface = value;
                        OnChanged();
                    }
                }
            }

            [Category("Misc")]
            [TypeConverter(typeof(ConverterBoolWav))]
            [Default(true)]
            public bool BeepWav
            {
                get { return _beepWav; }
                set
                {
                    _beepWav = value;
                    OnChanged();
                }
            }

            [Category("Units")]
            [TypeConverter(typeof(ConverterEnumX))]
            [Default(UnitXEnum.AreaMgDm2)]
            public UnitXEnum UnitX
            {
                get { return _unitX; }
                set
                {
                    // Besides signalling OnChanged, this switches the current device to the new
                    // unit. Rows, hidden values and the analysis window's surface or weight fields
                    // all depend on Units.IsUnitXSurface.
                    _unitX = value;
                    OnChanged();
                    Devices.Current.ChangeUnits();
                }
            }

            [Category("Valves")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Admin]
            [Default(5)]
            public int GasT1
            {
                get { return _gasT1; }
                set
                {
                    _gasT1 = value;
                    OnChanged();
                }
            }

            [Category("Valves")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Admin]
            [Default(3)]
            public int GasT2
            {
                get { return _gasT2; }
                set
                {
                    _gasT2 = value;
                    OnChanged();
                }
            }

            /// <summary>
            /// Initial values match the Default attributes on the properties above. The two array
            /// settings start as null.
            /// </summary>
            private double _minimumSurface = 5;
            private bool _analysisStartBeep = true;
            private bool _analysisStopBeep = true;
            private double _deviceIRTMin = 45;
            private double _deviceIRTMax = 60;
            private double _deviceNormalFlow = 15;
            private double _devicePumpValveK = 5.4545;
            private double _devicePumpValveB = 0;
            private double _devicePumpValveMin = 6;
            private double _devicePumpValveMax = 18;
            private int _heaterSetpoint = 0;
            private int _heaterStabilityDeviation = 50;
            private HeaterPID[] _heaterPID = null;
            private int _waterCoolingThreshold = 150;
            private int _heaterIRFDuration = 3600;
            private HeaterFraction[] _heaterFraction = null;
            private double _blankSurface = 100;
            private bool _beepWav = true;
            private UnitXEnum _unitX = UnitXEnum.AreaMgDm2;
            private int _gasT1 = 5;
            private int _gasT2 = 3;

            public Config()
            {
                // Registers a default for a setting defined in ConfigBase. CreateProfile also
                // assigns the same value directly.
                SetDefault("BaseLineOldDeviation", 5);
            }
        }
        /// <summary>
        /// Active settings. It is null until GetConfig, SetConfig or CreateProfile assigns it, and
        /// every method below except GetBLOB reads it without a null check.
        /// </summary>
        private Config _config = null;
        /// <summary>
        /// Counts status updates since the last EnableFlow. It is compared against twice TimeFlow
        /// to decide when to enter gas saving.
        /// </summary>
        private int _flowTime = 0;
        /// <summary>
        /// Starts true, so the first status update that finds the pressure input clear raises
        /// output bits 13 and 22. AnalysisStart also waits until this is false.
        /// </summary>
        private bool _noPressure = true;
        /// <summary>
        /// Counts consecutive status updates with the furnace above WaterCoolingThreshold. It is
        /// reset to zero once the temperature falls back to the threshold or below.
        /// </summary>
        private int _waterTime = 0;

        #region Hooks

        /// <summary>
        /// Handler for PelbenorCom.StatusUpdatedUnsafe, subscribed in Init. In the calls here,
        /// SetOut's first mask lists output bits to raise and the second lists bits to clear, as
        /// the paired tests of DigitalOutputs show.
        /// </summary>
        private void PelbenorCom_StatusUpdatedUnsafe()
        {
            // Post-increment compares the old count. With TimeFlow 60, the test first passes on
            // the update where the counter already holds 121, that is, the 122nd update after
            // EnableFlow. A TimeFlow of 0 or less disables gas saving.
            if (!Analysis.IsRunning && _config.TimeFlow > 0 && _flowTime++ > _config.TimeFlow * 2)
            {
                // Clears bits 13 and 22 only if either is still set. The GasSaving status is
                // therefore added once rather than on every later update.
                if ((PelbenorCom.DigitalOutputs & (1u << 13)) != 0 || (PelbenorCom.DigitalOutputs & (1u << 22)) != 0)
                {
                    ChildStatus.AddStatus(Msg.Status.GasSaving, true);
                    PelbenorCom.SetOut(0, (1u << 13) + (1u << 22));
                }
            }
            // Bit 0 of the digital inputs set means a pressure fault. Bit 22 is cleared whenever
            // bit 13 or 22 is up, and _noPressure makes the next good update raise both again.
            if ((PelbenorCom.DigitalInputs & (1u << 0)) != 0)
            {
                ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
                if ((PelbenorCom.DigitalOutputs & (1u << 13)) != 0 || (PelbenorCom.DigitalOutputs & (1u << 22)) != 0) PelbenorCom.SetOut(0, (1u << 22));
                _noPressure = true;
            }
            else
            {
                ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
                // Restores both flow bits only once after a fault (or at startup), not on every
                // update. A GasSaving shutdown is therefore left in place until EnableFlow.
                if (_noPressure)
                {
                    PelbenorCom.SetOut((1u << 13) + (1u << 22), 0);
                    _noPressure = false;
                }
            }
            if (Profile.Instance.IRFurnace)
            {
                // Cooling has hysteresis. With a threshold of 150, bit 4 is raised above 150 and
                // cleared only below 145, and between 145 and 150 it keeps its state.
                if (Heater.Temperature > _config.WaterCoolingThreshold)
                {
                    if ((PelbenorCom.DigitalOutputs & (1u << 4)) == 0)
                        PelbenorCom.SetOut(1u << 4, 0);
                    // The ADC flow check starts on the fifth consecutive hot update (counter
                    // values 0 to 3 fail the test). A reading below 3 interrupts any running
                    // analysis and drops the heater setpoint to 0.
                    if (_waterTime++ > 3 && PelbenorCom.Adc[PelbenorCom.AdcIRFWaterFlow] < 3)
                    {
                        if (Analysis.IsRunning)
                        {
                            ChildStatus.SetStatus(Msg.Status.Error.Terminated, true);
                            Analysis.Interrupt();
                        }
                        ChildStatus.AddStatus(Msg.Status.Error.WaterFlow, true);
                        // Writes the setpoint only while it is nonzero, so repeated faulty updates
                        // do not rewrite it.
                        if (Heater.Setpoint != 0) Heater.Setpoint = 0;
                    }
                }
                else
                {
                    _waterTime = 0;
                    if (Heater.Temperature < (_config.WaterCoolingThreshold - 5))
                        if ((PelbenorCom.DigitalOutputs & (1u << 4)) != 0)
                            PelbenorCom.SetOut(0, 1u << 4);
                }
            }

            // Runs after the output updates on every status update, whether or not an analysis is
            // running.
            Common.BaselineCheck();
        }

        /// <summary>
        /// Handler for PelbenorCom.EEPROMUpdated, subscribed in Init. It checks the EEPROM over the
        /// full 32-bit mask.
        /// </summary>
        private void PelbenorCom_EEPROMUpdated()
        {
            Common.CheckEEPROM(0, 0xFFFFFFFF);
        }

        /// <summary>
        /// Registered on Hook.Event and called once at the end of Init. It leaves gas saving and
        /// restarts the _flowTime count, unless ChildLoader reports the furnace off.
        /// </summary>
        private void EnableFlow()
        {
            if (!ChildLoader.IsFurnaceOff)
            {
                ChildStatus.DeleteStatus(Msg.Status.GasSaving);
                _flowTime = 0;
                // Raises bits 13 and 22 when either is down, but only while pressure is present.
                // During a pressure fault the status handler restores them later instead.
                if (!_noPressure && ((((PelbenorCom.DigitalOutputs & (1u << 13)) == 0) || ((PelbenorCom.DigitalOutputs & (1u << 22)) == 0)))) PelbenorCom.SetOut(((1u << 13) + (1u << 22)), 0);
            }
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// True when a result's recording mode conflicts with the current display unit: surface
        /// results while concentration is shown, or concentration results while surface is shown.
        /// BLOBs in Old mode never match either case, so they are always shown.
        /// </summary>
        private bool ShouldBeHidden(BLOB blob)
        {
            return (Units.IsUnitXSurface && blob.Mode == BLOB.ModeType.Concentration) ||
                (!Units.IsUnitXSurface && blob.Mode == BLOB.ModeType.Surface);
        }

        /// <summary>
        /// Fills the displayed columns of one _results row from its serialized BLOB. The column
        /// names must match those created in DataInit.
        /// </summary>
        protected override void UpdateRow(DataRow row)
        {
            BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));

            row["sample"] = blob.SampleID;
            // Hidden results get NaN for weight, X result and per-channel result, but fraction and
            // area values are still filled.
            row["weight"] = ShouldBeHidden(blob) ? double.NaN : blob.SampleWeight;
            // Ticks count half seconds, so 240 ticks are stored as 120.
            row["time"] = blob.Ticks / 2;
            row["c"] = ShouldBeHidden(blob) ? double.NaN : Common.GetResult('X', blob);
            row["application"] = blob.Application;

            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                // Five fraction columns per channel, named "fraction" plus channel index plus
                // fraction index. Channel 1, fraction 3 is "fraction12".
                for (int j = 0; j < 5; j++) row["fraction" + i.ToString() + j.ToString()] =
                    Units.ApplyCorrection(Channel.Instance.ChannelElement(i), blob.Fractions[i][j]);
            }

            double[][] transformed = Common.DecodeForCalculation(blob.Data);
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                // A disabled channel gives NaN for both result and area. The area is computed from
                // the decoded curve with the factor's linearity, regardless of the display unit.
                row[Extension.AddIndex("channel", i)] = (blob.Channels[i] && !ShouldBeHidden(blob)) ? blob.Results[i] : double.NaN;
                row[Extension.AddIndex("area", i)] = blob.Channels[i] ? Factor.CalculateResult(
                    transformed[i],
                    blob.Factors[i].Linearity) : double.NaN;
            }

            // The text form of the enabled-channel flags comes from Common.DecodeChannels.
            row["channels"] = Common.DecodeChannels(blob.Channels);
        }

        /// <summary>
        /// Looks up the row by primary key id. DataRowCollection.Find returns null for an unknown
        /// id, so indexing it throws, and the catch logs the id and returns null.
        /// </summary>
        public override BLOBBase GetBLOB(DateTime id)
        {
            try { return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB)); }
            catch (Exception ex) { App.DumpError(ex, "Can't SC802.GetBLOB for id = " + id); }
            return null;
        }

        /// <summary>
        /// Fails if the config files check fails, or if an online instrument's protocol is not
        /// version 2. On success online, all digital outputs are cleared before Init runs.
        /// </summary>
        public override bool StartupTest()
        {
            if (!Common.CheckConfigFiles(typeof(Config), null, null)) return false;

            if (!App.IsOfflineMode)
            {
                if (!PelbenorCom.IsVersion2)
                {
                    FormStartup.LogMessage(String.Format(
                        Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version),
                        FormStartup.StateUpdateMode.ErrorIcon);
                    return false;
                }

                PelbenorCom.DigitalOutputs = 0;
            }

            return true;
        }

        /// <summary>
        /// Creates every child window under the main form. Linearity and MP calibration are only
        /// created for users above CommonUser.
        /// </summary>
        public override void Init(FormMain parent, bool config)
        {
            ChildComTest childComTest = new ChildComTest();
            childComTest.MdiParent = parent;

            if (App.UserLevel > (int)UserType.CommonUser)
            {
                ChildLinearity childLinearity = new ChildLinearity();
                childLinearity.MdiParent = parent;

                ChildMPCalibration childMP = new ChildMPCalibration();
                childMP.MdiParent = parent;
            }

            ChildState childState = new ChildState();
            childState.MdiParent = parent;
            // Both ShowItems calls appear to take items to show first and items to hide second,
            // matching how ChangeUnits swaps Surface and Weight.
            ChildState.ShowItems(ChildState.Item.CHS502, ChildState.Item.None);

            ChildHeater childHeater = new ChildHeater();
            childHeater.MdiParent = parent;

            ChildBaseLineOld childBaseLineOld = new ChildBaseLineOld();
            childBaseLineOld.MdiParent = parent;

            ChildConfig childConfig = new ChildConfig();
            childConfig.MdiParent = parent;

            ChildGraph childGraph = new ChildGraph(10.0, false);
            childGraph.MdiParent = parent;

            ChildAnalysis childAnalysis = new ChildAnalysis();
            childAnalysis.MdiParent = parent;
            ChildAnalysis.ShowItems(ChildAnalysis.Item.Gas, ChildAnalysis.Item.None);
            // Shows either the surface field or the weight field depending on the current unit.
            // ChangeUnits repeats this switch when the unit changes.
            if (Units.IsUnitXSurface) ChildAnalysis.ShowItems(ChildAnalysis.Item.Surface, ChildAnalysis.Item.None);
            else ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.None);

            ChildDataBase childDataBase = new ChildDataBase();
            childDataBase.MdiParent = parent;

            ChildStatus childStatus = new ChildStatus();
            childStatus.MdiParent = parent;

            ChildReport childReport = new ChildReport();
            childReport.MdiParent = parent;

            ChildLoader childLoader = new ChildLoader(true);
            childLoader.MdiParent = parent;

            ChildCalibrate childCalibrate = new ChildCalibrate();
            childCalibrate.MdiParent = parent;

            // Hardware handlers are subscribed here, and each further call to Init adds another
            // subscription.
            PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
            PelbenorCom.EEPROMUpdated += PelbenorCom_EEPROMUpdated;

            Hook.Event += EnableFlow;

            // The EEPROM is only read when connected. EnableFlow then runs in both modes, so gas
            // flow is requested at startup unless the furnace is off.
            if (!App.IsOfflineMode) PelbenorCom.ReadEEPROM();
            EnableFlow();

            base.Init(parent, true);
        }

        /// <summary>
        /// Builds a fresh profile: linearity 5 on every channel and base calibration on channels 0
        /// and 1 only. It then calls Deinit and resets the graph and baseline colours.
        /// </summary>
        public override void CreateProfile()
        {
            _config = new Config();
            for (int i = 0; i < Channel.Instance.Count; i++) _config.Factors[i].Linearity = 5;
            _config.Factors[0].BaseCalibration = 0.0001;
            _config.Factors[1].BaseCalibration = 0.001;

            _config.BaseLineOldDeviation = 5;

            Deinit();

            ChildGraph.InitColors();
            ChildBaseLineOld.InitColors();
        }

        /// <summary>
        /// Creates a default Config on first access, so callers never get null from this method.
        /// </summary>
        public override ConfigBase GetConfig() { if (_config == null) _config = new Config(); return _config; }

        /// <summary>
        /// The cast requires the caller to pass this device's Config type; any other ConfigBase
        /// throws InvalidCastException.
        /// </summary>
        public override void SetConfig(ConfigBase config) { _config = (Config)config; base.SetConfig(config); }

        /// <summary>
        /// Runs one measurement. A sampleWeight of -1 selects gas analysis, which skips furnace
        /// heating and adds the gas valve sequence. It returns false only when stopped during the
        /// waiting phases, and returns true once the sampling loop has started, even if that loop
        /// ends by stop or abort.
        /// </summary>
        public override bool AnalysisStart(double sampleWeight, string sampleId)
        {
            using (ComWait wait = new ComWait())
            {
                // Works on a clone, so configuration edits made during the run do not change the
                // run.
                Config config = (Config)_config.Clone();
                bool isUnitXSurface = Units.IsUnitXSurface;
                // The -1 marker is tested again below through sampleWeight itself, at the start of
                // sampling and after the loop.
                bool isGasAnalysis = (sampleWeight == -1);
                ChildStatus.SetStatus(Msg.Status.Error.PowerSwitch3, false);
                // Each wait loop blocks until its condition holds, with Analysis.IsStop checked
                // after every wait.Wait(). The order is: power switch ADC at least 5, carrier
                // pressure present, flow OK, furnace stable, baseline stable.
                while (PelbenorCom.Adc[PelbenorCom.AdcPowerSwitchPosition3] < 5)
                {
                    wait.Wait();
                    if (Analysis.IsStop) return false;
                }
                while (_noPressure)
                {
                    wait.Wait();
                    if (Analysis.IsStop) return false;
                }
                ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
                while (!ChildState.IsFlowOk)
                {
                    wait.Wait();
                    if (Analysis.IsStop) return false;
                }

                if (!isGasAnalysis)
                {
                    // The setpoint is sent only with the IR furnace profile. Heater.IsStable is
                    // awaited in either case.
                    if (Profile.Instance.IRFurnace) Heater.Setpoint = config.HeaterSetpoint;
                    ChildStatus.SetStatus(Msg.Status.FurnaceTemperature, false);
                    while (!Heater.IsStable)
                    {
                        wait.Wait();
                        if (Analysis.IsStop) return false;
                    }
                }
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                // Beeps before the baseline wait only if the baseline is not already stable.
                if (config.AnalysisStartBeep && !ChildBaseLineOld.IsStable) Beep.Play(true, config.BeepWav);
                ChildStatus.SetStatus(Msg.Status.Baseline, false);
                while (!ChildBaseLineOld.IsStable)
                {
                    wait.Wait();
                    if (Analysis.IsStop) return false;
                }
                // Baseline tracking is stopped here. Its per-channel averages read below become
                // the zero reference for every sample of the run.
                ChildBaseLineOld.Stop();

                if (isGasAnalysis)
                {
                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
                    // Bits 18 and 19 are held for GasT1 seconds, as two 500 ms sleeps per second.
                    // GasT1 = 5 gives 10 sleeps. A stop clears both bits before returning.
                    PelbenorCom.SetOut((1u << 19) + (1u << 18), 0);
                    for (int i = 0; i < (config.GasT1 * 2); i++)
                    {
                        System.Threading.Thread.Sleep(500);
                        if (Analysis.IsStop)
                        {
                            PelbenorCom.SetOut(0, (1u << 19) + (1u << 18));
                            return false;
                        }
                    }

                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
                    // Only bit 18 is dropped, and bit 19 stays up for a further GasT2 seconds. A
                    // stop during this phase clears bit 19 alone, since 18 is already down.
                    PelbenorCom.SetOut(0, (1u << 18));
                    for (int i = 0; i < (config.GasT2 * 2); i++)
                    {
                        System.Threading.Thread.Sleep(500);
                        if (Analysis.IsStop)
                        {
                            PelbenorCom.SetOut(0, (1u << 19));
                            return false;
                        }
                    }
                    PelbenorCom.SetOut(0, (1u << 19));
                    System.Threading.Thread.Sleep(500);
                }

                ChildStatus.SetInfo(String.Format("{0}: {1}\n{2}: {3}", Msg.Status.Info.SampleId, sampleId,
                    isUnitXSurface ? Msg.Status.Info.Surface : Msg.Status.Info.SampleWeight, sampleWeight));
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (config.AnalysisStartBeep) Beep.Play(false, config.BeepWav);

                // The fraction program starts before sampling. HeaterFraction.Analysis and
                // EndCheck in the loop read its state.
                HeaterFraction.StartAnalysis(isGasAnalysis);

                Heater.IsFrozenI = true;

                ArrayList[] realdata = new ArrayList[Channel.Instance.Count];
                for (int i = 0; i < Channel.Instance.Count; i++)
                    realdata[i] = new ArrayList(config.TimeMinArray[i] * 2);

                BLOB blob = BLOB.Create();
                blob.Mode = isUnitXSurface ? BLOB.ModeType.Surface : BLOB.ModeType.Concentration;
                blob.SampleID = sampleId;
                // The entered value is divided by 100, so 250 is stored as 2.5. For gas runs,
                // SampleWeight is overwritten after the loop.
                blob.SampleWeight = sampleWeight / 100;
                blob.TimeMax = config.TimeMax;
                blob.Ticks = 0;
                blob.Application = config.Name;
                blob.Pressure = ChildState.AtmosphericPressure;
                for (int i = 0; i < Channel.Instance.Count; i++)
                    blob.Averages[i] = ChildBaseLineOld.Average(i);
                // A channel is measured only if the instrument has it and the config enables it.
                // The four checks cover channels 0 to 3.
                if (Channel.Instance.IsChannel(0) && config.Channel1) blob.Channels[0] = true;
                if (Channel.Instance.IsChannel(1) && config.Channel2) blob.Channels[1] = true;
                if (Channel.Instance.IsChannel(2) && config.Channel3) blob.Channels[2] = true;
                if (Channel.Instance.IsChannel(3) && config.Channel4) blob.Channels[3] = true;
                blob.Comporator = config.ComporatorArray;
                for (int i = 0; i < Channel.Instance.Count; i++)
                    blob.Factors[i] = (Factor)config.Factors[i].Clone();

                Comparator comparator = new Comparator(config);

                // Fixed part of the status text. The elapsed time and stage or time limit are
                // appended on each tick.
                string t = String.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n", Msg.Status.Info.SampleId, sampleId,
                    isUnitXSurface ? Msg.Status.Info.Surface : Msg.Status.Info.SampleWeight, sampleWeight,
                    Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "",
                    blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");

                ChildStatus.SetStatus(Msg.Status.Analysis, false);
                if (sampleWeight == -1)
                {
                    System.Threading.Thread.Sleep(1000);
                    // For gas runs, bit 17 is raised and bits 18 and 19 are cleared one second
                    // before sampling. Bit 17 is cleared again after the loop.
                    PelbenorCom.SetOut(1u << 17, (1u << 19) + (1u << 18));
                }
                blob.Ticks = 0;

                for (; ; )
                {
                    // A failed wait is only logged, and the tick is still sampled.
                    if (!wait.Wait()) App.DumpError(null, "Analysis error - timeout");
                    // With no fraction program, the IR furnace is switched off after
                    // HeaterIRFDuration seconds of run time: 3600 becomes 7200 ticks.
                    if (Profile.Instance.IRFurnace && HeaterFraction.IsEmpty && blob.Ticks > config.HeaterIRFDuration * 2) Heater.Setpoint = 0;
                    // Stop is tested before any sampling, so a stopped run never adds a sample for
                    // the current tick.
                    if (Analysis.IsStop) break;
                    if (HeaterFraction.Analysis(blob, comparator, blob.Fractions, isGasAnalysis)) break;

                    for (int i = 0; i < Channel.Instance.Count; i++)
                    {
                        if (!blob.Channels[i] || comparator.IsStopped[i]) continue;
                        // Converts the drop from the baseline average into a value with the
                        // channel's IR factor F. With average 100, ADC 90 and F 20, this gives 10
                        // × 20 / (20 − 8 + 100) = 200 / 112 ≈ 1.786.
                        double value = (blob.Averages[i] - PelbenorCom.Adc[i]) *
                            Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]);

                        realdata[i].Add(value);
                        // The whole array is rebuilt every tick, so blob.Data always holds all
                        // samples so far for the graph and end check.
                        blob.Data[i] = (double[])realdata[i].ToArray(typeof(double));
                    }

                    ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, null);

                    // The fraction flag is passed only for non-gas runs with a fraction program.
                    // Gas runs ignore fractions even when a program is loaded.
                    if (comparator.EndCheck(blob, config, !HeaterFraction.IsEmpty && !isGasAnalysis)) break;

                    string status = t + Msg.Status.Info.Time + ": " + (blob.Ticks / 2);
                    if (!HeaterFraction.IsEmpty && !isGasAnalysis) status += HeaterFraction.GetStageInfo();
                    else status += "/" + blob.TimeMax;
                    ChildStatus.SetInfo(status);

                    // Incremented only after a full tick, so on exit Ticks equals the number of
                    // completed ticks. Runs with a fraction program use Ticks / 2 as TimeMax.
                    blob.Ticks++;
                }

                ChildStatus.SetInfo(null);

                if (sampleWeight == -1)
                {
                    PelbenorCom.SetOut(0, 1u << 17);
                    // For gas runs, the stored weight becomes ten times BlankWeight in place of
                    // the -1 marker, and ResultAdd and CalculateResult use that value.
                    blob.SampleWeight = config.BlankWeight * 10;
                    System.Threading.Thread.Sleep(1000);
                }

                // An aborted run stores nothing. A stopped but not aborted run is still calculated
                // and stored with the samples collected so far.
                if (!Analysis.IsAbort)
                {
                    // With a fraction program, the time limit is replaced by the actual elapsed
                    // seconds. For example, 1800 ticks give 900.
                    if (!HeaterFraction.IsEmpty && !isGasAnalysis) blob.TimeMax = blob.Ticks / 2;
                    double[][] transformed = Common.DecodeForCalculation(blob.Data);
                    for (int i = 0; i < Channel.Instance.Count; i++)
                        blob.Results[i] = blob.Factors[i].CalculateResult(transformed[i],
                            blob.SampleWeight, blob.Pressure);
                    ResultAdd(blob);
                    ChildStatus.SetResults(blob, new FormatX(), 'X', ' ', ' ', ' ');
                }

                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (config.AnalysisStopBeep) Beep.Play(false, config.BeepWav);
            }
            return true;
        }

        /// <summary>
        /// Builds the results table. Every column name here must match UpdateRow, and
        /// GetSampleDescription and GetReportItem rely on the id sort set at the end.
        /// </summary>
        public override void DataInit()
        {
            _results = new DataTable();
            DataColumn column = _results.Columns.Add("id", typeof(DateTime));
            column.Caption = Msg.Column.DateTime;
            _results.PrimaryKey = new DataColumn[] { column };
            column.ExtendedProperties.Add("Formatter", new FormatId());

            // The serialized BLOB is hidden from display but is the source for every derived
            // column.
            column = _results.Columns.Add("blob", typeof(byte[]));
            column.ColumnMapping = MappingType.Hidden;

            column = _results.Columns.Add("sample", typeof(string));
            column.Caption = Msg.Column.SampleId;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    column = _results.Columns.Add("fraction" + i.ToString() + j.ToString(), typeof(double));
                    column.Caption = Msg.Column.Fraction + (i + 1).ToString() + (j + 1).ToString();
                    column.ExtendedProperties.Add("ColumnAdjustable", null);
                    column.ExtendedProperties.Add("Formatter", new FormatX());
                }
            }

            column = _results.Columns.Add("c", typeof(double));
            column.Caption = Msg.Column.Carbon;
            column.ExtendedProperties.Add("ColumnAdjustable", null);
            column.ExtendedProperties.Add("Formatter", new FormatX());

            column = _results.Columns.Add("channels", typeof(string));
            column.Caption = Msg.Column.Channels;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            // The column is named "weight" but captioned and formatted as surface. UpdateRow fills
            // it from SampleWeight.
            column = _results.Columns.Add("weight", typeof(double));
            column.Caption = Msg.Column.Surface;
            column.ExtendedProperties.Add("ColumnAdjustable", null);
            column.ExtendedProperties.Add("Formatter", new FormatSurface());

            column = _results.Columns.Add("time", typeof(int));
            column.Caption = Msg.Column.Time;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            column = _results.Columns.Add("application", typeof(string));
            column.Caption = Msg.Column.Application;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                column = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
                column.Caption = Extension.AddIndex(Msg.Column.Channel, i);
                column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatX());
            }

            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                column = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
                column.Caption = Extension.AddIndex(Msg.Column.Area, i);
                column.ExtendedProperties.Add("ColumnAdjustable", null);
            }

            // DataView.Find searches on the sort key, so this sort lets lookups by id work.
            _results.DefaultView.Sort = String.Format("{0} ASC", "id");
        }

        /// <summary>
        /// With ids null, the graph is cleared to the configured time span and null is returned.
        /// Otherwise it graphs every selected result and returns info lines: details of the first
        /// result for power users, and statistics when several are selected.
        /// </summary>
        public override string[] CurrentChanged(DateTime[] ids)
        {
            if (ids != null)
            {
                // Only the first result feeds the power-user details. Its TimeMax seeds the
                // largest time span.
                BLOBBase blob = GetBLOB(ids[0]);

                // Four graph slots per result: result i uses slots i*4 to i*4+3, and a result
                // without data leaves its slots null.
                double[][] values = new double[ids.Length * 4][];
                int maxTimeMax = blob.TimeMax;
                for (int i = 0; i < ids.Length; i++)
                {
                    BLOBBase blob_ = GetBLOB(ids[i]);
                    if (blob_.Data != null)
                    {
                        for (int j = 0; j < blob_.Data.Length; j++) values[i * 4 + j] = blob_.Data[j];
                    }
                    if (blob_.TimeMax > maxTimeMax) maxTimeMax = blob_.TimeMax;
                }
                ChildGraph.LoadGraph(values, ids, maxTimeMax, 10, null);

                ArrayList list = new ArrayList();
                if (App.UserLevel > (int)UserType.CommonUser)
                {
                    list.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
                    for (int i = 0; i < Channel.Instance.Count; i++)
                    {
                        string m = String.Format("- {0}: ", i);
                        // Per channel: "*" marks a disabled channel, [n] gives the sample count,
                        // then the stored result and a recalculation with the current config's
                        // factors, both unit-corrected.
                        if (!blob.Channels[i]) m += "* ";
                        if (blob.Data[i] != null) m += String.Format("[{0}]", blob.Data[i].Length);
                        list.Add(m);
                        double v = blob.Results[i];
                        v = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), v);
                        if (ShouldBeHidden((BLOB)blob)) list.Add("***");
                        else list.Add(String.Format("{0} ({1})",
                            FormatX.Format(v), blob.Results[i].ToString(App.NumberFormat)));
                        v = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i],
                            blob.SampleWeight, blob.Pressure);
                        v = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), v);
                        list.Add(String.Format("{0} ({1})",
                            FormatX.Format(v), v.ToString(App.NumberFormat)));
                    }
                }

                if (ids != null && ids.Length > 1)
                {
                    ArrayList cs = new ArrayList();
                    foreach (DateTime id in ids)
                    {
                        blob = GetBLOB(id);
                        double result = Common.GetResult('X', blob);
                        // Results of 1000 or more and hidden results are left out of the
                        // statistics.
                        if (result < 1000 && !ShouldBeHidden((BLOB)blob)) cs.Add(result);
                    }
                    double average = App.CalculateAverage((double[])cs.ToArray(typeof(double)));
                    double deviation = App.CalculateDeviation((double[])cs.ToArray(typeof(double)));
                    // The relative deviation is deviation × 100 / average. Average 0.5 with
                    // deviation 0.01 prints "0.01000 (2.00000 %)".
                    if (!double.IsNaN(deviation))
                    {
                        list.Add(null);
                        list.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
                        list.Add(average.ToString("F5"));
                        list.Add(String.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
                    }
                }

                return (string[])list.ToArray(typeof(string));
            }
            else
            {
                ChildGraph.LoadGraph(null, null, _config.TimeMax, 10, null);
                return null;
            }
        }

        /// <summary>
        /// Sample id followed by the formatted X result from the row's "c" column. It relies on the
        /// id sort from DataInit for DefaultView.Find.
        /// </summary>
        public override string GetSampleDescription(DateTime id)
        {
            DataRowView vrow = _results.DefaultView[_results.DefaultView.Find(id)];
            string s = vrow["sample"].ToString();
            s += String.Format(" ({0})", FormatX.Format(vrow["c"]));
            return s;
        }

        /// <summary>
        /// The field list must follow the same order and names as the sub-items built in
        /// GetReportItem: seven fixed fields, then channel, recalculated and calibration fields for
        /// channels 0 and 1, area for channels 0 to 3, and five fractions per channel.
        /// </summary>
        public override ChildReport.FieldInfo[] GetReportFields()
        {
            ArrayList list = new ArrayList();
            ChildReport.FieldInfo field;

            field = new ChildReport.FieldInfo(); field.Name = Msg.Column.DateTime; list.Add(field);
            field = new ChildReport.FieldInfo(); field.Name = Msg.Column.SampleId; list.Add(field);
            field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Carbon; field.Statistic = true; list.Add(field);
            field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Channels; list.Add(field);
            field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Surface; list.Add(field);
            field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Time; list.Add(field);
            field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Application; list.Add(field);
            // Statistic fields marked Display false are listed for reporting but not shown by
            // default.
            for (int i = 0; i < 2; i++) if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo(); field.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    field.Statistic = true; field.Display = false; list.Add(field);
                }
            for (int i = 0; i < 2; i++) if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo(); field.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    field.Statistic = true; field.Display = false; list.Add(field);
                }
            for (int i = 0; i < 2; i++) if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo(); field.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    field.Statistic = true; field.Display = false; list.Add(field);
                }
            for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
                {
                    field = new ChildReport.FieldInfo(); field.Name = Extension.AddIndex(Msg.Column.Area, i);
                    field.Statistic = true; field.Display = false; list.Add(field);
                }
            for (int i = 0; i < Channel.Instance.Count; i++)
                for (int j = 0; j < 5; j++)
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Extension.AddIndex(Msg.Column.Fraction, i), j);
                    field.Statistic = true; field.Display = false; list.Add(field);
                }

            return (ChildReport.FieldInfo[])list.ToArray(typeof(ChildReport.FieldInfo));
        }

        /// <summary>
        /// Builds one report line from the stored row and its BLOB, in the order GetReportFields
        /// declares.
        /// </summary>
        public override ChildReport.ItemInfo GetReportItem(DateTime id)
        {
            DataRowView vrow = _results.DefaultView[_results.DefaultView.Find(id)];
            BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])vrow["blob"], typeof(BLOB));
            double[][] realdata = Common.DecodeForCalculation(blob.Data);
            ArrayList list = new ArrayList();
            ChildReport.SubItemInfo subItem;
            ChildReport.ItemInfo item;

            subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.DateTime;
            subItem.Text = FormatId.Format(id); subItem.Value = id; list.Add(subItem);
            subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.SampleId;
            subItem.Text = blob.SampleID.ToString(); list.Add(subItem);
            subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Carbon;
            subItem.Value = vrow["c"]; subItem.Text = FormatX.Format(subItem.Value);
            // Values of 1000 or more keep their text but become NaN, so they drop out of
            // statistics.
            if ((double)subItem.Value >= 1000) subItem.Value = double.NaN; list.Add(subItem);
            subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Channels;
            subItem.Text = vrow["channels"].ToString(); list.Add(subItem);
            subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Surface;
            subItem.Text = FormatSurface.Format(vrow["weight"]); list.Add(subItem);
            subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Time;
            subItem.Text = vrow["time"].ToString(); list.Add(subItem);
            subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Application;
            subItem.Text = vrow["application"].ToString(); list.Add(subItem);
            for (int i = 0; i < 2; i++) if (Channel.Instance.IsChannel(i))
                {
                    subItem = new ChildReport.SubItemInfo(); subItem.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    subItem.Value = blob.Results[i]; subItem.Text = FormatX.Format(subItem.Value);
                    // The channel and recalculated tests use > 1000, while the carbon and fraction
                    // tests use >= 1000, so a value of exactly 1000 stays in here.
                    if ((double)subItem.Value > 1000) subItem.Value = double.NaN;
                    if (ShouldBeHidden(blob)) { subItem.Value = double.NaN; subItem.Text = ""; }
                    list.Add(subItem);
                }
            for (int i = 0; i < 2; i++) if (Channel.Instance.IsChannel(i))
                {
                    subItem = new ChildReport.SubItemInfo(); subItem.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    // Recalculated uses the current config's factors on the stored curve, while
                    // Channel above uses the result stored at run time.
                    subItem.Value = _config.Factors[i].CalculateResult(realdata[i], blob.SampleWeight, blob.Pressure);
                    subItem.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)subItem.Value);
                    subItem.Text = FormatX.Format(subItem.Value);
                    if ((double)subItem.Value > 1000) subItem.Value = double.NaN;
                    if (ShouldBeHidden(blob)) { subItem.Value = double.NaN; subItem.Text = ""; }
                    list.Add(subItem);
                }
            for (int i = 0; i < 2; i++) if (Channel.Instance.IsChannel(i))
                {
                    subItem = new ChildReport.SubItemInfo(); subItem.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    subItem.Value = blob.Factors[i].Calibration;
                    subItem.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
                    list.Add(subItem);
                }
            for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
                {
                    subItem = new ChildReport.SubItemInfo(); subItem.Name = Extension.AddIndex(Msg.Column.Area, i);
                    // The area comes straight from the decoded curve with the stored linearity.
                    // Hidden results blank it like the other values.
                    subItem.Value = Factor.CalculateResult(realdata[i], blob.Factors[i].Linearity);
                    subItem.Text = ((double)subItem.Value).ToString(App.NumberFormat);
                    if (ShouldBeHidden(blob)) { subItem.Value = double.NaN; subItem.Text = ""; }
                    list.Add(subItem);
                }
            for (int i = 0; i < Channel.Instance.Count; i++)
                for (int j = 0; j < 5; j++)
                {
                    subItem = new ChildReport.SubItemInfo();
                    subItem.Name = Extension.AddIndex(Extension.AddIndex(Msg.Column.Fraction, i), j);
                    subItem.Value = vrow["fraction" + i.ToString() + j.ToString()];
                    subItem.Text = FormatX.Format(subItem.Value);
                    if ((double)subItem.Value >= 1000) subItem.Value = double.NaN;
                    if (ShouldBeHidden(blob)) { subItem.Value = double.NaN; subItem.Text = ""; }
                    list.Add(subItem);
                }

            item = new ChildReport.ItemInfo();
            item.Index = list.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
            return item;
        }

        /// <summary>
        /// Does nothing before DataInit has built _results. Otherwise base.ChangeUnits runs, and
        /// the analysis window shows either surface or weight while hiding the other.
        /// </summary>
        public override void ChangeUnits()
        {
            if (_results == null) return;

            base.ChangeUnits();
            if (Units.IsUnitXSurface) ChildAnalysis.ShowItems(ChildAnalysis.Item.Surface, ChildAnalysis.Item.Weight);
            else ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.Surface);
        }

        /// <summary>
        /// Exports fractions for each present channel, the X result, and that result times 3.664 as
        /// co2. For example, c = 0.5 gives 1.832.
        /// </summary>
        public override LimsData LimsExport(DateTime id)
        {
            // GetBLOB returns null for an unknown id, and the fraction and result calls below do
            // not check for it.
            BLOB blob = GetBLOB(id) as BLOB;
            LimsData data = new LimsData();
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
            double c = Common.GetResult('X', blob, true);
            data.AddResult(LimsData.Element.c, c);
            double co2 = c * 3.664;
            data.AddResult(LimsData.Element.co2, co2);
            return data;
        }
        #endregion

        /// <summary>
        /// Serialized measurement record. It adds the version tag, per-channel fractions and the
        /// mode that ShouldBeHidden compares with the display unit.
        /// </summary>
        [Serializable]
        public class BLOB : BLOBBase, Common.IBlobXml
        {
            /// <summary>
            /// Old is the default value of the enum, so a BLOB whose Mode is never set counts as
            /// Old and is never hidden.
            /// </summary>
            public enum ModeType { Old, Surface, Concentration }

            public string Version { get; set; }
            public double[][] Fractions { get; set; }
            public ModeType Mode { get; set; }

            public BLOB()
            {
                // Four channels by five fractions, all NaN until HeaterFraction.Analysis fills
                // them. Unmeasured fractions stay NaN in rows, reports and LIMS export.
                Fractions = new double[][] { new double[5], new double[5], new double[5], new double[5] };
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 5; j++) Fractions[i][j] = double.NaN;
                }
            }

            /// <summary>
            /// AnalysisStart uses this factory for new records. It stamps the format version, which
            /// the plain constructor leaves null.
            /// </summary>
            public static BLOB Create()
            {
                BLOB blob = new BLOB();
                blob.Version = "sc802.1.3";
                return blob;
            }
        }
    }
}
