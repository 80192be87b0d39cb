/*
 * Runs carbon and sulphur measurements on an instrument with up to four detector channels. Each
 * run is stored as a serialized blob in a results table, and the displayed, reported and exported
 * values are derived from that blob. Init builds the child windows and hooks a status-update
 * handler that keeps the gas-pressure and catalyst outputs in step with the inputs. It also loads
 * per-result moisture values from an XML file in the profile folder. AnalysisStart waits for
 * catalyst warm-up, flow, heater and baseline, then samples detector readings until the fraction
 * program, the comparator or the operator ends the run. Carbon and sulphur figures in the table,
 * selection summary, report and LIMS export are scaled by 100 / (100 - moisture) for that result.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
    /// <summary>
    /// Device implementation built on DeviceBase. The config, moisture table, catalyst counter and
    /// alternative-furnace flag below are shared between the status-update handler and
    /// AnalysisStart.
    /// </summary>
    public class CS501 : DeviceBase, Common.IMoisture
    {
        /// <summary>
        /// One entry of the moisture file. ID is the DateTime.ToBinary value of a result id, and
        /// Value is the moisture percentage used in the 100 / (100 - moisture) correction.
        /// </summary>
        [Serializable]
        public class Moisture
        {
            /// <summary>
            /// Written as an XML attribute, while Value is written as a child element.
            /// </summary>
            [XmlAttribute]
            public long ID;
            public double Value;

            /// <summary>
            /// XmlSerializer needs a parameterless constructor to create entries while reading the
            /// file.
            /// </summary>
            public Moisture()
            { ID = 0; Value = 0; }

            public Moisture(long id, double value)
            { ID = id; Value = value; }
        }

        /// <summary>
        /// Keys are boxed long values from DateTime.ToBinary and values are boxed doubles.
        /// GetMoisture looks up with a long, and EditMoisture casts entries back with (long) and
        /// (double), so any other key or value type would be missed or would throw.
        /// </summary>
        private Hashtable _moisture = new Hashtable();

        /// <summary>
        /// Combined with Profile.Instance.FullPath at each load and save, so the file always sits
        /// in the current profile's folder.
        /// </summary>
        private const string _moistureDB = "moisture.xml";

        /// <summary>
        /// Replaces the whole table, so values from a previously loaded profile are dropped. A
        /// missing file, or a deserialization result that is not a Moisture array, leaves the table
        /// empty. If the file repeats an ID, the later entry wins.
        /// </summary>
        private void LoadMoisture()
        {
            _moisture = new Hashtable();

            string f = Path.Combine(Profile.Instance.FullPath, _moistureDB);
            if (File.Exists(f))
            {
                // The "as" cast turns any other deserialized type into null, which the check below
                // treats like an empty file.
                Moisture[] moistures = App.Deserialize(f, typeof(Moisture[])) as Moisture[];
                if (moistures != null)
                    for (int i = 0; i < moistures.Length; i++)
                        _moisture[moistures[i].ID] = moistures[i].Value;
            }
        }

        /// <summary>
        /// Returns 0 for a result with no stored moisture. That makes the correction factor 100 /
        /// (100 - 0) = 1, so uncorrected values pass through unchanged.
        /// </summary>
        public double GetMoisture(DateTime id)
        {
            object o = _moisture[id.ToBinary()];
            return o != null ? (double)o : 0;
        }

        /// <summary>
        /// Stores the value, refreshes the matching table row, then rewrites the whole moisture
        /// file. For example, setting 20 for a result whose raw carbon is 0.80 makes the row show
        /// 0.80 * 100 / 80 = 1.0.
        /// </summary>
        public void EditMoisture(DateTime id, double value)
        {
            _moisture[id.ToBinary()] = value;
            // UpdateRow reads moisture back through GetMoisture, so this call must come after the
            // table store above.
            UpdateRow(_results.Rows.Find(id));

            // The file is rebuilt from the entire table on every edit. Entry order follows
            // Hashtable enumeration, not result time.
            Moisture[] moistures = new Moisture[_moisture.Count];
            int j = 0;
            foreach (DictionaryEntry i in _moisture)
                moistures[j++] = new Moisture((long)i.Key, (double)i.Value);

            App.Serialize(Path.Combine(Profile.Instance.FullPath, _moistureDB), moistures);
        }

        /// <summary>
        /// Null until GetConfig, SetConfig or CreateProfile assigns it. The status handler and
        /// AnalysisStart read it directly.
        /// </summary>
        private Config _config = null;

        /// <summary>
        /// Counts status updates since the catalyst output was switched on. AnalysisStart halves it
        /// to get seconds, because the timing code treats two updates as one second.
        /// </summary>
        private int _catalystTime = 0;

        /// <summary>
        /// Runs on every PelbenorCom status update. It polls the ADC while idle, mirrors the
        /// gas-pressure input onto output 0x20 and an error status, and drives catalyst output 0x02
        /// from the config. SetOut's first mask switches bits on and its second switches them off,
        /// as the guards around each call show.
        /// </summary>
        private void PelbenorCom_StatusUpdatedUnsafe()
        {
            // While no analysis is running, an internal ADC request goes out on every 20th update
            // (counter values 0, 20, 40, ...). During an analysis no extra request is sent.
            if (!Analysis.IsRunning &&
                PelbenorCom.Counter % 20 == 0)
                PelbenorCom.SendAdcInternal();

            // Input bit 0x01 raises the carrier-gas-pressure error and turns output 0x20 off. The
            // else branch clears the error and turns the output back on. Each branch calls SetOut
            // only when the output differs, so repeated updates send no redundant commands.
            if ((PelbenorCom.DigitalInputs & 0x01) != 0)
            {
                ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);

                if ((PelbenorCom.DigitalOutputs & 0x20) != 0)
                    PelbenorCom.SetOut(0x00, 0x20);
            }
            else
            {
                ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);

                if ((PelbenorCom.DigitalOutputs & 0x20) == 0)
                    PelbenorCom.SetOut(0x20, 0x00);
            }

            // A positive CatalystFurnaceTime keeps output 0x02 on. The counter resets only at the
            // moment the output is switched on, so warm-up is timed from switch-on and then grows
            // by one per update.
            if (_config.CatalystFurnaceTime > 0)
            {
                if ((PelbenorCom.DigitalOutputs & 0x02) == 0)
                {
                    PelbenorCom.SetOut(0x02, 0x00);
                    _catalystTime = 0;
                }
                _catalystTime++;
            }
            else
            {
                // With a zero time, the output is switched off and the counter reset, so a later
                // re-enable starts warm-up from zero.
                if ((PelbenorCom.DigitalOutputs & 0x02) != 0)
                {
                    PelbenorCom.SetOut(0x00, 0x02);
                    _catalystTime = 0;
                }
            }

            // Runs after the outputs are settled, on every update.
            Common.BaselineCheck();
        }

        /// <summary>
        /// Rebuilds a row's derived columns from its stored blob and current moisture. Column names
        /// must match those created in DataInit. Time is Ticks / 2 using integer division, so 241
        /// ticks show as 120 s.
        /// </summary>
        protected override void UpdateRow(DataRow row)
        {
            CS501.BLOB blob = (CS501.BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(CS501.BLOB));

            double moisture = GetMoisture((DateTime)row["id"]);

            row["moisture"] = moisture;
            row["sample"] = blob.SampleID;
            row["weight"] = blob.SampleWeight;
            row["time"] = blob.Ticks / 2;
            row["application"] = blob.Application;

            // Column names join channel and fraction indexes without a separator, so channel 1,
            // fraction 3 is "fraction13". Fractions get the unit correction for the channel's
            // element but no moisture correction.
            for (int channel = 0; channel < Channel.Instance.Count; channel++)
                for (int fraction = 0; fraction < 5; fraction++)
                    row["fraction" + channel + fraction] = Units.ApplyCorrection(
                        Channel.Instance.ChannelElement(channel), blob.Fractions[channel][fraction]);

            // Carbon and sulphur columns exist only when a channel measures that element, and both
            // are moisture corrected. For example, 0.50 with moisture 10 gives 0.50 * 100 / 90 ≈
            // 0.556.
            if (Channel.Instance.IsElement('C'))
                row["c"] = Common.GetResult('C', blob) * 100 / (100 - moisture);

            if (Channel.Instance.IsElement('S'))
                row["s"] = Common.GetResult('S', blob) * 100 / (100 - moisture);

            // Decoded once and reused for every channel's area below.
            double[][] data = Common.DecodeForCalculation(blob.Data);
            // A channel present in hardware but not enabled for this run gets NaN in both its
            // columns, so no figure appears for it.
            for (int channel = 0; channel < Channel.Instance.Count; channel++)
                if (Channel.Instance.IsChannel(channel))
                    if (blob.Channels[channel])
                    {
                        row[Extension.AddIndex("channel", channel)] = blob.Results[channel] * 100 / (100 - moisture);

                        // Area comes from the static Factor.CalculateResult with linearity and 1.0
                        // for the last two arguments. The stored Results instead come from the
                        // instance call that takes sample weight and pressure.
                        row[Extension.AddIndex("area", channel)] = Factor.CalculateResult(data[channel], blob.Factors[channel].Linearity, 1.0, 1.0) * 100 / (100 - moisture);
                    }
                    else
                    {
                        row[Extension.AddIndex("channel", channel)] = double.NaN;
                        row[Extension.AddIndex("area", channel)] = double.NaN;
                    }

            row["channels"] = Common.DecodeChannels(blob.Channels);
        }

        /// <summary>
        /// Returns null when anything fails, for example when the id has no row (Find returns null)
        /// or the blob bytes do not deserialize. The failure is logged with the id.
        /// </summary>
        public override BLOBBase GetBLOB(DateTime id)
        {
            try
            {
                return (CS501.BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(CS501.BLOB));
            }
            catch (Exception e)
            {
                App.DumpError(e, "Can't CS501.GetBLOB for id = " + id);
            }
            return null;
        }

        /// <summary>
        /// True while the alternative furnace is selected. It skips the heater-stability wait, is
        /// passed to the HeaterFraction calls, and switches the progress display and TimeMax update
        /// to their non-fraction forms.
        /// </summary>
        private bool _tic = false;

        /// <summary>
        /// FurnaceAlternative handler: resets the heater, then picks up the profile flag for the
        /// next analysis.
        /// </summary>
        private void ChildAnalysis_FurnaceAlternative()
        {
            Heater.Reset();
            _tic = Profile.Instance.ChildAnalysisAlternativeFurnace;
        }

        /// <summary>
        /// Returns false when the config files fail the check or, when online, the interface
        /// reports version 2. Offline mode skips all hardware checks.
        /// </summary>
        public override bool StartupTest()
        {
            if (!Common.CheckConfigFiles(typeof(CS501.Config), null, null))
                return false;

            if (!App.IsOfflineMode)
            {
                // A version-2 PelbenorCom is rejected and startup fails.
                if (PelbenorCom.IsVersion2)
                {
                    FormStartup.LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
                    return false;
                }

                // Because o is 0, any set bit among the low 15 outputs triggers the reset, while
                // bit 0x8000 is masked out. For example, outputs 0x0022 log "34, 0" and are then
                // cleared and stored.
                ushort o = (ushort)(0 & 0x7FFF);
                if (o != (PelbenorCom.DigitalOutputs & 0x7FFF))
                {
                    FormStartup.LogMessage(Msg.Startup.Eeprom, FormStartup.StateUpdateMode.None);
                    FormStartup.LogMessage(string.Format("{0}, {1}", PelbenorCom.DigitalOutputs, o), FormStartup.StateUpdateMode.None);
                    PelbenorCom.DigitalOutputs = o;
                    PelbenorCom.SendStoreOutputs(o);
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the MDI child windows for this device. Linearity and calibration windows appear
        /// only for users above CommonUser. Init then hooks the furnace and status events and loads
        /// the moisture table before base.Init.
        /// </summary>
        public override void Init(FormMain parent, bool config)
        {
            ChildComTest comTest = new ChildComTest(); comTest.MdiParent = parent;
            if (App.UserLevel > (int)UserType.CommonUser)
            {
                ChildLinearity linearity = new ChildLinearity(); linearity.MdiParent = parent;
                ChildMPCalibration mpCalibration = new ChildMPCalibration(); mpCalibration.MdiParent = parent;
            }
            ChildState state = new ChildState(); state.MdiParent = parent;
            // Selects the CS501 item set in the state window.
            ChildState.ShowItems(ChildState.Item.CHS501, ChildState.Item.None);

            ChildHeater heater = new ChildHeater(); heater.MdiParent = parent;
            ChildBaseLineOld baseLineOld = new ChildBaseLineOld(); baseLineOld.MdiParent = parent;
            ChildConfig cconfig = new ChildConfig(); cconfig.MdiParent = parent;

            ChildGraph graph = new ChildGraph(10, false); graph.MdiParent = parent;
            // Subscribed to the static event before the analysis window exists. The
            // alternative-furnace item is shown only when the profile has TICFurnace set.
            ChildAnalysis.FurnaceAlternative += ChildAnalysis_FurnaceAlternative;
            ChildAnalysis analysis = new ChildAnalysis(); analysis.MdiParent = parent;
            ChildAnalysis.ShowItems(ChildAnalysis.Item.CS501, ChildAnalysis.Item.None);
            if (Profile.Instance.TICFurnace)
                ChildAnalysis.ShowItems(ChildAnalysis.Item.AlternativeFurnace, ChildAnalysis.Item.None);

            ChildDataBase dataBase = new ChildDataBase(); dataBase.MdiParent = parent;
            ChildStatus status = new ChildStatus(); status.MdiParent = parent;
            ChildReport report = new ChildReport(); report.MdiParent = parent;
            ChildLoader loader = new ChildLoader(false); loader.MdiParent = parent;

            ChildCalibrate calibrate = new ChildCalibrate(); calibrate.MdiParent = parent;

            // From here on every status update runs the handler, which dereferences _config.
            PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;

            // Loaded before base.Init, so moisture is available for any row refresh that follows.
            LoadMoisture();

            base.Init(parent, true);
        }

        /// <summary>
        /// Builds a fresh default config for a new profile, resets the device, and resets data-grid
        /// column visibility and graph colours.
        /// </summary>
        public override void CreateProfile()
        {
            _config = new Config();

            // Channels holds one element letter per channel. Carbon channels get linearity 10 and
            // sulphur channels 30; for channels "CS" that gives Factors[0] = 10 and Factors[1] =
            // 30.
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                if (Channel.Instance.Channels[i] == 'C') _config.Factors[i].Linearity = 10;
                if (Channel.Instance.Channels[i] == 'S') _config.Factors[i].Linearity = 30;
            }

            // The Config constructor already sets 5 as the default under NewIR; this line also
            // assigns it as the current value.
            if (Profile.Instance.NewIR)
                _config.BaseLineOldDeviation = 5;

            Deinit();

            // The visibility array has Count * 5 + 1 entries with only the first shown. For 2
            // channels that is 11 entries; the loop clears 1 to 9, and index 10 keeps the array's
            // default false.
            Profile.Instance.ChildDataBaseState.Visible = new bool[Channel.Instance.Count * 5 + 1];
            Profile.Instance.ChildDataBaseState.Visible[0] = true;
            for (int i = 1; i < Channel.Instance.Count * 5; i++)
                Profile.Instance.ChildDataBaseState.Visible[i] = false;

            ChildGraph.InitColors();
            ChildBaseLineOld.InitColors();
        }

        /// <summary>
        /// Creates a default config on first use so callers never receive null.
        /// </summary>
        public override ConfigBase GetConfig()
        {
            if (_config == null)
                _config = new Config();

            return _config;
        }

        public override void SetConfig(ConfigBase config)
        {
            // The cast throws for any ConfigBase that is not CS501.Config. The typed copy is
            // stored before the base class sees the object.
            _config = (Config)config;
            base.SetConfig(config);
        }

        /// <summary>
        /// Returns false only when a stop is requested during the waits before sampling. Once
        /// sampling starts it returns true even if stopped; the result is saved unless the analysis
        /// was aborted.
        /// </summary>
        public override bool AnalysisStart(double sampleWeight, string sampleId)
        {
            using (ComWait comWait = new ComWait())
            {
                // The run works on a clone, so edits made during the analysis do not change its
                // parameters. The status handler still reads the live _config for the catalyst
                // output.
                Config config = (Config)_config.Clone();

                ChildStatus.SetStatus(Msg.Status.CatalystFurnace, false);
                // Waits until the catalyst has been on for CatalystFurnaceTime seconds. With a
                // time of 60 and _catalystTime 40 (20 s), the info line shows 40 s remaining.
                while (config.CatalystFurnaceTime > 0 &&
                    _catalystTime / 2 < config.CatalystFurnaceTime)
                {
                    ChildStatus.SetInfo(Msg.Status.Info.CatalystFurnace + " " + App.TimeFromSeconds(config.CatalystFurnaceTime - _catalystTime / 2, true));

                    // Polls every 500 ms instead of waiting on communication, checking for a stop
                    // on each pass.
                    Thread.Sleep(500);

                    if (Analysis.IsStop)
                        return false;
                }
                ChildStatus.SetInfo(null);

                ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
                // This wait and the ones after it advance with comWait.Wait, so each check happens
                // once per communication cycle.
                while (!ChildState.IsFlowOk)
                {
                    comWait.Wait();
                    if (Analysis.IsStop)
                        return false;
                }

                ChildStatus.SetStatus(Msg.Status.FurnaceTemperature, false);
                // Skipped entirely with the alternative furnace.
                while (!_tic && !Heater.IsStable)
                {
                    comWait.Wait();

                    if (Analysis.IsStop)
                        return false;
                }

                ChildStatus.SetStatus(Msg.Status.Beep, false);
                // The first beep (argument true) sounds only when a baseline wait is about to
                // follow, so it is skipped if the baseline is already stable.
                if (config.AnalysisStartBeep && !ChildBaseLineOld.IsStable)
                    Beep.Play(true, config.BeepWav);

                ChildStatus.SetStatus(Msg.Status.Baseline, false);
                while (!ChildBaseLineOld.IsStable)
                {
                    comWait.Wait();

                    if (Analysis.IsStop)
                        return false;
                }

                // Baseline tracking stops once it is stable, before its per-channel averages are
                // copied into the blob below.
                ChildBaseLineOld.Stop();

                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (config.AnalysisStartBeep)
                    Beep.Play(false, config.BeepWav); // start analysis beep

                HeaterFraction.StartAnalysis(_tic);

                // One list per channel, sized at two samples per second of the channel's minimum
                // time; TimeMinArray 60 reserves 120 entries.
                ArrayList[] al = new ArrayList[Channel.Instance.Count];
                for (int i = 0; i < Channel.Instance.Count; i++)
                    al[i] = new ArrayList(config.TimeMinArray[i] * 2);

                // Create stamps the blob version. Fractions stay NaN until HeaterFraction.Analysis
                // fills them during the loop.
                CS501.BLOB blob = CS501.BLOB.Create();
                blob.SampleID = sampleId;
                blob.SampleWeight = sampleWeight;
                blob.TimeMax = config.TimeMax;
                blob.Ticks = 0;
                blob.Application = config.Name;

                // Pressure and the per-channel baseline averages are frozen here. Sample
                // correction and the final CalculateResult use these values.
                blob.Pressure = ChildState.AtmosphericPressure;

                for (int i = 0; i < Channel.Instance.Count; i++)
                    blob.Averages[i] = ChildBaseLineOld.Average(i);

                // A channel is measured only when the hardware has it and the matching ChannelN
                // setting is on. Only four such flags exist.
                if (Channel.Instance.IsChannel(0) && config.Channel1) blob.Channels[0] = true;
                if (Channel.Instance.IsChannel(1) && config.Channel2) blob.Channels[1] = true;
                if (Channel.Instance.IsChannel(2) && config.Channel3) blob.Channels[2] = true;
                if (Channel.Instance.IsChannel(3) && config.Channel4) blob.Channels[3] = true;
                blob.Comporator = config.ComporatorArray;
                for (int i = 0; i < Channel.Instance.Count; i++) blob.Factors[i] = (Factor)config.Factors[i].Clone();

                // The comparator decides per channel when to stop collecting (IsStopped) and,
                // through EndCheck, when the whole run ends.
                Comparator comparator = new Comparator(config);

                // The channel part lists the enabled channel numbers without separators, for
                // example "13" for channels 1 and 3.
                string info = Msg.Status.Info.SampleId + ": " + sampleId + "\n" +
                    Msg.Status.Info.SampleWeight + ": " + sampleWeight + "\n" +
                    Msg.Status.Info.Channels + ": " +
                    (blob.Channels[0] ? "1" : "") +
                    (blob.Channels[1] ? "2" : "") +
                    (blob.Channels[2] ? "3" : "") +
                    (blob.Channels[3] ? "4" : "") + "\n";

                ChildStatus.SetStatus(Msg.Status.Analysis, false);

                blob.Ticks = 0;
                for (;;)
                {
                    // A timeout is only logged; the loop carries on with the next tick.
                    if (!comWait.Wait()) App.DumpError(null, "Analysis error - timeout");

                    if (Analysis.IsStop)  // stop via GUI
                        break;

                    // When the fraction program reports completion, the loop ends before taking
                    // this tick's sample.
                    if (HeaterFraction.Analysis(blob, comparator, blob.Fractions, _tic))
                        break;

                    for (int i = 0; i < Channel.Instance.Count; i++)
                        if (blob.Channels[i] && !comparator.IsStopped[i])
                        {
                            // Each sample is the baseline-relative reading. Old IR: Adc 1200 over
                            // average 1000 gives 200. New IR: average 1000, Adc 900 and factor
                            // 2000 give 100 * 2000 / (2000 - 8 + 1000) ≈ 66.84.
                            double correction = Profile.Instance.NewIR
                                ? (blob.Averages[i] - PelbenorCom.Adc[i]) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) // new
                                : PelbenorCom.Adc[i] - blob.Averages[i];                                                                                               // old

                            al[i].Add(correction);

                            // The whole list is copied into blob.Data every tick, so the graph and
                            // EndCheck always see all samples so far.
                            blob.Data[i] = (double[])al[i].ToArray(typeof(double));
                        }

                    ChildGraph.LoadGraph(blob.Data, null, 0);

                    // The third argument is true only when a fraction program runs in the main
                    // furnace.
                    if (comparator.EndCheck(blob, config, !HeaterFraction.IsEmpty && !_tic))
                        break;

                    // Elapsed seconds are Ticks / 2. The suffix is the fraction stage text, or "/"
                    // plus TimeMax otherwise.
                    string info2 = info + Msg.Status.Info.Time + ": " + blob.Ticks / 2;
                    if (!HeaterFraction.IsEmpty && !_tic)
                        info2 += HeaterFraction.GetStageInfo();
                    else
                        info2 += "/" + blob.TimeMax;
                    ChildStatus.SetInfo(info2);

                    // Incremented after each completed tick, so after the loop Ticks equals the
                    // number of ticks processed.
                    blob.Ticks++;
                }
                ChildStatus.SetInfo(null);

                // A plain stop keeps the partial run. Only an abort discards it.
                if (!Analysis.IsAbort)
                {
                    // With a fraction program, TimeMax becomes the actual duration in seconds; for
                    // example, 361 ticks give 180.
                    if (!HeaterFraction.IsEmpty && !_tic)
                        blob.TimeMax = blob.Ticks / 2;

                    double[][] data = Common.DecodeForCalculation(blob.Data);

                    // Results are computed for every channel index, using the blob's cloned
                    // factors, sample weight and frozen pressure.
                    for (int i = 0; i < Channel.Instance.Count; i++)
                        blob.Results[i] = blob.Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);

                    // ResultAdd stores the blob. The status window then shows its carbon and
                    // sulphur values.
                    ResultAdd(blob);

                    ChildStatus.SetResults(blob, new FormatResult(), 'C', 'S');
                }

                ChildStatus.SetStatus(Msg.Status.Beep, false);

                // The closing beep depends only on the setting, not on whether the run was saved.
                if (config.AnalysisStopBeep)
                    Beep.Play(false, config.BeepWav); // stop analysis beep
            }

            return true;
        }

        /// <summary>
        /// Defines the results table. The id column is the primary key used by Rows.Find, the blob
        /// column is hidden, and the other columns are filled by UpdateRow. Carbon and sulphur
        /// columns exist only for elements the channels measure, so readers of "c" and "s" check
        /// IsElement first.
        /// </summary>
        public override void DataInit()
        {
            _results = new DataTable();

            DataColumn column;
            column = _results.Columns.Add("id", typeof(DateTime)); column.Caption = Msg.Column.DateTime;
            _results.PrimaryKey = new DataColumn[] { column };
            column.ExtendedProperties.Add("Formatter", new FormatId());

            column = _results.Columns.Add("blob", typeof(byte[])); column.ColumnMapping = MappingType.Hidden;

            column = _results.Columns.Add("sample", typeof(string)); column.Caption = Msg.Column.SampleId; column.ExtendedProperties.Add("ColumnAdjustable", null);

            for (int c = 0; c < Channel.Instance.Count; c++)
                for (int f = 0; f < 5; f++)
                {
                    // Names use zero-based indexes and captions one-based ones. Column
                    // "fraction01" gets the Fraction caption followed by "12".
                    column = _results.Columns.Add("fraction" + c + f, typeof(double)); column.Caption = Msg.Column.Fraction + (c + 1) + (f + 1); column.ExtendedProperties.Add("ColumnAdjustable", null);
                    column.ExtendedProperties.Add("Formatter", new FormatResult());
                }

            if (Channel.Instance.IsElement('C'))
            {
                column = _results.Columns.Add("c", typeof(double)); column.Caption = Msg.Column.Carbon; column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }

            if (Channel.Instance.IsElement('S'))
            {
                column = _results.Columns.Add("s", typeof(double)); column.Caption = Msg.Column.Sulphur; column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }

            column = _results.Columns.Add("channels", typeof(string)); column.Caption = Msg.Column.Channels; column.ExtendedProperties.Add("ColumnAdjustable", null);

            column = _results.Columns.Add("weight", typeof(double)); column.Caption = Msg.Column.Weight; column.ExtendedProperties.Add("ColumnAdjustable", null);
            column.ExtendedProperties.Add("Formatter", new FormatWeight());

            column = _results.Columns.Add("time", typeof(int)); column.Caption = Msg.Column.Time; column.ExtendedProperties.Add("ColumnAdjustable", null);

            column = _results.Columns.Add("application", typeof(string)); column.Caption = Msg.Column.Application; column.ExtendedProperties.Add("ColumnAdjustable", null);

            for (int c = 0; c < Channel.Instance.Count; c++)
            {
                column = _results.Columns.Add(Extension.AddIndex("channel", c), typeof(double)); column.Caption = Extension.AddIndex(Msg.Column.Channel, c); column.ExtendedProperties.Add("ColumnAdjustable", null);
                column.ExtendedProperties.Add("Formatter", new FormatResult());
            }

            for (int c = 0; c < Channel.Instance.Count; c++)
            {
                column = _results.Columns.Add(Extension.AddIndex("area", c), typeof(double)); column.Caption = Extension.AddIndex(Msg.Column.Area, c); column.ExtendedProperties.Add("ColumnAdjustable", null);
            }

            column = _results.Columns.Add("moisture", typeof(double)); column.Caption = Msg.Column.Moisture; column.ExtendedProperties.Add("ColumnAdjustable", null);
            column.ExtendedProperties.Add("Formatter", new FormatResult());

            // DataView.Find needs the view sorted on the key, and GetSampleDescription and
            // GetReportItem rely on that.
            _results.DefaultView.Sort = string.Format("{0} ASC", "id");
        }

        /// <summary>
        /// Loads the graph for the selected results and returns the info lines shown beside it,
        /// with null entries separating groups. A null selection clears the graph to the configured
        /// TimeMax and returns null.
        /// </summary>
        public override string[] CurrentChanged(DateTime[] ids)
        {
            if (ids != null)
            {
                BLOBBase blobb = GetBLOB(ids[0]);

                // Each selected result takes four graph slots, so the second result's channel 2
                // lands in slot 6. The time axis starts from the first result's TimeMax and grows
                // to the largest among the selection.
                double[][] data = new double[ids.Length * 4][];
                int timeMax = blobb.TimeMax;
                for (int i = 0; i < ids.Length; i++)
                {
                    BLOBBase blob = GetBLOB(ids[i]);

                    if (blob.Data != null)
                        for (int j = 0; j < blob.Data.Length; j++)
                            data[i * 4 + j] = blob.Data[j];

                    if (blob.TimeMax > timeMax)
                        timeMax = blob.TimeMax;
                }
                ChildGraph.LoadGraph(data, ids, timeMax);

                // Power-user details describe only the first selected result.
                ArrayList al = new ArrayList();

                if (App.UserLevel > (int)UserType.CommonUser)
                {
                    al.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));

                    for (int i = 0; i < Channel.Instance.Count; i++)
                    {
                        // The channel line reads like "- 1: * [240]": the star marks a channel not
                        // enabled in that run, and the bracket gives its sample count.
                        string s = string.Format("- {0}: ", i);
                        if (!blobb.Channels[i])
                            s += "* ";
                        if (blobb.Data[i] != null)
                            s += string.Format("[{0}]", blobb.Data[i].Length);
                        al.Add(s);

                        // The first pair is the stored result with unit correction and, in
                        // parentheses, its raw number, without moisture. The second recalculates
                        // from the raw data with the current config factors and applies moisture.
                        double t = blobb.Results[i];
                        t = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), t);
                        al.Add(string.Format("{0} ({1})", FormatResult.Format(t), blobb.Results[i].ToString(App.NumberFormat)));

                        t = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blobb.Data)[i], blobb.SampleWeight, blobb.Pressure) * 100 / (100 - GetMoisture(ids[0]));
                        t = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), t);
                        al.Add(string.Format("{0} ({1})", FormatResult.Format(t), t.ToString(App.NumberFormat)));
                    }
                }

                // Averages and deviations over the selection skip any result of 1000 or more.
                if (ids != null && ids.Length > 1)
                {
                    ArrayList arrayC = new ArrayList();
                    ArrayList arrayS = new ArrayList();
                    foreach (DateTime id in ids)
                    {
                        blobb = GetBLOB(id);

                        double res = Common.GetResult('C', blobb) * 100 / (100 - GetMoisture(id));
                        if (res < 1000)
                            arrayC.Add(res);

                        res = Common.GetResult('S', blobb) * 100 / (100 - GetMoisture(id));
                        if (res < 1000)
                            arrayS.Add(res);
                    }

                    double aver = App.CalculateAverage((double[])arrayC.ToArray(typeof(double)));
                    double deviation = App.CalculateDeviation((double[])arrayC.ToArray(typeof(double)));
                    // When CalculateDeviation returns NaN the whole block is omitted.
                    if (!double.IsNaN(deviation))
                    {
                        al.Add(null);
                        al.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
                        al.Add(aver.ToString("F5"));
                        // The relative deviation is deviation / average in percent: average 0.5
                        // with deviation 0.01 shows 2 %.
                        al.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / aver));
                    }

                    aver = App.CalculateAverage((double[])arrayS.ToArray(typeof(double)));
                    deviation = App.CalculateDeviation((double[])arrayS.ToArray(typeof(double)));
                    if (!double.IsNaN(deviation))
                    {
                        al.Add(null);
                        al.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
                        al.Add(aver.ToString("F5"));
                        al.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / aver));
                    }
                }

                // For exactly two results with a carbon channel, the absolute difference of their
                // moisture-corrected carbon values is shown: 1.20 and 0.85 give 0.35.
                if (ids.Length == 2 && Channel.Instance.IsElement('C'))
                {
                    double c1 = Common.GetResult('C', GetBLOB(ids[0])) * 100 / (100 - GetMoisture(ids[0]));
                    double c2 = Common.GetResult('C', GetBLOB(ids[1])) * 100 / (100 - GetMoisture(ids[1]));
                    if (c1 < 1000 && c2 < 1000)
                    {
                        double result = Math.Abs(c1 - c2);
                        al.Add(null);
                        al.Add(Lngo.Txt("Devices.Data.Info.TOC"));
                        al.Add(FormatResult.Format(result));
                        al.Add(string.Format("({0})", result));
                    }
                }

                return (string[])al.ToArray(typeof(string));
            }
            else
            {
                ChildGraph.LoadGraph(null, null, _config.TimeMax);
                return null;
            }
        }


        /// <summary>
        /// Returns the sample id followed by the formatted carbon and sulphur columns in
        /// parentheses, each appended only when that element is measured.
        /// </summary>
        public override string GetSampleDescription(DateTime id)
        {
            DataRowView drv = _results.DefaultView[_results.DefaultView.Find(id)];

            string name = drv["sample"].ToString();
            if (Channel.Instance.IsElement('C'))
                name += string.Format(" ({0})", FormatResult.Format(drv["c"]));
            if (Channel.Instance.IsElement('S'))
                name += string.Format(" ({0})", FormatResult.Format(drv["s"]));
            return name;
        }

        /// <summary>
        /// Declares the report columns. Names and order match the sub-items built by GetReportItem,
        /// so both methods must change together.
        /// </summary>
        public override ChildReport.FieldInfo[] GetReportFields()
        {
            ArrayList al = new ArrayList();

            ChildReport.FieldInfo fi = new ChildReport.FieldInfo();
            fi.Name = Msg.Column.DateTime;
            al.Add(fi);

            fi = new ChildReport.FieldInfo();
            fi.Name = Msg.Column.SampleId;
            al.Add(fi);

            if (Channel.Instance.IsElement('C'))
            {
                fi = new ChildReport.FieldInfo();
                fi.Name = Msg.Column.Carbon;
                fi.Statistic = true;
                al.Add(fi);
            }

            if (Channel.Instance.IsElement('S'))
            {
                fi = new ChildReport.FieldInfo();
                fi.Name = Msg.Column.Sulphur;
                fi.Statistic = true;
                al.Add(fi);
            }

            fi = new ChildReport.FieldInfo();
            fi.Name = Msg.Column.Channels;
            al.Add(fi);

            fi = new ChildReport.FieldInfo();
            fi.Name = Msg.Column.Weight;
            al.Add(fi);

            fi = new ChildReport.FieldInfo();
            fi.Name = Msg.Column.Time;
            al.Add(fi);

            fi = new ChildReport.FieldInfo();
            fi.Name = Msg.Column.Application;
            al.Add(fi);

            // These four groups loop over a fixed four channels filtered by IsChannel, while the
            // fraction group below loops over Channel.Instance.Count.
            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    fi = new ChildReport.FieldInfo();
                    fi.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    fi.Statistic = true;
                    fi.Display = false;
                    al.Add(fi);
                }

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    fi = new ChildReport.FieldInfo();
                    fi.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    fi.Statistic = true;
                    fi.Display = false;
                    al.Add(fi);
                }

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    fi = new ChildReport.FieldInfo();
                    fi.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    fi.Statistic = true;
                    fi.Display = false;
                    al.Add(fi);
                }

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    fi = new ChildReport.FieldInfo();
                    fi.Name = Extension.AddIndex(Msg.Column.Area, i);
                    fi.Statistic = true;
                    fi.Display = false;
                    al.Add(fi);
                }

            fi = new ChildReport.FieldInfo();
            fi.Name = Msg.Column.Moisture;
            fi.Statistic = true;
            fi.Display = false;
            al.Add(fi);

            for (int c = 0; c < Channel.Instance.Count; c++)
            {
                for (int f = 0; f < 5; f++)
                {
                    fi = new ChildReport.FieldInfo();
                    fi.Name = Extension.AddIndex(Extension.AddIndex(Msg.Column.Fraction, c), f);
                    fi.Statistic = true;
                    fi.Display = false;
                    al.Add(fi);
                }
            }

            return (ChildReport.FieldInfo[])al.ToArray(typeof(ChildReport.FieldInfo));
        }

        /// <summary>
        /// Builds one report line from the table row and its blob, in the order given by
        /// GetReportFields. Any Value of 1000 or more becomes NaN while Text keeps the formatted
        /// number.
        /// </summary>
        public override ChildReport.ItemInfo GetReportItem(DateTime id)
        {
            DataRowView drv = _results.DefaultView[_results.DefaultView.Find(id)];
            // Fraction, carbon, sulphur and moisture come from the row, while channel results,
            // factors and raw data come from the deserialized blob.
            CS501.BLOB blob = (CS501.BLOB)BLOBBase.Deserialize((byte[])drv["blob"], typeof(CS501.BLOB));
            double[][] data = Common.DecodeForCalculation(blob.Data);

            ArrayList al = new ArrayList();

            ChildReport.SubItemInfo sii = new ChildReport.SubItemInfo();
            sii.Name = Msg.Column.DateTime; sii.Text = FormatId.Format(id); sii.Value = id;
            al.Add(sii);

            sii = new ChildReport.SubItemInfo();
            sii.Name = Msg.Column.SampleId; sii.Text = blob.SampleID.ToString();
            al.Add(sii);

            if (Channel.Instance.IsElement('C'))
            {
                sii = new ChildReport.SubItemInfo();
                sii.Name = Msg.Column.Carbon; sii.Value = drv["c"]; sii.Text = FormatResult.Format(sii.Value);
                if ((double)sii.Value >= 1000) sii.Value = double.NaN;
                al.Add(sii);
            }

            if (Channel.Instance.IsElement('S'))
            {
                sii = new ChildReport.SubItemInfo();
                sii.Name = Msg.Column.Sulphur; sii.Value = drv["s"]; sii.Text = FormatResult.Format(sii.Value);
                if ((double)sii.Value >= 1000) sii.Value = double.NaN;
                al.Add(sii);
            }

            sii = new ChildReport.SubItemInfo();
            sii.Name = Msg.Column.Channels; sii.Text = drv["channels"].ToString();
            al.Add(sii);

            sii = new ChildReport.SubItemInfo();
            sii.Name = Msg.Column.Weight; sii.Text = FormatWeight.Format(drv["weight"]);
            al.Add(sii);

            sii = new ChildReport.SubItemInfo();
            sii.Name = Msg.Column.Time; sii.Text = drv["time"].ToString();
            al.Add(sii);

            sii = new ChildReport.SubItemInfo();
            sii.Name = Msg.Column.Application; sii.Text = drv["application"].ToString();
            al.Add(sii);

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    sii = new ChildReport.SubItemInfo();
                    sii.Name = Extension.AddIndex(Msg.Column.Channel, i); sii.Value = blob.Results[i]; sii.Text = FormatResult.Format(sii.Value);
                    if ((double)sii.Value >= 1000) sii.Value = double.NaN;
                    al.Add(sii);
                }

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    sii = new ChildReport.SubItemInfo();
                    // Recalculated with the current config factors and unit corrected but not
                    // moisture corrected, unlike the recalculated line in CurrentChanged.
                    sii.Name = Extension.AddIndex(Msg.Column.Recalculated, i); sii.Value = _config.Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
                    sii.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)sii.Value); sii.Text = FormatResult.Format(sii.Value);
                    if ((double)sii.Value >= 1000) sii.Value = double.NaN;
                    al.Add(sii);
                }

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    sii = new ChildReport.SubItemInfo();
                    sii.Name = Extension.AddIndex(Msg.Column.Calibration, i); sii.Value = blob.Factors[i].Calibration; sii.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
                    al.Add(sii);
                }

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    sii = new ChildReport.SubItemInfo();
                    // Same area formula as UpdateRow but without the moisture correction.
                    sii.Name = Extension.AddIndex(Msg.Column.Area, i); sii.Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1.0, 1.0); sii.Text = ((double)sii.Value).ToString(App.NumberFormat);
                    al.Add(sii);
                }

            sii = new ChildReport.SubItemInfo();
            sii.Name = Msg.Column.Moisture; sii.Value = drv["moisture"]; sii.Text = FormatResult.Format(drv["moisture"]);
            al.Add(sii);

            for (int c = 0; c < Channel.Instance.Count; c++)
                for (int f = 0; f < 5; f++)
                {
                    sii = new ChildReport.SubItemInfo();
                    sii.Name = Extension.AddIndex(Extension.AddIndex(Msg.Column.Fraction, c), f); sii.Value = drv["fraction" + c + f]; sii.Text = FormatResult.Format(sii.Value);
                    if ((double)sii.Value >= 1000) sii.Value = double.NaN;
                    al.Add(sii);
                }

            ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
            ii.Index = al.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
            return ii;
        }

        /// <summary>
        /// Collects values for LIMS. The fraction elements are named by one-based channel and
        /// fraction (f11 to f45) and use the raw blob values without unit or moisture correction.
        /// </summary>
        public override LimsData LimsExport(DateTime id)
        {
            // The "as" cast yields null for a blob of another type, and GetBLOB returns null for
            // an unknown id.
            CS501.BLOB blob = GetBLOB(id) as BLOB;
            LimsData ld = new LimsData();

            double moisture = GetMoisture(id);

            if (Channel.Instance.IsChannel(0))
            {
                ld.AddResult(LimsData.Element.f11, blob.Fractions[0][0]);
                ld.AddResult(LimsData.Element.f12, blob.Fractions[0][1]);
                ld.AddResult(LimsData.Element.f13, blob.Fractions[0][2]);
                ld.AddResult(LimsData.Element.f14, blob.Fractions[0][3]);
                ld.AddResult(LimsData.Element.f15, blob.Fractions[0][4]);
            }

            if (Channel.Instance.IsChannel(1))
            {
                ld.AddResult(LimsData.Element.f21, blob.Fractions[1][0]);
                ld.AddResult(LimsData.Element.f22, blob.Fractions[1][1]);
                ld.AddResult(LimsData.Element.f23, blob.Fractions[1][2]);
                ld.AddResult(LimsData.Element.f24, blob.Fractions[1][3]);
                ld.AddResult(LimsData.Element.f25, blob.Fractions[1][4]);
            }

            if (Channel.Instance.IsChannel(2))
            {
                ld.AddResult(LimsData.Element.f31, blob.Fractions[2][0]);
                ld.AddResult(LimsData.Element.f32, blob.Fractions[2][1]);
                ld.AddResult(LimsData.Element.f33, blob.Fractions[2][2]);
                ld.AddResult(LimsData.Element.f34, blob.Fractions[2][3]);
                ld.AddResult(LimsData.Element.f35, blob.Fractions[2][4]);
            }

            if (Channel.Instance.IsChannel(3))
            {
                ld.AddResult(LimsData.Element.f41, blob.Fractions[3][0]);
                ld.AddResult(LimsData.Element.f42, blob.Fractions[3][1]);
                ld.AddResult(LimsData.Element.f43, blob.Fractions[3][2]);
                ld.AddResult(LimsData.Element.f44, blob.Fractions[3][3]);
                ld.AddResult(LimsData.Element.f45, blob.Fractions[3][4]);
            }

            if (Channel.Instance.IsElement('C'))
            {
                // Carbon is moisture corrected and converted to CO2 by the molar-mass ratio 3.664;
                // 1.5 % C gives 5.496 % CO2.
                double v = Common.GetResult('C', blob, true) * 100 / (100 - moisture);
                ld.AddResult(LimsData.Element.c, v);
                double co2 = v * 3.664;
                ld.AddResult(LimsData.Element.co2, co2);
            }

            if (Channel.Instance.IsElement('S'))
            {
                // Sulphur is moisture corrected and converted with ratios 2.497 for SO3 and 2.996
                // for SO4, so 0.2 % S gives 0.4994 and 0.5992.
                double v = Common.GetResult('S', blob, true) * 100 / (100 - moisture);
                ld.AddResult(LimsData.Element.s, v);
                double so3 = v * 2.497;
                ld.AddResult(LimsData.Element.so3, so3);
                double so4 = v * 2.996;
                ld.AddResult(LimsData.Element.so4, so4);
            }

            return ld;
        }

        /// <summary>
        /// Settings for this device, edited through property-grid attributes. Each browsable setter
        /// calls OnChanged after storing. A clone of this object is what each analysis run uses.
        /// </summary>
        public new class Config : ConfigBase, Common.IDevice, Common.IHeater, Common.IHeaterCurrent, Common.IHeaterPreheat, Common.IHeaterAlternativeGas, Common.IHeaterFraction
        {
            private bool _analysisStartBeep = true;
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true)]
            public bool AnalysisStartBeep
            {
                get { return _analysisStartBeep; }
                set { _analysisStartBeep = value; OnChanged(); }
            }

            private bool _analysisStopBeep = true;
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true)]
            public bool AnalysisStopBeep
            {
                get { return _analysisStopBeep; }
                set { _analysisStopBeep = value; OnChanged(); }
            }

            private double _deviceIRTMin = 45;
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(45.0)]
            public double DeviceIRTMin
            {
                get { return _deviceIRTMin; }
                set { _deviceIRTMin = value; OnChanged(); }
            }

            private double _deviceIRTMax = 60;
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(60.0)]
            public double DeviceIRTMax
            {
                get { return _deviceIRTMax; }
                set { _deviceIRTMax = value; OnChanged(); }
            }

            private double _deviceNormalFlow = 180;
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(180.0)]
            public double DeviceNormalFlow
            {
                get { return _deviceNormalFlow; }
                set { _deviceNormalFlow = value; OnChanged(); }
            }

            private double _devicePumpValveK = 5.4545;
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(5.4545)]
            public double DevicePumpValveK
            {
                get { return _devicePumpValveK; }
                set { _devicePumpValveK = value; OnChanged(); }
            }

            private double _devicePumpValveB = 0;
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(0.0)]
            public double DevicePumpValveB
            {
                get { return _devicePumpValveB; }
                set { _devicePumpValveB = value; OnChanged(); }
            }

            private double _devicePumpValveMin = 6;
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(6.0)]
            public double DevicePumpValveMin
            {
                get { return _devicePumpValveMin; }
                set { _devicePumpValveMin = value; OnChanged(); }
            }

            private double _devicePumpValveMax = 18;
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(18.0)]
            public double DevicePumpValveMax
            {
                get { return _devicePumpValveMax; }
                set { _devicePumpValveMax = value; OnChanged(); }
            }


            private int _heaterSetpoint = 0;
            [Category("Heater")]
            [TypeConverter(typeof(ConverterInt))]
            [Default(0)]
            public int HeaterSetpoint
            {
                // Clamped to 0..1550 before OnChanged: 1600 becomes 1550 and -10 becomes 0.
                get { return _heaterSetpoint; }
                set
                {
                    _heaterSetpoint = value;
                    if (_heaterSetpoint < 0) _heaterSetpoint = 0;
                    if (_heaterSetpoint > 1550) _heaterSetpoint = 1550;
                    OnChanged();
                }
            }

            private int _heaterStabilityDeviation = 50;
            [Category("Heater")]
            [Admin]
            [Default(50)]
            public int HeaterStabilityDeviation
            {
                get { return _heaterStabilityDeviation; }
                // Never below 5; a value of 2 is stored as 5.
                set { _heaterStabilityDeviation = value; if (_heaterStabilityDeviation < 5) _heaterStabilityDeviation = 5; OnChanged(); }
            }

            /// <summary>
            /// Starts null until assigned through the PID editor.
            /// </summary>
            private HeaterPID[] _heaterPID = null;
            [Category("Heater")]
            [Editor(typeof(EditorHeaterPID), typeof(UITypeEditor))]
            [TypeConverter(typeof(ConverterArray))]
            [Admin]
            public HeaterPID[] HeaterPID
            {
                get { return _heaterPID; }
                set { _heaterPID = value; OnChanged(); }
            }

            private double _currentSetpoint = 0;
            [Category("Heater")]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(0.0)]
            public double CurrentSetpoint
            {
                get { return _currentSetpoint; }
                set { _currentSetpoint = value; OnChanged(); }
            }

            private bool _heaterAlternativeGas = false;
            [Category("Heater")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(false)]
            public bool HeaterAlternativeGas
            {
                get { return _heaterAlternativeGas; }
                set { _heaterAlternativeGas = value; OnChanged(); }
            }

            private int _heaterPreheat = 0;
            [Category("Heater")]
            [Admin]
            [TypeConverter(typeof(ConverterInt))]
            [Default(0)]
            public int HeaterPreheat
            {
                get { return _heaterPreheat; }
                // Negative values become 0. The heater's autorun is told whether preheat is now
                // non-zero before OnChanged fires.
                set
                {
                    _heaterPreheat = value;
                    if (_heaterPreheat < 0) _heaterPreheat = 0;
                    Heater.AutorunCheck(_heaterPreheat != 0);
                    OnChanged();
                }
            }

            private int _catalystFurnaceTime = 0;
            [Category("Heater")]
            [Admin]
            [TypeConverter(typeof(ConverterInt))]
            [Default(0)]
            public int CatalystFurnaceTime
            {
                get { return _catalystFurnaceTime; }
                // Zero or negative values store 0, which the status handler treats as catalyst
                // off.
                set { if (value > 0) _catalystFurnaceTime = value; else _catalystFurnaceTime = 0; OnChanged(); }
            }

            /// <summary>
            /// Starts null; HeaterFraction.IsEmpty in AnalysisStart decides whether a fraction
            /// program applies.
            /// </summary>
            private HeaterFraction[] _heaterFraction = null;
            [Category("Heater")]
            [Editor(typeof(EditorHeaterFractions), typeof(UITypeEditor))]
            [TypeConverter(typeof(ConverterArray))]
            public HeaterFraction[] HeaterFraction
            {
                get { return _heaterFraction; }
                set { _heaterFraction = value; OnChanged(); }
            }

            private double _currentP = 2.0;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(2.0)]
            public double CurrentP
            {
                get { return _currentP; }
                set { _currentP = value; OnChanged(); }
            }

            private double _currentPMin = -255;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(-255.0)]
            public double CurrentPMin
            {
                get { return _currentPMin; }
                set { _currentPMin = value; OnChanged(); }
            }

            private double _currentPMax = 0;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(0.0)]
            public double CurrentPMax
            {
                get { return _currentPMax; }
                set { _currentPMax = value; OnChanged(); }
            }

            private double _currentIOn = 0.1;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(0.1)]
            public double CurrentIOn
            {
                get { return _currentIOn; }
                set { _currentIOn = value; OnChanged(); }
            }

            private double _currentIOff = 1.3;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(1.3)]
            public double CurrentIOff
            {
                get { return _currentIOff; }
                set { _currentIOff = value; OnChanged(); }
            }

            private double _currentIMin = 68;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(68.0)]
            public double CurrentIMin
            {
                get { return _currentIMin; }
                set { _currentIMin = value; OnChanged(); }
            }

            private double _currentIMax = 255;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(255.0)]
            public double CurrentIMax
            {
                get { return _currentIMax; }
                set { _currentIMax = value; OnChanged(); }
            }

            private double _currentD = 0.1;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(0.1)]
            public double CurrentD
            {
                get { return _currentD; }
                set { _currentD = value; OnChanged(); }
            }

            private double _currentDMin = -255;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(-255.0)]
            public double CurrentDMin
            {
                get { return _currentDMin; }
                set { _currentDMin = value; OnChanged(); }
            }

            private double _currentDMax = 255;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(255.0)]
            public double CurrentDMax
            {
                get { return _currentDMax; }
                set { _currentDMax = value; OnChanged(); }
            }

            private int _currentMin = 0;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterInt))]
            [Default(0)]
            public int CurrentMin
            {
                get { return _currentMin; }
                set { _currentMin = value; OnChanged(); }
            }

            private int _currentMax = 255;
            [Category("HeaterCLPID")]
            [Admin]
            [TypeConverter(typeof(ConverterInt))]
            [Default(255)]
            public int CurrentMax
            {
                get { return _currentMax; }
                set { _currentMax = value; OnChanged(); }
            }

            /// <summary>
            /// Hidden from the grid, and unlike the browsable settings its setter does not call
            /// OnChanged.
            /// </summary>
            private double _heaterFactorI = 1.0;
            [Browsable(false)]
            [Default(1.0)]
            public double HeaterFactorI
            {
                get { return _heaterFactorI; }
                set { _heaterFactorI = value; }
            }

            private double _heaterThresholdIK = 0.05;
            [Browsable(false)]
            [Default(0.05)]
            public double HeaterThresholdIK
            {
                get { return _heaterThresholdIK; }
                set { _heaterThresholdIK = value; }
            }

            private double _heaterThresholdIB = 15;
            [Browsable(false)]
            [Default(15.0)]
            public double HeaterThresholdIB
            {
                get { return _heaterThresholdIB; }
                set { _heaterThresholdIB = value; }
            }

            private bool _beepWav = true;
            [Category("Misc")]
            [TypeConverter(typeof(ConverterBoolWav))]
            [Default(true)]
            public bool BeepWav
            {
                get { return _beepWav; }
                set { _beepWav = value; OnChanged(); }
            }

            /// <summary>
            /// Under NewIR the BaseLineOldDeviation default becomes 5 instead of the base default.
            /// </summary>
            public Config()
            {
                if (Profile.Instance.NewIR)
                    SetDefault("BaseLineOldDeviation", 5);
            }
        }

        /// <summary>
        /// Serialized record of one run: sample data, per-channel results and factors from
        /// BLOBBase, plus a version tag and a 4 x 5 fraction table.
        /// </summary>
        [Serializable]
        public new class BLOB : BLOBBase, Common.IBlobXml
        {
            private string _version;
            public string Version
            {
                get { return _version; }
                set { _version = value; }
            }

            private double[][] _fractions;
            public double[][] Fractions
            {
                get { return _fractions; }
                set { _fractions = value; }
            }

            /// <summary>
            /// All 20 fractions start as NaN, so channels or fractions never filled by the fraction
            /// program stay NaN. This constructor leaves the version null.
            /// </summary>
            public BLOB()
            {
                _fractions = new double[4][];
                for (int i = 0; i < 4; i++)
                {
                    _fractions[i] = new double[5];
                    for (int j = 0; j < 5; j++)
                        _fractions[i][j] = double.NaN;
                }
            }

            /// <summary>
            /// New runs are created here so they carry the version tag; the plain constructor is
            /// what deserialization uses.
            /// </summary>
            public static BLOB Create()
            {
                BLOB blob = new BLOB();
                blob._version = "cs501.1.1";
                return blob;
            }
        }
    }
}
