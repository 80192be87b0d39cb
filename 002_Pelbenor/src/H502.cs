/*
 * Drives a two-channel analyzer through the PelbenorCom digital inputs and outputs, runs its timed
 * measurement, and stores, shows, reports and exports the 'H' results.
 * PelbenorCom_StatusUpdatedUnsafe runs on each status update and keeps the gas-flow, water-cooling
 * and piercer outputs in line with the pressure and power-switch inputs. EnableFlow restarts the
 * gas-saving countdown, and AnalysisStart waits on the same interlocks, so these three methods
 * share _flowTime, _noPressure and _noSwitch. AnalysisStart waits for flow and a stable baseline,
 * samples the ADC each tick into a BLOB and passes the finished BLOB to ResultAdd. Every stored
 * BLOB sits serialized in the hidden "blob" column of the table that DataInit builds. UpdateRow,
 * GetBLOB, CurrentChanged, the report methods and LimsExport deserialize it to derive their
 * values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;


namespace Pelbenor {
    public class H502 : DeviceBase {
        /// <summary>
        /// Status-update handler. As at every SetOut call here, the first argument's bits are
        /// switched on and the second's switched off. The same interlock logic runs twice, once for
        /// the pressure input (bit 0) and once for the power-switch input (bit 3). Flow is switched
        /// back on only when both inputs are clear and the gas-saving limit has not been reached.
        /// </summary>
        void PelbenorCom_StatusUpdatedUnsafe() {
            // Gas saving counts status updates while output 0x400000 is on and no analysis runs,
            // so _flowTime is a count of updates, not of seconds. A TimeFlow of 0 turns the
            // countdown off.
            if (!Analysis.IsRunning && _config.TimeFlow > 0) {
                if ((PelbenorCom.DigitalOutputs & 0x400000u) != 0) {
                    _flowTime++;
                    // With TimeFlow 60, flow is cut on the 120th counted update. Both 0x400000 and
                    // 0x2000 are then cleared, so the counter stops growing and stays at or above
                    // the limit until EnableFlow resets it.
                    if (_flowTime >= _config.TimeFlow * 2) {
                        ChildStatus.AddStatus(Msg.Status.GasSaving, true);
                        PelbenorCom.SetOut(0, 0x402000u);
                    }
                }
            }
            // A set bit 0 flags low carrier-gas pressure. The flag _noPressure blocks
            // AnalysisStart and EnableFlow until the input clears.
            if ((PelbenorCom.DigitalInputs & 1) != 0) {
                ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
                _noPressure = true;
                if ((PelbenorCom.DigitalOutputs & 0x400000u) != 0) PelbenorCom.SetOut(0, 0x400000u);
            }
            else {
                ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
                // Flow is restored only on the update where the fault clears, not on every update
                // without a fault.
                if (_noPressure) {
                    _noPressure = false;
                    // Both _noPressure and _noSwitch start true, so on the first update with both
                    // inputs clear this branch clears _noPressure but does nothing while _noSwitch
                    // is still true. The switch branch below then sees !_noPressure and switches
                    // 0x402000 on.
                    if (!_noSwitch && (_config.TimeFlow == 0 || _flowTime < _config.TimeFlow * 2)) if ((PelbenorCom.DigitalOutputs & 0x400000u) == 0) PelbenorCom.SetOut(0x402000u, 0);
                }
            }
            // Bit 3 of the inputs flags power switch 3. It is handled exactly like the pressure
            // input, with _noSwitch in place of _noPressure.
            if ((PelbenorCom.DigitalInputs & 8) != 0) {
                ChildStatus.AddStatus(Msg.Status.Error.PowerSwitch3, true);
                _noSwitch = true;
                if ((PelbenorCom.DigitalOutputs & 0x400000u) != 0) PelbenorCom.SetOut(0, 0x400000u);
            }
            else {
                ChildStatus.DeleteStatus(Msg.Status.Error.PowerSwitch3);
                if (_noSwitch) {
                    _noSwitch = false;
                    if (!_noPressure && (_config.TimeFlow == 0 || _flowTime < _config.TimeFlow * 2)) if ((PelbenorCom.DigitalOutputs & 0x400000u) == 0) PelbenorCom.SetOut(0x402000u, 0);
                }
            }
            // Water cooling has a 5-degree hysteresis. With a WaterCoolingThreshold of 150, output
            // 0x10 goes on above 155, goes off below 150, and keeps its state from 150 to 155.
            if (Profile.Instance.IRFurnace) {
                if (Heater.Temperature > _config.WaterCoolingThreshold + 5) {
                    if ((PelbenorCom.DigitalOutputs & 0x10u) == 0) PelbenorCom.SetOut(0x10u, 0);
                }
                else if (Heater.Temperature < _config.WaterCoolingThreshold) if ((PelbenorCom.DigitalOutputs & 0x10u) != 0) PelbenorCom.SetOut(0, 0x10u);
            }
            // Outside an analysis, the piercer and furnace outputs 0x40, 0x80, 0x400 and 0x800 are
            // cleared together whenever at least one of them is on.
            if (!Analysis.IsRunning) if ((PelbenorCom.DigitalOutputs & 0x40u) != 0 || (PelbenorCom.DigitalOutputs & 0x80u) != 0 || (PelbenorCom.DigitalOutputs & 0x400u) != 0 || (PelbenorCom.DigitalOutputs & 0x800u) != 0) PelbenorCom.SetOut(0, 0xCC0u);
        }

        /// <summary>
        /// Passes a fixed mask to Common.CheckEEPROM each time PelbenorCom reports new EEPROM
        /// contents. The read is started from Init.
        /// </summary>
        void PelbenorCom_EEPROMUpdated() {
            Common.CheckEEPROM(0, 0xFFFF7FFFu);
        }

        /// <summary>
        /// Clears the gas-saving state and restarts the _flowTime countdown, then switches 0x402000
        /// on when neither interlock is active. It does nothing during an analysis or in offline
        /// mode. Init subscribes it to Hook.Event and also calls it once.
        /// </summary>
        void EnableFlow() {
            if (!Analysis.IsRunning && !App.IsOfflineMode) {
                ChildStatus.DeleteStatus(Msg.Status.GasSaving);
                _flowTime = 0;
                if (!_noPressure && !_noSwitch) {
                    if ((PelbenorCom.DigitalOutputs & 0x400000u) == 0) PelbenorCom.SetOut(0x402000u, 0);
                }
            }
        }

        /// <summary>
        /// The active configuration. It is created lazily by GetConfig and replaced by
        /// CreateProfile or SetConfig.
        /// </summary>
        Config _config = null;
        /// <summary>
        /// Gas-saving counter, in status updates. It is reset by EnableFlow and at the start of
        /// each measurement loop.
        /// </summary>
        int _flowTime = 0;
        /// <summary>
        /// These start true so that nothing switches flow on, and AnalysisStart keeps waiting,
        /// until a status update has shown both inputs clear.
        /// </summary>
        bool _noPressure = true, _noSwitch = true;
        /// <summary>
        /// Set from the profile by ChildAnalysis_FurnaceAlternative. When true, AnalysisStart
        /// drives Heater.Setpoint.
        /// </summary>
        bool _irf = false;

        /// <summary>
        /// Rebuilds the visible columns of a result row from its serialized BLOB. The column names
        /// must match the ones DataInit creates.
        /// </summary>
        protected override void UpdateRow(DataRow row) {
            BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
            row["sample"] = blob.SampleID;
            row["weight"] = blob.SampleWeight;
            // Ticks count half-second steps, so integer division gives whole seconds. For example,
            // 121 ticks is stored as 60.
            row["time"] = blob.Ticks / 2;
            row["h"] = Common.GetResult('H', blob, false);
            row["application"] = blob.Application;
            double[][] data = Common.DecodeForCalculation(blob.Data);
            // Disabled channels get NaN in both the result and area columns instead of a value.
            // The area is computed from the channel's own linearity with fixed scaling arguments,
            // the same call GetReportItem uses.
            for (int i = 0; i < Channel.Instance.Count; i++) if (blob.Channels[i]) {
                    row[Extension.AddIndex("channel", i)] = blob.Results[i];
                    row[Extension.AddIndex("area", i)] = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
                } else {
                    row[Extension.AddIndex("channel", i)] = double.NaN;
                    row[Extension.AddIndex("area", i)] = double.NaN;
                }
            row["channels"] = Common.DecodeChannels(blob.Channels);
        }

        /// <summary>
        /// Looks the row up by its DateTime primary key. DataRowCollection.Find returns null for an
        /// unknown id, and the indexer then throws. Any exception is logged, and the method returns
        /// null.
        /// </summary>
        public override BLOBBase GetBLOB(DateTime id) {
            try {
                return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
            }
            catch (Exception e) {
                App.DumpError(e, "Can't H502.GetBLOB for id = " + id);
            }
            return null;
        }
        /// <summary>
        /// Mirrors the profile's alternative-furnace choice into _irf and into output 0x200. Init
        /// attaches it to ChildAnalysis.FurnaceAlternative.
        /// </summary>
        void ChildAnalysis_FurnaceAlternative() {
            _irf = Profile.Instance.ChildAnalysisAlternativeFurnace;
            if (_irf) PelbenorCom.SetOut(0x200u, 0);
            else PelbenorCom.SetOut(0, 0x200u);
        }

        /// <summary>
        /// Fails when the config files do not check out. Online, it also fails when PelbenorCom
        /// does not report version 2, after logging the reported version. On success it switches
        /// every digital output off.
        /// </summary>
        public override bool StartupTest() {
            if (Common.CheckConfigFiles(typeof(Config), null, null) == false) return false;

            if (!App.IsOfflineMode) {
                if (PelbenorCom.IsVersion2 == false) {
                    FormStartup.LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
                    return false;
                }
                PelbenorCom.DigitalOutputs = 0;
            }
            return true;
        }

        /// <summary>
        /// Creates the MDI child windows, wires the PelbenorCom and Hook handlers, starts the
        /// EEPROM read when online and runs EnableFlow once. Whatever the value of the config
        /// argument, true is passed to the base Init.
        /// </summary>
        public override void Init(FormMain parent, bool config) {
            new ChildComTest().MdiParent = parent;
            // The linearity and MP calibration windows are created only for user levels above
            // CommonUser.
            if (App.UserLevel > (int)UserType.CommonUser) {
                new ChildLinearity().MdiParent = parent;
                new ChildMPCalibration().MdiParent = parent;
            }
            new ChildState().MdiParent = parent;
            ChildState.ShowItems(ChildState.Item.H502, ChildState.Item.None);

            new ChildHeater().MdiParent = parent;

            new ChildBaseLineOld().MdiParent = parent;

            new ChildConfig().MdiParent = parent;

            new ChildGraph(10, false).MdiParent = parent;
            // The handler is attached before ChildAnalysis is created and the alternative-furnace
            // item is shown only when the profile has an IR furnace.
            ChildAnalysis.FurnaceAlternative += ChildAnalysis_FurnaceAlternative;
            new ChildAnalysis().MdiParent = parent;
            ChildAnalysis.ShowItems(ChildAnalysis.Item.H500, ChildAnalysis.Item.None);
            if (Profile.Instance.IRFurnace) ChildAnalysis.ShowItems(ChildAnalysis.Item.AlternativeFurnace, ChildAnalysis.Item.None);

            new ChildDataBase().MdiParent = parent;

            new ChildStatus().MdiParent = parent;

            new ChildReport().MdiParent = parent;

            new ChildLoader(false).MdiParent = parent;

            new ChildCalibrate().MdiParent = parent;

            // Handlers are attached before ReadEEPROM and EnableFlow run.
            PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
            PelbenorCom.EEPROMUpdated += PelbenorCom_EEPROMUpdated;
            Hook.Event += EnableFlow;
            if (!App.IsOfflineMode) PelbenorCom.ReadEEPROM();
            EnableFlow();
            base.Init(parent, true);
        }

        /// <summary>
        /// Builds a fresh Config whose channel factors all have a linearity of 9999999, with a
        /// minimum time of 30 and a maximum of 60, then deinitialises the device and resets the
        /// graph and baseline colours.
        /// </summary>
        public override void CreateProfile() {
            _config = new Config();
            for (int i = 0; i < Channel.Instance.Count; i++) _config.Factors[i].Linearity = 9999999;
            _config.TimeMin = 30;
            _config.TimeMax = 60;

            Deinit();
            Profile.Instance.NewTC = true;
            ChildGraph.InitColors();
            ChildBaseLineOld.InitColors();
        }

        /// <summary>
        /// Serializable record of one measurement. Only Create stamps the version string. The
        /// parameterless constructor leaves _version null.
        /// </summary>
        [Serializable]
        public class BLOB : BLOBBase, Common.IBlobXml {
            string _version;
            public string Version {
                get { return _version; }
                set { _version = value; }
            }

            public BLOB() { }

            public static BLOB Create() {
                BLOB blob = new BLOB();
                blob._version = "h502.1.1";
                return blob;
            }
        }

        /// <summary>
        /// Device settings shown in a property grid. The field initializers match the Default
        /// attributes, and each setter calls OnChanged after it stores the value.
        /// </summary>
        public class Config : ConfigBase, Common.IGasCalibration, Common.IHeater, Common.IDevice, Common.IH2O, Common.IHeaterPreheat {
            int _integrationDelay = 0;
            bool _analysisStartBeep = true, _analysisStopBeep = true;
            double _deviceIRTMin = 45, _deviceIRTMax = 60;
            double _deviceNormalFlow = 15;
            double _devicePumpValveK = 5.4545;
            double _devicePumpValveB = 0;
            double _devicePumpValveMin = 6, _devicePumpValveMax = 18;
            int _heaterSetpoint = 0;
            int _heaterStabilityDeviation = 50;
            HeaterPID[] _heaterPID = null;
            int _heaterPreheat = 0;
            int _waterCoolingThreshold = 150;
            int _heaterIRFDuration = 3600;
            bool _beepWav = true;
            bool _piercer;
            int _piercerPurge = 5;
            int _gasT1 = 5, _gasT2 = 3;
            UnitHEnum _unitH = UnitHEnum.H;

            /// <summary>
            /// Values above 30 are stored as 30. There is no lower bound, but AnalysisStart treats
            /// any value of 0 or less as no delay.
            /// </summary>
            [Category("Analysis"), TypeConverter(typeof(ConverterInt))]
            [Default(0)]
            public int IntegrationDelay { get { return _integrationDelay; } set { _integrationDelay = value; if (_integrationDelay > 30) _integrationDelay = 30; OnChanged(); } }
            [Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true)]
            public bool AnalysisStartBeep { get { return _analysisStartBeep; } set { _analysisStartBeep = value; OnChanged(); } }
            [Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true)]
            public bool AnalysisStopBeep { get { return _analysisStopBeep; } set { _analysisStopBeep = value; OnChanged(); } }
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            [Default(45.0)]
            public double DeviceIRTMin { get { return _deviceIRTMin; } set { _deviceIRTMin = value; OnChanged(); } }
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            [Default(60.0)]
            public double DeviceIRTMax { get { return _deviceIRTMax; } set { _deviceIRTMax = value; OnChanged(); } }
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            [Default(15.0)]
            public double DeviceNormalFlow { get { return _deviceNormalFlow; } set { _deviceNormalFlow = value; OnChanged(); } }
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            [Default(5.4545)]
            public double DevicePumpValveK { get { return _devicePumpValveK; } set { _devicePumpValveK = value; OnChanged(); } }
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            [Default(0.0)]
            public double DevicePumpValveB { get { return _devicePumpValveB; } set { _devicePumpValveB = value; OnChanged(); } }
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            [Default(6.0)]
            public double DevicePumpValveMin { get { return _devicePumpValveMin; } set { _devicePumpValveMin = value; OnChanged(); } }
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            [Default(18.0)]
            public double DevicePumpValveMax { get { return _devicePumpValveMax; } set { _devicePumpValveMax = value; OnChanged(); } }
            /// <summary>
            /// The setter clamps the value to the range 0 to 1000.
            /// </summary>
            [Category("Heater"), TypeConverter(typeof(ConverterInt))]
            [Default(0)]
            public int HeaterSetpoint { get { return _heaterSetpoint; } set { _heaterSetpoint = value; if (_heaterSetpoint < 0) _heaterSetpoint = 0; if (_heaterSetpoint > 1000) _heaterSetpoint = 1000; OnChanged(); } }
            /// <summary>
            /// Values below 5 are raised to 5.
            /// </summary>
            [Category("Heater"), Admin]
            [Default(50)]
            public int HeaterStabilityDeviation { get { return _heaterStabilityDeviation; } set { _heaterStabilityDeviation = value; if (_heaterStabilityDeviation < 5) _heaterStabilityDeviation = 5; OnChanged(); } }
            [Category("Heater"), Admin, Editor(typeof(EditorHeaterPID), typeof(UITypeEditor)), TypeConverter(typeof(ConverterArray))]
            public HeaterPID[] HeaterPID { get { return _heaterPID; } set { _heaterPID = value; OnChanged(); } }
            /// <summary>
            /// Negative values become 0. The setter then tells Heater.AutorunCheck whether preheat
            /// is on before calling OnChanged.
            /// </summary>
            [Category("Heater"), Admin, TypeConverter(typeof(ConverterInt))]
            [IRF(false)]
            [Default(0)]
            public int HeaterPreheat { get { return _heaterPreheat; } set { _heaterPreheat = value; if (_heaterPreheat < 0) _heaterPreheat = 0; Heater.AutorunCheck(_heaterPreheat != 0); OnChanged(); } }
            /// <summary>
            /// Used by the status handler as the lower edge of the water-cooling hysteresis band.
            /// </summary>
            [Category("Heater"), Admin, TypeConverter(typeof(ConverterInt))]
            [IRF(true)]
            [Default(150)]
            public int WaterCoolingThreshold { get { return _waterCoolingThreshold; } set { _waterCoolingThreshold = value; OnChanged(); } }
            /// <summary>
            /// Counted in seconds. AnalysisStart compares it with half-second ticks by doubling it.
            /// </summary>
            [Category("Heater"), TypeConverter(typeof(ConverterIntTime))]
            [IRF(true)]
            [Default(3600)]
            public int HeaterIRFDuration { get { return _heaterIRFDuration; } set { _heaterIRFDuration = value; OnChanged(); } }
            [Category("Misc"), TypeConverter(typeof(ConverterBoolWav))]
            [Default(true)]
            public bool BeepWav { get { return _beepWav; } set { _beepWav = value; OnChanged(); } }
            [Category("Misc"), TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(false)]
            public bool Piercer { get { return _piercer; } set { _piercer = value; OnChanged(); } }
            [Category("Misc"), TypeConverter(typeof(ConverterIntTime))]
            [Admin]
            [Default(5)]
            public int PiercerPurge { get { return _piercerPurge; } set { _piercerPurge = value; OnChanged(); } }
            [Category("Valves"), TypeConverter(typeof(ConverterIntTime))]
            [Admin]
            [Default(5)]
            public int GasT1 { get { return _gasT1; } set { _gasT1 = value; OnChanged(); } }
            [Category("Valves"), TypeConverter(typeof(ConverterIntTime))]
            [Admin]
            [Default(3)]
            public int GasT2 { get { return _gasT2; } set { _gasT2 = value; OnChanged(); } }
            /// <summary>
            /// After storing the value and calling OnChanged, the setter asks the current device to
            /// refresh its units.
            /// </summary>
            [Category("Units"), TypeConverter(typeof(ConverterEnumH))]
            [Default(UnitHEnum.H)]
            public UnitHEnum UnitH { get { return _unitH; } set { _unitH = value; OnChanged(); Devices.Current.ChangeUnits(); } }

            /// <summary>
            /// Default values for all three time pairs: minimum 30 and maximum 60.
            /// </summary>
            public Config() {
                SetDefault("TimeMax", 60);
                SetDefault("TimeMax1", 60);
                SetDefault("TimeMax2", 60);
                SetDefault("TimeMin", 30);
                SetDefault("TimeMin1", 30);
                SetDefault("TimeMin2", 30);
            }
        }

        /// <summary>
        /// Creates a default Config on first use so that callers never get null.
        /// </summary>
        public override ConfigBase GetConfig() {
            if (_config == null) _config = new Config();
            return _config;
        }
        public override void SetConfig(ConfigBase config) {
            _config = (Config)config;
            base.SetConfig(config);
        }

        /// <summary>
        /// Runs one measurement. A sampleWeight of -1 selects the gas-calibration sequence, a
        /// positive weight a normal sample, and 0 neither the start beep nor the heater setpoint.
        /// It returns false only when stopped before the measuring loop starts. A stop during the
        /// loop still ends with true, and results are kept unless the analysis was aborted.
        /// </summary>
        public override bool AnalysisStart(double sampleWeight, string sampleId) {

            using (ComWait w = new ComWait()) {
                // Works on a copy, so settings changed during the run do not affect it.
                Config config = (Config)_config.Clone();

                // Waits for both interlocks. These flags start true and are cleared only by status
                // updates.
                while (_noPressure || _noSwitch) {
                    w.Wait();
                    if (Analysis.IsStop) return false;
                }
                ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
                while (ChildState.IsFlowOk == false) {
                    w.Wait();
                    if (Analysis.IsStop) return false;
                }

                // Gas calibration: 0x40000 and 0x80000 are on for GasT1 seconds, then only 0x80000
                // for GasT2 seconds. With the defaults of 5 and 3 that is 10 and then 6
                // half-second sleeps. On stop, every output switched on here is switched off
                // again.
                if (sampleWeight == -1) {
                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
                    PelbenorCom.SetOut(0xC0000u, 0);
                    for (int i = 0; i < config.GasT1 * 2; i++) {
                        Thread.Sleep(500);
                        if (Analysis.IsStop) {
                            PelbenorCom.SetOut(0, 0xC0000u);
                            return false;
                        }
                    }
                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
                    PelbenorCom.SetOut(0, 0x40000u);
                    for (int i = 0; i < config.GasT2 * 2; i++) {
                        Thread.Sleep(500);
                        if (Analysis.IsStop) {
                            PelbenorCom.SetOut(0, 0x80000u);
                            return false;
                        }
                    }
                    PelbenorCom.SetOut(0, 0x80000u);
                    Thread.Sleep(500);
                } else {
                    // Piercer pre-sequence for samples: 0x40 on, a 3 s pause, then 0x80 on for
                    // PiercerPurge seconds. On stop these outputs are left on, and the status
                    // handler clears 0x40 and 0x80 once Analysis.IsRunning is false.
                    if (config.Piercer) {
                        ChildStatus.SetStatus(Msg.Status.FurnaceClose, false);
                        PelbenorCom.SetOut(0x40u, 0);
                        Thread.Sleep(3000);
                        ChildStatus.SetStatus(Msg.Status.Purging, false);
                        PelbenorCom.SetOut(0x80u, 0);
                        for (int i = 0; i < config.PiercerPurge; i++) {
                            Thread.Sleep(1000);
                            if (Analysis.IsStop) return false;
                        }
                    }
                }
                // The baseline must be stable before sampling. Its per-channel averages become the
                // zero level for the signal.
                ChildStatus.SetStatus(Msg.Status.Baseline, false);
                while (ChildBaseLineOld.IsStable == false) {
                    w.Wait();
                    if (Analysis.IsStop) return false;
                }
                ChildBaseLineOld.Stop();
                ChildStatus.SetStatus(Msg.Status.Beep, false);

                if (sampleWeight > 0) if (config.AnalysisStartBeep) Beep.Play(false, config.BeepWav);
                // The IR-furnace setpoint is applied only to samples with a positive weight. It is
                // dropped to 0 later in the loop.
                if (_irf) if (sampleWeight > 0) Heater.Setpoint = config.HeaterSetpoint;

                // Runs for weight 0 as well as for positive weights, but not for gas calibration.
                // 0x400 and 0x800 go on together, and after 3 s only 0x800 is switched off.
                if (config.Piercer) if (sampleWeight > -1) {
                        ChildStatus.SetStatus(Msg.Status.Piercer, false);
                        PelbenorCom.SetOut(0xC00u, 0);
                        Thread.Sleep(3000);
                        PelbenorCom.SetOut(0, 0x800u);
                    }

                // The TimeMin-based sizes are only initial capacities. The lists grow for as long
                // as the loop runs.
                ArrayList[] data = new ArrayList[] { new ArrayList(config.TimeMin1 * 2), new ArrayList(config.TimeMin2 * 2) };
                BLOB blob = BLOB.Create();
                blob.SampleID = sampleId;
                blob.SampleWeight = sampleWeight;
                blob.TimeMax = config.TimeMax;
                blob.Ticks = 0;
                blob.Application = config.Name;
                blob.Pressure = ChildState.AtmosphericPressure;
                blob.Averages[0] = ChildBaseLineOld.Average(0);
                blob.Averages[1] = ChildBaseLineOld.Average(1);
                blob.Channels[0] = config.Channel1;
                blob.Channels[1] = config.Channel2;
                blob.Comporator = config.ComporatorArray;
                blob.Factors[0] = (Factor)config.Factors[0].Clone();
                blob.Factors[1] = (Factor)config.Factors[1].Clone();
                // The comparator decides, through EndCheck, when the measurement ends, and it
                // reports per channel whether that channel has stopped.
                Comparator comparator = new Comparator(config);
                // Lists the enabled channels as digits. For example, channels 1 and 2 give "12".
                string info = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
                    Msg.Status.Info.SampleId, sampleId,
                    Msg.Status.Info.SampleWeight, sampleWeight,
                    Msg.Status.Info.Channels,
                    blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");

                // Restarts the gas-saving counter, because the status handler does not count
                // during an analysis.
                _flowTime = 0;
                if (config.IntegrationDelay > 0) ChildStatus.SetStatus(Msg.Status.IntegrationDelay, false);
                else ChildStatus.SetStatus(Msg.Status.Analysis, false);
                // Keeps the last readings taken during the integration delay. They replace the
                // baseline averages when the delay ends.
                List<double>[] usedSensorBuffer = new List<double>[] { new List<double>(), new List<double>() };
                // One pass per half-second tick. It ends on stop, on interrupt or when the
                // comparator reports the end.
                for (blob.Ticks = 0; ; blob.Ticks++) {
                    // The heater is turned off once the run exceeds HeaterIRFDuration seconds. The
                    // default of 3600 means more than 7200 ticks.
                    if (_irf) if (blob.Ticks > config.HeaterIRFDuration * 2) Heater.Setpoint = 0;
                    // During gas calibration, output 0x20000 is switched on at tick 6, after an
                    // extra 1 s pause. It is switched off after the loop ends.
                    if (sampleWeight == -1 && blob.Ticks == 6) {
                        Thread.Sleep(1000);
                        PelbenorCom.SetOut(0x20000u, 0);
                    }

                    // A wait timeout is only logged, and the tick is processed anyway.
                    if (!w.Wait()) App.DumpError(null, "Analysis error - timeout");
                    // With gas saving enabled in the profile, low carrier pressure during the run
                    // interrupts the analysis.
                    if (Profile.Instance.GasSaving) {
                        if ((PelbenorCom.DigitalInputs & 1) != 0) {
                            ChildStatus.SetStatus(Msg.Status.Error.Terminated, true);
                            Analysis.Interrupt();
                        }
                    }
                    if (Analysis.IsStop) {
                        break;
                    }

                    if (config.IntegrationDelay > 0) {
                        // Example: an IntegrationDelay of 5 buffers ticks 0 to 9 without recording
                        // data. Only the last 4 readings, from ticks 6 to 9, are kept, and the
                        // averages are taken at tick 10.
                        if (blob.Ticks < config.IntegrationDelay * 2) {
                            for (int i = 0; i < 2; i++) if (blob.Channels[i] && !comparator.IsStopped[i]) {
                                        usedSensorBuffer[i].Add(PelbenorCom.Adc[i + 2]);
                                        if (usedSensorBuffer[i].Count > 4) usedSensorBuffer[i].RemoveAt(0);
                                    }
                            continue;
                        }
                        if (blob.Ticks == config.IntegrationDelay * 2) {
                            ChildStatus.SetStatus(Msg.Status.Analysis, false);
                            // The new averages replace the baseline values, and tick 10 itself is
                            // then recorded against them. The buffer is dropped because later
                            // ticks never reach either branch.
                            for (int i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = App.CalculateAverage(usedSensorBuffer[i].ToArray());
                            usedSensorBuffer = null;
                        }
                    }

                    for (int i = 0; i < 2; i++) if (blob.Channels[i] && !comparator.IsStopped[i]) {
                            // Channel i reads ADC input i + 2. The signal is the baseline average
                            // minus the reading, so a reading below the baseline gives a positive
                            // value.
                            double v = blob.Averages[i] - PelbenorCom.Adc[i + 2];
                            data[i].Add(v);
                            // The whole series is copied into blob.Data on every tick, so the
                            // graph and EndCheck always see the complete data so far.
                            blob.Data[i] = (double[])data[i].ToArray(typeof(double));
                        }

                    ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, null);

                    if (comparator.EndCheck(blob, config, false)) {
                        break;
                    }

                    // Shows the elapsed seconds against TimeMax.
                    string graph = String.Format("{0}{1}: {2}/{3}", info, Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
                    ChildStatus.SetInfo(graph);
                }
                ChildStatus.SetInfo(null);
                // For gas calibration the stored weight becomes BlankWeight times 1000, and the
                // results are calculated with that weight.
                if (sampleWeight == -1) {
                    Thread.Sleep(1000);
                    PelbenorCom.SetOut(0, 0x20000u);
                    blob.SampleWeight = config.BlankWeight * 1000;
                }

                // Only an abort discards the run. A plain stop still calculates, stores and
                // displays results for channels 0 and 1.
                if (!Analysis.IsAbort) {
                    double[][] dataF = Common.DecodeForCalculation(blob.Data);
                    blob.Results[0] = blob.Factors[0].CalculateResult(dataF[0], blob.SampleWeight, blob.Pressure);
                    blob.Results[1] = blob.Factors[1].CalculateResult(dataF[1], blob.SampleWeight, blob.Pressure);
                    ResultAdd(blob);
                    ChildStatus.SetResults(blob, new FormatResult(), 'H', ' ', ' ', ' ');
                }
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                // Unlike the start beep, the stop beep does not depend on the sample weight.
                if (config.AnalysisStopBeep) Beep.Play(false, config.BeepWav);
            }
            return true;
        }

        /// <summary>
        /// Builds the results table. UpdateRow fills the visible columns from the hidden blob, and
        /// the names created here must match the ones UpdateRow and the report methods use.
        /// </summary>
        public override void DataInit() {
            _results = new DataTable();
            DataColumn dcId = _results.Columns.Add("id", typeof(DateTime));
            dcId.Caption = Msg.Column.DateTime;
            // The DateTime primary key is what lets GetBLOB use Rows.Find.
            _results.PrimaryKey = new DataColumn[] { dcId };
            dcId.ExtendedProperties.Add("Formatter", new FormatId());

            DataColumn dc = _results.Columns.Add("blob", typeof(byte[]));
            dc.ColumnMapping = MappingType.Hidden;

            dc = _results.Columns.Add("sample", typeof(string));
            dc.Caption = Msg.Column.SampleId;
            dc.ExtendedProperties.Add("ColumnAdjustable", null);

            dc = _results.Columns.Add("h", typeof(double));
            dc.Caption = Msg.Column.Hydrogen;
            dc.ExtendedProperties.Add("ColumnAdjustable", null);
            dc.ExtendedProperties.Add("Formatter", new FormatH());

            dc = _results.Columns.Add("channels", typeof(string));
            dc.Caption = Msg.Column.Channels;
            dc.ExtendedProperties.Add("ColumnAdjustable", null);

            dc = _results.Columns.Add("weight", typeof(double));
            dc.Caption = Msg.Column.Weight;
            dc.ExtendedProperties.Add("ColumnAdjustable", null);
            dc.ExtendedProperties.Add("Formatter", new FormatWeight());

            dc = _results.Columns.Add("time", typeof(int));
            dc.Caption = Msg.Column.Time;
            dc.ExtendedProperties.Add("ColumnAdjustable", null);

            dc = _results.Columns.Add("application", typeof(string));
            dc.Caption = Msg.Column.Application;
            dc.ExtendedProperties.Add("ColumnAdjustable", null);

            // One result column and one area column are created per channel count, named through
            // Extension.AddIndex like in UpdateRow.
            for (int i = 0; i < Channel.Instance.Count; i++) {
                dc = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
                dc.Caption = Extension.AddIndex(Msg.Column.Channel, i);
                dc.ExtendedProperties.Add("ColumnAdjustable", null);
                dc.ExtendedProperties.Add("Formatter", new FormatH());
            }
            for (int i = 0; i < Channel.Instance.Count; i++) {
                dc = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
                dc.Caption = Extension.AddIndex(Msg.Column.Area, i);
                dc.ExtendedProperties.Add("ColumnAdjustable", null);
            }

            // DataView.Find searches by the sort key, so this id sort is required by
            // GetSampleDescription and GetReportItem.
            _results.DefaultView.Sort = string.Format("{0} ASC", "id");
        }

        /// <summary>
        /// Graphs every selected result and returns the info lines. With null ids it clears the
        /// graph to the config's TimeMax and returns null.
        /// </summary>
        public override string[] CurrentChanged(DateTime[] ids) {
            if (ids != null) {
                BLOBBase blob = GetBLOB(ids[0]);
                // Each sample gets four curve slots, so sample i's curve j lands at i * 4 + j. The
                // time axis uses the largest TimeMax among the samples.
                double[][] data = new double[ids.Length * 4][];
                int timeMax = blob.TimeMax;
                for (int i = 0; i < ids.Length; i++) {
                    BLOBBase iblob = GetBLOB(ids[i]);
                    if (iblob.Data != null) {
                        for (int j = 0; j < iblob.Data.Length; j++)
                            data[i * 4 + j] = iblob.Data[j];
                    }
                    if (iblob.TimeMax > timeMax) timeMax = iblob.TimeMax;
                }
                ChildGraph.LoadGraph(data, ids, timeMax, 10, null);

                ArrayList list = new ArrayList();
                // Above CommonUser level, channels 0 and 1 of the first selected result are
                // detailed. The lines show "* " for a disabled channel, the data length, the
                // stored result before and after unit correction, and the result recalculated with
                // the current config factors.
                if (App.UserLevel > (int)UserType.CommonUser) {
                    list.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
                    for (int i = 0; i < 2; i++) {
                        string line = string.Format("- {0}: ", i);
                        if (blob.Channels[i] == false) line += "* ";
                        if (blob.Data[i] != null)
                            line += string.Format("[{0}]", blob.Data[i].Length);
                        list.Add(line);
                        double r = blob.Results[i];
                        r = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), r, false);
                        line = string.Format("{0} ({1})", FormatH.Format(r), blob.Results[i].ToString(App.NumberFormat));
                        list.Add(line);
                        r = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure);
                        r = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), r, false);
                        line = string.Format("{0} ({1})", FormatH.Format(r), r.ToString(App.NumberFormat));
                        list.Add(line);
                    }
                }

                // Results of 1000 or more are left out of the statistics, like the NaN
                // substitution in GetReportItem. The relative deviation is dev * 100 / aver, so an
                // average of 0.002 with a deviation of 0.00004 shows 2 %.
                if (ids != null && ids.Length > 1) {
                    ArrayList loaded = new ArrayList();
                    foreach (DateTime id in ids) {
                        blob = GetBLOB(id);
                        double x = Common.GetResult('H', blob, false);
                        if (x < 1000) loaded.Add(x);
                    }
                    double aver, dev;
                    aver = App.CalculateAverage((double[])loaded.ToArray(typeof(double)));
                    dev = App.CalculateDeviation((double[])loaded.ToArray(typeof(double)));
                    if (!double.IsNaN(dev)) {
                        list.Add(null);
                        list.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
                        list.Add(aver.ToString("F5"));
                        list.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev * 100 / aver));
                    }
                }
                return (string[])list.ToArray(typeof(string));
            } else {
                ChildGraph.LoadGraph(null, null, _config.TimeMax, 10, null);
                return null;
            }
        }

        /// <summary>
        /// Returns the sample id followed by its formatted 'H' value, found through the id-sorted
        /// default view.
        /// </summary>
        public override string GetSampleDescription(DateTime id) {
            DataRowView drv = _results.DefaultView[_results.DefaultView.Find(id)];
            string sample = drv["sample"].ToString();
            sample += string.Format(" ({0})", FormatH.Format(drv["h"]));
            return sample;
        }

        /// <summary>
        /// The field list must stay in the same order and count as the sub-items built by
        /// GetReportItem. The per-channel fields are statistic-only and hidden by default.
        /// </summary>
        public override ChildReport.FieldInfo[] GetReportFields() {
            ArrayList list = new ArrayList();
            ChildReport.FieldInfo field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.DateTime;
            list.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.SampleId;
            list.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Hydrogen;
            field.Statistic = true;
            list.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Channels;
            list.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Weight;
            list.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Time;
            list.Add(field);

            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Application;
            list.Add(field);

            for (int i = 0; i < 2; i++) {
                field = new ChildReport.FieldInfo();
                field.Name = Extension.AddIndex(Msg.Column.Channel, i);
                field.Statistic = true;
                field.Display = false;
                list.Add(field);
            }
            for (int i = 0; i < 2; i++) {
                field = new ChildReport.FieldInfo();
                field.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                field.Statistic = true;
                field.Display = false;
                list.Add(field);
            }
            for (int i = 0; i < 2; i++) {
                field = new ChildReport.FieldInfo();
                field.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                field.Statistic = true;
                field.Display = false;
                list.Add(field);
            }
            // Area fields exist only for indexes 0 to 3 that Channel.Instance reports as channels,
            // matching the loop in GetReportItem.
            for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Area, i);
                    field.Statistic = true;
                    field.Display = false;
                    list.Add(field);
                }

            return (ChildReport.FieldInfo[])list.ToArray(typeof(ChildReport.FieldInfo));
        }

        /// <summary>
        /// Builds one report row from the stored blob and the table's visible columns. The text is
        /// formatted before a value of 1000 or more is replaced with NaN, so the report still
        /// prints the value but statistics skip it.
        /// </summary>
        public override ChildReport.ItemInfo GetReportItem(DateTime id) {
            DataRowView drv = _results.DefaultView[_results.DefaultView.Find(id)];
            BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])drv["blob"], typeof(BLOB));
            double[][] data = Common.DecodeForCalculation(blob.Data);
            ChildReport.ItemInfo item = new ChildReport.ItemInfo();
            ArrayList subList = new ArrayList();
            ChildReport.SubItemInfo subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.DateTime;
            subItem.Text = FormatId.Format(id);
            subItem.Value = id;
            subList.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.SampleId;
            subItem.Text = blob.SampleID.ToString();
            subList.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Hydrogen;
            subItem.Value = drv["h"];
            subItem.Text = FormatH.Format(subItem.Value);
            if ((double)subItem.Value >= 1000) subItem.Value = double.NaN;
            subList.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Channels;
            subItem.Text = drv["channels"].ToString();
            subList.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Weight;
            subItem.Text = FormatWeight.Format(drv["weight"]);
            subList.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Time;
            subItem.Text = drv["time"].ToString();
            subList.Add(subItem);

            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Application;
            subItem.Text = drv["application"].ToString();
            subList.Add(subItem);

            for (int i = 0; i < 2; i++) {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Extension.AddIndex(Msg.Column.Channel, i);
                subItem.Value = blob.Results[i];
                subItem.Text = FormatH.Format(subItem.Value);
                if ((double)subItem.Value >= 1000) subItem.Value = double.NaN;
                subList.Add(subItem);
            }
            for (int i = 0; i < 2; i++) {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                // Recalculated uses the current config factors, while Calibration below comes from
                // the factors stored with the measurement.
                subItem.Value = _config.Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
                subItem.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)subItem.Value, false);
                subItem.Text = FormatH.Format(subItem.Value);
                if ((double)subItem.Value >= 1000) subItem.Value = double.NaN;
                subList.Add(subItem);
            }
            for (int i = 0; i < 2; i++) {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                subItem.Value = blob.Factors[i].Calibration;
                subItem.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
                subList.Add(subItem);
            }
            for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
                    subItem = new ChildReport.SubItemInfo();
                    subItem.Name = Extension.AddIndex(Msg.Column.Area, i);
                    // Same area formula as UpdateRow, computed from the stored factor's linearity.
                    subItem.Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
                    subItem.Text = ((double)subItem.Value).ToString(App.NumberFormat);
                    subList.Add(subItem);
                }

            item.Index = subList.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
            return item;
        }

        public override int GetTCChannel() {
            return 0;
        }

        /// <summary>
        /// Exports only the 'H' result. Unlike UpdateRow and CurrentChanged, it passes true as
        /// GetResult's third argument.
        /// </summary>
        public override LimsData LimsExport(DateTime id) {
            BLOBBase blob = GetBLOB(id);
            LimsData limsData = new LimsData();
            double r = Common.GetResult('H', blob, true);
            limsData.AddResult(LimsData.Element.h, r);
            return limsData;
        }
    }
}
