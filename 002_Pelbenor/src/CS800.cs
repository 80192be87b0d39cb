/*
 * Drives one analyser model: it watches and switches its digital outputs, runs a timed analysis
 * from sample to stored result, and builds the result table, graph, report and export views from
 * stored records. Com_ComEvent runs on each device communication event and, while no analysis
 * runs, switches off the output bits 32 and 128 after they have stayed on too long. EnableFlow
 * turns bit 32 back on when a Hook event fires and restarts that count. AnalysisStart takes a
 * clone of _config and steps through optional gas calibration, loader, furnace, flow, prepurge and
 * baseline waits, then samples each channel on half-second ticks. It then stores a serialized BLOB
 * as a row keyed by a DateTime, which UpdateRow, CurrentChanged and the report and export methods
 * deserialize again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using System.Xml.Serialization;
using Lang = Pelbenor;
namespace Pelbenor
{
	/// <summary>
	/// Device class whose only own state is the configuration and the two idle counters. The
	/// counters are shared by the communication event handler, EnableFlow, AnalysisStart and
	/// AutecResetFlowTimer.
	/// </summary>
	public class CS800 : DeviceBase
	{
		
		#region Internal

		/// <summary>
		/// Active configuration. GetConfig creates it lazily, while CreateProfile and SetConfig
		/// replace it. Init relies on one of these having run first, because Init calls EnableFlow
		/// and Com_ComEvent reads _config.TimeCoil.
		/// </summary>
		Config _config = null;
		
		/// <summary>
		/// Counts consecutive communication events with output bit 32 set outside an analysis. It
		/// is reset whenever the bit is seen off, by EnableFlow, at the start of each analysis and
		/// by AutecResetFlowTimer.
		/// </summary>
		int _flowTime = 0;
		/// <summary>
		/// Counts consecutive communication events with output bit 128 set outside an analysis. It
		/// is reset when the bit is off or when an analysis starts.
		/// </summary>
		int _coilTime = 0;

		/// <summary>
		/// Outside an analysis, switches bit 32 off after more than TimeFlow*2 consecutive events
		/// with it set, and bit 128 off after more than TimeCoil*2. Each event counts as half a
		/// second, the same tick size AnalysisStart uses. It always hands on to base.Com_ComEvent,
		/// analysis or not.
		/// </summary>
		void Com_ComEvent()
		{
			// During an analysis, AnalysisStart owns these outputs, so neither counter advances.
			if(!Analysis.IsRunning)
			{
				// check flow timeout
				if(_config.TimeFlow > 0)
				{
					// SendDigitalOutputs takes bits to set first and bits to clear second, as its
					// paired calls in this class show. The check for TimeFlow>0 above disables
					// this timeout entirely when TimeFlow is zero.
					if((Com.DigitalOutputs&32u)!=0)
					{
						_flowTime++;
						if(_flowTime > _config.TimeFlow*2) 
						{
							// Raises the GasSaving status before dropping the bit. EnableFlow
							// deletes that status again when it restores the bit.
							ChildStatus.AddStatus(Msg.Status.GasSaving,true);
							Com.SendDigitalOutputs(0u,32u);
							_flowTime=0;
						}
					}
					else _flowTime=0;
				}

				// check coil timeout 
				if((Com.DigitalOutputs&128u)!=0)
				{
					// With the minimum TimeCoil of 10, the count must exceed 20, so the bit is
					// cleared on the 21st consecutive event.
					_coilTime++;
					if(_coilTime > _config.TimeCoil*2)
					{
						Com.SendDigitalOutputs(0u,128u);
						_coilTime=0;
					}
				}
				else _coilTime=0;
			}

			base.Com_ComEvent();
		}

		/// <summary>
		/// Turns bit 32 back on and clears any GasSaving status. Init subscribes it to Hook.Event
		/// and also calls it once. It does nothing while an analysis runs or in offline mode, so
		/// the analysis sequence keeps control of the outputs.
		/// </summary>
		void EnableFlow()
		{
			if(Analysis.IsRunning) return;
			if(App.IsOfflineMode) return;
			
			// Restarts the idle count before the bit is switched, so the timeout is measured from
			// this moment.
			ChildStatus.DeleteStatus(Msg.Status.GasSaving);
			_flowTime = 0;
			// Only sends the command when the bit is off, which avoids a redundant write on every
			// Hook event.
			if((Com.DigitalOutputs&32u)==0) 
				Com.SendDigitalOutputs(32u,0u);
		}

		/// <summary>
		/// Fills a table row's visible columns from its serialized BLOB. The column names must
		/// match those created in DataInit.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"],typeof(BLOB));
			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Ticks are half-second steps, so integer division gives whole seconds: 121 ticks are
			// stored as 60.
			row["time"] = blob.Ticks/2;
			row["application"]=blob.Application;

			if(Channel.Instance.IsElement('C')) 
				row["c"] = Common.GetResult('C',blob,false);
			if(Channel.Instance.IsElement('S')) 
				row["s"] = Common.GetResult('S',blob,false);
			
			double[][] data = Common.DecodeForCalculation(blob.Data);
			// Unused channels get NaN in both columns rather than a leftover or zero value. The
			// area column is the raw curve evaluated with the channel's linearity, with weight and
			// pressure both set to 1.0.
			for(int i=0; i<Channel.Instance.Count; i++) 
				if(blob.Channels[i]) 
				{
					row[Lang.Extension.AddIndex("channel",i)] = blob.Results[i];
					row[Lang.Extension.AddIndex("area",i)] = Factor.CalculateResult(data[i],blob.Factors[i].Linearity,1.0,1.0);
				}
				else
				{
					row[Lang.Extension.AddIndex("channel",i)] = double.NaN;
					row[Lang.Extension.AddIndex("area",i)] = double.NaN;
				}
			row["channels"] = Common.DecodeChannels(blob.Channels);
		}
		
		#endregion				

		#region BLOB

		/// <summary>
		/// Serializable so that BLOBBase.Deserialize can rebuild it from the "blob" byte column.
		/// Every field it carries comes from BLOBBase.
		/// </summary>
		[Serializable]
		public class BLOB : BLOBBase
		{
			public BLOB() : base() {}
		}

		#endregion

		#region Public

		#region Config
		/// <summary>
		/// Editable settings of this device. Every setter calls ConfigBase.OnChanged after storing,
		/// and some setters clamp the value first. The integer time settings are whole seconds that
		/// AnalysisStart and Com_ComEvent multiply by 2 to get half-second ticks.
		/// </summary>
		public class Config : ConfigBase, Common.IFurnaceInduction, Common.IGasCalibration, Common.IAutec, Common.IDevice
		{
			#region Analysis

			bool _furnaceOpen = true;
            [Category("Analysis")]
            [Admin]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            [Default(true,null,null)]
		    public bool FurnaceOpen
            {
                get { return _furnaceOpen; }
                set { _furnaceOpen = value; ConfigBase.OnChanged(); }
            }

			int _integrationDelay = 4;
            [Category("Analysis")]
            [TypeConverter(typeof(ConverterInt))]
            [Default(4,null,null)]
		    public int IntegrationDelay
            {
                get { return _integrationDelay; }
                // Only the upper bound is enforced: 12 becomes 8, while a negative value is kept.
                // Any value of 0 or less makes AnalysisStart stop the baseline before the sampling
                // loop.
                set { _integrationDelay = value; if(_integrationDelay>8) _integrationDelay=8; ConfigBase.OnChanged(); }
            }

			int _analysisPrepurging = 0;
            [Category("Analysis")]			
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(0,null,null)]
		    public int AnalysisPrepurging
            {
                get { return _analysisPrepurging; }
                set 
				{
					_analysisPrepurging = value; 
					// Clamped to 0..180 seconds. AnalysisStart only waits when
					// Profile.Instance.ChildAnalysisPrepurge is also set.
					if(_analysisPrepurging<0) _analysisPrepurging = 0;
					if(_analysisPrepurging>180) _analysisPrepurging = 180;
					ConfigBase.OnChanged(); 
				}
            }

			int _analysisPostwaiting = 0;
            [Category("Analysis")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(0,null,null)]
		    public int AnalysisPostwaiting
            {
                get { return _analysisPostwaiting; }
                set 
				{
					_analysisPostwaiting = value; 
					// Clamped to 0..600 seconds. AnalysisStart only waits when
					// Profile.Instance.ChildAnalysisPostwaiting is also set.
					if(_analysisPostwaiting<0) _analysisPostwaiting = 0;
					if(_analysisPostwaiting>600) _analysisPostwaiting = 600;
					ConfigBase.OnChanged(); 
				}
            }
			#endregion

			#region Device
			private double _deviceIRTMin = 45.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(45.0,null,null)]
			public double DeviceIRTMin 
			{
				get { return _deviceIRTMin;}
				set 
				{
					_deviceIRTMin = value;  
					ConfigBase.OnChanged();
				}
			}

			private double _deviceIRTMax = 60.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(60.0,null,null)]
			public double DeviceIRTMax 
			{
				get { return _deviceIRTMax;}
				set 
				{
					_deviceIRTMax = value;  
					ConfigBase.OnChanged();
				}
			}

			private double _deviceNormalFlow = 180.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(180.0,null,null)]
			public double DeviceNormalFlow 
			{
				get { return _deviceNormalFlow;}
				set 
				{
					_deviceNormalFlow = value;  
					ConfigBase.OnChanged();
				}
			}

			double _devicePumpValveK = -3.9667;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(-3.9667,null,null)]
			public double DevicePumpValveK
			{
				get { return _devicePumpValveK; }
				set { _devicePumpValveK = value; ConfigBase.OnChanged(); }
			}

			double _devicePumpValveB = 20.095;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(20.095,null,null)]
			public double DevicePumpValveB
			{
				get { return _devicePumpValveB; }
				set { _devicePumpValveB = value; ConfigBase.OnChanged(); }
			}

			double _devicePumpValveMin = 6.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6.0,null,null)]			
			public double DevicePumpValveMin
			{
				get { return _devicePumpValveMin; }
				set { _devicePumpValveMin = value; ConfigBase.OnChanged(); }
			}

			double _devicePumpValveMax = 14.0;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(14.0,null,null)]	
			public double DevicePumpValveMax
			{
				get { return _devicePumpValveMax; }
				set { _devicePumpValveMax = value; ConfigBase.OnChanged(); }
			}
			#endregion

			#region Misc

			string _useAutecCommunication = "";
            [Category("Misc")]
			[Admin]
			[TypeConverter(typeof(ConverterEnumAutec))]
			[Default("",null,null)]
            public string UseAutecCommunication
            {
                get { return _useAutecCommunication; }
                // Autec.CheckConfig runs after OnChanged, so it sees the new value already stored.
                set { _useAutecCommunication = value; ConfigBase.OnChanged(); Autec.CheckConfig(); }
            }

		#endregion

			#region Valves

			int _gasT1 = 5;
			[Category("Valves")]	
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(5,null,null)]
			public int GasT1
			{
				// Seconds that AnalysisStart holds bits 4096 and 2048 on during gas calibration.
				// The default of 5 gives 10 sleeps of 500 ms.
				get { return _gasT1; }
				set { _gasT1 = value; ConfigBase.OnChanged(); }
			}

			int _gasT2 = 3;
			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(3,null,null)]
			public int GasT2
			{
				// Seconds that bit 2048 stays on alone after bit 4096 is cleared in gas
				// calibration.
				get { return _gasT2; }
				set { _gasT2 = value; ConfigBase.OnChanged(); }
			}

			int _timePurge = 5;
			[Category("Valves")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(5,null,null)]
			public int TimePurge
			{
				get { return _timePurge; }
				set 
				{ 
					_timePurge = value; 
					// Clamped to 1..10 seconds.
					if(_timePurge<1) _timePurge = 1;
					if(_timePurge>10) _timePurge = 10;
					ConfigBase.OnChanged(); 
				}
			}

			int _timeChamber = 1;
			[Category("Valves")]		
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(1,null,null)]
			public int TimeChamber
			{
				get { return _timeChamber; }
				set 
				{
					_timeChamber = value; 
					// Negative values become 0. AnalysisStart turns this value into the tick after
					// which bits 256/8 are switched.
					if(_timeChamber<0) _timeChamber = 0;
					ConfigBase.OnChanged(); 
				}
			}

			int _timeLance = 1;
			[Category("Valves")]	
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(1,null,null)]
			public int TimeLance
			{
				get { return _timeLance; }
				set 
				{
					_timeLance = value; 
					// Negative values become 0. The lance tick count in AnalysisStart is added on
					// top of the chamber ticks, so the lance period starts when the chamber period
					// ends.
					if(_timeLance<0) _timeLance = 0;
					ConfigBase.OnChanged(); 
				}
			}

			int _timeCoil = 15;
			[Category("Valves")]	
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(15,null,null)]
			public int TimeCoil
			{
				get { return _timeCoil; }
				set 
				{
					_timeCoil = value; 
					// Has a lower bound of 10 only. Com_ComEvent uses it as the idle limit for
					// output bit 128.
					if(_timeCoil<10) _timeCoil = 10;
					ConfigBase.OnChanged(); 
				}
			}

			int _timeGenerator = 15;
			[Category("Valves")]	
			[TypeConverter(typeof(ConverterIntTime))]
			[Admin]
			[Default(15,null,null)]
			public int TimeGenerator
			{
				get { return _timeGenerator; }
				set 
				{ 
					_timeGenerator = value; 
					// The lower bound is applied first and the profile maximum second, so if the
					// profile maximum is below 10, the maximum wins. For example, with a maximum
					// of 8, a setting of 5 ends up as 8.
					if(_timeGenerator<10) _timeGenerator = 10;
					if(_timeGenerator>Profile.Instance.HiddenInductionFurnaceGeneratorTimeMax) _timeGenerator = (int)Profile.Instance.HiddenInductionFurnaceGeneratorTimeMax;
					ConfigBase.OnChanged(); 
				}
			}
			#endregion

			/// <summary>
			/// Registers base-class defaults for this device. The values match those CreateProfile
			/// writes into a fresh configuration.
			/// </summary>
			public Config() : base()
			{
				SetDefault("TimeMax",60);
				SetDefault("TimeMax1",60);
				SetDefault("TimeMax2",60);
				SetDefault("TimeMax3",60);
				SetDefault("TimeMax4",60);
				SetDefault("TimeMin",30);
				SetDefault("TimeMin1",30);
				SetDefault("TimeMin2",30);
				SetDefault("TimeMin3",30);
				SetDefault("TimeMin4",30);
				SetDefault("NormalFlow",2.7);
				if(Profile.Instance.NewIR)
					SetDefault("BaseLineOldDeviation",5);
			}

		}
		#endregion

		/***************************************************************
		**** INIT
		***************************************************************/
		public override bool StartupTest()
		{
			// Configuration files are always checked. The cell-mode and EEPROM checks only run
			// when hardware is in use, and only a failed cell-mode check stops startup.
			if(!Common.CheckConfigFiles(typeof(Config),null,null)) return false;
			if(!App.IsOfflineMode)
			{
				if(!Common.StartupCheckCellMode(false)) return false;
				Common.StartupCheckEeprom(12);
			}


			return true;
		}

		/// <summary>
		/// Creates the MDI child windows, then hooks the communication and Hook events before
		/// calling base.Init. The linearity and calibration windows are only created for users
		/// above CommonUser.
		/// </summary>
		public override void Init(FormMain parent, bool config)
		{
			
			ChildComTest childComTest = new ChildComTest();
			childComTest.MdiParent = parent;

			if(App.UserLevel>(int)UserType.CommonUser)
			{
				ChildLinearity childLinearity = new ChildLinearity();
				childLinearity.MdiParent = parent;

				ChildMPCalibration childMPCalibration = new ChildMPCalibration();
				childMPCalibration.MdiParent = parent;
			}
			
			ChildState childState = new ChildState();
			childState.MdiParent = parent;
			ChildState.ShowItems(ChildState.Item.CS2000,ChildState.Item.None);
			
			ChildBaseLineOld childBaseLineOld = new ChildBaseLineOld();
			childBaseLineOld.MdiParent = parent;
			
			ChildConfig childConfig = new ChildConfig();
			childConfig.MdiParent = parent;
						
			ChildGraph childGraph = new ChildGraph(10.0,false);
			childGraph.MdiParent = parent;
			
			ChildAnalysis childAnalysis = new ChildAnalysis();
			childAnalysis.MdiParent = parent;
			ChildAnalysis.ShowItems(ChildAnalysis.Item.CS800,ChildAnalysis.Item.None);
							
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


            // Subscribing here means Com_ComEvent and EnableFlow start running as soon as events
            // arrive. EnableFlow is then called once directly so output bit 32 is on from the
            // start.
            Com.ComEvent += new Action(Com_ComEvent);
			Hook.Event += new Action(EnableFlow);
			EnableFlow();
			base.Init(parent,true);
		}
		
		/// <summary>
		/// Builds a fresh default configuration: linearity 10 for carbon channels and 30 for
		/// sulphur channels, with the same time and flow defaults the Config constructor registers.
		/// It then calls Deinit and resets the graph and baseline colours.
		/// </summary>
		public override void CreateProfile()
		{
			_config = new Config();
			for(int i=0;i<Channel.Instance.Count;i++)
			{
				if(Channel.Instance.Channels[i]=='C') _config.Factors[i].Linearity=10.0;
				if(Channel.Instance.Channels[i]=='S') _config.Factors[i].Linearity=30.0;
			}
			_config.TimeMin = 30;
			_config.TimeMax = 60;
			_config.NormalFlow = 2.7;
			if(Profile.Instance.NewIR)
				_config.BaseLineOldDeviation = 5;


			Deinit();
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		public override ConfigBase GetConfig()
        {
            // Lazily creates a default Config, so callers never get null here.
            if(_config==null) _config = new Config();
            return _config;
        }
        
		public override void SetConfig(ConfigBase config)
        {
            // The cast requires a Config instance; any other ConfigBase throws
            // InvalidCastException before base.SetConfig runs.
            _config = (Config)config;
            base.SetConfig(config);
        }

		/// <summary>
		/// Runs one analysis, or a gas calibration run when sampleWeight is -1. Each wait checks
		/// Analysis.IsStop. A stop before the sampling loop returns false without storing anything.
		/// A stop inside the loop ends it normally, and a result is stored unless Analysis.IsAbort
		/// is set. In every other case it returns true. The cloned cfg keeps settings edited during
		/// the run from affecting it.
		/// </summary>
		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			using(ComWait comWait = new ComWait())
			{
				// make a copy of configuration
				Config cfg = (Config)_config.Clone();

				// check gas calibration
                if(sampleWeight==-1)
                {
 					// Gas calibration sets bits 4096 and 2048 (6144), waits GasT1 seconds and
 					// clears 4096, then waits GasT2 seconds and clears 2048. A stop in each phase
 					// clears whatever bits are still on.
 					ChildStatus.SetStatus(Msg.Status.GasCalibrateT1,false);
					Com.SendDigitalOutputs(6144u,0u);
					for(int i=0; i<cfg.GasT1*2; i++)
					{
						Thread.Sleep(500);
						if(Analysis.IsStop)
						{
							Com.SendDigitalOutputs(0u,6144u);
							return false;
						}
					}
 					
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT2,false);
					Com.SendDigitalOutputs(0u,4096u);
					for(int i=0; i<cfg.GasT2*2; i++)
					{
						Thread.Sleep(500);
						if(Analysis.IsStop)
						{
							Com.SendDigitalOutputs(0u,2048u);
							return false;
						}
					}
					Com.SendDigitalOutputs(0u,2048u);

					// let the cylinder return in stable position in case of HF analysis
					Thread.Sleep(500);
                }

                // check loader
                if (_useLoader)
                {
                    // _useLoader is cleared before waiting, so the loader step runs once per
                    // request even if the run is stopped.
                    ChildStatus.SetStatus(Msg.Status.Loader,false);
					_useLoader=false;
                    if(!Furnace.IsOpened(false)) Furnace.Use(true,false);
                    // Loader handshake: output 16384 is held until input 32768 drops, then
                    // released, and the run waits for the input to come back. A stop in the second
                    // wait has nothing left to clear.
                    Com.SendDigitalOutputs(16384u,0u);
                    ChildStatus.SetInfo(Msg.Status.Info.LoaderWait);
                    do
                    {
                        comWait.Wait();
                        if(Analysis.IsStop)
                        {
                            Com.SendDigitalOutputs(0u,16384u);
                            return false;
                        }
                    }
                    while((Com.DigitalInputs&32768u)!=0);
                    Com.SendDigitalOutputs(0u,16384u);
                    ChildStatus.SetInfo(Msg.Status.Info.LoaderBusy);
                    do
                    {
                        comWait.Wait();
                        if(Analysis.IsStop) return false;
                    }
                    while((Com.DigitalInputs&32768u)==0);
                }


                // check furnace
                Autec.AutecStatus = Autec.Status.Analysis;
				// The furnace is told to close, then polled every 500 ms until it reports closed.
				Autec.AutecDescription = Autec.StatusDescription.FurnaceClose;
                if(Furnace.IsOpened(true)) Furnace.Use(false,false);
				while(Furnace.IsOpened(true))
				{
					if(Analysis.IsStop) return false;
					Thread.Sleep(500);
				}
								
				// check flow
				ChildStatus.SetStatus(Msg.Status.Error.Flow,true);
				// The flow error status stays shown until ChildState.IsFlowOk becomes true. There
				// is no timeout, only Analysis.IsStop.
				Autec.AutecDescription = Autec.StatusDescription.FlowCheck;
				while(!ChildState.IsFlowOk)
				{
					comWait.Wait();
					if(Analysis.IsStop) return false;
				}
				
				// check prepurge				
				ChildStatus.SetStatus(Msg.Status.Prepurge,false);
				Autec.AutecDescription = Autec.StatusDescription.Prepurging;
				if(Profile.Instance.ChildAnalysisPrepurge && cfg.AnalysisPrepurging>0)
					for(int i=0; i<cfg.AnalysisPrepurging*2; i++)
					{
						Thread.Sleep(500);
						if(Analysis.IsStop) return false;
					}

				
				// wait for baseline stable
				ChildStatus.SetStatus(Msg.Status.Baseline,false);
				// Waits for a stable baseline. With no integration delay, the baseline is stopped
				// right away; otherwise it keeps running until the delay ends inside the loop.
				Autec.AutecDescription = Autec.StatusDescription.BaselineStability;
				while(!ChildBaseLineOld.IsStable)
				{
					comWait.Wait();
					if(Analysis.IsStop) return false;
				}
                if(!(cfg.IntegrationDelay>0)) ChildBaseLineOld.Stop();
				
                // prepare data
                ArrayList[] data = new ArrayList[Channel.Instance.Count];
                // The capacity of TimeMinArray*2 ticks is only a starting size; the lists grow as
                // samples arrive.
                for(int i=0; i<Channel.Instance.Count; i++) data[i] = new ArrayList(cfg.TimeMinArray[i]*2);
				BLOB blob = new BLOB();
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = cfg.TimeMax;
                blob.Ticks = 0;
				blob.Application = cfg.Name;
				blob.Pressure = ChildState.AtmosphericPressure;
                // The averages taken here are the zero points for the IR values. They are taken
                // again when the integration delay ends.
                for(int i=0; i<Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
				// A channel is recorded only if the instrument has it and the application enables
				// it. Unrecorded channels keep Channels[i] false, which UpdateRow turns into NaN.
				if(Channel.Instance.IsChannel(0) && cfg.Channel1) blob.Channels[0] = true;
				if(Channel.Instance.IsChannel(1) && cfg.Channel2) blob.Channels[1] = true;
				if(Channel.Instance.IsChannel(2) && cfg.Channel3) blob.Channels[2] = true;
				if(Channel.Instance.IsChannel(3) && cfg.Channel4) blob.Channels[3] = true;
				blob.Comporator = cfg.ComporatorArray;
				for(int i=0; i<Channel.Instance.Count; i++) blob.Factors[i] = (Factor)cfg.Factors[i].Clone();
                
				// get values in ticks of 0.5 second
				int ticksChamber = cfg.TimeChamber * 2;
				// With the defaults TimeChamber 1 and TimeLance 1: the chamber limit is 2 ticks
				// and the lance limit is 2 + 2 = 4. Bits 256/8 switch on tick 3 and bit 64 is
				// cleared on tick 5.
				int ticksLance = cfg.TimeLance * 2 + ticksChamber;
				int ticksGenerator = cfg.TimeGenerator * 2;

				Comparator comparator = new Comparator(cfg);

				// Fixed header for the live info line: sample id, weight and the digits of the
				// recorded channels, for example "13" for channels 1 and 3. The elapsed time is
				// appended on each tick.
				string information = String.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
					Msg.Status.Info.SampleId, sampleId,
					Msg.Status.Info.SampleWeight, sampleWeight,
                    Msg.Status.Info.Channels,
					blob.Channels[0]?"1":"",
					blob.Channels[1]?"2":"",
					blob.Channels[2]?"3":"",
					blob.Channels[3]?"4":"");


				if(cfg.IntegrationDelay>0)
					ChildStatus.SetStatus(Msg.Status.IntegrationDelay,false);
				else
					ChildStatus.SetStatus(Msg.Status.Analysis,false);
				Autec.AutecDescription = Autec.StatusDescription.Analysis;
				// Switches on 162 (bits 128, 32 and 2), the bits watched by the coil and flow
				// timeouts in Com_ComEvent and by the generator turn-off below. _flowTime and
				// _coilTime are reset so the idle counts do not carry over past the run.
				Com.SendDigitalOutputs(162u,0u);
				// Counters start at zero so Com_ComEvent measures afresh after the run.
				_flowTime = 0;
				_coilTime = 0;
                if(sampleWeight==-1) 
                {
                    Thread.Sleep(1000);
                    // Calibration runs set bit 8192 and clear both gas bits one second after the
                    // outputs start. Bit 8192 is cleared again after postwaiting.
                    Com.SendDigitalOutputs(8192u,6144u);
                }
                blob.Ticks = 0;
                
				// start analysis
				for(;;blob.Ticks++)
				{
					// A wait timeout is only logged; the tick still counts and the loop goes on.
					if(!comWait.Wait()) App.DumpError(null,"Analysis error - timeout");
                    if(Analysis.IsStop)
					{
 						break;
					}


					// turn off chamber gas
					if(blob.Ticks>ticksChamber)
					{
						// Setting the limit to int.MaxValue makes each switch fire exactly once.
						// The same pattern is used for the lance and the generator below.
						Com.SendDigitalOutputs(256u,8u);
						ticksChamber=int.MaxValue;
					}

					// turn off lance gas
					if(blob.Ticks>ticksLance)
					{
						Com.SendDigitalOutputs(0u,64u);
						ticksLance=int.MaxValue;
					}

					// turn off generator
					if(ticksGenerator>0 && blob.Ticks>ticksGenerator)
					{
						// The ticksGenerator>0 guard skips this switch when the generator time is
						// zero. With the default of 15 seconds the bit is cleared on tick 31.
						Com.SendDigitalOutputs(0u,2u);
						ticksGenerator=int.MaxValue;
					}

                    // With IntegrationDelay 4, ticks 0..7 only run the switching above. On tick 8
                    // the baseline stops, averages are retaken and data collection starts. A delay
                    // of 0 also takes this branch on tick 0.
                    if(blob.Ticks < cfg.IntegrationDelay*2) continue;
					if(blob.Ticks==cfg.IntegrationDelay*2)
					{
						ChildStatus.SetStatus(Msg.Status.Analysis,false);
						ChildBaseLineOld.Stop();
						for(int i=0; i<Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
					}

                    for(int i=0; i<Channel.Instance.Count; i++)
						if(blob.Channels[i] && !comparator.IsStopped[i])
						{
                            // The old IR form is the plain difference: ADC 1.2 against average 1.0
                            // gives 0.2. The NewIR form reverses the sign and scales by the
                            // profile factor of that channel.
                            double ir = Profile.Instance.NewIR?
                                ((blob.Averages[i]-Com.Adc[i])*Profile.Instance.NewIRFactor[i]/(Profile.Instance.NewIRFactor[i]-8+blob.Averages[i])):
                                (Com.Adc[i]-blob.Averages[i]);
                            data[i].Add(ir);
							// The whole series is copied into blob.Data every tick, so the graph
							// and comparator always see every sample taken so far.
							blob.Data[i] = (double[])data[i].ToArray(typeof(double));
						}
					ChildGraph.LoadGraph(blob.Data,null,blob.TimeMax,10.0,null);

                    // Comparator decides per channel when collection stops (IsStopped) and when
                    // the whole run may end.
                    if(comparator.EndCheck(blob,cfg,false)) break;



					// update information
					string info = String.Format("{0}{1}: {2}/{3}",information,Msg.Status.Info.Time,blob.Ticks/2,blob.TimeMax);

					// The info line shows whole seconds elapsed against blob.TimeMax.
					ChildStatus.SetInfo(info);
				}
				ChildStatus.SetInfo(null);

				// survey postwaiting			
				ChildStatus.SetStatus(Msg.Status.Postwaiting,false);
				// Postwaiting sets bits 104 and clears bits 258. It can be cut short by a stop,
				// but the steps after it still run.
				Autec.AutecDescription = Autec.StatusDescription.Postwaiting;
				if(Profile.Instance.ChildAnalysisPostwaiting && cfg.AnalysisPostwaiting>0)
				{
					Com.SendDigitalOutputs(104u,258u);
					for(int i=0; i<cfg.AnalysisPostwaiting*2; i++)
					{
						Thread.Sleep(500);
						if(Analysis.IsStop) 
						{
							break;
						}
					}
				}
                if(sampleWeight==-1)
                {
                    Com.SendDigitalOutputs(0u,8192u);
                    // A calibration run stores BlankWeight*1000 as its weight, so results are
                    // calculated against that value instead of the -1 marker.
                    blob.SampleWeight = cfg.BlankWeight*1000.0;
                    Thread.Sleep(1000);
                }
                
                // end
				Com.SendDigitalOutputs(64u,2u);
                // These end steps run even after a stop in the loop, so the outputs and the
                // furnace are left in their end state.
                ChildStatus.SetStatus(null,false);
				Autec.AutecDescription = Autec.StatusDescription.FurnaceOpen;
                if(cfg.FurnaceOpen) Furnace.Use(true,false);

                if(!Analysis.IsAbort)
				{
					// calculate result
					Autec.AutecDescription = Autec.StatusDescription.Finalizing;
                    // Results use the factors copied into the blob at the start, so later
                    // calibration changes do not alter this run's stored values.
                    double[][] dataCalculation = Common.DecodeForCalculation(blob.Data);
					for(int i=0; i<Channel.Instance.Count; i++) blob.Results[i] = blob.Factors[i].CalculateResult(dataCalculation[i], blob.SampleWeight, blob.Pressure);

					// add new row to results
					Autec.ResultDateTime = ResultAdd(blob);
					// ResultAdd returns the row key, which is handed to Autec as the result time.
					ChildStatus.SetResults(blob,new FormatResult(),'C','S',' ',' ');
					
					// prepare for Autec
					if(Channel.Instance.IsElement('C'))
					{
						// The CO2 value is the carbon result times 3.664, the same factor
						// LimsExport uses.
						Autec.ResultC = Common.GetResult('C',blob,true);
						Autec.ResultCo2 = Autec.ResultC * 3.664;
						// The channel reported is the last one whose result equals the chosen
						// value exactly. Results of 1000 or more are reported as "-", an absent element
						// as "*".
						for(int i=0; i<4; i++) if(blob.Results[i]==Autec.ResultC) Autec.ResultCChannel = (i+1).ToString();
						// Applied after the channel loop, so "-" overrides any channel number it
						// found.
						if(Autec.ResultC>=1000.0)
							Autec.ResultCChannel = "-";
					}
					else
					{
						Autec.ResultC = 0;
						Autec.ResultCo2 = 0;
						Autec.ResultCChannel = "*";
					}
					if(Channel.Instance.IsElement('S'))
					{
						Autec.ResultS = Common.GetResult('S',blob,true);
						Autec.ResultSo3 = Autec.ResultS * 2.497;
						for(int i=0; i<4; i++) if(blob.Results[i]==Autec.ResultS) Autec.ResultSChannel = (i+1).ToString();
						if(Autec.ResultS>=1000.0)
							Autec.ResultSChannel = "-";
					}
					else
					{
						Autec.ResultS = 0;
						Autec.ResultSo3 = 0;
						Autec.ResultSChannel = "*";
					}

					// Autec reads the result time in whole seconds and all four raw channel
					// results, whether or not those channels were recorded.
					Autec.ResultTime = blob.Ticks/2;
					Autec.Result1 = blob.Results[0];
					Autec.Result2 = blob.Results[1];
					Autec.Result3 = blob.Results[2];
					Autec.Result4 = blob.Results[3];
					Autec.AutecDescription = Autec.StatusDescription.ResultReady;
				}
			}
			return true;
		}

		public override void DataInit()
		{
			// Recreates the result table. The column names here are the keys UpdateRow writes, and
			// GetSampleDescription and GetReportItem read them. The carbon and sulphur columns
			// exist only when those elements are present.
			_results = new DataTable();
			
			DataColumn col;
			
			col = _results.Columns.Add("id",typeof(DateTime));
			col.Caption = Msg.Column.DateTime;
			// The id primary key lets GetBLOB use Rows.Find. The id sort set at the end lets
			// DefaultView.Find locate rows by id.
			_results.PrimaryKey = new DataColumn[] {col};
			col.ExtendedProperties.Add("Formatter",new FormatId());
			
			col = _results.Columns.Add("blob",typeof(byte[]));
			// Hidden mapping keeps the serialized BLOB out of displayed and exported column sets
			// while UpdateRow and GetBLOB can still read it.
			col.ColumnMapping = MappingType.Hidden;

			col = _results.Columns.Add("sample",typeof(string));
			col.Caption = Msg.Column.SampleId;
			col.ExtendedProperties.Add("ColumnAdjustable",null);
			
			if(Channel.Instance.IsElement('C'))
			{
				col = _results.Columns.Add("c",typeof(double));
				col.Caption = Msg.Column.Carbon;
				col.ExtendedProperties.Add("ColumnAdjustable",null);
				col.ExtendedProperties.Add("Formatter",new FormatResult());
			}
			
			if(Channel.Instance.IsElement('S'))
			{
				col = _results.Columns.Add("s",typeof(double));
				col.Caption = Msg.Column.Sulphur;
				col.ExtendedProperties.Add("ColumnAdjustable",null);
				col.ExtendedProperties.Add("Formatter",new FormatResult());
			}

			col = _results.Columns.Add("channels",typeof(string));
			col.Caption = Msg.Column.Channels;
			col.ExtendedProperties.Add("ColumnAdjustable",null);

			col = _results.Columns.Add("weight",typeof(double));
			col.Caption = Msg.Column.Weight;
			col.ExtendedProperties.Add("ColumnAdjustable",null);
			col.ExtendedProperties.Add("Formatter",new FormatWeight());

			col = _results.Columns.Add("time", typeof(int));
			col.Caption = Msg.Column.Time;
			col.ExtendedProperties.Add("ColumnAdjustable",null);

			col = _results.Columns.Add("application",typeof(string));
			col.Caption = Msg.Column.Application;
			col.ExtendedProperties.Add("ColumnAdjustable",null);

			for(int i=0; i<Channel.Instance.Count; i++) 
			{
				col = _results.Columns.Add(Lang.Extension.AddIndex("channel",i),typeof(double));
				col.Caption = Lang.Extension.AddIndex(Msg.Column.Channel,i);
				col.ExtendedProperties.Add("ColumnAdjustable",null);
				col.ExtendedProperties.Add("Formatter",new FormatResult());
			}

			for(int i=0; i<Channel.Instance.Count; i++) 
			{
				col = _results.Columns.Add(Lang.Extension.AddIndex("area",i),typeof(double));
				col.Caption = Lang.Extension.AddIndex(Msg.Column.Area,i);
				col.ExtendedProperties.Add("ColumnAdjustable",null);
			}

			_results.DefaultView.Sort = String.Format("{0} ASC","id");
			return;
		}

		/// <summary>
		/// Loads the selected records into the graph and returns info lines for them. With null ids
		/// it shows an empty graph scaled to the configured TimeMax and returns null. Power users
		/// get per-channel detail for the first record; when more than one record is selected,
		/// everyone gets the average and deviation for carbon and sulphur.
		/// </summary>
		public override string[] CurrentChanged(DateTime[] ids)
		{
			if(ids!=null)
			{
				BLOBBase blob = GetBLOB(ids[0]);
				// Each record gets 4 graph slots, with channel k of record j at index j*4+k.
				// Records with null Data leave their slots null. The time axis uses the largest
				// TimeMax among the records.
				double[][] data = new double[ids.Length*4][];
				int timeMax = blob.TimeMax;                
                for(int j=0; j<ids.Length; j++)
				{
					BLOBBase b = GetBLOB(ids[j]);
					if(b.Data!=null)
					{
						for(int k=0; k<b.Data.Length; k++) data[j*4+k] = b.Data[k];
					}
					if(b.TimeMax>timeMax) timeMax = b.TimeMax;
				}
				ChildGraph.LoadGraph(data,ids,timeMax,10.0,null);


                ArrayList a = new ArrayList();

                if(App.UserLevel>(int)UserType.CommonUser)
                {
                    a.Add(Lngo.Txt("Devices.Data.Info.PowerUser")); 
                    for(int i=0; i<Channel.Instance.Count; i++)
                    {
                        // A "*" marks a channel that was not recorded, and the bracketed number is
                        // the count of samples. The first value line is the stored result; the
                        // second is recalculated with the current configuration factors, so a
                        // difference shows the effect of calibration changes.
                        string s = String.Format("- {0}: ",i);
                        if(!blob.Channels[i]) s += "* ";
                        if(blob.Data[i]!=null) s += String.Format("[{0}]",blob.Data[i].Length);
                        a.Add(s);
                        double result1 = blob.Results[i];
	                    result1 = Units.ApplyCorrection(Channel.Instance.ChannelElement(i),result1,false);
                        a.Add(String.Format("{0} ({1})",FormatResult.Format(result1),blob.Results[i].ToString(App.NumberFormat)));
						double result2 = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i],blob.SampleWeight,blob.Pressure);
						result2 = Units.ApplyCorrection(Channel.Instance.ChannelElement(i),result2,false);
                        a.Add(String.Format("{0} ({1})",FormatResult.Format(result2),result2.ToString(App.NumberFormat)));
                    }
                }

				if(ids!=null && ids.Length>1)
				{
					ArrayList cs = new ArrayList();
					ArrayList ss = new ArrayList();

					foreach(DateTime id in ids)
					{
						blob = GetBLOB(id);
						double result = Common.GetResult('C',blob,false);
						// Results of 1000 or more are left out of the statistics, the same limit
						// the report uses.
						if(result < 1000.0) cs.Add(result);
						result = Common.GetResult('S',blob,false);
						if(result < 1000.0) ss.Add(result);
					}

					double avg = App.CalculateAverage((double[])cs.ToArray(typeof(double)));
					double dev = App.CalculateDeviation((double[])cs.ToArray(typeof(double)));
					// A NaN deviation skips the block, for example when too few values are left.
					// The relative deviation is given in percent of the average.
					if(!Double.IsNaN(dev))
					{
						a.Add(null);
						a.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
						a.Add(avg.ToString("F5"));
						a.Add(String.Format("{0:F5} ({1:F5} %)",dev,dev*100/avg));
					}

					avg = App.CalculateAverage((double[])ss.ToArray(typeof(double)));
					dev = App.CalculateDeviation((double[])ss.ToArray(typeof(double)));
					if(!Double.IsNaN(dev))
					{
						a.Add(null);
						a.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
						a.Add(avg.ToString("F5"));
						a.Add(String.Format("{0:F5} ({1:F5} %)",dev,dev*100/avg));
					}
				}

                return (string[])a.ToArray(typeof(string));
			}
			ChildGraph.LoadGraph(null,null,_config.TimeMax,10.0,null);
			return null;
		}

		public override string GetSampleDescription(DateTime id)
		{
			// The id must exist in the table: DataView.Find returns -1 for an unknown key, and the
			// indexer then throws.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string sample = row["sample"].ToString();
			if(Channel.Instance.IsElement('C')) sample += String.Format(" ({0})",FormatResult.Format(row["c"]));
			if(Channel.Instance.IsElement('S')) sample += String.Format(" ({0})",FormatResult.Format(row["s"]));
			return sample;
		}

		/// <summary>
		/// Lists the report fields in the same order as the sub-items from GetReportItem. Carbon
		/// and sulphur only appear for present elements, and there are four hidden per-channel
		/// groups for each channel the instrument has.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ArrayList fields = new ArrayList();
			ChildReport.FieldInfo fi;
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
            for(int i=0; i<4; i++) if(Channel.Instance.IsChannel(i))
            {
			    fi = new ChildReport.FieldInfo();
				fi.Name = Lang.Extension.AddIndex(Msg.Column.Channel,i);
				fi.Statistic = true;
				fi.Display = false;
			    fields.Add(fi);
            }
            for(int i=0; i<4; i++) if(Channel.Instance.IsChannel(i))
            {
			    fi = new ChildReport.FieldInfo();
				fi.Name = Lang.Extension.AddIndex(Msg.Column.Recalculated,i);
				fi.Statistic = true;
				fi.Display = false;
			    fields.Add(fi);
            }
            for(int i=0; i<4; i++) if(Channel.Instance.IsChannel(i))
            {
			    fi = new ChildReport.FieldInfo();
				fi.Name = Lang.Extension.AddIndex(Msg.Column.Calibration,i);
				fi.Statistic = true;
				fi.Display = false;
			    fields.Add(fi);
            }
			for(int i=0; i<4; i++) if(Channel.Instance.IsChannel(i))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Lang.Extension.AddIndex(Msg.Column.Area,i);
				fi.Statistic = true;
				fi.Display = false;
				fields.Add(fi);
			}
			return (ChildReport.FieldInfo[])fields.ToArray(typeof(ChildReport.FieldInfo));
		}

		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			// Reads the displayed values from the row and the detail values from its deserialized
			// BLOB.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"],typeof(BLOB));
			double[][] data = Common.DecodeForCalculation(blob.Data);

			ArrayList items = new ArrayList();
			ChildReport.SubItemInfo si;
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.DateTime;
			si.Text = FormatId.Format(id);
			si.Value = id;
			items.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.SampleId;
			si.Text = blob.SampleID.ToString();
			items.Add(si);
            if(Channel.Instance.IsElement('C'))
            {
			    si = new ChildReport.SubItemInfo();
			    si.Name = Msg.Column.Carbon;
				si.Value = row["c"];
				si.Text = FormatResult.Format(si.Value);
				// The text still shows the value, but 1000 or more becomes NaN in Value so
				// statistics skip it; the channel values below use the same limit.
				if((double)si.Value>=1000) si.Value = Double.NaN;
			    items.Add(si);
            }
            if(Channel.Instance.IsElement('S'))
            {
			    si = new ChildReport.SubItemInfo();
			    si.Name = Msg.Column.Sulphur;
				si.Value = row["s"];
				si.Text = FormatResult.Format(si.Value);
				if((double)si.Value>=1000) si.Value = Double.NaN;
			    items.Add(si);
            }
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Channels;
			si.Text = row["channels"].ToString();
			items.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Weight;
			si.Text = FormatWeight.Format(row["weight"]);
			items.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Time;
			si.Text = row["time"].ToString();
			items.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Application;
			si.Text = row["application"].ToString();
			items.Add(si);
            for(int i=0; i<4; i++) if(Channel.Instance.IsChannel(i))
            {
			    si = new ChildReport.SubItemInfo();
				si.Name = Lang.Extension.AddIndex(Msg.Column.Channel,i);
				si.Value = blob.Results[i];
				si.Text = FormatResult.Format(si.Value);
				// Raw channel results use the same 1000 limit: the text keeps the number and Value
				// becomes NaN.
				if((double)si.Value>=1000) si.Value = Double.NaN;
			    items.Add(si);
            }
            for(int i=0; i<4; i++) if(Channel.Instance.IsChannel(i))
            {
			    si = new ChildReport.SubItemInfo();
				si.Name = Lang.Extension.AddIndex(Msg.Column.Recalculated,i);
				// Recalculated uses the current configuration factors on the stored curve, unlike
				// the Channel entries, which use results stored at analysis time.
				si.Value = _config.Factors[i].CalculateResult(data[i],blob.SampleWeight,blob.Pressure);
				si.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i),(double)si.Value,false);
				si.Text = FormatResult.Format(si.Value);
				if((double)si.Value>=1000) si.Value = Double.NaN;
			    items.Add(si);
            }
            for(int i=0; i<4; i++) if(Channel.Instance.IsChannel(i))
            {
			    si = new ChildReport.SubItemInfo();
				si.Name = Lang.Extension.AddIndex(Msg.Column.Calibration,i);
				si.Value = blob.Factors[i].Calibration;
				si.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
				items.Add(si);
			}
			for(int i=0; i<4; i++) if(Channel.Instance.IsChannel(i))
			{
				si = new ChildReport.SubItemInfo();
				si.Name = Lang.Extension.AddIndex(Msg.Column.Area,i);
				// Area uses only the stored linearity, with weight and pressure both set to 1, the
				// same way UpdateRow fills its area columns.
				si.Value = Factor.CalculateResult(data[i],blob.Factors[i].Linearity,1,1);
				si.Text = ((double)si.Value).ToString(App.NumberFormat);
				items.Add(si);
			}

			ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
			ii.Index = items.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return ii;
		}

		/// <summary>
		/// Any failure, including an id with no row (Find returns null), is logged through
		/// App.DumpError and gives null instead of an exception.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id)
		{
			try
			{
				return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"],typeof(BLOB));
			}
			catch(Exception ex)
			{
				App.DumpError(ex,"Can't CS800.GetBLOB for id = "+id);
			}
			return null;
		}

		/// <summary>
		/// Exports the absolute element results with their oxide equivalents. Carbon adds CO2, and
		/// sulphur adds SO3 and SO4, each the element value times a fixed factor. Elements not
		/// present add nothing.
		/// </summary>
		public override LimsData LimsExport(DateTime id)
		{
			BLOBBase blob = GetBLOB(id);
			LimsData data = new LimsData();
			if(Channel.Instance.IsElement('C'))
			{
				// absolute value
				double c = Common.GetResult('C',blob,true);
				// For example, c = 0.5 gives co2 = 1.832.
				data.AddResult(LimsData.Element.c,c);
				// c * 3.664 for mass CO2 in wt%
				double co2 = c * 3.664;
				data.AddResult(LimsData.Element.co2,co2);
			}
			if(Channel.Instance.IsElement('S'))
			{
				// absolute value
				double s = Common.GetResult('S',blob,true);
				// For example, s = 0.1 gives so3 = 0.2497 and so4 = 0.2996.
				data.AddResult(LimsData.Element.s,s);
				// s * 2.497 for mass SO3 in wt%
				double so3 = s * 2.497;
				data.AddResult(LimsData.Element.so3,so3);
				// s * 2.996 for mass SO4 in wt%
				double so4 = s * 2.996;
				data.AddResult(LimsData.Element.so4,so4);
			}
			return data;
		}

		public override void AutecResetFlowTimer()
		{
			// Restarts the idle count for output bit 32, so Com_ComEvent begins measuring its
			// TimeFlow*2 limit from zero again.
			_flowTime = 0;
		}
		
		#endregion

	}
}
