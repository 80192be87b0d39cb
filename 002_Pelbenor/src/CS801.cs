/*
 * Runs one analyzer model: its configuration, its timed measurement sequence, and the result table
 * it builds from serialized BLOBs. Init opens the child windows and subscribes the status callback
 * and EnableFlow. Between runs these two switch output bits on, time them out, and share the
 * _flowTime and _coilTime counters. AnalysisStart works on a cloned Config and steps through the
 * optional gas calibration, loader, furnace, flow, prepurge and baseline waits. It then samples
 * each selected channel once per tick into a BLOB until the comparator ends the run, and stores
 * the result through ResultAdd. DataInit builds the DataTable that UpdateRow fills from each BLOB,
 * and the report, LIMS and graph methods read those rows or deserialize their BLOBs through
 * GetBLOB.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Shares _config, _flowTime and _coilTime between the status callback, EnableFlow,
	/// AnalysisStart and AutecResetFlowTimer, so a counter reset in one of them restarts the
	/// timeout seen by the others.
	/// </summary>
	public class CS801 : DeviceBase
	{
		#region Meta

		/// <summary>
		/// Analysis configuration.
		/// </summary>
		public class Config : ConfigBase, Common.IFurnaceInduction, Common.IGasCalibration, Common.IAutec, Common.IDevice
		{
			/// <summary>
			/// Each property stores its value, clamps it in the setter where a range applies, and
			/// only then calls OnChanged, so listeners never see an out-of-range value. Field
			/// initializers bypass the setters, so each default must already lie inside its range.
			/// </summary>
			[Category("Analysis")]
			[Admin]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool FurnaceOpen
			{
				get { return _furnaceOpen; }
				set { _furnaceOpen = value; OnChanged(); }
			}
			bool _furnaceOpen = true;

			/// <summary>
			/// Only an upper bound is enforced: 12 becomes 8, but 0 or a negative value is kept.
			/// AnalysisStart treats a value of 0 or less as "no delay" and stops the baseline
			/// before sampling.
			/// </summary>
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterInt))]
			[Default(4)]
			public int IntegrationDelay
			{
				get { return _integrationDelay; }
				set
				{
					_integrationDelay = value; if (_integrationDelay > 8) _integrationDelay = 8; OnChanged();
				}
			}
			int _integrationDelay = 4;

			/// <summary>
			/// The value is in seconds, clamped to 0..180; AnalysisStart waits it out in 500 ms
			/// steps, so 180 gives 360 sleeps. Only used when
			/// Profile.Instance.ChildAnalysisPrepurge is set.
			/// </summary>
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(0)]
			public int AnalysisPrepurging
			{
				get { return _analysisPrepurging; }
				set
				{
					_analysisPrepurging = value;
					if (_analysisPrepurging < 0) _analysisPrepurging = 0;
					if (_analysisPrepurging > 180) _analysisPrepurging = 180;
					OnChanged();
				}
			}
			int _analysisPrepurging = 0;

			/// <summary>
			/// Clamped to 0..600 seconds, for example 700 becomes 600. AnalysisStart only applies
			/// it when Profile.Instance.ChildAnalysisPostwaiting is set.
			/// </summary>
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(0)]
			public int AnalysisPostwaiting
			{
				get { return _analysisPostwaiting; }
				set
				{
					_analysisPostwaiting = value;
					if (_analysisPostwaiting < 0) _analysisPostwaiting = 0;
					if (_analysisPostwaiting > 600) _analysisPostwaiting = 600;
					OnChanged();
				}
			}
			int _analysisPostwaiting = 0;

			/// <summary>
			/// These device constants have no clamping and are not read anywhere in this class;
			/// they are kept here only as configuration values.
			/// </summary>
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(45.0)]
			public double DeviceIRTMin
			{
				get { return _deviceIRTMin; }
				set { _deviceIRTMin = value; OnChanged(); }
			}
			double _deviceIRTMin = 45.0;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(60.0)]
			public double DeviceIRTMax
			{
				get { return _deviceIRTMax; }
				set { _deviceIRTMax = value; OnChanged(); }
			}
			double _deviceIRTMax = 60.0;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(180.0)]
			public double DeviceNormalFlow
			{
				get { return _deviceNormalFlow; }
				set { _deviceNormalFlow = value; OnChanged(); }
			}
			double _deviceNormalFlow = 180.0;
			
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(-3.9667)]
			public double DevicePumpValveK
			{
				get { return _devicePumpValveK; }
				set { _devicePumpValveK = value; OnChanged(); }
			}
			double _devicePumpValveK = -3.9667;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(20.095)]
			public double DevicePumpValveB
			{
				get { return _devicePumpValveB; }
				set { _devicePumpValveB = value; OnChanged(); }
			}
			double _devicePumpValveB = 20.095;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6.0)]
			public double DevicePumpValveMin
			{
				get { return _devicePumpValveMin; }
				set { _devicePumpValveMin = value; OnChanged(); }
			}
			double _devicePumpValveMin = 6.0;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(14.0)]
			public double DevicePumpValveMax
			{
				get { return _devicePumpValveMax; }
				set { _devicePumpValveMax = value; OnChanged(); }
			}
			double _devicePumpValveMax = 14.0;

			/// <summary>
			/// GasT1 and GasT2 are the two phase lengths, in seconds, of the gas calibration run
			/// (sample weight -1). Each second becomes two 500 ms sleeps with a stop check between
			/// them.
			/// </summary>
			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(5)]
			public int GasT1
			{
				get { return _gasT1; }
				set { _gasT1 = value; OnChanged(); }
			}
			int _gasT1 = 5;

			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(3)]
			public int GasT2
			{
				get { return _gasT2; }
				set { _gasT2 = value; OnChanged(); }
			}
			int _gasT2 = 3;

			/// <summary>
			/// Clamped to 1..10 seconds, for example 0 becomes 1 and 15 becomes 10.
			/// </summary>
			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(5)]
			public int TimePurge
			{
				get { return _timePurge; }
				set
				{
					_timePurge = value;
					if (_timePurge < 1) _timePurge = 1;
					if (_timePurge > 10) _timePurge = 10;
					OnChanged();
				}
			}
			int _timePurge = 5;

			/// <summary>
			/// Converted to ticks by doubling in AnalysisStart, where it sets the tick after which
			/// the chamber output step happens. Negative values clamp to 0, so that step then
			/// happens at tick 1.
			/// </summary>
			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(1)]
			public int TimeChamber
			{
				get { return _timeChamber; }
				set
				{
					_timeChamber = value;
					if (_timeChamber < 0) _timeChamber = 0;
					OnChanged();
				}
			}
			int _timeChamber = 1;

			/// <summary>
			/// Added on top of the chamber ticks, so the lance step always comes at or after the
			/// chamber step.
			/// </summary>
			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(1)]
			public int TimeLance
			{
				get { return _timeLance; }
				set
				{
					_timeLance = value; if (_timeLance < 0) _timeLance = 0; OnChanged();
				}
			}
			int _timeLance = 1;

			/// <summary>
			/// Floor of 10 seconds and no upper bound. The status callback compares its coil
			/// counter against TimeCoil * 2, so the default of 15 turns bit 128 off on the 31st
			/// consecutive update that sees it on.
			/// </summary>
			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(15)]
			public int TimeCoil
			{
				get { return _timeCoil; }
				set
				{
					_timeCoil = value; if (_timeCoil < 10) _timeCoil = 10; OnChanged();
				}
			}
			int _timeCoil = 15;

			/// <summary>
			/// The floor is applied before the profile maximum. If
			/// HiddenInductionFurnaceGeneratorTimeMax is below 10, the maximum wins: with a maximum
			/// of 8, an input of 5 is first raised to 10 and then lowered to 8.
			/// </summary>
			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(15)]
			public int TimeGenerator
			{
				get { return _timeGenerator; }
				set
				{
					_timeGenerator = value;
					if (_timeGenerator < 10) _timeGenerator = 10;
					if (_timeGenerator > Profile.Instance.HiddenInductionFurnaceGeneratorTimeMax)
						_timeGenerator = Profile.Instance.HiddenInductionFurnaceGeneratorTimeMax;
					OnChanged();
				}
			}
			int _timeGenerator = 15;

			/// <summary>
			/// Autec.CheckConfig runs after the new value is stored and OnChanged has fired, so the
			/// check sees the updated setting.
			/// </summary>
			[Category("Misc")]
			[Admin]
			[TypeConverter(typeof(ConverterEnumAutec))]
			[Default("")]
			public string UseAutecCommunication
			{
				get { return _useAutecCommunication; }
				set { _useAutecCommunication = value; OnChanged(); Autec.CheckConfig(); }
			}
			string _useAutecCommunication = "";

			/// <summary>
			/// Base-class settings are given defaults by property name string, so a misspelled name
			/// would not match any property. BaseLineOldDeviation only gets a default when the
			/// profile uses the new IR path.
			/// </summary>
			public Config()
			{
				SetDefault("TimeMin", 30);
				SetDefault("TimeMin1", 30);
				SetDefault("TimeMin2", 30);
				SetDefault("TimeMin3", 30);
				SetDefault("TimeMin4", 30);
				SetDefault("TimeMax", 60);
				SetDefault("TimeMax1", 60);
				SetDefault("TimeMax2", 60);
				SetDefault("TimeMax3", 60);
				SetDefault("TimeMax4", 60);
				SetDefault("NormalFlow", 2.7);
				if (Profile.Instance.NewIR) SetDefault("BaseLineOldDeviation", 5);
			}
		}

		/// <summary>
		/// Binary large object - container for result data.
		/// </summary>
		[Serializable]
		public new class BLOB : BLOBBase, Common.IBlobXml
		{
			/// <summary>
			/// Set only by Create, so a BLOB made with a plain constructor has a null version until
			/// a value is assigned or deserialized into it.
			/// </summary>
			private string _version;

			public string Version
			{
				get { return _version; }
				set { _version = value; }
			}

			/// <summary>
			/// Create a new BLOB.
			/// </summary>
			new public static BLOB Create()
			{
				// Hides the base Create so that every result made by AnalysisStart carries the
				// "cs801.1.1" version tag.
				BLOB blob = new BLOB();
				blob._version = "cs801.1.1";
				return blob;
			}
		}

		#endregion Meta

		#region IDevice

		/// <summary>
		/// Set up main menu.
		/// </summary>
		/// <param name="parent">Parent MDI window.</param>
		/// <param name="config">True to open configuration after setup is done.</param>
		public override void Init(FormMain parent, bool config)
		{
			// The linearity and calibration windows are only created for users above CommonUser
			// level. Windows created here stay alive through their MdiParent even though no
			// reference is kept.
			new ChildComTest() { MdiParent = parent };
			if (App.UserLevel > (int)UserType.CommonUser)
			{
				new ChildLinearity() { MdiParent = parent };
				new ChildMPCalibration() { MdiParent = parent };
			}
			new ChildState() { MdiParent = parent };
			ChildState.ShowItems(ChildState.Item.CS2001, ChildState.Item.None);
			new ChildBaseLineOld() { MdiParent = parent };
			new ChildConfig() { MdiParent = parent };
			new ChildGraph(10.0, false) { MdiParent = parent };
			new ChildAnalysis() { MdiParent = parent };
			ChildAnalysis.ShowItems(ChildAnalysis.Item.CS800, ChildAnalysis.Item.None);
			new ChildDataBase() { MdiParent = parent };
			new ChildStatus() { MdiParent = parent };
			new ChildReport() { MdiParent = parent };
			new ChildLoader(false) { MdiParent = parent };
			new ChildCalibrate() { MdiParent = parent };
			// The status callback and the Hook event are subscribed before EnableFlow runs once
			// directly, so the flow output is switched on at startup and again on every Hook
			// event. The base is always told to open the configuration, whatever the config
			// argument says.
			PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
			Hook.Event += EnableFlow;
			EnableFlow();
			base.Init(parent, true);
		}

		/// <summary>
		/// Between analyses this counts consecutive status updates that see an output bit on, and
		/// switches the bit off once the count passes twice the configured time. Each run of
		/// updates with the bit off resets its counter to zero. With TimeFlow 0 or less, the flow
		/// timeout is disabled entirely. Common.BaselineCheck runs on every update, including while
		/// an analysis is running.
		/// </summary>
		new void PelbenorCom_StatusUpdatedUnsafe()
		{
			if (!Analysis.IsRunning)
			{
				// Requests an internal ADC reading on every 20th update, that is, whenever the
				// counter is a multiple of 20.
				if (!Analysis.IsRunning && PelbenorCom.Counter % 20 == 0) PelbenorCom.SendAdcInternal();
				if (_config.TimeFlow > 0)
				{
					if ((PelbenorCom.DigitalOutputs & 32) != 0)
					{
						_flowTime++;
						// Example: TimeFlow 10 gives a limit of 20, so the 21st consecutive update
						// with bit 32 on posts the GasSaving status and switches the bit off.
						if (_flowTime > _config.TimeFlow * 2)
						{
							ChildStatus.AddStatus(Msg.Status.GasSaving, true);
							PelbenorCom.SetOut(0, 32);
							_flowTime = 0;
						}
					}
					else _flowTime = 0;
				}
				if ((PelbenorCom.DigitalOutputs & 128) != 0)
				{
					_coilTime++;
					if (_coilTime > _config.TimeCoil * 2)
					{
						PelbenorCom.SetOut(0, 128);
						_coilTime = 0;
					}
				}
				else _coilTime = 0;
			}
			Common.BaselineCheck();
		}

		/// <summary>
		/// Undoes the gas-saving timeout: it clears its status, restarts the count and switches bit
		/// 32 back on if it is off. It does nothing during an analysis or in offline mode, so it
		/// cannot interfere with the output pattern of a running sequence.
		/// </summary>
		void EnableFlow()
		{
			if (!Analysis.IsRunning && !App.IsOfflineMode)
			{
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				_flowTime = 0;
				if ((PelbenorCom.DigitalOutputs & 32) == 0) PelbenorCom.SetOut(32, 0);
			}
		}

		/// <summary>
		/// Create default configuration.
		/// </summary>
		public override void CreateProfile()
		{
			// Replaces the whole configuration, then gives carbon and sulphur channels their own
			// linearity defaults, chosen by the channel letters in Channel.Instance.Channels.
			// Other letters keep the Config default.
			_config = new Config();
			for (int c = 0; c < Channel.Instance.Count; c++)
			{
				if (Channel.Instance.Channels[c] == 'C') _config.Factors[c].Linearity = 10; /* Carbon default */
				if (Channel.Instance.Channels[c] == 'S') _config.Factors[c].Linearity = 30; /* Sulphur default */
			}
			_config.TimeMin = 30;
			_config.TimeMax = 60;
			_config.NormalFlow = 2.7;
			if (Profile.Instance.NewIR)	_config.BaseLineOldDeviation = 5;
			// Deinit runs after the new Config is in place, and the graph colours are reset for
			// it.
			Deinit();
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		/// <summary>
		/// Get configuration.
		/// </summary>
		/// <returns>Configuration file instance.</returns>
		public override ConfigBase GetConfig()
		{
			// Creates a default Config on first access, so callers never receive null.
			if (_config == null) _config = new Config();
			return _config;
		}

		/// <summary>
		/// Set configuration.
		/// </summary>
		/// <param name="config">Configuration file instance.</param>
		public override void SetConfig(ConfigBase config)
		{
			// The cast throws InvalidCastException if a configuration for another device type is
			// passed in. _config is set before the base call so that this class already holds it.
			_config = (Config)config;
			base.SetConfig(config);
		}

		/// <summary>
		/// Startup test.
		/// </summary>
		public override bool StartupTest()
		{
			// Fails if the configuration files are missing or invalid, and rejects communication
			// version 2. In offline mode the hardware checks are skipped and the test passes on
			// the configuration check alone.
			if (!Common.CheckConfigFiles(typeof(Config), null, null))
			{
				return false;
			}
			if (!App.IsOfflineMode)
			{
				if (PelbenorCom.IsVersion2)
				{
					FormStartup.LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
					return false;
				}
				// Only the low 15 bits of DigitalOutputs are compared with the expected stored
				// pattern 0x00C. On a mismatch, both values are logged, the pattern is written
				// back and stored, and the test still succeeds.
				ushort eeprom = 0x00C;
				if (eeprom != (PelbenorCom.DigitalOutputs & 0x7FFF))
				{
					FormStartup.LogMessage(Msg.Startup.Eeprom, FormStartup.StateUpdateMode.None);
					FormStartup.LogMessage(string.Format("{0}, {1}", PelbenorCom.DigitalOutputs, eeprom), FormStartup.StateUpdateMode.None);
					PelbenorCom.DigitalOutputs = eeprom;
					PelbenorCom.SendStoreOutputs(eeprom);
				}
			}
			return true;
		}
		#endregion IDevice

		#region IAnalyzer

		/// <summary>
		/// Starts analyze procedure.
		/// </summary>
		/// <param name="sampleWeight">Sample weight, -1 to perform a gas calibration.</param>
		/// <param name="sampleId">Sample identification.</param>
		/// <returns>True on success.</returns>
		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			// All waits use this ComWait, and the using block disposes it on every early return.
			// The run works on a clone of _config, so editing the configuration during a run does
			// not change that run.
			using (ComWait wait = new ComWait())
			{
				Config confItem = (Config)_config.Clone();
				ArrayList[] data = new ArrayList[Channel.Instance.Count];

				// A sample weight of -1 selects gas calibration. Throughout this method, SetOut's
				// first argument holds the bits to switch on and the second the bits to switch
				// off, as the paired calls show. Phase one switches on 0x1800 for GasT1 seconds,
				// then 0x1000 goes off for GasT2 seconds, then 0x800 goes off.
				if (sampleWeight == -1)
				{
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
					PelbenorCom.SetOut(0x1800, 0);
					for (int i = 0; i < confItem.GasT1 * 2; i++)
					{
						Thread.Sleep(500);
						if (Analysis.IsStop)
						{
							// A stop during phase one switches both calibration bits off, while a
							// stop during phase two only needs 0x800 because 0x1000 is already
							// off.
							PelbenorCom.SetOut(0, 0x1800);
							return false;
						}
					}
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
					PelbenorCom.SetOut( 0, 0x1000);
					for(int i = 0; i < confItem.GasT2 * 2; i++)
					{
						Thread.Sleep(500);
						if (Analysis.IsStop) 
						{
							PelbenorCom.SetOut(0, 0x800);
							return false;
						}
					}
					PelbenorCom.SetOut(0, 0x800);
					Thread.Sleep(500);
				}
                
				// The loader flag is cleared before waiting, so it applies to one run only. This
				// is a handshake on input bit 0x8000: with 0x4000 on, the code waits for the input
				// to drop, then switches 0x4000 off and waits for the input to rise again.
				if (_useLoader)
				{
					ChildStatus.SetStatus(Msg.Status.Loader, false);
					_useLoader = false;
					if (!Furnace.IsOpened(false)) Furnace.Use(true, false);
					PelbenorCom.SetOut(0x4000, 0);
					ChildStatus.SetInfo(Msg.Status.Info.LoaderWait);
					do
					{
						wait.Wait();
						if (Analysis.IsStop)
						{
							PelbenorCom.SetOut(0, 0x4000);
							return false;
						}
					}
					while ((PelbenorCom.DigitalInputs & 0x8000) != 0);
					PelbenorCom.SetOut(0, 0x4000);
					ChildStatus.SetInfo(Msg.Status.Info.LoaderBusy);
					do
					{
						wait.Wait();
						if (Analysis.IsStop) return false;
					}
					while ((PelbenorCom.DigitalInputs & 0x8000) == 0);
				}

				// Each wait below loops on ChildState or ChildBaseLineOld flags that other code
				// updates, and returns false as soon as Analysis.IsStop is set. Outputs already
				// switched on at that point are left as they are.
				Autec.AutecStatus = Autec.Status.Analysis;
				Autec.AutecDescription = Autec.StatusDescription.FurnaceClose;
				if (Furnace.IsOpened(true)) Furnace.Use(false, false);
				while (Furnace.IsOpened(true))
				{
					wait.Wait();
					if (Analysis.IsStop) return false;
				}

				ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
				Autec.AutecDescription = Autec.StatusDescription.FlowCheck;
				while (!ChildState.IsFlowOk)
				{
					wait.Wait();
					if (Analysis.IsStop) return false;
				}

				ChildStatus.SetStatus(Msg.Status.Prepurge, false);
				Autec.AutecDescription = Autec.StatusDescription.Prepurging;
				if (Profile.Instance.ChildAnalysisPrepurge && confItem.AnalysisPrepurging > 0)
				{
					for (int i = 0; i < confItem.AnalysisPrepurging * 2; i++)
					{
						Thread.Sleep(500);
						if (Analysis.IsStop) return false;
					}
				}

				ChildStatus.SetStatus(Msg.Status.Baseline, false);
				Autec.AutecDescription = Autec.StatusDescription.BaselineStability;
                while (!ChildBaseLineOld.IsStable)
				{
					wait.Wait();
					if (Analysis.IsStop) return false;
				}
				// With no integration delay, the baseline stops here, before the averages below
				// are read, so sampling starts on a frozen baseline.
				if (confItem.IntegrationDelay <= 0) ChildBaseLineOld.Stop();

				// Capacity is only a hint taken from TimeMinArray. The lists grow as needed when a
				// run lasts longer.
				for (int i = 0; i < Channel.Instance.Count; i++) data[i] = new ArrayList(confItem.TimeMinArray[i] * 2);
				
				BLOB blob = BLOB.Create();
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = confItem.TimeMax;
				blob.Ticks = 0;
				blob.Application = confItem.Name;
				blob.Pressure = ChildState.AtmosphericPressure;
				// These averages are provisional. When there is an integration delay, they are
				// read again at the tick where the delay ends.
				for (int i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
				// A channel is recorded only if the hardware has it and the application enables
				// it, so Channels can be false for a channel that exists.
				if (Channel.Instance.IsChannel(0) && confItem.Channel1) blob.Channels[0] = true;
				if (Channel.Instance.IsChannel(1) && confItem.Channel2) blob.Channels[1] = true;
				if (Channel.Instance.IsChannel(2) && confItem.Channel3) blob.Channels[2] = true;
				if (Channel.Instance.IsChannel(3) && confItem.Channel4) blob.Channels[3] = true;
				blob.Comporator = confItem.ComporatorArray;
				for (int i = 0; i < Channel.Instance.Count; i++) blob.Factors[i] = (Factor)confItem.Factors[i].Clone();
				// Tick deadlines are counted in half-second ticks. With the defaults TimeChamber
				// 1, TimeLance 1 and TimeGenerator 15, the chamber step fires at tick 3, the lance
				// step at tick 5 (2 + 2 = 4 must be exceeded), and the generator step at tick 31.
				int timeChamber = confItem.TimeChamber * 2;
				int timeLance = confItem.TimeLance * 2 + timeChamber;
				int timeGenerator = confItem.TimeGenerator * 2;
				Comparator comparator = new Comparator(confItem);
				string status = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
					Msg.Status.Info.SampleId, sampleId,
					Msg.Status.Info.SampleWeight, sampleWeight,
					Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");
				if (confItem.IntegrationDelay * 2 > 0) ChildStatus.SetStatus(Msg.Status.IntegrationDelay, false);
				else ChildStatus.SetStatus(Msg.Status.Analysis, false);
				Autec.AutecDescription = Autec.StatusDescription.Analysis;
				// The counters are reset here so that the idle timeouts in the status callback
				// start from zero after this run.
				PelbenorCom.SetOut(0xA2, 0);
				_flowTime = 0;
				_coilTime = 0;

				if (sampleWeight == -1)
				{
					Thread.Sleep(1000);
					PelbenorCom.SetOut(0x2000, 0x1800);
				}

				// Runs until the comparator reports the end or a stop is requested. A stop here
				// breaks out instead of returning, so post-waiting, the output reset and the
				// furnace opening below still happen. A failed wait is logged as a timeout, but
				// sampling continues.
				for (blob.Ticks = 0; ; blob.Ticks++)
				{
					if (!wait.Wait()) App.DumpError(null, "Analysis error - timeout");

					if (Analysis.IsStop) break;
					// Setting a deadline to int.MaxValue makes its output step fire exactly once.
					if (blob.Ticks > timeChamber) { PelbenorCom.SetOut(0x100, 8); timeChamber = int.MaxValue; }
					if (blob.Ticks > timeLance) { PelbenorCom.SetOut(0, 0x40); timeLance = int.MaxValue; }
					if (timeGenerator > 0 && blob.Ticks > timeGenerator) { PelbenorCom.SetOut(0, 2); timeGenerator = int.MaxValue; }
					// Ticks before the integration delay only drive the timed outputs. With
					// IntegrationDelay 4, ticks 0 to 7 are skipped, and at tick 8 the baseline is
					// stopped, the averages are re-read and the first sample is stored.
					if (blob.Ticks < confItem.IntegrationDelay * 2) continue;
					if (blob.Ticks == confItem.IntegrationDelay * 2)
					{
						ChildStatus.SetStatus(Msg.Status.Analysis, false);
						ChildBaseLineOld.Stop();
						for (int i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
					}
					// Channels the comparator has already stopped keep their last data array and
					// get no new samples.
					for (int i = 0; i < Channel.Instance.Count; i++) if (blob.Channels[i] && !comparator.IsStopped[i])
						{
							// Without the new IR path, a sample is the reading minus the baseline.
							// With it, for example, average 100, reading 90 and factor 20 give
							// (100 - 90) * 20 / (20 - 8 + 100) = 200 / 112 ≈ 1.786.
							double adc = Profile.Instance.NewIR ? (blob.Averages[i] - PelbenorCom.Adc[i]) *
								Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) : PelbenorCom.Adc[i] - blob.Averages[i];
							data[i].Add(adc);
							// The whole array is rebuilt every tick so that the graph and the
							// comparator always see the complete series so far.
							blob.Data[i] = (double[])data[i].ToArray(typeof(double));
						}
					ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10.0, null);
					if (comparator.EndCheck(blob, confItem, false))
					{
						break;
					}
					// Ticks / 2 uses integer division, so tick 61 shows as 30 seconds.
					string info = string.Format("{0}{1}: {2}/{3}", status, Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
					ChildStatus.SetInfo(info);
				}
				ChildStatus.SetInfo(null);
				ChildStatus.SetStatus(Msg.Status.Postwaiting, false);
				Autec.AutecDescription = Autec.StatusDescription.Postwaiting;
				// With post-waiting enabled, a stop request cuts the wait short, and a run that
				// was already stopped leaves it after a single 500 ms sleep.
				if (Profile.Instance.ChildAnalysisPostwaiting && confItem.AnalysisPostwaiting > 0)
				{
					PelbenorCom.SetOut(0x68, 0x102);
					for (int i = 0; i < confItem.AnalysisPostwaiting * 2; i++)
					{
						Thread.Sleep(500);
						if (Analysis.IsStop) break;
					}
				}

				// For a gas calibration run, the result is calculated with the configured blank
				// weight times 1000 instead of the -1 marker.
				if (sampleWeight == -1)
				{
					PelbenorCom.SetOut(0, 0x2000);
					blob.SampleWeight = confItem.BlankWeight * 1000;
					Thread.Sleep(1000);
				}
				// Switches 0x40 back on and 2 off, the bits the lance and generator steps changed,
				// whether or not those deadlines were reached.
				PelbenorCom.SetOut(0x40, 2);
				ChildStatus.SetStatus(null, false);
				Autec.AutecDescription = Autec.StatusDescription.FurnaceOpen;
				if (confItem.FurnaceOpen) Furnace.Use(true, false);

				// Only a non-aborted run is evaluated and stored. A stopped run still gets results
				// from the data collected so far.
				if (!Analysis.IsAbort)
				{
					Autec.AutecDescription = Autec.StatusDescription.Finalizing;
					double[][] factorData = Common.DecodeForCalculation(blob.Data);
					for (int i = 0; i < Channel.Instance.Count; i++) blob.Results[i] = blob.Factors[i].CalculateResult(factorData[i], blob.SampleWeight, blob.Pressure);

					// The date and time returned by ResultAdd is what Autec reports as the result
					// time.
					Autec.ResultDateTime = ResultAdd(blob);
					ChildStatus.SetResults(blob, new FormatResult(), 'C', 'S', ' ', ' ');
					if (Channel.Instance.IsElement('C'))
					{
						Autec.ResultC = Common.GetResult('C', blob, true);
						Autec.ResultCo2 = Autec.ResultC * 3.664;
						// Scans four result slots, and the last one equal to the element result
						// names the channel. This assumes blob.Results holds at least four
						// entries, as do Result1 to Result4 below.
						for (int i = 0; i < 4; i++) if (blob.Results[i] == Autec.ResultC) Autec.ResultCChannel = (i + 1).ToString();
						// Common.GetResult clamps results above 1000 to 1000, so 1000 or more counts
						// as having no valid result and no channel is named.
						if (Autec.ResultC >= 1000) Autec.ResultCChannel = "-";
					}
					else
					{
						// Without the element, Autec gets zero values and "*" as the channel
						// marker, as distinct from "-" for an out-of-range result.
						Autec.ResultC = 0;
						Autec.ResultCo2 = 0;
						Autec.ResultCChannel = "*";
					}
					if (Channel.Instance.IsElement('S'))
					{
						Autec.ResultS = Common.GetResult('S', blob, true);
						Autec.ResultSo3 = Autec.ResultS * 2.497;
						for (int i = 0; i < 4; i++) if (blob.Results[i] == Autec.ResultS) Autec.ResultSChannel = (i + 1).ToString();
						if (Autec.ResultS >= 1000) Autec.ResultSChannel = "-";
					}
					else
					{
						Autec.ResultS = 0;
						Autec.ResultSo3 = 0;
						Autec.ResultSChannel = "*";
					}
					Autec.ResultTime = blob.Ticks / 2;
					Autec.Result1 = blob.Results[0];
					Autec.Result2 = blob.Results[1];
					Autec.Result3 = blob.Results[2];
					Autec.Result4 = blob.Results[3];
					Autec.AutecDescription = Autec.StatusDescription.ResultReady;
				}
			}
			return true;
		}

		/// <summary>
		/// Reset flow timer.
		/// </summary>
		public override void AutecResetFlowTimer()
		{
			// Restarts the gas-saving count, so the flow output gets a full TimeFlow * 2 updates
			// before the status callback switches it off.
			_flowTime = 0;
		}

		#endregion IAnalyzer

		#region IDataBase

		/// <summary>
		/// Initialize results data table.
		/// </summary>
		public override void DataInit()
		{
			// The id column is the primary key, so GetBLOB's Rows.Find works on it. The view sort
			// at the end lets DefaultView.Find look up ids in GetSampleDescription and
			// GetReportItem.
			_results = new DataTable();
			DataColumn columnId = _results.Columns.Add("id", typeof(DateTime));
			_results.PrimaryKey = new DataColumn[] { columnId };
			columnId.Caption = Msg.Column.DateTime;
			columnId.ExtendedProperties.Add("Formatter", new FormatId());
			DataColumn columnBlob = _results.Columns.Add("blob", typeof(byte[]));
			columnBlob.ColumnMapping = MappingType.Hidden;
			DataColumn column;
			column = _results.Columns.Add("sample", typeof(string));
			column.Caption = Msg.Column.SampleId;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			// The c and s columns exist only when the channel layout contains that element, so
			// UpdateRow and the report code check IsElement before using them.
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
			// One result column and one area column per channel, named through Extension.AddIndex.
			// UpdateRow and GetReportItem must build the same names.
			for (int c = 0; c < Channel.Instance.Count; c++)
			{
				column = _results.Columns.Add(Extension.AddIndex("channel", c), typeof(double));
				column.Caption = Extension.AddIndex(Msg.Column.Channel, c);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
				column.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			for (int c = 0; c < Channel.Instance.Count; c++)
			{
				column = _results.Columns.Add(Extension.AddIndex("area", c), typeof(double));
				column.Caption = Extension.AddIndex(Msg.Column.Area, c);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
			}
			_results.DefaultView.Sort = string.Format("{0} ASC", columnId.ColumnName);
		}

		/// <summary>
		/// Fill row columns from its BLOB.
		/// </summary>
		/// <param name="row">Row to update.</param>
		protected override void UpdateRow(DataRow row)
		{
			// All display columns are rebuilt from the serialized BLOB, so the BLOB is the only
			// stored source of a row. Time is stored in seconds as Ticks / 2.
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			row["time"] = blob.Ticks / 2;
			row["application"] = blob.Application;
			if (Channel.Instance.IsElement('C')) row["c"] = Common.GetResult('C', blob, false);
			if (Channel.Instance.IsElement('S')) row["s"] = Common.GetResult('S', blob, false);
			double[][] data = Common.DecodeForCalculation(blob.Data);
			for (int c = 0; c < Channel.Instance.Count; c++)
			{
				if (blob.Channels[c])
				{
					row[Extension.AddIndex("channel", c)] = blob.Results[c];
					// The area uses only the stored linearity plus fixed arguments to
					// Factor.CalculateResult, not the full stored factor. Unselected channels get
					// NaN in both columns.
					row[Extension.AddIndex("area", c)] = Factor.CalculateResult(data[c], blob.Factors[c].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
				}
				else
				{
					row[Extension.AddIndex("channel", c)] = double.NaN;
					row[Extension.AddIndex("area", c)] = double.NaN;
				}
			}
			row["channels"] = Common.DecodeChannels(blob.Channels);
		}

		/// <summary>
		/// Current row has changed.
		/// </summary>
		/// <param name="ids">Identifications.</param>
		/// <returns>Text info.</returns>
		public override string[] CurrentChanged(DateTime[] ids)
		{
			// A null id array clears the graph to the current TimeMax and returns no info lines.
			if (ids != null)
			{
				BLOBBase blob = GetBLOB(ids[0]);
				// Four graph slots are reserved per id, and the slot is id index * 4 + channel.
				// For example, the second id's channel 2 goes to slot 6. The graph's time axis
				// uses the largest TimeMax among the selected results.
				double[][] data = new double[ids.Length * 4][];
				int timeMax = blob.TimeMax;
				for (int i = 0; i < ids.Length; i++)
				{
					BLOBBase blobTmp = GetBLOB(ids[i]);
					if (blobTmp.Data != null)
					{
						for (int j = 0; j < blobTmp.Data.Length; j++)
							data[i * 4 + j] = blobTmp.Data[j];
					}
					if (blobTmp.TimeMax > timeMax)
						timeMax = blobTmp.TimeMax;
				}
				ChildGraph.LoadGraph(data, ids, timeMax, 10, null);
				ArrayList info = new ArrayList();
                // Power users get per-channel details for the first selected id: its data length,
                // and the stored result shown both with unit correction and raw. It is then
                // recalculated with the current configuration's factors for comparison, and "*"
                // marks a channel that was not selected in that run.
                if (App.UserLevel > (int)UserType.CommonUser)
				{
					info.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for (int i = 0; i < Channel.Instance.Count; i++)
					{
						string channel = string.Format("- {0}: ", i);
						if (!blob.Channels[i]) channel += "* ";
						if (blob.Data[i] != null) channel += string.Format("[{0}]", blob.Data[i].Length);
						info.Add(channel);
						double result = blob.Results[i];
						result = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), result, false);
						info.Add(string.Format("{0} ({1})", FormatResult.Format(result), blob.Results[i].ToString(App.NumberFormat)));
						result = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure);
						result = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), result, false);
						info.Add(string.Format("{0} ({1})", FormatResult.Format(result), result.ToString(App.NumberFormat)));
					}
				}
				// Results of 1000 or more are excluded before averaging. A group whose deviation
				// comes back NaN is left out of the info. The relative deviation is deviation *
				// 100 / average, so average 0.5 with deviation 0.01 shows 2 %.
				if (ids != null && ids.Length > 1)
				{
					ArrayList results = new ArrayList();
					ArrayList results2 = new ArrayList();
					foreach (DateTime id in ids)
					{
						blob = GetBLOB(id);
						double value = Common.GetResult('C', blob, false);
						if (value < 1000) results.Add(value);
						value = Common.GetResult('S', blob, false);
						if (value < 1000) results2.Add(value);
					}
					double average = App.CalculateAverage((double[])results.ToArray(typeof(double)));
					double deviation = App.CalculateDeviation((double[])results.ToArray(typeof(double)));
					if (!double.IsNaN(deviation))
					{
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
						info.Add(average.ToString("F5"));
						info.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
					average = App.CalculateAverage((double[])results2.ToArray(typeof(double)));
					deviation = App.CalculateDeviation((double[])results2.ToArray(typeof(double)));
					if (!double.IsNaN(deviation))
					{
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
						info.Add(average.ToString("F5"));
						info.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
				}
				return (string[])info.ToArray(typeof(string));
			}
			ChildGraph.LoadGraph(null, null, _config.TimeMax, 10, null);
			return null;
		}

		/// <summary>
		/// Get sample description for the specified row.
		/// </summary>
		/// <param name="id">Row identification.</param>
		/// <returns>Sample description.</returns>
		public override string GetSampleDescription(DateTime id)
		{
			// If the id is not in the view, Find returns -1 and the indexer throws.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string s = row["sample"].ToString();
			if (Channel.Instance.IsElement('C')) s += string.Format(" ({0})", FormatResult.Format(row["c"]));
			if (Channel.Instance.IsElement('S')) s += string.Format(" ({0})", FormatResult.Format(row["s"]));
			return s;
		}

		/// <summary>
		/// Get description for every colum.
		/// </summary>
		/// <returns>Array of fields for report.</returns>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			// The fields are built in the same order and with the same names as the subitems in
			// GetReportItem: date, sample, C, S, channels, weight, time, application, then four
			// per-channel groups. Any change has to be made in both methods.
			ArrayList fields = new ArrayList();
			ChildReport.FieldInfo field;
			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.DateTime;
			fields.Add(field);
			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.SampleId;
			fields.Add(field);
			if (Channel.Instance.IsElement('C'))
			{
				field = new ChildReport.FieldInfo();
				field.Name = Msg.Column.Carbon;
				field.Statistic = true;
				fields.Add(field);
			}
			if (Channel.Instance.IsElement('S'))
			{
				field = new ChildReport.FieldInfo();
				field.Name = Msg.Column.Sulphur;
				field.Statistic = true;
				fields.Add(field);
			}
			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.Channels;
			fields.Add(field);
			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.Weight;
			fields.Add(field);
			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.Time;
			fields.Add(field);
			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.Application;
			fields.Add(field);
			// Only channels present in the hardware get a field. The per-channel fields are marked
			// for statistics but hidden by default.
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
				{
					field = new ChildReport.FieldInfo();
					field.Name = Extension.AddIndex(Msg.Column.Channel, i);
					field.Statistic = true;
					field.Display = false;
					fields.Add(field);
				}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
				{
					field = new ChildReport.FieldInfo();
					field.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
					field.Statistic = true;
					field.Display = false;
					fields.Add(field);
				}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
				{
					field = new ChildReport.FieldInfo();
					field.Name = Extension.AddIndex(Msg.Column.Calibration, i);
					field.Statistic = true;
					field.Display = false;
					fields.Add(field);
				}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
				{
					field = new ChildReport.FieldInfo();
					field.Name = Extension.AddIndex(Msg.Column.Area, i);
					field.Statistic = true;
					field.Display = false;
					fields.Add(field);
				}
			return (ChildReport.FieldInfo[])fields.ToArray(typeof(ChildReport.FieldInfo));
		}

		/// <summary>
		/// Get report object for specified row.
		/// </summary>
		/// <param name="id">Row identification.</param>
		/// <returns>Report object.</returns>
		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			// The sample text comes from the BLOB, while element results, channels, weight, time
			// and application come from the table row that UpdateRow filled.
			double[][] data = Common.DecodeForCalculation(blob.Data);
			ArrayList subitems = new ArrayList();
			ChildReport.SubItemInfo subitem = new ChildReport.SubItemInfo();
			subitem.Name = Msg.Column.DateTime;
			subitem.Text = FormatId.Format(id);
			subitem.Value = id;
			subitems.Add(subitem);
			subitem = new ChildReport.SubItemInfo();
			subitem.Name = Msg.Column.SampleId;
			subitem.Text = blob.SampleID.ToString();
			subitems.Add(subitem);
			if (Channel.Instance.IsElement('C'))
			{
				subitem = new ChildReport.SubItemInfo();
				subitem.Name = Msg.Column.Carbon;
				subitem.Value = row["c"];
				subitem.Text = FormatResult.Format(subitem.Value);
				// Results of 1000 or more keep their formatted text, but their Value becomes NaN
				// for the statistics fields. The same rule applies to the C, S, channel and
				// recalculated values.
				if ((double)subitem.Value >= 1000)
					subitem.Value = double.NaN;
				subitems.Add(subitem);
			}
			if (Channel.Instance.IsElement('S'))
			{
				subitem = new ChildReport.SubItemInfo();
				subitem.Name = Msg.Column.Sulphur;
				subitem.Value = row["s"];
				subitem.Text = FormatResult.Format(subitem.Value);
				if ((double)subitem.Value >= 1000)
					subitem.Value = double.NaN;
				subitems.Add(subitem);
			}
			subitem = new ChildReport.SubItemInfo();
			subitem.Name = Msg.Column.Channels;
			subitem.Text = row["channels"].ToString();
			subitems.Add(subitem);
			subitem = new ChildReport.SubItemInfo();
			subitem.Name = Msg.Column.Weight;
			subitem.Text = FormatWeight.Format(row["weight"]);
			subitems.Add(subitem);
			subitem = new ChildReport.SubItemInfo();
			subitem.Name = Msg.Column.Time;
			subitem.Text = row["time"].ToString();
			subitems.Add(subitem);
			subitem = new ChildReport.SubItemInfo();
			subitem.Name = Msg.Column.Application;
			subitem.Text = row["application"].ToString();
			subitems.Add(subitem);
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
				{
					subitem = new ChildReport.SubItemInfo();
					subitem.Name = Extension.AddIndex(Msg.Column.Channel, i);
					subitem.Value = blob.Results[i];
					subitem.Text = FormatResult.Format(subitem.Value);
					if ((double)subitem.Value >= 1000)
						subitem.Value = double.NaN;
					subitems.Add(subitem);
				}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
				{
					subitem = new ChildReport.SubItemInfo();
					subitem.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
					// The recalculated value applies the current configuration's factors and unit
					// correction to the stored data, so it can differ from the channel result
					// stored at analysis time.
					subitem.Value = _config.Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
					subitem.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)subitem.Value, false);
					subitem.Text = FormatResult.Format(subitem.Value);
					if ((double)subitem.Value >= 1000)
						subitem.Value = double.NaN;
					subitems.Add(subitem);
				}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
				{
					subitem = new ChildReport.SubItemInfo();
					subitem.Name = Extension.AddIndex(Msg.Column.Calibration, i);
					subitem.Value = blob.Factors[i].Calibration;
					subitem.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
					subitems.Add(subitem);
				}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
				{
					subitem = new ChildReport.SubItemInfo();
					subitem.Name = Extension.AddIndex(Msg.Column.Area, i);
					subitem.Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
					subitem.Text = ((double)subitem.Value).ToString(App.NumberFormat);
					subitems.Add(subitem);
				}
			ChildReport.ItemInfo item = new ChildReport.ItemInfo();
			item.Index = subitems.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return item;
		}

		/// <summary>
		/// Get result data in LIMS format for the specified row.
		/// </summary>
		/// <param name="id">Row identification.</param>
		/// <returns>LIMS data object.</returns>
		public override LimsData LimsExport(DateTime id)
		{
			BLOBBase blob = GetBLOB(id);
			LimsData data = new LimsData();
			// Each element adds its own result and its derived values: carbon is scaled by 3.664
			// for co2, and sulphur by 2.497 for so3 and by 2.996 for so4.
			if (Channel.Instance.IsElement('C'))
			{
				double result = Common.GetResult('C', blob, true);
				data.AddResult(LimsData.Element.c, result);
				double result2 = result * 3.664;
				data.AddResult(LimsData.Element.co2, result2);
			}
			if (Channel.Instance.IsElement('S'))
			{
				double result = Common.GetResult('S', blob, true);
				data.AddResult(LimsData.Element.s, result);
				double result2 = result * 2.497;
				data.AddResult(LimsData.Element.so3, result2);
				double result3 = result * 2.996;
				data.AddResult(LimsData.Element.so4, result3);
			}
			return data;
		}

		/// <summary>
		/// Get BLOB instance for specified result row.
		/// </summary>
		/// <param name="id">Row identification.</param>
		/// <returns>BLOB instance.</returns>
		public override BLOBBase GetBLOB(DateTime id)
		{
			// A missing id gives a null row from Rows.Find, so the indexer throws. That and any
			// other failure, such as a failed deserialization, is logged and returns null, and
			// callers must allow for it.
			try
			{
				return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch (Exception exc)
			{
				App.DumpError(exc, "Can't CS801.GetBLOB for id = " + id);
				return null;
			}
		}
		#endregion IDataBase


		/// <summary>
		/// Created lazily by GetConfig, replaced by CreateProfile and SetConfig, and cloned at the
		/// start of each analysis.
		/// </summary>
		Config _config = null;
		/// <summary>
		/// Both counters count status updates, not seconds. AnalysisStart resets both at the start
		/// of sampling, EnableFlow and AutecResetFlowTimer reset _flowTime, and the status callback
		/// resets each one when its bit is off.
		/// </summary>
		int _flowTime = 0;
		int _coilTime = 0;
	}
}
