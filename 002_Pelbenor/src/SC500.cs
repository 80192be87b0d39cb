/*
 * Drives one analyzer model: holds its settings, runs a measurement, and stores each run as a
 * serialized BLOB in a results DataTable. The table rows, graph, status text, reports and LIMS
 * export are all rebuilt from that blob. AnalysisStart works on a clone of the Config. For gas
 * calibration it first runs timed valve phases. It then waits for flow and a stable baseline,
 * samples every enabled channel until the comparator ends the run, computes results and passes the
 * blob to ResultAdd. DataInit defines the columns that UpdateRow fills, and its id sort is what
 * DefaultView.Find depends on. A result whose stored mode disagrees with the current X unit is
 * blanked wherever it is shown.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;

#pragma warning disable 1591

namespace Pelbenor
{
    public class SC500 : DeviceBase
    {
        /// <summary>
        /// Per-run record that is serialized into the hidden "blob" column. Everything shown for a
        /// stored result is recomputed from it.
        /// </summary>
        [Serializable]
        public class BLOB : BLOBBase
        {
            /// <summary>
            /// Records which X unit was active when the run was made, so ShouldBeHidden can compare
            /// it with the unit selected now.
            /// </summary>
            public enum ModeType
            {
                /// <summary>
                /// Zero is also what a serialized stream lacking Mode deserializes to, so such runs
                /// count as Old and are never hidden.
                /// </summary>
                Old = 0,
                Surface = 1,
                Concentration = 2,
            }
            /// <summary>
            /// OptionalField lets streams without this field still deserialize; Mode then stays at
            /// 0, which is Old.
            /// </summary>
            [OptionalField]
            public ModeType Mode = ModeType.Old;
        }

        /// <summary>
        /// Device settings edited through the property grid. Each setter raises OnChanged so the
        /// change is picked up.
        /// </summary>
        public class Config : ConfigBase, Common.IGasCalibration, Common.IDevice, Common.ISurfaceSpecial
        {
            /// <summary>
            /// With the NewIR profile, the default for BaseLineOldDeviation becomes 5 instead of
            /// the base class value.
            /// </summary>
            public Config()
            {
                if (Profile.Instance.NewIR)
                    SetDefault("BaseLineOldDeviation", 5);
            }

            #region Analysis
            double _minimumSurface = 5;
            [Default(5), Category("UI"), TypeConverter(typeof(ConverterDouble))]
            public double MinimumSurface
            {
                get { return _minimumSurface; }
                // Negative input is clamped, so setting -3 stores 0. OnChanged is still raised
                // even when the value did not change.
                set
                {
                    _minimumSurface = value;
                    if (_minimumSurface < 0) _minimumSurface = 0;
                    OnChanged();
                }
            }

            bool _analysisStartBeep = true;
            [Default(true), Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff))]
            public bool AnalysisStartBeep
            {
                get { return _analysisStartBeep; }
                set { _analysisStartBeep = value; OnChanged(); }
            }

            bool _analysisStopBeep = true;
            [Default(true), Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff))]
            public bool AnalysisStopBeep
            {
                get { return _analysisStopBeep; }
                set { _analysisStopBeep = value; OnChanged(); }
            }
            #endregion

            #region Device
            double _deviceIRTMin = 45;
            [Default(45), Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            public double DeviceIRTMin
            {
                get { return _deviceIRTMin; }
                set { _deviceIRTMin = value; OnChanged(); }
            }

            double _deviceIRTMax = 60;
            [Default(60), Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            public double DeviceIRTMax
            {
                get { return _deviceIRTMax; }
                set { _deviceIRTMax = value; OnChanged(); }
            }

            double _deviceNormalFlow = 15;
            [Default(15), Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            public double DeviceNormalFlow
            {
                get { return _deviceNormalFlow; }
                set { _deviceNormalFlow = value; OnChanged(); }
            }

            double _devicePumpValveK = 5.4545;
            [Default(5.4545), Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            public double DevicePumpValveK
            {
                get { return _devicePumpValveK; }
                set { _devicePumpValveK = value; OnChanged(); }
            }

            double _devicePumpValveB = 0;
            [Default(0), Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            public double DevicePumpValveB
            {
                get { return _devicePumpValveB; }
                set { _devicePumpValveB = value; OnChanged(); }
            }

            double _devicePumpValveMin = 6;
            [Default(6), Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            public double DevicePumpValveMin
            {
                get { return _devicePumpValveMin; }
                set { _devicePumpValveMin = value; OnChanged(); }
            }

            double _devicePumpValveMax = 18;
            [Default(18), Category("Device"), Admin, TypeConverter(typeof(ConverterDouble))]
            public double DevicePumpValveMax
            {
                get { return _devicePumpValveMax; }
                set { _devicePumpValveMax = value; OnChanged(); }
            }
            #endregion

            #region Misc
            double _blankSurface = 100;
            [Default(100), Category("Misc"), Admin, TypeConverter(typeof(ConverterDouble))]
            public double BlankSurface
            {
                get { return _blankSurface; }
                // Unlike the other setters, this one raises OnChanged only when the value actually
                // differs.
                set
                {
                    if (_blankSurface != value)
                    {
                        _blankSurface = value; OnChanged();
                    }
                }
            }

            bool _beepWav = true;
            [Default(true), Category("Misc"), TypeConverter(typeof(ConverterBoolWav))]
            public bool BeepWav
            {
                get { return _beepWav; }
                set { _beepWav = value; OnChanged(); }
            }

            ConfigBase.UnitXEnum _unitX = ConfigBase.UnitXEnum.AreaMgDm2;
            [Default(UnitXEnum.AreaMgDm2), Category("Units"), TypeConverter(typeof(ConverterEnumX))]
            public UnitXEnum UnitX
            {
                get { return _unitX; }
                // Changing the unit also makes the current device refresh its table and analysis
                // inputs through ChangeUnits.
                set { _unitX = value; OnChanged(); Devices.Current.ChangeUnits(); }
            }
            #endregion

            #region Valves
            /// <summary>
            /// GasT1 and GasT2 are counted as whole seconds in AnalysisStart, which polls twice per
            /// second for GasT1*2 and GasT2*2 rounds.
            /// </summary>
            int _gasT1 = 5;
            [Default(5), Category("Valves"), Admin, TypeConverter(typeof(ConverterIntTime))]
            public int GasT1
            {
                get { return _gasT1; }
                set { _gasT1 = value; OnChanged(); }
            }

            int _gasT2 = 3;
            [Default(3), Category("Valves"), Admin, TypeConverter(typeof(ConverterIntTime))]
            public int GasT2
            {
                get { return _gasT2; }
                set { _gasT2 = value; OnChanged(); }
            }
            #endregion
        }

        /// <summary>
        /// Null until GetConfig, CreateProfile or SetConfig assigns it. AnalysisStart,
        /// CurrentChanged and GetReportItem read it directly.
        /// </summary>
        Config _config = null;

        /// <summary>
        /// True when the run was recorded under the other unit family. Example: a Surface run
        /// viewed while concentration units are active is hidden. Old runs never match either case,
        /// so they are always shown.
        /// </summary>
        bool ShouldBeHidden(BLOB blob)
        {
            return (Units.IsUnitXSurface & blob.Mode == BLOB.ModeType.Concentration) || (!Units.IsUnitXSurface & blob.Mode == BLOB.ModeType.Surface);
        }

        /// <summary>
        /// Rebuilds every displayed column of a row from its serialized blob, so a unit change only
        /// needs to call this again for each row.
        /// </summary>
        protected override void UpdateRow(DataRow row)
        {
            BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));

            #region Common columns
            row["sample"] = blob.SampleID;
            row["weight"] = ShouldBeHidden(blob) ? double.NaN : blob.SampleWeight;
            // The time column shows half the tick count, the same value the status line shows
            // during the run; for example, 120 ticks show as 60.
            row["time"] = blob.Ticks / 2;
            row["c"] = ShouldBeHidden(blob) ? double.NaN : Common.GetResult('X', blob, false);
            row["application"] = blob.Application;
            #endregion

            #region Channel and area columns
            double[][] data = Common.DecodeForCalculation(blob.Data);
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                // A channel value becomes NaN when the channel was off for that run or the result
                // belongs to the other unit family.
                row[Extension.AddIndex("channel", i)] = (!blob.Channels[i] || ShouldBeHidden(blob)) ? double.NaN : blob.Results[i];
                // The area column is blanked only for a disabled channel. Unlike the channel
                // value, it stays visible when ShouldBeHidden is true.
                row[Extension.AddIndex("area", i)] = !blob.Channels[i] ? double.NaN : Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
            }
            #endregion

            row["channels"] = Common.DecodeChannels(blob.Channels);
        }

        /// <summary>
        /// Returns null after logging if anything fails. This includes an unknown id: Rows.Find
        /// then returns null and indexing that null throws.
        /// </summary>
        public override BLOBBase GetBLOB(DateTime id)
        {
            try
            {
                return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
            }
            catch (Exception ex)
            {
                App.DumpError(ex, "Can't SC500.GetBLOB for id = " + id);
            }
            return null;
        }

        /// <summary>
        /// Config files are checked first. In offline mode the hardware checks are skipped
        /// entirely.
        /// </summary>
        public override bool StartupTest()
        {
            if (!Common.CheckConfigFiles(typeof(Config), null, null))
                return false;

            if (!App.IsOfflineMode)
            {
                if (!Common.StartupCheckCellMode(false)) return false;
                // Whatever this EEPROM check reports does not affect the value StartupTest
                // returns.
                Common.StartupCheckEeprom(12);
            }
            return true;
        }

        public override void Init(FormMain parent, bool config)
        {
            new ChildComTest().MdiParent = parent;
            // The linearity and MP calibration windows are created only for users above
            // CommonUser.
            if (App.UserLevel > (int)UserType.CommonUser)
            {
                new ChildLinearity().MdiParent = parent;
                new ChildMPCalibration().MdiParent = parent;
            }
            new ChildState().MdiParent = parent;
            ChildState.ShowItems(ChildState.Item.CHS500, ChildState.Item.None);
            new ChildBaseLineOld().MdiParent = parent;
            new ChildConfig().MdiParent = parent;
            new ChildGraph(10, false).MdiParent = parent;
            new ChildAnalysis().MdiParent = parent;
            ChildAnalysis.ShowItems(ChildAnalysis.Item.Gas, ChildAnalysis.Item.None);
            // Shows the surface input or the weight input to match the current X unit. ChangeUnits
            // repeats this switch later, hiding the other item.
            if (Units.IsUnitXSurface)
                ChildAnalysis.ShowItems(ChildAnalysis.Item.Surface, ChildAnalysis.Item.None);
            else
                ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.None);
            new ChildDataBase().MdiParent = parent;
            new ChildStatus().MdiParent = parent;
            new ChildReport().MdiParent = parent;
            new ChildLoader(true).MdiParent = parent;
            new ChildCalibrate().MdiParent = parent;
            Com.ComEvent += Com_ComEvent;
            base.Init(parent, true);
        }
        /// <summary>
        /// Resets settings to this model's defaults. Every channel gets linearity 5, and channels 0
        /// and 1 get separate base calibrations. The device is then deinitialized and the graph and
        /// baseline colours are reset.
        /// </summary>
        public override void CreateProfile()
        {
            _config = new Config();
            for (int i = 0; i < Channel.Instance.Count; i++)
                _config.Factors[i].Linearity = 5;
            _config.Factors[0].BaseCalibration = 0.0001;
            _config.Factors[1].BaseCalibration = 0.001;
            if (Profile.Instance.NewIR)
                _config.BaseLineOldDeviation = 5;
            Deinit();
            ChildGraph.InitColors();
            ChildBaseLineOld.InitColors();
        }
        public override ConfigBase GetConfig()
        {
            // Lazily creates a default Config, so callers never receive null.
            if (_config == null) _config = new Config();
            return _config;
        }
        public override void SetConfig(ConfigBase config)
        {
            // The cast requires an SC500.Config; any other ConfigBase throws before base.SetConfig
            // runs.
            _config = (Config)config;
            base.SetConfig(config);
        }

        /// <summary>
        /// Returns false only when a stop is requested during the valve phases, the flow wait or
        /// the baseline wait. A stop during sampling only ends the loop, and results are still
        /// saved unless Analysis.IsAbort is set.
        /// </summary>
        public override bool AnalysisStart(double sampleWeight, string sampleId)
        {
            bool isUnitXSurface = Units.IsUnitXSurface;
            using (ComWait c = new ComWait())
            {
                // A clone keeps settings fixed for the whole run even if the user edits the
                // configuration meanwhile.
                Config config = (Config)_config.Clone();
                ArrayList[] data;
                BLOB blob;
                Comparator comparator;
                string infoBase;

                // A sample weight of -1 marks a gas calibration run, which adds the T1, T2 and T3
                // valve phases around the measurement.
                if (sampleWeight == -1) // gas calibration
                {
                    #region T1
                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
                    // 6144 is 4096 plus 2048. A stop during T1 therefore passes both masks back in
                    // the second argument before returning.
                    Com.SendDigitalOutputs(6144, 0);
                    // Each round sleeps 500 ms, so GasT1 = 5 gives 10 rounds, about 5 seconds,
                    // while checking for a stop every half second.
                    for (int i = 0; i < config.GasT1 * 2; i++)
                    {
                        System.Threading.Thread.Sleep(500);
                        if (Analysis.IsStop)
                        {
                            Com.SendDigitalOutputs(0, 6144);
                            return false;
                        }
                    }
                    #endregion
                    #region T2
                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
                    // T2 passes only 4096 back, leaving 2048 for the stop path and for the call
                    // after the loop.
                    Com.SendDigitalOutputs(0, 4096);
                    for (int i = 0; i < config.GasT2 * 2; i++)
                    {
                        System.Threading.Thread.Sleep(500);
                        if (Analysis.IsStop)
                        {
                            Com.SendDigitalOutputs(0, 2048);
                            return false;
                        }
                    }
                    Com.SendDigitalOutputs(0, 2048);
                    System.Threading.Thread.Sleep(500);
                    #endregion
                }

                ChildStatus.SetInfo(String.Format("{0}: {1}\n{2}: {3}", Msg.Status.Info.SampleId, sampleId, isUnitXSurface ? Msg.Status.Info.Surface : Msg.Status.Info.SampleWeight, sampleWeight));
                ChildStatus.SetStatus(Msg.Status.Error.Flow, true);

                #region Wait for OK flow
                // Blocks until ChildState reports good flow. c.Wait paces the loop, and a stop
                // returns false here.
                while (!ChildState.IsFlowOk)
                {
                    c.Wait();
                    if (Analysis.IsStop)
                        return false;
                }
                #endregion

                #region Wait for baseline
                ChildStatus.SetStatus(Msg.Status.Beep, false);
                // The start beep is played only if the baseline is not yet stable, so the operator
                // is alerted while waiting.
                if (config.AnalysisStartBeep && !ChildBaseLineOld.IsStable)
                    Beep.Play(true, config.BeepWav);
                ChildStatus.SetStatus(Msg.Status.Baseline, false);
                while (!ChildBaseLineOld.IsStable)
                {
                    c.Wait();
                    if (Analysis.IsStop)
                        return false;
                }
                // Stopping the baseline monitor fixes the per-channel averages that are copied
                // into the blob below.
                ChildBaseLineOld.Stop();
                #endregion

                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (config.AnalysisStartBeep)
                    Beep.Play(false, config.BeepWav);

                data = new ArrayList[Channel.Instance.Count];
                for (int i = 0; i < Channel.Instance.Count; i++)
                    data[i] = new ArrayList(config.TimeMinArray[i] * 2);
                blob = new BLOB();
                // The mode is taken from the unit read at the start, so a unit change mid-run does
                // not alter how this result is later hidden.
                blob.Mode = isUnitXSurface ? BLOB.ModeType.Surface : BLOB.ModeType.Concentration;
                blob.SampleID = sampleId;
                blob.SampleWeight = sampleWeight;
                blob.TimeMax = config.TimeMax;
                blob.Ticks = 0;
                blob.Application = config.Name;
                blob.Pressure = ChildState.AtmosphericPressure;

                for (int i = 0; i < Channel.Instance.Count; i++)
                    blob.Averages[i] = ChildBaseLineOld.Average(i);

                // A channel is recorded only when the hardware has it and the configuration
                // enables it.
                if (Channel.Instance.IsChannel(0) && config.Channel1) blob.Channels[0] = true;
                if (Channel.Instance.IsChannel(1) && config.Channel2) blob.Channels[1] = true;
                if (Channel.Instance.IsChannel(2) && config.Channel3) blob.Channels[2] = true;
                if (Channel.Instance.IsChannel(3) && config.Channel4) blob.Channels[3] = true;
                blob.Comporator = config.ComporatorArray;
                for (int i = 0; i < Channel.Instance.Count; i++)
                    blob.Factors[i] = (Factor)config.Factors[i].Clone();
                comparator = new Comparator(config);

                // Lists the enabled channel numbers without separators; channels 1 and 3 enabled
                // gives "13".
                infoBase = String.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n", Msg.Status.Info.SampleId, sampleId, isUnitXSurface ? Msg.Status.Info.Surface : Msg.Status.Info.SampleWeight, sampleWeight, Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");
                ChildStatus.SetStatus(Msg.Status.Analysis, false);


                if (sampleWeight == -1) // gas calibration
                {
                    #region T3
                    System.Threading.Thread.Sleep(1000);
                    // T3 passes 8192 in the first argument and 6144 in the second, after a
                    // one-second pause. The call after the loop passes 8192 back.
                    Com.SendDigitalOutputs(8192, 6144);
                    #endregion
                }

                blob.Ticks = 0;
                while (true)
                {
                    #region Wait
                    // A timeout is only logged. The loop goes on and still samples this tick.
                    if (!c.Wait())
                        App.DumpError(null, "Analysis error - timeout");
                    if (Analysis.IsStop)
                    {
                        break;
                    }
                    #endregion

                    for (int i = 0; i < Channel.Instance.Count; i++)
                        if (blob.Channels[i] && !comparator.IsStopped[i])
                        {
                            // With NewIR the reading is scaled against the baseline. Example:
                            // average 2, ADC 1.5, factor 10 gives (2-1.5)*10/(10-8+2) = 1.25.
                            // Otherwise it is simply ADC minus average. Channels the comparator
                            // has stopped take no more points.
                            double x = Profile.Instance.NewIR ? (blob.Averages[i] - Com.Adc[i]) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) : Com.Adc[i] - blob.Averages[i];
                            data[i].Add(x);
                            // The whole list is copied into blob.Data on every tick, so the graph
                            // and EndCheck always see the full curve so far.
                            blob.Data[i] = (double[])data[i].ToArray(typeof(double));
                        }

                    ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, null);
                    // The comparator decides when every channel has finished; its end ends
                    // sampling.
                    if (comparator.EndCheck(blob, config, false))
                    {
                        break;
                    }

                    string info = String.Format("{0}{1}: {2}/{3}", infoBase, Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
                    ChildStatus.SetInfo(info);

                    // Ticks is incremented after the status line, so the first line shows time 0.
                    blob.Ticks++;
                }
                ChildStatus.SetInfo(null);

                if (sampleWeight == -1)
                {
                    System.Threading.Thread.Sleep(1000);
                    Com.SendDigitalOutputs(0, 8192);

                    // Gas calibration replaces the weight with BlankWeight*1000. BlankWeight 0.5
                    // becomes 500, and the division below turns it into 5.
                    blob.SampleWeight = config.BlankWeight * 1000;

                }

                #region Calculate and save results
                if (!Analysis.IsAbort)
                {
                    double[][] DataForResultCalculation = Common.DecodeForCalculation(blob.Data);
                    // Results use the weight divided by 100; a sample weight of 250 enters
                    // CalculateResult as 2.5.
                    blob.SampleWeight /= 100;
                    for (int i = 0; i < Channel.Instance.Count; i++)
                        blob.Results[i] = blob.Factors[i].CalculateResult(DataForResultCalculation[i], blob.SampleWeight, blob.Pressure);
                    // ResultAdd receives the finished blob, so everything later shown for this run
                    // comes from the values set here.
                    ResultAdd(blob);
                    ChildStatus.SetResults(blob, new FormatX(), 'X', ' ', ' ', ' ');
                }
                #endregion

                ChildStatus.SetStatus(Msg.Status.Beep, false);
                if (config.AnalysisStopBeep)
                    Beep.Play(false, config.BeepWav);

            }
            return true;
        }

        /// <summary>
        /// The column names here must match those UpdateRow writes, including the per-channel
        /// "channel" and "area" columns.
        /// </summary>
        public override void DataInit()
        {
            _results = new DataTable();

            DataColumn column = _results.Columns.Add("id", typeof(DateTime));
            column.Caption = Msg.Column.DateTime;
            // The id key makes Rows.Find in GetBLOB work.
            _results.PrimaryKey = new DataColumn[] { column };
            column.ExtendedProperties.Add("Formatter", new FormatId());

            column = _results.Columns.Add("blob", typeof(byte[]));
            // The hidden blob column holds the serialized run that every other column is derived
            // from.
            column.ColumnMapping = MappingType.Hidden;

            column = _results.Columns.Add("sample", typeof(String));
            column.Caption = Msg.Column.SampleId;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            column = _results.Columns.Add("c", typeof(double));
            column.Caption = Msg.Column.Carbon;
            column.ExtendedProperties.Add("ColumnAdjustable", null);
            column.ExtendedProperties.Add("Formatter", new FormatX());

            column = _results.Columns.Add("channels", typeof(String));
            column.Caption = Msg.Column.Channels;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            // The column named weight is captioned Surface and formatted as a surface. UpdateRow
            // fills it with the sample weight, or NaN when the run is hidden.
            column = _results.Columns.Add("weight", typeof(double));
            column.Caption = Msg.Column.Surface;
            column.ExtendedProperties.Add("ColumnAdjustable", null);
            column.ExtendedProperties.Add("Formatter", new FormatSurface());

            column = _results.Columns.Add("time", typeof(int));
            column.Caption = Msg.Column.Time;
            column.ExtendedProperties.Add("ColumnAdjustable", null);

            column = _results.Columns.Add("application", typeof(String));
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

            // DataView.Find needs this sort on id; GetSampleDescription and GetReportItem look
            // rows up through it.
            _results.DefaultView.Sort = String.Format("{0} ASC", "id");
        }
        /// <summary>
        /// A null ids resets the graph to an empty plot using the configured TimeMax. Otherwise the
        /// selected runs are plotted and info lines are returned for the status panel.
        /// </summary>
        public override string[] CurrentChanged(DateTime[] ids)
        {
            if (ids != null)
            {
                BLOBBase temp = GetBLOB(ids[0]);
                // Each sample gets four graph slots: channel i of sample j goes to j*4+i. This
                // local hides the Common class, hence the Pelbenor.Common qualification below.
                double[][] Common = new double[ids.Length * 4][];
                // The graph's time span starts from the first run and grows to the longest TimeMax
                // among the selected runs.
                int time = temp.TimeMax;

                for (int j = 0; j < ids.Length; j++)
                {
                    BLOBBase id = GetBLOB(ids[j]);
                    // A run without data leaves its four slots null.
                    if (id.Data != null)
                    {
                        for (int i = 0; i < id.Data.Length; i++)
                            Common[j * 4 + i] = id.Data[i];
                    }
                    if (id.TimeMax > time) time = id.TimeMax;
                }

                ChildGraph.LoadGraph(Common, ids, time, 10, null);

                ArrayList info = new ArrayList();
                // Power users get per-channel detail for the first selected run only. A "*" marks
                // a channel that was off, and the brackets hold the number of points.
                if (App.UserLevel > (int)UserType.CommonUser)
                {
                    info.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
                    for (int i = 0; i < Channel.Instance.Count; i++)
                    {
                        String tmp = String.Format("- {0}: ", i);
                        if (!temp.Channels[i])
                            tmp += "* ";
                        if (temp.Data[i] != null) tmp += String.Format("[{0}]", temp.Data[i].Length);
                        info.Add(tmp);

                        double r = temp.Results[i];
                        r = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), r, false);
                        // A hidden result shows "***" instead of its corrected and raw stored
                        // values.
                        if (ShouldBeHidden((BLOB)temp))
                            info.Add("***");
                        else
                        info.Add(String.Format("{0} ({1})", FormatX.Format(r), temp.Results[i].ToString(App.NumberFormat)));
                        // The run is recalculated with the current config factors, so the stored
                        // and recalculated values can be compared after a calibration change.
                        r = _config.Factors[i].CalculateResult(Pelbenor.Common.DecodeForCalculation(temp.Data)[i], temp.SampleWeight, temp.Pressure);
                        r = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), r, false);
                        info.Add(String.Format("{0} ({1})", FormatX.Format(r), r.ToString(App.NumberFormat)));
                    }
                }

                if (ids != null && ids.Length > 1)
                {
                    ArrayList carbons = new ArrayList();
                    foreach (DateTime id in ids)
                    {
                        temp = GetBLOB(id);
                        double c = Pelbenor.Common.GetResult('X', temp, false);
                        // Values of 1000 or more and hidden results are left out of the
                        // statistics.
                        if (c < 1000 && !ShouldBeHidden((BLOB)temp))
                            carbons.Add(c);
                    }
                    double carbonAvg = App.CalculateAverage((double[])carbons.ToArray(typeof(double)));
                    double carbonDev = App.CalculateDeviation((double[])carbons.ToArray(typeof(double)));
                    // When the deviation is NaN, the carbon block is omitted. Otherwise the
                    // relative deviation is shown too; average 0.02 with deviation 0.0004 shows as
                    // 2 %.
                    if (!Double.IsNaN(carbonDev))
                    {
                        info.Add(null);
                        info.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
                        info.Add(carbonAvg.ToString("F5"));
                        info.Add(String.Format("{0:F5} ({1:F5} %)", carbonDev, carbonDev * 100.0 / carbonAvg));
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

        /// <summary>
        /// Returns the sample id followed by the carbon value in parentheses, found through the
        /// id-sorted default view.
        /// </summary>
        public override string GetSampleDescription(DateTime id)
        {
            DataRowView rowView = _results.DefaultView[_results.DefaultView.Find(id)];
            String t = rowView["sample"].ToString();
            t += String.Format(" ({0})",
                FormatX.Format(rowView["c"]));
            return t;
        }

        /// <summary>
        /// The names and order here match the sub-items GetReportItem builds, so a change to one
        /// needs the same change to the other.
        /// </summary>
        public override ChildReport.FieldInfo[] GetReportFields()
        {
            ArrayList c = new ArrayList();

            ChildReport.FieldInfo info = new ChildReport.FieldInfo();
            info.Name = Msg.Column.DateTime;
            c.Add(info);

            info = new ChildReport.FieldInfo();
            info.Name = Msg.Column.SampleId;
            c.Add(info);

            info = new ChildReport.FieldInfo();
            info.Name = Msg.Column.Carbon;
            info.Statistic = true;
            c.Add(info);

            info = new ChildReport.FieldInfo();
            info.Name = Msg.Column.Channels;
            c.Add(info);
            info = new ChildReport.FieldInfo();

            info.Name = Msg.Column.Surface;
            c.Add(info);

            info = new ChildReport.FieldInfo();
            info.Name = Msg.Column.Time;
            c.Add(info);

            info = new ChildReport.FieldInfo();
            info.Name = Msg.Column.Application;
            c.Add(info);

            // Channel, recalculated and calibration fields cover only the first two channels; area
            // fields cover four.
            for (int i = 0; i < 2; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    info = new ChildReport.FieldInfo();
                    info.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    info.Statistic = true;
                    info.Display = false;
                    c.Add(info);
                }

            for (int i = 0; i < 2; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    info = new ChildReport.FieldInfo();
                    info.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    info.Statistic = true;
                    info.Display = false;
                    c.Add(info);
                }

            for (int i = 0; i < 2; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    info = new ChildReport.FieldInfo();
                    info.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    info.Statistic = true;
                    info.Display = false;
                    c.Add(info);
                }

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    info = new ChildReport.FieldInfo();
                    info.Name = Extension.AddIndex(Msg.Column.Area, i);
                    info.Statistic = true;
                    info.Display = false;
                    c.Add(info);
                }

            return (ChildReport.FieldInfo[])c.ToArray(typeof(ChildReport.FieldInfo));
        }

        public override ChildReport.ItemInfo GetReportItem(DateTime id)
        {
            DataRowView rowView = _results.DefaultView[_results.DefaultView.Find(id)];
            BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])rowView["blob"], typeof(BLOB));

            double[][] data = Pelbenor.Common.DecodeForCalculation(blob.Data);

            ArrayList c = new ArrayList();
            ChildReport.SubItemInfo subinfo = new ChildReport.SubItemInfo();

            subinfo.Name = Msg.Column.DateTime;
            subinfo.Text = FormatId.Format(id);
            subinfo.Value = id;
            c.Add(subinfo);

            subinfo = new ChildReport.SubItemInfo();
            subinfo.Name = Msg.Column.SampleId;
            subinfo.Text = blob.SampleID.ToString();
            c.Add(subinfo);

            subinfo = new ChildReport.SubItemInfo();
            subinfo.Name = Msg.Column.Carbon;
            subinfo.Value = rowView["c"];
            subinfo.Text = FormatX.Format(subinfo.Value);
            // Carbon of 1000 or more keeps its text but becomes NaN, so it is left out of the
            // report statistics.
            if ((double)subinfo.Value >= 1000)
                subinfo.Value = Double.NaN;
            c.Add(subinfo);

            subinfo = new ChildReport.SubItemInfo();
            subinfo.Name = Msg.Column.Channels;
            subinfo.Text = rowView["channels"].ToString();
            c.Add(subinfo);

            subinfo = new ChildReport.SubItemInfo();
            subinfo.Name = Msg.Column.Surface;
            subinfo.Text = FormatSurface.Format(rowView["weight"]);
            c.Add(subinfo);

            subinfo = new ChildReport.SubItemInfo();
            subinfo.Name = Msg.Column.Time;
            subinfo.Text = rowView["time"].ToString();
            c.Add(subinfo);

            subinfo = new ChildReport.SubItemInfo();
            subinfo.Name = Msg.Column.Application;
            subinfo.Text = rowView["application"].ToString();
            c.Add(subinfo);

            for (int i = 0; i < 2; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    subinfo = new ChildReport.SubItemInfo();
                    subinfo.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    subinfo.Value = blob.Results[i];
                    subinfo.Text = FormatX.Format(subinfo.Value);
                    // Here the cut-off is strictly above 1000. A hidden run blanks both the value
                    // and the text.
                    if ((double)subinfo.Value > 1000)
                        subinfo.Value = Double.NaN;

                    if (ShouldBeHidden((BLOB)blob))
                    {
                        subinfo.Value = Double.NaN;
                        subinfo.Text = "";
                    }
                    c.Add(subinfo);
                }

            for (int i = 0; i < 2; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    subinfo = new ChildReport.SubItemInfo();
                    subinfo.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
                    // Recalculated with the current config factors rather than the stored ones,
                    // then corrected the same way as in CurrentChanged.
                    subinfo.Value = _config.Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
                    subinfo.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)subinfo.Value, false);
                    subinfo.Text = FormatX.Format(subinfo.Value);
                    if ((double)subinfo.Value > 1000)
                        subinfo.Value = Double.NaN;

                    if (ShouldBeHidden((BLOB)blob))
                    {
                        subinfo.Value = Double.NaN;
                        subinfo.Text = "";
                    }
                    c.Add(subinfo);
                }

            // Calibration comes from the factors stored with the run and is shown even when the
            // run is hidden.
            for (int i = 0; i < 2; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    subinfo = new ChildReport.SubItemInfo();
                    subinfo.Name = Extension.AddIndex(Msg.Column.Calibration, i);
                    subinfo.Value = blob.Factors[i].Calibration;
                    subinfo.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
                    c.Add(subinfo);
                }

            for (int i = 0; i < 4; i++)
                if (Channel.Instance.IsChannel(i))
                {
                    subinfo = new ChildReport.SubItemInfo();
                    subinfo.Name = Extension.AddIndex(Msg.Column.Area, i);
                    // Unlike the area column in UpdateRow, the report blanks the area when the run
                    // is hidden.
                    subinfo.Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
                    subinfo.Text = ((double)subinfo.Value).ToString(App.NumberFormat);

                    if (ShouldBeHidden((BLOB)blob))
                    {
                        subinfo.Value = Double.NaN;
                        subinfo.Text = "";
                    }
                    c.Add(subinfo);
                }


            ChildReport.ItemInfo info = new ChildReport.ItemInfo();
            info.Index = c.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];

            return info;
        }

        public override void ChangeUnits()
        {
            // Before DataInit has created the table there is nothing to refresh.
            if (_results == null) return;
            base.ChangeUnits();
            // Shows the input that matches the new unit and hides the other one.
            if (Units.IsUnitXSurface) ChildAnalysis.ShowItems(ChildAnalysis.Item.Surface, ChildAnalysis.Item.Weight);
            else ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.Surface);
        }

        public override LimsData LimsExport(DateTime id)
        {
            BLOBBase blob = GetBLOB(id);
            LimsData data = new LimsData();

            // The carbon result is exported, and CO2 is derived from it by scaling by 3.664, so c
            // = 0.5 gives co2 = 1.832.
            double c = Common.GetResult('X', blob, true);
            data.AddResult(LimsData.Element.c, c);

            double co2 = c * 3.664;
            data.AddResult(LimsData.Element.co2, co2);

            return data;
        }
    }
}
#pragma warning restore 1591
