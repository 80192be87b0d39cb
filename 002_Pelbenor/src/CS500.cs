/*
 * Runs analyses on an instrument whose channels map to the elements 'C' and 'S', and keeps the
 * results in a DataTable with a serialized BLOB per row. Init creates the child windows,
 * subscribes to the Com and Hook events, loads the moisture table and then calls base.Init.
 * DataInit defines the columns that UpdateRow fills from each BLOB. Every displayed, reported or
 * exported element result is divided by (100 - moisture) / 100, where moisture is looked up by the
 * row's DateTime id. The fields _flowTime and _noPressure are shared by Com_ComEvent and
 * EnableFlow to switch gas flow off after an idle period and back on after a pressure fault.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Data;

namespace Pelbenor
{
	/// <summary>
	/// Device implementation that also provides per-result moisture values through
	/// Common.IMoisture.
	/// </summary>
	public class CS500 :
		DeviceBase, Common.IMoisture
	{
		#region Moisture
		/// <summary>
		/// File name of the moisture store, combined with the profile directory when loading and
		/// saving.
		/// </summary>
		const string _moistureDB = "moisture.xml";
		/// <summary>
		/// Maps DateTime.ToBinary() of a result id to its moisture value as a boxed double.
		/// </summary>
		Hashtable _moisture = new Hashtable();
		/// <summary>
		/// Replaces the table before reading, so a missing file or a null array leaves no moisture
		/// values at all; if the file holds duplicate IDs, the last one wins.
		/// </summary>
		void LoadMoisture()
		{
			_moisture = new Hashtable();
			string file = Path.Combine(Profile.Instance.FullPath, _moistureDB);
			if (File.Exists(file))
			{
				Moisture[] array = (Moisture[])App.Deserialize(file, typeof(Moisture[]));
				if (array != null) for (int n = 0; n < array.Length; n++) _moisture[array[n].ID] = array[n].Value;
			}
		}
		/// <summary>
		/// An id with no entry returns 0, which makes the correction factor 100 / (100 - 0) = 1 and
		/// leaves results unchanged.
		/// </summary>
		public double GetMoisture(DateTime id)
		{
			object m = _moisture[id.ToBinary()];
			return (m == null) ? 0 : (double)m;
		}
		/// <summary>
		/// Stores the value, refreshes the matching result row and rewrites the whole moisture file
		/// from the table on every edit.
		/// </summary>
		public void EditMoisture(DateTime id, double value)
		{
			// This must come before UpdateRow, because UpdateRow reads the moisture back through
			// GetMoisture.
			_moisture[id.ToBinary()] = value;
			UpdateRow(_results.Rows.Find(id));
			// The array is built from the entire table, so the file always mirrors every id edited
			// so far, not only this one.
			Moisture[] m = new Moisture[_moisture.Count];
			int i = 0;
			foreach (DictionaryEntry e in _moisture) m[i++] = new Moisture((long)e.Key, (double)e.Value);
			App.Serialize(Path.Combine(Profile.Instance.FullPath, _moistureDB), m);
		}

		/// <summary>
		/// One persisted entry: ID is the DateTime binary key and Value is the moisture.
		/// </summary>
		[Serializable]
		public class Moisture
		{
			/// <summary>
			/// XmlSerializer writes ID as an attribute; that serializer also needs the public
			/// parameterless constructor below.
			/// </summary>
			[System.Xml.Serialization.XmlAttribute]
			public long ID;
			public double Value;
			public Moisture() { ID = 0; Value = 0; }
			public Moisture(long id, double value) { ID = id; Value = value; }
		}
		#endregion

		#region Data
		/// <summary>
		/// Recomputes every derived column of a result row from its BLOB and the current moisture
		/// value, so the column names here must match the ones DataInit creates.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB blob = (BLOB)BLOB.Deserialize((byte[])row["blob"], typeof(BLOB));
			// Example: with m = 20, a stored result of 0.5 becomes 0.5 * 100 / 80 = 0.625.
			double m = GetMoisture((DateTime)row["id"]);
			row["moisture"] = m;
			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Integer division halves the tick count, so 7 ticks are shown as 3.
			row["time"] = blob.Ticks / 2;
			row["application"] = blob.Application;
			// The "c" and "s" columns exist only when the element is configured, which is why the
			// same IsElement checks guard both DataInit and this code.
			if(Channel.Instance.IsElement('C')) row["c"] = Common.GetResult('C', blob, false) * 100 / (100 - m);
			if(Channel.Instance.IsElement('S')) row["s"] = Common.GetResult('S', blob, false) * 100 / (100 - m);
			// Converts the raw per-channel samples into the form the area calculation takes; it is
			// indexed by channel below.
			double[][] array = Common.DecodeForCalculation(blob.Data);
			for (int n = 0; n < Channel.Instance.Count; n++) if (blob.Channels[n])
			{
				// The channel result stored at analysis time gets only the moisture correction and
				// is not recalculated.
				row["channel".AddIndex(n)] = blob.Results[n] * 100 / (100 - m);
				// Area is computed with the linearity stored in the BLOB and constant arguments in
				// place of sample weight and pressure, then moisture-corrected.
				row["area".AddIndex(n)] = Factor.CalculateResult(array[n],
					blob.Factors[n].Linearity, 1, 1, 1, null, 0,100) * 100 / (100 - m);
			}
			else
			{
				// Channels not enabled in the BLOB get NaN instead of a number.
				row["channel".AddIndex(n)] = double.NaN;
				row["area".AddIndex(n)] = double.NaN;
			}
			row["channels"] = Common.DecodeChannels(blob.Channels);
		}
		/// <summary>
		/// Any failure, including an id with no row, is logged and yields null.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id)
		{
			try
			{
				return (BLOB)BLOB.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch (Exception e)
			{
				App.DumpError(e, "Can't CS500.GetBLOB for id = " + id);
			}
			return null;
		}
		#endregion

		#region Inits
		/// <summary>
		/// Config files are always checked; the cell-mode and EEPROM checks run only when the
		/// application is not in offline mode.
		/// </summary>
		public override bool StartupTest()
		{
			if (!Common.CheckConfigFiles(typeof(Config), null, null)) return false;
			if (!App.IsOfflineMode)
			{
				if (!Common.StartupCheckCellMode(false)) return false;
				Common.StartupCheckEeprom(12);
			}
			return true;
		}
		/// <summary>
		/// The power-user windows are created only for user levels above CommonUser.
		/// </summary>
		public override void Init(FormMain parent, bool config)
		{
			new ChildComTest().MdiParent = parent;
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
			ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.None);
			new ChildDataBase().MdiParent = parent;
			new ChildStatus().MdiParent = parent;
			new ChildReport().MdiParent = parent;
			new ChildLoader(false).MdiParent = parent;
			new ChildCalibrate().MdiParent = parent;

			// After these subscriptions every Com event runs the gas-saving and pressure logic,
			// and every Hook event re-enables flow.
			Com.ComEvent += new Action(Com_ComEvent);
			Hook.Event += new Action(EnableFlow);
			// Switches gas flow on at startup, unless a pressure fault is already recorded.
			EnableFlow();
			// Moisture is loaded before base.Init, so rows that UpdateRow fills from then on see
			// the stored values.
			LoadMoisture();
			base.Init(parent, true);
		}
		/// <summary>
		/// Builds a fresh Config with default linearity by element (10 for 'C' channels, 30 for 'S'
		/// channels), then deinitializes and resets graph colors.
		/// </summary>
		public override void CreateProfile()
		{
			_config = new Config();
			for (int ch = 0; ch < Channel.Instance.Count; ch++)
			{
				if (Channel.Instance.Channels[ch] == 'C') _config.Factors[ch].Linearity = 10;
				if (Channel.Instance.Channels[ch] == 'S') _config.Factors[ch].Linearity = 30;
			}
			// Keeps BaseLineOldDeviation in step with the default set by the Config constructor
			// for NewIR profiles.
			if (Profile.Instance.NewIR) _config.BaseLineOldDeviation = 5;
			Deinit();
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}
		public override ConfigBase GetConfig()
		{
			// Created lazily, so callers never get null even before a profile is loaded.
			if (_config == null) _config = new Config();
			return _config;
		}
		public override void SetConfig(ConfigBase config)
		{
			_config = (Config)config;
			base.SetConfig(config);
		}
		#endregion

		#region Times/flow LEVEL Digcom
		/// <summary>
		/// Counts consecutive Com events with the flow output on while no analysis runs; it is
		/// reset by EnableFlow.
		/// </summary>
		int _flowTime = 0;
		/// <summary>
		/// Set while the pressure switch reports a fault, so that flow is restored only once, after
		/// the fault clears.
		/// </summary>
		bool _noPressure = false;
		/// <summary>
		/// All gas handling is skipped when TimeFlowHidden is 0; the base handler runs in every
		/// case.
		/// </summary>
		void Com_ComEvent()
		{
			if (_config.TimeFlowHidden != 0)
			{
				if (!Analysis.IsRunning)
				{
					if ((Com.DigitalOutputs & Com.DigitalOutputFlow) != 0)
					{
						_flowTime++;
						// Example: with TimeFlowHidden = 60, the 121st consecutive idle event with
						// flow on raises GasSaving and sends the flow and bypass bits in the
						// second argument.
						if (_flowTime > _config.TimeFlowHidden * 2)
						{
							ChildStatus.AddStatus(Msg.Status.GasSaving);
							Com.SendDigitalOutputs(0, (Com.DigitalOutputFlow | Com.DigitalOutputBypass));
							_flowTime = 0;
						}
					}
					else
						_flowTime = 0;
				}
				// The pressure check runs even during an analysis, unlike the idle timer above.
				if ((Com.DigitalInputs & Com.DigitalInputPressureSwitch) != 0)
				{
					ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure);
					if ((Com.DigitalOutputs & Com.DigitalOutputFlow) != 0)
						Com.SendDigitalOutputs(0, Com.DigitalOutputFlow);
					_noPressure = true;
				}
				else
				{
					ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
					if (_noPressure)
					{
						// The flow and bypass bits are sent in the first argument only on the
						// first event after the fault clears, because _noPressure is reset here.
						Com.SendDigitalOutputs((Com.DigitalOutputFlow | Com.DigitalOutputBypass), 0);
						_noPressure = false;
					}
				}
			}
			base.Com_ComEvent();
		}
		/// <summary>
		/// Clears the gas-saving state and turns flow back on, but only when no analysis runs, no
		/// pressure fault is recorded and the flow output is off.
		/// </summary>
		void EnableFlow()
		{
			if (!Analysis.IsRunning)
			{
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				_flowTime = 0;
				if (!_noPressure && (Com.DigitalOutputs & Com.DigitalOutputFlow) == 0)
					Com.SendDigitalOutputs((Com.DigitalOutputFlow | Com.DigitalOutputBypass), 0);
			}
		}
		#endregion // Com_ComEvent
		#region Analysis
		/// <summary>
		/// The current configuration, replaced by SetConfig and CreateProfile.
		/// </summary>
		Config _config = null;
		/// <summary>
		/// Waits for flow, then for a stable baseline, then samples every enabled channel once per
		/// ComWait until a stop or the comparator's end check. It returns false only if a stop is
		/// requested during the two waiting phases.
		/// </summary>
		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			using (ComWait wait = new ComWait())
			{
				// A clone is used, so edits to the live configuration during a run do not affect
				// this analysis.
				Config config = (Config)_config.Clone();
				// Wait for FlowOk
				ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
				while (!ChildState.IsFlowOk)
				{
					wait.Wait();
					if (Analysis.IsStop) return false;
				}
				// Stabilizing - Wait for baseLine ready
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if(config.AnalysisStartBeep && !ChildBaseLineOld.IsStable)
					Beep.Play(true, config.BeepWav);
				ChildStatus.SetStatus(Msg.Status.Baseline, false);
				while (!ChildBaseLineOld.IsStable)
				{
					wait.Wait();
					if (Analysis.IsStop) return false;
				}
				ChildBaseLineOld.Stop();
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if(config.AnalysisStartBeep) Beep.Play(false, config.BeepWav); // 2 beep
				// Start point
				ArrayList[] al = new ArrayList[Channel.Instance.Count];
				for (int i = 0; i < Channel.Instance.Count; i++)
					al[i] = new ArrayList(config.TimeMinArray[2] * 2);
				BLOB blob = new BLOB();
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = config.TimeMax;
				blob.Ticks = 0;
				blob.Application = config.Name;
				blob.Pressure = ChildState.AtmosphericPressure; // atmosphericPressure in the beginning
				// Each channel's baseline average is captured once here and subtracted from every
				// later sample.
				for (int i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
				// A channel is sampled only if it exists on the instrument and is switched on in
				// the configuration.
				if (Channel.Instance.IsChannel(0) && config.Channel1) blob.Channels[0] = true;
				if (Channel.Instance.IsChannel(1) && config.Channel2) blob.Channels[1] = true;
				if (Channel.Instance.IsChannel(2) && config.Channel3) blob.Channels[2] = true;
				if (Channel.Instance.IsChannel(3) && config.Channel4) blob.Channels[3] = true;
				blob.Comporator = config.ComporatorArray;
				for (int i = 0; i < Channel.Instance.Count; i++) blob.Factors[i] = (Factor)config.Factors[i].Clone();
				// Decides per channel when sampling stops (IsStopped) and when the whole analysis
				// ends (EndCheck).
				Comparator comparator = new Comparator(config);
				string s1 = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
					Msg.Status.Info.SampleId, sampleId,Msg.Status.Info.SampleWeight, sampleWeight,Msg.Status.Info.Channels,
					blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "" );
				ChildStatus.SetStatus(Msg.Status.Analysis, false);
				blob.Ticks = 0; // Main section
				while (true)
				{
					// A timeout is only logged; the loop still goes on to the stop check and takes
					// a sample.
					if (!wait.Wait()) App.DumpError(null, "Analysis error - timeout"); // Wait for Com_EventIDC
					if (Analysis.IsStop) break; // Reqested stop
					// data acquisition
					for (int i = 0; i < Channel.Instance.Count; i++) if (blob.Channels[i] && !comparator.IsStopped[i])
					{
						// Example for NewIR with average 100, ADC 90 and factor 50: (100 - 90) *
						// 50 / (50 - 8 + 100) = 500 / 142 ≈ 3.52. Otherwise the value is simply
						// ADC minus average.
						double x = Profile.Instance.NewIR ? (blob.Averages[i] - Com.Adc[i]) *
							Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) : Com.Adc[i] - blob.Averages[i];
						al[i].Add(x);
						// Data is replaced by a new array on each tick, so the graph and the
						// comparator see every sample so far.
						blob.Data[i] = (double[])al[i].ToArray(typeof(double));
					}
					ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax);
					// The end check runs before Ticks is incremented, so the count reflects
					// completed ticks.
					if (comparator.EndCheck(blob, config, false)) break;
					string s2 = string.Format("{0}{1}: {2}/{3}", s1, Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
					ChildStatus.SetInfo(s2);
					blob.Ticks++;
				}
				ChildStatus.SetInfo(null);
				// A plain stop still computes and saves results; only an abort discards the run.
				if (!Analysis.IsAbort)
				{
					double[][] ad = Common.DecodeForCalculation(blob.Data);
					// Results use the factors copied into the BLOB, together with its weight and
					// the pressure taken at start.
					for (int i = 0; i < Channel.Instance.Count; i++) blob.Results[i] = blob.Factors[i].CalculateResult(ad[i], blob.SampleWeight, blob.Pressure);
					ResultAdd(blob); // Add to ResultDB
					ChildStatus.SetResults(blob, new FormatResult(), 'C', 'S');
				}
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if (config.AnalysisStopBeep)
					Beep.Play(false, config.BeepWav);
			}
			return true;
		}
		#endregion
		/// <summary>
		/// Builds the result table schema that UpdateRow fills and the report and description
		/// methods read.
		/// </summary>
		public override void DataInit()
		{
			_results = new DataTable();
			DataColumn column = _results.Columns.Add("id", typeof(DateTime));
			column.Caption = Msg.Column.DateTime;
			// The id primary key is what lets Rows.Find(id) locate a result.
			_results.PrimaryKey = new DataColumn[] { column };
			column.ExtendedProperties.Add("Formatter", new FormatId());
			column = _results.Columns.Add("blob", typeof(byte[]));
			// The serialized BLOB is kept in the row but hidden from display.
			column.ColumnMapping = MappingType.Hidden;
			column = _results.Columns.Add("sample", typeof(string));
			column.Caption = Msg.Column.SampleId;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			if (Channel.Instance.IsElement('C'))
			{
				column = _results.Columns.Add("c", typeof(double));
				column.Caption = Msg.Column.Carbon;
				column.ExtendedProperties.Add("ColumnAdjustable", null);
				column.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if (Channel.Instance.IsElement('S'))
			{
				column = _results.Columns.Add("s", typeof(double));
				column.Caption = Msg.Column.Sulphur;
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
			column = _results.Columns.Add("time", typeof(int));
			column.Caption = Msg.Column.Time;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			column = _results.Columns.Add("application", typeof(string));
			column.Caption = Msg.Column.Application;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				column = _results.Columns.Add("channel".AddIndex(i), typeof(double));
				column.Caption = Msg.Column.Channel.AddIndex(i);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
				column.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				column = _results.Columns.Add("area".AddIndex(i), typeof(double));
				column.Caption = Msg.Column.Area.AddIndex(i);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
			}
			column = _results.Columns.Add("moisture", typeof(double));
			column.Caption = Msg.Column.Moisture;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			column.ExtendedProperties.Add("Formatter", new FormatResult());
			// Sorting the default view by id is required for DefaultView.Find(id), which searches
			// on the sort key.
			_results.DefaultView.Sort = string.Format("{0} ASC", "id");
		}
		#region Results
		/// <summary>
		/// Graphs the selected results and returns information lines; with null ids it shows an
		/// empty graph sized to the configured TimeMax and returns null.
		/// </summary>
		public override string[] CurrentChanged(DateTime[] ids)
		{
			if (ids != null)
			{
				BLOBBase blob = GetBLOB(ids[0]);
				// Four slots are reserved per selected result, and result i's channel j goes to
				// slot i * 4 + j.
				double[][] aad = new double[ids.Length * 4][];
				int tm = blob.TimeMax;
				for (int i = 0; i < ids.Length; i++)
				{
					BLOBBase b = GetBLOB(ids[i]);
					if (b.Data != null)
					{
						for (int j = 0; j < b.Data.Length; j++)
							aad[i * 4 + j] = b.Data[j];
					}
					// The graph's time axis uses the longest TimeMax among the selected results.
					if (b.TimeMax > tm) tm = b.TimeMax;
				}
				ChildGraph.LoadGraph(aad, ids, tm, 10);
				ArrayList al = new ArrayList();
				// Power users see, for the first selection, each channel's stored result and a
				// recalculation with the current config factors, both passed through the unit
				// correction.
				if (App.UserLevel > (int)UserType.CommonUser)
				{
					al.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for (int n = 0; n < Channel.Instance.Count; n++)
					{
						string s = string.Format("- {0}: ", n);
						// An asterisk marks a channel that was not enabled in this BLOB, and the
						// bracketed number is its sample count.
						if (!blob.Channels[n]) s += "* ";
						if (blob.Data[n] != null) s += string.Format("[{0}]", blob.Data[n].Length);
						al.Add(s);
						double r = blob.Results[n];
						r = Units.ApplyCorrection(Channel.Instance.ChannelElement(n), r, false);
						al.Add(string.Format("{0} ({1})", FormatResult.Format(r), blob.Results[n].ToString(App.NumberFormat)));
						r = _config.Factors[n].CalculateResult(Common.DecodeForCalculation(blob.Data)[n],
							blob.SampleWeight, blob.Pressure) * 100 / (100 - GetMoisture(ids[0]));
						r = Units.ApplyCorrection(Channel.Instance.ChannelElement(n), r, false);
						al.Add(string.Format("{0} ({1})", FormatResult.Format(r), r.ToString(App.NumberFormat)));
					}
				}
				// Average
				if (ids != null && ids.Length > 1)
				{
					ArrayList avgc = new ArrayList();
					ArrayList avgs = new ArrayList();
					foreach (DateTime Id in ids)
					{
						blob = GetBLOB(Id);
						double drt = Common.GetResult('C', blob, false) * 100 / (100 - GetMoisture(Id));
						// Values of 1000 or more are left out of the averages; the same limit is
						// used in the report and the TOC check.
						if (drt < 1000) avgc.Add(drt);
						drt = Common.GetResult('S', blob, false) * 100 / (100 - GetMoisture(Id));
						if (drt < 1000) avgs.Add(drt);
					}
					double avg = App.CalculateAverage((double[])avgc.ToArray(typeof(double)));
					double dev = App.CalculateDeviation((double[])avgc.ToArray(typeof(double)));
					if (!double.IsNaN(dev))
					{
						al.Add(null);
						al.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
						al.Add(avg.ToString("F5"));
						// The deviation is shown both absolute and as a percentage of the average,
						// e.g. dev 0.002 on avg 0.5 gives 0.4 %.
						al.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev * 100 / avg));
					}
					avg = App.CalculateAverage((double[])avgs.ToArray(typeof(double)));
					dev = App.CalculateDeviation((double[])avgs.ToArray(typeof(double)));
					if (!double.IsNaN(dev))
					{
						al.Add(null);
						al.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
						al.Add(avg.ToString("F5"));
						al.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev * 100 / avg));
					}
				}
				// TOC
				if (ids.Length == 2 && Channel.Instance.IsElement('C'))
				{
					double dr1 = Common.GetResult('C', GetBLOB(ids[0]), false) * 100 / (100 - GetMoisture(ids[0]));
					double dr2 = Common.GetResult('C', GetBLOB(ids[1]), false) * 100 / (100 - GetMoisture(ids[1]));
					if (dr1 < 1000 && dr2 < 1000)
					{
						double tmp = Math.Abs(dr1 - dr2);
						al.Add(null);
						al.Add(Lngo.Txt("Devices.Data.Info.TOC"));
						al.Add(FormatResult.Format(tmp));
						al.Add(string.Format("({0})", tmp));
					}
				}
				return (string[])al.ToArray(typeof(string));
			}
			else
				ChildGraph.LoadGraph(null, null, _config.TimeMax);
			return null;
		}
		/// <summary>
		/// Returns the sample id followed by the formatted element results in parentheses.
		/// </summary>
		public override string GetSampleDescription(DateTime id)
		{
			DataRowView blob = _results.DefaultView[_results.DefaultView.Find(id)];
			string res = blob["sample"].ToString();
			if (Channel.Instance.IsElement('C')) res += string.Format(" ({0})", FormatResult.Format(blob["c"]));
			if (Channel.Instance.IsElement('S')) res += string.Format(" ({0})", FormatResult.Format(blob["s"]));
			return res;
		}
		#endregion
		#region Report
		/// <summary>
		/// Field order here must match the order of sub-items built by GetReportItem.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ArrayList al = new ArrayList();
			// Common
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
			// Each per-channel block covers channel indexes 0 to 3 that exist on the instrument,
			// in the same order as in GetReportItem.
			for (int n = 0; n < 4; n++) if (Channel.Instance.IsChannel(n))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Channel.AddIndex(n);
				fi.Statistic = true;
				fi.Display = false;
				al.Add(fi);
			}
			for (int n = 0; n < 4; n++) if (Channel.Instance.IsChannel(n))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Recalculated.AddIndex(n);
				fi.Statistic = true;
				fi.Display = false;
				al.Add(fi);
			}
			for (int n = 0; n < 4; n++) if (Channel.Instance.IsChannel(n))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Calibration.AddIndex(n);
				fi.Statistic = true;
				fi.Display = false;
				al.Add(fi);
			}
			for (int n = 0; n < 4; n++) if (Channel.Instance.IsChannel(n))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Area.AddIndex(n);
				fi.Statistic = true;
				fi.Display = false;
				al.Add(fi);
			}
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Moisture;
			fi.Statistic = true;
			fi.Display = false;
			al.Add(fi);
			return (ChildReport.FieldInfo[])al.ToArray(typeof(ChildReport.FieldInfo));
		}
		/// <summary>
		/// Builds one report row from the table row and its BLOB, in the same order as
		/// GetReportFields.
		/// </summary>
		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView dr = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOB.Deserialize((byte[])dr["blob"], typeof(BLOB));
			double[][] array = Common.DecodeForCalculation(blob.Data);
			ArrayList al = new ArrayList();
			// Common
			ChildReport.SubItemInfo sii = new ChildReport.SubItemInfo();
			sii.Name = Msg.Column.DateTime;
			sii.Text = FormatId.Format(id);
			sii.Value = id;
			al.Add(sii);
			sii = new ChildReport.SubItemInfo();
			sii.Name = Msg.Column.SampleId;
			sii.Text = blob.SampleID.ToString();
			al.Add(sii);
			if (Channel.Instance.IsElement('C'))
			{
				sii = new ChildReport.SubItemInfo();
				sii.Name = Msg.Column.Carbon;
				sii.Value = dr["c"];
				sii.Text = FormatResult.Format(sii.Value);
				// The formatted text is kept, but values of 1000 or more get NaN as Value.
				if ((double)sii.Value >= 1000) sii.Value = double.NaN;
				al.Add(sii);
			}
			if (Channel.Instance.IsElement('S'))
			{
				sii = new ChildReport.SubItemInfo();
				sii.Name = Msg.Column.Sulphur;
				sii.Value = dr["s"];
				sii.Text = FormatResult.Format(sii.Value);
				if ((double)sii.Value >= 1000) sii.Value = double.NaN;
				al.Add(sii);
			}
			sii = new ChildReport.SubItemInfo();
			sii.Name = Msg.Column.Channels;
			sii.Text = dr["channels"].ToString();
			al.Add(sii);
			sii = new ChildReport.SubItemInfo();
			sii.Name = Msg.Column.Weight;
			sii.Text = FormatWeight.Format(dr["weight"]);
			al.Add(sii);
			sii = new ChildReport.SubItemInfo();
			sii.Name = Msg.Column.Time;
			sii.Text = dr["time"].ToString();
			al.Add(sii);
			sii = new ChildReport.SubItemInfo();
			sii.Name = Msg.Column.Application;
			sii.Text = dr["application"].ToString();
			al.Add(sii);
			for (int n = 0; n < 4; n++) if (Channel.Instance.IsChannel(n))
			{
				sii = new ChildReport.SubItemInfo();
				sii.Name = Msg.Column.Channel.AddIndex(n);
				sii.Value = blob.Results[n];
				sii.Text = FormatResult.Format(sii.Value);
				if ((double)sii.Value >= 1000) sii.Value = double.NaN;
				al.Add(sii);
			}
			for (int n = 0; n < 4; n++) if (Channel.Instance.IsChannel(n))
			{
				sii = new ChildReport.SubItemInfo();
				sii.Name = Msg.Column.Recalculated.AddIndex(n);
				// Recalculated uses the current config factors rather than the ones stored in the
				// BLOB, applies the unit correction and no moisture correction.
				sii.Value = _config.Factors[n].CalculateResult(array[n], blob.SampleWeight, blob.Pressure);
				sii.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(n), (double)sii.Value, false);
				sii.Text = FormatResult.Format(sii.Value);
				if ((double)sii.Value >= 1000) sii.Value = double.NaN;
				al.Add(sii);
			}
			for (int n = 0; n < 4; n++) if (Channel.Instance.IsChannel(n))
			{
				sii = new ChildReport.SubItemInfo();
				sii.Name = Msg.Column.Calibration.AddIndex(n);
				sii.Value = blob.Factors[n].Calibration;
				sii.Text = blob.Factors[n].Calibration.ToString(App.NumberFormat);
				al.Add(sii);
			}
			for (int n = 0; n < 4; n++) if (Channel.Instance.IsChannel(n))
			{
				sii = new ChildReport.SubItemInfo();
				sii.Name = Msg.Column.Area.AddIndex(n);
				// Raw area, computed as in UpdateRow but without the moisture correction.
				sii.Value = Factor.CalculateResult(array[n], blob.Factors[n].Linearity, 1, 1, 1, null, 0, 100);
				sii.Text = ((double)sii.Value).ToString(App.NumberFormat);
				al.Add(sii);
			}
			sii = new ChildReport.SubItemInfo();
			sii.Name = Msg.Column.Moisture;
			sii.Value = dr["moisture"];
			sii.Text = FormatResult.Format(dr["moisture"]);
			al.Add(sii);
			// Return result
			ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
			ii.Index = al.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return ii;
		}
		#endregion
		#region Lims
		/// <summary>
		/// Exports the moisture-corrected element results, plus derived entries scaled by fixed
		/// factors (c by 3.664, s by 2.497 and 2.996).
		/// </summary>
		public override LimsData LimsExport(DateTime id)
		{
			BLOBBase blob = GetBLOB(id);
			LimsData res = new LimsData();
			double m = GetMoisture(id);
			if (Channel.Instance.IsElement('C'))
			{
				double c = Common.GetResult('C', blob, true) * 100 / (100 - m);
				res.AddResult(LimsData.Element.c, c);
				double co2 = c * 3.664;
				res.AddResult(LimsData.Element.co2, co2);
			}
			if (Channel.Instance.IsElement('S'))
			{
				double s = Common.GetResult('S', blob, true) * 100 / (100 - m);
				res.AddResult(LimsData.Element.s, s);
				double so3 = s * 2.497;
				res.AddResult(LimsData.Element.so3, so3);
				double so4 = s * 2.996;
				res.AddResult(LimsData.Element.so4, so4);
			}
			return res;
		}
		#endregion
		#region Classes
		/// <summary>
		/// Device settings; each browsable setter calls OnChanged, while the hidden TimeFlowHidden
		/// does not.
		/// </summary>
		public class Config : ConfigBase, Common.IDevice
		{
			#region Properties
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStartBeep { get { return _analysisStartBeep; } set { _analysisStartBeep = value; OnChanged(); } }
			bool _analysisStartBeep = true;
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStopBeep { get { return _analysisStopBeep; } set { _analysisStopBeep = value; OnChanged(); } }
			bool _analysisStopBeep = true;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(45.0)]
			public double DeviceIRTMin { get { return _deviceIRTMin; } set { _deviceIRTMin = value; OnChanged(); } }
			double _deviceIRTMin = 45.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(60.0)]
			public double DeviceIRTMax { get { return _deviceIRTMax; } set { _deviceIRTMax = value; OnChanged(); } }
			double _deviceIRTMax = 60.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(180.0)]
			public double DeviceNormalFlow { get { return _deviceNormalFlow; } set { _deviceNormalFlow = value; OnChanged(); } }
			double _deviceNormalFlow = 180.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(5.4545)]
			public double DevicePumpValveK { get { return _devicePumpValveK; } set { _devicePumpValveK = value; OnChanged(); } }
			double _devicePumpValveK = 5.4545;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			public double DevicePumpValveB { get { return _devicePumpValveB; } set { _devicePumpValveB = value; OnChanged(); } }
			double _devicePumpValveB = 0.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6.0)]
			public double DevicePumpValveMin { get { return _devicePumpValveMin; } set { _devicePumpValveMin = value; OnChanged(); } }
			double _devicePumpValveMin = 6.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(18.0)]
			public double DevicePumpValveMax { get { return _devicePumpValveMax; } set { _devicePumpValveMax = value; OnChanged(); } }
			double _devicePumpValveMax = 18.0;
			// Hidden
			[Browsable(false)]
			[Default(0)]
			public int TimeFlowHidden { get { return _timeFlowHidden; } set { _timeFlowHidden = value; } }
			int _timeFlowHidden = 0;
			[Category("Misc")]
			[TypeConverter(typeof(ConverterBoolWav))]
			[Default(true)]
			public bool BeepWav { get { return _beepWav; } set { _beepWav = value; OnChanged(); } }
			bool _beepWav = true;
			#endregion
			public Config()
			{
				// For NewIR profiles the BaseLineOldDeviation default becomes 5, as in
				// CreateProfile.
				if (Profile.Instance.NewIR) SetDefault("BaseLineOldDeviation", 5);
			}
		}
		/// <summary>
		/// Result payload stored in the "blob" column; the parameterless constructor is used when
		/// deserializing by type.
		/// </summary>
		[Serializable]
		public class BLOB : BLOBBase
		{
			public BLOB() { }
		}
		#endregion
	}
}
