/*
 * Controls one analyser model over PelbenorCom: it runs the timed analysis sequence, switches idle
 * outputs off by timers, and stores, reloads and reports results. Once Init subscribes
 * PelbenorCom_StatusUpdatedUnsafe, that handler counts idle time on output bits, copies the power
 * switch state into _position2 and raises the gas-saving state that EnableFlow clears.
 * AnalysisStart runs on a clone of _config, waits on _position2 and PelbenorCom inputs, samples
 * each channel into a BLOB per tick and passes it to ResultAdd. DataInit defines the table that
 * UpdateRow fills from that blob; CurrentChanged, GetReportItem and LimsExport deserialize it
 * again. The handlers read _config, so it must exist before they run.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using static Pelbenor.PelbenorCom;

namespace Pelbenor
{
	public class CS802 : DeviceBase
	{
		#region Configuration

		/// <summary>
		/// Live settings, read by the status handler and by the report and recalculation paths;
		/// AnalysisStart works on a clone, so edits made during a run do not reach that run.
		/// </summary>
		Config _config = null;

		/// <summary>
		/// Each property setter except the three hidden heater values calls ConfigBase.OnChanged,
		/// and several setters clamp, so an out-of-range value is stored clamped rather than
		/// rejected.
		/// </summary>
		public class Config : ConfigBase, Common.IFurnaceInduction, Common.IGasCalibration, Common.IAutec, Common.IDevice
		{
			/// <summary>
			/// When true, AnalysisStart opens the furnace after the measurement through
			/// Furnace.Use(true).
			/// </summary>
			bool _furnaceOpen = true; [Category("Analysis"), Admin, TypeConverter(typeof(Pelbenor.ConverterBoolOnOff)), Default(true)] public bool FurnaceOpen { get { return _furnaceOpen; } set { _furnaceOpen = value; ConfigBase.OnChanged(); } }
			/// <summary>
			/// Capped at 8 from above only; no lower bound is applied here. AnalysisStart counts it
			/// in doubled ticks, so 4 skips the first 8 ticks before sampling starts.
			/// </summary>
			int _integrationDelay = 4; [Category("Analysis"), TypeConverter(typeof(Pelbenor.ConverterInt)), Default(4)] public int IntegrationDelay { get { return _integrationDelay; } set { _integrationDelay = value; if (_integrationDelay > 8)_integrationDelay = 8; ConfigBase.OnChanged(); } }
			/// <summary>
			/// Clamped to 0..180, so 200 is stored as 180. AnalysisStart waits this many seconds in
			/// 500 ms sleeps, and only when the profile enables prepurge.
			/// </summary>
			int _analysisPrepurging = 0; [Category("Analysis"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Default(0)] public int AnalysisPrepurging { get { return _analysisPrepurging; } set { _analysisPrepurging = value; if (_analysisPrepurging < 0) _analysisPrepurging = 0; if (_analysisPrepurging > 180) _analysisPrepurging = 180; ConfigBase.OnChanged(); } }
			/// <summary>
			/// Clamped to 0..600 and used the same way for the wait after the measurement loop.
			/// </summary>
			int _analysisPostwaiting = 0; [Category("Analysis"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Default(0)] public int AnalysisPostwaiting { get { return _analysisPostwaiting; } set { _analysisPostwaiting = value; if (_analysisPostwaiting < 0) _analysisPostwaiting = 0; if (_analysisPostwaiting > 600) _analysisPostwaiting = 600; ConfigBase.OnChanged(); } }
			double _deviceIRTMin = 45; [Category("Device"), Admin, TypeConverter(typeof(Pelbenor.ConverterDouble)), Default(45.0)] public double DeviceIRTMin { get { return _deviceIRTMin; } set { _deviceIRTMin = value; ConfigBase.OnChanged(); } }
			double _deviceIRTMax = 60; [Category("Device"), Admin, TypeConverter(typeof(Pelbenor.ConverterDouble)), Default(60.0)] public double DeviceIRTMax { get { return _deviceIRTMax; } set { _deviceIRTMax = value; ConfigBase.OnChanged(); } }
			double _deviceNormalFlow = 180; [Category("Device"), Admin, TypeConverter(typeof(Pelbenor.ConverterDouble)), Default(180.0)] public double DeviceNormalFlow { get { return _deviceNormalFlow; } set { _deviceNormalFlow = value; ConfigBase.OnChanged(); } }
			double _devicePumpValveK = -3.9667; [Category("Device"), Admin, TypeConverter(typeof(Pelbenor.ConverterDouble)), Default(-3.9667)] public double DevicePumpValveK { get { return _devicePumpValveK; } set { _devicePumpValveK = value; ConfigBase.OnChanged(); } }
			double _devicePumpValveB = 20.095; [Category("Device"), Admin, TypeConverter(typeof(Pelbenor.ConverterDouble)), Default(20.095)] public double DevicePumpValveB { get { return _devicePumpValveB; } set { _devicePumpValveB = value; ConfigBase.OnChanged(); } }
			double _devicePumpValveMin = 10; [Category("Device"), Admin, TypeConverter(typeof(Pelbenor.ConverterDouble)), Default(10.0)] public double DevicePumpValveMin { get { return _devicePumpValveMin; } set { _devicePumpValveMin = value; ConfigBase.OnChanged(); } }
			double _devicePumpValveMax = 20; [Category("Device"), Admin, TypeConverter(typeof(Pelbenor.ConverterDouble)), Default(20.0)] public double DevicePumpValveMax { get { return _devicePumpValveMax; } set { _devicePumpValveMax = value; ConfigBase.OnChanged(); } }
			double _heaterMaxCurrent = 3; [Category("Heater"), TypeConverter(typeof(Pelbenor.ConverterDouble)), Default(3.0)] public double HeaterMaxCurrent { get { return _heaterMaxCurrent; } set { _heaterMaxCurrent = value; ConfigBase.OnChanged(); } }
			double _heaterPower = 1; [Category("Heater"), TypeConverter(typeof(Pelbenor.ConverterDouble)), Default(1.0)] public double HeaterPower { get { return _heaterPower; } set { _heaterPower = value; ConfigBase.OnChanged(); } }
			/// <summary>
			/// Hidden from the property grid and, unlike the visible settings, not followed by
			/// ConfigBase.OnChanged.
			/// </summary>
			double _heaterFactorI = 1; [Browsable(false), Default(1.0)] public double HeaterFactorI { get { return _heaterFactorI; } set { _heaterFactorI = value; } }
			double _heaterThresholdIK = 0.05; [Browsable(false), Default(0.05)] public double HeaterThresholdIK { get { return _heaterThresholdIK; } set { _heaterThresholdIK = value; } }
			double _heaterThresholdIB = 15; [Browsable(false), Default(15.0)] public double HeaterThresholdIB { get { return _heaterThresholdIB; } set { _heaterThresholdIB = value; } }
			/// <summary>
			/// Besides signalling the change, makes Autec re-check its configuration after the new
			/// value is stored.
			/// </summary>
			string _useAutecCommunication = ""; [Category("Misc"), Admin, TypeConverter(typeof(Pelbenor.ConverterEnumAutec)), Default("")] public string UseAutecCommunication { get { return _useAutecCommunication; } set { _useAutecCommunication = value; ConfigBase.OnChanged(); Autec.CheckConfig(); } }
			/// <summary>
			/// The status handler sets Blower.Slow after this many seconds at position 2 while not
			/// slow; AnalysisStart sets Blower.Full only when this is non-zero.
			/// </summary>
			int _timeBlower = 15; [Category("Valves"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Default(15)] public int TimeBlower { get { return _timeBlower; } set { _timeBlower = value; ConfigBase.OnChanged(); } }
			/// <summary>
			/// GasT1 and GasT2 are the seconds of the two gas-calibration phases that AnalysisStart
			/// runs for a sample weight of -1.
			/// </summary>
			int _gasT1 = 5; [Category("Valves"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Admin, Default(5)] public int GasT1 { get { return _gasT1; } set { _gasT1 = value; ConfigBase.OnChanged(); } }
			int _gasT2 = 3; [Category("Valves"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Admin, Default(3)] public int GasT2 { get { return _gasT2; } set { _gasT2 = value; ConfigBase.OnChanged(); } }
			/// <summary>
			/// Clamped to 1..10.
			/// </summary>
			int _timePurge = 5; [Category("Valves"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Default(5)] public int TimePurge { get { return _timePurge; } set { _timePurge = value; if (_timePurge < 1)_timePurge = 1; if (_timePurge > 10)_timePurge = 10; ConfigBase.OnChanged(); } }
			/// <summary>
			/// TimeChamber and TimeLance are floored at 0; AnalysisStart adds them, so Gas2 goes
			/// off TimeLance seconds after Gas1.
			/// </summary>
			int _timeChamber = 1; [Category("Valves"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Admin, Default(1)] public int TimeChamber { get { return _timeChamber; } set { _timeChamber = value; if (_timeChamber < 0)_timeChamber = 0; ConfigBase.OnChanged(); } }
			int _timeLance = 1; [Category("Valves"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Admin, Default(1)] public int TimeLance { get { return _timeLance; } set { _timeLance = value; if (_timeLance < 0)_timeLance = 0; ConfigBase.OnChanged(); } }
			/// <summary>
			/// Floored at 10; the status handler switches bit 0x10 off after this idle time.
			/// </summary>
			int _timeCoil = 15; [Category("Valves"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Default(15)] public int TimeCoil { get { return _timeCoil; } set { _timeCoil = value; if (_timeCoil < 10)_timeCoil = 10; ConfigBase.OnChanged(); } }
			int _timeVacuumCleaner = 10; [Category("Valves"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Default(10)] public int TimeVacuumCleaner { get { return _timeVacuumCleaner; } set { _timeVacuumCleaner = value; ConfigBase.OnChanged(); } }
			/// <summary>
			/// Floored at 10 and then capped by the profile maximum; because the cap is applied
			/// last, a profile maximum below 10 wins.
			/// </summary>
			int _timeGenerator = 15; [Category("Valves"), TypeConverter(typeof(Pelbenor.ConverterIntTime)), Admin, Default(15)] public int TimeGenerator { get { return _timeGenerator; } set { _timeGenerator = value; if (_timeGenerator < 10)_timeGenerator = 10; if (_timeGenerator > Profile.Instance.HiddenInductionFurnaceGeneratorTimeMax) _timeGenerator = Profile.Instance.HiddenInductionFurnaceGeneratorTimeMax; ConfigBase.OnChanged(); } }

			/// <summary>
			/// Seeds base-class defaults for keys this class doesn't declare; CreateProfile assigns
			/// the same TimeMin, TimeMax, NormalFlow and BaseLineOldDeviation values again on a new
			/// profile.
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
				SetDefault("NormalFlow", 2.7);
				SetDefault("BaseLineOldDeviation", 5);
			}
		}
		
		#endregion

		#region Hardware

		/// <summary>
		/// Each counter below grows by one per call while its condition holds and drops to zero
		/// otherwise, and is compared with a setting doubled, the same doubling AnalysisStart uses
		/// for Ticks. For example, TimeCoil 15 gives a limit of 30, so the bit goes off on the 32nd
		/// consecutive call, because the post-increment compares the old value.
		/// </summary>
		void PelbenorCom_StatusUpdatedUnsafe()
		{
			// _position2 here is the previous call's value because it is refreshed only at the
			// end. The alarm is posted to the main form's thread from the seventh consecutive call
			// with PWM at zero but its current reading above 50, and again on every further call
			// while that lasts.
			if (_position2 && PelbenorCom.PwmNow == 0 && PelbenorCom.PwmINow > 50)
			{
				if (_alarmTime++ > 5) FormMain.Instance.BeginInvoke(new MethodInvoker(() => { FormAlarm.AlarmDeviceOff(); }));
			}
			else _alarmTime = 0;

			// Blower receives the switch position and gas-saving state on every update.
			Blower.Do(_position2, _gasSaving);

			// While idle with bit 0x200000 set for more than TimeFlow*2 calls, clears the same
			// 0x200060 mask that EnableFlow sets; TimeFlow 0 disables gas saving, and
			// AutecResetFlowTimer restarts the count.
			if (!ChildComTest.PwmTest && !Analysis.IsRunning && _config.TimeFlow > 0 && (PelbenorCom.DigitalOutputs & 0x200000) != 0)
			{
				if (_gasSavingTime++ > _config.TimeFlow * 2)
				{
					_gasSaving = true;
					PelbenorCom.SetOut(0, 0x200060);
					ChildStatus.AddStatus(Pelbenor.Msg.Status.GasSaving);
				}
			}
			else _gasSavingTime = 0;

			// Bit 0x10 is the output AnalysisStart sets for quartz and HF generator; outside a run
			// it is switched off after TimeCoil.
			if (!ChildComTest.PwmTest && !Analysis.IsRunning && (PelbenorCom.DigitalOutputs & 0x10) != 0)
			{
				if (_coilTime++ > _config.TimeCoil * 2) PelbenorCom.SetOut(0, 0x10);
			}
			else _coilTime = 0;

			// Outside a run or PWM test, any non-zero PWM setpoint is cleared on every call.
			if (!ChildComTest.PwmTest && !Analysis.IsRunning && (PelbenorCom.PwmISet != 0 || PelbenorCom.PwmUSet != 0 || PelbenorCom.PwmPSet != 0 || PelbenorCom.PwmMax != 0)) PelbenorCom.SendPwm(0, 0, 0, 0);

			// Blower is slowed only at position 2, outside gas saving, and when it is neither
			// blocked nor already slow.
			if (!ChildComTest.PwmTest && !Analysis.IsRunning && _position2 && !_gasSaving && !Blower.Block && !Blower.Slow)
			{
				if (_blowerTime++ > _config.TimeBlower * 2) Blower.Slow = true;
			}
			else _blowerTime = 0;

			// Unlike the other timers this one also runs during an analysis; only the PWM test
			// suspends it.
			if (!ChildComTest.PwmTest && (PelbenorCom.DigitalOutputs & 0x80) != 0)
			{
				if (_vacuumTime++ > _config.TimeVacuumCleaner * 2) PelbenorCom.SetOut(0, 0x80);
			}
			else _vacuumTime = 0;

			// Independent of analysis state: PWM running for more than 240 calls (120 s at the
			// doubled scaling) is switched off, and Blower.Full is reasserted on each call while
			// it runs.
			if (PelbenorCom.PwmNow != 0)
			{
				if (_pwmTime++ > 120 * 2) PelbenorCom.SendPwm(0, 0, 0, 0);
				Blower.Full = true;
			}
			else _pwmTime = 0;

			// Refreshed last, so every check above used the previous reading; an ADC value above
			// 2.5 counts as position 2 and clears the power-switch error.
			_position2 = PelbenorCom.Adc[PelbenorCom.AdcPowerSwitch2] > 2.5;
			if (_position2) ChildStatus.DeleteStatus(Msg.Status.Error.PowerSwitch2);
			else ChildStatus.AddStatus(Msg.Status.Error.PowerSwitch2);

			Common.BaselineCheck();
		}


		/// <summary>
		/// Restores gas flow after gas saving; subscribed to Hook.Event and called once at the end
		/// of Init. It does nothing during an analysis, offline or during the PWM test, so it never
		/// changes outputs while AnalysisStart controls them.
		/// </summary>
		void EnableFlow()
		{
			if (!Analysis.IsRunning && !App.IsOfflineMode && !ChildComTest.PwmTest)
			{
				_gasSaving = false;
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				_gasSavingTime = 0;
				// Sets the whole 0x200060 mask if any of its three bits is clear, and sends
				// nothing when all three are already set.
				if ((PelbenorCom.DigitalOutputs & 0x200000) == 0 || (PelbenorCom.DigitalOutputs & 0x20) == 0 || (PelbenorCom.DigitalOutputs & 0x40) == 0) PelbenorCom.SetOut(0x200060, 0);
			}
		}

		/// <summary>
		/// Runs when PelbenorCom reports EEPROM data, such as after the ReadEEPROM request in Init;
		/// the two masks are passed to Common.CheckEEPROM as given.
		/// </summary>
		void PelbenorCom_EEPROMUpdated()
		{
			Common.CheckEEPROM(0x00000003, 0xFFFF7FFF);
		}
		#endregion

		#region Data

		/// <summary>
		/// Serializable result record stored in the "blob" column; Create hides the base factory so
		/// that new records carry this class's version string.
		/// </summary>
		[Serializable]
		public class BLOB : BLOBBase, Common.IBlobXml
		{
			string _version;
			public string Version { get { return _version; } set { _version = value; } }
			new public static CS802.BLOB Create()
			{
				CS802.BLOB blob = new CS802.BLOB();
				blob._version = "cs802.1.1";
				return blob;
			}
		}

		/// <summary>
		/// Refreshes the visible columns of a results row from its serialized blob; the column
		/// names must match those DataInit creates.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));

			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Ticks count doubled time, so integer division gives seconds: 121 ticks become 60.
			row["time"] = blob.Ticks / 2;
			row["application"] = blob.Application;

			if (Channel.Instance.IsElement('C')) row["c"] = Common.GetResult('C', blob, false);
			if (Channel.Instance.IsElement('S')) row["s"] = Common.GetResult('S', blob, false);

			double[][] data = Common.DecodeForCalculation(blob.Data);
			// Columns of channels not used in the run hold NaN instead of 0, so they stay distinct
			// from a real zero.
			for (int i = 0; i < Channel.Instance.Count; i++) if (blob.Channels[i])
				{
					row[Extension.AddIndex("channel", i)] = blob.Results[i];
					// Area passes only the stored linearity to Factor.CalculateResult, with
					// constant values for the remaining arguments.
					row[Extension.AddIndex("area", i)] = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
				}
				else
				{
					row[Extension.AddIndex("channel", i)] = double.NaN;
					row[Extension.AddIndex("area", i)] = double.NaN;
				}

			row["channels"] = Common.DecodeChannels(blob.Channels);
		}

		/// <summary>
		/// Rows.Find returns null for an unknown id, so the indexer throws and the catch logs the
		/// id and returns null.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id)
		{
			try
			{
				return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch (Exception ex)
			{
				App.DumpError(ex, "Can't CS802.GetBLOB for id = " + id);
				return null;
			}
		}
		#endregion

		#region Device and Setup

		/// <summary>
		/// Returns false, which stops startup, when the config files fail the check or, online,
		/// when the controller does not report version 2.
		/// </summary>
		public override bool StartupTest()
		{
			if (!Common.CheckConfigFiles(typeof(Config), null, null)) return false;

			if (!App.IsOfflineMode)
			{
				if (!PelbenorCom.IsVersion2)
				{
					FormStartup.LogMessage(String.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
					return false;
				}
				else
				{
					// Resets all outputs to 0x63 and keeps bit 0x8000 only if it was already set,
					// so 0x208063 becomes 0x8063.
					if ((PelbenorCom.DigitalOutputs & 0x00008000) != 0) PelbenorCom.DigitalOutputs = 0x00008063;
					else PelbenorCom.DigitalOutputs = 0x00000063;
					Blower.Slow = true;
				}
			}
			return true;
		}

		/// <summary>
		/// Linearity and MP calibration windows are created only for users above CommonUser.
		/// </summary>
		public override void Init(FormMain parent, bool config)
		{
			new ChildComTest { MdiParent = parent };
			if (App.UserLevel > (int)UserType.CommonUser)
			{
				new ChildLinearity { MdiParent = parent };
				new ChildMPCalibration { MdiParent = parent };
			}
			new ChildState { MdiParent = parent };
			ChildState.ShowItems(ChildState.Item.CS2002, ChildState.Item.None);
			new ChildBaseLineOld { MdiParent = parent };
			new ChildConfig { MdiParent = parent };
			new ChildGraph(10, false) { MdiParent = parent };
			new ChildAnalysis { MdiParent = parent };
			ChildAnalysis.ShowItems(ChildAnalysis.Item.CS2002, ChildAnalysis.Item.None);
			new ChildDataBase { MdiParent = parent };
			new ChildStatus { MdiParent = parent };
			new ChildReport { MdiParent = parent };
			new ChildLoader(false) { MdiParent = parent };
			new ChildCalibrate { MdiParent = parent };

			// From here on the status handler runs on each PelbenorCom update, and Hook.Event
			// triggers EnableFlow.
			PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
			PelbenorCom.EEPROMUpdated += PelbenorCom_EEPROMUpdated;
			Hook.Event += EnableFlow;

			// The EEPROM is requested before EnableFlow; the check runs when PelbenorCom_EEPROMUpdated
			// fires.
			if (!App.IsOfflineMode) PelbenorCom.ReadEEPROM();

			// Offline, this call returns without touching any output.
			EnableFlow();

			base.Init(parent, true);
		}

		/// <summary>
		/// Sets Blower.Zero only when the application is closing while online, before the base
		/// clean-up.
		/// </summary>
		public override void Deinit()
		{
			if (App.IsClosing && !App.IsOfflineMode) Blower.Zero = true;
			base.Deinit();
		}

		/// <summary>
		/// Builds a fresh configuration with per-element linearity: C channels get 10, S channels
		/// 30, and other channels keep the Factor default.
		/// </summary>
		public override void CreateProfile()
		{
			_config = new Config();
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				if (Channel.Instance.Channels[i] == 'C') _config.Factors[i].Linearity = 10;
				if (Channel.Instance.Channels[i] == 'S') _config.Factors[i].Linearity = 30;
			}
			_config.TimeMin = 30;
			_config.TimeMax = 60;
			_config.NormalFlow = 2.7;
			_config.BaseLineOldDeviation = 5;

			base.Deinit();
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}
		#endregion

		#region Analysis

		/// <summary>
		/// Creates a default Config on first use, so callers never receive null.
		/// </summary>
		public override ConfigBase GetConfig()
		{
			if (_config == null) _config = new Config();
			return _config;
		}

		/// <summary>
		/// The cast throws InvalidCastException for any other ConfigBase type; _config is replaced
		/// before the base class is told.
		/// </summary>
		public override void SetConfig(ConfigBase config)
		{
			_config = (Config)config; base.SetConfig(config);
		}
		/// <summary>
		/// State shared by the status handler, EnableFlow, AnalysisStart and AutecResetFlowTimer:
		/// the handler writes _position2 and _gasSaving, and the counters hold counts of
		/// consecutive calls.
		/// </summary>
		bool _position2;
		bool _gasSaving;
		int _gasSavingTime;
		int _coilTime;
		int _vacuumTime;
		int _blowerTime;
		int _pwmTime;
		int _alarmTime;

		/// <summary>
		/// Returns false only when stopped in the waits before the measurement loop; a stop inside
		/// the loop still runs post-wait and, unless IsAbort, stores results and returns true. A
		/// sampleWeight of -1 marks a gas calibration run.
		/// </summary>
		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			using (ComWait comWait = new ComWait())
			{
				// Cloned so that edits to _config during the run don't reach it.
				CS802.Config config = (CS802.Config)this._config.Clone();

				// Polls every 500 ms until the status handler reports position 2 and the blower is
				// not blocked.
				while (!_position2 || Blower.Block) { Thread.Sleep(500); if (Analysis.IsStop) return false; }

				// Sets 0x0C0000 for GasT1 seconds, clears 0x040000 for GasT2 seconds, then clears
				// 0x080000; a stop in either phase clears whichever of the two bits is still set.
				if (sampleWeight == -1)
				{
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT1);
					PelbenorCom.SetOut(0x0C0000, 0);
					for (int i = 0; i < config.GasT1 * 2; i++) { Thread.Sleep(500); if (Analysis.IsStop) { PelbenorCom.SetOut(0, 0x0C0000); return false; } }

					ChildStatus.SetStatus(Msg.Status.GasCalibrateT2);
					PelbenorCom.SetOut(0, 0x040000);
					for (int i = 0; i < config.GasT2 * 2; i++) { Thread.Sleep(500); if (Analysis.IsStop) { PelbenorCom.SetOut(0, 0x080000); return false; } }
					PelbenorCom.SetOut(0, 0x080000);
					Thread.Sleep(500);
				}

				// _useLoader is cleared right away, so the loader is used for this run only.
				if (_useLoader)
				{
					ChildStatus.SetStatus(Msg.Status.Loader);
					_useLoader = false;
					if (!Furnace.IsOpened(false)) Furnace.Use(true);

					PelbenorCom.SetOut(0x010000, 0);
					ChildStatus.SetInfo(Msg.Status.Info.LoaderWait);
					// Handshake: holds 0x010000 until input 0x80 goes low, releases it, then waits
					// for input 0x80 to go high again; a stop in the first wait releases the
					// output.
					do { comWait.Wait(); if (Analysis.IsStop) { PelbenorCom.SetOut(0, 0x010000); return false; } }
					while ((PelbenorCom.DigitalInputs & 0x80) != 0);

					PelbenorCom.SetOut(0, 0x010000);
					ChildStatus.SetInfo(Msg.Status.Info.LoaderBusy);
					do { comWait.Wait(); if (Analysis.IsStop) return false; }
					while ((PelbenorCom.DigitalInputs & 0x80) == 0);
				}

				Autec.AutecStatus = Autec.Status.Analysis;
				Autec.AutecDescription = Autec.StatusDescription.FurnaceClose;

				// Each wait below polls on comWait and returns false as soon as Analysis.IsStop is
				// set, leaving the outputs as they are.
				if (Furnace.IsOpened(true)) Furnace.Use(false);
				while (Furnace.IsOpened(true)) { comWait.Wait(); if (Analysis.IsStop) return false; }

				ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
				Autec.AutecDescription = Autec.StatusDescription.FlowCheck;
				while (!ChildState.IsFlowOk) { comWait.Wait(); if (Analysis.IsStop) return false; }

				ChildStatus.SetStatus(Msg.Status.Prepurge);
				Autec.AutecDescription = Autec.StatusDescription.Prepurging;
				// Skipped when the profile disables prepurge or AnalysisPrepurging is 0; 30 s
				// gives 60 sleeps of 500 ms.
				if (Profile.Instance.ChildAnalysisPrepurge && config.AnalysisPrepurging > 0) for (int i = 0; i < config.AnalysisPrepurging * 2; i++) { Thread.Sleep(500); if (Analysis.IsStop) return false; }


				ChildStatus.SetStatus(Msg.Status.Baseline);
				Autec.AutecDescription = Autec.StatusDescription.BaselineStability;
				while (!ChildBaseLineOld.IsStable) { comWait.Wait(); if (Analysis.IsStop) return false; }

				ArrayList[] dataTemp = new ArrayList[Channel.Instance.Count];
				// The capacity is only an initial size; the lists grow past TimeMin seconds as
				// needed.
				for (int i = 0; i < Channel.Instance.Count; i++) dataTemp[i] = new ArrayList(config.TimeMinArray[i] * 2);

				BLOB _blob = BLOB.Create();
				_blob.SampleID = sampleId;
				_blob.SampleWeight = sampleWeight;
				_blob.TimeMax = config.TimeMax;
				_blob.Ticks = 0;
				_blob.Application = config.Name;
				_blob.Pressure = ChildState.AtmosphericPressure;
				// Baseline averages are taken now and taken again when the integration delay ends.
				for (int i = 0; i < Channel.Instance.Count; i++) _blob.Averages[i] = ChildBaseLineOld.Average(i);

				// A channel is measured only if it exists and is enabled in the config.
				if (Channel.Instance.IsChannel(0) && config.Channel1) _blob.Channels[0] = true;
				if (Channel.Instance.IsChannel(1) && config.Channel2) _blob.Channels[1] = true;
				if (Channel.Instance.IsChannel(2) && config.Channel3) _blob.Channels[2] = true;
				if (Channel.Instance.IsChannel(3) && config.Channel4) _blob.Channels[3] = true;

				_blob.Comporator = config.ComporatorArray;
				for (int i = 0; i < Channel.Instance.Count; i++) _blob.Factors[i] = (Factor)config.Factors[i].Clone();

				// gas1Off is TimeChamber*2, gas2Off adds TimeLance*2 to it, and genOff is
				// TimeGenerator*2. With 1, 1 and 15 s these are 2, 4 and 30, so Gas1 goes off at
				// tick 3, Gas2 at tick 5 and PWM at tick 31, because the checks use ">".
				int gas1Off = config.TimeChamber * 2;
				int gas2Off = config.TimeLance * 2 + gas1Off;
				int genOff = config.TimeGenerator * 2;

				Comparator _comparator = new Comparator(config);

				// Channel numbers are concatenated, so channels 1 and 3 give "13".
				string mm = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
					Msg.Status.Info.SampleId, sampleId,
					Msg.Status.Info.SampleWeight, sampleWeight,
					Msg.Status.Info.Channels, _blob.Channels[0] ? "1" : "", _blob.Channels[1] ? "2" : "", _blob.Channels[2] ? "3" : "", _blob.Channels[3] ? "4" : "");

				// A zero delay shows the Analysis status at once.
				if (config.IntegrationDelay * 2 > 0)
					ChildStatus.SetStatus(Msg.Status.IntegrationDelay);
				else
					ChildStatus.SetStatus(Msg.Status.Analysis);
				Autec.AutecDescription = Autec.StatusDescription.Analysis;

				// Quartz and HF Generator
				PelbenorCom.SetOut(0x000010, 0);

				// Turn the Blower on
				if (_config.TimeBlower != 0)
					Blower.Full = true;

				// Heating on pwm
				PelbenorCom.SendPwm((int)(Math.Pow(config.HeaterMaxCurrent, 2) / Math.Pow(Profile.Instance.HeaterPwmIFactor, 2)), 0, (int)(Math.Pow(config.HeaterPower, 2) / Math.Pow(Profile.Instance.HeaterPwmPFactor, 2)), 255);
				_gasSavingTime = 0;
				// One second after heating starts, sets 0x020000 and clears both 0x0C0000 bits;
				// the end of the run clears 0x020000 again.
				if (sampleWeight == -1)
				{
					Thread.Sleep(1000);
					PelbenorCom.SetOut(0x020000, 0x0C0000);
				}

				// A failed wait is logged as a timeout but the tick still counts, so the timing
				// follows comWait calls.
				_blob.Ticks = 0;
				for (; ; _blob.Ticks++)
				{
					if (!comWait.Wait()) App.DumpError(null, "Analysis error - timeout");

					// Furnace checks start after tick 5 and only with PWM running at position 2;
					// they add errors to the status and do not end the run.
					if (_blob.Ticks > 5 && PelbenorCom.PwmNow != 0 && _position2)
					{
						if (PelbenorCom.Adc[PelbenorCom.AdcGridCurrent] > -20) ChildStatus.AddStatus(Msg.Status.Error.GridCurrent);
						if (PelbenorCom.PwmINow < 50) ChildStatus.AddStatus(Msg.Status.Error.FurnaceCurrent);
						if (PelbenorCom.PwmUNow < 1000) ChildStatus.AddStatus(Msg.Status.Error.FurnaceVoltage);
					}

					// Stop is checked before any output change, so a stop skips the switch-offs
					// below and goes on to post-wait.
					if (Analysis.IsStop) break;

					if (_blob.Ticks > gas1Off)
					{
						PelbenorCom.SetOut(0, 0x000002); // Turn the Gas1 off
						// Setting the threshold to int.MaxValue makes each switch-off happen once.
						gas1Off = int.MaxValue;
					}
					if (_blob.Ticks > gas2Off)
					{
						PelbenorCom.SetOut(0, 0x000008); // Turn the Gas2 off
						gas2Off = int.MaxValue;
					}
					// A TimeGenerator of 0 leaves PWM running until the loop ends.
					if (genOff > 0 && _blob.Ticks > genOff)
					{
						PelbenorCom.SendPwm(0, 0, 0, 0);
						genOff = int.MaxValue;
					}

					// Delay ticks still run the switch-offs above but collect no data.
					if (_blob.Ticks < config.IntegrationDelay * 2) continue;

					// At the first integration tick the baseline is read again; with a delay of 4
					// that is tick 8, which is also the first sample.
					if (_blob.Ticks == config.IntegrationDelay * 2)
					{
						ChildStatus.SetStatus(Msg.Status.Analysis);
						for (int i = 0; i < Channel.Instance.Count; i++) _blob.Averages[i] = ChildBaseLineOld.Average(i);
					}

					// Channels the comparator has stopped keep their data unchanged.
					for (int i = 0; i < Channel.Instance.Count; i++) if (_blob.Channels[i] && !_comparator.IsStopped[i])
						{
							// The drop of the reading below the baseline, scaled by NewIRFactor /
							// (NewIRFactor - 8 + average); a reading equal to the average gives 0.
							double x = (_blob.Averages[i] - PelbenorCom.Adc[i]) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + _blob.Averages[i]);
							dataTemp[i].Add(x);
							// Data gets a new array each tick, so the graph and EndCheck see the
							// whole series so far.
							_blob.Data[i] = (double[])dataTemp[i].ToArray(typeof(double));
						}

					ChildGraph.LoadGraph(_blob.Data, null, _blob.TimeMax, 10);

					// The comparator decides the end of the run; the info line below is skipped on
					// that tick.
					if (_comparator.EndCheck(_blob, config, false)) break;

					// Elapsed seconds over TimeMax, so tick 61 shows "30/60".
					string text = string.Concat(mm, Msg.Status.Info.Time, ": ", _blob.Ticks / 2, '/', _blob.TimeMax);
					ChildStatus.SetInfo(text);
				}

				ChildStatus.SetInfo(null);
				ChildStatus.SetStatus(Msg.Status.Postwaiting);
				Autec.AutecDescription = Autec.StatusDescription.Postwaiting;
				// Post-wait turns both gases on and stops PWM; a stop ends the wait early but not
				// the steps after it.
				if (Profile.Instance.ChildAnalysisPostwaiting && config.AnalysisPostwaiting > 0)
				{
					PelbenorCom.SetOut(0x00000A, 0); // Turn the Gas1 and Gas2 on
					PelbenorCom.SendPwm(0, 0, 0, 0); // Turn the Pwm off

					for (int i = 0; i < config.AnalysisPostwaiting * 2; i++) { Thread.Sleep(500); if (Analysis.IsStop) break; }
				}
				// The calibration run replaces the weight with BlankWeight*1000 before results are
				// computed.
				if (sampleWeight == -1)
				{
					PelbenorCom.SetOut(0, 0x020000); // Turn the Gas1 purge off
					_blob.SampleWeight = config.BlankWeight * 1000;
					Thread.Sleep(1000);
				}
				// Every run that reaches this point ends with Gas2 on and PWM off, whether or not
				// post-wait ran.
				PelbenorCom.SetOut(0x000008, 0); // Turn the Gas2 on
				PelbenorCom.SendPwm(0, 0, 0, 0); // Turn the Pwm off

				ChildStatus.SetStatus(null);
				Autec.AutecDescription = Autec.StatusDescription.FurnaceOpen;
				if (config.FurnaceOpen) Furnace.Use(true);
				// An abort skips the results; a plain stop still stores one.
				if (!Analysis.IsAbort)
				{
					Autec.AutecDescription = Autec.StatusDescription.Finalizing;

					// Results use the factors cloned into the blob, with the weight and the
					// pressure taken at run start.
					double[][] data = Common.DecodeForCalculation(_blob.Data);
					for (int i = 0; i < Channel.Instance.Count; i++)
						_blob.Results[i] = _blob.Factors[i].CalculateResult(data[i], _blob.SampleWeight, _blob.Pressure);

					// ResultAdd returns the id under which the blob is stored, which becomes the
					// Autec result time.
					Autec.ResultDateTime = ResultAdd(_blob);

					ChildStatus.SetResults(_blob, new FormatResult(), 'C', 'S', ' ', ' ');
					if (Channel.Instance.IsElement('C'))
					{
						Autec.ResultC = Common.GetResult('C', _blob, true);
						Autec.ResultCo2 = Autec.ResultC * 3.664;
						// The label is the last channel whose result equals the element result
						// exactly. A result of 1000 or more (GetResult caps it at 1000) is labelled
						// "-". The loop reads four results.
						for (int i = 0; i < 4; i++) if (_blob.Results[i] == Autec.ResultC) Autec.ResultCChannel = (i + 1).ToString();
						if (Autec.ResultC >= 1000) Autec.ResultCChannel = "-";
					}
					else { Autec.ResultC = 0; Autec.ResultCo2 = 0; Autec.ResultCChannel = "*"; }
					if (Channel.Instance.IsElement('S'))
					{
						Autec.ResultS = Common.GetResult('S', _blob, true);
						Autec.ResultSo3 = Autec.ResultS * 2.497;
						// The S channel label follows the same rule as the C label.
						for (int i = 0; i < 4; i++) if (_blob.Results[i] == Autec.ResultS) Autec.ResultSChannel = (i + 1).ToString();
						if (Autec.ResultS >= 1000) Autec.ResultSChannel = "-";
					}
					else { Autec.ResultS = 0; Autec.ResultSo3 = 0; Autec.ResultSChannel = "*"; }
					// Seconds measured, with the same halving as UpdateRow.
					Autec.ResultTime = _blob.Ticks / 2;
					Autec.Result1 = _blob.Results[0];
					Autec.Result2 = _blob.Results[1];
					Autec.Result3 = _blob.Results[2];
					Autec.Result4 = _blob.Results[3];
					Autec.AutecDescription = Autec.StatusDescription.ResultReady;
				}
			}
			return true;
		}
		#endregion

		#region Data and Report

		/// <summary>
		/// Column names here are the keys UpdateRow and GetReportItem read; "c" and "s" exist only
		/// for configured elements, which is why every read of them is guarded by the same
		/// IsElement check.
		/// </summary>
		public override void DataInit()
		{
			_results = new DataTable();
			DataColumn column;

			column = _results.Columns.Add("id", typeof(System.DateTime)); column.Caption = Msg.Column.DateTime;
			// The id is the primary key, which GetBLOB's Rows.Find relies on.
			_results.PrimaryKey = new DataColumn[] { column }; column.ExtendedProperties.Add("Formatter", new FormatId());

			// Serialized BLOB, hidden from display; UpdateRow derives every other column from it.
			column = _results.Columns.Add("blob", typeof(byte[])); column.ColumnMapping = MappingType.Hidden;
			column = _results.Columns.Add("sample", typeof(string)); column.Caption = Msg.Column.SampleId;
			column.ExtendedProperties.Add("ColumnAdjustable", null);

			if (Channel.Instance.IsElement('C'))
			{
				column = _results.Columns.Add("c", typeof(double)); column.Caption = Msg.Column.Carbon; column.ExtendedProperties.Add("ColumnAdjustable", null); column.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if (Channel.Instance.IsElement('S'))
			{
				column = _results.Columns.Add("s", typeof(double)); column.Caption = Msg.Column.Sulphur; column.ExtendedProperties.Add("ColumnAdjustable", null); column.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			column = _results.Columns.Add("channels", typeof(string)); column.Caption = Msg.Column.Channels; column.ExtendedProperties.Add("ColumnAdjustable", null);
			column = _results.Columns.Add("weight", typeof(double)); column.Caption = Msg.Column.Weight; column.ExtendedProperties.Add("ColumnAdjustable", null); column.ExtendedProperties.Add("Formatter", new FormatWeight());
			column = _results.Columns.Add("time", typeof(int)); column.Caption = Msg.Column.Time; column.ExtendedProperties.Add("ColumnAdjustable", null);
			column = _results.Columns.Add("application", typeof(string)); column.Caption = Msg.Column.Application; column.ExtendedProperties.Add("ColumnAdjustable", null);
			for (int i = 0; i < Channel.Instance.Count; i++) { column = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double)); column.Caption = Extension.AddIndex(Msg.Column.Channel, i); column.ExtendedProperties.Add("ColumnAdjustable", null); column.ExtendedProperties.Add("Formatter", new FormatResult()); }
			for (int i = 0; i < Channel.Instance.Count; i++) { column = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double)); column.Caption = Extension.AddIndex(Msg.Column.Area, i); column.ExtendedProperties.Add("ColumnAdjustable", null); }

			// Sorting by id lets DefaultView.Find(id) work in GetSampleDescription and
			// GetReportItem.
			_results.DefaultView.Sort = string.Format("{0} ASC", "id");
		}

		/// <summary>
		/// Loads graphs for the selected ids and returns info lines: details of the first id for
		/// power users, and carbon and sulphur statistics when more than one id is selected. Null
		/// ids clear the graph and return null.
		/// </summary>
		public override string[] CurrentChanged(DateTime[] ids)
		{
			if (ids != null)
			{
				BLOB blob = (BLOB)GetBLOB(ids[0]);
				// Four graph slots per id: id k fills slots 4k to 4k+3, and unused slots stay
				// null.
				double[][] data = new double[(ids.Length * 4)][];
				// The graph axis spans the largest TimeMax in the selection.
				int tMax = blob.TimeMax;
				for (int id = 0; id < ids.Length; id++)
				{
					BLOB _blob = (BLOB)GetBLOB(ids[id]);
					if (_blob.Data != null) for (int i = 0; i < _blob.Data.Length; i++) data[id * 4 + i] = _blob.Data[i];
					if (_blob.TimeMax > tMax) tMax = _blob.TimeMax;
				}

				ChildGraph.LoadGraph(data, ids, tMax, 10);
				ArrayList all = new ArrayList();

				// User Level
				if (App.UserLevel > (int)UserType.CommonUser)
				{
					all.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for (int i = 0; i < Channel.Instance.Count; i++)
					{
						string text = "- " + i + ": ";
						if (!blob.Channels[i]) text += "* ";
						if (blob.Data[i] != null) text += "[" + blob.Data[i].Length + "]";
						all.Add(text);

						// Each channel gets two lines: the stored result after unit correction
						// with its raw value, then a recalculation with the current
						// configuration's factors.
						double valueCorrected = blob.Results[i];
						valueCorrected = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), valueCorrected, false);
						all.Add(string.Format("{0} ({1})", FormatResult.Format(valueCorrected), blob.Results[i].ToString(App.NumberFormat)));
						valueCorrected = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure);
						valueCorrected = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), valueCorrected, false);
						all.Add(string.Format("{0} ({1})", FormatResult.Format(valueCorrected), valueCorrected.ToString(App.NumberFormat)));
					}
				}

				// Statistic
				if (ids != null && ids.Length > 1)
				{
					// Results of 1000 or more are left out of the statistics.
					ArrayList aC = new ArrayList();
					ArrayList aS = new ArrayList();
					foreach (System.DateTime id in ids)
					{
						blob = (BLOB)GetBLOB(id);
						double value = Common.GetResult('C', blob, false);
						if (value < 1000) aC.Add(value);
						value = Common.GetResult('S', blob, false);
						if (value < 1000) aS.Add(value);
					}
					double average = (double)App.CalculateAverage((double[])aC.ToArray(typeof(double)));
					double deviation = (double)App.CalculateDeviation((double[])aC.ToArray(typeof(double)));
					// A section is added only when the deviation is a number; the relative
					// deviation is deviation*100/average, so 0.01 at an average of 0.5 gives 2 %.
					if (!double.IsNaN(deviation))
					{
						all.Add(null); all.Add(Lngo.Txt("Devices.Data.Info.Carbon")); all.Add(average.ToString("F5")); all.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
					average = (double)App.CalculateAverage((double[])aS.ToArray(typeof(double)));
					deviation = (double)App.CalculateDeviation((double[])aS.ToArray(typeof(double)));
					if (!double.IsNaN(deviation))
					{
						all.Add(null); all.Add(Lngo.Txt("Devices.Data.Info.Sulphur")); all.Add(average.ToString("F5")); all.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
				}
				return (string[])all.ToArray(typeof(string));
			}
			else
			{
				// Clears the graph but keeps the axis at the current TimeMax.
				ChildGraph.LoadGraph(null, null, _config.TimeMax, 10);
				return null;
			}
		}

		public override string GetSampleDescription(DateTime id)
		{
			// DefaultView.Find returns -1 for an unknown id, which makes the indexer throw.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string text = row["sample"].ToString();
			if (Channel.Instance.IsElement('C')) text += string.Format(" ({0})", FormatResult.Format(row["c"]));
			if (Channel.Instance.IsElement('S')) text += string.Format(" ({0})", FormatResult.Format(row["s"]));
			return text;
		}

		/// <summary>
		/// The field order must match the order in which GetReportItem adds sub-items; per-channel
		/// fields count for statistics but are not displayed.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ArrayList all = new ArrayList();
			ChildReport.FieldInfo fi;

			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.DateTime; all.Add(fi);
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.SampleId; all.Add(fi);
			if (Channel.Instance.IsElement('C')) { fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Carbon; fi.Statistic = true; all.Add(fi); }
			if (Channel.Instance.IsElement('S')) { fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Sulphur; fi.Statistic = true; all.Add(fi); }
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Channels; all.Add(fi);
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Weight; all.Add(fi);
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Time; all.Add(fi);
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Application; all.Add(fi);
			// REPORT FIELDS TO PRINT
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) { fi = new ChildReport.FieldInfo(); fi.Name = Extension.AddIndex(Msg.Column.Channel, i); fi.Statistic = true; fi.Display = false; all.Add(fi); }
			// Recalculated, Calibration and Area fields follow the Channel fields, each for the
			// existing channels among the first four.
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) { fi = new ChildReport.FieldInfo(); fi.Name = Extension.AddIndex(Msg.Column.Recalculated, i); fi.Statistic = true; fi.Display = false; all.Add(fi); }
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) { fi = new ChildReport.FieldInfo(); fi.Name = Extension.AddIndex(Msg.Column.Calibration, i); fi.Statistic = true; fi.Display = false; all.Add(fi); }
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) { fi = new ChildReport.FieldInfo(); fi.Name = Extension.AddIndex(Msg.Column.Area, i); fi.Statistic = true; fi.Display = false; all.Add(fi); }
			return (ChildReport.FieldInfo[])all.ToArray(typeof(ChildReport.FieldInfo));
		}

		/// <summary>
		/// Values of 1000 or more keep their text but get NaN as value, so report statistics skip
		/// them.
		/// </summary>
		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView dataRow = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])dataRow["blob"], typeof(BLOB));
			double[][] data = Common.DecodeForCalculation(blob.Data);

			ArrayList all = new ArrayList();
			ChildReport.SubItemInfo si;
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.DateTime; si.Text = FormatId.Format(id); si.Value = id; all.Add(si);
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.SampleId; si.Text = blob.SampleID.ToString(); all.Add(si);
			if (Channel.Instance.IsElement('C')) { si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Carbon; si.Value = dataRow["c"]; si.Text = FormatResult.Format(si.Value); if ((double)si.Value >= 1000) si.Value = double.NaN; all.Add(si); }
			if (Channel.Instance.IsElement('S')) { si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Sulphur; si.Value = dataRow["s"]; si.Text = FormatResult.Format(si.Value); if ((double)si.Value >= 1000) si.Value = double.NaN; all.Add(si); }			
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Channels; si.Text = dataRow["channels"].ToString(); all.Add(si);
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Weight; si.Text = FormatWeight.Format(dataRow["weight"]); all.Add(si);
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Time; si.Text = dataRow["time"].ToString(); all.Add(si);
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Application; si.Text = dataRow["application"].ToString(); all.Add(si);

			// REPORT FIELD TO PRINT															
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) { si = new ChildReport.SubItemInfo(); si.Name = Extension.AddIndex(Msg.Column.Channel, i); si.Value = blob.Results[i]; si.Text = FormatResult.Format(si.Value); if ((double)si.Value >= 1000) si.Value = double.NaN; all.Add(si); }
			// Recalculated uses the current _config factors, not those stored in the blob, so it
			// changes when the calibration changes.
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
				{
					si = new ChildReport.SubItemInfo(); si.Name = Extension.AddIndex(Msg.Column.Recalculated, i); si.Value = this._config.Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
					si.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)si.Value, false);
					si.Text = FormatResult.Format(si.Value); if ((double)si.Value >= 1000) si.Value = double.NaN; all.Add(si);
				}
			// Calibration shows the factor stored with the result at run time.
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) { si = new ChildReport.SubItemInfo(); si.Name = Extension.AddIndex(Msg.Column.Calibration, i); si.Value = blob.Factors[i].Calibration; si.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat); all.Add(si); }
			// Same area computation as in UpdateRow.
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) { si = new ChildReport.SubItemInfo(); si.Name = Extension.AddIndex(Msg.Column.Area, i); si.Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100); si.Text = ((double)si.Value).ToString(App.NumberFormat); all.Add(si); }
			ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
			ii.Index = all.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return ii;
		}

		/// <summary>
		/// The CO2 and SO3 multipliers are the ones AnalysisStart uses for the Autec values; SO4 is
		/// exported only here.
		/// </summary>
		public override LimsData LimsExport(DateTime id)
		{
			BLOBBase blob = GetBLOB(id);
			LimsData limsData = new LimsData();
			if (Channel.Instance.IsElement('C'))
			{
				double result = Common.GetResult('C', blob, true);
				limsData.AddResult(LimsData.Element.c, result);
				double co2 = result * 3.664;
				limsData.AddResult(LimsData.Element.co2, co2);
			}
			if (Channel.Instance.IsElement('S'))
			{
				double result = Common.GetResult('S', blob, true);
				limsData.AddResult(LimsData.Element.s, result);
				double so3 = result * 2.497;
				limsData.AddResult(LimsData.Element.so3, so3);
				double so4 = result * 2.996;
				limsData.AddResult(LimsData.Element.so4, so4);
			}
			return limsData;
		}
		#endregion

		#region Autec communication interface

		/// <summary>
		/// Restarts the gas-saving count, which postpones gas saving by a full TimeFlow window.
		/// </summary>
		public override void AutecResetFlowTimer()
		{
			_gasSavingTime = 0;
		}
		#endregion
	}
}
