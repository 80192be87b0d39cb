/*
 * Drives one analyser model and keeps its measurement results. A communication event handler
 * watches two digital inputs and the idle time to switch the gas outputs and to raise or clear
 * status entries. AnalysisStart waits for those inputs, for flow and for a stable baseline, then
 * samples the ADC channels into a BLOB until the comparator ends the run, and hands finished runs
 * to ResultAdd. DataInit builds the _results table, and UpdateRow refills its display columns from
 * each serialized BLOB; CurrentChanged, GetReportItem and LimsExport read runs back for the graph,
 * the report and LIMS. The three status flags and _flowTime are shared by the event handler,
 * EnableFlow, StartupTest and AnalysisStart, and Init must run to attach the handlers.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace Pelbenor
{
/// <summary>
/// Overrides the DeviceBase hooks for startup, window setup, configuration, analysis, the results
/// table, reports and LIMS; Config and BLOB below are its nested settings and record types.
/// </summary>
public class CW800 : DeviceBase
{
	/// <summary>
	/// Set while input bit 0x0002 is high; it holds AnalysisStart back and stops both the pressure
	/// branch and EnableFlow from turning the gas outputs back on.
	/// </summary>
	bool _noSwitch = false;
	/// <summary>
	/// Set while input bit 0x0001 is high; AnalysisStart waits on it and EnableFlow will not
	/// restore the outputs while it holds.
	/// </summary>
	bool _noPressure = false;
	/// <summary>
	/// Set once idle time has switched the gas off; only EnableFlow clears it, so a cleared
	/// pressure error alone does not restore flow.
	/// </summary>
	bool _gasSaving = false;

	/// <summary>
	/// Runs on each Com.ComEvent once Init has subscribed it, so the idle counter below counts
	/// events, not seconds; the flags are updated before the base handler is called at the end.
	/// </summary>
	void Com_ComEvent()
	{
		// 0x0001 Error pressure
		if ((Com.DigitalInputs & 0x0001) != 0)
		{
			// The status entry is re-added on every event while the input stays high, and output
			// bit 0x0020 is dropped only if it still reads as set.
			_noPressure = true;
			ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
			// Calls here pass bits to raise in the first mask and bits to drop in the second, as
			// the checks around each call show: 0x0020 goes in the second mask only when it reads
			// as set.
			if ((Com.DigitalOutputs & 0x0020) != 0) Com.SendDigitalOutputs(0x0000, 0x0020);
		}
		else
		{
			// Acts only on the event where the input falls, so the outputs are restored once
			// rather than on every quiet event.
			if (_noPressure == true)
			{
				_noPressure = false;
				ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
				// Flow comes back only when neither the switch error nor gas saving holds; 0x0024
				// covers bits 0x0020 and 0x0004 and is sent if either one is off.
				if (_noSwitch == false && _gasSaving == false)
				if (((Com.DigitalOutputs & 0x0020) == 0) || ((Com.DigitalOutputs & 0x0004) == 0))
				Com.SendDigitalOutputs(0x0024, 0x0000);
			}
		}

		// A TimeFlow of 0 or less turns gas saving off. Only idle time counts; the inputs are
		// watched during a run too, so the wait in AnalysisStart ends once they clear.
		if (Analysis.IsRunning == false && _config.TimeFlow > 0)
		{
			// Counts only while output bit 0x0020 or 0x0004 is on; once the gas-saving branch
			// drops both, the count stops rising and keeps its value until EnableFlow resets it.
			if ((Com.DigitalOutputs & 0x0020) != 0 || (Com.DigitalOutputs & 0x0004) != 0)
			{
				_flowTime++;
				// TimeFlow is doubled into event counts: with TimeFlow 60 the branch fires on the
				// event that brings _flowTime to 121.
				if (_flowTime > _config.TimeFlow * 2)
				{
					ChildStatus.AddStatus(Msg.Status.GasSaving, true);
					Com.SendDigitalOutputs(0x0000, 0x0024);
					_gasSaving = true;
				}
			}
		}

		// 0x0002 Error switch
		if ((Com.DigitalInputs & 0x0002) != 0)
		{
			// The output bit 0x0002 is dropped and the flag set only on the rising edge, while the
			// status entry is refreshed on every event the input stays high.
			if (_noSwitch == false)
			{
				Com.SendDigitalOutputs(0x0000, 0x0002);
				_noSwitch = true;
			}
			ChildStatus.AddStatus(Msg.Status.Error.PowerSwitch3, true);
		}
		else
		{
			// Clearing the switch error only removes the status; unlike the pressure branch, it
			// turns no output back on.
			if (_noSwitch == true)
			{
				_noSwitch = false;
				ChildStatus.DeleteStatus(Msg.Status.Error.PowerSwitch3);
			}
		}

		base.Com_ComEvent();
	}

	/// <summary>
	/// Attached to Hook.Event in Init and also called once there; it ends gas saving and restarts
	/// the idle count, but does nothing during an analysis or in offline mode.
	/// </summary>
	void EnableFlow()
	{
		if ((Analysis.IsRunning == false) && (App.IsOfflineMode == false))
		{
			ChildStatus.DeleteStatus(Msg.Status.GasSaving);
			_flowTime = 0;
			_gasSaving = false;
			// Even with gas saving cleared, the outputs stay off while a pressure or switch error
			// holds; the pressure branch of Com_ComEvent turns them on once pressure returns and
			// no other block remains.
			if (_noSwitch == false && _noPressure == false)
			if (((Com.DigitalOutputs & 0x0020) == 0) || ((Com.DigitalOutputs & 0x0004) == 0))
			Com.SendDigitalOutputs(0x0024, 0x0000);
		}
	}

	//--------------------------------------------------------------------------
	// Database

	override protected void UpdateRow(DataRow row)
	{
		// Fills the display columns of a row from the BLOB serialized in its hidden blob column;
		// the column names must match those created in DataInit.
		BLOB blob = (BLOB) BLOBBase.Deserialize((byte[]) row["blob"],  typeof(BLOB));
		row["sample"] = blob.SampleID;
		row["weight"] = blob.SampleWeight;
		// Ticks are halved here as in the live time display of AnalysisStart; integer division
		// stores 120 for 241 ticks.
		row["time"] = blob.Ticks / 2;
		row["application"] = blob.Application;
		row["c"] = Common.GetResult('K', blob, false);
		row["w"] = Common.GetResult('W', blob, false);
		// Ignition loss is stored as the sum of the W and K results, for example 1.2 + 3.4 = 4.6.
		row["ignitionlost"] = Common.GetResult('W', blob, false) + Common.GetResult('K', blob, false);
		double[][] ar = Common.DecodeForCalculation(blob.Data);
		// Walks the installed channel count: enabled channels get their stored result and an area
		// recomputed from the decoded data with the channel's linearity, while disabled ones get
		// NaN.
		for (int i = 0; i < Channel.Instance.Count; i++)
		{
			if (blob.Channels[i])
			{
				row[("channel").AddIndex(i)] = blob.Results[i];
				row[("area").AddIndex(i)] = Factor.CalculateResult(ar[i],
					blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
			}
			else
			{
				row[("channel").AddIndex(i)] = double.NaN;
				row[("area").AddIndex(i)] = double.NaN;
			}
		}
		row["channels"] = Common.DecodeChannels(blob.Channels);
	}

	public override BLOBBase GetBLOB(DateTime id)
	{
		BLOBBase blob;
		// Any failure, including an id with no row (Rows.Find then returns null and the indexer
		// throws), is logged and turned into a null result.
		try
		{
			blob = (BLOB) BLOBBase.Deserialize((byte[]) _results.Rows.Find(id)["blob"], typeof(BLOB));
		}
		catch (Exception ex)
		{
			App.DumpError(ex, "Can't CW800.GetBLOB for id = " + id);
			blob = null;
		}
		return blob;
	}

	//--------------------------------------------------------------------------

	public override bool StartupTest()
	{
		// Returning false from any check stops startup; in offline mode only the config file check
		// runs.
		if (Common.CheckConfigFiles(typeof(Config), null, null) == false) return false;
		if (App.IsOfflineMode == false)
		{
			// Check cells ir and atm and cell new vs old
			if (Common.StartupCheckCellMode(false) == false) return false;
			// Save Vref and Temperature Eeprom values to measurement
			Common.StartupCheckEeprom(0);
			// Status variables
			_noSwitch = (Com.DigitalInputs & 0x0002) != 0;
			// With _noSwitch above, the flags mirror the inputs at startup so AnalysisStart waits
			// from the first run; a flag seeded true also lets Com_ComEvent catch the later
			// falling edge and restore flow. The status entries themselves are only added by the
			// next event.
			_noPressure = (Com.DigitalInputs & 0x0001) != 0;
			_gasSaving = false;
		}
		return true;
	}

	//--------------------------------------------------------------------------

	public override void Init(FormMain parent, bool config)
	{
		// Creates the MDI child windows for this device; the linearity and MP calibration windows
		// are created only above the common user level.
		ChildComTest childComTest = new ChildComTest();
		childComTest.MdiParent = parent;

		if (App.UserLevel > (int)UserType.CommonUser)
		{
			ChildLinearity childLinearity = new ChildLinearity();
			childLinearity.MdiParent = parent;

			ChildMPCalibration childMPCalibration = new ChildMPCalibration();
			childMPCalibration.MdiParent = parent;
		}

		// Data

		ChildState childState = new ChildState();
		childState.MdiParent = parent;
		ChildState.ShowItems(ChildState.Item.CHS500, ChildState.Item.None);

		ChildBaseLineOld childBaseLine = new ChildBaseLineOld();
		childBaseLine.MdiParent = parent;

		ChildConfig childConfig = new ChildConfig();
		childConfig.MdiParent = parent;

		ChildGraph childGraph = new ChildGraph(10);
		childGraph.MdiParent = parent;

		ChildAnalysis childAnalysis = new ChildAnalysis();
		childAnalysis.MdiParent = parent;
		ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.None);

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

		// EnableFlow is run once here so the gas outputs come on at startup when no error holds,
		// without waiting for Hook.Event.
		Com.ComEvent += Com_ComEvent;
		Hook.Event += EnableFlow;
		EnableFlow();

		base.Init(parent, true);
	}

	public override void CreateProfile()
	{
		// Config
		_config = new Config();
		// Sets linearity per channel by its letter: 10 for a 'K' channel and 30 for a 'W' one,
		// while other letters keep the Config default.
		for (int ch = 0; ch < Channel.Instance.Count; ch++)
		{
			if (Channel.Instance.Channels[ch] == 'K') _config.Factors[ch].Linearity = 10;
			if (Channel.Instance.Channels[ch] == 'W') _config.Factors[ch].Linearity = 30;
		}
		_config.CO2 = true;
		if (Profile.Instance.NewIR) _config.BaseLineOldDeviation = 5;
		// Reinit
		Deinit();
		ChildGraph.InitColors();
		ChildBaseLineOld.InitColors();
	}

	public override ConfigBase GetConfig()
	{
		// Created lazily, so callers get a Config even before CreateProfile or SetConfig has run.
		if (_config == null) _config = new Config();
		return _config;
	}

	public override void SetConfig(ConfigBase config)
	{
		// The cast throws if another ConfigBase subtype is passed; the local field is set before
		// base.SetConfig runs.
		_config = (Config) config;
		base.SetConfig(config);
	}

	//---------------------------------------------------------------------------
	// Analysis

	Config _config = null;
	/// <summary>
	/// Counts idle events while a gas output is on; Com_ComEvent compares it with TimeFlow * 2, and
	/// only EnableFlow resets it.
	/// </summary>
	int _flowTime = 0;

	public override bool AnalysisStart(double sampleWeight, string sampleId)
	{
		// Returns false only when a stop is requested during one of the waits. Once recording
		// starts it returns true even on a stop, and the data are saved unless IsAbort is set; the
		// using block disposes the ComWait on every exit.
		using (ComWait comWait = new ComWait())
		{
			// Get config safety
			Config cfg = (Config) _config.Clone();

			// Check for Com switch
			while (_noPressure || _noSwitch)
			{
				// IsStop is checked after each wait, so a stop request ends the wait within one
				// data event.
				comWait.Wait();
				if (Analysis.IsStop) return false;
			}

			// Flow

			ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
			// The flow error status is shown until ChildState reports the flow as ok.
			while (ChildState.IsFlowOk == false)
			{
				comWait.Wait();
				if (Analysis.IsStop) return false;
			}

			// BaseLine

			ChildStatus.SetStatus(Msg.Status.Beep, false);
			// The start beep is played with true only while the baseline still has to settle, and
			// with false once it is stable.
			if (cfg.AnalysisStartBeep && ChildBaseLineOld.IsStable == false) Beep.Play(true, cfg.BeepWav);

			ChildStatus.SetStatus(Msg.Status.Baseline, false);
			while (ChildBaseLineOld.IsStable == false)
			{
				comWait.Wait();
				if (Analysis.IsStop) return false;
			}
			// Stop is called after the wait and before the baseline averages are copied into the
			// BLOB.
			ChildBaseLineOld.Stop();

			ChildStatus.SetStatus(Msg.Status.Beep, false);
			if (cfg.AnalysisStartBeep) Beep.Play(false, cfg.BeepWav);

			// Buffer
			ArrayList[] ad = new ArrayList[Channel.Instance.Count];
			// Buffers are presized to TimeMinArray * 2 points per channel; an ArrayList grows past
			// that capacity when a run lasts longer.
			for (int ch = 0; ch < Channel.Instance.Count; ch++) ad[ch] = new ArrayList(cfg.TimeMinArray[ch] * 2);

			// BLOB
			BLOB blob = new BLOB();
			blob.SampleID = sampleId;
			blob.SampleWeight = sampleWeight;
			blob.TimeMax = cfg.TimeMax;
			blob.Ticks = 0;
			blob.Application = cfg.Name;
			blob.Pressure = ChildState.AtmosphericPressure;
			for (int i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
			// Only channel 1's average is scaled by SensitiveFactor, which the Config setter keeps
			// at 1 or more; an average of 200 with factor 1.5 becomes 300, and every channel-1
			// point below is computed from that value.
			blob.Averages[1] *= cfg.SensitiveFactor;
			// Only channels 0 and 1 can be enabled, and only when installed and switched on in the
			// config; slots 2 and 3 are always off.
			if (Channel.Instance.IsChannel(0) && cfg.Channel1) blob.Channels[0] = true;
			if (Channel.Instance.IsChannel(1) && cfg.Channel2) blob.Channels[1] = true;
			blob.Channels[2] = false;
			blob.Channels[3] = false;
			blob.Comporator = cfg.ComporatorArray;
			for (int ch = 0; ch < Channel.Instance.Count; ch++) blob.Factors[ch] = (Factor) cfg.Factors[ch].Clone();

			// Start/End check
			Comparator comporator = new Comparator(cfg);

			// Sample information
			string commonInfo = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
				Msg.Status.Info.SampleId, sampleId,
				Msg.Status.Info.SampleWeight, sampleWeight,
				Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "",
					blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");

			// Analysis
			ChildStatus.SetStatus(Msg.Status.Analysis, false);
			// Get data and check stop condition
			blob.Ticks = 0;
			// Each pass is one tick: wait for data, honour a stop, append a point for each live
			// channel, redraw, check for the end, then update the info line.
			for (; ;)
			{
				// Wait for next data
				if (comWait.Wait() == false) App.DumpError(null, "Analysis error - timeout");

				// Stop
				if (Analysis.IsStop) break;

				for (int ch = 0; ch < Channel.Instance.Count; ch++)
				{
					// A channel the comparator has stopped gets no further points, so channels can
					// end up with different lengths.
					if (blob.Channels[ch] && (comporator.IsStopped[ch] == false))
					{
						// With NewIR, data = (average - adc) * F / (F - 8 + average): average 100,
						// adc 90 and F 50 give 10 * 50 / 142, about 3.52. Otherwise data is adc -
						// average, -10 for the same readings, so the sign differs between the
						// modes.
						double data = Profile.Instance.NewIR
						? (blob.Averages[ch] - Com.Adc[ch]) * Profile.Instance.NewIRFactor[ch]/(Profile.Instance.NewIRFactor[ch] - 8 + blob.Averages[ch])
						: Com.Adc[ch] - blob.Averages[ch];
						ad[ch].Add(data);
						// The whole buffer is copied into blob.Data on every tick, so the graph
						// and EndCheck see all points collected so far.
						blob.Data[ch] = (double[]) ad[ch].ToArray(typeof(double));
					}
				}

				// Graph
				ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10);

				// Stop recording
				if (comporator.EndCheck(blob, cfg, false))
				{
					break;
				}

				// Analysis Info
				string s = commonInfo + string.Format("{0}: {1}/{2}", Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
				// The line shows ticks halved against TimeMax, for example 37/60 at tick 75.
				ChildStatus.SetInfo(s);

				// Ticks advances only after EndCheck and the info line, so a run that ends on its
				// first pass keeps Ticks at 0.
				blob.Ticks++;
			}
			// Reached after either break, so the info line is cleared on both a stop and a normal
			// end.
			ChildStatus.SetInfo(null);

			// Save data
			if (Analysis.IsAbort == false)
			{
				// Factors
				double[][] ar = Common.DecodeForCalculation(blob.Data);
				// Results are calculated for every installed channel, enabled or not, from the
				// Factor clones stored in the BLOB rather than the live config.
				for (int ch = 0; ch < Channel.Instance.Count; ch++)
				{
					blob.Results[ch] = blob.Factors[ch].CalculateResult(ar[ch], blob.SampleWeight, blob.Pressure);
				}
				// Add to DataBase
				ResultAdd(blob);
				// Status
				ChildStatus.SetResults(blob, new FormatResult(), 'K', 'W', ' ', ' ');
			}

			// The stop beep depends only on AnalysisStopBeep, so it also sounds after a stop or an
			// abort.
			if (cfg.AnalysisStopBeep)
			{
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				Beep.Play(false, cfg.BeepWav);
			}
		}
		return true;
	}

	//---------------------------------------------------------------------------
	// Database

	public override void DataInit()
	{
		// Rebuilds the table from scratch. UpdateRow, GetSampleDescription, GetReportItem and
		// ChangeUnits index rows by the column names used here, so a rename has to be made in all
		// of them.
		_results = new DataTable();

		DataColumn dataColumn = _results.Columns.Add("id", typeof(DateTime));
		dataColumn.Caption = Msg.Column.DateTime;
		// id is the primary key that Rows.Find in GetBLOB looks up.
		_results.PrimaryKey = new DataColumn[] {dataColumn};
		dataColumn.ExtendedProperties.Add("Formatter", new FormatId());

		dataColumn = _results.Columns.Add("blob", typeof(byte[]));
		// The serialized BLOB is hidden from display but remains the data UpdateRow, GetBLOB and
		// GetReportItem read.
		dataColumn.ColumnMapping = MappingType.Hidden;

		dataColumn = _results.Columns.Add("sample", typeof(string));
		dataColumn.Caption = Msg.Column.SampleId;
		dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);

		dataColumn = _results.Columns.Add("c", typeof(double));
		dataColumn.Caption = Msg.Units.CO2;
		dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
		dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());

		dataColumn = _results.Columns.Add("w", typeof(double));
		dataColumn.Caption = Msg.Column.Water;
		dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
		dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());

		dataColumn = _results.Columns.Add("ignitionlost", typeof(double));
		dataColumn.Caption = Msg.Column.IgnitionLoss;
		dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
		dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());

		dataColumn = _results.Columns.Add("channels", typeof(string));
		dataColumn.Caption = Msg.Column.Channels;
		dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);

		dataColumn = _results.Columns.Add("weight", typeof(double));
		dataColumn.Caption = Msg.Column.Weight;
		dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
		dataColumn.ExtendedProperties.Add("Formatter", new FormatWeight());

		dataColumn = _results.Columns.Add("time", typeof(int));
		dataColumn.Caption = Msg.Column.Time;
		dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);

		dataColumn = _results.Columns.Add("application", typeof(string));
		dataColumn.Caption = Msg.Column.Application;
		dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);

		// One result column and, below, one area column per installed channel, named by AddIndex
		// to match the names UpdateRow writes.
		for (int ch = 0; ch < Channel.Instance.Count; ch++)
		{
			dataColumn = _results.Columns.Add(("channel").AddIndex(ch), typeof(double));
			dataColumn.Caption = (Msg.Column.Channel).AddIndex(ch);
			dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
			dataColumn.ExtendedProperties.Add("Formatter", new FormatResult());
		}

		for (int ch = 0; ch < Channel.Instance.Count; ch++)
		{
			dataColumn = _results.Columns.Add(("area").AddIndex(ch), typeof(double));
			dataColumn.Caption = (Msg.Column.Area).AddIndex(ch);
			dataColumn.ExtendedProperties.Add("ColumnAdjustable", null);
		}

		// Sorting by id is what lets DefaultView.Find(id) locate rows in GetSampleDescription and
		// GetReportItem.
		_results.DefaultView.Sort = string.Format("{0} ASC", "id");
	}

	public override string[] CurrentChanged(DateTime[] ids)
	{
		// With a selection, draws every selected run and builds the info lines: power-user detail
		// taken from the first id, then mean and deviation when several ids are selected. With
		// null, it clears the graph to the config TimeMax and returns null.
		if (ids != null)
		{
			BLOBBase blob = GetBLOB(ids[0]);

			// Graph
			double[][] ad = new double[ids.Length * 4][];
			// The graph length is the largest TimeMax in the selection, starting from the first
			// run's.
			int timeMax = blob.TimeMax;
			for (int i = 0; i < ids.Length; i++)
			{
				BLOBBase blobGraph = GetBLOB(ids[i]);
				if (blobGraph.Data != null)
				{
					for (int ch = 0; ch < blobGraph.Data.Length; ch++) ad[(i * 4) + ch] = blobGraph.Data[ch];
				}
				if (blobGraph.TimeMax > timeMax) timeMax = blobGraph.TimeMax;
			}
			ChildGraph.LoadGraph(ad, ids, timeMax, 10);

			ArrayList info = new ArrayList();

			// Additional data for power user
			if (App.UserLevel > (int)UserType.CommonUser)
			{
				info.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
				for (int ch = 0; ch < Channel.Instance.Count; ch++)
				{
					string s = string.Format("- {0}: ", ch);
					// A '*' marks a disabled channel, and the bracket gives the number of recorded
					// points.
					if (blob.Channels[ch] == false) s += "* ";
					if (blob.Data[ch] != null) s += string.Format("[{0}]", blob.Data[ch].Length);
					info.Add(s);
					// Recalculated old results
					double r = blob.Results[ch];
					r = Units.ApplyCorrection(Channel.Instance.ChannelElement(ch), r, false);
					info.Add(string.Format("{0} ({1})",
						FormatResult.Format(r),
						blob.Results[ch].ToString(App.NumberFormat)));
					// Recalculated current results
					r = _config.Factors[ch].CalculateResult(Common.DecodeForCalculation(blob.Data)[ch],
						blob.SampleWeight, blob.Pressure);
					r = Units.ApplyCorrection(Channel.Instance.ChannelElement(ch), r, false);
					info.Add(string.Format("{0} ({1})",
						FormatResult.Format(r),
						r.ToString(App.NumberFormat)));
				}
			}

			// Average, deviation
			if ((ids != null) && (ids.Length > 1))
			{
				ArrayList c = new ArrayList();
				ArrayList w = new ArrayList();
				ArrayList i = new ArrayList();
				foreach (DateTime id in ids)
				{
					blob = GetBLOB(id);
					double r;
					r = Common.GetResult('K', blob, false);
					// Results of 1000 or more are left out of the statistics, the same cut-off
					// GetReportItem uses to blank statistic values.
					if (r < 1000) c.Add(r);
					r = Common.GetResult('W', blob, false);
					if (r < 1000) w.Add(r);
					r = Common.GetResult('K', blob, false) + Common.GetResult('W', blob, false);
					if (r < 1000) i.Add(r);
				}

				double avg, dev;
				avg = App.CalculateAverage((double[]) c.ToArray(typeof(double)));
				dev = App.CalculateDeviation((double[]) c.ToArray(typeof(double)));
				// A block is added only when the deviation is a number. Its last figure is the
				// deviation as a percentage of the average: 0.02 on an average of 4 gives 0.5 %.
				if (double.IsNaN(dev) == false)
				{
					// A null entry goes in before each statistics block.
					info.Add(null);
					info.Add(Lngo.Txt("Devices.Data.Info.CO2"));
					info.Add(avg.ToString("F5"));
					info.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev * 100 / avg));
				}

				avg = App.CalculateAverage((double[]) w.ToArray(typeof(double)));
				dev = App.CalculateDeviation((double[]) w.ToArray(typeof(double)));
				if (double.IsNaN(dev) == false)
				{
					info.Add(null);
					info.Add(Lngo.Txt("Devices.Data.Info.Water"));
					info.Add(avg.ToString("F5"));
					info.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev * 100 / avg));
				}

				avg = App.CalculateAverage((double[]) i.ToArray(typeof(double)));
				dev = App.CalculateDeviation((double[]) i.ToArray(typeof(double)));
				if (double.IsNaN(dev) == false)
				{
					info.Add(null);
					info.Add(Lngo.Txt("Devices.Data.Info.IgnitionLoss"));
					info.Add(avg.ToString("F5"));
					info.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev * 100 / avg));
				}
			}

			return (string[]) info.ToArray(typeof(string));
		}
		else
		{
			ChildGraph.LoadGraph(null, null, _config.TimeMax, 10);
			return null;
		}
	}

	public override string GetSampleDescription(DateTime id)
	{
		// Relies on the id sort set in DataInit; an unknown id makes Find return -1, and the
		// indexer then throws.
		DataRowView dataRow = _results.DefaultView[_results.DefaultView.Find(id)];
		string s = dataRow["sample"].ToString();
		s += string.Format(" ({0})", FormatResult.Format(dataRow["c"]));
		s += string.Format(" ({0})", FormatResult.Format(dataRow["w"]));
		return s;
	}

	//------------------------------------------------------------------------
	// Report

	public override ChildReport.FieldInfo[] GetReportFields()
	{
		// Field names match the SubItemInfo names built in GetReportItem; the channel,
		// recalculated and calibration fields are fixed at two channels and hidden by default, and
		// Statistic marks the numeric result fields.
		ArrayList a = new ArrayList();
		ChildReport.FieldInfo fi;

		fi = new ChildReport.FieldInfo();
		fi.Name = Msg.Column.DateTime;
		a.Add(fi);

		fi = new ChildReport.FieldInfo();
		fi.Name = Msg.Column.SampleId;
		a.Add(fi);

		fi = new ChildReport.FieldInfo();
		fi.Name = Msg.Column.Carbon;
		fi.Statistic = true;
		a.Add(fi);

		fi = new ChildReport.FieldInfo();
		fi.Name = Msg.Column.Water;
		fi.Statistic = true;
		a.Add(fi);

		fi = new ChildReport.FieldInfo();
		fi.Name = Msg.Column.IgnitionLoss;
		fi.Statistic = true;
		a.Add(fi);

		fi = new ChildReport.FieldInfo();
		fi.Name = Msg.Column.Channels;
		a.Add(fi);

		fi = new ChildReport.FieldInfo();
		fi.Name = Msg.Column.Weight;
		a.Add(fi);

		fi = new ChildReport.FieldInfo();
		fi.Name = Msg.Column.Time;
		a.Add(fi);

		fi = new ChildReport.FieldInfo();
		fi.Name = Msg.Column.Application;
		a.Add(fi);

		for (int ch = 0; ch < 2; ch++)
		{
			fi = new ChildReport.FieldInfo();
			fi.Name = (Msg.Column.Channel).AddIndex(ch);
			fi.Statistic = true;
			fi.Display = false;
			a.Add(fi);
		}

		for (int ch = 0; ch < 2; ch++)
		{
			fi = new ChildReport.FieldInfo();
			fi.Name = (Msg.Column.Recalculated).AddIndex(ch);
			fi.Statistic = true;
			fi.Display = false;
			a.Add(fi);
		}

		for (int ch = 0; ch < 2; ch++)
		{
			fi = new ChildReport.FieldInfo();
			fi.Name = (Msg.Column.Calibration).AddIndex(ch);
			fi.Statistic = true;
			fi.Display = false;
			a.Add(fi);
		}

		return (ChildReport.FieldInfo[]) a.ToArray(typeof(ChildReport.FieldInfo));
	}

	public override ChildReport.ItemInfo GetReportItem(DateTime id)
	{
		// Reads the row through the id-sorted view and deserializes its BLOB once for all the
		// channel values below.
		DataRowView dataRow = _results.DefaultView[_results.DefaultView.Find(id)];
		BLOB blob = (BLOB) BLOBBase.Deserialize((byte[]) dataRow["blob"],  typeof(BLOB));
		double[][] ad = Common.DecodeForCalculation(blob.Data);

		ArrayList sia = new ArrayList();
		ChildReport.SubItemInfo si;

		si = new ChildReport.SubItemInfo();
		si.Name = Msg.Column.DateTime;
		si.Text = FormatId.Format(id);
		si.Value = id;
		sia.Add(si);

		si = new ChildReport.SubItemInfo();
		si.Name = Msg.Column.SampleId;
		si.Text = blob.SampleID.ToString();
		sia.Add(si);

		si = new ChildReport.SubItemInfo();
		si.Name = Msg.Column.Carbon;
		si.Value = dataRow["c"];
		si.Text = FormatResult.Format(si.Value);
		// Values of 1000 or more keep their formatted text but get NaN as their value, so they
		// still show yet drop out of numeric use.
		if ((double) si.Value >= 1000) si.Value = double.NaN;
		sia.Add(si);

		si = new ChildReport.SubItemInfo();
		si.Name = Msg.Column.Water;
		si.Value = dataRow["w"];
		si.Text = FormatResult.Format(si.Value);
		if ((double) si.Value >= 1000) si.Value = double.NaN;
		sia.Add(si);

		si = new ChildReport.SubItemInfo();
		si.Name = Msg.Column.IgnitionLoss;
		si.Value = dataRow["ignitionlost"];
		si.Text = FormatResult.Format(si.Value);
		if ((double) si.Value >= 1000) si.Value = double.NaN;
		sia.Add(si);

		si = new ChildReport.SubItemInfo();
		si.Name = Msg.Column.Channels;
		si.Text = dataRow["channels"].ToString();
		sia.Add(si);

		si = new ChildReport.SubItemInfo();
		si.Name = Msg.Column.Weight;
		si.Text = FormatWeight.Format(dataRow["weight"]);
		sia.Add(si);

		si = new ChildReport.SubItemInfo();
		si.Name = Msg.Column.Time;
		si.Text = dataRow["time"].ToString();
		sia.Add(si);

		si = new ChildReport.SubItemInfo();
		si.Name = Msg.Column.Application;
		si.Text = dataRow["application"].ToString();
		sia.Add(si);

		for (int ch = 0; ch < 2; ch++)
		{
			si = new ChildReport.SubItemInfo();
			si.Name = (Msg.Column.Channel).AddIndex(ch);
			si.Value = blob.Results[ch];
			si.Text = FormatResult.Format(si.Value);
			if ((double) si.Value >= 1000) si.Value = double.NaN;
			sia.Add(si);
		}

		for (int ch = 0; ch < 2; ch++)
		{
			si = new ChildReport.SubItemInfo();
			si.Name = (Msg.Column.Recalculated).AddIndex(ch);
			// Recalculated values use the current config factors, while the calibration items
			// below read the factors stored with the run.
			si.Value = _config.Factors[ch].CalculateResult(ad[ch], blob.SampleWeight, blob.Pressure);
			si.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(ch), (double) si.Value, false);
			si.Text = FormatResult.Format(si.Value);
			if ((double) si.Value >= 1000) si.Value = double.NaN;
			sia.Add(si);
		}

		for (int ch = 0; ch < 2; ch++)
		{
			si = new ChildReport.SubItemInfo();
			si.Name = (Msg.Column.Calibration).AddIndex(ch);
			si.Value = blob.Factors[ch].Calibration;
			si.Text = blob.Factors[ch].Calibration.ToString(App.NumberFormat);
			sia.Add(si);
		}

		// Area covers all four channel slots but skips those not installed.
		for (int ch = 0; ch < 4; ch++)
		{
			if (Channel.Instance.IsChannel(ch) == false) continue;
			si = new ChildReport.SubItemInfo();
			si.Name = (Msg.Column.Area).AddIndex(ch);
			si.Value = Factor.CalculateResult(ad[ch],
				blob.Factors[ch].Linearity, 1, 1, 1, null, 0, 100);
			si.Text = ((double) si.Value).ToString(App.NumberFormat);
			sia.Add(si);
		}

		ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
		ii.Index = sia.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];

		return ii;
	}

	//---------------------------------------------------------------------------
	// Units and LIMS

	public override void ChangeUnits()
	{
		// Returns early if DataInit has not yet created the table.
		if (_results == null) return;

		base.ChangeUnits();

		// The c column is relabelled CO2 or C from the config flag before the grid is refreshed.
		_results.Columns["c"].Caption = _config.CO2 ? Msg.Units.CO2 : Msg.Units.C;

		ChildDataBase.AssingData();
	}

	public override LimsData LimsExport(DateTime id)
	{
		BLOBBase blob = GetBLOB(id);
		LimsData ld = new LimsData();

		// CO2 is read with the flag set to true, unlike the display paths. Carbon is then CO2
		// divided by 3.664, the CO2-to-C mass ratio, so 3.664 CO2 gives 1 C.
		double co2 = Common.GetResult('K', blob, true);
		ld.AddResult(LimsData.Element.co2, co2);
		double result = co2 / 3.664;
		ld.AddResult(LimsData.Element.c, result);
		result =  Common.GetResult('W', blob, false);
		ld.AddResult(LimsData.Element.h2o, result);

		return ld;
	}

	//---------------------------------------------------------------------------
	// Config

	public class Config : ConfigBase, Common.IWater, Common.IDevice
	{
		/// <summary>
		/// Each property setter stores the value and calls OnChanged; Category and TypeConverter
		/// are the component-model attributes a property grid uses to group and show the property.
		/// </summary>
		bool _analysisStartBeep = true;

		[System.ComponentModel.Category("Analysis")]
		[System.ComponentModel.TypeConverter(typeof(ConverterBoolOnOff))]
		[Default(true)]
		public bool AnalysisStartBeep
		{
			set
			{
				_analysisStartBeep = value;
				OnChanged();
			}
			get { return _analysisStartBeep; }
		}

		bool _analysisStopBeep = true;

		[System.ComponentModel.Category("Analysis")]
		[System.ComponentModel.TypeConverter(typeof(ConverterBoolOnOff))]
		[Default(true)]
		public bool AnalysisStopBeep
		{
			set
			{
				_analysisStopBeep = value;
				OnChanged();
			}
			get { return _analysisStopBeep; }
		}

		double _sensitiveFactor = 1;

		[System.ComponentModel.Category("BaseLine")]
		[System.ComponentModel.TypeConverter(typeof(ConverterDouble))]
		[Default(1.0)]
		[Admin]
		public double SensitiveFactor
		{
			set
			{
				_sensitiveFactor = value;
				// Values below 1 are raised to 1, so 0.5 becomes 1 and the channel-1 baseline
				// scaling in AnalysisStart never uses a factor below 1.
				if (_sensitiveFactor < 1) _sensitiveFactor = 1;
				OnChanged();
			}
			get { return _sensitiveFactor; }
		}

		double _deviceIRTMin = 45;

		[System.ComponentModel.Category("Device")]
		[System.ComponentModel.TypeConverter(typeof(ConverterDouble))]
		[Default(45.0)]
		[Admin]
		public double DeviceIRTMin
		{
			set
			{
				_deviceIRTMin = value;
				OnChanged();
			}
			get { return _deviceIRTMin; }
		}

		double _deviceIRTMax = 60;

		[System.ComponentModel.Category("Device")]
		[System.ComponentModel.TypeConverter(typeof(ConverterDouble))]
		[Default(60.0)]
		[Admin]
		public double DeviceIRTMax
		{
			set
			{
				_deviceIRTMax = value;
				OnChanged();
			}
			get { return _deviceIRTMax; }
		}

		double _deviceNormalFlow = 130;

		[System.ComponentModel.Category("Device")]
		[System.ComponentModel.TypeConverter(typeof(ConverterDouble))]
		[Default(130.0)]
		[Admin]
		public double DeviceNormalFlow
		{
			set
			{
				_deviceNormalFlow = value;
				OnChanged();
			}
			get { return _deviceNormalFlow; }
		}

		double _devicePumpValveK = 5.4545;

		[System.ComponentModel.Category("Device")]
		[System.ComponentModel.TypeConverter(typeof(ConverterDouble))]
		[Default(5.4545)]
		[Admin]
		public double DevicePumpValveK
		{
			set
			{
				_devicePumpValveK = value;
				OnChanged();
			}
			get { return _devicePumpValveK; }
		}

		double _devicePumpValveB = 0.0;

		[System.ComponentModel.Category("Device")]
		[System.ComponentModel.TypeConverter(typeof(ConverterDouble))]
		[Default(0.0)]
		[Admin]
		public double DevicePumpValveB
		{
			set
			{
				_devicePumpValveB = value;
				OnChanged();
			}
			get { return _devicePumpValveB; }
		}

		double _devicePumpValveMin = 6;

		[System.ComponentModel.Category("Device")]
		[System.ComponentModel.TypeConverter(typeof(ConverterDouble))]
		[Default(6.0)]
		[Admin]
		public double DevicePumpValveMin
		{
			set
			{
				_devicePumpValveMin = value;
				OnChanged();
			}
			get { return _devicePumpValveMin; }
		}

		double _devicePumpValveMax = 18;

		[System.ComponentModel.Category("Device")]
		[System.ComponentModel.TypeConverter(typeof(ConverterDouble))]
		[Default(18.0)]
		[Admin]
		public double DevicePumpValveMax
		{
			set
			{
				_devicePumpValveMax = value;
				OnChanged();
			}
			get { return _devicePumpValveMax; }
		}

		bool _beepWav = true;

		[System.ComponentModel.Category("Misc")]
		[System.ComponentModel.TypeConverter(typeof(ConverterBoolWav))]
		[Default(true)]
		public bool BeepWav
		{
			set
			{
				_beepWav = value;
				OnChanged();
			}
			get { return _beepWav; }
		}

		/// <summary>
		/// Changes defaults of base-class settings: CO2 on and, with the new IR profile,
		/// BaseLineOldDeviation 5, the same values CreateProfile assigns again.
		/// </summary>
		public Config()
		{
			SetDefault("CO2", true);
			if (Profile.Instance.NewIR) SetDefault("BaseLineOldDeviation", 5);
		}
	}

	//---------------------------------------------------------------------------
	// BLOB

	[Serializable]
	public class BLOB : BLOBBase
	{
	}
}
}
