/*
 * Controls an instrument through Com digital outputs, digital inputs, DAC values and ADC readings,
 * runs one staged measurement per AnalysisStart call, and turns stored runs into table rows,
 * report items, graph data and LIMS results. Init subscribes Com_ComEvent to every Com event. That
 * handler keeps counters compared with settings times two, watches the alarm inputs and shares
 * _flowTime, _furnacePurge and the output bits with AnalysisStart. AnalysisStart steps through
 * outgas, purge, load, stabilise, drop and integration stages, using a clone of the nested Config
 * taken at its start. Each finished run is a BLOB whose serialized bytes sit in the hidden blob
 * column of the DataTable built by DataInit, and UpdateRow, GetBLOB, GetReportItem and
 * CurrentChanged deserialize it again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Threading;

namespace Pelbenor {
    public class OH900 : DeviceBase {
        /// <summary>
        /// Live configuration. GetConfig creates it on demand, CreateProfile replaces it with
        /// defaults, and SetConfig swaps in the caller's object. AnalysisStart works on a clone of
        /// it, while CurrentChanged and GetReportItem recalculate results with this live copy.
        /// </summary>
        private OH900.Config _config;

        /// <summary>
        /// Counts consecutive Com events with output bit 32 on while no analysis runs. It triggers
        /// the gas-saving shutdown in Com_ComEvent, and EnableFlow and AnalysisStart reset it.
        /// </summary>
        private int _flowTime;

        /// <summary>
        /// Counts Com events since output bit 16 was last cleared by the handler; it paces the bit
        /// 16 pulses while output 2 is on.
        /// </summary>
        private int _triggerTime;

        /// <summary>
        /// Counts consecutive events with outputs 32768 and 64 both on. Stages 1 and 2 of
        /// AnalysisStart set it to zero on every pass, which keeps the limit in Com_ComEvent from
        /// being reached during outgas and purge.
        /// </summary>
        private int _furnacePurge;

        /// <summary>
        /// True while input bit 1 is on. It lets Com_ComEvent restore outputs 4, 8 and 32 exactly
        /// once when the input clears, and it stops EnableFlow from setting them in the meantime.
        /// StartupTest seeds it from the input.
        /// </summary>
        private bool _noPressure;

        /// <summary>
        /// Runs on every Com event once Init subscribes it. Its counters are compared with settings
        /// multiplied by two, the same scale AnalysisStart uses with its 500 ms sleeps.
        /// SendDigitalOutputs takes a mask to set and then a mask to clear, as the paired calls in
        /// this file use it.
        /// </summary>
        private void Com_ComEvent()
        {
            // Gas saving works only between analyses and only when TimeFlow is positive; a
            // TimeFlow of zero or less turns it off.
            if (!Analysis.IsRunning)
            {
                if (this.GetConfig().TimeFlow > 0)
                {
                    if ((Com.DigitalOutputs & 32u) != 0u)
                    {
                        this._flowTime++;
                        // Example: TimeFlow 60 gives a limit of 120. On the 121st consecutive
                        // event with bit 32 on, bits 32 and 4 are cleared and the counter
                        // restarts. EnableFlow later sets them again with mask 44.
                        if (this._flowTime > this.GetConfig().TimeFlow * 2)
                        {
                            ChildStatus.AddStatus(Msg.Status.GasSaving, true);
                            Com.SendDigitalOutputs(0u, 36u);
                            this._flowTime = 0;
                        }
                    }
                    else
                    {
                        this._flowTime = 0;
                    }
                }
            }
            if ((Com.DigitalOutputs & 32768u) != 0u && (Com.DigitalOutputs & 64u) != 0u)
            {
                // Post-increment means the comparison sees the old count. With
                // HiddenFurnaceTcPurgeTime 5, output 64 is cleared on the 12th consecutive event
                // (old value 11 > 10). Once 64 is off, the else branch zeroes the counter.
                int furnacePurge = this._furnacePurge;
                this._furnacePurge = furnacePurge + 1;
                if (furnacePurge > Profile.Instance.HiddenFurnaceTcPurgeTime * 2)
                {
                    Com.SendDigitalOutputs(0u, 64u);
                }
            }
            else
            {
                this._furnacePurge = 0;
            }
            // Input bit 1 switches off whichever of outputs 4, 8 and 32 are on and records that in
            // _noPressure. The else branch therefore sets all three again once, when the input
            // clears, rather than on every event.
            if ((Com.DigitalInputs & 1u) != 0u)
            {
                ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
                if ((Com.DigitalOutputs & 44u) != 0u)
                {
                    Com.SendDigitalOutputs(0u, 44u);
                }
                this._noPressure = true;
            }
            else
            {
                ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
                if (this._noPressure)
                {
                    Com.SendDigitalOutputs(44u, 0u);
                    this._noPressure = false;
                }
            }
            // Inputs 2 and 4 both clear output 2, the output AnalysisStart turns on together with
            // furnace power. Their statuses are removed as soon as the input clears, but output 2
            // is not set again here.
            if ((Com.DigitalInputs & 2u) != 0u)
            {
                ChildStatus.AddStatus(Msg.Status.Error.WaterFlow, true);
                Com.SendDigitalOutputs(0u, 2u);
            }
            else
            {
                ChildStatus.DeleteStatus(Msg.Status.Error.WaterFlow);
            }
            if ((Com.DigitalInputs & 4u) != 0u)
            {
                ChildStatus.AddStatus(Msg.Status.Error.Overheating, true);
                Com.SendDigitalOutputs(0u, 2u);
            }
            else
            {
                ChildStatus.DeleteStatus(Msg.Status.Error.Overheating);
            }
            // The counter runs on every event, but pulses happen only while output 2 is on. Trace:
            // after bit 16 is cleared the counter is 0, the event that raises it to 21 sets bit
            // 16, and the next event clears it. Bit 16 is thus on for one event in every 22.
            this._triggerTime++;
            if ((Com.DigitalOutputs & 2u) != 0u)
            {
                if ((Com.DigitalOutputs & 16u) != 0u)
                {
                    Com.SendDigitalOutputs(0u, 16u);
                    this._triggerTime = 0;
                }
                else if (this._triggerTime > 20)
                {
                    Com.SendDigitalOutputs(16u, 0u);
                }
            }
            // The base handler runs last, after this device's output changes for the event have
            // been sent.
            base.Com_ComEvent();
        }

        /// <summary>
        /// Replaces any current configuration with fresh defaults, then sets linearity per channel
        /// by element letter: 5.0 for 'O' channels and 9999999.0 for 'H' channels. Channels with
        /// any other letter keep the Factor's own value.
        /// </summary>
        public override void CreateProfile()
        {
            this._config = new OH900.Config();
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                if (Channel.Instance.Channels[i] == 'O')
                {
                    this._config.Factors[i].Linearity = 5.0;
                }
                if (Channel.Instance.Channels[i] == 'H')
                {
                    this._config.Factors[i].Linearity = 9999999.0;
                }
            }
            // These match the TimeMin and TimeMax values the Config constructor passes to
            // SetDefault.
            this._config.TimeMin = 30;
            this._config.TimeMax = 60;
            if (Profile.Instance.NewIR)
            {
                // Set only for NewIR, in step with the Config constructor.
                this._config.BaseLineOldDeviation = 5;
            }
            base.Deinit();
            ChildGraph.InitColors();
            ChildBaseLineOld.InitColors();
        }

        /// <summary>
        /// Builds the results table. UpdateRow, GetSampleDescription and GetReportItem index its
        /// columns by name string, so a rename must be made in all of them. The o and h columns
        /// exist only when the channel set holds those elements, and UpdateRow checks the same
        /// condition before writing them.
        /// </summary>
        public override void DataInit()
        {
            this._results = new DataTable();
            DataColumn dataColumn = this._results.Columns.Add("id", typeof(DateTime));
            dataColumn.Caption = Msg.Column.DateTime;
            // The id primary key lets GetBLOB use Rows.Find(id), and the table rejects a second
            // row with the same id.
            this._results.PrimaryKey = new DataColumn[] { dataColumn };
            dataColumn.ExtendedProperties.Add("Formatter", new FormatId());
            dataColumn = this._results.Columns.Add("blob", typeof(byte[]));
            // The hidden mapping keeps the serialized BLOB out of the visible columns; UpdateRow
            // derives every other column from it.
            dataColumn.ColumnMapping = MappingType.Hidden;
            dataColumn = this._results.Columns.Add("sample", typeof(string));
            dataColumn.Caption = Msg.Column.SampleId;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            if (Channel.Instance.IsElement('O'))
            {
                dataColumn = this._results.Columns.Add("o", typeof(double));
                dataColumn.Caption = Msg.Column.Oxygen;
                dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
                dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            if (Channel.Instance.IsElement('H'))
            {
                dataColumn = this._results.Columns.Add("h", typeof(double));
                dataColumn.Caption = Msg.Column.Hydrogen;
                dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
                dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            dataColumn = this._results.Columns.Add("channels", typeof(string));
            dataColumn.Caption = Msg.Column.Channels;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            dataColumn = this._results.Columns.Add("weight", typeof(double));
            dataColumn.Caption = Msg.Column.Weight;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            dataColumn.ExtendedProperties.Add("Formatter", new FormatWeight());
            dataColumn = this._results.Columns.Add("time", typeof(int));
            dataColumn.Caption = Msg.Column.Time;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            dataColumn = this._results.Columns.Add("application", typeof(string));
            dataColumn.Caption = Msg.Column.Application;
            dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            // Two separate loops put all channel result columns before all area columns, whatever
            // the channel count.
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                dataColumn = this._results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
                dataColumn.Caption = Extension.AddIndex(Msg.Column.Channel, i);
                dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
                dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
            }
            for (int j = 0; j < Channel.Instance.Count; j++)
            {
                dataColumn = this._results.Columns.Add(Extension.AddIndex("area", j), typeof(double));
                dataColumn.Caption = Extension.AddIndex(Msg.Column.Area, j);
                dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
            }
            // DataView.Find searches on the sort key, so GetSampleDescription and GetReportItem
            // depend on this sort by id.
            this._results.DefaultView.Sort = string.Format("{0} ASC", "id");
        }

        /// <summary>
        /// Refreshes every derived column of a row from its blob bytes, so the blob column is the
        /// only stored source for the row.
        /// </summary>
        protected override void UpdateRow(DataRow row)
        {
            OH900.BLOB blob = (OH900.BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(OH900.BLOB));
            row["sample"] = blob.SampleID;
            row["weight"] = blob.SampleWeight;
            // Ticks counts integration passes; integer division turns them into whole seconds, so
            // 121 passes give 60.
            row["time"] = blob.Ticks / 2;
            row["application"] = blob.Application;
            if (Channel.Instance.IsElement('O'))
            {
                row["o"] = Common.GetResult('O', blob, false);
            }
            if (Channel.Instance.IsElement('H'))
            {
                row["h"] = Common.GetResult('H', blob, false);
            }
            // Decoded once here and indexed per channel in the loop.
            double[][] raws = Common.DecodeForCalculation(blob.Data);
            for (int i = 0; i < Channel.Instance.Count; i++)
            {
                // Disabled channels get NaN in both columns rather than zero, so they stay
                // distinct from a real zero result.
                if (blob.Channels[i])
                {
                    row[Extension.AddIndex("channel", i)] = blob.Results[i];
                    // Area uses only the stored linearity, with the remaining arguments fixed at
                    // 1.0, null, 0.0 and 100.0. GetReportItem makes the same call.
                    row[Extension.AddIndex("area", i)] = Factor.CalculateResult(raws[i], blob.Factors[i].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
                }
                else
                {
                    row[Extension.AddIndex("channel", i)] = double.NaN;
                    row[Extension.AddIndex("area", i)] = double.NaN;
                }
            }
            row["channels"] = Common.DecodeChannels(blob.Channels);
        }

        /// <summary>
        /// Rows.Find returns null for an unknown id, and indexing that null throws. That error and
        /// any deserialization error are logged and turned into a null return.
        /// </summary>
        public override BLOBBase GetBLOB(DateTime id)
        {
            try
            {
                return (OH900.BLOB)BLOBBase.Deserialize((byte[])this._results.Rows.Find(id)["blob"], typeof(OH900.BLOB));
            }
            catch (Exception e)
            {
                App.DumpError(e, "Can't OH900.GetBLOB for id = " + id);
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the config-file check or the cell-mode check fails. In offline
        /// mode only the files are checked and no output or DAC value is sent.
        /// </summary>
        public override bool StartupTest()
        {
            if (!Common.CheckConfigFiles(typeof(OH900.Config), null, null))
            {
                return false;
            }
            if (!App.IsOfflineMode)
            {
                Com.DeviceTC = true;
                if (!Common.StartupCheckCellMode(false))
                {
                    return false;
                }
                Common.StartupCheckEeprom(0u);
                // Output 8 is always set. Output 64 is set only when 32768 is off, because with
                // both on Com_ComEvent counts toward clearing 64.
                uint outputs = 8u;
                if ((Com.DigitalOutputs & 32768u) == 0u)
                {
                    outputs |= 64u;
                }
                Com.SendDigitalOutputs(outputs, 0u);
                // Seeds the flag read by Com_ComEvent and EnableFlow, so missing pressure at
                // startup keeps EnableFlow from setting outputs 4, 8 and 32.
                this._noPressure = ((Com.DigitalInputs & 1u) != 0u);
                // DAC 3 gets -5.0, the value this file writes whenever it switches furnace power
                // off; the other three DAC channels are zeroed.
                Com.SendSetDac(new double[]
				{
					0.0,
					0.0,
					0.0,
					-5.0
				});
            }
            return true;
        }

        /// <summary>
        /// Creates the device's MDI child windows. The linearity and MP calibration windows appear
        /// only above CommonUser level, and the IR and TC state items follow the elements present.
        /// </summary>
        public override void Init(FormMain parent, bool config)
        {
            new ChildComTest
            {
                MdiParent = parent
            };
            if (App.UserLevel > (int)UserType.CommonUser)
            {
                new ChildLinearity
                {
                    MdiParent = parent
                };
                new ChildMPCalibration
                {
                    MdiParent = parent
                };
            }
            new ChildState
            {
                MdiParent = parent
            };
            ChildState.ShowItems(ChildState.Item.H501, ChildState.Item.None);
            if (Channel.Instance.IsElement('O'))
            {
                ChildState.ShowItems(ChildState.Item.IRTV, ChildState.Item.None);
            }
            if (Channel.Instance.IsElement('H'))
            {
                ChildState.ShowItems(ChildState.Item.TCTV, ChildState.Item.None);
            }
            new ChildBaseLineOld
            {
                MdiParent = parent
            };
            new ChildConfig
            {
                MdiParent = parent
            };
            new ChildGraph(10.0, false)
            {
                MdiParent = parent
            };
            new ChildAnalysis
            {
                MdiParent = parent
            };
            ChildAnalysis.ShowItems(ChildAnalysis.Item.OH900, ChildAnalysis.Item.None);
            new ChildDataBase
            {
                MdiParent = parent
            };
            new ChildStatus
            {
                MdiParent = parent
            };
            new ChildReport
            {
                MdiParent = parent
            };
            new ChildLoader(false)
            {
                MdiParent = parent
            };
            new ChildPower
            {
                MdiParent = parent
            };
            new ChildCalibrate
            {
                MdiParent = parent
            };
            // The handlers are attached after every window is created. Calling EnableFlow once
            // here turns flow on straight away instead of at the first Hook event.
            Com.ComEvent += new Action(this.Com_ComEvent);
            Hook.Event += new Action(this.EnableFlow);
            this.EnableFlow();
            base.Init(parent, true);
        }

        /// <summary>
        /// Undoes a gas-saving shutdown: it clears the GasSaving status and counter and sets
        /// outputs 4, 8 and 32. It does this only between analyses, when online, with pressure
        /// present and output 32 still off.
        /// </summary>
        private void EnableFlow()
        {
            if (!Analysis.IsRunning && !App.IsOfflineMode)
            {
                ChildStatus.DeleteStatus(Msg.Status.GasSaving);
                this._flowTime = 0;
                if (!this._noPressure && (Com.DigitalOutputs & 32u) == 0u)
                {
                    Com.SendDigitalOutputs(44u, 0u);
                }
            }
        }

        /// <summary>
        /// Creates a default Config on first use, so the result is never null.
        /// </summary>
        public override ConfigBase GetConfig()
        {
            if (this._config == null)
            {
                this._config = new OH900.Config();
            }
            return this._config;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other ConfigBase type, before the base
        /// class sees the object.
        /// </summary>
        public override void SetConfig(ConfigBase config)
        {
            this._config = (OH900.Config)config;
            base.SetConfig(config);
        }

        /// <summary>
        /// Runs one full measurement. It returns false only when stopped during the flow,
        /// gas-calibration or baseline waits; a stop or interrupt inside the stage loop still runs
        /// cleanup and returns true. A sampleWeight of -1.0 selects the gas-calibration path, which
        /// skips furnace power, drives outputs 2048, 4096 and 8192, and stores BlankWeight * 1000
        /// as the weight.
        /// </summary>
        public override bool AnalysisStart(double sampleWeight, string sampleId)
        {
            using (ComWait comWait = new ComWait())
            {
                // The run reads this clone rather than _config. Array.Clone of TCLevel is a
                // shallow copy, so its level objects are the same instances as in the
                // configuration.
                OH900.Config config = (OH900.Config)this._config.Clone();
                Common.TCLevelClass[] backupTCLevel = (Common.TCLevelClass[])config.TCLevel.Clone();
                if (Furnace.IsOpened(false))
                {
                    Furnace.Use(false, false);
                }
                // Sets the Flow error status, then waits one Com event at a time until flow is
                // reported ok. There is no time limit; only a stop ends the wait early.
                ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
                while (!ChildState.IsFlowOk)
                {
                    comWait.Wait();
                    if (Analysis.IsStop)
                    {
                        return false;
                    }
                }
                // Counted down once per stage 9 pass in gas-calibration mode; GasT3 3 gives 6
                // passes before output 8192 is cleared.
                int gasT3Ticks = config.GasT3 * 2;
                if (sampleWeight == -1.0)
                {
                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
                    Com.SendDigitalOutputs(6144u, 0u);
                    // GasT1 seconds are run as 500 ms sleeps, so 5 gives 10 sleeps. A stop here
                    // clears both outputs set just above.
                    for (int i = 0; i < config.GasT1 * 2; i++)
                    {
                        Thread.Sleep(500);
                        if (Analysis.IsStop)
                        {
                            Com.SendDigitalOutputs(0u, 6144u);
                            return false;
                        }
                    }
                    ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
                    // Phase T2 clears 4096 and keeps 2048 on. A stop during the phase, or its
                    // normal end, clears 2048 too, so neither output stays on.
                    Com.SendDigitalOutputs(0u, 4096u);
                    for (int j = 0; j < config.GasT2 * 2; j++)
                    {
                        Thread.Sleep(500);
                        if (Analysis.IsStop)
                        {
                            Com.SendDigitalOutputs(0u, 2048u);
                            return false;
                        }
                    }
                    Com.SendDigitalOutputs(0u, 2048u);
                    Thread.Sleep(500);
                }
                ChildStatus.SetStatus(Msg.Status.Baseline, false);
                // Waits for a stable baseline. Halted is set right after and is reset in stage 8,
                // around the point where the averages stored in the blob are read.
                while (!ChildBaseLineOld.IsStable)
                {
                    comWait.Wait();
                    if (Analysis.IsStop)
                    {
                        return false;
                    }
                }
                ChildBaseLineOld.Halted = true;
                ArrayList[] channels = new ArrayList[Channel.Instance.Count];
                for (int k = 0; k < Channel.Instance.Count; k++)
                {
                    // The TimeMinArray value only sets a starting capacity; the lists grow as
                    // samples are added.
                    channels[k] = new ArrayList(config.TimeMinArray[k] * 2);
                }
                OH900.BLOB blob = new OH900.BLOB();
                blob.SampleID = sampleId;
                blob.SampleWeight = sampleWeight;
                blob.TimeMax = config.TimeMax;
                blob.Ticks = 0;
                blob.Application = config.Name;
                blob.Pressure = ChildState.AtmosphericPressure;
                // Baseline averages are stored per channel. The first integrated pass in stage 9
                // overwrites them with the live ADC reading.
                for (int l = 0; l < Channel.Instance.Count; l++)
                {
                    blob.Averages[l] = ChildBaseLineOld.Average(l);
                }
                // A channel is recorded only when it exists and its Channel1..Channel4 setting is
                // on. blob.Channels then controls integration, UpdateRow and the reports.
                if (Channel.Instance.IsChannel(0) && config.Channel1)
                {
                    blob.Channels[0] = true;
                }
                if (Channel.Instance.IsChannel(1) && config.Channel2)
                {
                    blob.Channels[1] = true;
                }
                if (Channel.Instance.IsChannel(2) && config.Channel3)
                {
                    blob.Channels[2] = true;
                }
                if (Channel.Instance.IsChannel(3) && config.Channel4)
                {
                    blob.Channels[3] = true;
                }
                blob.Comporator = config.ComporatorArray;
                for (int m = 0; m < Channel.Instance.Count; m++)
                {
                    // Factors are cloned into the blob, so stored results keep the factors in
                    // force at run time, while GetReportItem's Recalculated values use the live
                    // configuration.
                    blob.Factors[m] = (Factor)config.Factors[m].Clone();
                }
                Comparator comparator = new Comparator(config);
                // Reset so gas saving starts counting from zero after the run; Com_ComEvent skips
                // that counter while Analysis.IsRunning.
                this._flowTime = 0;
                int stage = 0;
                double[] temperatureProgram = null;
                bool sampleDropped = false;
                // Each pass waits for one Com event, and ticks is the time spent in the current
                // stage. A stage change sets ticks to 0, and the increment at the bottom makes the
                // next stage's first pass see 1. A ">= N * 2" test therefore ends a stage after
                // exactly N * 2 passes: TimeOutgas 30 gives 60.
                for (int ticks = 0; ; )
                {
                    // A timed-out wait is logged, but the pass still runs.
                    if (!comWait.Wait())
                    {
                        App.DumpError(null, "Analysis error - timeout");
                    }
                    // Any of input bits 1, 2 or 4 marks the run Terminated and calls
                    // Analysis.Interrupt before the stop check below.
                    if ((Com.DigitalInputs & 1u) != 0u || (Com.DigitalInputs & 2u) != 0u || (Com.DigitalInputs & 4u) != 0u)
                    {
                        ChildStatus.SetStatus(Msg.Status.Error.Terminated, true);
                        Analysis.Interrupt();
                    }
                    if (Analysis.IsStop)
                    {
                        break;
                    }
                    // Only the comparator in stage 9 sets stageEnd. It leaves the loop without the
                    // info update or the ticks increment.
                    bool stageEnd = false;
                    string info = string.Format("{0}: {1}\n", Msg.Status.Info.StageTime, ticks / 2);
                    switch (stage)
                    {
                        // Stage 0 runs for a single pass. For a sample, power already above -4.0
                        // is first dropped to -5.0 for 2 s. Then output 64 (plus 2 for a sample)
                        // is set and 16 cleared, and after 500 ms DAC 3 gets PowerOutgas.
                        case 0:
                            ChildStatus.SetStatus(Msg.Status.Outgassing, false);
                            stage++;
                            ticks = 0;
                            if (Com.Dac[3] > -4.0 && sampleWeight != -1.0)
                            {
                                Com.SendSetDac(new double[]
								{
									Com.Dac[0],
									Com.Dac[1],
									Com.Dac[2],
									-5.0
								});
                                Thread.Sleep(2000);
                            }
                            if (sampleWeight != -1.0)
                            {
                                Com.SendDigitalOutputs(66u, 16u);
                            }
                            else
                            {
                                Com.SendDigitalOutputs(64u, 16u);
                            }
                            Thread.Sleep(500);
                            if (sampleWeight != -1.0)
                            {
                                Com.SendSetDac(new double[]
								{
									Com.Dac[0],
									Com.Dac[1],
									Com.Dac[2],
									config.PowerOutgas
								});
                            }
                            break;
                        case 1:
                            // Held at zero on every outgas pass, so the 64/32768 counter in
                            // Com_ComEvent cannot clear output 64 here.
                            this._furnacePurge = 0;
                            if (ticks >= config.TimeOutgas * 2)
                            {
                                ChildStatus.SetStatus(Msg.Status.Purging, false);
                                stage++;
                                ticks = 0;
                                // Without continuous power the furnace is switched off for
                                // purging. With it, power stays on at the first TC level's Power1,
                                // which equals the first temperatureProgram entry built in stage
                                // 8.
                                if (sampleWeight != -1.0)
                                {
                                    if (!config.ContinousPower)
                                    {
                                        Com.SendDigitalOutputs(0u, 2u);
                                        Com.SendSetDac(new double[]
										{
											Com.Dac[0],
											Com.Dac[1],
											Com.Dac[2],
											-5.0
										});
                                    }
                                    else
                                    {
                                        Com.SendSetDac(new double[]
										{
											Com.Dac[0],
											Com.Dac[1],
											Com.Dac[2],
											backupTCLevel[0].Power1
										});
                                    }
                                }
                            }
                            break;
                        case 2:
                            // Same hold as in stage 1, kept up through the purge.
                            this._furnacePurge = 0;
                            if (ticks >= config.TimePurge * 2)
                            {
                                // Output 64 is cleared here whichever loading mode follows.
                                Com.SendDigitalOutputs(0u, 64u);
                                // Manual load waits in stages 3 to 5 for output 32768; automatic
                                // load jumps straight to stabilising in stage 6.
                                if (config.ManualLoad)
                                {
                                    ChildStatus.SetStatus(Msg.Status.ManualLoad, false);
                                    ChildAnalysis.FurnaceEnable(true);
                                    stage++;
                                    ticks = 0;
                                }
                                else
                                {
                                    ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
                                    ticks = 0;
                                    stage = 6;
                                }
                            }
                            break;
                        // Stages 3 and 4 wait for output 32768 to go off and then on again. ticks
                        // keep running through stage 3 and are reset only when 32768 returns in
                        // stage 4.
                        case 3:
                            if ((Com.DigitalOutputs & 32768u) == 0u)
                            {
                                stage++;
                            }
                            break;
                        case 4:
                            if ((Com.DigitalOutputs & 32768u) != 0u)
                            {
                                ChildAnalysis.FurnaceEnable(false);
                                ticks = 0;
                                stage++;
                            }
                            break;
                        // Unlike stages 1 and 2, this test is strict, so TimePurge 10 ends on the
                        // 21st pass.
                        case 5:
                            if (ticks > config.TimePurge * 2)
                            {
                                ticks = 0;
                                stage++;
                                ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
                            }
                            break;
                        // Automatic load sets output 128 with the SampleDrop status and moves to
                        // stage 7. Manual load skips to stage 8 and never sets sampleDropped.
                        case 6:
                            if (ticks >= config.TimeStability * 2)
                            {
                                if (!config.ManualLoad)
                                {
                                    ChildStatus.SetStatus(Msg.Status.SampleDrop, false);
                                    stage++;
                                    ticks = 0;
                                    Com.SendDigitalOutputs(128u, 0u);
                                }
                                else
                                {
                                    stage = 8;
                                }
                            }
                            break;
                        case 7:
                            // Bit 128 stays on through ticks 1 to 4. With SampleShake 3 it is
                            // cleared from tick 5, and at tick 11 (> 4 + 6) one pulse of
                            // HiddenSampleShakePulse ms is given before stage 8. With SampleShake
                            // 0 or less it is cleared at ticks 5 and 6, and stage 8 starts at tick
                            // 7.
                            if (ticks > 4)
                            {
                                sampleDropped = true;
                                if (config.SampleShake > 0)
                                {
                                    if (ticks > 4 + config.SampleShake * 2)
                                    {
                                        Com.SendDigitalOutputs(128u, 0u);
                                        Thread.Sleep(Profile.Instance.HiddenSampleShakePulse);
                                        Com.SendDigitalOutputs(0u, 128u);
                                        ticks = 0;
                                        stage++;
                                    }
                                    else
                                    {
                                        Com.SendDigitalOutputs(0u, 128u);
                                    }
                                }
                                else if (ticks <= 6)
                                {
                                    Com.SendDigitalOutputs(0u, 128u);
                                }
                                else
                                {
                                    ticks = 0;
                                    stage++;
                                }
                            }
                            break;
                        case 8:
                            // Gas calibration switches from outputs 2048 and 4096 to output 8192
                            // here.
                            if (sampleWeight == -1.0)
                            {
                                Com.SendDigitalOutputs(8192u, 6144u);
                                Thread.Sleep(1000);
                            }
                            // Baseline tracking is released and stopped just before integration
                            // begins.
                            ChildBaseLineOld.Halted = false;
                            ChildBaseLineOld.Stop();
                            ChildStatus.SetStatus(Msg.Status.Analysis, false);
                            // Builds one DAC value per half second from TCLevel. Each level ramps
                            // linearly from Power1 by (Power2 - Power1) / Time / 2 per entry.
                            // Example: Time 10, Power1 2 and Power2 4 give step 0.1 and 20 entries
                            // 2.0, 2.1 … 3.9. The last entry stops one step short of Power2, and
                            // the next level starts at its own Power1.
                            int totalTime = 0;
                            for (int n = 0; n < backupTCLevel.Length; n++)
                            {
                                Common.TCLevelClass tcLevel = backupTCLevel[n];
                                totalTime += tcLevel.Time;
                            }
                            temperatureProgram = new double[totalTime * 2];
                            int index = 0;
                            for (int i = 0; i < backupTCLevel.Length; i++)
                            {
                                double power = backupTCLevel[i].Power1;
                                double step = (backupTCLevel[i].Power2 - power) / backupTCLevel[i].Time / 2.0;
                                for (int j = 0; j < backupTCLevel[i].Time * 2; j++)
                                {
                                    temperatureProgram[index++] = j * step + power;
                                }
                            }
                            // With continuous power, output 2 is still on from stage 0 and DAC 3
                            // already holds Power1, so neither is written again here.
                            if (!config.ContinousPower && sampleWeight != -1.0)
                            {
                                Com.SendDigitalOutputs(2u, 0u);
                                Thread.Sleep(500);
                                Com.SendSetDac(new double[]
								{
									Com.Dac[0],
									Com.Dac[1],
									Com.Dac[2],
									temperatureProgram[0]
								});
                            }
                            stage++;
                            ticks = 0;
                            break;
                        case 9:
                            // In gas calibration gasT3Ticks reaches zero once, on pass GasT3 * 2,
                            // and output 8192 is cleared. Later passes drive it negative and do
                            // nothing.
                            if (sampleWeight == -1.0)
                            {
                                gasT3Ticks--;
                                if (gasT3Ticks == 0)
                                {
                                    Com.SendDigitalOutputs(0u, 8192u);
                                    Thread.Sleep(1000);
                                }
                            }
                            if (sampleWeight != -1.0)
                            {
                                // Stage 9 starts at ticks 1, so entries 1 to Length - 1 are
                                // written on successive passes. At ticks == Length, power is
                                // switched off once; later passes leave the DAC alone while
                                // integration goes on.
                                if (ticks < temperatureProgram.Length)
                                {
                                    Com.SendSetDac(new double[]
									{
										Com.Dac[0],
										Com.Dac[1],
										Com.Dac[2],
										temperatureProgram[ticks]
									});
                                    info = Extension.F("{0}: {1:0.0}\n{2}", Msg.Status.Info.FurnacePower, Com.Dac[3], info);
                                }
                                else if (ticks == temperatureProgram.Length)
                                {
                                    Com.SendDigitalOutputs(0u, 2u);
                                    Com.SendSetDac(new double[]
									{
										Com.Dac[0],
										Com.Dac[1],
										Com.Dac[2],
										-5.0
									});
                                }
                            }
                            // Integration begins after the shorter of the two delays, so IR 0 and
                            // TC 5 start at ticks 1. The channel group with the longer delay is
                            // held at its average until its own delay, so it records zeros until
                            // then.
                            if (ticks > ((config.IntegrationDelayIR > config.IntegrationDelayTC) ? config.IntegrationDelayTC : config.IntegrationDelayIR) * 2)
                            {
                                blob.Ticks++;
                                for (int channel = 0; channel < Channel.Instance.Count; channel++)
                                {
                                    if (blob.Channels[channel] && !comparator.IsStopped[channel])
                                    {
                                        // ADC index: with a TC channel at index t, channels from t
                                        // onward read ADC channel + 2 - t, so the first of them
                                        // reads ADC 2. Example: 3 channels with H give t = 1, and
                                        // channels 1 and 2 read ADC 2 and 3.
                                        int adc = channel;
                                        if (Devices.Current.GetTCChannel() != -1 && channel >= Devices.Current.GetTCChannel())
                                        {
                                            adc = channel + 2 - Devices.Current.GetTCChannel();
                                        }
                                        // The first integrated pass replaces the stored baseline
                                        // average with the current reading.
                                        if (blob.Ticks == 1)
                                        {
                                            blob.Averages[channel] = Com.Adc[adc];
                                        }
                                        double value = Com.Adc[adc];
                                        // TC channels use IntegrationDelayTC and the rest use
                                        // IntegrationDelayIR. Before the delay the reading is
                                        // replaced by the average, which gives zero signal, and at
                                        // exactly delay * 2 the average is rebased to the reading.
                                        // For the group whose delay sets the start point, ticks
                                        // never equals delay * 2 here, so only the first-pass
                                        // average applies.
                                        if (Devices.Current.GetTCChannel() != -1 && channel >= Channel.Instance.Count - 2)
                                        {
                                            if (ticks < config.IntegrationDelayTC * 2)
                                            {
                                                value = blob.Averages[channel];
                                            }
                                            if (ticks == config.IntegrationDelayTC * 2)
                                            {
                                                blob.Averages[channel] = value;
                                            }
                                        }
                                        else
                                        {
                                            if (ticks < config.IntegrationDelayIR * 2)
                                            {
                                                value = blob.Averages[channel];
                                            }
                                            if (ticks == config.IntegrationDelayIR * 2)
                                            {
                                                blob.Averages[channel] = value;
                                            }
                                        }
                                        // Signal is taken relative to the average. TC channels use
                                        // average minus reading, plain IR uses reading minus
                                        // average, and NewIR scales average minus reading by
                                        // NewIRFactor / (NewIRFactor - 8.0 + average). Example:
                                        // factor 10, average 2 and reading 1 give 10 / 4 = 2.5.
                                        if (Devices.Current.GetTCChannel() != -1 && channel >= Devices.Current.GetTCChannel())
                                        {
                                            value = blob.Averages[channel] - value;
                                        }
                                        else if (Profile.Instance.NewIR)
                                        {
                                            value = ((blob.Averages[channel] - value) * Profile.Instance.NewIRFactor[channel]) / (Profile.Instance.NewIRFactor[channel] - 8.0 + blob.Averages[channel]);
                                        }
                                        else
                                        {
                                            value -= blob.Averages[channel];
                                        }
                                        // The whole series is copied into blob.Data on every pass,
                                        // so it always holds the samples so far for the graph and
                                        // the comparator.
                                        channels[channel].Add(value);
                                        blob.Data[channel] = (double[])channels[channel].ToArray(typeof(double));
                                    }
                                }
                                ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10.0, null);
                                // The comparator decides when the run ends. Channels it marks as
                                // stopped are skipped above while the others keep integrating.
                                if (comparator.EndCheck(blob, config, false))
                                {
                                    stageEnd = true;
                                }
                            }
                            break;
                    }
                    if (stageEnd)
                    {
                        break;
                    }
                    ChildStatus.SetInfo(info);
                    ticks++;
                }
                // Cleanup runs on every exit from the loop, whether stopped or finished: outputs 2
                // and 16 are cleared and DAC 3 is set to -5.0.
                ChildStatus.SetInfo(null);
                Com.SendDigitalOutputs(0u, 18u);
                Com.SendSetDac(new double[]
				{
					Com.Dac[0],
					Com.Dac[1],
					Com.Dac[2],
					-5.0
				});
                ChildStatus.SetStatus(Msg.Status.SampleDrop, false);
                // The & on two bools gives the same result as &&, without short-circuiting. Only
                // an automatic-load run that reached tick 5 of stage 7 has sampleDropped set. This
                // second drop holds output 128 for four 500 ms sleeps, showing stage times 0, 0,
                // 1, 1.
                if (config.SampleDropAfter & sampleDropped)
                {
                    Com.SendDigitalOutputs(128u, 0u);
                    for (int i = 0; i < 4; i++)
                    {
                        ChildStatus.SetInfo(string.Format("{0}: {1}", Msg.Status.Info.StageTime, i / 2));
                        Thread.Sleep(500);
                    }
                    ChildStatus.SetInfo(null);
                    Com.SendDigitalOutputs(0u, 128u);
                }
                ChildStatus.SetStatus(Msg.Status.Postwaiting, false);
                // AnalysisPostwaiting seconds run as 500 ms sleeps. The Config setter limits the
                // value to 0–180, so this is at most 360 sleeps. A stop cuts the wait short, but
                // storage below depends only on IsAbort.
                if (config.AnalysisPostwaiting > 0)
                {
                    for (int i = 0; i < config.AnalysisPostwaiting * 2; i++)
                    {
                        ChildStatus.SetInfo(string.Format("{0}: {1}", Msg.Status.Info.StageTime, i / 2));
                        Thread.Sleep(500);
                        if (Analysis.IsStop)
                        {
                            break;
                        }
                    }
                    ChildStatus.SetInfo(null);
                }
                // Gas calibration: after 1 s output 8192 is cleared, and the blank weight times
                // 1000 becomes the weight used for the results.
                if (sampleWeight == -1.0)
                {
                    Thread.Sleep(1000);
                    Com.SendDigitalOutputs(0u, 8192u);
                    blob.SampleWeight = config.BlankWeight * 1000.0;
                }
                // Results are computed and stored unless the run was aborted, so a run that was
                // stopped but not aborted stores whatever data it collected.
                if (!Analysis.IsAbort)
                {
                    double[][] raws = Common.DecodeForCalculation(blob.Data);
                    for (int i = 0; i < Channel.Instance.Count; i++)
                    {
                        blob.Results[i] = blob.Factors[i].CalculateResult(raws[i], blob.SampleWeight, blob.Pressure);
                    }
                    this.ResultAdd(blob);
                    ChildStatus.SetResults(blob, new FormatResult(), 'O', 'H', ' ', ' ');
                }
            }
            // Also returned after a stop inside the stage loop; only the early waits return false.
            return true;
        }

        /// <summary>
        /// Loads the graph for the selected runs and returns info lines: per-channel details for
        /// power users, then O and H averages and deviations when more than one run is selected. A
        /// null ids clears the graph to the configured TimeMax and returns null.
        /// </summary>
        public override string[] CurrentChanged(DateTime[] ids)
        {
            if (ids != null)
            {
                // The power-user lines below use the first id's BLOB. The statistics loop
                // reassigns blob, so that block must stay after these lines.
                BLOBBase blob = this.GetBLOB(ids[0]);
                // Four graph slots per run: run i's channel j goes to slot i * 4 + j, so run 2
                // channel 1 lands in slot 9. A run without data leaves its slots null.
                double[][] graphData = new double[ids.Length * 4][];
                // The graph width is the largest TimeMax among the selected runs.
                int timeMax = blob.TimeMax;
                for (int i = 0; i < ids.Length; i++)
                {
                    DateTime id = ids[i];
                    BLOBBase b = this.GetBLOB(id);
                    if (b.Data != null)
                    {
                        for (int j = 0; j < b.Data.Length; j++)
                        {
                            graphData[i * 4 + j] = b.Data[j];
                        }
                    }
                    if (b.TimeMax > timeMax)
                    {
                        timeMax = b.TimeMax;
                    }
                }
                ChildGraph.LoadGraph(graphData, ids, timeMax, 10.0, null);
                ArrayList list = new ArrayList();
                if (App.UserLevel > (int)UserType.CommonUser)
                {
                    list.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
                    for (int j = 0; j < Channel.Instance.Count; j++)
                    {
                        // Per channel: the index, a '*' when the channel is disabled and the
                        // sample count in brackets. Then come the stored result, corrected and
                        // raw, and then the result recalculated with the live configuration's
                        // factors.
                        string s = string.Format("- {0}: ", j);
                        if (!blob.Channels[j])
                        {
                            s += "* ";
                        }
                        if (blob.Data[j] != null)
                        {
                            s += string.Format("[{0}]", blob.Data[j].Length);
                        }
                        list.Add(s);
                        double val = blob.Results[j];
                        val = Units.ApplyCorrection(Channel.Instance.ChannelElement(j), val, false);
                        list.Add(string.Format("{0} ({1})", FormatResult.Format(val), blob.Results[j].ToString(App.NumberFormat)));
                        val = this._config.Factors[j].CalculateResult(Common.DecodeForCalculation(blob.Data)[j], blob.SampleWeight, blob.Pressure);
                        val = Units.ApplyCorrection(Channel.Instance.ChannelElement(j), val, false);
                        list.Add(string.Format("{0} ({1})", FormatResult.Format(val), val.ToString(App.NumberFormat)));
                    }
                }
                if (ids != null && ids.Length > 1)
                {
                    ArrayList oxygen = new ArrayList();
                    ArrayList hydrogen = new ArrayList();
                    for (int k = 0; k < ids.Length; k++)
                    {
                        DateTime id = ids[k];
                        blob = this.GetBLOB(id);
                        double result = Common.GetResult('O', blob, false);
                        // Values of 1000 or more are left out of the statistics, the same limit at
                        // which GetReportItem sets a value to NaN.
                        if (result < 1000.0)
                        {
                            oxygen.Add(result);
                        }
                        result = Common.GetResult('H', blob, false);
                        if (result < 1000.0)
                        {
                            hydrogen.Add(result);
                        }
                    }
                    double average = App.CalculateAverage((double[])oxygen.ToArray(typeof(double)));
                    double deviation = App.CalculateDeviation((double[])oxygen.ToArray(typeof(double)));
                    if (!double.IsNaN(deviation))
                    {
                        list.Add(null);
                        list.Add(Lngo.Txt("Devices.Data.Info.Oxygen"));
                        list.Add(average.ToString("F5"));
                        // The percentage is the deviation relative to the average: 0.01 over 0.5
                        // gives 2 %.
                        list.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100.0 / average));
                    }
                    average = App.CalculateAverage((double[])hydrogen.ToArray(typeof(double)));
                    deviation = App.CalculateDeviation((double[])hydrogen.ToArray(typeof(double)));
                    if (!double.IsNaN(deviation))
                    {
                        list.Add(null);
                        list.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
                        list.Add(average.ToString("F5"));
                        list.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100.0 / average));
                    }
                }
                return (string[])list.ToArray(typeof(string));
            }
            ChildGraph.LoadGraph(null, null, this._config.TimeMax, 10.0, null);
            return null;
        }

        /// <summary>
        /// Uses the id-sorted default view. DataView.Find returns -1 for an unknown id, and the
        /// indexer then throws. The result is the sample id, followed by the O result and then the
        /// H result in parentheses, for whichever elements are present.
        /// </summary>
        public override string GetSampleDescription(DateTime id)
        {
            DataRowView row = this._results.DefaultView[this._results.DefaultView.Find(id)];
            string description = row["sample"].ToString();
            if (Channel.Instance.IsElement('O'))
            {
                description += string.Format(" ({0})", FormatResult.Format(row["o"]));
            }
            if (Channel.Instance.IsElement('H'))
            {
                description += string.Format(" ({0})", FormatResult.Format(row["h"]));
            }
            return description;
        }

        /// <summary>
        /// Names and order must match the sub-items GetReportItem builds: date, sample, O, H,
        /// channels, weight, time, application, then the channel, recalculated, calibration and
        /// area groups. The per-channel fields are marked for statistics but set not to display.
        /// </summary>
        public override ChildReport.FieldInfo[] GetReportFields()
        {
            ArrayList fields = new ArrayList();
            ChildReport.FieldInfo fieldInfo = new ChildReport.FieldInfo();
            fieldInfo.Name = Msg.Column.DateTime;
            fields.Add(fieldInfo);
            fieldInfo = new ChildReport.FieldInfo();
            fieldInfo.Name = Msg.Column.SampleId;
            fields.Add(fieldInfo);
            if (Channel.Instance.IsElement('O'))
            {
                fieldInfo = new ChildReport.FieldInfo();
                fieldInfo.Name = Msg.Column.Oxygen;
                fieldInfo.Statistic = true;
                fields.Add(fieldInfo);
            }
            if (Channel.Instance.IsElement('H'))
            {
                fieldInfo = new ChildReport.FieldInfo();
                fieldInfo.Name = Msg.Column.Hydrogen;
                fieldInfo.Statistic = true;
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
            // Each group loops over indices 0 to 3 and includes only the ones IsChannel accepts.
            for (int i = 0; i < 4; i++)
            {
                if (Channel.Instance.IsChannel(i))
                {
                    fieldInfo = new ChildReport.FieldInfo();
                    fieldInfo.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    fieldInfo.Statistic = true;
                    fieldInfo.Display = false;
                    fields.Add(fieldInfo);
                }
            }
            for (int j = 0; j < 4; j++)
            {
                if (Channel.Instance.IsChannel(j))
                {
                    fieldInfo = new ChildReport.FieldInfo();
                    fieldInfo.Name = Extension.AddIndex(Msg.Column.Recalculated, j);
                    fieldInfo.Statistic = true;
                    fieldInfo.Display = false;
                    fields.Add(fieldInfo);
                }
            }
            for (int k = 0; k < 4; k++)
            {
                if (Channel.Instance.IsChannel(k))
                {
                    fieldInfo = new ChildReport.FieldInfo();
                    fieldInfo.Name = Extension.AddIndex(Msg.Column.Calibration, k);
                    fieldInfo.Statistic = true;
                    fieldInfo.Display = false;
                    fields.Add(fieldInfo);
                }
            }
            for (int l = 0; l < 4; l++)
            {
                if (Channel.Instance.IsChannel(l))
                {
                    fieldInfo = new ChildReport.FieldInfo();
                    fieldInfo.Name = Extension.AddIndex(Msg.Column.Area, l);
                    fieldInfo.Statistic = true;
                    fieldInfo.Display = false;
                    fields.Add(fieldInfo);
                }
            }
            return (ChildReport.FieldInfo[])fields.ToArray(typeof(ChildReport.FieldInfo));
        }

        /// <summary>
        /// Builds one report row from two sources: the table row (o, h, channels, weight, time,
        /// application) and the deserialized blob (per-channel results, factors and raw data).
        /// </summary>
        public override ChildReport.ItemInfo GetReportItem(DateTime id)
        {
            DataRowView row = this._results.DefaultView[this._results.DefaultView.Find(id)];
            OH900.BLOB blob = (OH900.BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(OH900.BLOB));
            double[][] raws = Common.DecodeForCalculation(blob.Data);
            ArrayList items = new ArrayList();
            ChildReport.SubItemInfo subItemInfo = new ChildReport.SubItemInfo();
            subItemInfo.Name = Msg.Column.DateTime;
            subItemInfo.Text = FormatId.Format(id);
            subItemInfo.Value = id;
            items.Add(subItemInfo);
            subItemInfo = new ChildReport.SubItemInfo();
            subItemInfo.Name = Msg.Column.SampleId;
            subItemInfo.Text = blob.SampleID.ToString();
            items.Add(subItemInfo);
            if (Channel.Instance.IsElement('O'))
            {
                subItemInfo = new ChildReport.SubItemInfo();
                subItemInfo.Name = Msg.Column.Oxygen;
                subItemInfo.Value = row["o"];
                subItemInfo.Text = FormatResult.Format(subItemInfo.Value);
                // Text keeps the formatted figure, while Value becomes NaN at 1000 or more. The
                // per-channel values below use the same limit.
                if ((double)subItemInfo.Value >= 1000.0)
                {
                    subItemInfo.Value = double.NaN;
                }
                items.Add(subItemInfo);
            }
            if (Channel.Instance.IsElement('H'))
            {
                subItemInfo = new ChildReport.SubItemInfo();
                subItemInfo.Name = Msg.Column.Hydrogen;
                subItemInfo.Value = row["h"];
                subItemInfo.Text = FormatResult.Format(subItemInfo.Value);
                if ((double)subItemInfo.Value >= 1000.0)
                {
                    subItemInfo.Value = double.NaN;
                }
                items.Add(subItemInfo);
            }
            subItemInfo = new ChildReport.SubItemInfo();
            subItemInfo.Name = Msg.Column.Channels;
            subItemInfo.Text = row["channels"].ToString();
            items.Add(subItemInfo);
            subItemInfo = new ChildReport.SubItemInfo();
            subItemInfo.Name = Msg.Column.Weight;
            subItemInfo.Text = FormatWeight.Format(row["weight"]);
            items.Add(subItemInfo);
            subItemInfo = new ChildReport.SubItemInfo();
            subItemInfo.Name = Msg.Column.Time;
            subItemInfo.Text = row["time"].ToString();
            items.Add(subItemInfo);
            subItemInfo = new ChildReport.SubItemInfo();
            subItemInfo.Name = Msg.Column.Application;
            subItemInfo.Text = row["application"].ToString();
            items.Add(subItemInfo);
            for (int i = 0; i < 4; i++)
            {
                if (Channel.Instance.IsChannel(i))
                {
                    subItemInfo = new ChildReport.SubItemInfo();
                    subItemInfo.Name = Extension.AddIndex(Msg.Column.Channel, i);
                    // The stored result for the channel, computed with the factors of the run.
                    subItemInfo.Value = blob.Results[i];
                    subItemInfo.Text = FormatResult.Format(subItemInfo.Value);
                    if ((double)subItemInfo.Value >= 1000.0)
                    {
                        subItemInfo.Value = double.NaN;
                    }
                    items.Add(subItemInfo);
                }
            }
            for (int j = 0; j < 4; j++)
            {
                if (Channel.Instance.IsChannel(j))
                {
                    subItemInfo = new ChildReport.SubItemInfo();
                    subItemInfo.Name = Extension.AddIndex(Msg.Column.Recalculated, j);
                    // Applies the live configuration's factors to the stored raw data, so this
                    // differs from the Channel value when the factors changed after the run.
                    subItemInfo.Value = this._config.Factors[j].CalculateResult(raws[j], blob.SampleWeight, blob.Pressure);
                    subItemInfo.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(j), (double)subItemInfo.Value, false);
                    subItemInfo.Text = FormatResult.Format(subItemInfo.Value);
                    if ((double)subItemInfo.Value >= 1000.0)
                    {
                        subItemInfo.Value = double.NaN;
                    }
                    items.Add(subItemInfo);
                }
            }
            for (int k = 0; k < 4; k++)
            {
                if (Channel.Instance.IsChannel(k))
                {
                    subItemInfo = new ChildReport.SubItemInfo();
                    subItemInfo.Name = Extension.AddIndex(Msg.Column.Calibration, k);
                    // The calibration of the factor stored with the run, not of the live
                    // configuration.
                    subItemInfo.Value = blob.Factors[k].Calibration;
                    subItemInfo.Text = blob.Factors[k].Calibration.ToString(App.NumberFormat);
                    items.Add(subItemInfo);
                }
            }
            for (int l = 0; l < 4; l++)
            {
                if (Channel.Instance.IsChannel(l))
                {
                    subItemInfo = new ChildReport.SubItemInfo();
                    subItemInfo.Name = Extension.AddIndex(Msg.Column.Area, l);
                    // Same area calculation as in UpdateRow.
                    subItemInfo.Value = Factor.CalculateResult(raws[l], blob.Factors[l].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
                    subItemInfo.Text = ((double)subItemInfo.Value).ToString(App.NumberFormat);
                    items.Add(subItemInfo);
                }
            }
            // Sub-items go out in the order they were added, which matches GetReportFields.
            return new ChildReport.ItemInfo
            {
                Index = (items.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[])
            };
        }

        /// <summary>
        /// With H present, the last two channel indices form the TC group, so 4 channels give 2.
        /// Without H it returns -1, the value AnalysisStart tests for to skip its TC handling.
        /// </summary>
        public override int GetTCChannel()
        {
            if (Channel.Instance.IsElement('H'))
            {
                return Channel.Instance.Count - 2;
            }
            return -1;
        }

        /// <summary>
        /// Exports only the O and H results, and only for elements present; GetBLOB yields null for
        /// an unknown id.
        /// </summary>
        public override LimsData LimsExport(DateTime id)
        {
            BLOBBase blob = this.GetBLOB(id);
            LimsData limsData = new LimsData();
            if (Channel.Instance.IsElement('O'))
            {
                double result = Common.GetResult('O', blob, false);
                limsData.AddResult(LimsData.Element.o, result);
            }
            if (Channel.Instance.IsElement('H'))
            {
                double result = Common.GetResult('H', blob, false);
                limsData.AddResult(LimsData.Element.h, result);
            }
            return limsData;
        }

        /// <summary>
        /// Settings for this device; each setter stores the value and calls OnChanged. Properties
        /// marked Browsable(false) are still read by AnalysisStart.
        /// </summary>
        public class Config : ConfigBase, Common.ITCCell, Common.IGasCalibration, Common.IDevice
        {
            /// <summary>
            /// When on, AnalysisStart drives output 128 again for 2 s after the run, but only for
            /// runs that dropped a sample automatically.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(false)]
            public bool SampleDropAfter {
                get {
                    return _sampleDropAfter;
                }
                set {
                    _sampleDropAfter = value;
                    ConfigBase.OnChanged();
                }
            }
            private bool _sampleDropAfter = false;

            /// <summary>
            /// Seconds after the drop before one shake pulse. AnalysisStart counts it in half
            /// seconds, and 0 or less skips the pulse.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(3)]
            public int SampleShake {
                get {
                    return _sampleShake;
                }
                set {
                    _sampleShake = value;
                    ConfigBase.OnChanged();
                }
            }
            private int _sampleShake = 3;

            /// <summary>
            /// Limited to 0–180 seconds before OnChanged: 200 stores 180 and -5 stores 0.
            /// </summary>
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterIntTime))]
            [Default(0)]
            public int AnalysisPostwaiting {
                get {
                    return _analysisPostwaiting;
                }
                set {
                    _analysisPostwaiting = value;
                    if (_analysisPostwaiting < 0)
                        _analysisPostwaiting = 0;
                    if (_analysisPostwaiting > 180)
                        _analysisPostwaiting = 180;
                    ConfigBase.OnChanged();
                }
            }
            private int _analysisPostwaiting = 0;

            /// <summary>
            /// Admin-only device values. Their setters store any value unchecked, unlike
            /// AnalysisPostwaiting.
            /// </summary>
            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(45d)]
            public double DeviceIRTMin {
                get {
                    return _deviceIRTMin;
                }
                set {
                    _deviceIRTMin = value;
                    ConfigBase.OnChanged();
                }
            }
            private double _deviceIRTMin = 45;

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(60d)]
            public double DeviceIRTMax {
                get {
                    return _deviceIRTMax;
                }
                set {
                    _deviceIRTMax = value;
                    ConfigBase.OnChanged();
                }
            }
            private double _deviceIRTMax = 60;

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(15d)]
            public double DeviceNormalFlow {
                get {
                    return _deviceNormalFlow;
                }
                set {
                    _deviceNormalFlow = value;
                    ConfigBase.OnChanged();
                }
            }
            private double _deviceNormalFlow = 15;

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(5.4545d)]
            public double DevicePumpValveK {
                get {
                    return _devicePumpValveK;
                }
                set {
                    _devicePumpValveK = value;
                    ConfigBase.OnChanged();
                }
            }
            private double _devicePumpValveK = 5.4545;

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(0d)]
            public double DevicePumpValveB {
                get {
                    return _devicePumpValveB;
                }
                set {
                    _devicePumpValveB = value;
                    ConfigBase.OnChanged();
                }
            }
            private double _devicePumpValveB = 0;

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(6d)]
            public double DevicePumpValveMin {
                get {
                    return _devicePumpValveMin;
                }
                set {
                    _devicePumpValveMin = value;
                    ConfigBase.OnChanged();
                }
            }
            private double _devicePumpValveMin = 6;

            [Category("Device")]
            [Admin]
            [TypeConverter(typeof(ConverterDouble))]
            [Default(18d)]
            public double DevicePumpValveMax {
                get {
                    return _devicePumpValveMax;
                }
                set {
                    _devicePumpValveMax = value;
                    ConfigBase.OnChanged();
                }
            }
            private double _devicePumpValveMax = 18;

            /// <summary>
            /// Length in seconds of stage 1, during which DAC 3 holds PowerOutgas for a sample.
            /// </summary>
            [Browsable(false), Default(30)]
            public int TimeOutgas {
                get { return _timeOutgas; }
                set {
                    _timeOutgas = value;
                    OnChanged();
                }
            }
            private int _timeOutgas = 30;

            /// <summary>
            /// DAC 3 value written at the end of stage 0 for a sample, for the outgas stage.
            /// </summary>
            [Browsable(false)]
            [Default(4d)]
            public double PowerOutgas {
                get { return _powerOutgas; }
                set {
                    _powerOutgas = value;
                    OnChanged();
                }
            }
            private double _powerOutgas = 4;

            /// <summary>
            /// When on, furnace power is not switched off for the purge, and stage 8 does not set
            /// output 2 or write the first program entry.
            /// </summary>
            [Browsable(false), Default(false)]
            public bool ContinousPower {
                get { return _continousPower; }
                set {
                    _continousPower = value;
                    OnChanged();
                }
            }
            private bool _continousPower = false;

            /// <summary>
            /// Selects stages 3–5, which wait for output 32768 to cycle, instead of the automatic
            /// drop in stage 7; runs in this mode never set sampleDropped.
            /// </summary>
            [Browsable(false), Default(false)]
            public bool ManualLoad {
                get { return _manualLoad; }
                set {
                    _manualLoad = value;
                    OnChanged();
                }
            }
            private bool _manualLoad = false;

            /// <summary>
            /// Power program levels. AnalysisStart expands them into one DAC value per half second,
            /// and the first level's Power1 also serves as the purge power in continuous mode.
            /// </summary>
            [Browsable(false)]
            public Common.TCLevelClass[] TCLevel {
                get { return _TCLevel; }
                set {
                    _TCLevel = value;
                    OnChanged();
                }
            }
            private Common.TCLevelClass[] _TCLevel = new Common.TCLevelClass[]{ new Common.TCLevelClass(30, 3d, 3d) };

            /// <summary>
            /// Used twice: as the purge length in stage 2 and as the wait after a manual load in
            /// stage 5.
            /// </summary>
            [Browsable(false), Default(10)]
            public int TimePurge {
                get { return _timePurge; }
                set {
                    _timePurge = value;
                    OnChanged();
                }
            }
            private int _timePurge = 10;

            /// <summary>
            /// Seconds of stage 6 before the sample drop, or before going straight to stage 8 with
            /// manual load.
            /// </summary>
            [Browsable(false), Default(20)]
            public int TimeStability {
                get { return _timeStability; }
                set {
                    _timeStability = value;
                    OnChanged();
                }
            }
            private int _timeStability = 20;

            /// <summary>
            /// Seconds into stage 9 before IR channels stop being held at their average.
            /// Integration itself starts at the smaller of this and IntegrationDelayTC.
            /// </summary>
            [Browsable(false), Default(0)]
            public int IntegrationDelayIR {
                get { return _integrationDelayIR; }
                set {
                    _integrationDelayIR = value;
                    OnChanged();
                }
            }
            private int _integrationDelayIR = 0;

            /// <summary>
            /// The same delay for the TC channel group, counted from the start of stage 9.
            /// </summary>
            [Browsable(false), Default(0)]
            public int IntegrationDelayTC {
                get { return _integrationDelayTC; }
                set {
                    _integrationDelayTC = value;
                    OnChanged();
                }
            }
            private int _integrationDelayTC = 0;

            /// <summary>
            /// Gas-calibration phase lengths in seconds: T1 with outputs 2048 and 4096 on, T2 with
            /// 2048 only, and T3 counted in stage 9 before 8192 is cleared.
            /// </summary>
            [Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Admin, Default(5)]
            public int GasT1 {
                get { return _gasT1; }
                set {
                    _gasT1 = value;
                    OnChanged();
                }
            }
            private int _gasT1 = 5;

            [Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Admin, Default(3)]
            public int GasT2 {
                get { return _gasT2; }
                set {
                    _gasT2 = value;
                    OnChanged();
                }
            }
            private int _gasT2 = 3;

            [Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Admin, Default(3)]
            public int GasT3 {
                get { return _gasT3; }
                set {
                    _gasT3 = value;
                    OnChanged();
                }
            }
            private int _gasT3 = 3;

            /// <summary>
            /// Registers defaults for TimeMax and TimeMin and their numbered forms 1 to 4. The
            /// BaseLineOldDeviation default is added only with NewIR, as in CreateProfile.
            /// </summary>
            public Config()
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
                if (Profile.Instance.NewIR)
                {
                    SetDefault("BaseLineOldDeviation", 5);
                }
            }
        }

        /// <summary>
        /// Adds nothing to BLOBBase. It is the type AnalysisStart creates and the type every
        /// Deserialize call in this class names, so stored bytes are read back as OH900.BLOB.
        /// </summary>
        [Serializable]
        public class BLOB : BLOBBase
        {
        }
    }
}
