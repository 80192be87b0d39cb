/*
 * Runs one model of analyzer on top of DeviceBase: it checks the device at startup, opens the
 * child windows and holds the settings class. It runs a measurement, stores each result as a
 * serialized BLOB in a results DataTable, and reads results back for the graph, reports and LIMS
 * export. AnalysisStart waits for flow and a stable baseline, then samples the ADC once per tick
 * into the BLOB until the comparator ends the run. Finished BLOBs go to ResultAdd, and UpdateRow
 * later turns each one into table columns. DataInit must build _results before any lookup by id.
 * The element columns it adds (C, H, S) follow Channel.Instance, as the row, report and export
 * methods do.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Pelbenor
{
	public class CHS501 : DeviceBase
	{
		public CHS501()
		{
		}

		#region Init

		private void PelbenorCom_StatusUpdatedUnsafe()
		{
			// Outside an analysis, an internal ADC request goes out on every 20th status counter:
			// a counter of 40 sends one, 41 does not. The baseline check runs on every update.
			if(!Analysis.IsRunning && (PelbenorCom.Counter % 20 == 0))
				PelbenorCom.SendAdcInternal();
			Common.BaselineCheck();
		}

		protected override void UpdateRow(DataRow row)
		{
			// Rebuilds the table row from the serialized BLOB, so every derived column can be
			// regenerated from the "blob" column alone.
			BLOB b = (BLOB)BLOBBase.Deserialize((Byte[])row["blob"], typeof(BLOB));
			row["sample"] = b.SampleID;
			row["weight"] = b.SampleWeight;
			// Ticks are counted twice per shown time unit; halving matches the time AnalysisStart
			// displays, so 120 ticks gives 60.
			row["time"] = b.Ticks / 2;
			// Each element column is written only when Channel.Instance has that element, matching
			// the columns DataInit created; writing a missing column would throw.
			if(Channel.Instance.IsElement('C'))
				row["c"] = Common.GetResult('C', b, false);
			if(Channel.Instance.IsElement('H'))
				row["h"] = Common.GetResult('H', b, false);
			if(Channel.Instance.IsElement('S'))
				row["s"] = Common.GetResult('S', b, false);
			row["application"] = b.Application;
			double[][] d = Common.DecodeForCalculation(b.Data);
			for(int i = 0; i < Channel.Instance.Count; i++)
			{
				if(b.Channels[i])
				{
					row["channel".AddIndex(i)] = b.Results[i];
					// The area uses the same calculation as the full result, with 1.0 passed in
					// place of sample weight and pressure, so it depends only on the curve and the
					// linearity.
					row["area".AddIndex(i)] = Factor.CalculateResult(d[i], b.Factors[i].Linearity, 1.0, 1.0);
				}
				else
				{
					// Channels not measured in this sample get NaN, so their columns stay distinct
					// from a real zero.
					row["channel".AddIndex(i)] = double.NaN;
					row["area".AddIndex(i)] = double.NaN;
				}
			}
			row["channels"] = Common.DecodeChannels(b.Channels);
		}

		public override BLOBBase GetBLOB(DateTime id)
		{
			try
			{
				// Rows.Find looks up the primary key set in DataInit and returns null for an
				// unknown id. Indexing that null throws, and the catch logs it and returns null,
				// so callers must handle a null BLOB.
				return (BLOB)BLOBBase.Deserialize((Byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch(Exception e)
			{
				App.DumpError(e, "Can't CHS501.GetBLOB for id = " + id);
				return null;
			}
		}

		/// <summary>
		/// Holds the device's settings. Each field's initial value equals its Default attribute,
		/// and every setter raises OnChanged.
		/// </summary>
		public class Config : ConfigBase, Common.IWater, Common.IDevice, Common.IH2O
		{
			#region Config

			bool _analysisStartBeep = true;
			bool _analysisStopBeep = true;

			double _sensitiveFactor = 1;

			double _deviceIRTMin = 45;
			double _deviceIRTMax = 60;
			double _deviceNormalFlow = 180;
			double _devicePumpValveK = 5.4545;
			double _devicePumpValveB = 0;
			double _devicePumpValveMin = 6;
			double _devicePumpValveMax = 18;

			bool _beepWav = true;

			UnitHEnum _unitH = UnitHEnum.H;

			public Config()
			{
				// These defaults for inherited settings are the same values CreateProfile assigns,
				// so a fresh Config and a new profile agree.
				SetDefault("NormalFlow", 2.5);
				if(Profile.Instance.NewIR)
					SetDefault("BaseLineOldDeviation", 5);
			}

			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStartBeep
			{
				get { return _analysisStartBeep; }
				set { _analysisStartBeep = value; OnChanged(); }
			}

			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStopBeep
			{
				get { return _analysisStopBeep; }
				set { _analysisStopBeep = value; OnChanged(); }
			}

			[Category("BaseLine")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(1.0)]
			public double SensitiveFactor
			{
				get { return _sensitiveFactor; }
				// Clamped to at least 1, so the hydrogen baseline in AnalysisStart is never scaled
				// down: setting 0.5 stores 1.
				set { _sensitiveFactor = value; if(_sensitiveFactor < 1) _sensitiveFactor = 1; OnChanged(); }
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(45.0)]
			public double DeviceIRTMin
			{
				get { return _deviceIRTMin; }
				set { _deviceIRTMin = value; OnChanged(); }
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(60.0)]
			public double DeviceIRTMax
			{
				get { return _deviceIRTMax; }
				set { _deviceIRTMax = value; OnChanged(); }
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(180.0)]
			public double DeviceNormalFlow
			{
				get { return _deviceNormalFlow; }
				set { _deviceNormalFlow = value; OnChanged(); }
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(5.4545)]
			public double DevicePumpValveK
			{
				get { return _devicePumpValveK; }
				set { _devicePumpValveK = value; OnChanged(); }
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			public double DevicePumpValveB
			{
				get { return _devicePumpValveB; }
				set { _devicePumpValveB = value; OnChanged(); }
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6.0)]
			public double DevicePumpValveMin
			{
				get { return _devicePumpValveMin; }
				set { _devicePumpValveMin = value; OnChanged(); }
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(18.0)]
			public double DevicePumpValveMax
			{
				get { return _devicePumpValveMax; }
				set { _devicePumpValveMax = value; OnChanged(); }
			}

			[Category("Misc")]
			[TypeConverter(typeof(ConverterBoolWav))]
			[Default(true)]
			public bool BeepWav
			{
				get { return _beepWav; }
				set { _beepWav = value; OnChanged(); }
			}

			[Category("Units")]
			[TypeConverter(typeof(ConverterEnumH))]
			[Default(UnitHEnum.H)]
			public UnitHEnum UnitH
			{
				get { return _unitH; }
				// Changing the hydrogen unit also tells the current device to refresh its units,
				// besides raising OnChanged.
				set { _unitH = value; OnChanged(); Devices.Current.ChangeUnits(); }
			}

			#endregion
		}

		public override bool StartupTest()
		{
			// A failed config file check stops startup before any device communication.
			if(!Common.CheckConfigFiles(typeof(Config), null, null))
				return false;
			if(!App.IsOfflineMode)
			{
				// Only the non-version-2 firmware is accepted; the version read is logged with an
				// error icon.
				if(PelbenorCom.IsVersion2)
				{
					FormStartup.LogMessage(String.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
					return false;
				}
				ushort exp = 0;
				// Only the low 15 bits of the stored outputs are compared with zero; the top bit
				// is masked off. 0x8000 passes unchanged, while 0x0001 is logged with the expected
				// value, reset to zero and stored back.
				if(exp != (PelbenorCom.DigitalOutputs & (ushort)0x7fff))
				{
					FormStartup.LogMessage(Msg.Startup.Eeprom, FormStartup.StateUpdateMode.None);
					FormStartup.LogMessage(String.Format("{0}, {1}", PelbenorCom.DigitalOutputs, exp), FormStartup.StateUpdateMode.None);
					PelbenorCom.DigitalOutputs = exp;
					PelbenorCom.SendStoreOutputs(exp);
				}
			}
			return true;
		}

		public override void Init(FormMain parent, bool config)
		{
			ChildComTest comTest = new ChildComTest();
			comTest.MdiParent = parent;
			// Linearity and calibration windows are created only for users above the common level.
			if(App.UserLevel > (int)UserType.CommonUser)
			{
				ChildLinearity linearity = new ChildLinearity();
				linearity.MdiParent = parent;
				ChildMPCalibration mpCalibration = new ChildMPCalibration();
				mpCalibration.MdiParent = parent;
			}
			ChildState state = new ChildState();
			state.MdiParent = parent;
			ChildState.ShowItems(ChildState.Item.CHS501, ChildState.Item.None);
			ChildBaseLineOld baseLine = new ChildBaseLineOld();
			baseLine.MdiParent = parent;
			ChildConfig configChild = new ChildConfig();
			configChild.MdiParent = parent;
			ChildGraph graph = new ChildGraph(10, false);
			graph.MdiParent = parent;
			ChildAnalysis analysis = new ChildAnalysis();
			analysis.MdiParent = parent;
			ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.None);
			ChildDataBase dataBase = new ChildDataBase();
			dataBase.MdiParent = parent;
			ChildStatus status = new ChildStatus();
			status.MdiParent = parent;
			ChildReport report = new ChildReport();
			report.MdiParent = parent;
			ChildLoader loader = new ChildLoader(false);
			loader.MdiParent = parent;
			ChildCalibrate calibrate = new ChildCalibrate();
			calibrate.MdiParent = parent;
			// The status handler is attached before base.Init runs.
			PelbenorCom.StatusUpdatedUnsafe += new Action(PelbenorCom_StatusUpdatedUnsafe);
			base.Init(parent, true);
		}

		/// <summary>
		/// Builds a fresh profile: linearity 10 for C and H channels and 30 for S, whichever
		/// channel index they sit on. Deinit and the two color resets run after the new config is
		/// in place.
		/// </summary>
		public override void CreateProfile()
		{
			_config = new Config();
			for(int i = 0; i < Channel.Instance.Count; i++)
			{
				if(Channel.Instance.Channels[i] == 'C')
					_config.Factors[i].Linearity = 10;
				if(Channel.Instance.Channels[i] == 'H')
					_config.Factors[i].Linearity = 10;
				if(Channel.Instance.Channels[i] == 'S')
					_config.Factors[i].Linearity = 30;
			}
			_config.NormalFlow = 2.5;
			if(Profile.Instance.NewIR)
				_config.BaseLineOldDeviation = 5;
			Deinit();
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		public override ConfigBase GetConfig()
		{
			// Created lazily, so callers never get null even before CreateProfile or SetConfig.
			if(_config == null)
				_config = new Config();
			return _config;
		}
		public override void SetConfig(ConfigBase config)
		{
			// The cast throws InvalidCastException for any ConfigBase that isn't this device's
			// Config.
			_config = (Config)config;
			base.SetConfig(config);
		}

		#endregion

		#region Analysis

		private Config _config = null;

		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			using(ComWait wait = new ComWait())
			{
				// The run reads its own clone of the settings rather than the shared _config.
				Config config = (Config)_config.Clone();

				ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
				// Each wait loop checks Analysis.IsStop. Stopping here returns false before any
				// BLOB exists, so nothing is saved.
				while(!ChildState.IsFlowOk)
				{
					wait.Wait();
					if(Analysis.IsStop)
						return false;
				}

				ChildStatus.SetStatus(Msg.Status.Beep, false);
				// The first beep sounds only if the baseline still has to settle; the second,
				// after it settles, sounds whenever start beeps are enabled.
				if(config.AnalysisStartBeep && !ChildBaseLineOld.IsStable)
					Beep.Play(true, config.BeepWav);

				ChildStatus.SetStatus(Msg.Status.Baseline, false);
				while(!ChildBaseLineOld.IsStable)
				{
					wait.Wait();
					if(Analysis.IsStop)
						return false;
				}
				// Baseline measurement stops before sampling, so the averages taken next stay
				// fixed for the whole run.
				ChildBaseLineOld.Stop(); // Stop measurement
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if(config.AnalysisStartBeep)
					Beep.Play(false, config.BeepWav);

				ArrayList[] data = new ArrayList[Channel.Instance.Count];
				for(int i = 0; i < Channel.Instance.Count; i++)
					data[i] = new ArrayList(config.TimeMinArray[i] * 2);

				BLOB blob = BLOB.Create();
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = config.TimeMax;
				blob.Ticks = 0;
				blob.Application = config.Name;
				blob.Pressure = ChildState.AtmosphericPressure;
				for(int i = 0; i < Channel.Instance.Count; i++)
					blob.Averages[i] = ChildBaseLineOld.Average(i);
				// Only the hydrogen baseline is scaled: an average of 100 with factor 1.2 becomes
				// 120.
				if(Channel.Instance.IsElement('H')) blob.Averages[Channel.Instance.ChannelOfElement('H')] *= config.SensitiveFactor;
				// A channel is measured only if the hardware has it and the application enables
				// it; all others stay false and skip sampling.
				if(Channel.Instance.IsChannel(0) && config.Channel1)
					blob.Channels[0] = true;
				if(Channel.Instance.IsChannel(1) && config.Channel2)
					blob.Channels[1] = true;
				if(Channel.Instance.IsChannel(2) && config.Channel3)
					blob.Channels[2] = true;
				blob.Comporator = config.ComporatorArray;
				for(int i = 0; i < Channel.Instance.Count; i++)
					blob.Factors[i] = (Factor)config.Factors[i].Clone();

				// The comparator gets the same cloned config, and its per-channel IsStopped flags
				// end sampling channel by channel.
				Comparator cmp = new Comparator(config);

				// This header is built once; each tick appends only the elapsed time to it.
				string str = String.Format("{0}: {1}\n", Msg.Status.Info.SampleId, sampleId);
				str += String.Format("{0}: {1}\n", Msg.Status.Info.SampleWeight, sampleWeight);
				str += String.Format("{0}: {1}{2}{3}{4}\n",
					Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");

				ChildStatus.SetStatus(Msg.Status.Analysis, false);

				blob.Ticks = 0;
				while(true)
				{
					// A timeout is logged but does not end the loop; only a stop request or
					// EndCheck does.
					if(!wait.Wait())
						App.DumpError(null, "Analysis error - timeout");
					if(Analysis.IsStop)
						break;
					for(int i = 0; i < Channel.Instance.Count; i++)
						if(blob.Channels[i] && !cmp.IsStopped[i])
						{
							// With the new IR flag the signal is (average − ADC) · F / (F − 8 +
							// average). Average 100, ADC 90 and F 50 give 10·50/142 ≈ 3.52.
							// Otherwise it is ADC − average, so ADC 130 over average 100 gives 30.
							double x = Profile.Instance.NewIR ? (blob.Averages[i] - PelbenorCom.Adc[i]) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) : PelbenorCom.Adc[i] - blob.Averages[i];
							data[i].Add(x);
							// The whole series is copied into the BLOB on every tick, so the graph
							// and EndCheck always see all points gathered so far.
							blob.Data[i] = (double[])data[i].ToArray(typeof(double));
						}
					ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax);

					// EndCheck breaks before Ticks is incremented, so the stored tick count is the
					// one of the last displayed step.
					if(cmp.EndCheck(blob, config, false))
						break;

					string str2 = String.Format("{0}{1}: {2}/{3}", str, Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
					ChildStatus.SetInfo(str2);
					blob.Ticks++;
				}
				ChildStatus.SetInfo(null);

				// A stop request still saves the partial run; only an abort skips the results and
				// ResultAdd.
				if(!Analysis.IsAbort)
				{
					double[][] d = Common.DecodeForCalculation(blob.Data);
					for(int i = 0; i < Channel.Instance.Count; i++)
						blob.Results[i] = blob.Factors[i].CalculateResult(d[i], blob.SampleWeight, blob.Pressure);

					ResultAdd(blob);
					ChildStatus.SetResults(blob, new FormatResult(), 'C', 'H', 'S', ' ');
				}

				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if(config.AnalysisStopBeep)
					Beep.Play(false, config.BeepWav);
			}
			// Also true after a stop or abort during sampling; only the wait phases return false.
			return true;
		}

		[Serializable]
		public class BLOB : BLOBBase, Common.IBlobXml
		{
			string _version;
			public string Version
			{
				get { return _version; }
				set { _version = value; }
			}

			public BLOB()
			{
			}

			/// <summary>
			/// Stamps the format version on new records; the bare constructor leaves Version null.
			/// </summary>
			public static BLOB Create()
			{
				BLOB b = new BLOB();
				b._version = "chs501.1.1";
				return b;
			}
		}

		#endregion

		#region Data

		public override void DataInit()
		{
			// Rebuilds the results table from scratch. The "id" column is the primary key that
			// GetBLOB's Rows.Find uses.
			_results = new DataTable();
			DataColumn dc = _results.Columns.Add("id", typeof(DateTime));
			dc.Caption = Msg.Column.DateTime;
			_results.PrimaryKey = new DataColumn[] { dc };
			dc.ExtendedProperties.Add("Formatter", new FormatId());
			dc = _results.Columns.Add("blob", typeof(byte[]));
			// The serialized BLOB is hidden from display but holds everything the other columns
			// are derived from.
			dc.ColumnMapping = MappingType.Hidden;
			dc = _results.Columns.Add("sample", typeof(string));
			dc.Caption = Msg.Column.SampleId;
			dc.ExtendedProperties.Add("ColumnAdjustable", null);
			if(Channel.Instance.IsElement('C'))
			{
				dc = _results.Columns.Add("c", typeof(double));
				dc.Caption = Msg.Column.Carbon;
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
				dc.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if(Channel.Instance.IsElement('H'))
			{
				dc = _results.Columns.Add("h", typeof(double));
				dc.Caption = Msg.Column.Hydrogen;
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
				dc.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if(Channel.Instance.IsElement('S'))
			{
				dc = _results.Columns.Add("s", typeof(double));
				dc.Caption = Msg.Column.Sulphur;
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
				dc.ExtendedProperties.Add("Formatter", new FormatResult());
			}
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
			// Channel and area columns are added for every channel index up to
			// Channel.Instance.Count, named by AddIndex as UpdateRow writes them.
			for(int i = 0; i < Channel.Instance.Count; i++)
			{
				dc = _results.Columns.Add("channel".AddIndex(i), typeof(double));
				dc.Caption = Msg.Column.Channel.AddIndex(i);
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
				dc.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			for(int i = 0; i < Channel.Instance.Count; i++)
			{
				dc = _results.Columns.Add("area".AddIndex(i), typeof(double));
				dc.Caption = Msg.Column.Area.AddIndex(i);
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
			}
			// Sorting the view by id lets GetSampleDescription and GetReportItem look rows up with
			// DefaultView.Find(id).
			_results.DefaultView.Sort = String.Format("{0} ASC", "id");
		}

		public override string[] CurrentChanged(DateTime[] ids)
		{
			// A null selection clears the graph to the configured time; otherwise the first id
			// gives the details shown.
			if(ids != null)
			{
				BLOBBase b = GetBLOB(ids[0]);
				// Four curve slots per sample: sample j's channel i goes to j·4 + i, so with two
				// ids the second sample's channel 1 lands at 5.
				double[][] d = new double[ids.Length * 4][];
				int timeMax = b.TimeMax;
				for(int j = 0; j < ids.Length; j++)
				{
					BLOBBase blob = GetBLOB(ids[j]);
					if(blob.Data != null)
						for(int i = 0; i < blob.Data.Length; i++)
							d[j * 4 + i] = blob.Data[i];
					// The graph's time axis takes the longest TimeMax among the selected samples.
					if(blob.TimeMax > timeMax)
						timeMax = blob.TimeMax;
				}
				ChildGraph.LoadGraph(d, ids, timeMax);
				ArrayList al = new ArrayList();
				if(App.UserLevel > (int)UserType.CommonUser)
				{
					al.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for(int i = 0; i < Channel.Instance.Count; i++)
					{
						String str = String.Format("- {0}: ", i);
						// In the power-user block, "* " marks a channel not measured and [n] gives
						// its point count. The stored result is listed next to a recalculation
						// with the current config, both corrected for units.
						if(!b.Channels[i])
							str += "* ";
						if(b.Data[i] != null)
							str += String.Format("[{0}]", b.Data[i].Length);
						al.Add(str);
						double x = b.Results[i];
						x = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), x, false);
						al.Add(String.Format("{0} ({1})", FormatResult.Format(x), b.Results[i].ToString(App.NumberFormat)));
						x = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(b.Data)[i], b.SampleWeight, b.Pressure);
						x = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), x, false);
						al.Add(String.Format("{0} ({1})", FormatResult.Format(x), x.ToString(App.NumberFormat)));
					}
				}

				// Statistics appear only for a multi-sample selection, and results of 1000 or more
				// are left out of the averages.
				if(ids != null && ids.Length > 1)
				{
					ArrayList alc = new ArrayList();
					ArrayList alh = new ArrayList();
					ArrayList als = new ArrayList();
					foreach(DateTime id in ids)
					{
						b = GetBLOB(id);
						double r = Common.GetResult('C', b, false);
						if(r < 1000)
							alc.Add(r);
						r = Common.GetResult('H', b, false);
						if(r < 1000)
							alh.Add(r);
						r = Common.GetResult('S', b, false);
						if(r < 1000)
							als.Add(r);
					}
					double a, s;

					a = App.CalculateAverage((double[])alc.ToArray(typeof(double)));
					s = App.CalculateDeviation((double[])alc.ToArray(typeof(double)));
					// Each element's block is added only when the deviation is a number. The
					// relative deviation is s·100/a, so a = 2 and s = 0.02 give 1 %.
					if(!Double.IsNaN(s))
					{
						al.Add(null);
						al.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
						al.Add(a.ToString("F5"));
						al.Add(String.Format("{0:F5} ({1:F5} %)", s, s * 100 / a));
					}

					a = App.CalculateAverage((double[])alh.ToArray(typeof(double)));
					s = App.CalculateDeviation((double[])alh.ToArray(typeof(double)));
					if(!Double.IsNaN(s))
					{
						al.Add(null);
						al.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
						al.Add(a.ToString("F5"));
						al.Add(String.Format("{0:F5} ({1:F5} %)", s, s * 100 / a));
					}

					a = App.CalculateAverage((double[])als.ToArray(typeof(double)));
					s = App.CalculateDeviation((double[])als.ToArray(typeof(double)));
					if(!Double.IsNaN(s))
					{
						al.Add(null);
						al.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
						al.Add(a.ToString("F5"));
						al.Add(String.Format("{0:F5} ({1:F5} %)", s, s * 100 / a));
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

		public override string GetSampleDescription(DateTime id)
		{
			// DataView.Find returns −1 for an id not in the view, and the indexer then throws, so
			// the id must exist.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string str = row["sample"].ToString();
			if(Channel.Instance.IsElement('C'))
				str += String.Format(" ({0})", FormatResult.Format(row["c"]));
			if(Channel.Instance.IsElement('H'))
				str += String.Format(" ({0})", FormatResult.Format(row["h"]));
			if(Channel.Instance.IsElement('S'))
				str += String.Format(" ({0})", FormatResult.Format(row["s"]));
			return str;
		}

		/// <summary>
		/// Field names and the order of conditions here must match the sub-items GetReportItem
		/// builds for each row.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ChildReport.FieldInfo fi;
			ArrayList fields = new ArrayList();
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.DateTime;
			fields.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.SampleId;
			fields.Add(fi);
			if(Channel.Instance.IsElement('C'))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Carbon;
				fi.Statistic = true;
				fields.Add(fi);
			}
			if(Channel.Instance.IsElement('H'))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Hydrogen;
				fi.Statistic = true;
				fields.Add(fi);
			}
			if(Channel.Instance.IsElement('S'))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Sulphur;
				fi.Statistic = true;
				fields.Add(fi);
			}
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Channels;
			fields.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Weight;
			fields.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Time;
			fields.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Application;
			fields.Add(fi);

			for(int i = 0; i < 3; i++)
				if(Channel.Instance.IsChannel(i))
				{
					fi = new ChildReport.FieldInfo();
					fi.Name = Msg.Column.Channel.AddIndex(i);
					fi.Statistic = true;
					fi.Display = false;
					fields.Add(fi);
				}

			for(int i = 0; i < 3; i++)
				if(Channel.Instance.IsChannel(i))
				{
					fi = new ChildReport.FieldInfo();
					fi.Name = Msg.Column.Recalculated.AddIndex(i);
					fi.Statistic = true;
					fi.Display = false;
					fields.Add(fi);
				}

			for(int i = 0; i < 3; i++)
				if(Channel.Instance.IsChannel(i))
				{
					fi = new ChildReport.FieldInfo();
					fi.Name = Msg.Column.Calibration.AddIndex(i);
					fi.Statistic = true;
					fi.Display = false;
					fields.Add(fi);
				}

			for(int i = 0; i < 4; i++)
				if(Channel.Instance.IsChannel(i))
				{
					fi = new ChildReport.FieldInfo();
					fi.Name = Msg.Column.Area.AddIndex(i);
					fi.Statistic = true;
					fi.Display = false;
					fields.Add(fi);
				}

			return (ChildReport.FieldInfo[])fields.ToArray(typeof(ChildReport.FieldInfo));
		}

		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			// Values come from both the table row (element columns) and the deserialized BLOB
			// (channel results, factors, curves).
			BLOB b = (BLOB)BLOBBase.Deserialize((Byte[])row["blob"], typeof(BLOB));
			double[][] d = Common.DecodeForCalculation(b.Data);

			ArrayList fields = new ArrayList();
			ChildReport.SubItemInfo si;

			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.DateTime;
			si.Text = FormatId.Format(id);
			si.Value = id;
			fields.Add(si);

			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.SampleId;
			si.Text = b.SampleID.ToString();
			fields.Add(si);

			if(Channel.Instance.IsElement('C'))
			{
				si = new ChildReport.SubItemInfo();
				si.Name = Msg.Column.Carbon;
				si.Value = row["c"];
				si.Text = FormatResult.Format(si.Value);
				// The text keeps the formatted figure, while the value turns to NaN at 1000 or
				// more.
				if((double)si.Value >= 1000)
					si.Value = double.NaN;
				fields.Add(si);
			}

			if(Channel.Instance.IsElement('H'))
			{
				si = new ChildReport.SubItemInfo();
				si.Name = Msg.Column.Hydrogen;
				si.Value = row["h"];
				si.Text = FormatResult.Format(si.Value);
				if((double)si.Value >= 1000)
					si.Value = double.NaN;
				fields.Add(si);
			}

			if(Channel.Instance.IsElement('S'))
			{
				si = new ChildReport.SubItemInfo();
				si.Name = Msg.Column.Sulphur;
				si.Value = row["s"];
				si.Text = FormatResult.Format(si.Value);
				if((double)si.Value >= 1000)
					si.Value = double.NaN;
				fields.Add(si);
			}

			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Channels;
			si.Text = row["channels"].ToString();
			fields.Add(si);

			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Weight;
			si.Text = FormatWeight.Format(row["weight"]);
			fields.Add(si);

			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Time;
			si.Text = row["time"].ToString();
			fields.Add(si);

			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Application;
			si.Text = row["application"].ToString();
			fields.Add(si);

			for(int i = 0; i < 3; i++)
				if(Channel.Instance.IsChannel(i))
				{
					si = new ChildReport.SubItemInfo();
					si.Name = Msg.Column.Channel.AddIndex(i);
					si.Value = b.Results[i];
					si.Text = FormatResult.Format(si.Value);
					// Channel and recalculated columns turn to NaN at 1000 or more, as the element
					// columns do.
					if((double)si.Value >= 1000)
						si.Value = double.NaN;
					fields.Add(si);
				}

			for(int i = 0; i < 3; i++)
				if(Channel.Instance.IsChannel(i))
				{
					si = new ChildReport.SubItemInfo();
					si.Name = Msg.Column.Recalculated.AddIndex(i);
					// Recalculated with the current config factors but the sample's stored weight
					// and pressure, then corrected for units, so it can differ from the stored
					// channel result.
					si.Value = _config.Factors[i].CalculateResult(d[i], b.SampleWeight, b.Pressure);
					si.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)si.Value, false);
					si.Text = FormatResult.Format(si.Value);
					if((double)si.Value >= 1000)
						si.Value = double.NaN;
					fields.Add(si);
				}

			for(int i = 0; i < 3; i++)
				if(Channel.Instance.IsChannel(i))
				{
					si = new ChildReport.SubItemInfo();
					si.Name = Msg.Column.Calibration.AddIndex(i);
					// The calibration listed is the one stored with the sample, not the current
					// config's.
					si.Value = b.Factors[i].Calibration;
					si.Text = b.Factors[i].Calibration.ToString(App.NumberFormat);
					fields.Add(si);
				}

			for(int i = 0; i < 4; i++)
				if(Channel.Instance.IsChannel(i))
				{
					si = new ChildReport.SubItemInfo();
					si.Name = Msg.Column.Area.AddIndex(i);
					// Area is computed as in UpdateRow, with weight and pressure set to 1.0.
					si.Value = Factor.CalculateResult(d[i], b.Factors[i].Linearity, 1.0, 1.0);
					si.Text = ((double)si.Value).ToString(App.NumberFormat);
					fields.Add(si);
				}
			ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
			ii.Index = fields.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return ii;
		}

		public override LimsData LimsExport(DateTime id)
		{
			// Each element exported also gives fixed multiples of its result: c = 0.5 yields co2 =
			// 1.832, h = 2 yields h2o = 18, and s = 1 yields so3 = 2.497 and so4 = 2.996.
			BLOBBase b = GetBLOB(id);
			LimsData ld = new LimsData();
			if(Channel.Instance.IsElement('C'))
			{
				double c = Common.GetResult('C', b, true);
				ld.AddResult(LimsData.Element.c, c);
				double co2 = c * 3.664;
				ld.AddResult(LimsData.Element.co2, co2);
			}
			if(Channel.Instance.IsElement('H'))
			{
				double h = Common.GetResult('H', b, true);
				ld.AddResult(LimsData.Element.h, h);
				double h2o = h * 9;
				ld.AddResult(LimsData.Element.h2o, h2o);
			}
			if(Channel.Instance.IsElement('S'))
			{
				double s = Common.GetResult('S', b, true);
				ld.AddResult(LimsData.Element.s, s);
				double so3 = s * 2.497;
				ld.AddResult(LimsData.Element.so3, so3);
				double so4 = s * 2.996;
				ld.AddResult(LimsData.Element.so4, so4);
			}
			return ld;
		}

		#endregion
	}
}
