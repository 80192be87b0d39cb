using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Base of every analyzer model. It holds the results table of the current selection, keeps
	/// the results in the profile's storage (DataBase), loads and saves config.xml and computes
	/// calibration, base calibration and blank factors from stored results.
	/// </summary>
	public abstract partial class DeviceBase
	{
		/// <summary>
		/// The selected results: id (DateTime, primary key), the hidden serialized blob and the
		/// columns each model adds in DataInit and fills in UpdateRow.
		/// </summary>
		protected DataTable _results;
		/// <summary>
		/// Set by the loader for the next analysis; AnalysisStart clears it when it starts the
		/// loader.
		/// </summary>
		protected bool _useLoader;

		protected const string ConfigFile = "config.xml";

		public DataTable Results
		{
			get { return _results; }
		}

		/// <summary>
		/// The model name, which is the class name: "CS902".
		/// </summary>
		public string GetName
		{
			get { return GetType().Name; }
		}

		public abstract bool StartupTest();

		/// <summary>
		/// Called by the model after it has created its windows. With config true the profile's
		/// config.xml becomes the current configuration; models with two configuration files
		/// load them themselves and pass false. The windows then show the profile's settings.
		/// </summary>
		public virtual void Init(FormMain parent, bool config)
		{
			if (config)
			{
				SetConfig((ConfigBase)ConfigBase.Deserialize(Path.Combine(Profile.Instance.FullPath, ConfigFile), GetConfig().GetType()));
				ConfigBase.OnChanged();
			}
			else
				ChangeUnits();
			Profile.OnChanged();
		}

		/// <summary>
		/// Writes the current configuration to the profile's config.xml.
		/// </summary>
		public virtual void Deinit()
		{
			GetConfig().Serialize(Path.Combine(Profile.Instance.FullPath, ConfigFile));
		}

		public abstract void CreateProfile();

		public abstract ConfigBase GetConfig();

		/// <summary>
		/// The models keep the configuration; the base follows its units.
		/// </summary>
		public virtual void SetConfig(ConfigBase config)
		{
			ChangeUnits();
		}

		/// <summary>
		/// Runs one analysis on the analysis thread. True counts the consumables.
		/// </summary>
		public abstract bool AnalysisStart(double sampleWeight, string sampleId);

		public abstract void DataInit();

		/// <summary>
		/// Fills the model's columns of a row from its blob.
		/// </summary>
		protected abstract void UpdateRow(DataRow row);

		public abstract BLOBBase GetBLOB(DateTime id);

		public abstract string[] CurrentChanged(DateTime[] ids);

		public virtual string GetSampleDescription(DateTime id)
		{
			return GetBLOB(id).SampleID;
		}

		public abstract ChildReport.FieldInfo[] GetReportFields();

		public abstract ChildReport.ItemInfo GetReportItem(DateTime id);

		public abstract LimsData LimsExport(DateTime id);

		/// <summary>
		/// The displayed values depend on the units, so every row is filled again and the status
		/// bar shows the new units. Units can change while the configuration is read, before
		/// DataInit has built the table.
		/// </summary>
		public virtual void ChangeUnits()
		{
			if (_results != null)
				foreach (DataRow row in _results.Rows)
					UpdateRow(row);
			Units.DisplayUnits();
		}

		/// <summary>
		/// First thermal-conductivity channel; -1 when every channel is infrared.
		/// </summary>
		public virtual int GetTCChannel()
		{
			return -1;
		}

		public virtual void AutecResetFlowTimer()
		{
		}

		public virtual void LoaderFurnaceOff(bool error)
		{
		}

		/// <summary>
		/// New calibration factors: for each channel, the factor that makes the mean result of the
		/// selected results equal the value. NaN skips the channel, as does a channel none of the
		/// results measured.
		/// </summary>
		public virtual void DoCalibration(DateTime[] ids, double[] values)
		{
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				Factor factor = GetConfig().Factors[i];
				double[] sums = Sums(ids, i);
				double calibration = Factor.MPCalibrationApply(values[i], factor.MPCalibration, true) * sums[2] / ((sums[0] - factor.Blank * sums[1]) * factor.BaseCalibration);
				if (!double.IsNaN(calibration)) factor.Calibration = calibration;
			}
		}

		/// <summary>
		/// As DoCalibration, for the base calibration factors.
		/// </summary>
		public virtual void DoBaseCalibration(DateTime[] ids, double[] values)
		{
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				Factor factor = GetConfig().Factors[i];
				double[] sums = Sums(ids, i);
				double calibration = Factor.MPCalibrationApply(values[i], factor.MPCalibration, true) * sums[2] / ((sums[0] - factor.Blank * sums[1]) * factor.Calibration);
				if (!double.IsNaN(calibration)) factor.BaseCalibration = calibration;
			}
		}

		/// <summary>
		/// New blank values: for each channel, the blank that makes the mean result of the
		/// selected blank runs equal the value (0 for empty runs). NaN skips the channel.
		/// </summary>
		public virtual void DoBlankValueDetermination(DateTime[] ids, double[] values)
		{
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				Factor factor = GetConfig().Factors[i];
				double[] sums = Sums(ids, i);
				double blank = (sums[0] - sums[2] * Factor.MPCalibrationApply(values[i], factor.MPCalibration, true) / (factor.BaseCalibration * factor.Calibration)) / sums[1];
				if (!double.IsNaN(blank)) factor.Blank = blank;
			}
		}

		/// <summary>
		/// Over the results that measured the channel: the sum of area * k / weight, the sum of
		/// k / weight and their count, where k is Factor's pressure compensation and the area is
		/// linearized with the current linearity. A result is (area - blank) * k / weight times
		/// both calibrations, so the mean result is (sum0 - blank * sum1) / count * calibrations.
		/// </summary>
		double[] Sums(DateTime[] ids, int channel)
		{
			double[] sums = new double[3];
			foreach (DateTime id in ids)
			{
				BLOBBase blob = GetBLOB(id);
				if (!blob.Channels[channel] || blob.Data[channel] == null)
					continue;
				double k = (Profile.Instance.PressureCompensate ? 100 / blob.Pressure : 1) / blob.SampleWeight;
				sums[0] += Factor.CalculateResult(Common.DecodeForCalculation(blob.Data)[channel], GetConfig().Factors[channel].Linearity) * k;
				sums[1] += k;
				sums[2]++;
			}
			return sums;
		}

		/// <summary>
		/// Stores the result, adds its row to the table, hands it to the LIMS auto export and returns
		/// its id, the time it was added.
		/// Called on the analysis thread; the table is changed on the main window's thread.
		/// </summary>
		protected DateTime ResultAdd(BLOBBase blob)
		{
			byte[] data = blob.Serialize();
			DateTime id = DataBase.Add(data);
			MethodInvoker add = delegate
			{
				// Mono's results grid given its first row while bound takes no current row from
				// then on, so that row is added unbound.
				bool empty = _results.DefaultView.Count == 0;
				if (empty) ChildDataBase.ClearData();
				DataRow row = _results.NewRow();
				row["id"] = id;
				row["blob"] = data;
				UpdateRow(row);
				_results.Rows.Add(row);
				if (empty) ChildDataBase.AssingData();
				Lims.ExportResult(id);
				Pelbenor.LimsExport.Export(false, new DateTime[] { id });
			};
			if (FormMain.Instance != null && FormMain.Instance.InvokeRequired)
				FormMain.Instance.Invoke(add);
			else
				add();
			ChildDataBase.AfterAdding();
			return id;
		}

		/// <summary>
		/// The base's share of every status event of the old board.
		/// </summary>
		protected void Com_ComEvent()
		{
			Common.BaselineCheck();
		}

		/// <summary>
		/// Fills the table with the stored results from..to (both included). A row filter in
		/// DataView syntax narrows the view; null shows all of them.
		/// </summary>
		public void Select(DateTime from, DateTime to, string rowFilter)
		{
			_results.BeginLoadData();
			_results.Clear();
			DataBase.Select(from, to, delegate(DateTime id, byte[] data)
			{
				DataRow row = _results.NewRow();
				row["id"] = id;
				row["blob"] = data;
				UpdateRow(row);
				_results.Rows.Add(row);
			});
			_results.EndLoadData();
			_results.DefaultView.RowFilter = rowFilter;
		}

		/// <summary>
		/// The channel's result recalculated with the current factors, the multipoint calibration
		/// included, as the results show it. NaN when the channel was not measured.
		/// </summary>
		public double GetResultForChannelById(DateTime id, int channel)
		{
			BLOBBase blob = GetBLOB(id);
			Factor factor = GetConfig().Factors[channel];
			return Factor.CalculateResult(Common.DecodeForCalculation(blob.Data)[channel], factor.Linearity, factor.Calibration, factor.BaseCalibration, blob.SampleWeight, factor.MPCalibration, factor.Blank, blob.Pressure);
		}
	}
}
