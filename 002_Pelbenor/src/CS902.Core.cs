/*
 * Runs the device's analysis cycle and manages its results table. AnalysisStart waits for flow,
 * pressure, heater and baseline, optionally runs the loader and furnace steps, then samples the
 * ADC channels into a BLOB until the comparator ends the run, and stores the results. UpdateRow,
 * the report methods, CurrentChanged and LIMS export deserialize stored BLOBs and divide element
 * results by (1 - moisture/100), using GetMoisture. DataInit's column names must match what
 * UpdateRow writes, and GetReportFields must list fields in the order GetReportItem builds them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using System.Collections;

namespace Pelbenor
{
	public partial class CS902 : DeviceBase
	{
		/// <summary>
		/// Rebuilds a row's derived columns from its blob; dividing by (1 - moisture/100) turns 1.0
		/// into 1.25 at moisture 20 and leaves values unchanged at 0.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			double moisture = GetMoisture((DateTime)row["id"]);
			row["moisture"] = moisture;
			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Ticks advance once per sampling pass, and the column shows half that count.
			row["time"] = blob.Ticks / 2;
			row["application"] = blob.Application;
			if(Channel.Instance.IsElement('C')) row["c"] = Common.GetResult('C', blob, false) / (1 - moisture / 100);
			if(Channel.Instance.IsElement('H')) row["h"] = Common.GetResult('H', blob, false) / (1 - moisture / 100);
			if(Channel.Instance.IsElement('S')) row["s"] = Common.GetResult('S', blob, false) / (1 - moisture / 100);
			double[][] results = Common.DecodeForCalculation(blob.Data);
			// Disabled channels get NaN in both columns instead of keeping earlier values.
			for(int i = 0; i < Channel.Instance.Count; i++)
				if(blob.Channels[i])
				{
					row[Extension.AddIndex("channel", i)] = blob.Results[i] / (1 - moisture / 100); 
					// The area uses the blob's stored linearity with fixed remaining arguments, so
					// it depends only on stored data and not on the current config.
					row[Extension.AddIndex("area", i)] = Factor.CalculateResult(results[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100) / (1 - moisture / 100); 
				}
				else
				{
					row[Extension.AddIndex("channel", i)] = Double.NaN; 
					row[Extension.AddIndex("area", i)] = Double.NaN; 
				}
			row["channels"] = Common.DecodeChannels(blob.Channels);
		}

		/// <summary>
		/// Returns null when the id has no row: Find yields null, indexing it throws, and the catch
		/// logs the error.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id)
		{
			try
			{
				return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch(Exception ex)
			{
				App.DumpError(ex, "Can't CS902.GetBLOB for id = " + id);
			}
			return null;
		}

		public override bool StartupTest()
		{
			// Offline mode skips the version check, so only the config file check can fail there.
			if(!Common.CheckConfigFiles(typeof(Config), null, null)) return false;
			if(!App.IsOfflineMode)
			{
				if(!PelbenorCom.IsVersion2)
				{
					FormStartup.LogMessage(String.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
					return false;
				}
			}
			return true;
		}

		public override void Init(FormMain parent, bool config)
		{
			ChildComTest childComTest = new ChildComTest();
			childComTest.MdiParent = parent;
			// Linearity and calibration windows are created only above the common user level.
			if(App.UserLevel > (int)UserType.CommonUser)
			{
				new ChildLinearity().MdiParent = parent;
				new ChildMPCalibration().MdiParent = parent;
			}
			ChildState childState = new ChildState();
			childState.MdiParent = parent;
			ChildState.ShowItems(ChildState.Item.CHS502, ChildState.Item.None);
			ChildHeater childHeater = new ChildHeater();
			childHeater.MdiParent = parent;
			ChildBaseLineOld childBaseLineOld = new ChildBaseLineOld();
			childBaseLineOld.MdiParent = parent;
			ChildConfig childConfig = new ChildConfig();
			childConfig.MdiParent = parent;
			ChildGraph childGraph = new ChildGraph(10, false);
			childGraph.MdiParent = parent;
			ChildAnalysis childAnalysis = new ChildAnalysis();
			childAnalysis.MdiParent = parent;
			ChildAnalysis.ShowItems(ChildAnalysis.Item.CS900, ChildAnalysis.Item.None);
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
			// These hooks tie gas saving, pressure handling and flow re-enabling to device events.
			PelbenorCom.StatusUpdatedUnsafe += new System.Action(PelbenorCom_StatusUpdatedUnsafe);
			PelbenorCom.EEPROMUpdated += new System.Action(PelbenorCom_EEPROMUpdated);
			Hook.Event += new System.Action(EnableFlow);
			// EnableFlow runs after the handlers are attached; with _noPressure still true it only
			// clears gas-saving status and resets the idle count.
			if(!App.IsOfflineMode) PelbenorCom.ReadEEPROM();
			EnableFlow();
			// Must run before rows are built, since GetMoisture returns 0 for ids missing from the
			// table.
			LoadMoisture();
			base.Init(parent, true);
		}

		public override void CreateProfile()
		{
			_config = new Config();
			for(int i = 0; i < Channel.Instance.Count; i++)
			{
				// Linearity is chosen by element letter; channels with other letters keep the
				// value the new Config gave them.
				if(Channel.Instance.Channels[i] == 'C') _config.Factors[i].Linearity = 5;
				if(Channel.Instance.Channels[i] == 'H') _config.Factors[i].Linearity = 10;
				if(Channel.Instance.Channels[i] == 'S') _config.Factors[i].Linearity = 25;
			}
			_config.NormalFlow = 2.4;
			_config.BaseLineOldDeviation = 5;
			Deinit();
			Profile.Instance.GasSaving = true;
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		public override ConfigBase GetConfig()
		{
			// Created on demand, so callers never get null.
			if(_config == null) _config = new Config();
			return _config;
		}

		public override void SetConfig(ConfigBase config)
		{
			// A ConfigBase that isn't this device's Config throws InvalidCastException before
			// base.SetConfig runs.
			_config = (Config)config;
			base.SetConfig(config);
		}

		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			using(ComWait cw = new ComWait())
			{
				// Working on a clone means settings edited during the run don't affect this
				// analysis.
				Config config = (Config)_config.Clone();
				ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
				// Each wait loop polls through cw.Wait and returns false as soon as
				// Analysis.IsStop is set.
				while(!ChildState.IsFlowOk)
				{
					cw.Wait();
					if(Analysis.IsStop) return false;
				}
				// _noPressure is updated by the status handler while this loop polls.
				while(_noPressure)
				{
					cw.Wait();
					if(Analysis.IsStop) return false;
				}
				ChildStatus.SetStatus(Msg.Status.FurnaceTemperature, false);
				while(!Heater.IsStable)
				{
					cw.Wait();
					if(Analysis.IsStop) return false;
				}
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				// This start beep sounds only when the baseline still has to settle; the one after
				// the integration delay sounds whenever the setting is on.
				if(config.AnalysisStartBeep && !ChildBaseLineOld.IsStable) Beep.Play(true, config.BeepWav);
				ChildStatus.SetStatus(Msg.Status.Baseline, false);
				while(!ChildBaseLineOld.IsStable)
				{
					cw.Wait();
					if(Analysis.IsStop) return false;
				}
				ArrayList[] values = new ArrayList[Channel.Instance.Count];
				// This is only an initial capacity; the lists grow with every sample.
				for(int i = 0; i < Channel.Instance.Count; i++) values[i] = new ArrayList(config.TimeMinArray[i] * 2);

				// _useLoader is cleared before the loader moves, so the next analysis skips the
				// loader unless the flag is set again.
				if(_useLoader)
				{
					ChildStatus.SetStatus(Msg.Status.Loader, false);
					_useLoader = false;
					PelbenorCom.SetOut(_loaderOut, 0);
					ChildStatus.SetInfo(Msg.Status.Info.LoaderWait);
					// Polls every 500 ms until the loader-move input clears. If the furnace is off
					// on pass 600 (about 300 s), a loader error is reported; from pass 601 on,
					// while the furnace stays off, the input is ignored and only a stop ends the
					// loop.
					for(int i = 0; ; i++)
					{
						Thread.Sleep(500);
						if(Analysis.IsStop)
						{
							// On stop, the loader output is dropped before returning.
							PelbenorCom.SetOut(0, _loaderOut);
							return false;
						}
						if(ChildLoader.IsFurnaceOff)
						{
							if(i == 600) LoaderFurnaceOff(true);
							if(i > 600) continue;
						}
						if((PelbenorCom.DigitalInputs & _loaderMoveIn) == 0) break; 
					}

					ChildStatus.SetStatus(Msg.Status.FurnaceOpen, false);
					// Drops the furnace output if it was on and waits 3 s before the loader moves
					// back.
					if((PelbenorCom.DigitalOutputs & _furnaceOut) != 0)
					{
						PelbenorCom.SetOut(0, _furnaceOut);
						Thread.Sleep(3000);
					}

					ChildStatus.SetInfo(Msg.Status.Info.LoaderBusy);
					// Same pattern as above, now waiting for the loader-move input to be set
					// again.
					for(int i = 0; ; i++)
					{
						Thread.Sleep(500);
						if(Analysis.IsStop)
						{
							PelbenorCom.SetOut(0, _loaderOut);
							return false;
						}
						if(ChildLoader.IsFurnaceOff)
						{
							if(i == 600) LoaderFurnaceOff(true);
							if(i > 600 && ChildLoader.IsFurnaceOff) continue;
						}
						if((PelbenorCom.DigitalInputs & _loaderMoveIn) != 0) break; 
					}
					PelbenorCom.SetOut(0, _loaderOut);
					ChildStatus.SetInfo(null);
					Thread.Sleep(500);
				}

				ChildStatus.SetStatus(Msg.Status.FurnaceClose, false);
				// Sets the furnace output only if it is off, then waits 1 s.
				if((PelbenorCom.DigitalOutputs & _furnaceOut) == 0)
				{
					PelbenorCom.SetOut(_furnaceOut, 0);
					Thread.Sleep(1000);
				}

				ChildStatus.SetStatus(Msg.Status.IntegrationDelay, false);
				for(int i = 0; i < config.IntegrationDelay * 2; i++)
				{
					Thread.Sleep(500);
					if(Analysis.IsStop) return false;
				}
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if(config.AnalysisStartBeep) Beep.Play(false, config.BeepWav);
				BLOB blob = BLOB.Create();
				for(int i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
				for(int i = 0; i < Channel.Instance.Count; i++) if(Channel.Instance.Channels[i] == 'H') blob.Averages[i] *= config.SensitiveFactor;
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = config.TimeMax;
				blob.Ticks = 0;
				blob.Application = config.Name;
				blob.Pressure = ChildState.AtmosphericPressure;
				// Only channel indexes 0 to 3 are enabled here, each from its own config switch.
				if(Channel.Instance.IsChannel(0) && config.Channel1) blob.Channels[0] = true;
				if(Channel.Instance.IsChannel(1) && config.Channel2) blob.Channels[1] = true;
				if(Channel.Instance.IsChannel(2) && config.Channel3) blob.Channels[2] = true;
				if(Channel.Instance.IsChannel(3) && config.Channel4) blob.Channels[3] = true;
				blob.Comporator = config.ComporatorArray;
				for(int i = 0; i < Channel.Instance.Count; i++) blob.Factors[i] = (Factor)config.Factors[i].Clone();
				Comparator comparator = new Comparator(config);
				string info = String.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n", 
					Msg.Status.Info.SampleId, sampleId,
					Msg.Status.Info.SampleWeight, sampleWeight,
					Msg.Status.Info.Channels, blob.Channels[0]?"1":"", blob.Channels[1]?"2":"", blob.Channels[2]?"3":"", blob.Channels[3]?"4":"");

				ChildStatus.SetStatus(Msg.Status.Analysis, false);
				blob.Ticks = 0;
				for(;;)
				{
					// A false Wait is logged as a timeout, but the pass still samples.
					if(!cw.Wait()) App.DumpError(null, "Analysis error - timeout");
					if(Analysis.IsStop) break;

					for(int i = 0; i < Channel.Instance.Count; i++)
						if(blob.Channels[i] && !comparator.IsStopped[i])
						{
							// Converts the ADC drop below the baseline with the profile factor F:
							// x = (avg - adc) * F / (F - 8 + avg); with avg 100, adc 90 and F 1000
							// this gives 10 * 1000 / 1092 ≈ 9.16.
							double x = (blob.Averages[i] - PelbenorCom.Adc[i]) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]);
							values[i].Add(x);
							// The whole list is copied into blob.Data on every pass, so the graph
							// and the comparator see every sample so far.
							blob.Data[i] = (double[])values[i].ToArray(typeof(double));
						}
					ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, null);

					// The comparator ends the run; its per-channel IsStopped flags stop sampling
					// of single channels earlier.
					if(comparator.EndCheck(blob, config, false)) break;
					string text = String.Format("{0}{1}: {2}/{3}", info, Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
					ChildStatus.SetInfo(text);
					blob.Ticks++;
				}
				ChildStatus.SetInfo(null);

				// A plain stop still computes and stores results from the data collected so far;
				// only an abort discards them.
				if(!Analysis.IsAbort)
				{
					double[][] results = Common.DecodeForCalculation(blob.Data);
					for(int i = 0; i < Channel.Instance.Count; i++)
						blob.Results[i] = blob.Factors[i].CalculateResult(results[i], blob.SampleWeight, blob.Pressure);
 					ResultAdd(blob);
					ChildStatus.SetResults(blob, new FormatResult(), 'C', 'H', 'S', ' ');
				}

				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if(config.AnalysisStopBeep) Beep.Play(false, config.BeepWav);

				// Checked after results may already be stored: a set platform input drops the
				// furnace output, raises the error and interrupts, and the method returns false.
				if(Profile.Instance.FurnacePlatform && (PelbenorCom.DigitalInputs & _furnacePlatformIn) != 0)
				{
					PelbenorCom.SetOut(0, _furnaceOut);
					ChildStatus.SetStatus(Msg.Status.Error.FurnacePlatform, true);
					Analysis.Interrupt();
					return false;
				}
			}
			return true;
		}

		public override void DataInit()
		{
			// The column names here are the keys that UpdateRow and GetReportItem read; element
			// columns exist only for elements the channel set contains.
			_results = new DataTable();
			DataColumn dataColumn = _results.Columns.Add("id", typeof(DateTime));
			dataColumn.Caption = Msg.Column.DateTime;
			// id is the primary key, which Rows.Find in GetBLOB and EditMoisture depends on.
			_results.PrimaryKey = new DataColumn[] { dataColumn };
			dataColumn.ExtendedProperties.Add("Formatter", new FormatId());
			dataColumn = _results.Columns.Add("blob", typeof(byte[]));
			dataColumn.ColumnMapping = MappingType.Hidden;
			dataColumn = _results.Columns.Add("sample", typeof(string));
			dataColumn.Caption = Msg.Column.SampleId;
			dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
			if(Channel.Instance.IsElement('C'))
			{
				dataColumn = _results.Columns.Add("c", typeof(double));
				dataColumn.Caption = Msg.Column.Carbon;
				dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
				dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if(Channel.Instance.IsElement('H'))
			{
				dataColumn = _results.Columns.Add("h", typeof(double));
				dataColumn.Caption = Msg.Column.Hydrogen;
				dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
				dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if(Channel.Instance.IsElement('S'))
			{
				dataColumn = _results.Columns.Add("s", typeof(double));
				dataColumn.Caption = Msg.Column.Sulphur;
				dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
				dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			dataColumn = _results.Columns.Add("channels", typeof(string));
			dataColumn.Caption = Msg.Column.Channels;
			dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
			dataColumn = _results.Columns.Add("weight", typeof(double));
			dataColumn.Caption = Msg.Column.Weight;
			dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
			dataColumn.ExtendedProperties.Add("Formatter", new FormatWeight());
			dataColumn = _results.Columns.Add("time", typeof(Int32));
			dataColumn.Caption = Msg.Column.Time;
			dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
			dataColumn = _results.Columns.Add("application", typeof(string));
			dataColumn.Caption = Msg.Column.Application;
			dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
			for(int i = 0; i < Channel.Instance.Count; i++)
			{
				dataColumn = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
				dataColumn.Caption = Extension.AddIndex(Msg.Column.Channel, i);
				dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
				dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			for(int i = 0; i < Channel.Instance.Count; i++)
			{
				dataColumn = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
				dataColumn.Caption = Extension.AddIndex(Msg.Column.Area, i);
				dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
			}
			dataColumn = _results.Columns.Add("moisture", typeof(double));
			dataColumn.Caption = Msg.Column.Moisture;
			dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
			dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
			// Sorting by id lets DefaultView.Find locate rows by id in GetSampleDescription and
			// GetReportItem.
			_results.DefaultView.Sort = String.Format("{0} ASC", "id");
		}

		public override string[] CurrentChanged(DateTime[] ids)
		{
			// A null selection resets the graph to the current config's TimeMax, and the method
			// returns null.
			if(ids != null)
			{
				BLOBBase blobBase = GetBLOB(ids[0]);
				// There are four graph slots per id: blob i's channel j goes to slot i * 4 + j, so
				// the second id's first channel is slot 4; slots stay null where a blob has no
				// data.
				double[][] data = new double[ids.Length * 4][];
				// The x range grows to the largest TimeMax among the selected results.
				int tm = blobBase.TimeMax;
				for(int i = 0; i < ids.Length; i++)
				{
					BLOBBase blob = GetBLOB(ids[i]);
					if(blob.Data != null)
					{
						for(int j = 0; j < blob.Data.Length; j++) data[i * 4 + j] = blob.Data[j];
					}
					if(blob.TimeMax > tm) tm = blob.TimeMax;
				}
				ChildGraph.LoadGraph(data, ids, tm, 10, null);

				ArrayList information = new ArrayList();
				// Power users see per-channel details for the first id only: * marks a disabled
				// channel and [n] gives the sample count; then come the stored result and a
				// recalculation with the current config factors, divided by that id's moisture.
				if(App.UserLevel > (int)UserType.CommonUser)
				{
					information.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for(int i = 0; i < Channel.Instance.Count; i++)
					{
						string text = String.Format("- {0}: ", i);
						if(!blobBase.Channels[i]) text += "* ";
						if(blobBase.Data[i] != null) text += String.Format("[{0}]" , blobBase.Data[i].Length);
						information.Add(text);
						double d = blobBase.Results[i];
						d = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), d, false);
						information.Add(String.Format("{0} ({1})", FormatResult.Format(d), blobBase.Results[i].ToString(App.NumberFormat)));
						d = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blobBase.Data)[i], blobBase.SampleWeight, blobBase.Pressure) / (1 - GetMoisture(ids[0]) / 100);
						d = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), d, false);
						information.Add(String.Format("{0} ({1})", FormatResult.Format(d), d.ToString(App.NumberFormat)));
					}
				}

				// Statistics skip values of 1000 or more, and a NaN deviation hides that element's
				// block; the percentage is deviation * 100 / average, e.g. 0.01 on 2.0 gives 0.5
				// %.
				if(ids != null && ids.Length > 1)
				{
					ArrayList valC = new ArrayList();
					ArrayList valH = new ArrayList();
					ArrayList valS = new ArrayList();
					foreach(DateTime id in ids)
					{
						blobBase = GetBLOB(id);
						double d = Common.GetResult('C', blobBase, false) / (1 - GetMoisture(id) / 100);
						if(d < 1000) valC.Add(d);
						d = Common.GetResult('H', blobBase, false) / (1 - GetMoisture(id) / 100);
						if(d < 1000) valH.Add(d);
						d = Common.GetResult('S', blobBase, false) / (1 - GetMoisture(id) / 100);
						if(d < 1000) valS.Add(d);
					}
					double average = App.CalculateAverage((double[])valC.ToArray(typeof(double)));
					double deviation = App.CalculateDeviation((double[])valC.ToArray(typeof(double)));
					if(!Double.IsNaN(deviation))
					{
						information.Add(null);
						information.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
						information.Add(average.ToString("F5"));
						information.Add(String.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
					average = App.CalculateAverage((double[])valH.ToArray(typeof(double)));
					deviation = App.CalculateDeviation((double[])valH.ToArray(typeof(double)));
					if(!Double.IsNaN(deviation))
					{
						information.Add(null);
						information.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
						information.Add(average.ToString("F5"));
						information.Add(String.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
					average = App.CalculateAverage((double[])valS.ToArray(typeof(double)));
					deviation = App.CalculateDeviation((double[])valS.ToArray(typeof(double)));
					if(!Double.IsNaN(deviation))
					{
						information.Add(null);
						information.Add(Lngo.Txt("Devices.Data.Info.Sulphur")); 
						information.Add(average.ToString("F5"));
						information.Add(String.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
				}

				// With exactly two results, shows the absolute difference of their
				// moisture-corrected carbon values, e.g. 1.25 and 0.80 give 0.45; skipped if
				// either value is 1000 or more.
				if(ids.Length == 2 && Channel.Instance.IsElement('C'))
				{
					double res0 = Common.GetResult('C', GetBLOB(ids[0]), false) / (1 - GetMoisture(ids[0]) / 100);
					double res1 = Common.GetResult('C', GetBLOB(ids[1]), false) / (1 - GetMoisture(ids[1]) / 100);
					if(res0 < 1000 && res1 < 1000)
					{
						double toc = Math.Abs(res0 - res1);
						information.Add(null);
						information.Add(Lngo.Txt("Devices.Data.Info.TOC")); 
						information.Add(FormatResult.Format(toc));
						information.Add(String.Format("({0})", toc));
					}
				}
				return (string[])information.ToArray(typeof(string));
			}
			else
				ChildGraph.LoadGraph(null, null, _config.TimeMax, 10, null);
			return null;
		}

		public override string GetSampleDescription(DateTime id)
		{
			// Find returns -1 for an id that isn't in the view, and indexing with -1 throws.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string sample = row["sample"].ToString();
			if(Channel.Instance.IsElement('C')) sample += String.Format(" ({0})", FormatResult.Format(row["c"]));
			if(Channel.Instance.IsElement('H')) sample += String.Format(" ({0})", FormatResult.Format(row["h"]));
			if(Channel.Instance.IsElement('S')) sample += String.Format(" ({0})", FormatResult.Format(row["s"]));
			return sample;
		}

		/// <summary>
		/// Field order must match the sub-items GetReportItem builds; the per-channel groups loop
		/// over indexes 0 to 3 and keep only those IsChannel accepts.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ArrayList listField = new ArrayList();
			ChildReport.FieldInfo fieldInfo = new ChildReport.FieldInfo(); 
			fieldInfo.Name = Msg.Column.DateTime; 
			listField.Add(fieldInfo);
			fieldInfo = new ChildReport.FieldInfo(); 
			fieldInfo.Name = Msg.Column.SampleId; 
			listField.Add(fieldInfo);
			if(Channel.Instance.IsElement('C'))
			{
				fieldInfo = new ChildReport.FieldInfo(); 
				fieldInfo.Name = Msg.Column.Carbon; 
				fieldInfo.Statistic = true;
				listField.Add(fieldInfo);
			}
			if(Channel.Instance.IsElement('H'))
			{
				fieldInfo = new ChildReport.FieldInfo(); 
				fieldInfo.Name = Msg.Column.Hydrogen; 
				fieldInfo.Statistic = true;
				listField.Add(fieldInfo);
			}
			if(Channel.Instance.IsElement('S'))
			{
				fieldInfo = new ChildReport.FieldInfo(); 
				fieldInfo.Name = Msg.Column.Sulphur; 
				fieldInfo.Statistic = true;
				listField.Add(fieldInfo);
			}
			fieldInfo = new ChildReport.FieldInfo(); 
			fieldInfo.Name = Msg.Column.Channels; 
			listField.Add(fieldInfo);
			fieldInfo = new ChildReport.FieldInfo(); 
			fieldInfo.Name = Msg.Column.Weight; 
			listField.Add(fieldInfo);
			fieldInfo = new ChildReport.FieldInfo(); 
			fieldInfo.Name = Msg.Column.Time; 
			listField.Add(fieldInfo);
			fieldInfo = new ChildReport.FieldInfo(); 
			fieldInfo.Name = Msg.Column.Application; 
			listField.Add(fieldInfo);
			// These per-channel fields are hidden by default but still take part in statistics.
			for(int i = 0; i < 4; i++) if(Channel.Instance.IsChannel(i))
				{
					fieldInfo = new ChildReport.FieldInfo(); 
					fieldInfo.Name = Extension.AddIndex(Msg.Column.Channel, i); 
					fieldInfo.Statistic = true;
					fieldInfo.Display = false;
					listField.Add(fieldInfo);
				}
			for(int i = 0; i < 4; i++) if(Channel.Instance.IsChannel(i))
				{
					fieldInfo = new ChildReport.FieldInfo(); 
					fieldInfo.Name = Extension.AddIndex(Msg.Column.Recalculated, i); 
					fieldInfo.Statistic = true;
					fieldInfo.Display = false;
					listField.Add(fieldInfo);
				}
			for(int i = 0; i < 4; i++) if(Channel.Instance.IsChannel(i))
				{
					fieldInfo = new ChildReport.FieldInfo(); 
					fieldInfo.Name = Extension.AddIndex(Msg.Column.Calibration, i); 
					fieldInfo.Statistic = true;
					fieldInfo.Display = false;
					listField.Add(fieldInfo);
				}
			for(int i = 0; i < 4; i++) if(Channel.Instance.IsChannel(i))
				{
					fieldInfo = new ChildReport.FieldInfo(); 
					fieldInfo.Name = Extension.AddIndex(Msg.Column.Area, i); 
					fieldInfo.Statistic = true;
					fieldInfo.Display = false;
					listField.Add(fieldInfo);
				}
			fieldInfo = new ChildReport.FieldInfo(); 
			fieldInfo.Name = Msg.Column.Moisture; 
			fieldInfo.Statistic = true;
			fieldInfo.Display = false;
			listField.Add(fieldInfo);
			return (ChildReport.FieldInfo[])listField.ToArray(typeof(ChildReport.FieldInfo));
		}

		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			double[][] results = Common.DecodeForCalculation(blob.Data);
			ArrayList subItems = new ArrayList();
			ChildReport.SubItemInfo info = new ChildReport.SubItemInfo();
			info.Name = Msg.Column.DateTime; 
			info.Text = FormatId.Format(id);
			info.Value = id;
			subItems.Add(info);
			info = new ChildReport.SubItemInfo(); 
			info.Name = Msg.Column.SampleId; 
			info.Text = blob.SampleID.ToString();
			subItems.Add(info);
			if(Channel.Instance.IsElement('C'))
			{
				info = new ChildReport.SubItemInfo(); 
				info.Name = Msg.Column.Carbon;
				info.Value = row["c"];
				info.Text = FormatResult.Format(info.Value);
				// A value of 1000 or more keeps its formatted text but carries NaN as its value,
				// so numeric use gets no number.
				if((double)info.Value >= 1000) info.Value = Double.NaN;
				subItems.Add(info);
			}
			if(Channel.Instance.IsElement('H'))
			{
				info = new ChildReport.SubItemInfo(); 
				info.Name = Msg.Column.Hydrogen;
				info.Value = row["h"];
				info.Text = FormatResult.Format(info.Value);
				if((double)info.Value >= 1000) info.Value = Double.NaN;
				subItems.Add(info);
			}
			if(Channel.Instance.IsElement('S'))
			{
				info = new ChildReport.SubItemInfo(); 
				info.Name = Msg.Column.Sulphur;
				info.Value = row["s"];
				info.Text = FormatResult.Format(info.Value);
				if((double)info.Value >= 1000) info.Value = Double.NaN;
				subItems.Add(info);
			}
			info = new ChildReport.SubItemInfo(); 
			info.Name = Msg.Column.Channels; 
			info.Text = row["channels"].ToString();
			subItems.Add(info);
			info = new ChildReport.SubItemInfo(); 
			info.Name = Msg.Column.Weight; 
			info.Text = FormatWeight.Format(row["weight"]);
			subItems.Add(info);
			info = new ChildReport.SubItemInfo(); 
			info.Name = Msg.Column.Time; 
			info.Text = row["time"].ToString();
			subItems.Add(info);
			info = new ChildReport.SubItemInfo(); 
			info.Name = Msg.Column.Application; 
			info.Text = row["application"].ToString();
			subItems.Add(info);

			for(int i = 0; i < 4; i++) if(Channel.Instance.IsChannel(i))
				{
					info = new ChildReport.SubItemInfo(); 
					info.Name = Extension.AddIndex(Msg.Column.Channel, i);
					info.Value = blob.Results[i];
					info.Text = FormatResult.Format(info.Value);
					if((double)info.Value >= 1000) info.Value = Double.NaN;
					subItems.Add(info);
				}
			for(int i = 0; i < 4; i++) if(Channel.Instance.IsChannel(i))
				{
					info = new ChildReport.SubItemInfo(); 
					info.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
					// Recalculated uses the current config's factors rather than the blob's stored
					// ones, then the row's moisture and the unit correction, so it changes
					// whenever the factors change.
					info.Value = _config.Factors[i].CalculateResult(results[i], blob.SampleWeight, blob.Pressure) / (1 - (double)row["moisture"] / 100);
					info.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)info.Value, false);
					info.Text = FormatResult.Format(info.Value);
					if((double)info.Value >= 1000) info.Value = Double.NaN;
					subItems.Add(info);
				}
			for(int i = 0; i < 4; i++) if(Channel.Instance.IsChannel(i))
				{
					info = new ChildReport.SubItemInfo(); 
					info.Name = Extension.AddIndex(Msg.Column.Calibration, i);
					info.Value = blob.Factors[i].Calibration;
					info.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
					subItems.Add(info);
				}
			for(int i = 0; i < 4; i++) if(Channel.Instance.IsChannel(i))
				{
					info = new ChildReport.SubItemInfo(); 
					info.Name = Extension.AddIndex(Msg.Column.Area, i);
					// Repeats UpdateRow's area calculation with the blob's linearity.
					info.Value = Factor.CalculateResult(results[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
					info.Text = ((double)info.Value).ToString(App.NumberFormat);
					subItems.Add(info);
				}
			info = new ChildReport.SubItemInfo(); 
			info.Name = Msg.Column.Moisture; 
			info.Value = row["moisture"];
			info.Text = FormatResult.Format(row["moisture"]);
			subItems.Add(info);
			ChildReport.ItemInfo item = new ChildReport.ItemInfo();
			item.Index = subItems.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return item;
		}

		public override LimsData LimsExport(DateTime id)
		{
			// GetResult gets true here, while the table and report paths pass false.
			BLOBBase blobBase = GetBLOB(id);
			LimsData ld = new LimsData();
			double moisture = GetMoisture(id);
			if(Channel.Instance.IsElement('C'))
			{
				double c1 = Common.GetResult('C', blobBase, true) / (1 - moisture / 100);
				ld.AddResult(LimsData.Element.c, c1);
				double c2 = c1 * 3.664; // (44 CO2 / 12 C = 3.664)
				ld.AddResult(LimsData.Element.co2, c2);
			}
			if(Channel.Instance.IsElement('H'))
			{
				double h = Common.GetResult('H', blobBase, true) / (1 - moisture / 100);
				ld.AddResult(LimsData.Element.h, h);
			}
			if(Channel.Instance.IsElement('S'))
			{
				double s1 = Common.GetResult('S', blobBase, true) / (1 - moisture / 100);
				ld.AddResult(LimsData.Element.s, s1);
				double s2 = s1 * 2.497; // (80 SO3 / 32 S = 2.497)
				ld.AddResult(LimsData.Element.so3, s2);
				double s3 = s1 * 2.996; // (96 SO4 / 32 S = 2.996)
				ld.AddResult(LimsData.Element.so4, s3);
			}
			return ld;
		}

		/// <summary>
		/// error chooses between a loader status and a furnace-off status; in both cases pump and
		/// valve outputs are cleared and the heater setpoint goes to 0.
		/// </summary>
		public override void LoaderFurnaceOff(bool error)
		{
			if(error) ChildStatus.AddStatus(Msg.Status.Error.Loader, true);
			else ChildStatus.AddStatus(Msg.Status.Error.FurnaceOff, true);
			PelbenorCom.SetOut(0, _pumpOut + _valveOut);
			Heater.Setpoint = 0;
		}
	}
}
