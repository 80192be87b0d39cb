/*
 * Runs an instrument that measures two signal channels and reports a hydrogen ('H') result, from
 * hardware control through to stored, displayed and reported results. AnalysisStart waits for a
 * stable baseline and samples ADC readings into a serialized BLOB, then hands it to ResultAdd.
 * UpdateRow expands each stored BLOB into the columns that DataInit defines by name. GetBLOB,
 * CurrentChanged, GetReportItem and LimsExport read those stored BLOBs back. When gas saving is
 * on, Com_ComEvent and EnableFlow share _flowTime and _noPressure to shut the gas outputs after
 * idle flow or low pressure and to reopen them afterwards.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;
using static Pelbenor.Msg;

namespace Pelbenor
{
	public class H500: DeviceBase
	{
		/// <summary>
		/// Instrument settings edited as properties; every setter calls OnChanged. AnalysisStart
		/// works on a Clone of this object rather than on the live instance.
		/// </summary>
		public class Config: ConfigBase, Common.IGasCalibration, Common.IDevice
		{
			private bool _analysisStartBeep = true;
			[Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Default(true)]
			public bool AnalysisStartBeep { get { return _analysisStartBeep; } set { _analysisStartBeep = value; OnChanged(); } }

			private bool _analysisStopBeep = true;
			[Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Default(true)]
			public bool AnalysisStopBeep { get { return _analysisStopBeep; } set { _analysisStopBeep = value; OnChanged(); } }

			private double _deviceIRTMin = 45;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(45.0)]
			public double DeviceIRTMin { get { return _deviceIRTMin; } set { _deviceIRTMin = value; OnChanged(); } }

			private double _deviceIRTMax = 60;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(60.0)]
			public double DeviceIRTMax { get { return _deviceIRTMax; } set { _deviceIRTMax = value; OnChanged(); } }

			private double _deviceNormalFlow = 15;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(15.0)]
			public double DeviceNormalFlow { get { return _deviceNormalFlow; } set { _deviceNormalFlow = value; OnChanged(); } }

			private double _devicePumpValveK = 5.4545;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(5.4545)]
			public double DevicePumpValveK { get { return _devicePumpValveK; } set { _devicePumpValveK = value; OnChanged(); } }

			private double _devicePumpValveB = 0;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(0.0)]
			public double DevicePumpValveB { get { return _devicePumpValveB; } set { _devicePumpValveB = value; OnChanged(); } }

			private double _devicePumpValveMin = 6;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(6.0)]
			public double DevicePumpValveMin { get { return _devicePumpValveMin; } set { _devicePumpValveMin = value; OnChanged(); } }

			private double _devicePumpValveMax = 18;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(18.0)]
			public double DevicePumpValveMax { get { return _devicePumpValveMax; } set { _devicePumpValveMax = value; OnChanged(); } }

			private bool _beepWav = true;
			[Category("Misc"), TypeConverter(typeof(ConverterBoolWav)), Default(true)]
			public bool BeepWav { get { return _beepWav; } set { _beepWav = value; OnChanged(); } }

			/// <summary>
			/// GasT1 and GasT2 are consumed by AnalysisStart as counts of two 500 ms sleeps each.
			/// For example, the default GasT1 of 5 gives 10 sleeps, or 5 s of the first calibration
			/// phase.
			/// </summary>
			private int _gasT1 = 5;
			[Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Admin, Default(5)]
			public int GasT1 { get { return _gasT1; } set { _gasT1 = value; OnChanged(); } }

			private int _gasT2 = 3;
			[Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Admin, Default(3)]
			public int GasT2 { get { return _gasT2; } set { _gasT2 = value; OnChanged(); } }

			/// <summary>
			/// Registers defaults for inherited keys that have no backing field here. CreateProfile
			/// later sets TimeMin and TimeMax to the same 30 and 60.
			/// </summary>
			public Config()
			{
				SetDefault("TimeMax", 60);
				SetDefault("TimeMax1", 60);
				SetDefault("TimeMax2", 60);
				SetDefault("TimeMin", 30);
				SetDefault("TimeMin1", 30);
				SetDefault("TimeMin2", 30);
			}
		}

		/// <summary>
		/// Marked [Serializable] so BLOBBase.Deserialize can rebuild it from the "blob" column as
		/// typeof(BLOB).
		/// </summary>
		[Serializable]
		public class BLOB: BLOBBase
		{
		}

		private Config _config = null;
		/// <summary>
		/// Counts consecutive ComEvents that see output bit 32 set while no analysis is running. It
		/// is reset by EnableFlow, by a cleared bit, and at analysis start.
		/// </summary>
		private int _flowTime = 0;
		/// <summary>
		/// Remembers that low carrier pressure closed the outputs, so they are reopened exactly
		/// once when input bit 1 clears.
		/// </summary>
		private bool _noPressure;

		private void Com_ComEvent()
		{
			// All gas-saving logic is skipped when the profile disables it; the base handler still
			// runs at the end.
			if (Profile.Instance.GasSaving)
			{
				if (!Analysis.IsRunning && _config.TimeFlow > 0)
				{
					// Valve is open
					if ((Com.DigitalOutputs & 32u) != 0)
					{
						_flowTime++;
						// With TimeFlow = 10, the 21st consecutive event with the valve open
						// exceeds 20. That event posts the GasSaving status, sends mask 36 as
						// second argument, and restarts the count.
						if (_flowTime > _config.TimeFlow * 2)
						{
							ChildStatus.AddStatus(Msg.Status.GasSaving, true);
							Com.SendDigitalOutputs(0u, 36u);
							_flowTime = 0;
						}
					}
					else
						_flowTime = 0;
				}

				// Low gas pressure
				if ((Com.DigitalInputs & 1u) != 0)
				{
					// Input bit 1 set means low pressure. Outputs in mask 40 are sent as second
					// argument only if one of them is currently on, so repeated events do not
					// resend.
					ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
					if ((Com.DigitalOutputs & 40u) != 0)
						Com.SendDigitalOutputs(0u, 40u);
					_noPressure = true;
				}
				else
				{
					ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
					// Pressure is back. Mask 44 is resent as first argument only on the
					// transition, which _noPressure marks, not on every event.
					if (_noPressure)
					{
						Com.SendDigitalOutputs(44u, 0u);
						_noPressure = false;
					}
				}
			}
			base.Com_ComEvent();
		}

		private void EnableFlow()
		{
			// Called once from Init and on every Hook.Event. It does nothing during an analysis,
			// in offline mode, or without gas saving. It reopens outputs only if pressure is fine
			// and bit 32 is not already set.
			if (Profile.Instance.GasSaving && !Analysis.IsRunning && !App.IsOfflineMode)
			{
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				_flowTime = 0;
				if (!_noPressure && (Com.DigitalOutputs & 32u) == 0)
					Com.SendDigitalOutputs(44u, 0u);
			}
		}

		protected override void UpdateRow(DataRow row)
		{
			// Derives all visible row columns from the serialized BLOB, so these column names must
			// match those created in DataInit.
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Ticks advance once per sampling pass. Integer division halves them, so 121 ticks are
			// stored as 60.
			row["time"] = blob.Ticks / 2;
			row["h"] = Common.GetResult('H', blob, false);
			row["application"] = blob.Application;
			double[][] res = Common.DecodeForCalculation(blob.Data);
			// Columns exist for every channel index up to Channel.Instance.Count. Disabled
			// channels get NaN in both their result and area cells instead of stale values.
			for (int i = 0; i < Channel.Instance.Count; i++)
				if (blob.Channels[i])
				{
					row["channel".AddIndex(i)] = blob.Results[i];
					// Area is computed from the raw decoded series with only the stored linearity
					// factor and fixed unit parameters, independent of sample weight and pressure.
					row["area".AddIndex(i)] = Factor.CalculateResult(res[i], blob.Factors[i].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
				}
				else
				{
					row["channel".AddIndex(i)] = double.NaN;
					row["area".AddIndex(i)] = double.NaN;
				}
			row["channels"] = Common.DecodeChannels(blob.Channels);
		}

		public override BLOBBase GetBLOB(DateTime id)
		{
			try
			{
				// Rows.Find returns null for an unknown id, and indexing it throws. That failure,
				// or a deserialization failure, is logged and turned into a null return, which
				// callers receive unchecked.
				return (BLOB)BLOB.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch (Exception e)
			{
				App.DumpError(e, "Can't H500.GetBLOB for id = " + id);
				return null;
			}
		}

		public override bool StartupTest()
		{
			// Config files are checked even offline. Hardware checks and the initial pressure
			// reading happen only when a device is connected.
			if (!Common.CheckConfigFiles(typeof(Config)))
				return false;
			if (!App.IsOfflineMode)
			{
				// Work in TC mode
				Com.DeviceTC = true;
				// Check cell mode
				if (!Common.StartupCheckCellMode(false))
					return false;
				// Check eeprom settings
				Common.StartupCheckEeprom(0);
				// Seeds the pressure flag from the live input, so the first ComEvent with pressure
				// present reopens the outputs.
				_noPressure = ((Com.DigitalInputs & 1u) != 0);
			}
			return true;
		}

		public override void Init(FormMain parent, bool config)
		{
			ChildComTest childComTest = new ChildComTest();
			childComTest.MdiParent = parent;

			// Linearity and MP calibration windows are created only for users above CommonUser.
			if (App.UserLevel > (int)UserType.CommonUser)
			{
				ChildLinearity childLinearity = new ChildLinearity();
				childLinearity.MdiParent = parent;
				ChildMPCalibration childMPCalibration = new ChildMPCalibration();
				childMPCalibration.MdiParent = parent;
			}

			ChildState childState = new ChildState();
			childState.MdiParent = parent;
			ChildState.ShowItems(ChildState.Item.H500, ChildState.Item.None);
			
			ChildBaseLineOld childBaseLineOld = new ChildBaseLineOld();
			childBaseLineOld.MdiParent = parent;
			ChildConfig childConfig = new ChildConfig();
			childConfig.MdiParent = parent;
			ChildGraph childGraph = new ChildGraph(10, false);
			childGraph.MdiParent = parent;

			ChildAnalysis childAnalysis = new ChildAnalysis();
			childAnalysis.MdiParent = parent;
			ChildAnalysis.ShowItems(ChildAnalysis.Item.H500, ChildAnalysis.Item.None);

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

			// Handlers are attached before the first EnableFlow call, so later Hook events keep
			// the flow logic in step.
			Com.ComEvent += Com_ComEvent;
			Hook.Event += EnableFlow;
			EnableFlow();

			base.Init(parent, true);
		}

		public override void CreateProfile()
		{
			// Replaces the whole configuration with defaults. Linearity is preset only for channel
			// indices the Channel instance reports as present.
			_config = new Config();
			// Default values
			for (int n = 0; n < Channel.Instance.Count; n++)
				if (Channel.Instance.IsChannel(n))
					_config.Factors[n].Linearity = 9999999;

			_config.TimeMin = 30;
			_config.TimeMax = 60;

			Deinit();

			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		public override ConfigBase GetConfig()
		{
			// Lazily creates a default Config, so callers never receive null even before
			// CreateProfile or SetConfig.
			if (_config == null)
				_config = new Config();
			return _config;
		}

		public override void SetConfig(ConfigBase config)
		{
			// The cast requires an H500.Config; any other ConfigBase subtype throws
			// InvalidCastException before the base class sees it.
			_config = (Config)config;
			base.SetConfig(config);
		}

		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			// The ComWait paces the baseline wait and each sampling pass, and is disposed however
			// the method exits.
			using (ComWait wait = new ComWait())
			{
				// Copy config
				Config config = (Config)_config.Clone();

				// Gas T1 & T2
				if (sampleWeight == -1)
				{
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
					Com.SendDigitalOutputs(6144u, 0u);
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
					Com.SendDigitalOutputs(0u, 4096u);
					for (int i = 0; i < config.GasT2 * 2; i++)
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

				// Beep, Baseline
				ChildStatus.SetStatus(Msg.Status.Baseline, false);
				// Blocks until the baseline reports stable, checking for a stop after each wait.
				// The baseline averages read below are taken only after this point.
				while (!ChildBaseLineOld.IsStable)
				{
					wait.Wait();
					if (Analysis.IsStop)
						return false;
				}
				ChildBaseLineOld.Stop();
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				// The start beep plays only for a positive weight, so blanks (-1) and zero-weight
				// runs are silent.
				if (sampleWeight > 0 && config.AnalysisStartBeep)
					Beep.Play(false, config.BeepWav);

				// Only the initial capacities come from TimeMin1 and TimeMin2; the lists grow as
				// long as sampling continues.
				ArrayList[] data = new ArrayList[2] { new ArrayList(config.TimeMin1 * 2), new ArrayList(config.TimeMin2 * 2) };
				BLOB blob = new BLOB();
				// Start initialization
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
				Comparator comparator = new Comparator(config);

				// Builds the fixed part of the status text once. It lists channel numbers 1 to 4
				// for each true entry in blob.Channels.
				string statusExist = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n", Msg.Status.Info.SampleId, sampleId, Msg.Status.Info.SampleWeight, sampleWeight, Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");

				_flowTime = 0;

				// Analysis
				ChildStatus.SetStatus(Msg.Status.Analysis, false);
				if (sampleWeight == -1)
				{
					// On blank runs, waits one second, then sends mask 8192 as first argument and
					// 6144 as second before sampling starts.
					Thread.Sleep(1000);
					Com.SendDigitalOutputs(8192u, 6144u);
				}
				blob.Ticks = 0;
				while (true)
				{
					// A wait timeout is only logged; the pass continues with whatever the ADC
					// holds.
					if (!wait.Wait())
						App.DumpError(null, "Analysis error - timeout");
					// Terminate by gas carrier level
					if (Profile.Instance.GasSaving && (Com.DigitalInputs & 1u) != 0)
					{
						ChildStatus.SetStatus(Msg.Status.Error.Terminated, true);
						Analysis.Interrupt();
					}
					if (Analysis.IsStop)
						break;
					for (int i = 0; i < 2; i++)
						if (blob.Channels[i] && !comparator.IsStopped[i])
						{
							// Channel i reads ADC index i+2 and stores the drop below its baseline
							// average. For example, an average of 2.50 and a reading of 2.30
							// append 0.20.
							double v = blob.Averages[i] - Com.Adc[i + 2];
							data[i].Add(v);
							// The whole series is copied to blob.Data on every pass, so the graph
							// and the comparator always see all samples so far.
							blob.Data[i] = (double[])data[i].ToArray(typeof(double));
						}
					ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax);
					// The comparator decides when the run ends and, through IsStopped, when each
					// channel stops collecting samples.
					if (comparator.EndCheck(blob, config, false))
						break;
					string statusInfo = String.Format("{0}{1}: {2}/{3}", statusExist, Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
					ChildStatus.SetInfo(statusInfo);
					blob.Ticks++;
				}
				ChildStatus.SetInfo(null);

				// Blank
				if (sampleWeight == -1)
				{
					Thread.Sleep(1000);
					Com.SendDigitalOutputs(0u, 8192u);
					// The blank's weight is replaced before results are computed, so the factors
					// use BlankWeight*1000 rather than -1.
					blob.SampleWeight = config.BlankWeight * 1000;
				}

				// Result
				if (!Analysis.IsAbort)
				{
					double[][] res = Common.DecodeForCalculation(blob.Data);
					blob.Results[0] = blob.Factors[0].CalculateResult(res[0], blob.SampleWeight, blob.Pressure);
					blob.Results[1] = blob.Factors[1].CalculateResult(res[1], blob.SampleWeight, blob.Pressure);
					ResultAdd(blob);
					ChildStatus.SetResults(blob, new FormatResult(), 'H', ' ', ' ', ' ');
				}
				// Stop beep
				if (config.AnalysisStopBeep)
				{
					ChildStatus.SetStatus(Msg.Status.Beep, false);
					Beep.Play(false, config.BeepWav);
				}
			}
			return true;
		}

		public override void DataInit()
		{
			// Builds the result table schema. The id primary key and the "id ASC" sort are what
			// the DefaultView.Find calls in GetSampleDescription and GetReportItem rely on.
			_results = new DataTable();
			DataColumn id = _results.Columns.Add("id", typeof(DateTime));
			id.Caption = Column.DateTime;
			_results.PrimaryKey = new DataColumn[] { id };
			id.ExtendedProperties.Add("Formatter", new FormatId());
			DataColumn blob = _results.Columns.Add("blob", typeof(byte[]));
			// Hidden mapping keeps the raw serialized BLOB in the table without it being written
			// as a normal column.
			blob.ColumnMapping = MappingType.Hidden;
			DataColumn sample = _results.Columns.Add("sample", typeof(string));
			sample.Caption = Column.SampleId;
			sample.ExtendedProperties.Add("ColumnAdjustable", null);
			DataColumn h = _results.Columns.Add("h", typeof(double));
			h.Caption = Column.Hydrogen;
			h.ExtendedProperties.Add("ColumnAdjustable", null);
			h.ExtendedProperties.Add("Formatter", new FormatResult());
			DataColumn channels = _results.Columns.Add("channels", typeof(string));
			channels.Caption = Column.Channels;
			channels.ExtendedProperties.Add("ColumnAdjustable", null);
			DataColumn weight = _results.Columns.Add("weight", typeof(double));
			weight.Caption = Column.Weight;
			weight.ExtendedProperties.Add("ColumnAdjustable", null);
			weight.ExtendedProperties.Add("Formatter", new FormatWeight());
			DataColumn time = _results.Columns.Add("time", typeof(int));
			time.Caption = Column.Time;
			time.ExtendedProperties.Add("ColumnAdjustable", null);
			DataColumn application = _results.Columns.Add("application", typeof(string));
			application.Caption = Column.Application;
			application.ExtendedProperties.Add("ColumnAdjustable", null);

			// Channel and area columns are created per channel index, matching the names UpdateRow
			// writes.
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				DataColumn channel = _results.Columns.Add("channel".AddIndex(i), typeof(double));
				channel.Caption = Column.Channel.AddIndex(i);
				channel.ExtendedProperties.Add("ColumnAdjustable", null);
				channel.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				DataColumn area = _results.Columns.Add("area".AddIndex(i), typeof(double));
				area.Caption = Column.Area.AddIndex(i);
				area.ExtendedProperties.Add("ColumnAdjustable", null);
			}

			_results.DefaultView.Sort = string.Format("{0} ASC", "id");
		}

		public override string[] CurrentChanged(DateTime[] ids)
		{
			if (ids != null)
			{
				// The first selected id supplies the power-user details below. Every id adds up to
				// four series, so id k occupies slots 4k to 4k+3 of the graph data.
				BLOBBase ir, blob = GetBLOB(ids[0]);
				double[][] data = new double[ids.Length * 4][];
				// The graph spans the longest TimeMax among the selected results.
				int maxVisTicks = blob.TimeMax;

				for (int i = 0; i < ids.Length; i++)
				{
					ir = GetBLOB(ids[i]);
					if (ir.Data != null)
						for (int j = 0; j < ir.Data.Length; j++)
							data[i * 4 + j] = ir.Data[j];
					if (ir.TimeMax > maxVisTicks)
						maxVisTicks = ir.TimeMax;
				}

				ChildGraph.LoadGraph(data, ids, maxVisTicks);

				ArrayList list = new ArrayList();
				if (App.UserLevel > (int)UserType.CommonUser)
				{
					list.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for (int i = 0; i < 2; i++)
					{
						string str = string.Format("- {0}: ", i);
						if (!blob.Channels[i])
							str += "* ";
						if (blob.Data[i] != null)
							str += string.Format("[{0}]", blob.Data[i].Length);
						list.Add(str);
						double res = blob.Results[i];
						res = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), res, false);
						list.Add(string.Format("{0} ({1})", FormatResult.Format(res), blob.Results[i].ToString(App.NumberFormat)));
						// The second line per channel recomputes the result with the current
						// configuration's factors. Comparing it with the stored result shows how a
						// recalibration would change it.
						res = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure);
						res = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), res, false);
						list.Add(string.Format("{0} ({1})", FormatResult.Format(res), res.ToString(App.NumberFormat)));
					}
				}

				// Statistics need at least two selected results. Values of 1000 or more are
				// excluded before averaging, matching the NaN rule in GetReportItem.
				if (ids != null && ids.Length > 1)
				{
					ArrayList values = new ArrayList();
					foreach (var row in ids)
					{
						blob = GetBLOB(row);
						double res = Common.GetResult('H', blob, false);
						if (res < 1000)
							values.Add(res);
					}
					double avg = App.CalculateAverage((double[])values.ToArray(typeof(double)));
					double dev = App.CalculateDeviation((double[])values.ToArray(typeof(double)));
					if (!double.IsNaN(dev))
					{
						list.Add(null);
						list.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
						list.Add(avg.ToString("F5"));
						// The deviation is also shown relative to the average. For example, a
						// deviation of 0.00005 on an average of 0.00250 gives 2.00000 %.
						list.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev * 100 / avg));
					}
				}

				return (string[])list.ToArray(typeof(string));
			}
			else
			{
				// With no selection, the graph is cleared but keeps the configured time scale.
				ChildGraph.LoadGraph(null, null, _config.TimeMax);
				return null;
			}
		}

		public override string GetSampleDescription(DateTime id)
		{
			// DefaultView.Find returns -1 for an unknown id, and indexing the view with -1 throws.
			DataRowView resultRow = _results.DefaultView[_results.DefaultView.Find(id)];
			string str = resultRow["sample"].ToString();
			str += string.Format(" ({0})", FormatResult.Format(resultRow["h"]));
			return str;
		}

		public override ChildReport.FieldInfo[] GetReportFields()
		{
			// The field order and names here must line up with the sub-items GetReportItem builds
			// for each result.
			ArrayList fields = new ArrayList();
			ChildReport.FieldInfo info = new ChildReport.FieldInfo();
			info.Name = Column.DateTime;
			fields.Add(info);
			info = new ChildReport.FieldInfo();
			info.Name = Column.SampleId;
			fields.Add(info);
			info = new ChildReport.FieldInfo();
			info.Name = Column.Hydrogen;
			info.Statistic = true;
			fields.Add(info);
			info = new ChildReport.FieldInfo();
			info.Name = Column.Channels;
			fields.Add(info);
			info = new ChildReport.FieldInfo();
			info.Name = Column.Weight;
			fields.Add(info);
			info = new ChildReport.FieldInfo();
			info.Name = Column.Time;
			fields.Add(info);
			info = new ChildReport.FieldInfo();
			info.Name = Column.Application;
			fields.Add(info);
			for (int i = 0; i < 2; i++)
			{
				info = new ChildReport.FieldInfo();
				info.Name = Column.Channel.AddIndex(i);
				info.Statistic = true;
				info.Display = false;
				fields.Add(info);
			}
			for (int i = 0; i < 2; i++)
			{
				info = new ChildReport.FieldInfo();
				info.Name = Column.Recalculated.AddIndex(i);
				info.Statistic = true;
				info.Display = false;
				fields.Add(info);
			}
			for (int i = 0; i < 2; i++)
			{
				info = new ChildReport.FieldInfo();
				info.Name = Column.Calibration.AddIndex(i);
				info.Statistic = true;
				info.Display = false;
				fields.Add(info);
			}
			// Area fields cover up to four channel indices but only those present, the same filter
			// GetReportItem uses.
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					info = new ChildReport.FieldInfo();
					info.Name = Column.Area.AddIndex(i);
					info.Statistic = true;
					info.Display = false;
					fields.Add(info);
				}

			return (ChildReport.FieldInfo[])fields.ToArray(typeof(ChildReport.FieldInfo));
		}

		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView resultRow = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])resultRow["blob"], typeof(BLOB));
			double[][] res = Common.DecodeForCalculation(blob.Data);
			ArrayList list = new ArrayList();

			ChildReport.SubItemInfo subInfo = new ChildReport.SubItemInfo();
			subInfo.Name = Column.DateTime;
			subInfo.Text = FormatId.Format(id);
			subInfo.Value = id;
			list.Add(subInfo);

			subInfo = new ChildReport.SubItemInfo();
			subInfo.Name = Column.SampleId;
			subInfo.Text = blob.SampleID.ToString();
			list.Add(subInfo);

			subInfo = new ChildReport.SubItemInfo();
			subInfo.Name = Column.Hydrogen;
			subInfo.Value = resultRow["h"];
			subInfo.Text = FormatResult.Format(subInfo.Value);
			// Results of 1000 or more keep their formatted text, but the Value of this Statistic
			// field becomes NaN.
			if ((double)subInfo.Value >= 1000)
				subInfo.Value = double.NaN;
			list.Add(subInfo);

			subInfo = new ChildReport.SubItemInfo();
			subInfo.Name = Column.Channels;
			subInfo.Text = resultRow["channels"].ToString();
			list.Add(subInfo);

			subInfo = new ChildReport.SubItemInfo();
			subInfo.Name = Column.Weight;
			subInfo.Text = FormatWeight.Format(resultRow["weight"]);
			list.Add(subInfo);

			subInfo = new ChildReport.SubItemInfo();
			subInfo.Name = Column.Time;
			subInfo.Text = resultRow["time"].ToString();
			list.Add(subInfo);
			
			subInfo = new ChildReport.SubItemInfo();
			subInfo.Name = Column.Application;
			subInfo.Text = resultRow["application"].ToString();
			list.Add(subInfo);

			for (int i = 0; i < 2; i++)
			{
				subInfo = new ChildReport.SubItemInfo();
				subInfo.Name = Column.Channel.AddIndex(i);
				subInfo.Value = blob.Results[i];
				subInfo.Text = FormatResult.Format(subInfo.Value);
				if ((double)subInfo.Value >= 1000)
					subInfo.Value = double.NaN;
				list.Add(subInfo);
			}
			for (int i = 0; i < 2; i++)
			{
				subInfo = new ChildReport.SubItemInfo();
				subInfo.Name = Column.Recalculated.AddIndex(i);
				// Recalculated values use the current configuration's factors, while the
				// calibration entries below come from the factors saved in the BLOB.
				subInfo.Value = _config.Factors[i].CalculateResult(res[i], blob.SampleWeight, blob.Pressure);
				subInfo.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)subInfo.Value, false);
				subInfo.Text = FormatResult.Format(subInfo.Value);
				if ((double)subInfo.Value >= 1000)
					subInfo.Value = double.NaN;
				list.Add(subInfo);
			}
			for (int i = 0; i < 2; i++)
			{
				subInfo = new ChildReport.SubItemInfo();
				subInfo.Name = Column.Calibration.AddIndex(i);
				subInfo.Value = blob.Factors[i].Calibration;
				subInfo.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
				list.Add(subInfo);
			}
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					subInfo = new ChildReport.SubItemInfo();
					subInfo.Name = Column.Area.AddIndex(i);
					subInfo.Value = Factor.CalculateResult(res[i], blob.Factors[i].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
					subInfo.Text = ((double)subInfo.Value).ToString(App.NumberFormat);
					list.Add(subInfo);
				}

			ChildReport.ItemInfo item = new ChildReport.ItemInfo();
			item.Index = list.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			
			return item;
		}

		public override int GetTCChannel()
		{
			// The thermal-conductivity channel is fixed at index 0 for this instrument.
			return 0;
		}

		public override LimsData LimsExport(DateTime id)
		{
			// Only the hydrogen result is exported, taken from the stored BLOB as in UpdateRow.
			BLOBBase blob = GetBLOB(id);
			LimsData lims = new LimsData();
			double h = Common.GetResult('H', blob, false);

			lims.AddResult(LimsData.Element.h, h);
			return lims;
		}
	}
}
