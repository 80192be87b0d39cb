/*
 * Runs a device with up to four measuring channels that report carbon, hydrogen and sulphur. Init
 * opens its windows and hooks Com_ComEvent and EnableFlow, which switch digital outputs for gas
 * saving and for loss of carrier gas pressure. AnalysisStart waits for flow and a stable baseline,
 * may drive the loader, then samples ADC differences from the baseline into a BLOB until the
 * Comparator ends the run, and hands the BLOB to ResultAdd. The _results table that DataInit lays
 * out stores each BLOB in columns that UpdateRow fills, dividing results by (1 - moisture / 100),
 * with moisture kept per result id in an XML file. CurrentChanged, GetReportItem and LimsExport
 * read stored BLOBs back for graphs, statistics, reports and export.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Threading;

namespace Pelbenor
{
	// CS900 device operation
	public class CS900 : DeviceBase , Common.IMoisture
	{
		#region Moisture
		/// <summary>
		/// Plain file name; LoadMoisture and EditMoisture both join it to
		/// Profile.Instance.FullPath, so each profile folder has its own moisture file.
		/// </summary>
		private const string _moistureDB = "moisture.xml";
		/// <summary>
		/// Maps DateTime.ToBinary() of a result id (a boxed long) to a moisture percentage (a boxed
		/// double); a result with no entry is treated as 0 % moisture.
		/// </summary>
		private Hashtable _moisture = new Hashtable();

		/// <summary>
		/// One entry of the moisture file, used only to turn the map into an array and back for
		/// serialization.
		/// </summary>
		[Serializable]
		public class Moisture
		{
			/// <summary>
			/// Written as an XML attribute rather than a child element, so the two file members
			/// have different shapes.
			/// </summary>
			[System.Xml.Serialization.XmlAttribute]
			public long ID;
			public double Value;
			/// <summary>
			/// The parameterless constructor lets XML serialization create instances while reading
			/// the file.
			/// </summary>
			public Moisture()
			{
				this.ID = 0;
				this.Value = 0;
			}
			public Moisture(long id, double value)
			{
				this.ID = id;
				this.Value = value;
			}
		}
		/// <summary>
		/// Rebuilds the map from scratch: a missing file or a null deserialization result leaves it
		/// empty, so every GetMoisture then returns 0.
		/// </summary>
		private void LoadMoisture()
		{
			_moisture = new Hashtable();
			string file = Path.Combine(Profile.Instance.FullPath, _moistureDB);
			if (File.Exists(file)) 
			{
				// The file must hold an array of Moisture; the cast fails on any other
				// deserialized type.
				Moisture[] moistures = (Moisture[]) App.Deserialize(file, typeof(Moisture[]));
				if (moistures != null) 
				{
					// If two entries share an ID, the later one in the array wins, because each
					// assignment overwrites the key.
					for (int i = 0; i < moistures.Length; i++)
						_moisture[moistures[i].ID] = moistures[i].Value;
				}
			}
		}

		/// <summary>
		/// Returns the moisture percentage for a result, or 0 when none was entered; at 0 the
		/// correction divisor (1 - 0 / 100) is 1 and results are unchanged.
		/// </summary>
		public double GetMoisture(DateTime id)
		{
			// The key must be the long from ToBinary: a boxed int or a DateTime key would not
			// equal the stored boxed long and would miss.
			object o = _moisture[id.ToBinary()];
			return o!=null ? (double) o : 0;
		}
		
		/// <summary>
		/// Stores the new value, recomputes the visible row with it, then rewrites the whole
		/// moisture file from the map.
		/// </summary>
		public void EditMoisture(DateTime id, double value)
		{
			_moisture[id.ToBinary()] = value;

			// update
			this.UpdateRow(_results.Rows.Find(id));

			// save moistures
			Moisture[] moistures = new Moisture[_moisture.Count];
			// The file is always rewritten from the full map, so it holds one entry per stored id
			// and never grows with repeated edits.
			int p = 0;
			foreach (DictionaryEntry e in _moisture)
				moistures[p++] = new Moisture((long)e.Key, (double)e.Value);
			App.Serialize(Path.Combine(Profile.Instance.FullPath, _moistureDB), moistures);
		}
		#endregion Moisture

		#region Update row
		/// <summary>
		/// Refills a result row from its stored BLOB, applying the current moisture to every
		/// element, channel and area value; the element columns written here exist only for the
		/// elements DataInit created them for.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB blob = (BLOB) BLOBBase.Deserialize((byte[]) row["blob"], typeof(BLOB));
			double moisture = this.GetMoisture((DateTime) row["id"]);

			row["moisture"] = moisture;

			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Ticks count half-second steps (status shows Ticks/2 against TimeMax), so 240 ticks
			// are stored as 120.
			row["time"] = blob.Ticks / 2;
			row["application"] = blob.Application;
			if (Channel.Instance.IsElement('C'))
				row["c"] = Common.GetResult('C', blob, false) / (1 - moisture / 100);
			if (Channel.Instance.IsElement('H'))
				row["h"] = Common.GetResult('H', blob, false) / (1 - moisture / 100);
			if (Channel.Instance.IsElement('S'))
				row["s"] = Common.GetResult('S', blob, false) / (1 - moisture / 100);
			double[][] unpack = Common.DecodeForCalculation(blob.Data);
			// Each channel gets a value; channels not used in this run get NaN, so the columns
			// never keep values from an earlier fill.
			for (int i = 0; i < Channel.Instance.Count; i++)
				if (blob.Channels[i])
				{
					row[Extension.AddIndex("channel", i)] = blob.Results[i] / (1 - moisture / 100);
					row[Extension.AddIndex("area", i)] = Factor.CalculateResult(unpack[i], blob.Factors[i].Linearity) / (1- moisture / 100);
				}
				else
				{
					row[Extension.AddIndex("channel", i)] = double.NaN;
					row[Extension.AddIndex("area", i)] = double.NaN;
				}
			row["channels"] = Common.DecodeChannels(blob.Channels);
		}
		#endregion Update row
		#region BLOB
		[Serializable]
		public class BLOB : BLOBBase
		{
		}
		/// <summary>
		/// Looks the row up by its DateTime key and deserializes its BLOB; any failure, such as an
		/// unknown id, is logged and returns null, so callers that cast and use the result must
		/// expect null.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id)
		{
			try
			{
				return (BLOB) BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch (Exception e)
			{
				App.DumpError(e, "Can't CS900.GetBLOB for id = "+id);
				return null;
			}
		}
		#endregion BLOB

		#region Hook
		/// <summary>
		/// Runs on each Com event, before the base handler. With gas saving on, it counts events
		/// while output bit 32 stays set outside an analysis and, past the limit, switches bits 36
		/// off; it also reacts to input bit 1 by reporting a pressure error and restoring outputs
		/// once the input clears.
		/// </summary>
		private void Com_ComEvent()
		{
			if (Profile.Instance.GasSaving)
			{
				// running flow
				if ((!Analysis.IsRunning) && _config.TimeFlow > 0)
				{
					// The counter runs only while bit 32 is on; any event with it off restarts the
					// count at 0.
					if ((Com.DigitalOutputs & 32u) != 0)
					{
						_flowTime++;
						// With TimeFlow 60 the limit is 120, so the 121st consecutive event
						// triggers gas saving and resets the counter.
						if (_flowTime > _config.TimeFlow * 2)
						{
							ChildStatus.AddStatus(Msg.Status.GasSaving, true);
							Com.SendDigitalOutputs(0, 36);
							_flowTime = 0;
						}
					}
					else
						_flowTime = 0;
				}

				// no pressure
				if ((Com.DigitalInputs & 1u) != 0)
				{
					ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
					// Tested against 36 (bits 32 and 4) but only 32 is cleared.
					if ((Com.DigitalOutputs & 36u) != 0)
						Com.SendDigitalOutputs(0, 32);
					_noPressure = true;
				}
				else
				{
					ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
					// _noPressure turns a pressure recovery into a one-time restore of bits 36;
					// StartupTest seeds it so a fault present at start is also restored.
					if (_noPressure && Profile.Instance.GasSaving)
					{
						Com.SendDigitalOutputs(36, 0);
						_noPressure = false;
					}
				}
			}
			// Called last, so the base handler sees the outputs already changed above.
			base.Com_ComEvent();
		}
		/// <summary>
		/// Events counted while bit 32 is on and no analysis runs; reset by EnableFlow and at the
		/// end of AnalysisStart.
		/// </summary>
		private int _flowTime = 0;
		/// <summary>
		/// Set while input bit 1 reports no pressure; used by Com_ComEvent and EnableFlow to decide
		/// whether bits 36 may be switched on again.
		/// </summary>
		private bool _noPressure = false;

		/// <summary>
		/// Runs once at Init and on every Hook.Event. When the furnace is not off it clears output
		/// bit 2, which LoaderFurnaceOff sets, and, with gas saving on and no analysis running,
		/// clears the gas saving status, restarts the counter and switches bits 36 on if pressure
		/// is present and bit 32 is off.
		/// </summary>
		private void EnableFlow()
		{
			if (ChildLoader.IsFurnaceOff == false)
			{
				// Only sends when bit 2 is actually set, so repeated hook events do not send the
				// same command again.
				if ((Com.DigitalOutputs & 2u) != 0)
					Com.SendDigitalOutputs(0, 2);

				// gas saving
				if (Profile.Instance.GasSaving && !Analysis.IsRunning)
				{
					ChildStatus.DeleteStatus(Msg.Status.GasSaving);
					_flowTime = 0;
					// Bits 36 stay off during a pressure fault; Com_ComEvent turns them on later
					// when pressure returns.
					if ((!_noPressure) && (Com.DigitalOutputs & 32u) == 0)
						Com.SendDigitalOutputs(36, 0);
				}
			}
		}
		#endregion Hook

		#region Init
		/// <summary>
		/// Returns false only when the config files or the cell mode check fail; the EEPROM check
		/// runs but its outcome does not change the return value.
		/// </summary>
		public override bool StartupTest()
		{
			if (Common.CheckConfigFiles(typeof(Config), null, null) == false)
				return false;

			// Offline mode skips every hardware check and leaves _noPressure false.
			if (App.IsOfflineMode == false) // not correct in offline mode
			{
				if (Common.StartupCheckCellMode(false) == false)
					return false;
				// eeprom
				Common.StartupCheckEeprom(64);

				// no pressure
				_noPressure = (Com.DigitalInputs & 1u) != 0;
			}
			return true;
		}

		/// <summary>
		/// Creates the MDI child windows, then hooks the Com and Hook events, sets the flow outputs
		/// once, loads moisture and finally calls base.Init, always with true whatever the config
		/// argument is.
		/// </summary>
		public override void Init(FormMain parent, bool config)
		{
			new ChildComTest().MdiParent = parent;
			// Linearity and multipoint calibration windows exist only for users above CommonUser.
			if (App.UserLevel > (int)UserType.CommonUser)
			{
				new ChildLinearity().MdiParent = parent;
				new ChildMPCalibration().MdiParent = parent;
			}

			ChildState cs = new ChildState();
			cs.MdiParent = parent;
			ChildState.ShowItems(ChildState.Item.CHS500, ChildState.Item.None);

			new ChildBaseLineOld().MdiParent = parent;
			new ChildConfig().MdiParent = parent;
			new ChildGraph(10, false).MdiParent = parent;
			new ChildAnalysis().MdiParent = parent;
			ChildAnalysis.ShowItems(ChildAnalysis.Item.CS900, ChildAnalysis.Item.None);
			new ChildDataBase().MdiParent = parent;
			new ChildStatus().MdiParent = parent;
			new ChildReport().MdiParent = parent;
			new ChildLoader(false).MdiParent = parent;
			new ChildCalibrate().MdiParent = parent;
			
			// hooks
			Com.ComEvent += new Action(Com_ComEvent);
			// Both handlers are added on each Init call, so a second Init would make them run
			// twice per event.
			Hook.Event += new Action(EnableFlow);
			EnableFlow();

			// moisture
			LoadMoisture();

			// Moisture is loaded before base.Init, so GetMoisture already has its map filled when
			// the base class runs.
			base.Init(parent, true);
		}
		#endregion Init

		#region Config
		private Config _config = null;

		/// <summary>
		/// Builds a fresh Config with per-element linearity (C 5, H 10, S 25; other channels keep
		/// the default), flow 2.4 and, for NewIR, baseline deviation 5, then calls Deinit and
		/// resets graph and baseline colours.
		/// </summary>
		public override void CreateProfile()
		{
			_config = new Config();
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				if (Channel.Instance.Channels[i] == 'C')
					_config.Factors[i].Linearity = 5;
				if (Channel.Instance.Channels[i] == 'H')
					_config.Factors[i].Linearity = 10;
				if (Channel.Instance.Channels[i] == 'S')
					_config.Factors[i].Linearity = 25;
			}
			_config.NormalFlow = 2.4;
			if (Profile.Instance.NewIR)
				_config.BaseLineOldDeviation = 5;
			// Deinit runs after the new config is built, so _config already holds the new
			// instance.
			Deinit();
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		/// <summary>
		/// Creates a default Config on first use, so callers never get null from here.
		/// </summary>
		public override ConfigBase GetConfig()
		{
			if (_config == null)
				_config = new Config();
			return _config;
		}

		/// <summary>
		/// The argument must be a CS900 Config; any other ConfigBase makes the cast throw before
		/// the base class is told.
		/// </summary>
		public override void SetConfig(ConfigBase config)
		{
			_config = (Config) config;
			base.SetConfig(config);
		}

		/// <summary>
		/// Settings for this device; each setter calls OnChanged so changes reach the base class,
		/// and the Default attributes state each property's initial value.
		/// </summary>
		public class Config : ConfigBase , Common.IWater , Common.IDevice
		{
			#region Properties
			private int _integrationDelay = 0;
			private bool _analysisStartBeep = true;
			private bool _analysisStopBeep = true;
			private double _sensitiveFactor = 1.0;
			private double _deviceIRTMin = 45;		
			private double _deviceIRTMax = 60;
			private double _deviceNormalFlow = 180.0;
			private double _devicePumpValveK = 5.4545;
			private double _devicePumpValveB = 0;
			private double _devicePumpValveMin = 6.0;
			private double _devicePumpValveMax = 18.0;
			private double _divertingDelay = 1.5;
			private bool _beepWav = true;

			[Category("Analysis")]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int IntegrationDelay
			{
				get { return _integrationDelay; }
				set { _integrationDelay = value ; OnChanged(); }
			}
						
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStartBeep
			{
				get { return _analysisStartBeep; }
				set { _analysisStartBeep = value ; OnChanged(); }
			}

			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStopBeep
			{
				get { return _analysisStopBeep; }
				set { _analysisStopBeep = value ; OnChanged(); }
			}

			[Category("BaseLine")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(1.0)]
			public double SensitiveFactor
			{
				get { return _sensitiveFactor; }
				// Values below 1 are raised to 1, so 0.5 is stored as 1 and the H baseline is
				// never scaled down.
				set { _sensitiveFactor = value; if (_sensitiveFactor < 1) _sensitiveFactor = 1; OnChanged(); }
			}
			
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(45.0)]
			public double DeviceIRTMin
			{
				get { return _deviceIRTMin; }
				set { _deviceIRTMin = value ; OnChanged(); }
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
				set { _deviceNormalFlow = value ; OnChanged(); }
			}
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(5.4545)]
			public double DevicePumpValveK
			{
				get { return _devicePumpValveK; }
				set { _devicePumpValveK = value ; OnChanged(); }
			}
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			public double DevicePumpValveB
			{
				get { return _devicePumpValveB; }
				set { _devicePumpValveB = value ; OnChanged(); }
			}
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6.0)]
			public double DevicePumpValveMin
			{
				get { return _devicePumpValveMin; }
				set { _devicePumpValveMin = value ; OnChanged(); }
			}
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(18.0)]
			public double DevicePumpValveMax
			{
				get { return _devicePumpValveMax; }
				set { _devicePumpValveMax = value ; OnChanged(); }
			}
			[Category("Misc")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(1.5)]
			public double DivertingDelay
			{
				get { return _divertingDelay; }
				set { _divertingDelay = value ; OnChanged(); }
			}
			[Category("Misc")]
			[TypeConverter(typeof(ConverterBoolWav))]
			[Default(true)]
			public bool BeepWav
			{
				get { return _beepWav; }
				set { _beepWav = value ; OnChanged(); }
			}
			#endregion Properties
			
			/// <summary>
			/// Sets defaults for NormalFlow and BaseLineOldDeviation that live in ConfigBase, with
			/// the deviation default only for NewIR profiles.
			/// </summary>
			public Config()
			{
				SetDefault("NormalFlow", 2.4);
				if (Profile.Instance.NewIR)
					SetDefault("BaseLineOldDeviation", 5);
			}
		}
		#endregion Config

		#region Analysis
		/// <summary>
		/// Runs one measurement; a finished result is delivered through ResultAdd. Each wait
		/// returns false early when Analysis.IsStop is set; a run that gets to the end returns true.
		/// </summary>
		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			// The using block disposes the ComWait on every early return as well as at the normal
			// end.
			using (ComWait wait = new ComWait())
			{
				// Works on a clone, so settings edited during a run do not change the run already
				// in progress.
				Config config = (Config) _config.Clone();

				// flow
				ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
				// Each wait blocks for one Com tick; a stop returns false before any output has
				// been changed.
				while (ChildState.IsFlowOk == false)
				{
					wait.Wait();
					if (Analysis.IsStop)
						return false;
				}

				// gas saving
				while (Profile.Instance.GasSaving && (Com.DigitalInputs & 1u) != 0)
				{
					wait.Wait();
					if (Analysis.IsStop)
						return false;
				}

				// beep
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				// The start beep sounds here only if the run will have to wait for the baseline.
				if (config.AnalysisStartBeep && (!ChildBaseLineOld.IsStable))
					Beep.Play(true, config.BeepWav);

				// wait for stable baseline				
				ChildStatus.SetStatus(Msg.Status.Baseline, false);
				while (ChildBaseLineOld.IsStable == false)
				{
					wait.Wait();
					if (Analysis.IsStop)
						return false;
				}
				
				// diverting off
				if (!Profile.Instance.DivertingValve)
					ChildBaseLineOld.Stop();
				// Halted is set whatever the DivertingValve setting is.
				ChildBaseLineOld.Halted = true;

				// analysis
				ArrayList[] al = new ArrayList[Channel.Instance.Count];
				// Each channel buffer starts with room for TimeMinArray[i] * 2 half-second
				// samples; it can still grow.
				for (int i = 0; i < Channel.Instance.Count; i++)
					al[i] = new ArrayList(config.TimeMinArray[i] * 2);

				BLOB blob = new BLOB();
				// loader
				if (_useLoader)
				{
					// loader beep
					ChildStatus.SetStatus(Msg.Status.Loader, false);
					// _useLoader is cleared at once, so a loader cycle is used by one run only,
					// even if that run stops.
					_useLoader = false;

					// open furnace
					Com.SendDigitalOutputs(16384, 0);
					ChildStatus.SetInfo(Msg.Status.Info.LoaderWait);
					// Polls every 500 ms until input bit 32768 clears. If the furnace is off, at i
					// == 600 (about 300 s) LoaderFurnaceOff(true) reports one loader error, and
					// after that each pass skips the switch check so only a stop can end the wait.
					for (int i = 0; ; i++)
					{
						Thread.Sleep(500);
						// stop or break
						if (Analysis.IsStop)
						{
							Com.SendDigitalOutputs(0, 16384);
							return false;
						}

						// furnace off
						if (ChildLoader.IsFurnaceOff)
						{
							// i == 600 fires only once, so the error is not repeated on later
							// passes.
							if (i == 600)
								LoaderFurnaceOff(true);
							if (i > 600)
								continue;
						}

						// furnace switch
						if ((Com.DigitalInputs & 32768u) == 0)
							break;
					}
					
					// get baseline
					for (int i = 0; i < Channel.Instance.Count; i++)
						blob.Averages[i] = ChildBaseLineOld.Average(i);
					
					ChildStatus.SetStatus(Msg.Status.FurnaceOpen, false);
					
					// move ampoule
					if ((Com.DigitalOutputs & 32768u) != 0)
					{
						// Runs only when output bit 32768 is set: it swaps that bit for bit 64 and
						// waits 3 s.
						Com.SendDigitalOutputs(64, 32768);
						Thread.Sleep(3000);
					}

					// wait for complete
					ChildStatus.SetInfo(Msg.Status.Info.LoaderBusy);
					// Same pattern as the first wait, but ends when input bit 32768 becomes set
					// instead of clear.
					for (int i = 0; ; i++)
					{
						Thread.Sleep(500);
						// stop or break
						if (Analysis.IsStop)
						{
							Com.SendDigitalOutputs(0, 16384);
							return false;
						}

						// furnace off
						if (ChildLoader.IsFurnaceOff)
						{
							if (i == 600)
								LoaderFurnaceOff(true);
							if (i > 600)
								continue;
						}

						// furnace switch
						if ((Com.DigitalInputs & 32768u) != 0)
							break;
					}
					
					// close furnace
					Com.SendDigitalOutputs(0, 16384);

					ChildStatus.SetInfo(null);
					Thread.Sleep(500);
				}

				// get baseline
				if (Profile.Instance.DivertingValve || !_useLoader)
				{
					for (int i = 0; i < Channel.Instance.Count; i++)
						blob.Averages[i] = ChildBaseLineOld.Average(i);
				}

				// corrected baseline on HIGH Sensitive
				for (int j = 0; j < Channel.Instance.Count; j++)
					if (Channel.Instance.Channels[j] == 'H')
						blob.Averages[j] *= config.SensitiveFactor;

				// diverting on
				ChildStatus.SetStatus(Msg.Status.FurnaceClose, false);
				
				// Done only when output bit 32768 is off; with DivertingDelay 1.5 the first sleep
				// is 1500 ms, then bit 64 is cleared and a further 1 s passes.
				if ((Com.DigitalOutputs & 32768u) == 0)
				{
					Com.SendDigitalOutputs(32768, 0);
					Thread.Sleep((int)(config.DivertingDelay * 1000.0));
					Com.SendDigitalOutputs(0, 64);
					Thread.Sleep(1000);
				}

				// integration delay
				ChildStatus.SetStatus(Msg.Status.IntegrationDelay, false);
				// Counted in half seconds: IntegrationDelay 10 gives 20 sleeps of 500 ms (10 s),
				// with a stop check after each.
				for (int i = 0; i < config.IntegrationDelay * 2; i++)
				{
					Thread.Sleep(500);
					if (Analysis.IsStop)
						return false;
				}
				
				// init blob
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if (config.AnalysisStartBeep)
				    Beep.Play(false, config.BeepWav);
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = config.TimeMax;
				blob.Ticks = 0;
				blob.Application = config.Name;
				blob.Pressure = ChildState.AtmosphericPressure;
				// A channel is recorded only if the device has it and the config enables it; the
				// rest stay false and are skipped in the loop.
				if (Channel.Instance.IsChannel(0) && config.Channel1)
					blob.Channels[0] = true;
				if (Channel.Instance.IsChannel(1) && config.Channel2)
					blob.Channels[1] = true;
				if (Channel.Instance.IsChannel(2) && config.Channel3)
					blob.Channels[2] = true;
				if (Channel.Instance.IsChannel(3) && config.Channel4)
					blob.Channels[3] = true;
				blob.Comporator = config.ComporatorArray;
				// Factors are cloned into the BLOB, so the stored result keeps this run's
				// calibration even if the config changes later.
				for (int i = 0; i < Channel.Instance.Count; i++)
					blob.Factors[i] = (Factor) config.Factors[i].Clone();

				// comporator
				Comparator comparator = new Comparator(config);
				// Fixed part of the status text: sample id, weight and the numbers of the active
				// channels, e.g. "13" when channels 1 and 3 are used.
				string infoBase = String.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n", Msg.Status.Info.SampleId, sampleId, Msg.Status.Info.SampleWeight, sampleWeight, Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");
				ChildStatus.SetStatus(Msg.Status.Analysis, false);
				// Ticks is zeroed again so the first sample taken is tick 0.
				blob.Ticks = 0;

				for (;;)
				{
					// A timeout is only logged; the tick is still processed with whatever ADC
					// values Com holds.
					if (!wait.Wait())
						App.DumpError(null, "Analysis error - timeout");

					// A stop here breaks instead of returning, so the run goes on to the result
					// step (skipped only on abort) and returns true.
					if (Analysis.IsStop)
						break;

					// diffs to list
					for (int i = 0; i < Channel.Instance.Count; i++)
						if (blob.Channels[i] && (!comparator.IsStopped[i]))
					{
						// Without NewIR the sample is Adc minus baseline, e.g. 1250 - 1000 = 250.
						// With NewIR it is (baseline - Adc) * F / (F - 8 + baseline), e.g.
						// baseline 100, Adc 90, F 20 gives 10 * 20 / 112 ≈ 1.786.
						double diff = (Profile.Instance.NewIR ? (blob.Averages[i] - Com.Adc[i]) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) : Com.Adc[i] - blob.Averages[i]);
						// adc count
						al[i].Add(diff);
						// Data is copied from the list on each tick, so the graph and Comparator
						// see every sample taken so far.
						blob.Data[i] = (double[])  al[i].ToArray(typeof(double));
						// recalculated baseline
						if (Channel.Instance.ChannelElement(i) == 'S' && blob.Ticks == 12 && !Profile.Instance.DivertingValve)
						{
							// For S channels without a diverting valve, at tick 12 the mean of the
							// 13 samples so far moves into the baseline and is subtracted from
							// each of them; samples 2, 4, 6 with mean 4 become -2, 0, 2. The
							// shifted list reaches Data on the next tick's copy.
							double baseline = 0;
							for (int j = 0; j < al[i].Count; j++)
								baseline += (double) al[i][j];
							baseline /= al[i].Count;
							// subtract basseline
							blob.Averages[i] += baseline;
							for (int j = 0; j < al[i].Count; j++)
								al[i][j] = (double) al[i][j] - baseline;
						}
					}
					// draw graph
					ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10);
					
					// comporator
					if (comparator.EndCheck(blob, config, false))
						break;
					
					// status
					string info = String.Format("{0}{1}: {2}/{3}", infoBase, Msg.Status.Info.Time, blob.Ticks/2, blob.TimeMax);
					ChildStatus.SetInfo(info);

					// inc
					blob.Ticks++;
				}
				// Clears the running time text whether the loop ended by stop or by the
				// Comparator.
				ChildStatus.SetInfo(null);

				// abort
				if (!Analysis.IsAbort)
				{
					// calculate results
					double[][] unpack = Common.DecodeForCalculation(blob.Data);
					// Results are calculated with the BLOB's cloned factors, weight and pressure,
					// then the BLOB goes to ResultAdd.
					for (int i = 0; i < Channel.Instance.Count; i++)
						blob.Results[i] = blob.Factors[i].CalculateResult(unpack[i], blob.SampleWeight, blob.Pressure);

					// add result
					this.ResultAdd(blob);

					// update status
					ChildStatus.SetResults(blob, new FormatResult(), 'C', 'H', 'S', ' ');
				}

				// stop beep
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if (config.AnalysisStopBeep)
					Beep.Play(false, config.BeepWav);
				
				// clear gas saving
				_flowTime = 0;
			}
			// True whenever the run gets past the waits, including a stop during sampling.
			return true;
		}
		#endregion Analysis
	
		#region Info
		/// <summary>
		/// Builds the empty results table: a DateTime primary key, the BLOB in a hidden column,
		/// element columns only for elements the device has, and one channel and one area column
		/// per channel; UpdateRow writes exactly these names.
		/// </summary>
		public override void DataInit()
		{
			_results = new DataTable();
			DataColumn dc;

			// id
			dc = _results.Columns.Add("id", typeof(DateTime));
			dc.Caption = Msg.Column.DateTime;
			// The id is the primary key, so Rows.Find(id) in EditMoisture and GetBLOB finds a row
			// by its DateTime.
			_results.PrimaryKey = new DataColumn[] { dc };
			dc.ExtendedProperties.Add("Formatter", new FormatId());

			// hidden
			dc = _results.Columns.Add("blob", typeof(byte[]));
			// Hidden so the raw BLOB bytes stay out of the table's XML output as ordinary data.
			dc.ColumnMapping = MappingType.Hidden;

			// sample name
			dc = _results.Columns.Add("sample", typeof(string));
			dc.Caption = Msg.Column.SampleId;
			dc.ExtendedProperties.Add("ColumnAdjustable", null);

			// element
			if (Channel.Instance.IsElement('C'))
			{			
				dc = _results.Columns.Add("c", typeof(double));
				dc.Caption = Msg.Column.Carbon;
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
				dc.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if (Channel.Instance.IsElement('H'))
			{			
				dc = _results.Columns.Add("h", typeof(double));
				dc.Caption = Msg.Column.Hydrogen;
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
				dc.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if (Channel.Instance.IsElement('S'))
			{			
				dc = _results.Columns.Add("s", typeof(double));
				dc.Caption = Msg.Column.Sulphur;
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
				dc.ExtendedProperties.Add("Formatter", new FormatResult());
			}

			// used channels
			dc = _results.Columns.Add("channels", typeof(string));
			dc.Caption = Msg.Column.Channels;
			dc.ExtendedProperties.Add("ColumnAdjustable", null);

			// weight
			dc = _results.Columns.Add("weight", typeof(double));
			dc.Caption = Msg.Column.Weight;
			dc.ExtendedProperties.Add("ColumnAdjustable", null);
			dc.ExtendedProperties.Add("Formatter", new FormatWeight());

			// time
			dc = _results.Columns.Add("time", typeof(int));
			dc.Caption = Msg.Column.Time;
			dc.ExtendedProperties.Add("ColumnAdjustable", null);

			// application
			dc = _results.Columns.Add("application", typeof(string));
			dc.Caption = Msg.Column.Application;
			dc.ExtendedProperties.Add("ColumnAdjustable", null);

			// adc count
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				// Extension.AddIndex builds one column name per channel index; UpdateRow uses the
				// same calls, so the names must stay in step.
				dc = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
				dc.Caption = Extension.AddIndex(Msg.Column.Channel, i);
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
				dc.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				// area
				dc = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
				dc.Caption = Extension.AddIndex(Msg.Column.Area, i);
				dc.ExtendedProperties.Add("ColumnAdjustable", null);
			}

			// moisture
			dc = _results.Columns.Add("moisture", typeof(double));
			dc.Caption = Msg.Column.Moisture;
			dc.ExtendedProperties.Add("ColumnAdjustable", null);
			dc.ExtendedProperties.Add("Formatter", new FormatResult());
			
			// DataView.Find needs a sort on the searched column, so GetSampleDescription and
			// GetReportItem depend on this sort by id.
			_results.DefaultView.Sort = String.Format("{0} ASC", "id");
		}

		/// <summary>
		/// For a selection, loads every selected BLOB into the graph and returns text lines:
		/// channel details for power users, mean and deviation per element for several samples, and
		/// the carbon difference for two. A null selection clears the graph and returns null.
		/// </summary>
		public override string[] CurrentChanged(DateTime[] ids)
		{
			// graph and statistic
			if (ids != null)
			{
				// first blob for data parameters
				BLOB first = (BLOB) this.GetBLOB(ids[0]);

				// Four slots per sample: sample j, channel i goes to j * 4 + i, so with 3 samples
				// sample 1, channel 2 uses slot 6 of 12.
				double [][] data = new double [ids.Length * 4][];
				int max = first.TimeMax;
				for (int j = 0; j < ids.Length; j++)
				{
					BLOB blob = (BLOB) this.GetBLOB(ids[j]);
					if (blob.Data != null)
					{
						for (int i = 0; i < blob.Data.Length; i++)
							data[j * 4 + i] = blob.Data[i];
					}
					// The graph width is the longest TimeMax among the selected samples.
					if (blob.TimeMax > max)
						max = blob.TimeMax;
				}
				ChildGraph.LoadGraph(data, ids, max, 10);

				ArrayList info = new ArrayList();

				// channels data for power user			
				if (App.UserLevel > (int)UserType.CommonUser)
				{	
					// Each channel line starts "- i: ", gains "* " when the channel was unused and
					// "[n]" for n stored samples.
					info.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for (int i = 0; i < Channel.Instance.Count; i++)
					{
						string s = String.Format("- {0}: ", i);
						if (!first.Channels[i])		
							s += "* ";
						if (first.Data[i] != null)
							s += String.Format("[{0}]", first.Data[i].Length);	
						info.Add(s);
						
						// results
						double result = first.Results[i];
						result = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), result, false);
						// Shows the stored result first; the next lines recompute it from the raw
						// data with the current config factors and the current moisture, so a
						// calibration change shows as a difference.
						info.Add(String.Format("{0} ({1})", FormatResult.Format(result), first.Results[i].ToString(App.NumberFormat)));
						// results after recalculation
						result = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(first.Data)[i], first.SampleWeight, first.Pressure) / (1 - this.GetMoisture(ids[0]) / 100);
						result = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), result, false);
						info.Add(String.Format("{0} ({1})", FormatResult.Format(result), result.ToString(App.NumberFormat)));
					}
				}

				// statistic for multiple samples
				if (ids != null && ids.Length > 1)
				{
					// Results of 1000 or more are left out of the statistics, the same limit
					// GetReportItem uses to turn values into NaN.
					ArrayList c = new ArrayList();
					ArrayList h = new ArrayList();
					ArrayList s = new ArrayList();
					foreach (DateTime id in ids)
					{
						BLOB blob = (BLOB) this.GetBLOB(id);
						double result = Common.GetResult('C', blob, false) / (1 - this.GetMoisture(id) / 100);
						if (result < 1000)
							c.Add(result);
						result = Common.GetResult('H', blob, false) / (1 - this.GetMoisture(id) / 100);
						if (result < 1000)
							h.Add(result);
						result = Common.GetResult('S', blob, false) / (1 - this.GetMoisture(id) / 100);
						if (result < 1000)
							s.Add(result);
					}

					// Carbon
					double average = App.CalculateAverage((double[]) c.ToArray(typeof(double)));
					double deviation = App.CalculateDeviation((double[]) c.ToArray(typeof(double)));
					// A section is added only when the deviation is a number; null entries
					// separate sections in the returned lines.
					if (!Double.IsNaN(deviation))
					{
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
						info.Add(average.ToString("F5"));
						// Relative deviation in percent: deviation 0.01 on a mean of 2.0 shows as
						// 0.50000 %.
						info.Add(String.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}

					// Hydrogen
					average = App.CalculateAverage((double[]) h.ToArray(typeof(double)));
					deviation = App.CalculateDeviation((double[]) h.ToArray(typeof(double)));
					if (!Double.IsNaN(deviation))
					{
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
						info.Add(average.ToString("F5"));
						info.Add(String.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}

					// Sulphur
					average = App.CalculateAverage((double[]) s.ToArray(typeof(double)));
					deviation = App.CalculateDeviation((double[]) s.ToArray(typeof(double)));
					if (!Double.IsNaN(deviation))
					{
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
						info.Add(average.ToString("F5"));
						info.Add(String.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
				}

				// TOC
				if (ids.Length == 2 && Channel.Instance.IsElement('C'))
				{
					double result1 = Common.GetResult('C', (BLOB) this.GetBLOB(ids[0]), false) / (1 - this.GetMoisture(ids[0]) / 100);
					double result2 = Common.GetResult('C', (BLOB) this.GetBLOB(ids[1]), false) / (1 - this.GetMoisture(ids[1]) / 100);
					if (result1 < 1000 && result2 < 1000)
					{
						// Absolute difference of the two moisture-corrected carbon results, e.g.
						// 1.25 and 0.80 give 0.45; shown only when both are below 1000.
						double result = Math.Abs(result1 - result2);
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.TOC"));
						info.Add(FormatResult.Format(result));
						info.Add(String.Format("({0})", result));
					}
				}

				return (string[]) info.ToArray(typeof(string));
			}
			else
			{
				// With no selection, the graph is cleared using the config's TimeMax as its width.
				ChildGraph.LoadGraph(null, null, _config.TimeMax, 10);
				return null;
			}
		}
		
		/// <summary>
		/// Returns the sample name followed by each element value in brackets, read from the sorted
		/// view.
		/// </summary>
		public override string GetSampleDescription(DateTime id)
		{
			// Find returns -1 for an id not in the table, and indexing the view with -1 throws.
			DataRowView drv = _results.DefaultView[_results.DefaultView.Find(id)];
			string s = drv["sample"].ToString();
			if (Channel.Instance.IsElement('C'))
				s += String.Format(" ({0})", FormatResult.Format(drv["c"]));
			if (Channel.Instance.IsElement('H'))
				s += String.Format(" ({0})", FormatResult.Format(drv["h"]));
			if (Channel.Instance.IsElement('S'))
				s += String.Format(" ({0})", FormatResult.Format(drv["s"]));
			return s;
		}

		/// <summary>
		/// Lists the report columns in the same order and with the same names as GetReportItem
		/// builds its values; the per-channel groups are shown only for channels the device has.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ArrayList list = new ArrayList();
			ChildReport.FieldInfo fi;

			// datetime
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.DateTime;
			list.Add(fi);
			// sample
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.SampleId;
			list.Add(fi);

			// element
			if (Channel.Instance.IsElement('C'))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Carbon;
				fi.Statistic = true;
				list.Add(fi);
			}
			if (Channel.Instance.IsElement('H'))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Hydrogen;
				fi.Statistic = true;
				list.Add(fi);
			}
			if (Channel.Instance.IsElement('S'))
			{
				fi = new ChildReport.FieldInfo();
				fi.Name = Msg.Column.Sulphur;
				fi.Statistic = true;
				list.Add(fi);
			}
			
			// channels
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Channels;
			list.Add(fi);
			// weight
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Weight;
			list.Add(fi);
			// time
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Time;
			list.Add(fi);
			// application
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Application;
			list.Add(fi);

			// adc counts
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					fi = new ChildReport.FieldInfo();
					fi.Name = Extension.AddIndex(Msg.Column.Channel, i);
					fi.Statistic = true;
					fi.Display = false;
					list.Add(fi);
				}
			// adc counts changed
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					fi = new ChildReport.FieldInfo();
					fi.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
					fi.Statistic = true;
					fi.Display = false;
					list.Add(fi);
				}
			// calibration
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					fi = new ChildReport.FieldInfo();
					fi.Name = Extension.AddIndex(Msg.Column.Calibration, i);
					fi.Statistic = true;
					fi.Display = false;
					list.Add(fi);
				}
			// area
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					fi = new ChildReport.FieldInfo();
					fi.Name = Extension.AddIndex(Msg.Column.Area, i);
					fi.Statistic = true;
					fi.Display = false;
					list.Add(fi);
				}

			// moisture
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Moisture;
			fi.Statistic = true;
			fi.Display = false;
			list.Add(fi);

			return (ChildReport.FieldInfo[]) list.ToArray(typeof(ChildReport.FieldInfo));
		}

		/// <summary>
		/// Builds one report row from the table row and its BLOB; values of 1000 or more keep their
		/// formatted text but get NaN as value, so statistics skip them.
		/// </summary>
		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView drv = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB) BLOBBase.Deserialize((byte[]) drv["blob"], typeof(BLOB));
			double[][] unpack = Common.DecodeForCalculation(blob.Data);

			ArrayList list = new ArrayList();
			ChildReport.SubItemInfo si;

			// datetime
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.DateTime;
			si.Text = FormatId.Format(id);
			si.Value = id;
			list.Add(si);
			// sample id
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.SampleId;
			si.Text = blob.SampleID.ToString();
			list.Add(si);
					
			// element
			if (Channel.Instance.IsElement('C'))
			{
				si = new ChildReport.SubItemInfo();
				si.Name = Msg.Column.Carbon;
				si.Value = drv["c"];
				si.Text = FormatResult.Format(si.Value);
				// The text is formatted before the value becomes NaN, so the report still shows
				// the original formatting.
				if ((double) si.Value >= 1000)
					si.Value = double.NaN;
				list.Add(si);
			}
			if (Channel.Instance.IsElement('H'))
			{
				si = new ChildReport.SubItemInfo();
				si.Name = Msg.Column.Hydrogen;
				si.Value = drv["h"];
				si.Text = FormatResult.Format(si.Value);
				if ((double) si.Value >= 1000)
					si.Value = double.NaN;
				list.Add(si);
			}
			if (Channel.Instance.IsElement('S'))
			{
				si = new ChildReport.SubItemInfo();
				si.Name = Msg.Column.Sulphur;
				si.Value = drv["s"];
				si.Text = FormatResult.Format(si.Value);
				if ((double) si.Value >= 1000)
					si.Value = double.NaN;
				list.Add(si);
			}

			// channels
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Channels;
			si.Text = drv["channels"].ToString();
			list.Add(si);
			// weight
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Weight;
			si.Text = FormatWeight.Format(drv["weight"]);
			list.Add(si);
			// time
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Time;
			si.Text = drv["time"].ToString();
			list.Add(si);
			// application
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Application;
			si.Text = drv["application"].ToString();
			list.Add(si);

			// ADC counts
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					si = new ChildReport.SubItemInfo();
					si.Name = Extension.AddIndex(Msg.Column.Channel, i);
					si.Value = blob.Results[i];
					si.Text = FormatResult.Format(si.Value);
					// Channel values of 1000 or more become NaN, as FormatResult shows them as "---".
					if ((double) si.Value >= 1000)
						si.Value = double.NaN;
					list.Add(si);
				}
			// ADC counts changed
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					si = new ChildReport.SubItemInfo();
					si.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
					// Recalculated with the current config factors and the row's moisture, then
					// passed through Units.ApplyCorrection, as in CurrentChanged.
					si.Value = _config.Factors[i].CalculateResult(unpack[i], blob.SampleWeight, blob.Pressure) / (1 - (double)drv["moisture"] / 100);
					si.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double) si.Value, false);
					si.Text = FormatResult.Format(si.Value);
					if ((double) si.Value >= 1000)
						si.Value = double.NaN;
					list.Add(si);
				}
			// calibration
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					si = new ChildReport.SubItemInfo();
					si.Name = Extension.AddIndex(Msg.Column.Calibration, i);
					si.Value = blob.Factors[i].Calibration;
					si.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
					list.Add(si);
				}
			// area
			for (int i = 0; i < 4; i++)
				if (Channel.Instance.IsChannel(i))
				{
					si = new ChildReport.SubItemInfo();
					si.Name = Extension.AddIndex(Msg.Column.Area, i);
					// Area uses the BLOB's stored linearity and, unlike the table's area column,
					// no moisture divisor.
					si.Value = Factor.CalculateResult(unpack[i], blob.Factors[i].Linearity);
					si.Text = ((double) si.Value).ToString(App.NumberFormat);
					list.Add(si);
				}

			// moisture
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Moisture;
			si.Value = drv["moisture"];
			si.Text = FormatResult.Format(drv["moisture"]);
			list.Add(si);

			ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
			ii.Index = list.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return ii;
		}
		#endregion Info
		
		#region Send
		/// <summary>
		/// Exports the moisture-corrected results of one sample; carbon and sulphur also get
		/// derived compounds.
		/// </summary>
		public override LimsData LimsExport(DateTime id)
		{
			BLOBBase blob = GetBLOB(id);
			LimsData ld = new LimsData();
			double moisture = GetMoisture(id);

			// carbon
			if (Channel.Instance.IsElement('C'))
			{
				double carbon = Common.GetResult('C', blob, true) / (1 - moisture / 100);
				// The carbon value then gives co2 = carbon * 3.664, so 0.5 becomes 1.832.
				ld.AddResult(LimsData.Element.c, carbon);
					
				// co2
				double co2 = carbon * 3.664;
				ld.AddResult(LimsData.Element.co2, co2);
			}

			// hydrogen
			if (Channel.Instance.IsElement('H'))
			{
				double hydrogen = Common.GetResult('H', blob, false) / (1 - moisture / 100);
				ld.AddResult(LimsData.Element.h, hydrogen);
			}
		
			// sulphur
			if (Channel.Instance.IsElement('S'))
			{
				// Sulphur then gives so3 (× 2.497) and so4 (× 2.996); 0.1 becomes 0.2497 and
				// 0.2996.
				double sulphur = Common.GetResult('S', blob, true) / (1 - moisture / 100);
				ld.AddResult(LimsData.Element.s, sulphur);
				// so3
				double so3 = sulphur * 2.497;
				ld.AddResult(LimsData.Element.so3, so3);
				// so4
				double so4 = sulphur * 2.996;
				ld.AddResult(LimsData.Element.so4, so4);
			}

			return ld;
		}
		#endregion Send

		#region Loader
		/// <summary>
		/// Reports a loader error when error is true, otherwise a furnace-off error, then sets
		/// output bit 2 and clears bits 36, the state EnableFlow reverses once the furnace is no
		/// longer off.
		/// </summary>
		public override void LoaderFurnaceOff(bool error)
		{
			if (error)
				ChildStatus.AddStatus(Msg.Status.Error.Loader, true);
			else
				ChildStatus.AddStatus(Msg.Status.Error.FurnaceOff, true);
			Com.SendDigitalOutputs(2, 36);
		}
		#endregion Loader
	}
}
