/*
 * Drives an analyser through PelbenorCom digital outputs and ADC readings, and turns each run into
 * a serialized BLOB kept in a DataTable. Init subscribes handlers to status, EEPROM and Hook
 * events; they keep the flow, catalyst furnace and cooling outputs in step with the inputs and the
 * config. They also maintain _noPressure, _noSwitch, _flowTime and _catalystTime, which gate the
 * waits in AnalysisStart. AnalysisStart clones the Config, waits for its preconditions, samples
 * each selected channel once per pass, computes the results and passes the BLOB to ResultAdd.
 * UpdateRow, CurrentChanged and the report and LIMS methods read runs back by deserializing the
 * blob column whose layout DataInit defines, and the calibration overrides divide targets by the
 * same gas factors that the results were multiplied by.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
    public class CW802 : DeviceBase
    {

        /// <summary>
        /// Current settings. AnalysisStart works on a clone, but the status handler,
        /// CurrentChanged, the report recalculation and the calibration overrides read this live
        /// object, so edits made during a run reach those paths at once.
        /// </summary>
        private Config _config = null;


        #region DeviceBase impl.

        /// <summary>
        /// Copied from the profile's alternative-furnace flag. When true, AnalysisStart skips the
        /// heater stability wait, the alternative-gas ADC offset, the IR setpoint cutoff and the
        /// fraction-program result path, and the flag is passed to HeaterFraction at start and on
        /// every pass.
        /// </summary>
        private bool _tic = false;

        /// <summary>
        /// Both the gas-saving step and the pressure and switch recovery branches compare this
        /// count with TimeFlow * 2, so with TimeFlow 60 the limit is 120 status updates.
        /// </summary>
        private int _flowTime = 0;
        /// <summary>
        /// Counts status updates since the status handler last switched output bit 9 on.
        /// AnalysisStart halves it and compares the result with CatalystFurnaceTime, so with
        /// CatalystFurnaceTime 300 the catalyst wait ends once the count reaches 600.
        /// </summary>
        private int _catalystTime = 0;

        /// <summary>
        /// Both flags start true, so nothing reopens the flow until status updates have seen input
        /// bit 3 and input bit 0 clear; AnalysisStart waits while either flag is true.
        /// </summary>
        private bool _noSwitch = true;
        /// <summary>
        /// Set on every update where input bit 0 is on, and cleared on the first update where it is
        /// off. That transition is the only point at which the pressure branch can reopen the flow.
        /// </summary>
        private bool _noPressure = true;

        // Periodic state update from analysis
        private void PelbenorCom_StatusUpdatedUnsafe()
        {
            // Gas saving. While idle with bit 22 on, status updates are counted, and after
            // TimeFlow * 2 of them bits 22 and 13 are switched off and GasSaving is shown. The
            // count then stays at or above the limit, so the pressure and switch recovery branches below
            // no longer reopen the flow. Only EnableFlow resets it.
            if (!Analysis.IsRunning && _config.TimeFlow > 0)
                if ((PelbenorCom.DigitalOutputs & 1 << 22) != 0)
                {
                    _flowTime++;
                    if (_flowTime >= _config.TimeFlow * 2)
                    {
                        ChildStatus.AddStatus(Msg.Status.GasSaving, true);
                        PelbenorCom.SetOut(0, (1 << 22) | (1 << 13));
                    }
                }

            // Input bit 0 on raises the carrier gas pressure error. Only bit 22 is switched off
            // here, while the switch error below clears bits 22 and 13 together.
            if ((PelbenorCom.DigitalInputs & 1) != 0)
            {
                ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
                _noPressure = true;
                // SetOut takes the bits to turn on first and the bits to turn off second, as the
                // guards around each call show. The output is written only when bit 22 is actually
                // on.
                if ((PelbenorCom.DigitalOutputs & (1 << 22)) != 0)
                    PelbenorCom.SetOut(0, 1 << 22);
            }
            else
            {
                // The error status is removed on every update with the input clear, but the flow
                // logic below runs only on the update where _noPressure flips from true to false.
                ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
                if (_noPressure)
                {
                    _noPressure = false;
                    // Reopens bits 22 and 13 only if the switch is fine too, gas saving has not
                    // tripped and bit 22 is off. A TimeFlow of 0 or less disables gas saving.
                    // Otherwise the count must be below TimeFlow * 2, so TimeFlow 30 with
                    // _flowTime 60 keeps the flow closed until EnableFlow resets the count.
                    if (!_noSwitch && (_config.TimeFlow <= 0 || _flowTime < _config.TimeFlow * 2) && (PelbenorCom.DigitalOutputs & (1 << 22)) == 0)
                        PelbenorCom.SetOut(1 << 22 | 1 << 13, 0);
                }
            }

            // Input bit 3 follows the same pattern with _noSwitch, but its error branch turns off
            // bits 22 and 13 together.
            if ((PelbenorCom.DigitalInputs & 1 << 3) != 0)
            {
                ChildStatus.AddStatus(Msg.Status.Error.PowerSwitch3, true);
                _noSwitch = true;
                if ((PelbenorCom.DigitalOutputs & (1 << 22)) != 0)
                    PelbenorCom.SetOut(0, 1 << 22 | 1 << 13);
            }
            else
            {
                ChildStatus.DeleteStatus(Msg.Status.Error.PowerSwitch3);
                if (_noSwitch)
                {
                    _noSwitch = false;
                    // Mirror of the pressure recovery. Whichever of the two inputs clears last
                    // reopens the flow, provided gas saving has not tripped.
                    if (!_noPressure && (_config.TimeFlow <= 0 || _flowTime < _config.TimeFlow * 2) && (PelbenorCom.DigitalOutputs & (1 << 22)) == 0)
                        PelbenorCom.SetOut(1 << 22 | 1 << 13, 0);
                }
            }

            // Catalyst furnace
            if (_config.CatalystFurnaceTime > 0)
            {
                // With a positive CatalystFurnaceTime, output bit 9 is kept on. The count restarts
                // at 0 only when the bit has to be switched on, and it is incremented on that same
                // update, so the first update leaves it at 1.
                if ((PelbenorCom.DigitalOutputs & ((1 << 9))) == 0)
                {
                    PelbenorCom.SetOut((1 << 9), 0);
                    _catalystTime = 0;
                }
                _catalystTime++;
            }
            else
            {
                // With CatalystFurnaceTime 0, bit 9 is turned off and the count reset and no
                // longer advanced; AnalysisStart skips its catalyst wait because the time is not
                // positive.
                if ((PelbenorCom.DigitalOutputs & ((1 << 9))) != 0)
                {
                    PelbenorCom.SetOut(0, (1 << 9));
                    _catalystTime = 0;
                }
            }

            if (Profile.Instance.IRFurnace)
            {
                // With an IR furnace profile, output bit 4 switches on above WaterCoolingThreshold
                // + 5 and off below WaterCoolingThreshold, and keeps its state in between. With
                // the default of 150 it turns on above 155 and off below 150, and a reading of 152
                // changes nothing.
                if (Heater.Temperature > _config.WaterCoolingThreshold + 5)
                {
                    if ((PelbenorCom.DigitalOutputs & ((1 << 4))) == 0)
                        PelbenorCom.SetOut((1 << 4), 0);
                }
                else if (Heater.Temperature < _config.WaterCoolingThreshold)
                    if ((PelbenorCom.DigitalOutputs & ((1 << 4))) != 0)
                        PelbenorCom.SetOut(0, (1 << 4));
            }

            Common.BaselineCheck();
        }

        // State update from device
        private void PelbenorCom_EEPROMUpdated()
        {
            // Subscribed in Init before ReadEEPROM is requested, so the result of the first read
            // reaches this check.
            Common.CheckEEPROM(0, 0xFFFF7FFF);
        }

        /// <summary>
        /// Called from Init and on each Hook.Event, and does nothing during a run or in offline
        /// mode. It clears the gas-saving status and count, then opens bits 22 and 13 when pressure
        /// and switch are fine and either bit is off. That also restores bit 13 when only bit 22
        /// was still on.
        /// </summary>
        private void EnableFlow()
        {
            if (!Analysis.IsRunning && !App.IsOfflineMode)
            {
                ChildStatus.DeleteStatus(Msg.Status.GasSaving);
                _flowTime = 0;
                if (!_noSwitch && !_noPressure && ((PelbenorCom.DigitalOutputs & (1 << 22)) == 0 || (PelbenorCom.DigitalOutputs & (1 << 13)) == 0))
                    PelbenorCom.SetOut((1 << 22) | (1 << 13), 0);
            }
        }

        // Results add/update in database
        protected override void UpdateRow(DataRow row)
        {
            // Rebuilds every visible column of a results row from the serialized BLOB in its blob
            // column. The column names written here must match those that DataInit creates.
            BLOB blob = (BLOB)BLOB.Deserialize((byte[])row["blob"], typeof(BLOB));

            row["sample"] = blob.SampleID;
            row["weight"] = blob.SampleWeight;
            // Ticks counts loop passes in AnalysisStart and is shown halved as elapsed time. With
            // integer division, a run of 721 ticks stores 360.
            row["time"] = blob.Ticks / 2;
            // The loop after this line writes each channel's five fractions to columns whose names
            // are built by concatenation, so channel 1, fraction 3 goes to "fraction13", matching
            // DataInit. The unit correction is applied to each stored value.
            row["application"] = blob.Application;

            // Fractions
            for (int channel = 0; channel < Channel.Instance.Count; channel++)
                for (int fraction = 0; fraction < 5; fraction++)
                    row["fraction" + channel + fraction] = Units.ApplyCorrection(
                        Channel.Instance.ChannelElement(channel), blob.Fractions[channel][fraction], false);

            // The c, w and ignitionlost columns exist only when DataInit saw the matching element,
            // so the same IsElement checks guard these writes. Ignition loss is the sum of the W
            // and K results.
            if (Channel.Instance.IsElement('K'))
                row["c"] = Common.GetResult('K', blob, false);
            if (Channel.Instance.IsElement('W'))
                row["w"] = Common.GetResult('W', blob, false);
            if (Channel.Instance.IsElement('K') && Channel.Instance.IsElement('W'))
                row["ignitionlost"] = Common.GetResult('W', blob, false) + Common.GetResult('K', blob, false);

            // Areas are recomputed from the raw samples with the channel's stored linearity and
            // fixed remaining arguments, the same call GetReportItem uses. Unselected channels get
            // NaN in both their result and their area column.
            double[][] areas = Common.DecodeForCalculation(blob.Data);
            for (int channel = 0; channel < Channel.Instance.Count; channel++)
                if (blob.Channels[channel])
                {
                    row["channel".AddIndex(channel)] = blob.Results[channel];
                    row["area".AddIndex(channel)] =
                        Factor.CalculateResult(areas[channel], blob.Factors[channel].Linearity, 1, 1, 1, null, 0, 100);
                }
                else
                {
                    row["channel".AddIndex(channel)] = double.NaN;
                    row["area".AddIndex(channel)] = double.NaN;
                }

            row["channels"] = Common.DecodeChannels(blob.Channels);
        }

        public override BLOBBase GetBLOB(DateTime id)
        {
            try
            {
                // Rows.Find returns null for an unknown key, so a missing id ends in the catch.
                // The catch logs the error and the method returns null, as it also does for a blob
                // that fails to deserialize or cast.
                return (BLOB)BLOB.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
            }
            catch (Exception e)
            {
                App.DumpError(e, "Can't CW802.GetBLOB for id = " + id);
            }
            return null;
        }

        // Initializtion
        public override bool StartupTest()
        {
            // Startup fails on a bad config file set or, outside offline mode, on a controller
            // that does not report version 2; the log message includes the reported version.
            if (!Common.CheckConfigFiles(typeof(Config), null, null))
                return false;

            if (!App.IsOfflineMode)
            {
                if (!PelbenorCom.IsVersion2)
                {
                    FormStartup.LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"),
                        PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
                    return false;
                }
                // Clears every output bit, so flow, catalyst furnace and cooling start off until
                // the status handler and EnableFlow switch them on as the inputs and config allow.
                PelbenorCom.DigitalOutputs = 0;
            }
            return true;
        }

        private void ChildAnalysis_FurnaceAlternative()
        {
            // Handler for ChildAnalysis.FurnaceAlternative, subscribed in Init. It resets the
            // heater and makes _tic follow the profile flag, which changes the branches
            // AnalysisStart takes on its next run.
            Heater.Reset();
            _tic = Profile.Instance.ChildAnalysisAlternativeFurnace;
        }

        public override void Init(FormMain parent, bool config)
        {
            // Each child window is created with the main form as its MDI parent. The linearity and
            // calibration windows are created only for users above the CommonUser level.
            ChildComTest childComTest = new ChildComTest();
            childComTest.MdiParent = parent;

            if (App.UserLevel > (int)UserType.CommonUser)
            {
                ChildLinearity childLinearity = new ChildLinearity();
                childLinearity.MdiParent = parent;

                ChildMPCalibration childMPCalibration = new ChildMPCalibration();
                childMPCalibration.MdiParent = parent;
            }

            ChildState childState = new ChildState();
            childState.MdiParent = parent;
            ChildState.ShowItems(ChildState.Item.CHS502, ChildState.Item.None);

            ChildHeater childHeater = new ChildHeater();
            childHeater.MdiParent = parent;

            ChildBaseLineOld childBaseLine = new ChildBaseLineOld();
            childBaseLine.MdiParent = parent;

            ChildConfig childConfig = new ChildConfig();
            childConfig.MdiParent = parent;

            ChildGraph childGraph = new ChildGraph(10, true);
            childGraph.MdiParent = parent;
            // The FurnaceAlternative handler is attached before the ChildAnalysis window is
            // created and its items are chosen.
            ChildAnalysis.FurnaceAlternative += ChildAnalysis_FurnaceAlternative;

            ChildAnalysis childAnalysis = new ChildAnalysis();
            childAnalysis.MdiParent = parent;
            ChildAnalysis.ShowItems(ChildAnalysis.Item.CW801, ChildAnalysis.Item.None);
            // The alternative furnace option is offered only when the profile has a TIC furnace.
            if (Profile.Instance.TICFurnace)
                ChildAnalysis.ShowItems(ChildAnalysis.Item.AlternativeFurnace, ChildAnalysis.Item.None);

            ChildDataBase childDataBase = new ChildDataBase();
            childDataBase.MdiParent = parent;

            ChildStatus childStatus = new ChildStatus();
            childStatus.MdiParent = parent;

            ChildReport childReport = new ChildReport();
            childReport.MdiParent = parent;

            ChildLoader childLoader = new ChildLoader(false);
            childLoader.MdiParent = parent;

            ChildCalibrate childCalibrate = new ChildCalibrate();
            childCalibrate.MdiParent = parent;

            // The status and EEPROM handlers are attached before ReadEEPROM is issued, and
            // Hook.Event lets other code call EnableFlow to leave gas saving.
            PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
            PelbenorCom.EEPROMUpdated += PelbenorCom_EEPROMUpdated;

            Hook.Event += EnableFlow;

            if (!App.IsOfflineMode)
                PelbenorCom.ReadEEPROM();

            // At this point _noPressure and _noSwitch are normally still true, so this call resets
            // the gas-saving count and status but leaves the outputs alone. The flow opens from
            // the status handler once both inputs clear.
            EnableFlow();

            // base.Init is given true whatever config argument this method received.
            base.Init(parent, true);
        }

        public override void CreateProfile()
        {
            // Replaces the config with new defaults, then sets linearity by channel element: 10
            // for K and 30 for W. Channels with other elements keep the Factor default.
            _config = new Config();

            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                if (Channel.Instance.Channels[i] == 'K') _config.Factors[i].Linearity = 10;
                if (Channel.Instance.Channels[i] == 'W') _config.Factors[i].Linearity = 30;
            }
            // CO2 also decides the caption of the c column in ChangeUnits.
            _config.BaseLineOldDeviation = 5; _config.CO2 = true;

            // Deinit runs after the new config is built and before the database view state is
            // reset.
            Deinit();

            // The visibility array has Count * 5 + 1 entries, and only entry 0 is set true. With 3
            // channels that gives 16 entries; the loop writes false to entries 1 through 14, and
            // entry 15 keeps the false of a new bool array.
            Profile.Instance.ChildDataBaseState.Visible = new bool[Channel.Instance.Count * 5 + 1];
            Profile.Instance.ChildDataBaseState.Visible[0] = true;
            for (int i = 1; i < Channel.Instance.Count * 5; i++)
                Profile.Instance.ChildDataBaseState.Visible[i] = false;

            ChildGraph.InitColors();
            ChildBaseLineOld.InitColors();
        }

        public override ConfigBase GetConfig()
        {
            // Creates a default Config on the first call, so this method does not return null.
            if (_config == null)
                _config = new Config();
            return _config;
        }

        public override void SetConfig(ConfigBase config)
        {
            // The cast needs a CW802.Config; any other ConfigBase type throws InvalidCastException
            // before base.SetConfig runs.
            _config = (Config)config;

            base.SetConfig(config);
        }
        #endregion

        #region Analysis impl.

        // Start analysis
        public override bool AnalysisStart(double sampleWeight, string sampleId)
        {
            // Runs the whole analysis on the calling thread and blocks until it ends. Each wait
            // loop checks Analysis.IsStop after cw.Wait and returns false, so false means the run
            // stopped before sampling. Once sampling has started, the method returns true whether
            // the run completed, was stopped or was aborted.
            using (ComWait cw = new ComWait())
            {
                // The run reads its timings, factors and end criteria from this clone, so edits
                // made during the analysis do not change them midway. The alternative-gas offsets
                // are the exception: they are written back to _config itself.
                Config config = (Config)_config.Clone();

                // Alternative gas
                if (sampleWeight == -2/*AG*/)
                {
                    // A sample weight of -2 selects an alternative-gas offset measurement instead
                    // of an analysis. It waits for pressure, switch and baseline, then takes a
                    // baseline reading with Heater.AlternativeGas off and another with it on, each
                    // after 120 ignored waits.
                    double[] gas1 = new double[Channel.Instance.Count];
                    double[] gas2 = new double[Channel.Instance.Count];
                    // Power and Flow
                    while (_noPressure || _noSwitch)
                    {
                        cw.Wait();
                        if (Analysis.IsStop) return false;
                    }
                    ChildStatus.SetStatus(Msg.Status.Baseline, false);
                    // Baseline stabilization
                    while (!ChildBaseLineOld.IsStable)
                    {
                        cw.Wait();
                        if (Analysis.IsStop) return false;
                    }
                    ChildStatus.SetStatus(Msg.Status.AlternativeGasCalibrate, false);
                    // Ignore warming
                    Heater.AlternativeGas = false;
                    // Each phase runs 120 waits. The display shows i / 2 against 60, so it counts
                    // 0 to 59 and each number stays for two waits.
                    for (int i = 0; i < 120; i++)
                    {
                        ChildStatus.SetInfo(Msg.Status.Info.AlternativeGas1 + " " + (i / 2) + " / 60");
                        cw.Wait();
                        if (Analysis.IsStop) return false;
                    }
                    // Measure baseline
                    for (int i = 0; i < 120; i++)
                    {
                        ChildStatus.SetInfo(Msg.Status.Info.AlternativeGas1 + " " + (i / 2) + " / 60" +
                            "\n" + String.Join("\n", gas1.Select(o => o.ToString("F3", App.NumberFormat) + Msg.Units.Volt)));
                        cw.Wait();
                        // gas1 is overwritten on every pass, so the value kept is the baseline
                        // average from the final wait, not a mean of the 120 readings. The text
                        // built above this line shows the previous pass's values.
                        for (int channel = 0; channel < Channel.Instance.Count; channel++)
                            gas1[channel] = ChildBaseLineOld.Average(channel);
                        if (Analysis.IsStop) return false;
                    }
                    Heater.AlternativeGas = true;
                    // Ignore warming
                    for (int i = 0; i < 120; i++)
                    {
                        ChildStatus.SetInfo(Msg.Status.Info.AlternativeGas2 + " " + (i / 2) + " / 60");
                        cw.Wait();
                        if (Analysis.IsStop) return false;
                    }
                    // Measure baseline
                    for (int i = 0; i < 120; i++)
                    {
                        ChildStatus.SetInfo(Msg.Status.Info.AlternativeGas2 + " " + (i / 2) + " / 60" +
                            "\n" + gas1[0].ToString("F3", App.NumberFormat) + Msg.Units.Volt + " / " + gas2[0].ToString("F3", App.NumberFormat) + Msg.Units.Volt +
                            (Channel.Instance.IsChannel(1) ? "\n" + gas1[1].ToString("F3", App.NumberFormat) + Msg.Units.Volt + " / " + gas2[1].ToString("F3", App.NumberFormat) + Msg.Units.Volt : "") +
                            (Channel.Instance.IsChannel(2) ? "\n" + gas1[2].ToString("F3", App.NumberFormat) + Msg.Units.Volt + " / " + gas2[2].ToString("F3", App.NumberFormat) + Msg.Units.Volt : "")
                            );
                        cw.Wait();
                        for (int channel = 0; channel < Channel.Instance.Count; channel++)
                            gas2[channel] = ChildBaseLineOld.Average(channel);
                        if (Analysis.IsStop) return false;
                    }

                    // The offset is stored as 1000 times the volt difference: gas1 0.512 and gas2
                    // 0.530 give 18.0. Later runs subtract 18.0 / 1000 = 0.018 from each raw
                    // reading while Heater.AlternativeGas is on, and the AlternativeGasOffset text
                    // shows the value with one decimal.
                    for (int channel = 0; channel < Channel.Instance.Count; channel++)
                        _config.AlternativeGasOffsetArray[channel] = (gas2[channel] - gas1[channel]) * 1000;

                    // Returns without creating a BLOB or a result row.
                    return true;
                }

                // Power and Flow
                while (_noPressure || _noSwitch)
                {
                    cw.Wait();
                    if (Analysis.IsStop) return false;
                }
                // Catalyst furnace
                ChildStatus.SetStatus(Msg.Status.CatalystFurnace, false);
                // The status handler advances _catalystTime; this loop only polls every 500 ms and
                // shows the remaining time. With CatalystFurnaceTime 300 and _catalystTime 200 it
                // shows 300 - 100 = 200 remaining. The limit comes from the clone, while the
                // counter follows the live setting.
                while (config.CatalystFurnaceTime > 0 && (_catalystTime / 2) < config.CatalystFurnaceTime)
                {
                    ChildStatus.SetInfo(Msg.Status.Info.CatalystFurnace + " " + App.TimeFromSeconds(config.CatalystFurnaceTime - (_catalystTime / 2), true));
                    Thread.Sleep(500);
                    if (Analysis.IsStop) return false;
                }
                ChildStatus.SetInfo(null);
                // Flow verification
                ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
                // The flow is checked only after the catalyst wait, with the flow error status
                // shown while this loop waits for ChildState.IsFlowOk.
                while (!ChildState.IsFlowOk)
                {
                    cw.Wait();
                    if (Analysis.IsStop) return false;
                }
                // Heater setpoint for IR analysis
                if (Profile.Instance.IRFurnace)
                    Heater.Setpoint = config.HeaterSetpoint;
                // Heater stabilization
                ChildStatus.SetStatus(Msg.Status.FurnaceTemperature, false);
                // With the alternative furnace the heater stability wait is skipped. Otherwise the
                // IR setpoint assigned just above is already in effect when stability is tested.
                while (!_tic && !Heater.IsStable)
                {
                    cw.Wait();
                    if (Analysis.IsStop) return false;
                }
                // Beep at analysis start
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                // This first beep, with true as its first argument, sounds only when the baseline
                // is not yet stable at this moment. A run that finds the baseline already stable
                // gets only the second beep, which is played with false.
                if (config.AnalysisStartBeep && !ChildBaseLineOld.IsStable)
                    Beep.Play(true, config.BeepWav);
                // Baseline stabilization
                ChildStatus.SetStatus(Msg.Status.Baseline, false);
                while (!ChildBaseLineOld.IsStable)
                {
                    cw.Wait();
                    if (Analysis.IsStop) return false;
                }

                // The baseline widget is stopped before its averages are copied into blob.Averages
                // below. Every sample of the run is measured against those averages.
                ChildBaseLineOld.Stop();
                // Beep at analysis start
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (config.AnalysisStartBeep)
                    Beep.Play(false, config.BeepWav);

                // Initialize fraction analysis
                HeaterFraction.StartAnalysis(_tic);
                // Without a fraction program and off the alternative furnace, Heater.IsFrozenI is
                // set for the run.
                if (!_tic && HeaterFraction.IsEmpty)
                    Heater.IsFrozenI = true;

                // Counters
                ArrayList[] counters = new ArrayList[Channel.Instance.Count];

                // TimeMinArray * 2 is only a capacity hint on the Ticks / 2 time scale; ArrayList
                // grows past it as needed.
                for (int channel = 0; channel < Channel.Instance.Count; channel++)
                    counters[channel] = new ArrayList(config.TimeMinArray[channel] * 2);

                // Prepare for analysis
                List<double> heater = new List<double>();

                // BLOB.Create sets the version string. Ticks is set to zero again just before the
                // loop.
                BLOB blob = BLOB.Create();
                blob.SampleID = sampleId;
                blob.SampleWeight = sampleWeight;
                blob.TimeMax = config.TimeMax;
                blob.Ticks = 0;
                blob.Application = config.Name;
                blob.Pressure = ChildState.AtmosphericPressure;

                for (int channel = 0; channel < Channel.Instance.Count; channel++)
                    blob.Averages[channel] = ChildBaseLineOld.Average(channel);
                // Only the W channel's baseline average is scaled by SensitiveFactor, which the
                // config keeps at 1 or more. With an average of 0.8 and a factor of 1.25 the
                // stored reference is 1.0, and the per-pass formula uses that scaled value.
                if (Channel.Instance.IsElement('W'))
                    blob.Averages[Channel.Instance.ChannelOfElement('W')] *= config.SensitiveFactor;

                // A channel is measured only if the device has it and the config enables it; the
                // fourth flag is cleared explicitly.
                if (Channel.Instance.IsChannel(0) && config.Channel1) blob.Channels[0] = true;
                if (Channel.Instance.IsChannel(1) && config.Channel2) blob.Channels[1] = true;
                if (Channel.Instance.IsChannel(2) && config.Channel3) blob.Channels[2] = true;
                blob.Channels[3] = false;

                blob.Comporator = config.ComporatorArray;

                // Factors are cloned per channel, so the stored BLOB keeps the factors used for
                // this run. UpdateRow, the areas and the report calibration read these clones,
                // while the recalculated values use the live config.
                for (int channel = 0; channel < Channel.Instance.Count; channel++)
                    blob.Factors[channel] = (Factor)config.Factors[channel].Clone();

                Comparator comparator = new Comparator(config);

                // Fixed header for the status text: sample id, weight, then the 1-based numbers of
                // the selected channels run together, so channels 0 and 2 give 13.
                string stageInfo = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
                    Msg.Status.Info.SampleId, sampleId, Msg.Status.Info.SampleWeight, sampleWeight, Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : ""
                    );

                ChildStatus.SetStatus(Msg.Status.Analysis, false);

                blob.Ticks = 0;
                // One pass per cw.Wait. The first sample is taken with Ticks 0, and the displayed
                // time is Ticks / 2.
                for (; ; )
                {
                    // A false return from cw.Wait is logged as a timeout, but the pass still runs
                    // and takes its sample.
                    if (!cw.Wait()) App.DumpError(null, "Analysis error - timeout");

                    // The IR furnace setpoint drops to 0 once Ticks exceeds HeaterIRFDuration * 2,
                    // so 3600 stops it from tick 7201. This happens only without a fraction
                    // program and not on the alternative furnace, from the run's copy of the config.
                    if (Profile.Instance.IRFurnace && (!_tic && HeaterFraction.IsEmpty && blob.Ticks > config.HeaterIRFDuration * 2))
                        Heater.Setpoint = 0;

                    // A stop request ends sampling but still leads to the result calculation below
                    // unless Analysis.IsAbort is set.
                    if (Analysis.IsStop) break;

                    // HeaterFraction.Analysis receives the BLOB, the comparator and the fraction
                    // array to fill. A true return ends the loop before this pass takes any
                    // samples.
                    if (HeaterFraction.Analysis(blob, comparator, blob.Fractions, _tic))
                        break;

                    // Adding peak area
                    for (int channel = 0; channel < Channel.Instance.Count; channel++)
                        if (blob.Channels[channel] && !comparator.IsStopped[channel])
                        {
                            // Channels whose comparator has already stopped get no more samples,
                            // so channels can end with different lengths.
                            double pelbenor = PelbenorCom.Adc[channel];
                            // The alternative-gas offset measured earlier is removed from the raw
                            // reading after converting it back from thousandths.
                            if (!_tic && Heater.AlternativeGas) pelbenor -= config.AlternativeGasOffsetArray[channel] / 1000;
                            // Sample value from the baseline average and the raw reading: with
                            // average 2.0, reading 1.5 and NewIRFactor 10, c = 0.5 * 10 / (10 - 8
                            // + 2) = 1.25. A reading above the average gives a negative value.
                            double c = (blob.Averages[channel] - pelbenor) * Profile.Instance.NewIRFactor[channel] / (Profile.Instance.NewIRFactor[channel] - 8/*CO2 temp*/ + blob.Averages[channel]);
                            counters[channel].Add(c);
                            // blob.Data is replaced on each pass with a new array of all samples
                            // so far, so the graph and the end check see the complete series.
                            blob.Data[channel] = (double[])counters[channel].ToArray(typeof(double));
                        }

                    // Update heater widget
                    heater.Add(Heater.AverageTemperature);

                    // Update graph
                    ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, new double[][]{heater != null ? heater.Select(o => o / 100).ToArray() : null});

                    // Stop analysis
                    if (comparator.EndCheck(blob, config, !HeaterFraction.IsEmpty && !_tic))
                        break;

                    // Elapsed time is Ticks / 2. With a fraction program and no alternative
                    // furnace, the stage info replaces the "/ TimeMax" suffix.
                    string sinfo = stageInfo + Msg.Status.Info.Time + ": " + blob.Ticks / 2;
                    if (!HeaterFraction.IsEmpty && !_tic)
                        sinfo += HeaterFraction.GetStageInfo();
                    else
                        sinfo += "/" + blob.TimeMax;
                    ChildStatus.SetInfo(sinfo);

                    // Incremented last, after the end checks. A run that ends at EndCheck on the
                    // pass with Ticks 100 keeps Ticks 100 and has 101 samples per active channel.
                    blob.Ticks++;
                }
                ChildStatus.SetInfo(null);

                // Results are saved after completion and after a plain stop; an abort discards the
                // run.
                if (!Analysis.IsAbort)
                {
                    // Save heater
                    blob.Temperature = heater.Select(o => (int)o).ToArray();
                    // With a fraction program, TimeMax becomes the actual duration, Ticks / 2,
                    // instead of the configured maximum.
                    if (!HeaterFraction.IsEmpty && !_tic)
                        blob.TimeMax = blob.Ticks / 2;

                    // Calculate results
                    double[][] selection = Common.DecodeForCalculation(blob.Data);

                    for (int channel = 0; channel < Channel.Instance.Count; channel++)
                    {
                        // Fraction-program runs total their fractions. Other runs compute each
                        // channel from the sampled curve with the run's cloned factors.
                        if (!_tic && !HeaterFraction.IsEmpty)
                        {
                            blob.Results[channel] = 0;
                            for (int fraction = 0; fraction < config.HeaterFraction.Length; fraction++)
                            {
                                // The gas factor is applied to the fraction itself, so the stored
                                // fractions and the LIMS export include it. Fractions 0.2 and 0.3
                                // with factor 1.1 on the second give 0.2 + 0.33 = 0.53.
                                if (config.HeaterFraction[fraction].AlternativeGas)
                                    blob.Fractions[channel][fraction] *= config.HeaterGasArray[channel];
                                blob.Results[channel] += blob.Fractions[channel][fraction];
                            }
                        }
                        else
                        {
                            // Uses the weight and pressure stored in the BLOB. With
                            // HeaterAlternativeGas on, the result is scaled by the channel's gas
                            // factor, which is why the calibration overrides divide their targets
                            // by the same factor.
                            blob.Results[channel] = blob.Factors[channel].CalculateResult(selection[channel], blob.SampleWeight, blob.Pressure);
                            if (config.HeaterAlternativeGas)
                                blob.Results[channel] *= config.HeaterGasArray[channel];
                        }
                    }

                    // ResultAdd stores the finished BLOB, and ChildStatus then shows its K and W
                    // results.
                    ResultAdd(blob);

                    ChildStatus.SetResults(blob, new FormatResult(), 'K', 'W', ' ', ' ');
                }

                // Beep at analysis end
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                // The end beep follows every run that reached sampling, aborted ones included.
                if (config.AnalysisStopBeep)
                    Beep.Play(false, config.BeepWav);
            }
            return true;
        }
        #endregion

        #region Database impl.

        public override void DataInit()
        {
            // Defines the results table; UpdateRow writes these column names, and the report and
            // description methods read them.
            _results = new DataTable();
            DataColumn column = _results.Columns.Add("id", typeof(DateTime));
            column.Caption = Msg.Column.DateTime;
            // The DateTime id is the primary key, which the Rows.Find call in GetBLOB relies on.
            _results.PrimaryKey = new DataColumn[] { column };
            column.ExtendedProperties.Add("Formatter", new FormatId());

            column = _results.Columns.Add("blob", typeof(byte[]));
            // The serialized BLOB stays hidden, and UpdateRow derives every visible value from it.
            column.ColumnMapping = MappingType.Hidden;

            column = _results.Columns.Add("sample", typeof(string));
            column.Caption = Msg.Column.SampleId;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            // Channels results
            for (int channel = 0; channel < Channel.Instance.Count; channel++)
                for (int fraction = 0; fraction < 5; fraction++)
                {
                    // Five fraction columns per channel, named like "fraction02" with 1-based
                    // captions, so channel 0, fraction 2 is captioned with 13.
                    column = _results.Columns.Add("fraction" + channel + fraction, typeof(double));
                    column.Caption = Msg.Column.Fraction + (channel + 1) + (fraction + 1);
                    column.ExtendedProperties.Add("ColumnAdjustable", null);
                    column.ExtendedProperties.Add("Formatter", new FormatResult());
                }

            // The element columns exist only for elements that are present, which is why
            // UpdateRow, GetSampleDescription and GetReportItem guard them with the same checks.
            if (Channel.Instance.IsElement('K'))
            {
                column = _results.Columns.Add("c", typeof(double));
                column.Caption = Msg.Units.CO2;
                column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            if (Channel.Instance.IsElement('W'))
            {
                column = _results.Columns.Add("w", typeof(double));
                column.Caption = Msg.Column.Water;
                column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            if (Channel.Instance.IsElement('K') && Channel.Instance.IsElement('W'))
            {
                column = _results.Columns.Add("ignitionlost", typeof(double));
                column.Caption = Msg.Column.IgnitionLoss;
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

            // time is an int column, matching the integer Ticks / 2 that UpdateRow writes.
            column = _results.Columns.Add("time", typeof(int));
            column.Caption = Msg.Column.Time;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            column = _results.Columns.Add("application", typeof(string));
            column.Caption = Msg.Column.Application;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
            {
                // The per-channel result and area names come from AddIndex, the same helper
                // UpdateRow uses to write them.
                column = _results.Columns.Add("channel".AddIndex(channel), typeof(double));
                column.Caption = Msg.Column.Channel.AddIndex(channel);
                column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
            {
                column = _results.Columns.Add("area".AddIndex(channel), typeof(double));
                column.Caption = Msg.Column.Area.AddIndex(channel);
                column.ExtendedProperties.Add("ColumnAdjustable", null);
            }

            // Sorting the default view by id is what lets GetSampleDescription and GetReportItem
            // call DefaultView.Find(id), which searches on the sort key.
            _results.DefaultView.Sort = string.Format("{0} ASC", "id");
        }

        public override string[] CurrentChanged(DateTime[] ids)
        {
            // A null selection resets the graph to the configured TimeMax and returns no info.
            // Otherwise the first id supplies the reference BLOB for the power-user lines.
            if (ids != null)
            {
                // Graph
                BLOBBase blob = GetBLOB(ids[0]);
                // Four graph slots per selected sample: sample idn, channel c goes to slot idn * 4
                // + c, so channel 1 of the third sample is slot 9. Unused slots stay null.
                double[][] areas = new double[ids.Length * 4][];
                double[][] heaters = new double[ids.Length][];
                int timeMax = blob.TimeMax;
                for (int idn = 0; idn < ids.Length; idn++)
                {
                    BLOBBase iblob = GetBLOB(ids[idn]);
                    // Stored temperatures are divided by 100 for plotting, the same scale
                    // AnalysisStart uses for its live graph.
                    heaters[idn] = ((BLOB)iblob).Temperature != null ? ((BLOB)iblob).Temperature.Select(o => (double)(int)o / 100).ToArray() : null;
                    if (iblob.Data != null)
                        for (int channel = 0; channel < iblob.Data.Length; channel++)
                            areas[idn * 4 + channel] = iblob.Data[channel];
                    // The graph spans the longest TimeMax among the selected runs.
                    if (iblob.TimeMax > timeMax) timeMax = iblob.TimeMax;
                }
                ChildGraph.LoadGraph(areas, ids, timeMax, 10, heaters);

                // Info
                ArrayList info = new ArrayList();
                // Power users see, for each channel, the stored result and a recalculation, both
                // formatted and raw. A "*" marks a channel that was not measured, and the brackets
                // hold its sample count.
                if (App.UserLevel > (int)UserType.CommonUser)
                {
                    info.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
                    for (int channel = 0; channel < Channel.Instance.Count; channel++)
                    {
                        string line = string.Format("- {0}: ", channel);
                        if (!blob.Channels[channel]) line += "* ";
                        if (blob.Data[channel] != null)
                            line += String.Format("[{0}]", blob.Data[channel].Length);
                        info.Add(line);

                        double st = blob.Results[channel];
                        st = Units.ApplyCorrection(Channel.Instance.ChannelElement(channel), st, false);
                        info.Add(String.Format("{0} ({1})", FormatResult.Format(st), blob.Results[channel].ToString(App.NumberFormat)));
                        // The recalculation uses the BLOB's weight and pressure but the current
                        // _config factors and gas factor, so it differs from the stored result
                        // only after those settings change.
                        st = _config.Factors[channel].CalculateResult(Common.DecodeForCalculation(blob.Data)[channel], blob.SampleWeight, blob.Pressure);
                        if (_config.HeaterAlternativeGas) st *= _config.HeaterGasArray[channel];
                        st = Units.ApplyCorrection(Channel.Instance.ChannelElement(channel), st, false);
                        info.Add(String.Format("{0} ({1})", FormatResult.Format(st), st.ToString(App.NumberFormat)));
                    }
                }
                // Statistics need at least two selected samples. Values of 1000 or more are left
                // out, and a section is skipped when its deviation is NaN.
                if (ids != null && ids.Length > 1)
                {
                    ArrayList ks = new ArrayList();
                    ArrayList ws = new ArrayList();
                    ArrayList igss = new ArrayList();
                    foreach (DateTime id in ids)
                    {
                        blob = GetBLOB(id);
                        double s = Common.GetResult('K', blob, false);
                        if (s < 1000) ks.Add(s);
                        s = Common.GetResult('W', blob, false);
                        if (s < 1000) ws.Add(s);
                        s = Common.GetResult('K', blob, false) + Common.GetResult('W', blob, false);
                        if (s < 1000) igss.Add(s);
                    }
                    double a = App.CalculateAverage((double[])ks.ToArray(typeof(double))), d = App.CalculateDeviation((double[])ks.ToArray(typeof(double)));
                    if (!Double.IsNaN(d))
                    {
                        info.Add(null);
                        info.Add(Lngo.Txt("Devices.Data.Info.CO2"));
                        info.Add(a.ToString("F5"));
                        // Relative deviation in percent: an average of 2.0 with a deviation of
                        // 0.05 gives 2.5 %.
                        info.Add(String.Format("{0:F5} ({1:F5} %)", d, d * 100 / a));
                    }
                    a = App.CalculateAverage((double[])ws.ToArray(typeof(double))); d = App.CalculateDeviation((double[])ws.ToArray(typeof(double)));
                    if (!Double.IsNaN(d))
                    {
                        info.Add(null);
                        info.Add(Lngo.Txt("Devices.Data.Info.Water"));
                        info.Add(a.ToString("F5"));
                        info.Add(String.Format("{0:F5} ({1:F5} %)", d, d * 100 / a));
                    }
                    a = App.CalculateAverage((double[])igss.ToArray(typeof(double))); d = App.CalculateDeviation((double[])igss.ToArray(typeof(double)));
                    if (!Double.IsNaN(d))
                    {
                        info.Add(null);
                        info.Add(Lngo.Txt("Devices.Data.Info.IgnitionLoss"));
                        info.Add(a.ToString("F5"));
                        info.Add(String.Format("{0:F5} ({1:F5} %)", d, d * 100 / a));
                    }
                }

                return (string[])info.ToArray(typeof(string));
            }
            else
            {
                ChildGraph.LoadGraph(null, null, _config.TimeMax, 10, null);

                return null;
            }
        }

        public override string GetSampleDescription(DateTime id)
        {
            // DefaultView.Find searches the id sort key set in DataInit, so the id must be present
            // in the table.
            DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];

            string name = row["sample"].ToString();

            // Appends the formatted c and w values in parentheses when those columns exist.
            if (Channel.Instance.IsElement('K'))
                name += string.Format(" ({0})", FormatResult.Format(row["c"]));

            if (Channel.Instance.IsElement('W'))
                name += string.Format(" ({0})", FormatResult.Format(row["w"]));

            return name;
        }
        #endregion

        #region Report

        public override ChildReport.FieldInfo[] GetReportFields()
        {
            // Lists the report columns in display order. The per-channel groups follow with
            // Display false, and GetReportItem labels its sub-items with the same Msg.Column
            // names.
            ArrayList fields = new ArrayList();

            ChildReport.FieldInfo fieldInfo = new ChildReport.FieldInfo();
            fieldInfo.Name = Msg.Column.DateTime;
            fields.Add(fieldInfo);

            fieldInfo = new ChildReport.FieldInfo();
            fieldInfo.Name = Msg.Column.SampleId;
            fields.Add(fieldInfo);

            if (Channel.Instance.IsElement('K'))
            {
                fieldInfo = new ChildReport.FieldInfo();
                // Statistic is set on the result fields, not on descriptive ones such as sample id
                // or weight.
                fieldInfo.Name = Msg.Column.Carbon; fieldInfo.Statistic = true;
                fields.Add(fieldInfo);
            }
            if (Channel.Instance.IsElement('W'))
            {
                fieldInfo = new ChildReport.FieldInfo();
                fieldInfo.Name = Msg.Column.Water; fieldInfo.Statistic = true;
                fields.Add(fieldInfo);
            }
            if (Channel.Instance.IsElement('K') && Channel.Instance.IsElement('W'))
            {
                fieldInfo = new ChildReport.FieldInfo();
                fieldInfo.Name = Msg.Column.IgnitionLoss; fieldInfo.Statistic = true;
                fields.Add(fieldInfo);
            }

            fieldInfo = new ChildReport.FieldInfo();
            fieldInfo.Name = Msg.Column.Channels;
            fields.Add(fieldInfo);

            fieldInfo = new ChildReport.FieldInfo();
            fieldInfo.Name = Msg.Column.Weight;
            fields.Add(fieldInfo);

            fieldInfo = new ChildReport.FieldInfo();
            fieldInfo.Name = Msg.Column.Time;
            fields.Add(fieldInfo);

            fieldInfo = new ChildReport.FieldInfo();
            fieldInfo.Name = Msg.Column.Application;
            fields.Add(fieldInfo);

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
            {
                fieldInfo = new ChildReport.FieldInfo();
                fieldInfo.Name = Msg.Column.Channel.AddIndex(channel); fieldInfo.Statistic = true;
                fieldInfo.Display = false;
                fields.Add(fieldInfo);
            }

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
            {
                fieldInfo = new ChildReport.FieldInfo();
                fieldInfo.Name = Msg.Column.Recalculated.AddIndex(channel); fieldInfo.Statistic = true;
                fieldInfo.Display = false;
                fields.Add(fieldInfo);
            }

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
            {
                fieldInfo = new ChildReport.FieldInfo();
                fieldInfo.Name = Msg.Column.Calibration.AddIndex(channel); fieldInfo.Statistic = true;
                fieldInfo.Display = false;
                fields.Add(fieldInfo);
            }

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
                for (int fraction = 0; fraction < 5; fraction++)
                {
                    fieldInfo = new ChildReport.FieldInfo();
                    fieldInfo.Name = Msg.Column.Fraction.AddIndex(channel).AddIndex(fraction); fieldInfo.Statistic = true;
                    fieldInfo.Display = false;
                    fields.Add(fieldInfo);
                }

            return (ChildReport.FieldInfo[])fields.ToArray(typeof(ChildReport.FieldInfo));
        }

        public override ChildReport.ItemInfo GetReportItem(DateTime id)
        {
            // Reads display values from the row and raw ones from its deserialized BLOB. The
            // selection from DecodeForCalculation feeds both the recalculated entries and the area
            // entries.
            DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
            BLOB blob = (BLOB)BLOB.Deserialize((byte[])row["blob"], typeof(BLOB));

            double[][] selection = Common.DecodeForCalculation(blob.Data);

            ArrayList value = new ArrayList();

            ChildReport.SubItemInfo subInfo = new ChildReport.SubItemInfo();
            subInfo.Name = Msg.Column.DateTime;
            subInfo.Text = FormatId.Format(id);
            subInfo.Value = id;
            value.Add(subInfo);

            subInfo = new ChildReport.SubItemInfo();
            subInfo.Name = Msg.Column.SampleId;
            subInfo.Text = blob.SampleID.ToString();
            value.Add(subInfo);

            if (Channel.Instance.IsElement('K'))
            {
                subInfo = new ChildReport.SubItemInfo();
                subInfo.Name = Msg.Column.Carbon;
                subInfo.Value = row["c"];
                subInfo.Text = FormatResult.Format(subInfo.Value);
                // Text is formatted before the check, so a value of 1000 or more still appears as
                // text while its Value becomes NaN.
                if ((double)subInfo.Value >= 1000) subInfo.Value = Double.NaN;
                value.Add(subInfo);
            }
            if (Channel.Instance.IsElement('W'))
            {
                subInfo = new ChildReport.SubItemInfo();
                subInfo.Name = Msg.Column.Water;
                subInfo.Value = row["w"];
                subInfo.Text = FormatResult.Format(subInfo.Value);
                if ((double)subInfo.Value >= 1000) subInfo.Value = Double.NaN;
                value.Add(subInfo);
            }
            if (Channel.Instance.IsElement('K') && Channel.Instance.IsElement('W'))
            {
                subInfo = new ChildReport.SubItemInfo();
                subInfo.Name = Msg.Column.IgnitionLoss;
                subInfo.Value = row["ignitionlost"];
                subInfo.Text = FormatResult.Format(subInfo.Value);
                if ((double)subInfo.Value >= 1000) subInfo.Value = Double.NaN;
                value.Add(subInfo);
            }

            subInfo = new ChildReport.SubItemInfo();
            subInfo.Name = Msg.Column.Channels;
            subInfo.Text = row["channels"].ToString();
            value.Add(subInfo);

            subInfo = new ChildReport.SubItemInfo();
            subInfo.Name = Msg.Column.Weight;
            subInfo.Text = FormatWeight.Format(row["weight"]);
            value.Add(subInfo);

            subInfo = new ChildReport.SubItemInfo();
            subInfo.Name = Msg.Column.Time;
            subInfo.Text = row["time"].ToString();
            value.Add(subInfo);

            subInfo = new ChildReport.SubItemInfo();
            subInfo.Name = Msg.Column.Application;
            subInfo.Text = row["application"].ToString();
            value.Add(subInfo);

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
            {
                subInfo = new ChildReport.SubItemInfo();
                subInfo.Name = Msg.Column.Channel.AddIndex(channel);
                subInfo.Value = blob.Results[channel];
                subInfo.Text = FormatResult.Format(subInfo.Value);
                // Values of 1000 or more become NaN here too.
                if ((double)subInfo.Value >= 1000) subInfo.Value = Double.NaN;
                value.Add(subInfo);
            }

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
            {
                subInfo = new ChildReport.SubItemInfo();
                subInfo.Name = Msg.Column.Recalculated.AddIndex(channel);
                // Recalculates with the live config, like the power-user line in CurrentChanged:
                // factors first, then the gas factor when HeaterAlternativeGas is on, then the
                // unit correction.
                subInfo.Value = _config.Factors[channel].CalculateResult(selection[channel], blob.SampleWeight, blob.Pressure);
                if(_config.HeaterAlternativeGas) subInfo.Value = (double)subInfo.Value * _config.HeaterGasArray[channel];
                subInfo.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(channel), (double)subInfo.Value, false);
                subInfo.Text = FormatResult.Format(subInfo.Value);
                if ((double)subInfo.Value >= 1000) subInfo.Value = Double.NaN;
                value.Add(subInfo);
            }

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
            {
                subInfo = new ChildReport.SubItemInfo();
                subInfo.Name = Msg.Column.Calibration.AddIndex(channel);
                // Calibration comes from the factors stored with the run, not from the current
                // config.
                subInfo.Value = blob.Factors[channel].Calibration;
                subInfo.Text = blob.Factors[channel].Calibration.ToString(App.NumberFormat);
                value.Add(subInfo);
            }

            // Area entries are added only for channels the device has, using the same
            // fixed-argument call as UpdateRow.
            for (int channel = 0; channel < Channel.Instance.Count; channel++)
                if (Channel.Instance.IsChannel(channel))
                {
                    subInfo = new ChildReport.SubItemInfo();
                    subInfo.Name = Msg.Column.Area.AddIndex(channel);
                    subInfo.Value = Factor.CalculateResult(selection[channel], blob.Factors[channel].Linearity, 1, 1, 1, null, 0, 100);
                    subInfo.Text = ((double)subInfo.Value).ToString(App.NumberFormat);
                    value.Add(subInfo);
                }

            for (int channel = 0; channel < Channel.Instance.Count; channel++)
                for (int fraction = 0; fraction < 5; fraction++)
                {
                    subInfo = new ChildReport.SubItemInfo();
                    subInfo.Name = Msg.Column.Fraction.AddIndex(channel).AddIndex(fraction);
                    subInfo.Value = row["fraction" + channel + fraction];
                    subInfo.Text = FormatResult.Format(subInfo.Value);
                    if ((double)subInfo.Value >= 1000) subInfo.Value = Double.NaN;
                    value.Add(subInfo);
                }

            ChildReport.ItemInfo info = new ChildReport.ItemInfo();
            info.Index = value.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
            return info;
        }
        #endregion

        public override void ChangeUnits()
        {
            // Does nothing before DataInit has created the table. Otherwise, after the base
            // update, the c column caption follows the CO2 setting and ChildDataBase refreshes its
            // data.
            if(_results == null)
                return;

            base.ChangeUnits();
            if(Channel.Instance.IsElement('K')) {
                _results.Columns["c"].Caption = _config.CO2 ? Msg.Units.CO2 : Msg.Units.C;
                ChildDataBase.AssingData();
            }
        }

        #region LIMS impl.

        public override LimsData LimsExport(DateTime id)
        {
            // Exports five fractions for each present channel, then CO2, carbon and water.
            // Fractions never filled by an analysis keep the NaN that the BLOB constructor sets.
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

            // The K result is read with true here, unlike the other GetResult calls in this class.
            // Carbon is derived by dividing it by 3.664, so 1.832 gives 0.5.
            double co2 = Common.GetResult('K', blob, true);
            data.AddResult(LimsData.Element.co2, co2);
            double c = co2 / 3.664;
            data.AddResult(LimsData.Element.c, c);
            double h2o = Common.GetResult('W', blob, false);
            data.AddResult(LimsData.Element.h2o, h2o);

            return data;
        }
        #endregion

        #region ICalibration
        public override void DoBaseCalibration(DateTime[] ids, double[] cal)
        {
            // Stored results include the gas factor, so the targets are divided by it before the
            // base calibration: a target of 2.2 with factor 1.1 becomes 2.0. The caller's array is
            // changed in place.
            if (_config.HeaterAlternativeGas)
            {
                for (int channel = 0; channel < Channel.Instance.Count; channel++)
                    cal[channel] /= _config.HeaterGasArray[channel];
            }

            base.DoBaseCalibration(ids, cal);
        }

        public override void DoCalibration(DateTime[] ids, double[] cal)
        {
            // Same division as in DoBaseCalibration, applied before the regular calibration.
            if (_config.HeaterAlternativeGas)
            {
                for (int channel = 0; channel < Channel.Instance.Count; channel++)
                    cal[channel] /= _config.HeaterGasArray[channel];
            }

            base.DoCalibration(ids, cal);
        }

        public override void DoBlankValueDetermination(DateTime[] ids, double[] blank)
        {
            // Blank values are divided by the gas factor in the same way, since the stored results
            // carry it.
            if (_config.HeaterAlternativeGas)
            {
                for (int channel = 0; channel < Channel.Instance.Count; channel++)
                    blank[channel] /= _config.HeaterGasArray[channel];
            }

            base.DoBlankValueDetermination(ids, blank);
        }
        #endregion

        #region Config class
        /// <summary>
        /// Settings object. Most setters store the value, apply a clamp where one is shown and call
        /// OnChanged.
        /// </summary>
        public class Config : ConfigBase, Common.IWater, Common.IDevice, Common.IHeater, Common.IHeaterCurrent, Common.IHeaterPreheat, Common.IHeaterAlternativeGas, Common.IHeaterFraction
        {
            public Config()
                : base()
            {
                SetDefault("CO2", true);
                SetDefault("BaseLineOldDeviation", 5);
                // The offset default has one "0.0" per channel, so three channels give "0.0; 0.0;
                // 0.0".
                SetDefault("AlternativeGasOffset", String.Join("; ", Enumerable.Repeat("0.0", Channel.Instance.Count)));
            }

            #region Analysis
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

            #region Correction
            private double _sensitiveFactor = 1;
            [Category("Misc"), Admin, TypeConverter(typeof(ConverterDouble)), Default(1.0)]
            public double SensitiveFactor
            {
                get { return _sensitiveFactor; }
                set
                {
                    _sensitiveFactor = value;
                    // Values below 1 are raised to 1, so the W baseline scaling in AnalysisStart
                    // never shrinks a positive average.
                    if (_sensitiveFactor < 1) _sensitiveFactor = 1;
                    OnChanged();
                }
            }
            #endregion

            #region Device
            /// <summary>
            /// The device settings have no range checks; each setter stores the value and calls
            /// OnChanged.
            /// </summary>
            private double _deviceIRTMin = 90;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(90.0)]
            public double DeviceIRTMin
            {
                get { return _deviceIRTMin; }
                set { _deviceIRTMin = value; OnChanged(); }
            }

            private double _deviceIRTMax = 110;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(110.0)]
            public double DeviceIRTMax
            {
                get { return _deviceIRTMax; }
                set { _deviceIRTMax = value; OnChanged(); }
            }

            private double _deviceNormalFlow = 130;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(130.0)]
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
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(0.0)]
            public double DevicePumpValveB
            {
                get { return _devicePumpValveB; }
                set { _devicePumpValveB = value; OnChanged(); }
            }

            private double _devicePumpValveMin = 6;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(6.0)]
            public double DevicePumpValveMin
            {
                get { return _devicePumpValveMin; }
                set { _devicePumpValveMin = value; OnChanged(); }
            }

            private double _devicePumpValveMax = 18;
            [Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(18.0)]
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
                set
                {
                    // Clamped to the range 0 to 1000: 1200 is stored as 1000 and -5 as 0.
                    // AnalysisStart sends it to the heater only for IR furnace profiles.
                    _heaterSetpoint = value;
                    if (_heaterSetpoint < 0) _heaterSetpoint = 0;
                    if (_heaterSetpoint > 1000) _heaterSetpoint = 1000;
                    OnChanged();
                }
            }

            private int _heaterStabilityDeviation = 50;
            [Category("Heater"), Admin, Default(50)]
            public int HeaterStabilityDeviation
            {
                get { return _heaterStabilityDeviation; }
                set
                {
                    _heaterStabilityDeviation = value;
                    // Values below 5 are stored as 5.
                    if (_heaterStabilityDeviation < 5) _heaterStabilityDeviation = 5;
                    OnChanged();
                }
            }

            private HeaterPID[] _heaterPID = null;
            [Category("Heater"), Admin, Editor(typeof(EditorHeaterPID), typeof(UITypeEditor)), TypeConverter(typeof(ConverterArray))]
            public HeaterPID[] HeaterPID
            {
                get { return _heaterPID; }
                set { _heaterPID = value; OnChanged(); }
            }

            private double _currentSetpoint = 0;
            [Category("Heater"), TypeConverter(typeof(ConverterDouble)), IRF(false), Default(0.0)]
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

            private int _heaterPreheat = 0;
            [Category("Heater"), Admin, TypeConverter(typeof(ConverterInt)), IRF(false), Default(0)]
            public int HeaterPreheat
            {
                get { return _heaterPreheat; }
                set
                {
                    // Negative values become 0, and every assignment tells Heater.AutorunCheck
                    // whether preheat is now nonzero.
                    _heaterPreheat = value; if (_heaterPreheat < 0) _heaterPreheat = 0;
                    Heater.AutorunCheck(_heaterPreheat != 0);
                    OnChanged();
                }
            }

            private int _catalystFurnaceTime = 0;
            [Category("Heater"), Admin, TypeConverter(typeof(ConverterIntTime)), Default(0)]
            public int CatalystFurnaceTime
            {
                get { return _catalystFurnaceTime; }
                set
                {
                    // Any value not above 0 stores 0, which the status handler treats as the
                    // signal to turn the catalyst furnace output off.
                    if (value > 0) _catalystFurnaceTime = value; else _catalystFurnaceTime = 0;
                    OnChanged();
                }
            }

            /// <summary>
            /// Fixed at three entries whatever the channel count. The getter returns this array
            /// itself, which is how the offset measurement in AnalysisStart writes into the config.
            /// </summary>
            private double[] _alternativeGasOffset = new double[3];
            [Browsable(false)]
            public double[] AlternativeGasOffsetArray
            { get { return _alternativeGasOffset; } }
            [Category("Heater"), Admin, Default("0.0; 0.0")]
            public string AlternativeGasOffset
            {
                // The text form shows only the first Channel.Instance.Count offsets, each with one
                // decimal.
                get { return String.Join("; ", _alternativeGasOffset.Take(Channel.Instance.Count).Select(o => o.ToString("F1", App.NumberFormat)).ToArray()); }
                set
                {
                    try
                    {
                        // Commas become dots before the split on ';', so "12,5; -3.0" parses as
                        // 12.5 and -3.0. Entries parse in order, and a failure stops the loop,
                        // leaving earlier entries updated and later ones unchanged; OnChanged runs
                        // in both cases.
                        string[] vals = value.Replace(',', '.').Split(';');
                        for (int i = 0; i < Channel.Instance.Count; i++)
                            _alternativeGasOffset[i] = Double.Parse(vals[i].Trim(), App.NumberFormat);
                    }
                    catch
                    { }
                    OnChanged();
                }
            }

            private HeaterFraction[] _heaterFraction = null;
            [Category("Heater"), Editor(typeof(EditorHeaterFractions), typeof(UITypeEditor)), TypeConverter(typeof(ConverterArray))]
            public HeaterFraction[] HeaterFraction
            {
                get { return _heaterFraction; }
                set { _heaterFraction = value; OnChanged(); }
            }

            /// <summary>
            /// One entry per channel; HeaterGas1 and HeaterGas2 edit the first two, the others stay
            /// 1. The getter returns the field itself, so holders of the array see later edits.
            /// </summary>
            private double[] _heaterGas = new double[] { 1, 1, 1, 1 };
            [Browsable(false)]
            public double[] HeaterGasArray
            { get { return _heaterGas; } }
            [Category("Heater"), Admin, TypeConverter(typeof(ConverterDouble)), Default(1.0)]
            public double HeaterGas1
            {
                get { return _heaterGas[0]; }
                set { _heaterGas[0] = value; OnChanged(); }
            }
            [Category("Heater"), Admin, TypeConverter(typeof(ConverterDouble)), Default(1.0)]
            public double HeaterGas2
            {
                get { return _heaterGas[1]; }
                set { _heaterGas[1] = value; OnChanged(); }
            }
            #endregion

            #region HeaterIRF
            /// <summary>
            /// Used by the cooling hysteresis on output bit 4 in the status handler.
            /// </summary>
            private int _waterCoolingThreshold = 150;
            [Category("Heater"), Admin, TypeConverter(typeof(ConverterInt)), IRF(true), Default(150)]
            public int WaterCoolingThreshold
            {
                get { return _waterCoolingThreshold; }
                set { _waterCoolingThreshold = value; OnChanged(); }
            }

            private int _heaterIRFDuration = 3600;
            [Category("Heater"), TypeConverter(typeof(ConverterIntTime)), IRF(true), Default(3600)]
            public int HeaterIRFDuration
            {
                get { return _heaterIRFDuration; }
                set { _heaterIRFDuration = value; OnChanged(); }
            }
            #endregion

            #region CLPID
            private double _currentP = 2;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(2.0)]
            public double CurrentP
            {
                get { return _currentP; }
                set { _currentP = value; OnChanged(); }
            }

            private double _currentPMin = -255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(-255.0)]
            public double CurrentPMin
            {
                get { return _currentPMin; }
                set { _currentPMin = value; OnChanged(); }
            }

            private double _currentPMax = 0;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(0.0)]
            public double CurrentPMax
            {
                get { return _currentPMax; }
                set { _currentPMax = value; OnChanged(); }
            }

            private double _currentIOn = 0.1;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(0.1)]
            public double CurrentIOn
            {
                get { return _currentIOn; }
                set { _currentIOn = value; OnChanged(); }
            }
            private double _currentIOff = 1.3;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(1.3)]
            public double CurrentIOff
            {
                get { return _currentIOff; }
                set { _currentIOff = value; OnChanged(); }
            }

            private double _currentIMin = 68;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(68.0)]
            public double CurrentIMin
            {
                get { return _currentIMin; }
                set { _currentIMin = value; OnChanged(); }
            }
            private double _currentIMax = 255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(255.0)]
            public double CurrentIMax
            {
                get { return _currentIMax; }
                set { _currentIMax = value; OnChanged(); }
            }

            private double _currentD = 0.1;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(0.1)]
            public double CurrentD
            {
                get { return _currentD; }
                set { _currentD = value; OnChanged(); }
            }

            private double _currentDMin = -255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(-255.0)]
            public double CurrentDMin
            {
                get { return _currentDMin; }
                set { _currentDMin = value; OnChanged(); }
            }
            private double _currentDMax = 255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterDouble)), IRF(false), Default(255.0)]
            public double CurrentDMax
            {
                get { return _currentDMax; }
                set { _currentDMax = value; OnChanged(); }
            }

            private int _currentMin = 0;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterInt)), IRF(false), Default(0)]
            public int CurrentMin
            {
                get { return _currentMin; }
                set { _currentMin = value; OnChanged(); }
            }
            private int _currentMax = 255;
            [Category("HeaterCLPID"), Admin, TypeConverter(typeof(ConverterInt)), IRF(false), Default(255)]
            public int CurrentMax
            {
                get { return _currentMax; }
                set { _currentMax = value; OnChanged(); }
            }
            #endregion

            #region FurnaceFractionAccurate
            /// <summary>
            /// These three setters, unlike the others, do not call OnChanged.
            /// </summary>
            private double _heaterFactorI = 1;
            [Browsable(false), Default(1.0)]
            public double HeaterFactorI
            {
                get { return _heaterFactorI; }
                set { _heaterFactorI = value; }
            }

            private double _heaterThresholdIK = 0.05;
            [Browsable(false), Default(0.05)]
            public double HeaterThresholdIK
            {
                get { return _heaterThresholdIK; }
                set { _heaterThresholdIK = value; }
            }

            private double _heaterThresholdIB = 15;
            [Browsable(false), Default(15.0)]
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
        }
        #endregion

        #region BLOB class
        /// <summary>
        /// Serializable record of one run. Fractions and Temperature add to the base data and are
        /// stored with it in the blob column.
        /// </summary>
        [Serializable]
        public class BLOB : BLOBBase, Common.IBlobXml
        {
            public String Version { get; set; }

            public double[][] Fractions { get; set; }

            public int[] Temperature { get; set; }

            public BLOB() : base()
            {
                // Three channels of five fractions, all NaN until an analysis fills them;
                // UpdateRow copies them into the fraction columns.
                Fractions = new double[][] { new double[5], new double[5], new double[5] };
                for (int i = 0; i < 3; i++)
                    for (int l = 0; l < 5; l++)
                        Fractions[i][l] = Double.NaN;
            }

            public static BLOB Create()
            {
                BLOB blob = new BLOB();
                // Only Create sets Version; a BLOB built with the constructor alone has a null
                // Version.
                blob.Version = "cw802.1.3";
                return blob;
            }

            public override void VersionCheck()
            {
            }
        }
        #endregion
    }
}
