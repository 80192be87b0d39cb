/*
 * Runs an analyser with element channels for C, H and S. Init opens the child windows and hooks a
 * periodic communication callback, and StartupTest checks configuration and hardware.
 * AnalysisStart waits for flow and a stable baseline, samples each enabled channel until the
 * comparator ends the run, then computes results and passes the record to ResultAdd. Each table
 * row keeps its serialized BLOB in a hidden column, which UpdateRow, GetBLOB, CurrentChanged,
 * GetReportItem and LimsExport decode to build columns, graphs, statistics, report items and LIMS
 * values. The private _config is shared by the profile, analysis and recalculation paths.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Pelbenor
{
	public class CHS500 : DeviceBase
	{
		/// <summary>
		/// Subscribed to Com.ComEvent in Init, so it runs on every communication cycle. When
		/// Counter is a multiple of 60 and bit 0x02 of DigitalOutputs is set, it repeats the
		/// SendDigitalOutputs(0, 0x02) call that StartupTest makes. The base handler still runs on
		/// every cycle.
		/// </summary>
		void Com_ComEvent()
		{
			if (Com.Counter % 60 == 0 && (Com.DigitalOutputs & 0x02) != 0) Com.SendDigitalOutputs(0, 0x02);
			base.Com_ComEvent();
		}

		/// <summary>
		/// Rebuilds the visible columns of a row from its hidden "blob" bytes. The element columns
		/// are written only for elements the channel setup has, matching the conditional columns
		/// DataInit creates; writing to a column that was not created would throw.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB b = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			row["sample"] = b.SampleID;
			row["weight"] = b.SampleWeight;
			// Ticks counts analysis loop passes, and the time column holds half of that, so 240
			// ticks is stored as 120, the same halving that the live status text uses.
			row["time"] = b.Ticks / 2;
			row["application"] = b.Application;
			if(Channel.Instance.IsElement('C')) row["c"] = Common.GetResult('C', b, false);
			if(Channel.Instance.IsElement('H')) row["h"] = Common.GetResult('H', b, false);
			if(Channel.Instance.IsElement('S')) row["s"] = Common.GetResult('S', b, false);
			double[][] d = Common.DecodeForCalculation(b.Data);
			// Every channel index gets a value: channels enabled in the stored run get their
			// result and raw area, and disabled ones get NaN so the cells are not left empty.
			for(int i = 0; i < Channel.Instance.Count; i++)
				if(b.Channels[i])
				{
					row[Extension.AddIndex("channel", i)] = b.Results[i];
					// Area is the integrated signal using only the channel's linearity, with
					// neutral 1.0 multipliers; GetReportItem makes the same call, so both show the
					// same area.
					row[Extension.AddIndex("area", i)] = Factor.CalculateResult(
						d[i],
						b.Factors[i].Linearity,
						1.0, 1.0, 1.0,
						null,
						0.0, 100.0);
				}
				else
				{
					row[Extension.AddIndex("channel", i)] = double.NaN;
					row[Extension.AddIndex("area", i)] = double.NaN;
				}
			row["channels"] = Common.DecodeChannels(b.Channels);
		}

		/// <summary>
		/// Looks the row up by the primary key set in DataInit. Find returns null for an unknown
		/// id, so indexing it throws; the catch logs the error and the method returns null instead
		/// of throwing.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id)
		{
			BLOB result = null;
			try
			{ // .NET0200 (removed error when updating profile)
				result = (BLOB) BLOB.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch(Exception E)
			{ // .NET0200 (removed error when updating profile)
				App.DumpError(E, "Can't CHS500.GetBLOB for id = " + id);
			}
			return result;
		}

		/// <summary>
		/// Checks run in order and the first failure returns false. In offline mode only the
		/// configuration files are checked, and no hardware call is made.
		/// </summary>
		public override bool StartupTest()
		{
			if(!Common.CheckConfigFiles(GetConfig().GetType())) return false;
			if(!App.IsOfflineMode)
			{
				if(!Common.StartupCheckCellMode(false)) return false;
				// The return value of this call is not checked, so an EEPROM result does not stop
				// startup here.
				Common.StartupCheckEeprom(14);
				Com.SendDigitalOutputs(0, 0x02);
			}
			return true;
		}

		/// <summary>
		/// Each child form stays attached through its MdiParent, so reusing the single form
		/// variable does not lose the earlier windows. Linearity and MP calibration windows are
		/// created only for users above CommonUser. The ComEvent subscription must be in place
		/// before analysis, because AnalysisStart relies on the periodic handler.
		/// </summary>
		public override void Init(FormMain parent, bool config)
		{
			Form form;
			form = new ChildComTest(); form.MdiParent = parent;
			if(App.UserLevel > (int)UserType.CommonUser) { form = new ChildLinearity(); form.MdiParent = parent; }
			if(App.UserLevel > (int)UserType.CommonUser) { form = new ChildMPCalibration(); form.MdiParent = parent; }
			form = new ChildState(); form.MdiParent = parent; ChildState.ShowItems(ChildState.Item.CHS500, ChildState.Item.None);
			form = new ChildBaseLineOld(); form.MdiParent = parent;
			form = new ChildConfig(); form.MdiParent = parent;
			form = new ChildGraph(10, false); form.MdiParent = parent;
			form = new ChildAnalysis(); form.MdiParent = parent; ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.None);
			form = new ChildDataBase(); form.MdiParent = parent;
			form = new ChildStatus(); form.MdiParent = parent;
			form = new ChildReport(); form.MdiParent = parent;
			form = new ChildLoader(false); form.MdiParent = parent;
			form = new ChildCalibrate(); form.MdiParent = parent;
			Com.ComEvent += new Action(Com_ComEvent);
			base.Init(parent, true);
		}

		/// <summary>
		/// Replaces the whole configuration with defaults, then sets linearity for each channel by
		/// the element it measures (C and H get 10, S gets 30). Channels with other elements keep
		/// the Config default.
		/// </summary>
		public override void CreateProfile()
		{
			_config = new Config();
			for (int channel = 0; channel < Channel.Instance.Count; channel++)
			{
				if (Channel.Instance.Channels[channel] == 'C') { _config.Factors[channel].Linearity = 10; }
				if (Channel.Instance.Channels[channel] == 'H') { _config.Factors[channel].Linearity = 10; }
				if (Channel.Instance.Channels[channel] == 'S') { _config.Factors[channel].Linearity = 30; }
			}
			// .CHN 1.4.10 (changed flow for CHNS SIMULATE 2.12 g)
			_config.NormalFlow = 2.5;
			if(Profile.Instance.NewIR) _config.BaseLineOldDeviation = 5;
			// After the new profile is built, the device is deinitialized and the graph and
			// baseline colours are reset.
			Deinit();
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		/// <summary>
		/// Creates the configuration on first access, so callers always get an object even before a
		/// profile exists.
		/// </summary>
		public override ConfigBase GetConfig()
		{
			// .NET0200 (removed error when updating profile)
			if(_config == null) _config = new Config();
			return _config;
		}

		/// <summary>
		/// The cast requires a CHS500.Config; any other ConfigBase throws InvalidCastException
		/// before the base class sees it.
		/// </summary>
		public override void SetConfig(ConfigBase config)
		{
			_config = (Config)config;
			base.SetConfig(config);
		}

		/// <summary>
		/// Returns false only if a stop is requested while waiting for flow or baseline. A stop
		/// during sampling breaks the loop but still returns true, and results are stored unless
		/// the run was aborted. The configuration is cloned first, so edits made during the run do
		/// not change its parameters.
		/// </summary>
		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			using(ComWait com = new ComWait())
			{
				Config config = (Config)_config.Clone();
				ChildStatus.SetStatus(Msg.Status.Error.Flow, true); // .NET0514 (added status message)
				// Polls once per com.Wait() until the flow state reports OK, and checks the stop
				// flag on each pass so the user can leave the wait.
				while(!ChildState.IsFlowOk)
				{
					com.Wait();
					if(Analysis.IsStop) return false;
				}
				ChildStatus.SetStatus(Msg.Status.Beep, false); // .NET0514 (added status message)
				// The start beep sounds here only if the wait for the baseline is about to begin;
				// otherwise only the second beep plays.
				if(config.AnalysisStartBeep && !ChildBaseLineOld.IsStable) Beep.Play(true, config.BeepWav); // .NET0174 (when BaseLine is stable there is no need to play this beep)
				ChildStatus.SetStatus(Msg.Status.Baseline, false); // .NET0514 (added status message)
				while(!ChildBaseLineOld.IsStable)
				{
					com.Wait();
					if(Analysis.IsStop) return false;
				}
				// The baseline is stopped once it is stable, and its averages are read below as
				// the zero level of each channel.
				ChildBaseLineOld.Stop();
				ChildStatus.SetStatus(Msg.Status.Beep, false); // .NET0514 (added status message)
				if(config.AnalysisStartBeep) Beep.Play(false, config.BeepWav);
				ArrayList[] data = new ArrayList[Channel.Instance.Count];
				// Capacity is only a size hint: TimeMinArray 90 gives room for 180 points before
				// the list grows.
				for(int i = 0; i < Channel.Instance.Count; i++) data[i] = new ArrayList(config.TimeMinArray[i] * 2); // TimeMin easspecially for CHNS were changed from seconds to minutes [.NET0042]
				BLOB blob = new BLOB();
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = config.TimeMax;
				blob.Ticks = 0;
				blob.Application = config.Name;
				blob.Pressure = ChildState.AtmosphericPressure;
				for(int i = 0; i < Channel.Instance.Count; i++)  blob.Averages[i] = ChildBaseLineOld.Average(i);
				// The hydrogen zero level is scaled by SensitiveFactor, which the setter keeps at
				// 1 or more, so the H baseline can only stay the same or grow.
				if(Channel.Instance.IsElement('H')) blob.Averages[Channel.Instance.ChannelOfElement('H')] *= config.SensitiveFactor;
				// A channel is sampled only when it exists in the channel setup and its config
				// switch is on. Only the first three channels can be enabled here; the fourth flag
				// is read for the info text only.
				if(Channel.Instance.IsChannel(0) && config.Channel1) blob.Channels[0] = true;
				if(Channel.Instance.IsChannel(1) && config.Channel2) blob.Channels[1] = true;
				if(Channel.Instance.IsChannel(2) && config.Channel3) blob.Channels[2] = true;
				blob.Comporator = config.ComporatorArray;
				for(int i = 0; i < Channel.Instance.Count; i++) blob.Factors[i] = (Factor)config.Factors[i].Clone();
				Comparator comparator = new Comparator(config);
				string info = (Msg.Status.Info.SampleId + ": " + sampleId + "\n" +
					Msg.Status.Info.SampleWeight + ": " + sampleWeight + "\n" +
					Msg.Status.Info.Channels + ": " + (blob.Channels[0] ? "1" : "") + (blob.Channels[1] ? "2" : "") + (blob.Channels[2] ? "3" : "") + (blob.Channels[3] ? "4" : "") + "\n");
				ChildStatus.SetStatus(Msg.Status.Analysis, false); // .NET0514 (added status message)
				blob.Ticks = 0;
				while(true)
				{
					// A timeout is logged but does not end the run; the loop goes on to the stop
					// and end checks.
					if(!com.Wait()) App.DumpError(null, "Analysis error - timeout");
					if(Analysis.IsStop) { break; }
					for(int i = 0; i < Channel.Instance.Count; i++) if(blob.Channels[i] && !comparator.IsStopped[i])
					{
						// Without NewIR the value is the ADC reading minus the baseline, e.g. 1200
						// - 1000 = 200. With NewIR it is (average - adc) * F / (F - 8 + average);
						// with average 1000, adc 900 and F 100 that is 100 * 100 / 1092, about
						// 9.16. Channels the comparator has stopped get no more points.
						double value = Profile.Instance.NewIR ? (blob.Averages[i] - Com.Adc[i]) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) : Com.Adc[i] - blob.Averages[i];
						data[i].Add(value);
						// The array copy is rebuilt on every pass so the graph and the comparator
						// always see all points up to now.
						blob.Data[i] = (double[])data[i].ToArray(typeof(double));
					}

					ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, null);
					// Ticks is incremented only after the end check, so a run that ends on its
					// first pass keeps Ticks at 0.
					if(comparator.EndCheck(blob, config, false)) { break; }

					string infoAll = info + Msg.Status.Info.Time + ": " + (blob.Ticks / 2) + "/" + blob.TimeMax;
					ChildStatus.SetInfo(infoAll);
					blob.Ticks++;
				}
				ChildStatus.SetInfo(null);
				// Results are computed from the decoded data with the factors copied into the blob
				// at start, so later config changes do not alter this record.
				if(!Analysis.IsAbort)
				{
					double[][] decoded = Common.DecodeForCalculation(blob.Data);
					for(int i = 0; i < Channel.Instance.Count; i++) blob.Results[i] = blob.Factors[i].CalculateResult(decoded[i], blob.SampleWeight, blob.Pressure);
					ResultAdd(blob);
					ChildStatus.SetResults(blob, new FormatResult(), 'C', 'H', 'S', ' '); 
				}
				ChildStatus.SetStatus(Msg.Status.Beep, false); // .NET0514 (added status message)
				if(config.AnalysisStopBeep) Beep.Play(false, config.BeepWav);
			}
			return true;
		}

		/// <summary>
		/// The id column is the primary key for Rows.Find in GetBLOB, and the default view is
		/// sorted by id so that DefaultView.Find(id) in GetSampleDescription and GetReportItem
		/// searches on that column.
		/// </summary>
		public override void DataInit()
		{
			// Create table object
			_results = new DataTable();
			// Create Id column and set as primary key
			DataColumn id = _results.Columns.Add("id", typeof(DateTime));
			id.Caption = Msg.Column.DateTime;
			_results.PrimaryKey = new DataColumn[] { id };
			// Set column formating
			id.ExtendedProperties.Add("Formatter", new FormatId());
			// Create other columns
			DataColumn blob = _results.Columns.Add("blob", typeof(byte[]));
			blob.ColumnMapping = MappingType.Hidden;
			DataColumn sample = _results.Columns.Add("sample", typeof(string));
			sample.Caption = Msg.Column.SampleId;
			sample.ExtendedProperties.Add("ColumnAdjustable", null);
			// The C, H and S columns exist only for elements in the channel setup; UpdateRow and
			// GetSampleDescription test the same conditions before using them.
			if(Channel.Instance.IsElement('C'))
			{
				DataColumn c = _results.Columns.Add("c", typeof(double));
				c.Caption = Msg.Column.Carbon;
				c.ExtendedProperties.Add("ColumnAdjustable", null);  
				c.ExtendedProperties.Add("Formatter", new FormatResult());   
			}
			if(Channel.Instance.IsElement('H'))
			{
				DataColumn h = _results.Columns.Add("h", typeof(double));
				h.Caption = Msg.Column.Hydrogen;
				h.ExtendedProperties.Add("ColumnAdjustable", null);  
				h.ExtendedProperties.Add("Formatter", new FormatResult());   
			}
			if(Channel.Instance.IsElement('S'))
			{
				DataColumn s = _results.Columns.Add("s", typeof(double));
				s.Caption = Msg.Column.Sulphur;
				s.ExtendedProperties.Add("ColumnAdjustable", null);  
				s.ExtendedProperties.Add("Formatter", new FormatResult());   
			}
			DataColumn channels = _results.Columns.Add("channels", typeof(string));
			channels.Caption = Msg.Column.Channels;
			channels.ExtendedProperties.Add("ColumnAdjustable", null);

			DataColumn weight = _results.Columns.Add("weight", typeof(double));
			weight.Caption = Msg.Column.Weight;
			weight.ExtendedProperties.Add("ColumnAdjustable", null);  
			weight.ExtendedProperties.Add("Formatter", new FormatWeight());   
			DataColumn time = _results.Columns.Add("time", typeof(int));
			time.Caption = Msg.Column.Time;
			time.ExtendedProperties.Add("ColumnAdjustable", null);  
			DataColumn application = _results.Columns.Add("application", typeof(string));
			application.Caption = Msg.Column.Application;
			application.ExtendedProperties.Add("ColumnAdjustable", null);

			// Column names come from Extension.AddIndex and must match the names UpdateRow writes
			// for each channel index.
			for(int i = 0; i < Channel.Instance.Count; i++)
			{
				DataColumn data = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
				data.Caption = Extension.AddIndex(Msg.Column.Channel, i);
				data.ExtendedProperties.Add("ColumnAdjustable", null);  
				data.ExtendedProperties.Add("Formatter", new FormatResult());   
			}
			for(int i = 0; i < Channel.Instance.Count; i++)
			{
				DataColumn data = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
				data.Caption = Extension.AddIndex(Msg.Column.Area, i);
				data.ExtendedProperties.Add("ColumnAdjustable", null);  
			}
			// Create view
			_results.DefaultView.Sort = string.Format("{0} ASC", id.ColumnName);
		}

		/// <summary>
		/// For a null selection, clears the graph using the configured TimeMax and returns null.
		/// Otherwise it graphs the selected runs and returns info lines, where a null entry marks a
		/// blank separator.
		/// </summary>
		public override string[] CurrentChanged(DateTime[] ids)
		{
			if(ids != null)
			{
				BLOB blob = (BLOB)GetBLOB(ids[0]);
				// Each sample gets four graph slots, so sample d, channel i goes to slot d * 4 +
				// i; with two samples there are 8 slots and the second sample's channel 1 is slot
				// 5. Samples without data leave their slots null.
				double[][] data = new double[ids.Length * 4][];
				int timeMax = blob.TimeMax;
				for(int d = 0; d < ids.Length; d++)
				{ // .NET0238 (information added)
					BLOB b = (BLOB)GetBLOB(ids[d]);
					if(b.Data != null)
					{
						for(int i = 0; i < b.Data.Length; i++) 
						{ // .CHN 1.4.1 (showing instances with no data)
							data[d * 4 + i] = b.Data[i];
						}
					} 
					// The graph width is the longest TimeMax of all selected runs.
					if(b.TimeMax > timeMax) timeMax = b.TimeMax;
				}
				ChildGraph.LoadGraph(data, ids, timeMax, 10, null);

				ArrayList info = new ArrayList();
				// Details for users above CommonUser describe only the first selected run. Each
				// channel shows its stored result and a result recalculated with the current
				// configuration factors, both unit-corrected. A '*' marks a channel that was not
				// enabled in that run.
				if(App.UserLevel > (int)UserType.CommonUser)
				{
					info.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for(int i = 0; i < Channel.Instance.Count; i++)
					{
						string text = string.Format("- {0}: ", i);
						if(!blob.Channels[i]) text += "* ";
						if(blob.Data[i] != null)  text += string.Format("[{0}]", blob.Data[i].Length);
						info.Add(text);
						double LimitedValue = blob.Results[i];
						LimitedValue = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), LimitedValue, false);
						info.Add(string.Format("{0} ({1})", FormatResult.Format(LimitedValue), blob.Results[i].ToString(App.NumberFormat)));
						LimitedValue = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure);
						LimitedValue = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), LimitedValue, false);
						info.Add(string.Format("{0} ({1})", FormatResult.Format(LimitedValue), LimitedValue.ToString(App.NumberFormat)));
					}
				}
				// Add information
				if(ids != null && ids.Length > 1)
				{
					ArrayList carbon = new ArrayList();
					ArrayList hydrogen = new ArrayList();
					ArrayList sulphur = new ArrayList();
					// Results of 1000 or more are left out of the statistics, the same threshold
					// GetReportItem uses to set values to NaN.
					foreach(DateTime id in ids)
					{
						blob = (BLOB)GetBLOB(id);
						double temp = Common.GetResult('C', blob, false);
						if(temp < 1000) carbon.Add(temp);
						temp = Common.GetResult('H', blob, false);
						if(temp < 1000) hydrogen.Add(temp);
						temp = Common.GetResult('S', blob, false);
						if(temp < 1000) sulphur.Add(temp);
					}
					// Carbon
					double xAvg = App.CalculateAverage((double[])carbon.ToArray(typeof(double)));
					double xDev = App.CalculateDeviation((double[])carbon.ToArray(typeof(double)));
					// A section is added only when the deviation is a number. The relative
					// deviation is shown in percent, e.g. a deviation of 0.02 on an average of 4
					// gives 0.5 %.
					if(!double.IsNaN(xDev))
					{ 
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
						info.Add(xAvg.ToString("F5"));
						info.Add(string.Format("{0:F5} ({1:F5} %)", xDev, xDev * 100 / xAvg));
					}
					// Hydrogen
					xAvg = App.CalculateAverage((double[])hydrogen.ToArray(typeof(double)));
					xDev = App.CalculateDeviation((double[])hydrogen.ToArray(typeof(double)));
					if(!double.IsNaN(xDev))
					{
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
						info.Add(xAvg.ToString("F5"));
						info.Add(string.Format("{0:F5} ({1:F5} %)", xDev, xDev * 100 / xAvg));
					}
					// Sulphur
					xAvg = App.CalculateAverage((double[])sulphur.ToArray(typeof(double)));
					xDev = App.CalculateDeviation((double[])sulphur.ToArray(typeof(double)));
					if(!double.IsNaN(xDev))
					{
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
						info.Add(xAvg.ToString("F5"));
						info.Add(string.Format("{0:F5} ({1:F5} %)", xDev, xDev * 100 / xAvg));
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
			// Relies on the default view sorted by id. The text is the sample id followed by each
			// available element result in parentheses, e.g. "S1 (12.3) (4.5)".
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string text = row["sample"].ToString();
			if(Channel.Instance.IsElement('C')) text += string.Format(" ({0})", FormatResult.Format(row["c"]));
			if(Channel.Instance.IsElement('H')) text += string.Format(" ({0})", FormatResult.Format(row["h"]));
			if(Channel.Instance.IsElement('S')) text += string.Format(" ({0})", FormatResult.Format(row["s"]));
			return text;
		}

		/// <summary>
		/// The field list must match GetReportItem in names and order. Channel, recalculated and
		/// calibration fields are checked for indices 0 to 2 and area fields for 0 to 3, the same
		/// ranges GetReportItem uses.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{ // Report generator // .CHNS
			ArrayList fields = new ArrayList();
			// Sample identification
			ChildReport.FieldInfo field = new ChildReport.FieldInfo(); field.Name = Msg.Column.DateTime;
			fields.Add(field);
			field = new ChildReport.FieldInfo(); field.Name = Msg.Column.SampleId;
			fields.Add(field);
			if(Channel.Instance.IsElement('C'))
			{
				field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Carbon; field.Statistic = true;
				fields.Add(field);
			}
			if(Channel.Instance.IsElement('H'))
			{
				field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Hydrogen; field.Statistic = true;
				fields.Add(field);
			}
			if(Channel.Instance.IsElement('S'))
			{
				field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Sulphur; field.Statistic = true;
				fields.Add(field);
			}
			field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Channels;
			fields.Add(field);
			field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Weight;
			fields.Add(field);
			field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Time;
			fields.Add(field);
			field = new ChildReport.FieldInfo(); field.Name = Msg.Column.Application;
			fields.Add(field);
			for(int i = 0; i < 3; i++ ) if(Channel.Instance.IsChannel(i))
			{
				field = new ChildReport.FieldInfo(); field.Name = Extension.AddIndex(Msg.Column.Channel, i); field.Statistic = true; field.Display = false;
				fields.Add(field);
			}
			for(int i = 0; i < 3; i++ ) if(Channel.Instance.IsChannel(i))
			{
				field = new ChildReport.FieldInfo(); field.Name = Extension.AddIndex(Msg.Column.Recalculated, i); field.Statistic = true; field.Display = false;
				fields.Add(field);
			}
			for(int i = 0; i < 3; i++ ) if(Channel.Instance.IsChannel(i))
			{
				field = new ChildReport.FieldInfo(); field.Name = Extension.AddIndex(Msg.Column.Calibration, i); field.Statistic = true; field.Display = false;
				fields.Add(field);
			}
			for(int i = 0; i < 4; i++ ) if(Channel.Instance.IsChannel(i))
			{
				field = new ChildReport.FieldInfo(); field.Name = Extension.AddIndex(Msg.Column.Area, i); field.Statistic = true; field.Display = false;
				fields.Add(field);
			}
			return (ChildReport.FieldInfo[])fields.ToArray(typeof(ChildReport.FieldInfo));
		}

		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOB.Deserialize((byte[])row["blob"], typeof(BLOB));
			double[][] coefOutputs = Common.DecodeForCalculation(blob.Data);
			ArrayList index = new ArrayList();
			ChildReport.SubItemInfo subItem;
			subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.DateTime; subItem.Text = FormatId.Format(id); subItem.Value = id;
			index.Add(subItem);
			subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.SampleId; subItem.Text = blob.SampleID.ToString();
			index.Add(subItem);
			if(Channel.Instance.IsElement('C'))
			{
				subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Carbon; subItem.Value = row["c"];
				subItem.Text = FormatResult.Format(subItem.Value);
				// The display text keeps the formatted value, but values of 1000 or more become
				// NaN as the statistic value.
				if((double)subItem.Value >= 1000) subItem.Value = double.NaN;
				index.Add(subItem);
			}
			if(Channel.Instance.IsElement('H'))
			{
				subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Hydrogen; subItem.Value = row["h"];
				subItem.Text = FormatResult.Format(subItem.Value);
				if((double)subItem.Value >= 1000) subItem.Value = double.NaN;
				index.Add(subItem);
			}
			if(Channel.Instance.IsElement('S'))
			{
				subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Sulphur; subItem.Value = row["s"];
				subItem.Text = FormatResult.Format(subItem.Value);
				if((double)subItem.Value >= 1000) subItem.Value = double.NaN;
				index.Add(subItem);
			}
			subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Channels; subItem.Text = row["channels"].ToString();
			index.Add(subItem);
			subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Weight; subItem.Text = FormatWeight.Format(row["weight"]);
			index.Add(subItem);
			subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Time; subItem.Text = row["time"].ToString();
			index.Add(subItem);
			subItem = new ChildReport.SubItemInfo(); subItem.Name = Msg.Column.Application; subItem.Text = row["application"].ToString();
			index.Add(subItem);
			for(int i = 0; i < 3; i++ ) if(Channel.Instance.IsChannel(i))
			{
				subItem = new ChildReport.SubItemInfo(); subItem.Name = Extension.AddIndex(Msg.Column.Channel, i);
				subItem.Value = blob.Results[i];
				subItem.Text = FormatResult.Format(subItem.Value);
				if((double)subItem.Value >= 1000) subItem.Value = double.NaN;
				index.Add(subItem);
			}
			for(int i = 0; i < 3; i++ ) if(Channel.Instance.IsChannel(i))
			{
				// Recalculated uses the current configuration factors with the stored data, weight
				// and pressure; Calibration shows the factors stored with the run. Comparing the
				// two shows how later calibration changes would shift this result.
				subItem = new ChildReport.SubItemInfo(); subItem.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
				subItem.Value = _config.Factors[i].CalculateResult(coefOutputs[i], blob.SampleWeight, blob.Pressure);
				subItem.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)subItem.Value, false);
				subItem.Text = FormatResult.Format(subItem.Value);
				if((double)subItem.Value >= 1000) subItem.Value = double.NaN;
				index.Add(subItem);
			}
			for(int i = 0; i < 3; i++ ) if(Channel.Instance.IsChannel(i))
			{
				subItem = new ChildReport.SubItemInfo(); subItem.Name = Extension.AddIndex(Msg.Column.Calibration, i);
				subItem.Value = blob.Factors[i].Calibration;
				subItem.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
				index.Add(subItem);
			}
			for(int i = 0; i < 4; i++ ) if(Channel.Instance.IsChannel(i))
			{
				subItem = new ChildReport.SubItemInfo(); subItem.Name = Extension.AddIndex(Msg.Column.Area, i);
				subItem.Value = Factor.CalculateResult(
					coefOutputs[i],
					blob.Factors[i].Linearity,
					1.0, 1.0, 1.0,
					null,
					0.0, 100.0);  
				subItem.Text = ((double)subItem.Value).ToString(App.NumberFormat);
				index.Add(subItem);
			}
			ChildReport.ItemInfo item = new ChildReport.ItemInfo();
			item.Index = (ChildReport.SubItemInfo[])index.ToArray(typeof(ChildReport.SubItemInfo));
			return item;
		}

		/// <summary>
		/// Uses GetResult with true, unlike the table and report paths, which pass false. Oxide
		/// values are derived by fixed multipliers, e.g. C 10 gives CO2 36.64 and H 2 gives H2O 18.
		/// </summary>
		public override LimsData LimsExport(DateTime id)
		{ // .MAIN 1.4.0 [.CHN 1.4.13]
			BLOBBase blob = GetBLOB(id);
			LimsData limsData = new LimsData();
			if(Channel.Instance.IsElement('C'))
			{
				double result = Common.GetResult('C', blob, true);
				limsData.AddResult(LimsData.Element.c, result);
				double co2 = result * 3.664; // 44.0095 / 12
				limsData.AddResult(LimsData.Element.co2, co2);
			}
			if(Channel.Instance.IsElement('H'))
			{
				double result = Common.GetResult('H', blob, true);
				limsData.AddResult(LimsData.Element.h, result);
				double h2o = result * 9; // 18.01528 / 2
				limsData.AddResult(LimsData.Element.h2o, h2o);
			}
			if(Channel.Instance.IsElement('S'))
			{
				double result = Common.GetResult('S', blob, true);
				limsData.AddResult(LimsData.Element.s, result);
				double so3 = result * 2.497; // 80.0642 / 32.066
				limsData.AddResult(LimsData.Element.so3, so3);
				double so4 = result * 2.996; // 96.0657 / 32.066
				limsData.AddResult(LimsData.Element.so4, so4);
			}
			return limsData;
		}

		/// <summary>
		/// Null until GetConfig, CreateProfile or SetConfig assigns it. CurrentChanged and
		/// GetReportItem recalculate with its factors, and AnalysisStart works on a clone of it.
		/// </summary>
		private Config _config = null;

		/// <summary>
		/// Each setter stores the value and calls OnChanged, and the Default attributes match the
		/// field initializers. Properties marked Admin are device settings shown apart from the
		/// user settings.
		/// </summary>
		public class Config : ConfigBase, Common.IWater, Common.IDevice, Common.IH2O
		{
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStartBeep { get { return _analysisStartBeep; } set { _analysisStartBeep = value; OnChanged(); } }
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStopBeep { get { return _analysisStopBeep; } set { _analysisStopBeep = value; OnChanged(); } }
			[Category("BaseLine")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(1.0)]
			[Admin]
			public double SensitiveFactor
			{
				get { return _sensitiveFactor; }
				set
				{
					_sensitiveFactor = value;
					// Values below 1 are raised to 1, so setting 0.5 stores 1.
					if(_sensitiveFactor < 1) _sensitiveFactor = 1;
					OnChanged();
				}
			}
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(45.0)]
			[Admin]
			public double DeviceIRTMin { get { return _deviceIRTMin; } set { _deviceIRTMin = value; OnChanged(); } }
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(60.0)]
			[Admin]
			public double DeviceIRTMax { get { return _deviceIRTMax; } set { _deviceIRTMax = value; OnChanged(); } }
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(180.0)]
			[Admin]
			public double DeviceNormalFlow { get { return _deviceNormalFlow; } set { _deviceNormalFlow = value; OnChanged(); } }
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(5.4545)]
			[Admin]
			public double DevicePumpValveK { get { return _devicePumpValveK; } set { _devicePumpValveK = value; OnChanged(); } }
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			[Admin]
			public double DevicePumpValveB { get { return _devicePumpValveB; } set { _devicePumpValveB = value; OnChanged(); } }
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6.0)]
			[Admin]
			public double DevicePumpValveMin { get { return _devicePumpValveMin; } set { _devicePumpValveMin = value; OnChanged(); } }
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(18.0)]
			[Admin]
			public double DevicePumpValveMax { get { return _devicePumpValveMax; } set { _devicePumpValveMax = value; OnChanged(); } }
			[Category("Misc")]
			[TypeConverter(typeof(ConverterBoolWav))]
			[Default(true)]
			public bool BeepWav { get { return _beepWav; } set { _beepWav = value; OnChanged(); } }
			[Category("Units")]
			[TypeConverter(typeof(ConverterEnumH))]
			[Default(UnitHEnum.H)]
			public ConfigBase.UnitHEnum UnitH { get { return _unitH; } set { _unitH = value; OnChanged(); Pelbenor.Devices.Current.ChangeUnits(); } }
			private bool _analysisStartBeep = true;
			private bool _analysisStopBeep = true;
			private double _sensitiveFactor = 1.0;
			private double _deviceIRTMin = 45;
			private double _deviceIRTMax = 60;
			private double _deviceNormalFlow = 180;
			private double _devicePumpValveK = 5.4545;
			private double _devicePumpValveB = 0;
			private double _devicePumpValveMin = 6;
			private double _devicePumpValveMax = 18;
			private bool _beepWav = true;
			private UnitHEnum _unitH = UnitHEnum.H;
			/// <summary>
			/// Sets the same NormalFlow and NewIR baseline deviation defaults that CreateProfile
			/// assigns.
			/// </summary>
			public Config()
			{
				SetDefault("NormalFlow", 2.5);
				if (Profile.Instance.NewIR) SetDefault("BaseLineOldDeviation", 5);
			}
		}

		/// <summary>
		/// Adds no members; the deserialization calls in this class pass typeof(BLOB) and cast the
		/// result to this type.
		/// </summary>
		[Serializable]
		public class BLOB : BLOBBase
		{
		}
	}
}
