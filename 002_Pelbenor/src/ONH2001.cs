/*
 * Drives an analyser with two furnace types, told apart by digital input bit 0x10, each with its
 * own settings: ConfigH saved as config.xml and ConfigN as config2.xml, and GetConfig returns the
 * one matching the furnace last seen. Init loads both and subscribes
 * PelbenorCom_StatusUpdatedUnsafe, which raises or clears error statuses and turns outputs off on
 * faults or timeouts. AnalysisStart steps a tick-driven state machine through outgassing, purging,
 * stabilizing, sample drop and a furnace power profile, integrating ADC readings into a BLOB.
 * Stored BLOBs are deserialized from the results table to fill rows, reports, statistics and
 * export data.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Pelbenor
{
    /// <summary>
    /// Holds both configs plus hardware-watching counters. _furnaceH, _noPressure and the three
    /// tick counters are written both by the status handler, which may run off the UI thread (hence
    /// its InvokeRequired check), and by AnalysisStart or EnableFlow, so their meaning must stay in
    /// step across those methods.
    /// </summary>
    public class ONH2001 : DeviceBase
    {
        /// <summary>
        /// Starts true so that the first status update without a pressure fault turns output bits
        /// 0x2c on; until then EnableFlow does not set those bits.
        /// </summary>
        bool _noPressure = true;
        /// <summary>
        /// Furnace type from input bit 0x10, where a cleared bit means H. Starting true makes
        /// GetConfig hand out ConfigH until the first status update reports otherwise; each change
        /// triggers ChangeFurnaceType.
        /// </summary>
        bool _furnaceH = true;
        /// <summary>
        /// File name for the N furnace config; the H config always goes to config.xml in the
        /// profile folder, both in Init and in Deinit.
        /// </summary>
        const string Config2Name = "config2.xml";

        /// <summary>
        /// Settings used while the H furnace is detected. Every setter stores the value and calls
        /// OnChanged, and each Default attribute repeats the initializer of its backing field
        /// below, so a changed default must be edited in both places. It differs from ConfigN only
        /// in the DeviceIRTMax default (65 instead of 60) and in its constructor, which registers
        /// more defaults.
        /// </summary>
        public class ConfigH : ConfigBase, Common.ITCCell, Common.ITCFurnace, Common.IGasCalibration, Common.IDevice
        {
            /// <summary>
            /// When on, the finishing sequence of AnalysisStart drops the sample again for 2 s, but
            /// only if the stage 7 drop ran in that analysis.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(false)]
            public bool SampleDropAfter
            {
                get { return _sampleDropAfter; }
                set
                {
                    _sampleDropAfter = value;
                    OnChanged();
                }
            }
            /// <summary>
            /// Seconds that stage 7 waits, with the drop output off, before the shake pulse; 0
            /// skips the pulse and moves on after a shorter fixed wait.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(3)]
            public int SampleShake
            {
                get { return _sampleShake; }
                set
                {
                    _sampleShake = value;
                    OnChanged();
                }
            }
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(0)]
            public int AnalysisPostwaiting
            {
                get { return _analysisPostwaiting; }
                set
                {
                    // Out-of-range values are clamped rather than rejected: 200 becomes 180 and -5
                    // becomes 0. The finishing sequence waits this many seconds as twice as many
                    // 500 ms sleeps.
                    _analysisPostwaiting = value;
                    if (_analysisPostwaiting < 0) _analysisPostwaiting = 0;
                    if (_analysisPostwaiting > 180) _analysisPostwaiting = 180;
                    OnChanged();
                }
            }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(45)]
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
            [Default(65)]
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
            [Default(15)]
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
            [Default(0)]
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
            [Default(6)]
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
            [Default(18)]
            public double DevicePumpValveMax
            {
                get { return _devicePumpValveMax; }
                set
                {
                    _devicePumpValveMax = value;
                    OnChanged();
                }
            }
            /// <summary>
            /// Furnace cell timings and power, hidden from the property grid and read by
            /// AnalysisStart through Common.ITCCell. Times are in seconds and compared with ticks
            /// times two; PowerOutgas is written to DAC 3 during stage 0.
            /// </summary>
            [Browsable(false)]
            [Default(30)]
            public int TimeOutgas
            {
                get { return _timeOutgas; }
                set
                {
                    _timeOutgas = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(4)]
            public double PowerOutgas
            {
                get { return _powerOutgas; }
                set
                {
                    _powerOutgas = value;
                    OnChanged();
                }
            }
            /// <summary>
            /// When on, stage 1 moves DAC 3 to the first profile level instead of -5, and stage 8
            /// does not switch output 2 or DAC 3, so heating is not interrupted between outgassing
            /// and analysis.
            /// </summary>
            [Browsable(false)]
            [Default(false)]
            public bool ContinousPower
            {
                get { return _continousPower; }
                set
                {
                    _continousPower = value;
                    OnChanged();
                }
            }
            /// <summary>
            /// Selects the manual load stages 3 to 5 instead of the automatic drop in stage 7.
            /// </summary>
            [Browsable(false)]
            [Default(false)]
            public bool ManualLoad
            {
                get { return _manualLoad; }
                set
                {
                    _manualLoad = value;
                    OnChanged();
                }
            }
            /// <summary>
            /// Heating profile levels. AnalysisStart clones this array and in stage 8 expands each
            /// level into Time*2 steps ramping from Power1 toward Power2.
            /// </summary>
            [Browsable(false)]
            public Common.TCLevelClass[] TCLevel
            {
                get { return _TCLevel; }
                set
                {
                    _TCLevel = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(10)]
            public int TimePurge
            {
                get { return _timePurge; }
                set
                {
                    _timePurge = value;
                    OnChanged();
                }
            }
            /// <summary>
            /// Seconds in stage 6 before the baseline wait begins; it also fixes the ticks at which
            /// output bit 0x100 is pulsed.
            /// </summary>
            [Browsable(false)]
            [Default(20)]
            public int TimeStability
            {
                get { return _timeStability; }
                set
                {
                    _timeStability = value;
                    OnChanged();
                }
            }
            /// <summary>
            /// Seconds of the analysis stage during which IR channel readings are held at the start
            /// average; the smaller of this and IntegrationDelayTC decides when integration begins
            /// at all.
            /// </summary>
            [Browsable(false)]
            [Default(0)]
            public int IntegrationDelayIR
            {
                get { return _integrationDelayIR; }
                set
                {
                    _integrationDelayIR = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(0)]
            public int IntegrationDelayTC
            {
                get { return _integrationDelayTC; }
                set
                {
                    _integrationDelayTC = value;
                    OnChanged();
                }
            }
            /// <summary>
            /// Gas calibration timing in seconds: AnalysisStart keeps output bits 0x1800 on for
            /// GasT1 seconds, then only 0x800 for GasT2 seconds, counted as 500 ms sleeps, so GasT1
            /// = 5 gives 10 sleeps.
            /// </summary>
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
            /// Backing fields; each initializer must equal the Default attribute on its property.
            /// </summary>
            bool _sampleDropAfter = false;
            int _sampleShake = 3;
            int _analysisPostwaiting = 0;
            double _deviceIRTMin = 45;
            double _deviceIRTMax = 65;
            double _deviceNormalFlow = 15;
            double _devicePumpValveK = 5.4545;
            double _devicePumpValveB = 0;
            double _devicePumpValveMin = 6;
            double _devicePumpValveMax = 18;
            int _timeOutgas = 30;
            double _powerOutgas = 4;
            bool _continousPower = false;
            bool _manualLoad = false;
            /// <summary>
            /// Each instance builds its own one-level array, so the H and N configs never share a
            /// TCLevel array.
            /// </summary>
            Common.TCLevelClass[] _TCLevel = new Common.TCLevelClass[]{ new Common.TCLevelClass(30, 3, 3) };
            int _timePurge = 10;
            int _timeStability = 20;
            int _integrationDelayIR = 0;
            int _integrationDelayTC = 0;
            int _gasT1 = 5;
            int _gasT2 = 3;

            /// <summary>
            /// Registers defaults by name through SetDefault, including the four numbered TimeMax
            /// and TimeMin entries, which ConfigN leaves unset.
            /// </summary>
            public ConfigH()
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
                SetDefault("BaseLineOldDeviation", 5);
            }
        }

        /// <summary>
        /// Settings used while the N furnace is detected (input bit 0x10 set). Members and defaults
        /// mirror ConfigH, except that DeviceIRTMax defaults to 60 and the constructor registers
        /// only BaseLineOldDeviation.
        /// </summary>
        public class ConfigN : ConfigBase, Common.ITCCell, Common.ITCFurnace, Common.IGasCalibration, Common.IDevice
        {
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(false)]
            public bool SampleDropAfter
            {
                get { return _sampleDropAfter; }
                set
                {
                    _sampleDropAfter = value;
                    OnChanged();
                }
            }
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(3)]
            public int SampleShake
            {
                get { return _sampleShake; }
                set
                {
                    _sampleShake = value;
                    OnChanged();
                }
            }
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(0)]
            public int AnalysisPostwaiting
            {
                get { return _analysisPostwaiting; }
                set
                {
                    // Same 0 to 180 clamp as in ConfigH; keep the two in step.
                    _analysisPostwaiting = value;
                    if (_analysisPostwaiting < 0) _analysisPostwaiting = 0;
                    if (_analysisPostwaiting > 180) _analysisPostwaiting = 180;
                    OnChanged();
                }
            }
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(45)]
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
            [Default(60)]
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
            [Default(15)]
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
            [Default(0)]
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
            [Default(6)]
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
            [Default(18)]
            public double DevicePumpValveMax
            {
                get { return _devicePumpValveMax; }
                set
                {
                    _devicePumpValveMax = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(30)]
            public int TimeOutgas
            {
                get { return _timeOutgas; }
                set
                {
                    _timeOutgas = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(4)]
            public double PowerOutgas
            {
                get { return _powerOutgas; }
                set
                {
                    _powerOutgas = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(false)]
            public bool ContinousPower
            {
                get { return _continousPower; }
                set
                {
                    _continousPower = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(false)]
            public bool ManualLoad
            {
                get { return _manualLoad; }
                set
                {
                    _manualLoad = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            public Common.TCLevelClass[] TCLevel
            {
                get { return _TCLevel; }
                set
                {
                    _TCLevel = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(10)]
            public int TimePurge
            {
                get { return _timePurge; }
                set
                {
                    _timePurge = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(20)]
            public int TimeStability
            {
                get { return _timeStability; }
                set
                {
                    _timeStability = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(0)]
            public int IntegrationDelayIR
            {
                get { return _integrationDelayIR; }
                set
                {
                    _integrationDelayIR = value;
                    OnChanged();
                }
            }
            [Browsable(false)]
            [Default(0)]
            public int IntegrationDelayTC
            {
                get { return _integrationDelayTC; }
                set
                {
                    _integrationDelayTC = value;
                    OnChanged();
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

            bool _sampleDropAfter = false;
            int _sampleShake = 3;
            int _analysisPostwaiting = 0;
            double _deviceIRTMin = 45;
            /// <summary>
            /// Must stay 60 to match the Default attribute on DeviceIRTMax; this is the one field
            /// whose initial value differs from ConfigH.
            /// </summary>
            double _deviceIRTMax = 60;
            double _deviceNormalFlow = 15;
            double _devicePumpValveK = 5.4545;
            double _devicePumpValveB = 0;
            double _devicePumpValveMin = 6;
            double _devicePumpValveMax = 18;
            int _timeOutgas = 30;
            double _powerOutgas = 4;
            bool _continousPower = false;
            bool _manualLoad = false;
            Common.TCLevelClass[] _TCLevel = new Common.TCLevelClass[]{ new Common.TCLevelClass(30, 3, 3) };
            int _timePurge = 10;
            int _timeStability = 20;
            int _integrationDelayIR = 0;
            int _integrationDelayTC = 0;
            int _gasT1 = 5;
            int _gasT2 = 3;

            public ConfigN()
            {
                SetDefault("BaseLineOldDeviation", 5);
            }
        }

        /// <summary>
        /// Both configs stay loaded at once and _furnaceH picks which one GetConfig returns. They
        /// are null until Init or CreateProfile runs, and GetConfig creates defaults if asked
        /// earlier.
        /// </summary>
        ConfigH _configH = null;
        ConfigN _configN = null;

        /// <summary>
        /// Reacts to a furnace switch. ConfigBase.Enumerate and OnChanged refresh what depends on
        /// the active config, which GetConfig now picks by the new _furnaceH. EnableFlow then
        /// re-arms gas flow, and Units.DisplayUnits refreshes units. Init calls this last, after
        /// both configs are loaded, and the status handler calls it on the UI thread.
        /// </summary>
        void ChangeFurnaceType()
        {
            ConfigBase.Enumerate(false);
            ConfigBase.OnChanged();
            EnableFlow();
            Units.DisplayUnits();
        }

        /// <summary>
        /// Called on each status update from PelbenorCom. The checks run in a fixed order every
        /// time, and one update counts as one step for _flowTime, _furnacePurge and _triggerTime
        /// alike.
        /// </summary>
        void PelbenorCom_StatusUpdatedUnsafe()
        {
            // Outside an analysis, every 20th update (Counter 0, 20, 40 and so on) also requests
            // the internal ADC values; during an analysis this request is skipped.
            if ( !Analysis.IsRunning && PelbenorCom.Counter % 20 == 0 ) PelbenorCom.SendAdcInternal();

            // UI work after a change is posted with BeginInvoke when needed, so this handler does
            // not wait for the UI thread.
            bool furnaceH = (PelbenorCom.DigitalInputs & 0x10) == 0;
            if ( furnaceH != _furnaceH )
            {
                _furnaceH = furnaceH;
                if ( FormMain.Instance.InvokeRequired )
                    FormMain.Instance.BeginInvoke(new MethodInvoker(delegate() { ChangeFurnaceType(); }));
                else ChangeFurnaceType();
            }

            // Gas saving: while output bit 0x20 stays on outside an analysis, _flowTime counts
            // updates. After more than TimeFlow*2 of them (61 when TimeFlow is 30), the GasSaving
            // status is raised and bits 0x24 are turned off; EnableFlow later clears the status
            // and turns the flow bits back on. With TimeFlow 0, or during an analysis, the counter
            // is left as it is.
            if ( !Analysis.IsRunning && GetConfig().TimeFlow > 0 )
            {
                if ( ( PelbenorCom.DigitalOutputs & (ushort)0x20 ) != 0 )
                {
                    _flowTime++;
                    if ( _flowTime > GetConfig().TimeFlow * 2 )
                    {
                        ChildStatus.AddStatus(Msg.Status.GasSaving, true);
                        PelbenorCom.SetOut(0, 0x24);
                        _flowTime = 0;
                    }
                }
                else _flowTime = 0;
            }

            // While output bits 0x8000 and 0x40 are both on, _furnacePurge counts updates. The
            // post-increment compares the old value, so with a purge time of 10 bit 0x40 is
            // switched off on the 22nd update. AnalysisStart resets the counter on every tick of
            // its outgas and purge stages, so this limit does not trip then.
            if ( ( PelbenorCom.DigitalOutputs & 0x8000 ) != 0 && ( PelbenorCom.DigitalOutputs & 0x40 ) != 0 )
            {
                if ( _furnacePurge++ > Profile.Instance.HiddenFurnaceTcPurgeTime * 2 ) PelbenorCom.SetOut(0, 0x40);
            }
            else _furnacePurge = 0;

            // Input bit 0x01 raises the carrier gas pressure error and turns off any of output
            // bits 0x2c that are on. _noPressure remembers this, so the bits are turned on again
            // once, on the first update after the input clears, rather than on every update.
            if ( ( PelbenorCom.DigitalInputs & 0x01 ) != 0 )
            {
                ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
                if ( ( PelbenorCom.DigitalOutputs & 0x2c ) != 0 ) PelbenorCom.SetOut(0, 0x2c);
                _noPressure = true;
            }
            else
            {
                ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
                if ( _noPressure )
                {
                    PelbenorCom.SetOut(0x2c, 0);
                    _noPressure = false;
                }
            }
            // Inputs 2 (water flow) and 4 (overheating) each raise their own error and turn off
            // output bit 2. Each status is deleted on its own once its input clears, but output 2
            // is not turned back on here.
            if ( ( PelbenorCom.DigitalInputs & 2 ) != 0 )
            {
                ChildStatus.AddStatus(Msg.Status.Error.WaterFlow, true);
                PelbenorCom.SetOut(0, 2);
            }
            else ChildStatus.DeleteStatus(Msg.Status.Error.WaterFlow);

            if ( ( PelbenorCom.DigitalInputs & 4 ) != 0 )
            {
                ChildStatus.AddStatus(Msg.Status.Error.Overheating, true);
                PelbenorCom.SetOut(0, 2);
            }
            else ChildStatus.DeleteStatus(Msg.Status.Error.Overheating);

            // While output bit 2 is on, output bit 0x10 is pulsed. When it is found on, it is
            // turned off and _triggerTime is reset; once more than 20 updates pass, it is turned
            // on again, so it is on for one update in every 22. The counter keeps running while
            // output 2 is off, so the first pulse can start in the very update in which output 2
            // is first seen on.
            _triggerTime++;
            if ( ( PelbenorCom.DigitalOutputs & 0x2 ) != 0 )
            {
                if ( ( PelbenorCom.DigitalOutputs & 0x10 ) != 0 )
                {
                    PelbenorCom.SetOut(0, 0x10);
                    _triggerTime = 0;
                }
                else
                {
                    if ( _triggerTime > 20 ) PelbenorCom.SetOut(0x10, 0);
                }
            }
            // Runs on every update after the output handling, whether or not an analysis is
            // running.
            Common.BaselineCheck();
        }

        /// <summary>
        /// Update counters used by the status handler. AnalysisStart and EnableFlow reset _flowTime
        /// and AnalysisStart resets _furnacePurge, so changing their units affects both sides.
        /// </summary>
        int _flowTime;
        int _triggerTime;
        int _furnacePurge;

        /// <summary>
        /// Called from Init, from Hook.Event and after a furnace switch. Outside an analysis and
        /// outside offline mode, it clears the gas saving status and restarts its counter. It turns
        /// output bits 0x2c on only when pressure is known to be good and bit 0x20 is still off, so
        /// an active flow is not switched again.
        /// </summary>
        void EnableFlow()
        {
            if ( !Analysis.IsRunning && !App.IsOfflineMode )
            {
                ChildStatus.DeleteStatus(Msg.Status.GasSaving);
                _flowTime = 0;
                if ( !_noPressure && ( PelbenorCom.DigitalOutputs & 0x20 ) == 0 ) PelbenorCom.SetOut(0x2c, 0);
            }
        }

        /// <summary>
        /// Fills a results row from its serialized BLOB. Column names must match those created in
        /// DataInit, and "o" is written only under the same IsElement('O') condition that creates
        /// it.
        /// </summary>
        protected override void UpdateRow(DataRow row)
        {
            ONH2001.BLOB blob = (ONH2001.BLOB) BLOBBase.Deserialize((byte[]) row["blob"], typeof (ONH2001.BLOB));

            row["sample"] = blob.SampleID;
            row["weight"] = blob.SampleWeight;
            // Ticks count integration points at two per second, so integer division gives whole
            // seconds: 121 ticks show as 60.
            row["time"] = blob.Ticks/2;
            row["application"] = blob.Application;

            if ( Channel.Instance.IsElement('O') ) row["o"] = Common.GetResult('O', blob, false);
            // The TC result belongs to whichever furnace ran: H puts it in h, N in n. The other
            // column gets 1001, above the 1000 limit at which GetReportItem turns values into NaN
            // and CurrentChanged leaves them out of statistics.
            if ( blob.FurnaceH )
            {
                row["n"] = 1001;
                row["h"] = Common.GetResult('T', blob, false);
            }
            else
            {
                row["n"] = Common.GetResult('T', blob, false);
                row["h"] = 1001;
            }

            // Channels disabled for this run get NaN in both their result and area columns.
            // Enabled ones get the stored result and an area computed from the decoded data with
            // the stored linearity and the other three arguments set to 1.
            double[][] data = Common.DecodeForCalculation(blob.Data);
            for ( int i = 0; i < Channel.Instance.Count; i++ )
            {
                if ( blob.Channels[i] )
                {
                    row[Extension.AddIndex("channel", i)] = blob.Results[i];
                    row[Extension.AddIndex("area", i)] = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1);
                }
                else
                {
                    row[Extension.AddIndex("channel", i)] = double.NaN;
                    row[Extension.AddIndex("area", i)] = double.NaN;
                }
            }

            // An H run prints as "H " followed by Common.DecodeChannels of the channel flags; an N
            // run starts with "N ".
            row["channels"] = (blob.FurnaceH ? "H " : "N ") + Common.DecodeChannels(blob.Channels);
        }

        /// <summary>
        /// Looks the row up by primary key. An id with no row makes Find return null, so the
        /// indexer throws; the catch logs it and returns null, as it does for a failed deserialize.
        /// </summary>
        public override BLOBBase GetBLOB(DateTime id)
        {
            try
            {
                return (ONH2001.BLOB) BLOBBase.Deserialize((byte[]) _results.Rows.Find(id)["blob"], typeof (ONH2001.BLOB));
            }
            catch ( Exception ex )
            {
                App.DumpError(ex, "Can't ONH2001.GetBLOB for id = " + id); 
            }
            return null;
        }

        /// <summary>
        /// Returns false when the config files fail the check or the controller reports version 2
        /// firmware; offline mode skips every hardware step.
        /// </summary>
        public override bool StartupTest()
        {
            if ( !Common.CheckConfigFiles(typeof (ONH2001.ConfigH), typeof (ONH2001.ConfigN), Config2Name) ) return false;
            if ( !App.IsOfflineMode )
            {
                Com.DeviceTC = true;
                if ( PelbenorCom.IsVersion2 )
                {
                    FormStartup.LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version),
                        FormStartup.StateUpdateMode.ErrorIcon);
                    return false;
                }
                // The stored outputs, with bit 0x8000 masked off, must all be zero at start.
                // Otherwise both values are logged, and zero is written back and stored, so the
                // device starts with these outputs off. Bit 0x8000 is left out of the comparison;
                // AnalysisStart reads it in the manual load stages.
                ushort digitalOutputs = 0;
                if ( digitalOutputs != ( PelbenorCom.DigitalOutputs & 0x7fff ) )
                {
                    FormStartup.LogMessage(Msg.Startup.Eeprom);
                    FormStartup.LogMessage(string.Format("{0}, {1}", PelbenorCom.DigitalOutputs, digitalOutputs));
                    PelbenorCom.DigitalOutputs = digitalOutputs;
                    PelbenorCom.SendStoreOutputs(digitalOutputs);
                }
                // DAC 3, shown during analysis as furnace power, gets -5, the same value
                // AnalysisStart writes to it whenever a heating step ends; the other three DACs
                // get 0.
                PelbenorCom.SendSetDac(new double[]{ 0, 0, 0, -5 });
            }
            return true;
        }

        /// <summary>
        /// Windows are created first; ChildLinearity and ChildMPCalibration are created only for
        /// users above CommonUser. The handler and Hook.Event are subscribed before the configs are
        /// loaded. base.Init then runs with both configs in place, and ChangeFurnaceType last
        /// applies the furnace currently known.
        /// </summary>
        public override void Init(FormMain parent, bool config)
        {
            new ChildComTest().MdiParent = parent;
            if ( App.UserLevel > (int)UserType.CommonUser )
            {
                new ChildLinearity().MdiParent = parent;
                new ChildMPCalibration().MdiParent = parent;
            }
            new ChildState().MdiParent = parent;
            ChildState.ShowItems(ChildState.Item.OH901, ChildState.Item.None);
            new ChildBaseLineOld().MdiParent = parent;
            new ChildConfig().MdiParent = parent;
            new ChildGraph(10.0, false).MdiParent = parent;
            new ChildAnalysis().MdiParent = parent;
            ChildAnalysis.ShowItems(ChildAnalysis.Item.OH900, ChildAnalysis.Item.None);
            new ChildDataBase().MdiParent = parent;
            new ChildStatus().MdiParent = parent;
            new ChildReport().MdiParent = parent;
            new ChildLoader(false).MdiParent = parent;
            new ChildPower().MdiParent = parent;
            new ChildCalibrate().MdiParent = parent;
            PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
            Hook.Event += EnableFlow;
            EnableFlow();

            // The file pairing is fixed: ConfigH from config.xml and ConfigN from Config2Name,
            // matching Deinit and the check in StartupTest.
            _configH = (ONH2001.ConfigH) ConfigBase.Deserialize(Path.Combine(Profile.Instance.FullPath, "config.xml"),
                typeof (ONH2001.ConfigH));
            _configN = (ONH2001.ConfigN) ConfigBase.Deserialize(Path.Combine(Profile.Instance.FullPath, Config2Name),
                typeof (ONH2001.ConfigN));
            ConfigBase.OnChanged();
            base.Init(parent, false);
            ChangeFurnaceType();
        }

        /// <summary>
        /// Builds a fresh profile. It creates new configs for both furnaces, sets linearity 5.0 on
        /// O channels and 9.999999e+6 on T channels, and gives both the same TimeMin, TimeMax and
        /// BaseLineOldDeviation. Deinit then writes both files. NewIR and NewTC are set true, which
        /// selects the newer signal formulas in AnalysisStart.
        /// </summary>
        public override void CreateProfile()
        {
            _configH = new ConfigH();
            _configN = new ConfigN();
            for ( int i = 0; i < Channel.Instance.Count; i++ )
            {
                if ( Channel.Instance.Channels[i] == 'O' )
                    _configN.Factors[i].Linearity = _configH.Factors[i].Linearity = 5.0;
                if ( Channel.Instance.Channels[i] == 'T' )
                    _configN.Factors[i].Linearity = _configH.Factors[i].Linearity = 9.999999e+6;
            }
            _configH.TimeMin = _configN.TimeMin = 30;
            _configH.TimeMax = _configN.TimeMax = 60;
            _configH.BaseLineOldDeviation = _configN.BaseLineOldDeviation = 5;
            Deinit();
            Profile.Instance.NewIR = Profile.Instance.NewTC = true;
            ChildGraph.InitColors();
            ChildBaseLineOld.InitColors();
        }

        /// <summary>
        /// Saves both configs to the profile folder. CreateProfile also uses it to write a new
        /// profile, so both configs must be non-null when it runs.
        /// </summary>
        public override void Deinit()
        {
            _configH.Serialize(Path.Combine(Profile.Instance.FullPath, "config.xml"));
            _configN.Serialize(Path.Combine(Profile.Instance.FullPath, Config2Name));
        }

        /// <summary>
        /// Creates default configs if none exist yet, so callers before Init still get an object.
        /// The choice follows _furnaceH, which the status handler can change at any update, so
        /// AnalysisStart reads the config once at start.
        /// </summary>
        public override ConfigBase GetConfig()
        {
            if ( _configH == null ) _configH = new ConfigH();
            if ( _configN == null ) _configN = new ConfigN();
            return _furnaceH ? (ConfigBase)_configH : _configN;
        }

        /// <summary>
        /// Routes by type: a ConfigH replaces the H config, and anything else is cast to ConfigN
        /// and replaces the N config, whichever furnace is active, before the base class handles
        /// it.
        /// </summary>
        public override void SetConfig(ConfigBase config)
        {
            if ( config is ConfigH ) _configH = (ConfigH) config;
            else _configN = (ConfigN) config;
            base.SetConfig(config);
        }

        /// <summary>
        /// Builds the results table schema; UpdateRow, GetSampleDescription and GetReportItem read
        /// and write these columns by name. id is the primary key so GetBLOB can use Rows.Find, and
        /// the default view is sorted by id so DataView.Find by id works in GetSampleDescription
        /// and GetReportItem.
        /// </summary>
        public override void DataInit()
        {
            _results = new DataTable();
            DataColumn dataColumn = _results.Columns.Add("id", typeof (DateTime));
            dataColumn.Caption = Msg.Column.DateTime;
            _results.PrimaryKey = new DataColumn[]{ dataColumn };
            dataColumn.ExtendedProperties.Add("Formatter", new FormatId());

            dataColumn = _results.Columns.Add("blob", typeof(byte[]));
            // The serialized BLOB is kept in the row but hidden from mapping; every other column
            // is derived from it in UpdateRow.
            dataColumn.ColumnMapping = MappingType.Hidden;
            dataColumn = _results.Columns.Add("sample", typeof (string));
            dataColumn.Caption = Msg.Column.SampleId;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            // The oxygen column exists only when an O channel is configured, and every writer and
            // reader of "o" checks the same condition.
            if ( Channel.Instance.IsElement('O') )
            {
                dataColumn = _results.Columns.Add("o", typeof(double));
                dataColumn.Caption = Msg.Column.Oxygen;
                dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
                dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            // n and h are always present; for each run, one of them holds the 1001 placeholder set
            // in UpdateRow.
            dataColumn = _results.Columns.Add("n", typeof(double));
            dataColumn.Caption = Msg.Column.Nitrogen;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
            dataColumn = _results.Columns.Add("h", typeof(double));
            dataColumn.Caption = Msg.Column.Hydrogen;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
            dataColumn = _results.Columns.Add("channels", typeof (string));
            dataColumn.Caption = Msg.Column.Channels;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            dataColumn = _results.Columns.Add("weight", typeof (double));
            dataColumn.Caption = Msg.Column.Weight;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            dataColumn.ExtendedProperties.Add("Formatter", new FormatWeight());
            dataColumn = _results.Columns.Add("time", typeof (int));
            dataColumn.Caption = Msg.Column.Time;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            dataColumn = _results.Columns.Add("application", typeof (string));
            dataColumn.Caption = Msg.Column.Application;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            // One result column and one area column per configured channel, named through
            // Extension.AddIndex.
            for ( int i = 0; i < Channel.Instance.Count; i ++ )
            {
                dataColumn = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
                dataColumn.Caption = Extension.AddIndex(Msg.Column.Channel, i);
                dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
                dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            for ( int i = 0; i < Channel.Instance.Count; i ++ )
            {
                dataColumn = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
                dataColumn.Caption = Extension.AddIndex(Msg.Column.Area, i);
                dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            }
            _results.DefaultView.Sort = string.Format("{0} ASC", "id");
        }

        /// <summary>
        /// Shows the selected runs. All their curves go to the graph; power users also get
        /// per-channel details of the first selected run; and with more than one run, mean and
        /// deviation per element are added. Returns the info lines, or null for no selection after
        /// clearing the graph.
        /// </summary>
        public override string[] CurrentChanged(DateTime[] ids)
        {
            if ( ids != null )
            {
                BLOBBase blob = GetBLOB(ids[0]);
                // Each run owns four consecutive graph slots, at run index times 4 plus channel,
                // so channel 1 of the third run (index 2) lands in slot 9. The graph's time axis
                // uses the largest TimeMax among the runs.
                double[][] data = new double[ids.Length * 4][];
                int timeMax = blob.TimeMax;
                for ( int i = 0; i < ids.Length; i++ )
                {
                    BLOBBase b = GetBLOB(ids[i]);
                    if ( b.Data != null )
                    {
                        for ( int j = 0; j < b.Data.Length; j ++ ) data[i*4 + j] = b.Data[j];
                    }
                    if ( b.TimeMax > timeMax ) timeMax = b.TimeMax;
                }

                ChildGraph.LoadGraph(data, ids, timeMax, 10.0, null);
                ArrayList created = new ArrayList();
                if ( App.UserLevel > (int)UserType.CommonUser )
                {
                    created.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
                    // For each channel of the first run, the lines are: its index, "* " when it
                    // was disabled, and the point count in brackets; then the stored result after
                    // unit correction, with its raw value; then a result recalculated with the
                    // current config's factors and the stored weight and pressure.
                    for ( int i = 0; i < Channel.Instance.Count; i++ )
                    {
                        string info = String.Format("- {0}: ", i);
                        if ( !blob.Channels[i] ) info += "* ";
                        if ( blob.Data[i] != null ) info += string.Format("[{0}]", blob.Data[i].Length);
                        created.Add(info);

                        //linearity stuff
                        double result = blob.Results[i];
                        result = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), result, false);
                        created.Add(string.Format("{0} ({1})",
                            FormatResult.Format(result), blob.Results[i].ToString(App.NumberFormat)));
                        // GetConfig follows the furnace detected now, not the run's FurnaceH, so
                        // the recalculated value can come from the other furnace's factors.
                        result = GetConfig().Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure);
                        result = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), result, false);
                        created.Add(string.Format("{0} ({1})",
                            FormatResult.Format(result), result.ToString(App.NumberFormat)));
                    }
                }
                // Statistics use every selected run. Values of 1000 or more, such as the 1001
                // placeholder, are left out, and TC results are split into h or n by each run's
                // furnace.
                if ( ids != null && ids.Length > 1)
                {
                    ArrayList o = new ArrayList();
                    ArrayList n = new ArrayList();
                    ArrayList h = new ArrayList();
                    foreach ( DateTime date in ids )
                    {
                        blob = GetBLOB(date);
                        double x = Common.GetResult('O', blob, false);
                        if ( x < 1000 ) o.Add(x);
                        x = Common.GetResult('T', blob, false);
                        if ( x < 1000 ) { if ( ((ONH2001.BLOB)blob).FurnaceH ) h.Add(x); else n.Add(x); }
                    }
                    double average = App.CalculateAverage((double[])o.ToArray(typeof(double)));
                    double deviation = App.CalculateDeviation((double[])o.ToArray(typeof(double)));
                    // A block is added only when the deviation is not NaN, and a null line
                    // separates the blocks. The relative deviation is deviation*100/average, so a
                    // deviation of 0.001 around 0.05 shows as 2 %.
                    if ( !double.IsNaN(deviation) )
                    {
                        created.Add(null);
                        created.Add(Lngo.Txt("Devices.Data.Info.Oxygen"));
                        created.Add(average.ToString("F5"));
                        created.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
                    }
                    average = App.CalculateAverage((double[])n.ToArray(typeof(double)));
                    deviation = App.CalculateDeviation((double[])n.ToArray(typeof(double)));
                    if ( !double.IsNaN(deviation) )
                    {
                        created.Add(null);
                        created.Add(Lngo.Txt("Devices.Data.Info.Nitrogen"));
                        created.Add(average.ToString("F5"));
                        created.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
                    }
                    average = App.CalculateAverage((double[])h.ToArray(typeof(double)));
                    deviation = App.CalculateDeviation((double[])h.ToArray(typeof(double)));
                    if ( !double.IsNaN(deviation) )
                    {
                        created.Add(null);
                        created.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
                        created.Add(average.ToString("F5"));
                        created.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
                    }
                }
                return (string[]) created.ToArray(typeof (string));
            }
            ChildGraph.LoadGraph(null, null, GetConfig().TimeMax, 10.0, null);
            return null;
        }

        /// <summary>
        /// Joins the sample id with the o value (if present), the n value and the h value; Find
        /// relies on the view being sorted by id, as DataInit sets it.
        /// </summary>
        public override string GetSampleDescription(DateTime id)
        {
            DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
            string result = row["sample"].ToString();
            if ( Channel.Instance.IsElement('O') ) result += string.Format(" ({0})", FormatResult.Format(row["o"]));
            result += string.Format(" ({0})", FormatResult.Format(row["n"]));
            result += string.Format(" ({0})", FormatResult.Format(row["h"]));
            return result;
        }

        /// <summary>
        /// Field order and the conditions for o and for each channel must match the sub-items built
        /// in GetReportItem. Only element and per-channel fields take part in statistics, and
        /// per-channel fields are not displayed by default.
        /// </summary>
        public override ChildReport.FieldInfo[] GetReportFields()
        {
            ArrayList created = new ArrayList();
            ChildReport.FieldInfo field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.DateTime;
            created.Add(field);
            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.SampleId;
            created.Add(field);
            if ( Channel.Instance.IsElement('O') )
            {
                field = new ChildReport.FieldInfo();
                field.Name = Msg.Column.Oxygen;
                field.Statistic = true;
                created.Add(field);
            }
            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Nitrogen;
            field.Statistic = true;
            created.Add(field);
            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Hydrogen;
            field.Statistic = true;
            created.Add(field);
            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Channels;
            created.Add(field);
            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Weight;
            created.Add(field);
            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Time;
            created.Add(field);
            field = new ChildReport.FieldInfo();
            field.Name = Msg.Column.Application;
            created.Add(field);

            // Channel fields loop over four indices with IsChannel rather than
            // Channel.Instance.Count, the same way GetReportItem does.
            for ( int i = 0; i < 4; i++ )
            {
                if ( Channel.Instance.IsChannel(i) )
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    field.Statistic = true;
                    field.Display = false;
                    created.Add(field);
                }
            }
            for ( int i = 0; i < 4; i++ )
            {
                if ( Channel.Instance.IsChannel(i) )
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    field.Statistic = true;
                    field.Display = false;
                    created.Add(field);
                }
            }
            for ( int i = 0; i < 4; i++ )
            {
                if ( Channel.Instance.IsChannel(i) )
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    field.Statistic = true;
                    field.Display = false;
                    created.Add(field);
                }
            }
            for ( int i = 0; i < 4; i++ )
            {
                if ( Channel.Instance.IsChannel(i) )
                {
                    field = new ChildReport.FieldInfo();
                    field.Name = Extension.AddIndex(Msg.Column.Area, i);
                    field.Statistic = true;
                    field.Display = false;
                    created.Add(field);
                }
            }
            return (ChildReport.FieldInfo[]) created.ToArray(typeof (ChildReport.FieldInfo));
        }

        /// <summary>
        /// Builds one report row from the table row and its BLOB. Each element Value becomes NaN at
        /// 1000 or more, so the 1001 placeholder still prints as text but is skipped by statistics.
        /// </summary>
        public override ChildReport.ItemInfo GetReportItem(DateTime id)
        {
            DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
            ONH2001.BLOB blob = (ONH2001.BLOB) BLOBBase.Deserialize((byte[]) row["blob"], typeof (ONH2001.BLOB));
            double[][] data = Common.DecodeForCalculation(blob.Data);

            ArrayList created = new ArrayList();
            ChildReport.SubItemInfo subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.DateTime;
            subItem.Text = FormatId.Format(id);
            subItem.Value = id;
            created.Add(subItem);
            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.SampleId;
            subItem.Text = blob.SampleID;
            created.Add(subItem);
            if ( Channel.Instance.IsElement('O') )
            {
                subItem = new ChildReport.SubItemInfo();
                subItem.Name = Msg.Column.Oxygen;
                subItem.Value = row["o"];
                subItem.Text = FormatResult.Format(subItem.Value);
                if ( (double)subItem.Value >= 1000 ) subItem.Value = double.NaN;
                created.Add(subItem);
            }
            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Nitrogen;
            subItem.Value = row["n"];
            subItem.Text = FormatResult.Format(subItem.Value);
            if ( (double)subItem.Value >= 1000 ) subItem.Value = double.NaN;
            created.Add(subItem);
            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Hydrogen;
            subItem.Value = row["h"];
            subItem.Text = FormatResult.Format(subItem.Value);
            if ( (double)subItem.Value >= 1000 ) subItem.Value = double.NaN;
            created.Add(subItem);
            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Channels;
            subItem.Text = row["channels"].ToString();
            created.Add(subItem);
            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Weight;
            subItem.Text = FormatWeight.Format(row["weight"]);
            created.Add(subItem);
            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Time;
            subItem.Text = row["time"].ToString();
            created.Add(subItem);
            subItem = new ChildReport.SubItemInfo();
            subItem.Name = Msg.Column.Application;
            subItem.Text = row["application"].ToString();
            created.Add(subItem);

            for ( int i = 0; i < 4; i++ )
            {
                if ( Channel.Instance.IsChannel(i) )
                {
                    subItem = new ChildReport.SubItemInfo();
                    subItem.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    subItem.Value = blob.Results[i];
                    subItem.Text = FormatResult.Format(subItem.Value);
                    // A channel result of 1000 or more becomes NaN, as in the element columns
                    // above.
                    if ( (double)subItem.Value >= 1000 ) subItem.Value = double.NaN;
                    created.Add(subItem);
                }
            }
            for ( int i = 0; i < 4; i++ )
            {
                if ( Channel.Instance.IsChannel(i) )
                {
                    subItem = new ChildReport.SubItemInfo();
                    subItem.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    // Recalculated values use the current config's factors, chosen by the furnace
                    // detected now, and the run's weight and pressure, followed by the same unit
                    // correction as in CurrentChanged.
                    subItem.Value = GetConfig().Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
                    subItem.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double) subItem.Value, false);
                    subItem.Text = FormatResult.Format(subItem.Value);
                    if ( (double) subItem.Value >= 1000 ) subItem.Value = double.NaN;
                    created.Add(subItem);
                }
            }
            for ( int i = 0; i < 4; i++ )
            {
                if ( Channel.Instance.IsChannel(i) )
                {
                    subItem = new ChildReport.SubItemInfo();
                    subItem.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    // Calibration and area come from the factors cloned into the BLOB at analysis
                    // start, so later config edits do not change them.
                    subItem.Value = blob.Factors[i].Calibration;
                    subItem.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
                    created.Add(subItem);
                }
            }
            for ( int i = 0; i < 4; i++ )
            {
                if ( Channel.Instance.IsChannel(i) )
                {
                    subItem = new ChildReport.SubItemInfo();
                    subItem.Name = Extension.AddIndex(Msg.Column.Area, i);
                    subItem.Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1);
                    subItem.Text = ((double) subItem.Value).ToString(App.NumberFormat);
                    created.Add(subItem);
                }
            }

            ChildReport.ItemInfo result = new ChildReport.ItemInfo();
            result.Index = created.ToArray(typeof (ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
            return result;
        }

        /// <summary>
        /// Runs one measurement, or a gas calibration when sampleWeight is -1. It returns false
        /// only if stopped while waiting for flow or during the gas calibration valve steps. A
        /// later stop still runs the finishing sequence and returns true, and the result is stored
        /// unless the run was aborted.
        /// </summary>
        public override bool AnalysisStart(double sampleWeight, string sampleId)
        {
            // comWait.Wait is called once per loop iteration, and each iteration is one tick;
            // stage times in seconds are compared with ticks times two.
            using ( ComWait comWait = new ComWait() )
            {
                // The config is captured once, so a furnace switch during the run does not change
                // its timings. The TC sign below follows the furnace stored in the blob at start.
                ConfigBase config = _furnaceH ? (ConfigBase)_configH : _configN;
                Common.ITCCell cellConfig = config as Common.ITCCell;
                // Array.Clone is shallow: replacing the config's TCLevel array during the run does
                // not reach this copy, but the level objects themselves are shared.
                Common.TCLevelClass[] cellConfigTCL = (Common.TCLevelClass[])((Common.ITCCell)config).TCLevel.Clone();
                if ( Furnace.IsOpened(false) ) Furnace.Use(false, false);

                // The flow error stays set while the loop waits for ChildState.IsFlowOk; a stop
                // here returns false before any output changes.
                ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
                while ( !ChildState.IsFlowOk )
                {
                    comWait.Wait();
                    if ( Analysis.IsStop ) return false;
                }

                // Gas calibration: bits 0x1800 are on for GasT1 seconds, then 0x1000 goes off
                // while 0x800 stays on for GasT2 seconds, then 0x800 goes off. On a stop, the bits
                // still on are turned off before returning false.
                if ( sampleWeight == -1 ) //gas calibration
                {
                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
                    PelbenorCom.SetOut(0x1800, 0);
                    for ( int i = 0; i < ((Common.IGasCalibration) config).GasT1*2; i++ )
                    {
                        Thread.Sleep(500);
                        if ( Analysis.IsStop ) { PelbenorCom.SetOut(0, 0x1800); return false; }
                    }

                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
                    PelbenorCom.SetOut(0, 0x1000);
                    for ( int i = 0; i < ((Common.IGasCalibration) config).GasT2*2; i++ )
                    {
                        Thread.Sleep(500);
                        if ( Analysis.IsStop ) { PelbenorCom.SetOut(0, 0x800); return false; }
                    }
                    PelbenorCom.SetOut(0, 0x800);
                    Thread.Sleep(500);
                }
                
                // Output 0x200 is turned off before the run; stage 2 and the finishing sequence
                // switch it on and off only while input 0x200 is clear.
                PelbenorCom.SetOut(0, 0x200);
                ArrayList[] data = new ArrayList[Channel.Instance.Count];
                // The initial capacity is TimeMin*2, the point count for TimeMin seconds at two
                // points per second; the lists grow past it as needed.
                for ( int i = 0; i < Channel.Instance.Count; i++ ) data[i] = new ArrayList( config.TimeMinArray[i]*2 );
                ONH2001.BLOB blob = ONH2001.BLOB.Create();
                blob.FurnaceH = _furnaceH;
                blob.SampleID = sampleId;
                blob.SampleWeight = sampleWeight;
                blob.TimeMax = config.TimeMax;
                blob.Ticks = 0;
                blob.Application = config.Name;
                blob.Pressure = ChildState.AtmosphericPressure;
                // A channel is measured only when it exists in hardware and is enabled in the
                // config; otherwise its flag stays false and integration skips it.
                if ( Channel.Instance.IsChannel(0) && config.Channel1 ) blob.Channels[0] = true;
                if ( Channel.Instance.IsChannel(1) && config.Channel2 ) blob.Channels[1] = true;
                if ( Channel.Instance.IsChannel(2) && config.Channel3 ) blob.Channels[2] = true;
                if ( Channel.Instance.IsChannel(3) && config.Channel4 ) blob.Channels[3] = true;
                blob.Comporator = config.ComporatorArray;
                // Factors are cloned, so results, reports and later recalculations use the factors
                // as they were at the start of this run.
                for ( int i = 0; i < Channel.Instance.Count; i++ )
                    blob.Factors[i] = (Factor) config.Factors[i].Clone();

                // The comparator's IsStopped flags and EndCheck are consulted only in stage 9.
                Comparator comparator = new Comparator(config);
                _flowTime = 0;
                int mode = 0;
                double[] profile = null;
                bool wasShaked = false;
                // One iteration per tick. Every stage transition sets ticks to 0, and the ticks++
                // at the bottom makes the first tick of the new stage count as 1.
                for ( int ticks = 0; ; )
                {
                    // A timeout is only logged; the loop carries on with the last known inputs.
                    if ( !comWait.Wait() ) App.DumpError(null, "Analysis error - timeout");
                    
                    // Any of the pressure, water flow or overheating inputs sets the Terminated
                    // status and calls Analysis.Interrupt before the stop check below.
                    if ( ( PelbenorCom.DigitalInputs & 0x01 ) != 0 || ( PelbenorCom.DigitalInputs & 0x02 ) != 0 || ( PelbenorCom.DigitalInputs & 0x04 ) != 0 )
                    {
                        ChildStatus.SetStatus(Msg.Status.Error.Terminated, true);
                        Analysis.Interrupt();
                    }
                    if ( Analysis.IsStop ) break;

                    bool end = false;
                    String info = String.Format("{0}: {1}\n", Msg.Status.Info.StageTime, ticks/2);
                    switch ( mode )
                    {
                        // Stage 0 runs once. If DAC 3 is above -4 on a real sample, it is first
                        // set to -5 for 2 s. Then bits 0x42 (only 0x40 for gas calibration) go on
                        // and 0x10 goes off, and after 500 ms DAC 3 is set to PowerOutgas, again
                        // only for real samples.
                        case 0:
                            ChildStatus.SetStatus(Msg.Status.Outgassing, false);
                            mode++;
                            ticks = 0;
                            if ( PelbenorCom.Dac[3] > -4 && sampleWeight != -1 )
                            {
                                PelbenorCom.SendSetDac(new double[]{ PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], -5 });
                                Thread.Sleep(2000);
                            }
                            if ( sampleWeight != -1 ) PelbenorCom.SetOut(0x42, 0x10); else PelbenorCom.SetOut(0x40, 0x10);
                            Thread.Sleep(500);
                            if ( sampleWeight != -1 ) PelbenorCom.SendSetDac(new double[]{ PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], cellConfig.PowerOutgas });
                            break;
                        // Stage 1 lasts TimeOutgas seconds; _furnacePurge is held at 0, so the
                        // status handler's purge limit does not turn off bit 0x40.
                        case 1:
                            _furnacePurge = 0;
                            if ( ticks >= cellConfig.TimeOutgas*2 )
                            {
                                ChildStatus.SetStatus(Msg.Status.Purging, false);
                                mode++;
                                ticks = 0;
                                // The else belongs to the inner if. For a real sample without
                                // ContinousPower, output 2 goes off and DAC 3 goes to -5; with
                                // ContinousPower, DAC 3 moves to the first level's Power1 and
                                // stays powered. Gas calibration changes neither.
                                if ( sampleWeight != -1 )
                                if ( !cellConfig.ContinousPower ) 
                                {
                                    PelbenorCom.SetOut(0, 0x2);
                                    PelbenorCom.SendSetDac(new double[]{ PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], -5 });
                                }
                                else PelbenorCom.SendSetDac(new double[]{ PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], cellConfigTCL[0].Power1 });
                            }
                            break;
                        // Stage 2 lasts TimePurge seconds and then turns bit 0x40 off. Manual load
                        // goes to stage 3 and enables the furnace control; otherwise stages 3 to 5
                        // are skipped and stabilizing starts at stage 6.
                        case 2:
                            _furnacePurge = 0;
                            if ( ticks >= cellConfig.TimePurge*2 )
                            {
                                PelbenorCom.SetOut(0, 0x40);
                                if ( cellConfig.ManualLoad )
                                {
                                    ChildStatus.SetStatus(Msg.Status.ManualLoad, false);
                                    ChildAnalysis.FurnaceEnable(true);
                                    mode++;
                                    ticks = 0;
                                }
                                else
                                {
                                    ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
                                    ticks = 0;
                                    mode = 6;
                                }
                                if ( (PelbenorCom.DigitalInputs & 0x200) == 0 ) PelbenorCom.SetOut(0x200, 0);
                            }
                            break;
                        // Stages 3 and 4 wait for output bit 0x8000 to go off and then on again,
                        // one full cycle, before the furnace control is disabled; neither has a
                        // time limit, so only a stop ends the wait.
                        case 3:
                            if ( ( PelbenorCom.DigitalOutputs & 0x8000 ) == 0 ) mode++;
                            break;
                        case 4:
                            if ( ( PelbenorCom.DigitalOutputs & 0x8000 ) != 0 )
                            {
                                ChildAnalysis.FurnaceEnable(false);
                                ticks = 0;
                                mode++;
                            }
                            break;
                        // Stage 5 waits longer than TimePurge seconds (a strict >, one tick more
                        // than stage 2) before stabilizing.
                        case 5:
                            if ( ticks > cellConfig.TimePurge*2 )
                            {
                                ticks = 0;
                                mode++;
                                ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
                            }
                            break;
                        // Stage 6: after TimeStability seconds, the baseline may take up to 60
                        // more seconds. remain = 60 - ticks/2 + TimeStability, so with
                        // TimeStability 20 it shows 60 at tick 40 and reaches 0 at tick 160. When
                        // the baseline is stable or time is up, its per-channel averages become
                        // the start averages.
                        case 6:
                            if ( ticks >= cellConfig.TimeStability*2 )
                            {
                                int remain = 60 - (int) ticks/2 + cellConfig.TimeStability;
                                info = String.Format("{0}: {1}{2}\n", Msg.Status.Baseline, remain, Msg.Units.Second);
                                if ( ChildBaseLineOld.IsStable || remain <= 0 )
                                {
                                    for ( int i = 0; i < Channel.Instance.Count; i++ ) blob.Averages[i] = ChildBaseLineOld.Average(i);
                                    // Without manual load, output 0x80 goes on and stage 7 runs
                                    // the drop. With manual load, stage 7 is skipped and wasShaked
                                    // stays false.
                                    if ( !cellConfig.ManualLoad )
                                    {
                                        ChildStatus.SetStatus(Msg.Status.SampleDrop, false);
                                        mode++;
                                        ticks = 0;
                                        PelbenorCom.SetOut(0x80, 0);
                                    }
                                    else mode = 8;
                                }
                            }
                            // Bit 0x100 is pulsed twice in the four ticks before stage 6's time is
                            // reached: with TimeStability 20, it goes on at tick 36, off at 37, on
                            // at 38 and off at 39. These checks run on every tick of the stage,
                            // but no later tick matches.
                            if ( ticks == cellConfig.TimeStability*2 - 1 ) PelbenorCom.SetOut(0, 0x100);
                            if ( ticks == cellConfig.TimeStability*2 - 2 ) PelbenorCom.SetOut(0x100, 0);
                            if ( ticks == cellConfig.TimeStability*2 - 3 ) PelbenorCom.SetOut(0, 0x100);
                            if ( ticks == cellConfig.TimeStability*2 - 4 ) PelbenorCom.SetOut(0x100, 0);
                            break;
                        // Stage 7: output 0x80, set when leaving stage 6, stays on through tick 4
                        // and is switched off on each tick after that. With SampleShake 3, it is
                        // pulsed for HiddenSampleShakePulse ms at tick 11 before stage 8; with no
                        // shake, stage 8 starts at tick 7.
                        case 7:
                            if ( ticks > 4 )
                            {
                                // wasShaked records that the drop stage ran; the finishing
                                // sequence repeats the drop only then.
                                wasShaked = true;
                                if ( ((Common.ITCFurnace) config).SampleShake > 0 )
                                {
                                    if ( ticks > 4 + ((Common.ITCFurnace) config).SampleShake*2 )
                                    {
                                        PelbenorCom.SetOut(0x80, 0);
                                        Thread.Sleep(Profile.Instance.HiddenSampleShakePulse);
                                        PelbenorCom.SetOut(0, 0x80);
                                        ticks = 0;
                                        mode++;
                                    }
                                    else PelbenorCom.SetOut(0, 0x80);
                                }
                                else
                                {
                                    if ( ticks > 6 )
                                    {
                                        ticks = 0;
                                        mode++;
                                    }
                                    else PelbenorCom.SetOut(0, 0x80);
                                }
                            }
                            break;
                        // Stage 8 runs once. For gas calibration, it sets 0x2000 and clears
                        // 0x1800, then waits 1 s. It then stops the baseline window and expands
                        // the TC levels into a power profile. For a real sample without
                        // ContinousPower, it turns output 2 on and sets DAC 3 to the first profile
                        // step.
                        case 8:
                            if ( sampleWeight == -1 )
                            {
                                PelbenorCom.SetOut(0x2000, 0x1800);
                                Thread.Sleep(1000);
                            }
                            ChildBaseLineOld.Stop();
                            ChildStatus.SetStatus(Msg.Status.Analysis, false);
                            int  time = 0;
                            foreach ( Common.TCLevelClass item in cellConfigTCL ) time += item.Time;
                            // Each level adds Time*2 steps ramping linearly from Power1 toward
                            // Power2. Power1 3, Power2 5 and Time 2 give delta (5-3)/2/2 = 0.5 and
                            // steps 3, 3.5, 4, 4.5, so Power2 itself is never written; the next
                            // level starts at its own Power1.
                            profile = new double[time*2];
                            int d = 0;
                            for ( int i = 0; i < cellConfigTCL.Length; i ++ )
                            {
                                double start = cellConfigTCL[i].Power1, delta = (double) (cellConfigTCL[i].Power2 - start) / cellConfigTCL[i].Time / 2;
                                for ( int j = 0; j < cellConfigTCL[i].Time * 2; j++ ) profile[d++] = j * delta + start;
                            }
                            if ( !cellConfig.ContinousPower && sampleWeight != -1 )
                            {
                                PelbenorCom.SetOut(2, 0);
                                Thread.Sleep(500);
                                PelbenorCom.SendSetDac(new double[]{ PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], profile[0] });
                            }
                            mode++;
                            ticks = 0;
                            break;
                        // Stage 9: for real samples, DAC 3 follows profile[ticks] on each tick,
                        // and on the tick right after the last step, output 2 goes off and DAC 3
                        // goes to -5. Gas calibration does no heating here.
                        case 9:
                            if ( sampleWeight != -1 )
                                if ( ticks < profile.Length )
                                {
                                    PelbenorCom.SendSetDac(new double[]{ PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], profile[ticks] });
                                    info = String.Format("{0}: {1:0.0}\n{2}", Msg.Status.Info.FurnacePower, PelbenorCom.Dac[3], info);
                                }
                                else
                                    if ( ticks == profile.Length ) { PelbenorCom.SetOut(0, 0x02); PelbenorCom.SendSetDac(new double[]{ PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], -5 }); }
                            // Integration starts once ticks pass twice the smaller integration
                            // delay: with IR 3 and TC 5, the first point is taken at tick 7.
                            // blob.Ticks counts these points and becomes the stored time.
                            if ( ticks > (cellConfig.IntegrationDelayIR > cellConfig.IntegrationDelayTC ? cellConfig.IntegrationDelayTC : cellConfig.IntegrationDelayIR)*2 )
                            {
                                blob.Ticks++;
                                for ( int i = 0; i < Channel.Instance.Count; i++ )
                                    if ( blob.Channels[i] && !comparator.IsStopped[i] )
                                    {
                                        // Maps a channel index to an ADC input. With channelTC -1
                                        // nothing moves; otherwise indices from channelTC on shift
                                        // by 2 - channelTC. With channelTC 2 nothing moves; with
                                        // channelTC 1, channels 1 and 2 read ADC 2 and 3.
                                        int channelTC = Devices.Current.GetTCChannel();
                                        int channel = i;
                                        if ( channelTC != -1 && i >= channelTC ) channel = i + 2 - channelTC;
                                        // On the first point, the stored baseline average is
                                        // replaced by the current reading. During a channel's own
                                        // delay, the reading is replaced by that average, giving a
                                        // zero signal. At the delay tick the average is reset once
                                        // more, so the signal starts from zero there. TC channels
                                        // use IntegrationDelayTC and the others
                                        // IntegrationDelayIR.
                                        if ( blob.Ticks == 1 ) blob.Averages[i] = PelbenorCom.Adc[channel];
                                        double result = PelbenorCom.Adc[channel];
                                        if ( channelTC != -1 && i >= Channel.Instance.Count-2 )
                                        {
                                            if ( ticks < cellConfig.IntegrationDelayTC*2 ) result = blob.Averages[i];
                                            if ( ticks == cellConfig.IntegrationDelayTC*2 ) blob.Averages[i] = result;
                                        }
                                        else
                                        {
                                            if ( ticks < cellConfig.IntegrationDelayIR*2 ) result = blob.Averages[i];
                                            if ( ticks == cellConfig.IntegrationDelayIR*2 ) blob.Averages[i] = result;
                                        }
                                        // Channels at or past channelTC use the TC formula; with
                                        // channelTC -1, every channel does. The other channels
                                        // with NewIR scale average minus reading by F/(F - 8 +
                                        // average), where F is NewIRFactor: average 2, reading 1
                                        // and F 10 give 1*10/4 = 2.5. Without NewIR, they use
                                        // reading minus average.
                                        if ( i >= channelTC )
                                        {
                                            // The sign depends on the run's furnace and NewTC.
                                            // With the H furnace or NewTC the signal is average
                                            // minus reading; otherwise it is reading minus
                                            // average.
                                            result = blob.FurnaceH || Profile.Instance.NewTC ?  blob.Averages[i] - result : result - blob.Averages[i];
                                        }
                                        else result = Profile.Instance.NewIR ? 
                                            (blob.Averages[i] - result) * Profile.Instance.NewIRFactor[i]
                                            / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) 
                                            : result - blob.Averages[i];
                                        data[i].Add(result);

                                        // The whole list is copied into blob.Data on every point,
                                        // so the graph and EndCheck always see the current curve.
                                        blob.Data[i] = (double[]) data[i].ToArray(typeof (double));
                                    }
                                ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, null);
                                // A channel whose comparator IsStopped flag is set takes no more
                                // points; EndCheck returning true ends the loop.
                                if ( comparator.EndCheck(blob, config, false) ) end = true;
                            }
                            break;
                    }
                    // On the end condition, the loop breaks before ticks++ and before the info
                    // line is written; SetInfo(null) below clears the info.
                    if ( end ) break;
                    ChildStatus.SetInfo(info);
                    ticks++; 
                }
                ChildStatus.SetInfo(null);

                //Finishing sequence
                PelbenorCom.SetOut(0x00, 0x12);
                // The finishing sequence runs after stops too. Output bits 0x12 were turned off
                // just above; DAC 3 goes to -5, and output 0x200 goes off under the same input
                // condition as when it was turned on.
                PelbenorCom.SendSetDac(new double[]{ PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], -5 });
                if ( (PelbenorCom.DigitalInputs & 0x200) == 0 ) PelbenorCom.SetOut(0, 0x200);
                ChildStatus.SetStatus(Msg.Status.SampleDrop, false);
                // A second drop, with output 0x80 held for 4 x 500 ms (2 s), happens only when
                // SampleDropAfter is on and stage 7 ran; the stage time shows 0, 0, 1, 1.
                if ( ((Common.ITCFurnace) config).SampleDropAfter && wasShaked )
                {
                    PelbenorCom.SetOut(0x80, 0);
                    for ( int i = 0; i < 4; i++ )
                    {
                        ChildStatus.SetInfo(String.Format("{0}: {1}", Msg.Status.Info.StageTime, i/2));
                        Thread.Sleep(500);
                    }
                    ChildStatus.SetInfo(null);
                    PelbenorCom.SetOut(0, 0x80);
                }
                ChildStatus.SetStatus(Msg.Status.Postwaiting, false);
                // Postwaiting lasts AnalysisPostwaiting seconds (at most 180, from the setter) as
                // 500 ms sleeps, and ends early on a stop.
                if ( ((Common.ITCFurnace)config).AnalysisPostwaiting > 0 )
                {
                    for ( int i = 0; i < ((Common.ITCFurnace) config).AnalysisPostwaiting*2; i ++ )
                    {
                        ChildStatus.SetInfo(String.Format("{0}: {1}", Msg.Status.Info.StageTime, i/2));
                        Thread.Sleep(500);
                        if ( Analysis.IsStop ) break;
                    }
                    ChildStatus.SetInfo(null);
                }
                // For gas calibration, output 0x2000 is turned off after 1 s, and the BLOB's
                // weight becomes BlankWeight times 1000, which the result calculation below then
                // uses.
                if ( sampleWeight == -1 )
                {
                    Thread.Sleep(1000);
                    PelbenorCom.SetOut(0x00, 0x2000);
                    blob.SampleWeight = config.BlankWeight*1000;
                }
                // Results are computed and stored unless the run was aborted, so a stop without
                // abort still stores a result from the points taken. They use the BLOB's cloned
                // factors, weight and pressure, and SetResults shows the O and T results.
                if ( !Analysis.IsAbort )
                {
                    double[][] rd = Common.DecodeForCalculation(blob.Data);
                    for ( int i = 0; i < Channel.Instance.Count; i++ ) blob.Results[i] = blob.Factors[i].CalculateResult(rd[i], blob.SampleWeight, blob.Pressure);
                    ResultAdd(blob);
                    ChildStatus.SetResults(blob, new FormatResult(), 'O', 'T', ' ', ' ');
                }
            }
            return true;
        }

        /// <summary>
        /// The last two channels are the TC ones: with four channels, these are channels 2 and 3.
        /// AnalysisStart also compares against Count-2 directly when choosing the TC delay.
        /// </summary>
        public override int GetTCChannel()
        {
            return Channel.Instance.Count - 2;
        }

        /// <summary>
        /// Exports the furnace as a custom "hydrogen" value ("True" for H) and the TC result as h
        /// or n, using the same furnace flag as UpdateRow; the oxygen result is exported only when
        /// an O channel exists.
        /// </summary>
        public override Pelbenor.LimsData LimsExport(DateTime id)
        {
            ONH2001.BLOB blob = GetBLOB(id) as ONH2001.BLOB; 
            LimsData limsData = new LimsData();
            limsData.AddCustomResult("hydrogen", blob.FurnaceH.ToString());
            if ( Channel.Instance.IsElement('O') )
            {
                double tmp = Common.GetResult('O', blob, false);
                limsData.AddResult(LimsData.Element.o, tmp);
            }
            double t = Common.GetResult('T', blob, false);
            if ( blob.FurnaceH )
                limsData.AddResult(LimsData.Element.h, t);
            else limsData.AddResult(LimsData.Element.n, t);
            return limsData;
        }

        /// <summary>
        /// Serialized run record kept in the results table's blob column; FurnaceH decides how the
        /// TC result is labelled in rows, reports and export.
        /// </summary>
        [Serializable]
        public class BLOB : BLOBBase, Common.IBlobXml
        {
            public string Version
            {
                get { return _version; }
                set { _version = value; }
            }

            public bool FurnaceH
            {
                get { return _furnaceH; }
                set { _furnaceH = value; }
            }

            private string _version;
            /// <summary>
            /// Defaults to true, the H furnace, as does the device's own _furnaceH.
            /// </summary>
            bool _furnaceH = true;

            /// <summary>
            /// Sets the version string, which a plain constructor call leaves null; AnalysisStart
            /// creates its BLOB through this factory.
            /// </summary>
            public static ONH2001.BLOB Create()
            {
                ONH2001.BLOB result = new ONH2001.BLOB();
                result._version = "onh2001.1.1";
                return result;
            }
        }
    }
}
