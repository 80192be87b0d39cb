/*
 * Runs one instrument model's measurement cycle and stores its results. Config holds the tunable
 * timings and limits. AnalysisStart steps through a staged loop that switches digital outputs and
 * the fourth DAC value, samples the ADC channels and packs the curves into a serialized BLOB that
 * it saves through ResultAdd. Init opens the child windows and hooks Com_ComEvent, which on each
 * communication event watches the inputs for faults and times some outputs; EnableFlow, hooked to
 * Hook.Event, turns the gas back on. DataInit defines the result table that UpdateRow fills, and
 * the read-back methods find rows by their DateTime id. Time is counted in ticks, two per unit of
 * configured time, matching the 500 ms sleeps used elsewhere.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

namespace Pelbenor
{
	public class ON900 : DeviceBase
	{
		/// <summary>
		/// Settings for this device, edited through a property grid. Every setter calls OnChanged
		/// so that a change is noticed, and each [Default] value repeats the initial value of its
		/// backing field. Properties marked Browsable(false) are not shown in the grid but still
		/// take part in the config.
		/// </summary>
		public class Config : ConfigBase, Common.ITCCell, Common.IGasCalibration, Common.IDevice
		{
			/// <summary>
			/// When on, and only if the sample-drop stage actually ran (noDelay), the drop output
			/// is pulsed again for four half-second steps after the analysis ends.
			/// </summary>
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(false)]
			public bool SampleDropAfter 
			{
				get {return memberSampleDropAfter;}
				set {memberSampleDropAfter = value; OnChanged();}
			}
			bool memberSampleDropAfter = false;

			/// <summary>
			/// Number of time units to wait after the first drop before the extra shake pulse in
			/// stage 7; zero skips the pulse.
			/// </summary>
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(3)]
			public int SampleShake 
			{
				get {return memberSampleShake;}
				set {memberSampleShake = value; OnChanged();}
			}
			int memberSampleShake = 3;

			[Category("Analysis")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(0)]
			public int AnalysisPostwaiting 
			{
				get {return memberAnalysisPostwaiting;}
				set 
				{
					memberAnalysisPostwaiting = value;
					// The value is clamped into 0..180 before OnChanged runs, so setting -5 stores
					// 0 and setting 200 stores 180.
					if (memberAnalysisPostwaiting < 0) memberAnalysisPostwaiting = 0;
					if (memberAnalysisPostwaiting > 180) memberAnalysisPostwaiting = 180;
					OnChanged();
				}
			}
			int memberAnalysisPostwaiting = 0;

			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(45.0)]
			[Admin]
			public double DeviceIRTMin 
			{
				get {return memberDeviceIRTMin;}
				set {memberDeviceIRTMin = value; OnChanged();}
			}
			double memberDeviceIRTMin = 45.0;
	
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(60.0)]
			[Admin]
			public double DeviceIRTMax 
			{
				get {return memberDeviceIRTMax;}
				set {memberDeviceIRTMax = value; OnChanged();}
			}
			double memberDeviceIRTMax = 60.0;
	
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(15.0)]
			[Admin]
			public double DeviceNormalFlow 
			{
				get {return memberDeviceNormalFlow;}
				set {memberDeviceNormalFlow = value; OnChanged();}
			}
			double memberDeviceNormalFlow = 15.0;
	
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(5.4545)]
			[Admin]
			public double DevicePumpValveK 
			{
				get {return memberDevicePumpValveK;}
				set {memberDevicePumpValveK = value; OnChanged();}
			}
			double memberDevicePumpValveK = 5.4545;
	
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			[Admin]
			public double DevicePumpValveB 
			{
				get {return memberDevicePumpValveB;}
				set {memberDevicePumpValveB = value; OnChanged();}
			}
			double memberDevicePumpValveB = 0.0;
	
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6.0)]
			[Admin]
			public double DevicePumpValveMin 
			{
				get {return memberDevicePumpValveMin;}
				set {memberDevicePumpValveMin = value; OnChanged();}
			}
			double memberDevicePumpValveMin = 6.0;
	
			[Category("Device")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(18.0)]
			[Admin]
			public double DevicePumpValveMax 
			{
				get {return memberDevicePumpValveMax;}
				set {memberDevicePumpValveMax = value; OnChanged();}
			}
			double memberDevicePumpValveMax = 18.0;

			/// <summary>
			/// Length of the outgassing stage; stage 1 waits until the tick count reaches twice
			/// this value.
			/// </summary>
			[Browsable(false)]
			[Default(30)]
			public int TimeOutgas 
			{
				get {return memberTimeOutgas;}
				set {memberTimeOutgas = value; OnChanged();}
			}
			int memberTimeOutgas = 30;

			/// <summary>
			/// Fourth DAC value applied during outgassing, but only for a real sample and not for a
			/// gas calibration (sampleWeight == -1).
			/// </summary>
			[Browsable(false)]
			[Default(4.0)]
			public double PowerOutgas 
			{
				get {return memberPowerOutgas;}
				set {memberPowerOutgas = value; OnChanged();}
			}
			double memberPowerOutgas = 4.0;

			/// <summary>
			/// When true, the output with mask 2 is left on between outgassing and analysis, and
			/// the DAC is held at the first TCLevel Power1 value instead of being driven to -5.
			/// </summary>
			[Browsable(false)]
			[Default(false)]
			public bool ContinousPower 
			{
				get {return memberContinousPower;}
				set {memberContinousPower = value; OnChanged();}
			}
			bool memberContinousPower = false;

			/// <summary>
			/// Routes stage 2 into the manual-load stages 3 to 5 and skips the automatic sample
			/// drop in stage 6.
			/// </summary>
			[Browsable(false)]
			[Default(false)]
			public bool ManualLoad 
			{
				get {return memberManualLoad;}
				set {memberManualLoad = value; OnChanged();}
			}
			bool memberManualLoad = false;

			/// <summary>
			/// Power ramp segments that stage 8 expands into one DAC value per tick. AnalysisStart
			/// copies this array before it starts, so the ramp uses the entries as they were at the
			/// start.
			/// </summary>
			[Browsable(false)]
			public Common.TCLevelClass[] TCLevel
			{
				get {return memberTCLevel;}
				set {memberTCLevel = value; OnChanged();}
			}
			Common.TCLevelClass[] memberTCLevel = new Common.TCLevelClass[]
				{new Common.TCLevelClass(30, 3.0, 3.0)};

			[Browsable(false)]
			[Default(10)]
			public int TimePurge 
			{
				get {return memberTimePurge;}
				set {memberTimePurge = value; OnChanged();}
			}
			int memberTimePurge = 10;

			[Browsable(false)]
			[Default(20)]
			public int TimeStability 
			{
				get {return memberTimeStability;}
				set {memberTimeStability = value; OnChanged();}
			}
			int memberTimeStability = 20;

			/// <summary>
			/// Stage 9 starts integrating only after the smaller of this and IntegrationDelayTC, in
			/// ticks; up to its own delay, an IR channel's samples are replaced by its baseline.
			/// </summary>
			[Browsable(false)]
			[Default(0)]
			public int IntegrationDelayIR 
			{
				get {return memberIntegrationDelayIR;}
				set {memberIntegrationDelayIR = value; OnChanged();}
			}
			int memberIntegrationDelayIR = 0;

			[Browsable(false)]
			[Default(0)]
			public int IntegrationDelayTC 
			{
				get {return memberIntegrationDelayTC;}
				set {memberIntegrationDelayTC = value; OnChanged();}
			}
			int memberIntegrationDelayTC = 0;

			/// <summary>
			/// Gas-calibration timing. For GasT1 units the outputs with mask 6144 stay on, then the
			/// mask 4096 is dropped for GasT2 units before mask 2048 is dropped as well.
			/// </summary>
			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(5)]
			public int GasT1 
			{
				get {return memberGasT1;}
				set {memberGasT1 = value; OnChanged();}
			}
			int memberGasT1 = 5;

			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(3)]
			public int GasT2 
			{
				get {return memberGasT2;}
				set {memberGasT2 = value; OnChanged();}
			}
			int memberGasT2 = 3;

			/// <summary>
			/// Overrides base defaults for the overall and per-channel TimeMax/TimeMin values;
			/// BaseLineOldDeviation gets its default only when the profile has NewIR set.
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

				if (Profile.Instance.NewIR)	SetDefault("BaseLineOldDeviation", 5);
			}
		}

		/// <summary>
		/// Serialized per-result payload kept in the "blob" column; it adds nothing to BLOBBase.
		/// </summary>
		[Serializable()]
		public class BLOB : BLOBBase
		{}

		Config _config;
		/// <summary>
		/// Counts communication events while the mask-32 output is on and no analysis runs;
		/// reaching TimeFlow*2 triggers gas saving.
		/// </summary>
		int _flowTime;
		/// <summary>
		/// Counts every communication event; drives the periodic pulse on output 16 in Com_ComEvent
		/// and is reset whenever that pulse is dropped.
		/// </summary>
		int _triggerTime;
		/// <summary>
		/// Counts events while the outputs 32768 and 64 are both on; AnalysisStart zeroes it during
		/// stages 1 and 2 so that the timeout cannot cut the purge short.
		/// </summary>
		int _furnacePurge;
		/// <summary>
		/// Set while the pressure input (bit 1) reports a fault, so that the gas outputs are raised
		/// again exactly once when the fault clears.
		/// </summary>
		bool _noPressure;

		/// <summary>
		/// Rebuilds a table row's visible columns from its serialized BLOB, so these columns can
		/// always be regenerated from the "blob" column alone.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));

			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			
			// Ticks count two per time unit, and integer division floors, so 121 ticks show as 60.
			row["time"] = blob.Ticks / 2;
			row["application"] = blob.Application;

			if (Channel.Instance.IsElement('O')) row["o"] = Common.GetResult('O', blob, false);
			if (Channel.Instance.IsElement('N')) row["n"] = Common.GetResult('N', blob, false);
			
			// Area is computed with unit weight, pressure and factors, so it reflects the
			// integrated curve using only the channel's own linearity; unused channels get NaN.
			double[][] array_data = Common.DecodeForCalculation(blob.Data);

			for (int i = 0; i < Channel.Instance.Count; i++)
				if (blob.Channels[i])
				{	
					row["channel".AddIndex(i)] = blob.Results[i];
					row["area".AddIndex(i)] = Factor.CalculateResult(array_data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
				}
				else
				{
					row["channel".AddIndex(i)] = Double.NaN;
					row["area".AddIndex(i)] = Double.NaN;
				}

			row["channels"] = Common.DecodeChannels(blob.Channels);
		}

		/// <summary>
		/// Runs on every communication event. Calls here pass a mask to switch on first and a mask
		/// to switch off second. The base handler runs last, after all the local checks.
		/// </summary>
		void Com_ComEvent()
		{
			// Gas saving: with no analysis running and TimeFlow above zero, the flow outputs are
			// dropped after TimeFlow*2 events with mask 32 on. For example, TimeFlow 60 drops them
			// on the 121st event.
			if (!Analysis.IsRunning && GetConfig().TimeFlow > 0)
			{
				if ((Com.DigitalOutputs & 32) != 0)
				{
					_flowTime++;
					if (_flowTime > GetConfig().TimeFlow * 2)
					{
						ChildStatus.AddStatus(Msg.Status.GasSaving, true);
						Com.SendDigitalOutputs(0, 36);
						_flowTime = 0;
					}
				}
				else _flowTime = 0;
			}

			if ((Com.DigitalOutputs & 32768) != 0 &&
				(Com.DigitalOutputs & 64) != 0)
			{
				// Post-increment means the counter is compared before it grows; once it exceeds
				// HiddenFurnaceTcPurgeTime*2, output 64 is dropped on every following event until
				// a condition clears.
				if (_furnacePurge++ > Profile.Instance.HiddenFurnaceTcPurgeTime * 2)
					Com.SendDigitalOutputs(0, 64);
			}
			else _furnacePurge = 0;

			// Input bit 1 is the carrier-gas pressure fault. The gas outputs 44 are dropped only
			// if any of them is on, and the flag makes sure they come back once when pressure
			// returns.
			if ((Com.DigitalInputs & 1) != 0)
			{
				ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
				if ((Com.DigitalOutputs & 44) != 0)
					Com.SendDigitalOutputs(0, 44);
				_noPressure = true;
			}
			else
			{
				ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
				if (_noPressure)
				{
					Com.SendDigitalOutputs(44, 0);
					_noPressure = false;
				}
			}

			// Input bits 2 and 4 raise their error status and drop output 2; both statuses clear
			// themselves once the input drops.
			if ((Com.DigitalInputs & 2) != 0)
			{
				ChildStatus.AddStatus(Msg.Status.Error.WaterFlow, true);
				Com.SendDigitalOutputs(0, 2);
			}
			else ChildStatus.DeleteStatus(Msg.Status.Error.WaterFlow);

			if ((Com.DigitalInputs & 4) != 0)
			{
				ChildStatus.AddStatus(Msg.Status.Error.Overheating, true);
				Com.SendDigitalOutputs(0, 2);
			}
			else ChildStatus.DeleteStatus(Msg.Status.Error.Overheating);

			// While output 2 is on, output 16 is a short pulse: it is dropped on the next event
			// and resets the counter, then raised again after more than 20 events. That gives one
			// event on and about twenty off.
			_triggerTime++;
			if ((Com.DigitalOutputs & 2) != 0)
			{
				if ((Com.DigitalOutputs & 16) != 0)
				{
					Com.SendDigitalOutputs(0, 16);
					_triggerTime = 0;
				}
				else if (_triggerTime > 20) Com.SendDigitalOutputs(16, 0);
			}

			base.Com_ComEvent();
		}

		/// <summary>
		/// Turns the gas back on after gas saving, but never during an analysis, in offline mode,
		/// or while a pressure fault is active; it raises the outputs only if mask 32 is currently
		/// off.
		/// </summary>
		void EnableFlow()
		{
			if (!Analysis.IsRunning && !App.IsOfflineMode)
			{
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				_flowTime = 0;
				if (!_noPressure && (Com.DigitalOutputs & 32) == 0)
					Com.SendDigitalOutputs(44, 0);
			}
		}

		/// <summary>
		/// If the id is missing, Rows.Find returns null and the indexer throws; the catch logs the
		/// error and returns null, so callers get null instead of an exception.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id)
		{
			try
			{
				return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch (Exception exception)
			{
				App.DumpError(exception, "Can't ON900.GetBLOB for id = " + id);
				return null;
			}
		}

		/// <summary>
		/// Returns false if the config files or the cell mode check fail. In offline mode the
		/// hardware setup is skipped and the method returns true.
		/// </summary>
		public override bool StartupTest()
		{
			if (!Common.CheckConfigFiles(typeof(Config), null, null)) return false;

			if (!App.IsOfflineMode)
			{
				Com.DeviceTC = true;

				if (!Common.StartupCheckCellMode(false)) return false;

				Common.StartupCheckEeprom(0);

				// Output 8 is always raised. Output 64 is added only when output 32768 is off,
				// which matches the purge timing in Com_ComEvent that needs both of them on.
				uint write = 8;
				if ((Com.DigitalOutputs & 32768) == 0)
					write |= 64;
				Com.SendDigitalOutputs(write, 0);
				_noPressure = (Com.DigitalInputs & 1) != 0;

				// Parks the fourth DAC value at -5, the same value the analysis uses to turn power
				// off.
				Com.SendSetDac(new double[] {0,0,0, -5});
			}

			return true;
		}

		/// <summary>
		/// Creates every MDI child for this device. The Linearity and MP calibration windows open
		/// only for users above CommonUser, and the IR and TC state items are shown only when the O
		/// or N element is present.
		/// </summary>
		public override void Init(FormMain parent, bool config)
		{
			ChildComTest child_com_test = new ChildComTest();
			child_com_test.MdiParent = parent;
			
			if (App.UserLevel > (int)UserType.CommonUser)
			{
				ChildLinearity child_linearity = new ChildLinearity();
				child_linearity.MdiParent = parent;
		
				ChildMPCalibration child_mp_calibration = new ChildMPCalibration();
				child_mp_calibration.MdiParent = parent;
			}

			ChildState child_state = new ChildState();
			child_state.MdiParent = parent;
			ChildState.ShowItems(ChildState.Item.H501, ChildState.Item.None);
			if (Channel.Instance.IsElement('O')) ChildState.ShowItems(ChildState.Item.IRTV, ChildState.Item.None);
			if (Channel.Instance.IsElement('N')) ChildState.ShowItems(ChildState.Item.TCTV, ChildState.Item.None);

			ChildBaseLineOld child_baseline_old = new ChildBaseLineOld();
			child_baseline_old.MdiParent = parent;
			
			ChildConfig child_config = new ChildConfig();
			child_config.MdiParent = parent;

			ChildGraph child_graph = new ChildGraph(10, false);
			child_graph.MdiParent = parent;
			
			ChildAnalysis child_analysis = new ChildAnalysis();
			child_analysis.MdiParent = parent;
			ChildAnalysis.ShowItems(ChildAnalysis.Item.OH900, ChildAnalysis.Item.None);

			ChildDataBase child_database = new ChildDataBase();
			child_database.MdiParent = parent;
			
			ChildStatus child_status = new ChildStatus();
			child_status.MdiParent = parent;

			ChildReport child_report = new ChildReport();
			child_report.MdiParent = parent;

			ChildLoader child_loader = new ChildLoader(false);
			child_loader.MdiParent = parent;

			ChildPower child_power = new ChildPower();
			child_power.MdiParent = parent;
	
			ChildCalibrate child_calibrate = new ChildCalibrate();
			child_calibrate.MdiParent = parent;

			// The event hooks are attached here, and EnableFlow runs at once so the gas is turned
			// on at startup when allowed.
			Com.ComEvent += Com_ComEvent;
			Hook.Event += EnableFlow;
			EnableFlow();
			
			base.Init(parent, true);
		}

		/// <summary>
		/// Resets _config to a fresh Config with per-element linearity and time limits, then calls
		/// Deinit and resets the graph colours.
		/// </summary>
		public override void CreateProfile()
		{
			_config = new Config();

			for (int i = 0; i < Channel.Instance.Count; i++)
				{
				if (Channel.Instance.Channels[i] == 'O') _config.Factors[i].Linearity = 5;
				if (Channel.Instance.Channels[i] == 'N') _config.Factors[i].Linearity = 9999999;
				}

			_config.TimeMin = 30;
			_config.TimeMax = 60;
			if (Profile.Instance.NewIR) _config.BaseLineOldDeviation = 5;
			
			Deinit();		
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		/// <summary>
		/// Creates a default Config lazily, so callers never receive null even before SetConfig or
		/// CreateProfile has run.
		/// </summary>
		public override ConfigBase GetConfig()
		{
			if (_config == null) _config = new Config();
			return _config;
		}

		/// <summary>
		/// The cast throws if a different ConfigBase subtype is passed.
		/// </summary>
		public override void SetConfig(ConfigBase config)
		{
			_config = (Config)config;
			base.SetConfig(config);
		}

		/// <summary>
		/// Runs one analysis: it waits for flow and a stable baseline, runs the stage machine tick
		/// by tick, then computes and stores the results. A sampleWeight of -1 means a gas
		/// calibration, which runs the gas timing steps and skips the furnace power changes.
		/// Returns false only if stopped before the main loop; every early return leaves the using
		/// block, so the ComWait is disposed.
		/// </summary>
		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			using(ComWait com_wait = new ComWait())
			{
				// The rest of the method reads this clone, not _config.
				Config config = (Config)_config.Clone();
		
				// Backup TCLevel table, cause TcShift+ may change it
				Common.TCLevelClass[] backupTCLevel = (Common.TCLevelClass[])config.TCLevel.Clone();

				// Close furnace
				if (Furnace.IsOpened(false)) Furnace.Use(false, false);
	
				// Waiting for flow
				ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
				// Waits on communication events until ChildState reports good flow; a stop request
				// at any point here exits with false and changes no outputs.
				while (!ChildState.IsFlowOk)
				{
					com_wait.Wait();
					if (Analysis.IsStop) return false;
				}
		
				// Gas calibration prelude: each loop sleeps 500 ms twice per configured unit. On a
				// stop during T1 both masks 4096 and 2048 (6144) are dropped; during T2 only 2048
				// remains to drop.
				if (sampleWeight == -1)
				{
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
					Com.SendDigitalOutputs(6144, 0);
					for (int i = 0; i < config.GasT1 * 2; i++)
					{
						Thread.Sleep(500);
						if (Analysis.IsStop)
						{
							Com.SendDigitalOutputs(0, 6144);
							return false;
						}
					}
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
					Com.SendDigitalOutputs(0, 4096);
					for (int i = 0; i < config.GasT2 * 2; i++)
					{
						Thread.Sleep(500);
						if (Analysis.IsStop)
						{
							Com.SendDigitalOutputs(0, 2048);
							return false;
						}
					}
					Com.SendDigitalOutputs(0, 2048);
					Thread.Sleep(500);
				}
		
				// Baseline measurement
				ChildStatus.SetStatus(Msg.Status.Baseline, false);
				// Holds here until the old baseline window reports stability, then freezes it so
				// the baseline averages copied below do not move.
				while (!ChildBaseLineOld.IsStable)
				{
					com_wait.Wait();
					if (Analysis.IsStop) return false;
				}
				ChildBaseLineOld.Halted = true;
		
				// The initial capacity is two entries per TimeMin unit; the lists can still grow
				// beyond it.
				ArrayList[] channels = new ArrayList[Channel.Instance.Count];
				for (int i = 0; i < Channel.Instance.Count; i++) 
					channels[i] = new ArrayList(config.TimeMinArray[i] * 2);

				BLOB blob = new BLOB();
	  
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = config.TimeMax;
				blob.Ticks = 0;
				blob.Application = config.Name;
				blob.Pressure = ChildState.AtmosphericPressure;
	
				// Starts each channel's zero from the baseline average; stage 9 overwrites it with
				// the first ADC reading and again when the integration delay is reached.
				for (int i = 0; i < Channel.Instance.Count; i++) 
					blob.Averages[i] = ChildBaseLineOld.Average(i);
	
				// Get Ch1/2/3/4 channels
				if (Channel.Instance.IsChannel(0) && config.Channel1) blob.Channels[0] = true;
				if (Channel.Instance.IsChannel(1) && config.Channel2) blob.Channels[1] = true;
				if (Channel.Instance.IsChannel(2) && config.Channel3) blob.Channels[2] = true;
				if (Channel.Instance.IsChannel(3) && config.Channel4) blob.Channels[3] = true;
				
				// Comparator decides per channel when to stop collecting and when the analysis
				// ends, based on this config.
				blob.Comporator = config.ComporatorArray;

				for (int i = 0; i < Channel.Instance.Count; i++) blob.Factors[i] = 
					(Factor)config.Factors[i].Clone();
				Comparator comparator = new Comparator(config);

				// Zeroed so that gas-saving counts start fresh once the analysis is over.
				_flowTime = 0;

				int stage = 0;
				double[] tc_table = null;
				bool noDelay = false;
	
				// Main loop: one pass per communication event, with `tick` counting passes since
				// the current stage began. A stage that resets tick to 0 sees 1 on its next pass,
				// because tick++ runs at the end.
				for (int tick = 0; ;)
				{
					// A timeout is only logged; the pass still runs with whatever values are
					// current.
					if (!com_wait.Wait()) App.DumpError(null, "Analysis error - timeout");

					// Any of the three fault inputs watched by Com_ComEvent ends the analysis
					// through Analysis.Interrupt; IsStop then breaks out on this same pass.
					if ((Com.DigitalInputs & 7) != 0)
					{
						ChildStatus.SetStatus(Msg.Status.Error.Terminated, true);
						Analysis.Interrupt();
					}
					if (Analysis.IsStop) break;
					bool stage_end = false;

					string info = String.Format("{0}: {1}\n", Msg.Status.Info.StageTime, tick / 2);
			
					switch(stage)
					{
						// Stage 0 runs once. For a sample, if the DAC is above -4 it is first
						// forced to -5 and left to settle for 2 s. Then outputs 66 (or 64 for a
						// blank) are raised with 16 dropped, and the sample gets PowerOutgas after
						// 500 ms.
						case 0:
							ChildStatus.SetStatus(Msg.Status.Outgassing, false);
							stage++;
							tick = 0;

							if (Com.Dac[3] > -4 && sampleWeight != -1)
							{
								Com.SendSetDac(new double[] 
									{Com.Dac[0], 
									Com.Dac[1],
									Com.Dac[2],
									-5});
								Thread.Sleep(2000);
							}

							if (sampleWeight != -1)
								Com.SendDigitalOutputs(66, 16);
							else
								Com.SendDigitalOutputs(64, 16);

							Thread.Sleep(500);
							if (sampleWeight != -1)
								Com.SendSetDac(new double[] 
									{Com.Dac[0], 
									Com.Dac[1],
									Com.Dac[2],
									config.PowerOutgas});

							break;

						// Outgassing lasts TimeOutgas*2 ticks, e.g. 30 gives 60 ticks. Afterwards
						// a sample either cuts output 2 and the DAC, or with ContinousPower holds
						// the DAC at the first ramp level.
						case 1:
							_furnacePurge = 0;
							if (tick >= config.TimeOutgas * 2)
							{
								ChildStatus.SetStatus(Msg.Status.Purging, false);
								stage++;
								tick = 0;
								if (sampleWeight != -1)
									if (!config.ContinousPower)
									{
										Com.SendDigitalOutputs(0, 2);
										Com.SendSetDac(new double[] 
											{Com.Dac[0],
											Com.Dac[1],
											Com.Dac[2],
											-5});
									}
									else Com.SendSetDac(new double[] 
										{Com.Dac[0],
										Com.Dac[1],
										Com.Dac[2],
										backupTCLevel[0].Power1});
							}
							break;

						// After TimePurge*2 ticks output 64 is dropped. Manual loading then goes
						// to stage 3; otherwise the flow jumps straight to stage 6 (stabilizing).
						case 2:
							_furnacePurge = 0;
							if (tick >= config.TimePurge * 2)
							{
								Com.SendDigitalOutputs(0, 64);
								if (config.ManualLoad)
								{
									ChildStatus.SetStatus(Msg.Status.ManualLoad, false);
									ChildAnalysis.FurnaceEnable(true);
									stage++;
									tick = 0;
								}
								else
								{
									ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
									tick = 0;
									stage = 6;
								}
							}
							break;

						// Stages 3 and 4 wait for output 32768 to go off and then on again, with
						// the furnace control enabled in between; stage 5 then purges again for
						// TimePurge*2 ticks.
						case 3:
							if ((Com.DigitalOutputs & 32768) == 0) stage++;
							break;

						case 4:
							if ((Com.DigitalOutputs & 32768) != 0)
							{
								ChildAnalysis.FurnaceEnable(false);
								tick = 0;
								stage++;
							}
							break;

						case 5:
							if (tick > config.TimePurge * 2)
							{
								tick = 0;
								stage++;
								ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
							}
							break;

						// After TimeStability*2 ticks an automatic load raises the drop output 128
						// and goes to stage 7. Manual load skips to stage 8, so noDelay stays
						// false.
						case 6:
							if (tick >= config.TimeStability * 2)
							{
								if (!config.ManualLoad)
								{
									ChildStatus.SetStatus(Msg.Status.SampleDrop, false);
									stage++;
									tick = 0;
									Com.SendDigitalOutputs(128, 0);
								}
								else stage = 8;
							}
							break;
		
						// After 4 ticks the drop output is dropped. With SampleShake 3 the extra
						// pulse fires at tick 11 for HiddenSampleShakePulse ms; with 0 the stage
						// ends at tick 7 with no pulse.
						case 7:
							if (tick > 4)
							{
								noDelay = true;
								if (config.SampleShake > 0)
								{
									if (tick > 4 + config.SampleShake * 2)
									{
										Com.SendDigitalOutputs(128, 0);
										Thread.Sleep(Profile.Instance.HiddenSampleShakePulse);
										Com.SendDigitalOutputs(0, 128);
										tick = 0;
										stage++;
									}
									else Com.SendDigitalOutputs(0, 128);
								}
								else
								{
									if (tick > 6)
									{
										tick = 0;
										stage++;	
									}
									else Com.SendDigitalOutputs(0, 128);
								}
							}
							break;

						// Builds the power ramp from the copied TCLevel. Each segment gives Time*2
						// entries from Power1 in steps of (Power2-Power1)/Time/2. For example,
						// Time 10, Power1 2, Power2 4 gives 20 values 2.0, 2.1 … 3.9, which stop
						// one step short of Power2.
						case 8:
							if (sampleWeight == -1)
							{
								Com.SendDigitalOutputs(8192, 6144);
								Thread.Sleep(1000);
							}
							ChildBaseLineOld.Halted = false;
							ChildBaseLineOld.Stop();
							// Start analysis
							ChildStatus.SetStatus(Msg.Status.Analysis, false);
							int TCTableLength = 0;
							foreach (Common.TCLevelClass tcLevel in backupTCLevel) TCTableLength += tcLevel.Time;
							tc_table = new double[TCTableLength * 2];
							int i1 = 0;
							for (int i = 0; i < backupTCLevel.Length; i++)
								{
								double min = backupTCLevel[i].Power1;
								double increment = (backupTCLevel[i].Power2 - min) / backupTCLevel[i].Time / 2;
								for (int j = 0; j < backupTCLevel[i].Time * 2; j++) tc_table[i1++] = min + j * increment;
								}
							// For a sample without continuous power, output 2 is raised again and
							// the DAC starts at the first ramp value; with ContinousPower the
							// power from stage 1 stays on.
							if (!config.ContinousPower && sampleWeight != -1)
							{
								Com.SendDigitalOutputs(2, 0);
								Thread.Sleep(500);
								Com.SendSetDac(new double[] 
									{Com.Dac[0],
									Com.Dac[1],
									Com.Dac[2],
									tc_table[0]});
							}
							stage++;
							tick = 0;
							break;

						// For a sample, the DAC follows tc_table one entry per tick, and the tick
						// equal to its length turns the power off once. A blank never touches the
						// DAC here.
						case 9:
							if (sampleWeight != -1)
								if (tick < tc_table.Length)
								{
								Com.SendSetDac(new double[] 
									{Com.Dac[0],
									Com.Dac[1],
									Com.Dac[2],
									tc_table[tick]});
								info = Extension.F("{0}: {1:0.0}\n{2}", 
									Msg.Status.Info.FurnacePower, Com.Dac[3], info);
								}
								else
								{
								if (tick == tc_table.Length)
									{
									Com.SendDigitalOutputs(0, 2);
									Com.SendSetDac(new double[] 
										{Com.Dac[0],
										Com.Dac[1],
										Com.Dac[2],
										-5});
									}
								}

							// Integration begins after the smaller delay doubled. For example, IR
							// 3 and TC 5 start at tick 7. IR samples are then used raw, while TC
							// samples are held at the average until tick 10, when the average is
							// re-taken.
							if (tick > (config.IntegrationDelayIR > config.IntegrationDelayTC ? 
								config.IntegrationDelayTC : config.IntegrationDelayIR) * 2)
							{
								blob.Ticks++;

								for (int i = 0; i < Channel.Instance.Count; i++)
									if (blob.Channels[i] && !comparator.IsStopped[i])
									{
										int channel_number = i;
										// Maps logical channels at or past the TC channel onto ADC
										// inputs 2 and up. For example, Count 3 with TC channel 1
										// maps i=1 to ADC 2 and i=2 to ADC 3.
										if (Devices.Current.GetTCChannel() != -1 && 
											i >= Devices.Current.GetTCChannel()) 
											channel_number = i + 2 - Devices.Current.GetTCChannel();

										if (blob.Ticks == 1) blob.Averages[i] = Com.Adc[channel_number];
										double value = Com.Adc[channel_number];
										if (Devices.Current.GetTCChannel() != -1 && i >= Channel.Instance.Count - 2) 
										{
											if (tick < config.IntegrationDelayTC * 2) value = blob.Averages[i];
											if (tick == config.IntegrationDelayTC * 2) blob.Averages[i] = value;
										}
										else
										{
											if (tick < config.IntegrationDelayIR * 2) value = blob.Averages[i];
											if (tick == config.IntegrationDelayIR * 2) blob.Averages[i] = value;
										}

										// TC channels subtract the baseline in the direction set
										// by NewTC. IR channels either subtract raw or, with
										// NewIR, scale the drop by
										// NewIRFactor[i]/(NewIRFactor[i]-8+average).
										if (Devices.Current.GetTCChannel() != -1 && i >= Devices.Current.GetTCChannel())
											value = Profile.Instance.NewTC ? blob.Averages[i] - value : value - blob.Averages[i];
										else 
											value =  Profile.Instance.NewIR ?  (blob.Averages[i] - value) * 
												Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) :
												value - blob.Averages[i];

										channels[i].Add(value);
										// Data is rebuilt from the whole list on every tick so
										// that the graph and EndCheck always see the complete
										// curve.
										blob.Data[i] = (double[])channels[i].ToArray(typeof(double));
									}
		
								ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, null);
								if (comparator.EndCheck(blob, config, false)) stage_end = true;
							}
							break;
					}
		
					if (stage_end) break;
		
					ChildStatus.SetInfo(info);
					tick++;
				}

				// After the loop, outputs 16 and 2 (mask 18) are dropped and the DAC is forced to
				// -5, on both a normal end and a stop.
				ChildStatus.SetInfo(null);
				Com.SendDigitalOutputs(0, 18);
				Com.SendSetDac(new double[] 
					{Com.Dac[0],
					Com.Dac[1],
					Com.Dac[2],
					-5});

				ChildStatus.SetStatus(Msg.Status.SampleDrop, false);
				// The single & evaluates both operands; the loop shows k/2, i.e. 0, 0, 1, 1, over
				// the four half-second steps.
				if (config.SampleDropAfter & noDelay)
				{
					Com.SendDigitalOutputs(128, 0);
					for (int k = 0; k < 4; k++)
					{
						ChildStatus.SetInfo(String.Format("{0}: {1}", Msg.Status.Info.StageTime, k / 2));
						Thread.Sleep(500);
					}
					ChildStatus.SetInfo(null);
					Com.SendDigitalOutputs(0, 128);
				}

				// Postwaiting
				ChildStatus.SetStatus(Msg.Status.Postwaiting, false);

				// Postwaiting can be cut short by a stop, but the result is still stored
				// afterwards unless the run was aborted.
				if (config.AnalysisPostwaiting > 0)
				{
					for (int j = 0; j < config.AnalysisPostwaiting * 2; j++)
					{
						ChildStatus.SetInfo(String.Format("{0}: {1}", Msg.Status.Info.StageTime, j / 2));
						Thread.Sleep(500);
						if (Analysis.IsStop) break;
					}
					ChildStatus.SetInfo(null);
				}

				// A blank drops the mask 8192 output raised in stage 8 and records
				// BlankWeight*1000 as its weight.
				if (sampleWeight == -1)
				{
					Thread.Sleep(1000);
					Com.SendDigitalOutputs(0, 8192);
					blob.SampleWeight = config.BlankWeight * 1000;
				}
	
				// Calculate and save results
				if (!Analysis.IsAbort)
				{
					double[][] array_data = Common.DecodeForCalculation(blob.Data);

					for (int i = 0; i < Channel.Instance.Count; i++)
						blob.Results[i] = blob.Factors[i].CalculateResult(array_data[i], blob.SampleWeight, blob.Pressure);

					ResultAdd(blob);
					ChildStatus.SetResults(blob, new FormatResult(), 'O', 'N', ' ', ' ');
				}
			}
			return true;
		}

		/// <summary>
		/// Defines the result table. The column names must match those that UpdateRow writes.
		/// "blob" is hidden, "id" is the primary key, and the sort on id is what lets DataView.Find
		/// locate rows later.
		/// </summary>
		public override void DataInit()
		{
			_results = new DataTable();
			DataColumn column = _results.Columns.Add("id", typeof(DateTime));
			column.Caption = Msg.Column.DateTime;
			_results.PrimaryKey = new DataColumn[] {column};
			column.ExtendedProperties.Add("Formatter", new FormatId());

			column = _results.Columns.Add("blob", typeof(byte[]));
			column.ColumnMapping = MappingType.Hidden;

			column = _results.Columns.Add("sample", typeof(string));
			column.Caption = Msg.Column.SampleId;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
		
			if (Channel.Instance.IsElement('O'))
			{
				column = _results.Columns.Add("o", typeof(double));
				column.Caption = Msg.Column.Oxygen;
				column.ExtendedProperties.Add("ColumnAdjustable", null);
				column.ExtendedProperties.Add("Formatter", new FormatResult());
			}

			if (Channel.Instance.IsElement('N'))
			{
				column = _results.Columns.Add("n", typeof(double));
				column.Caption = Msg.Column.Nitrogen;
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

			_results.DefaultView.Sort = String.Format("{0} ASC", "id");
		}

		/// <summary>
		/// Loads the selected results into the graph and returns info lines. A null ids clears the
		/// graph to the current TimeMax and returns null. Power users get per-channel stored and
		/// recalculated results for the first selection, and a multi-selection adds O and N mean
		/// and deviation.
		/// </summary>
		public override string[] CurrentChanged(DateTime[] ids)
		{
			if (ids != null)
			{
				BLOBBase blob = GetBLOB(ids[0]);
			
				// Each result gets four graph slots (i*4+j), and the graph's time axis is the
				// largest TimeMax among the selected results.
				double[][] ar = new double[ids.Length * 4][];
				int time_max = blob.TimeMax;
				for (int i = 0; i < ids.Length; i++) 
				{
					BLOBBase b = GetBLOB(ids[i]);
					if (b.Data != null)
					{
						for (int j = 0; j < b.Data.Length; j++) ar[i * 4 + j] = b.Data[j];
					}
					if (b.TimeMax > time_max) time_max = b.TimeMax;
				}
			
				ChildGraph.LoadGraph(ar, ids, time_max, 10, null);
			
				ArrayList list = new ArrayList();
				if (App.UserLevel > (int)UserType.CommonUser)
				{
					list.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for (int i = 0; i < Channel.Instance.Count; i++)
					{
						string s = String.Format("- {0}: ", i);
						if (!blob.Channels[i]) s += "* ";
						if (blob.Data[i] != null) s += String.Format("[{0}]", blob.Data[i].Length);
						list.Add(s);
						double d = blob.Results[i];
						d = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), d, false);
						list.Add(String.Format("{0} ({1})", FormatResult.Format(d), blob.Results[i].ToString(App.NumberFormat)));
						
						// Recalculates with the current _config factors, so the second figure
						// shows what the stored curve would give under today's calibration.
						double[][] array_data = Common.DecodeForCalculation(blob.Data);
						d = _config.Factors[i].CalculateResult(array_data[i], blob.SampleWeight, blob.Pressure);
						d = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), d, false);
						list.Add(String.Format("{0} ({1})", FormatResult.Format(d), d.ToString(App.NumberFormat)));
					}
				}

				if (ids != null && ids.Length > 1)
				{
					ArrayList o2 = new ArrayList();
					ArrayList n2 = new ArrayList();
					foreach (DateTime id in ids)
					{
						blob = GetBLOB(id);
						double d = Common.GetResult('O', blob, false);
						// Results of 1000 or more are left out of the statistics. If the deviation
						// comes back NaN, that element's block is omitted.
						if (d < 1000) o2.Add(d);
						d = Common.GetResult('N', blob, false);
						if (d < 1000) n2.Add(d);
					}

					double avg1 = App.CalculateAverage((double[])o2.ToArray(typeof(double)));
					double dev1 = App.CalculateDeviation((double[])o2.ToArray(typeof(double)));
					if (!Double.IsNaN(dev1))
					{
						list.Add(null);
						list.Add(Lngo.Txt("Devices.Data.Info.Oxygen"));
						list.Add(avg1.ToString("F5"));
						list.Add(String.Format("{0:F5} ({1:F5} %)", dev1, dev1 * 100 / avg1));
					}

					double avg2 = App.CalculateAverage((double[])n2.ToArray(typeof(double)));
					double dev2 = App.CalculateDeviation((double[])n2.ToArray(typeof(double)));
					if (!Double.IsNaN(dev2))
					{
						list.Add(null);
						list.Add(Lngo.Txt("Devices.Data.Info.Nitrogen"));
						list.Add(avg2.ToString("F5"));
						list.Add(String.Format("{0:F5} ({1:F5} %)", dev2, dev2 * 100 / avg2));
					}
				}
				return (string[])list.ToArray(typeof(string));
			}
		
			ChildGraph.LoadGraph(null, null, _config.TimeMax, 10, null);
			return null;
		}

		/// <summary>
		/// Relies on the DefaultView sort on id set in DataInit; DataView.Find searches by the sort
		/// key.
		/// </summary>
		public override string GetSampleDescription(DateTime id)
		{
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string s = row["sample"].ToString();
			if (Channel.Instance.IsElement('O')) s += String.Format(" ({0})", FormatResult.Format(row["o"]));
			if (Channel.Instance.IsElement('N')) s += String.Format(" ({0})", FormatResult.Format(row["n"]));
			return s;
		}

		/// <summary>
		/// The order and conditions here must match GetReportItem, which emits sub-items in the
		/// same sequence; the channel, recalculated, calibration and area fields are statistics
		/// that are not displayed by default.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ArrayList report_fields = new ArrayList();

			ChildReport.FieldInfo field_info = new ChildReport.FieldInfo();
			field_info.Name = Msg.Column.DateTime;
			report_fields.Add(field_info);

			field_info = new ChildReport.FieldInfo();
			field_info.Name = Msg.Column.SampleId;
			report_fields.Add(field_info);
		
			if (Channel.Instance.IsElement('O'))
			{
				field_info = new ChildReport.FieldInfo();
				field_info.Name = Msg.Column.Oxygen;
				field_info.Statistic = true;
				report_fields.Add(field_info);
			}

			if (Channel.Instance.IsElement('N'))
			{
				field_info = new ChildReport.FieldInfo();
				field_info.Name = Msg.Column.Nitrogen;
				field_info.Statistic = true;
				report_fields.Add(field_info);
			}
			
			field_info = new ChildReport.FieldInfo();
			field_info.Name = Msg.Column.Channels;
			report_fields.Add(field_info);

			field_info = new ChildReport.FieldInfo();
			field_info.Name = Msg.Column.Weight;
			report_fields.Add(field_info);

			field_info = new ChildReport.FieldInfo();
			field_info.Name = Msg.Column.Time;
			report_fields.Add(field_info);

			field_info = new ChildReport.FieldInfo();
			field_info.Name = Msg.Column.Application;
			report_fields.Add(field_info);

			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
			{
				field_info = new ChildReport.FieldInfo();
				field_info.Name = Msg.Column.Channel.AddIndex(i);
				field_info.Statistic = true;
				field_info.Display = false;
				report_fields.Add(field_info);
			}

			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
			{
				field_info = new ChildReport.FieldInfo();
				field_info.Name = Msg.Column.Recalculated.AddIndex(i);
				field_info.Statistic = true;
				field_info.Display = false;
				report_fields.Add(field_info);
			}

			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
			{
				field_info = new ChildReport.FieldInfo();
				field_info.Name = Msg.Column.Calibration.AddIndex(i);
				field_info.Statistic = true;
				field_info.Display = false;
				report_fields.Add(field_info);
			}

			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
			{
				field_info = new ChildReport.FieldInfo();
				field_info.Name = Msg.Column.Area.AddIndex(i);
				field_info.Statistic = true;
				field_info.Display = false;
				report_fields.Add(field_info);
			}

			return (ChildReport.FieldInfo[])report_fields.ToArray(typeof(ChildReport.FieldInfo));
		}

		/// <summary>
		/// Builds one report row in the field order of GetReportFields. Displayed text keeps the
		/// formatted value, while a value of 1000 or more is replaced by NaN so that it drops out
		/// of the statistics.
		/// </summary>
		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			
			double[][] array_data = Common.DecodeForCalculation(blob.Data);

			ArrayList field_value = new ArrayList();
			
			ChildReport.SubItemInfo subitem_info = new ChildReport.SubItemInfo();
			subitem_info.Name = Msg.Column.DateTime;
			subitem_info.Text = FormatId.Format(id);
			subitem_info.Value = id;
			field_value.Add(subitem_info);

			subitem_info = new ChildReport.SubItemInfo();
			subitem_info.Name = Msg.Column.SampleId;
			subitem_info.Text = blob.SampleID.ToString();
			field_value.Add(subitem_info);

			if (Channel.Instance.IsElement('O'))
			{
				subitem_info = new ChildReport.SubItemInfo();
				subitem_info.Name = Msg.Column.Oxygen;
				subitem_info.Value = row["o"];
				subitem_info.Text = FormatResult.Format(subitem_info.Value);
				if ((double)subitem_info.Value >= 1000) subitem_info.Value = Double.NaN;
				field_value.Add(subitem_info);
			}
			
			if (Channel.Instance.IsElement('N'))
			{
				subitem_info = new ChildReport.SubItemInfo();
				subitem_info.Name = Msg.Column.Nitrogen;
				subitem_info.Value = row["n"];
				subitem_info.Text = FormatResult.Format(subitem_info.Value);
				if ((double)subitem_info.Value >= 1000) subitem_info.Value = Double.NaN;
				field_value.Add(subitem_info);
			}

			subitem_info = new ChildReport.SubItemInfo();
			subitem_info.Name = Msg.Column.Channels;
			subitem_info.Text = row["channels"].ToString();
			field_value.Add(subitem_info);

			subitem_info = new ChildReport.SubItemInfo();
			subitem_info.Name = Msg.Column.Weight;
			subitem_info.Text = FormatWeight.Format(row["weight"]);
			field_value.Add(subitem_info);

			subitem_info = new ChildReport.SubItemInfo();
			subitem_info.Name = Msg.Column.Time;
			subitem_info.Text = row["time"].ToString();
			field_value.Add(subitem_info);

			subitem_info = new ChildReport.SubItemInfo();
			subitem_info.Name = Msg.Column.Application;
			subitem_info.Text = row["application"].ToString();
			field_value.Add(subitem_info);
		
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
			{
				subitem_info = new ChildReport.SubItemInfo();
				subitem_info.Name = Msg.Column.Channel.AddIndex(i);
				subitem_info.Value = blob.Results[i];
				subitem_info.Text = FormatResult.Format(subitem_info.Value);
				if ((double)subitem_info.Value >= 1000) subitem_info.Value = Double.NaN;
				field_value.Add(subitem_info);
			}

			// Recalculated uses the current _config factors, while Calibration and Area use the
			// factors stored in the BLOB at analysis time.
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
			{
				subitem_info = new ChildReport.SubItemInfo();
				subitem_info.Name = Msg.Column.Recalculated.AddIndex(i);
				subitem_info.Value = _config.Factors[i].CalculateResult(
					array_data[i], blob.SampleWeight, blob.Pressure);
				subitem_info.Value = Units.ApplyCorrection(
					Channel.Instance.ChannelElement(i), (double)subitem_info.Value, false);
				subitem_info.Text = FormatResult.Format(subitem_info.Value);
				if ((double)subitem_info.Value >= 1000) subitem_info.Value = Double.NaN;
				field_value.Add(subitem_info);
			}

			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
			{
				subitem_info = new ChildReport.SubItemInfo();
				subitem_info.Name = Msg.Column.Calibration.AddIndex(i);
				subitem_info.Value = blob.Factors[i].Calibration;
				subitem_info.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
				field_value.Add(subitem_info);
			}

			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i))
			{
				subitem_info = new ChildReport.SubItemInfo();
				subitem_info.Name = Msg.Column.Area.AddIndex(i);
				subitem_info.Value = Factor.CalculateResult(array_data[i],
					blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
				subitem_info.Text = ((double)subitem_info.Value).ToString(App.NumberFormat);
				field_value.Add(subitem_info);
			}

			ChildReport.ItemInfo item_info = new ChildReport.ItemInfo();
			item_info.Index = field_value.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return item_info;
		}

		/// <summary>
		/// With nitrogen present, the TC channel is the second-to-last logical channel, which is
		/// what the channel mapping in AnalysisStart assumes; -1 means there is none.
		/// </summary>
		public override int GetTCChannel()
		{
			return Channel.Instance.IsElement('N') ? Channel.Instance.Count - 2 : -1;
		}

		/// <summary>
		/// Exports only the O and N results present on this configuration, using the same
		/// Common.GetResult path as the table columns.
		/// </summary>
		public override LimsData LimsExport(DateTime id)
		{
			BLOBBase blob = GetBLOB(id);
			
			LimsData data = new LimsData();

			if (Channel.Instance.IsElement('O'))
			{
				double o = Common.GetResult('O', blob, false);
				data.AddResult(LimsData.Element.o, o);
			}

			if (Channel.Instance.IsElement('N'))
			{
				double n = Common.GetResult('N', blob, false);
				data.AddResult(LimsData.Element.n, n);
			}

			return data;
		}
	}
}
