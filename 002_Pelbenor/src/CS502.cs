/*
 * Runs one analyzer model: it checks startup, builds the windows, runs the analysis cycle, stores
 * each run as a serialized BLOB in a DataTable, and feeds the grid, graph, reports and LIMS export
 * from those rows. AnalysisStart waits in turn for carrier pressure, catalyst time, flow, heater
 * stability and a stable baseline. It then samples every enabled channel on each com tick until a
 * stop rule fires. A status handler raised by PelbenorCom manages gas saving, pressure loss and
 * the catalyst output; it shares _flowTime, _noPressure and _catalystTime with EnableFlow and
 * AnalysisStart. Moisture values live in a hashtable keyed by DateTime.ToBinary and saved to an
 * XML file. Most displayed results are scaled by 100/(100 - moisture).
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing.Design;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Pelbenor
{
	/// <summary>
	/// The status handler reads _config, so SetConfig, GetConfig or CreateProfile must have set it
	/// before the first status update arrives.
	/// </summary>
	public class CS502: DeviceBase, Common.IMoisture
	{
		#region Class

		/// <summary>
		/// One saved moisture entry. EditMoisture writes ID as DateTime.ToBinary of a result row's
		/// id, and LoadMoisture reads it back as the hashtable key.
		/// </summary>
		[Serializable]
		public class Moisture
		{
			/// <summary>
			/// Written as an XML attribute instead of a child element.
			/// </summary>
			[XmlAttribute]
			public long ID;
			public double Value;

			/// <summary>
			/// XML deserialization of Moisture[] needs a public parameterless constructor.
			/// </summary>
			public Moisture()
			{
				ID = 0L;
				Value = 0.0;
			}
			public Moisture(long id, double value)
			{
				ID = id;
				Value = value;
			}
		}

		/// <summary>
		/// Settings for this device, edited in a property grid. Most browsable setters store the
		/// value and then call OnChanged. Some clamp the value first, and one also triggers a
		/// heater check.
		/// </summary>
		public class Config: ConfigBase, Common.IDevice, Common.IHeater, Common.IHeaterCurrent, Common.IHeaterPreheat, Common.IHeaterAlternativeGas, Common.IHeaterFraction
		{
			private bool _analysisStartBeep = true;
			private bool _analysisStopBeep = true;
			
			private double _deviceIRTMin = 45;
			private double _deviceIRTMax = 60;
			private double _deviceNormalFlow = 180;
			private double _devicePumpValveK = 5.4545;
			private double _devicePumpValveB = 0;
			private double _devicePumpValveMin = 6;
			private double _devicePumpValveMax = 18;

			private int _heaterSetpoint = 0;
			private int _heaterStabilityDeviation = 50;
			private HeaterPID[] _heaterPID = null;

			private double _currentSetpoint = 0;
			private bool _heaterAlternativeGas = false;
			private int _heaterPreheat = 0;
			private int _catalystFurnaceTime = 0;
			
			private HeaterFraction[] _heaterFraction = null;
			/// <summary>
			/// Per-channel gas factors, index 0 to 3, each defaulting to 1. Results are multiplied
			/// by them and calibration and blank inputs are divided by them whenever alternative
			/// gas is in use.
			/// </summary>
			private double[] _heaterGas = new double[] { 1,1,1,1 };

			/// <summary>
			/// Gains and limits for the current-loop PID under HeaterCLPID. CurrentMin and
			/// CurrentMax default to 0 and 255.
			/// </summary>
			private double _currentP = 2;
			private double _currentPMin = -255;
			private double _currentPMax = 0;
			private double _currentIOn = 0.1;
			private double _currentIOff = 1.3;
			private double _currentIMin = 68;
			private double _currentIMax = 255;
			private double _currentD = 0.1;
			private double _currentDMin = -255;
			private double _currentDMax = 255;
			private int _currentMin = 0;
			private int _currentMax = 255;

			private double _heaterFactorI = 1;
			private double _heaterThresholdIK = 0.05;
			private double _heaterThresholdIB = 15;

			private bool _beepWav = true;

			public Config()
			{
				// Registers a default for a base-class setting. CreateProfile also assigns the
				// same value 5 directly on a new profile.
				SetDefault("BaseLineOldDeviation", 5);
			}

			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStartBeep
			{
				get { return _analysisStartBeep; }
				set
				{
					_analysisStartBeep = value;
					OnChanged();
				}
			}

			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStopBeep
			{
				get { return _analysisStopBeep; }
				set
				{
					_analysisStopBeep = value;
					OnChanged();
				}
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(45.0)]
			public double DeviceIRTMin
			{
				get { return _deviceIRTMin; }
				set
				{
					_deviceIRTMin = value;
					OnChanged();
				}
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(60.0)]
			public double DeviceIRTMax
			{
				get { return _deviceIRTMax; }
				set
				{
					_deviceIRTMax = value;
					OnChanged();
				}
			}

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(180.0)]
			public double DeviceNormalFlow
			{
				get { return _deviceNormalFlow; }
				set
				{
					_deviceNormalFlow = value;
					OnChanged();
				}
			}
			
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(5.4545)]
			public double DevicePumpValveK
			{
				get { return _devicePumpValveK; }
				set
				{
					_devicePumpValveK = value;
					OnChanged();
				}
			}
			
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			public double DevicePumpValveB
			{
				get { return _devicePumpValveB; }
				set
				{
					_devicePumpValveB = value;
					OnChanged();
				}
			}
			
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6.0)]
			public double DevicePumpValveMin
			{
				get { return _devicePumpValveMin; }
				set
				{
					_devicePumpValveMin = value;
					OnChanged();
				}
			}
			
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(18.0)]
			public double DevicePumpValveMax
			{
				get { return _devicePumpValveMax; }
				set
				{
					_devicePumpValveMax = value;
					OnChanged();
				}
			}

			[Category("Heater")]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int HeaterSetpoint
			{
				get { return _heaterSetpoint; }
				set
				{
					// Clamped to 0..1550: setting 2000 stores 1550, and setting -5 stores 0.
					_heaterSetpoint = value;
					if (_heaterSetpoint < 0)
						_heaterSetpoint = 0;
					if (_heaterSetpoint > 1550)
						_heaterSetpoint = 1550;
					OnChanged();
				}
			}
			
			[Category("Heater")]
			[Admin]
			[Default(50)]
			public int HeaterStabilityDeviation
			{
				get { return _heaterStabilityDeviation; }
				set
				{
					// Only a lower bound applies: 3 is raised to 5, while any larger value is
					// kept.
					_heaterStabilityDeviation = value;
					if (_heaterStabilityDeviation < 5)
						_heaterStabilityDeviation = 5;
					OnChanged();
				}
			}
			
			[Category("Heater")]
			[Editor(typeof(EditorHeaterPID), typeof(UITypeEditor))]
			[TypeConverter(typeof(ConverterArray))]
			[Admin]
			public HeaterPID[] HeaterPID
			{
				get { return _heaterPID; }
				set
				{
					_heaterPID = value;
					OnChanged();
				}
			}

			[Category("Heater")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			public double CurrentSetpoint
			{
				get { return _currentSetpoint; }
				set
				{
					_currentSetpoint = value;
					OnChanged();
				}
			}
			
			[Category("Heater")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(false)]
			public bool HeaterAlternativeGas
			{
				get { return _heaterAlternativeGas; }
				set
				{
					_heaterAlternativeGas = value;
					OnChanged();
				}
			}
			
			[Category("Heater")]
			[Admin]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int HeaterPreheat
			{
				get { return _heaterPreheat; }
				set
				{
					_heaterPreheat = value;
					if (_heaterPreheat < 0)
						_heaterPreheat = 0;
					// Autorun is checked with the clamped value.
					Heater.AutorunCheck(_heaterPreheat != 0);
					OnChanged();
				}
			}
			
			[Category("Heater")]
			[Admin]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int CatalystFurnaceTime
			{
				get { return _catalystFurnaceTime; }
				set
				{
					// Zero or negative values become 0. At 0 the status handler switches the
					// catalyst output off, and AnalysisStart skips the catalyst wait.
					if ( value > 0 )
						_catalystFurnaceTime = value;
					else
						_catalystFurnaceTime = 0;
					OnChanged();
				}
			}
			
			[Category("Heater")]
			[Editor(typeof(EditorHeaterFractions), typeof(UITypeEditor))]
			[TypeConverter(typeof(ConverterArray))]
			public HeaterFraction[] HeaterFraction
			{
				get { return _heaterFraction; }
				set
				{
					_heaterFraction = value;
					OnChanged();
				}
			}

			/// <summary>
			/// Returns the live array, so the results code and the calibration methods see the
			/// current HeaterGas1..4 values. Writing through it skips OnChanged.
			/// </summary>
			[Browsable(false)]
			public double[] HeaterGasArray
			{
				get { return _heaterGas; }
			}

			[Category("Heater")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Channel(0)]
			[Default(1.0)]
			public double HeaterGas1
			{
				// HeaterGas1 to HeaterGas4 map to slots 0 to 3 of _heaterGas, one per channel
				// index.
				get { return _heaterGas[0]; }
				set
				{
					_heaterGas[0] = value;
					OnChanged();
				}
			}
			
			[Category("Heater")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Channel(1)]
			[Default(1.0)]
			public double HeaterGas2
			{
				get { return _heaterGas[1]; }
				set
				{
					_heaterGas[1] = value;
					OnChanged();
				}
			}
			
			[Category("Heater")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Channel(2)]
			[Default(1.0)]
			public double HeaterGas3
			{
				get { return _heaterGas[2]; }
				set
				{
					_heaterGas[2] = value;
					OnChanged();
				}
			}
			
			[Category("Heater")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Channel(3)]
			[Default(1.0)]
			public double HeaterGas4
			{
				get { return _heaterGas[3]; }
				set
				{
					_heaterGas[3] = value;
					OnChanged();
				}
			}

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(2.0)]
			public double CurrentP
			{
				get { return _currentP; }
				set
				{
					_currentP = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(-255.0)]
			public double CurrentPMin
			{
				get { return _currentPMin; }
				set
				{
					_currentPMin = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			public double CurrentPMax
			{
				get { return _currentPMax; }
				set
				{
					_currentPMax = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.1)]
			public double CurrentIOn
			{
				get { return _currentIOn; }
				set
				{
					_currentIOn = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(1.3)]
			public double CurrentIOff
			{
				get { return _currentIOff; }
				set
				{
					_currentIOff = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(68.0)]
			public double CurrentIMin
			{
				get { return _currentIMin; }
				set
				{
					_currentIMin = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(255.0)]
			public double CurrentIMax
			{
				get { return _currentIMax; }
				set
				{
					_currentIMax = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.1)]
			public double CurrentD
			{
				get { return _currentD; }
				set
				{
					_currentD = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(-255.0)]
			public double CurrentDMin
			{
				get { return _currentDMin; }
				set
				{
					_currentDMin = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(255.0)]
			public double CurrentDMax
			{
				get { return _currentDMax; }
				set
				{
					_currentDMax = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int CurrentMin
			{
				get { return _currentMin; }
				set
				{
					_currentMin = value;
					OnChanged();
				}
			}
			
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterInt))]
			[Default(255)]
			public int CurrentMax
			{
				get { return _currentMax; }
				set
				{
					_currentMax = value;
					OnChanged();
				}
			}

			/// <summary>
			/// Hidden settings. Unlike the browsable ones, these setters do not call OnChanged.
			/// </summary>
			[Browsable(false)]
			[Default(1.0)]
			public double HeaterFactorI
			{
				get { return _heaterFactorI; }
				set { _heaterFactorI = value; }
			}

			[Browsable(false)]
			[Default(0.05)]
			public double HeaterThresholdIK
			{
				get { return _heaterThresholdIK; }
				set { _heaterThresholdIK = value; }
			}

			[Browsable(false)]
			[Default(15.0)]
			public double HeaterThresholdIB
			{
				get { return _heaterThresholdIB; }
				set { _heaterThresholdIB = value; }
			}

			[Category("Misc")]
			[TypeConverter(typeof(ConverterBoolWav))]
			[Default(true)]
			public bool BeepWav
			{
				get { return _beepWav; }
				set
				{
					_beepWav = value;
					OnChanged();
				}
			}
		}

		/// <summary>
		/// Per-analysis record. On top of the base fields it adds a version tag and a 4x5 table of
		/// fraction results indexed [channel][fraction].
		/// </summary>
		[Serializable]
		public class BLOB : BLOBBase, Common.IBlobXml
		{
			private string _version = null;
			public string Version
			{
				get { return _version; }
				set { _version = value; }
			}

			/// <summary>
			/// AnalysisStart fills this table through HeaterFraction.Analysis and may scale entries
			/// by the gas factor. UpdateRow and LimsExport read it back.
			/// </summary>
			private double[][] _fractions;
			public double[][] Fractions
			{
				get { return _fractions; }
				set { _fractions = value; }
			}

			public BLOB()
			{
				// Every slot starts as NaN, so a fraction that was never measured stays NaN
				// through UpdateRow and into the LIMS export.
				_fractions = new double[][] { new double[5], new double[5], new double[5], new double[5] };
				for ( int i = 0; i < 4; i++ )
					for ( int j = 0; j < 5; j++ )
						_fractions[i][j] = double.NaN;
			}

			/// <summary>
			/// Stamps the version string. The parameterless constructor leaves Version null;
			/// AnalysisStart builds each new record through Create.
			/// </summary>
			public static BLOB Create()
			{
				BLOB blob = new BLOB();
				blob._version = "cs502.1.1";
				return blob;
			}

		}
		#endregion

		#region Moisture

		/// <summary>
		/// Moisture file name, joined to the profile folder on every load and save.
		/// </summary>
		private const string _moistureDB = "moisture.xml";
		/// <summary>
		/// Maps a boxed long (DateTime.ToBinary) to a boxed double moisture percentage.
		/// </summary>
		private Hashtable _moisture = new Hashtable();

		private void LoadMoisture()
		{
			// Replaces the table first, so a missing or unreadable file leaves it empty instead of
			// keeping entries from an earlier profile.
			_moisture = new Hashtable();

			string path = Path.Combine(Profile.Instance.FullPath, _moistureDB);
			if ( File.Exists(path) == true )
			{
				// If IDs repeat in the file, the later entry overwrites the earlier one in the
				// table.
				Moisture[] moistureArray = App.Deserialize(path, typeof(Moisture[])) as Moisture[];
				if ( moistureArray != null ) 
					for ( int i = 0; i < moistureArray.Length; i++ )
						_moisture[moistureArray[i].ID] = moistureArray[i].Value;
			}
		}

		/// <summary>
		/// Looks up by DateTime.ToBinary, which includes the DateTime Kind. Two values with equal
		/// ticks but a different Kind therefore give different keys. A missing key returns 0.0,
		/// which makes the 100/(100 - moisture) factor exactly 1.
		/// </summary>
		public double GetMoisture(DateTime id)
		{
			object value = _moisture[id.ToBinary()];
			if ( value != null )
				return (double)value;

			return 0.0;
		}

		public void EditMoisture(DateTime id, double value)
		{
			// The hashtable is updated before UpdateRow because UpdateRow reads moisture back
			// through GetMoisture. For example, 20 gives a scale of 100/80 = 1.25 on C, S, channel
			// and area.
			_moisture[id.ToBinary()] = value;
			UpdateRow(_results.Rows.Find(id));

			// Rewrites the whole file from the table on every edit, not just the changed entry.
			Moisture[] moistureArray = new Moisture[_moisture.Count];
			int n = 0;
			foreach ( DictionaryEntry de in _moisture )
				moistureArray[n++] = new Moisture((long)de.Key, (double)de.Value);
			App.Serialize(Path.Combine(Profile.Instance.FullPath, _moistureDB), moistureArray);
		}
		#endregion

		Config _config = null;

		/// <summary>
		/// Status ticks counted since the catalyst output was switched on. The code treats each
		/// tick as half a second, so AnalysisStart divides this by 2 to get seconds.
		/// </summary>
		private int _catalystTime = 0;

		/// <summary>
		/// When true, taken from the profile's alternative-furnace flag, AnalysisStart skips the
		/// heater-stability wait, and results come from the factors instead of the heater
		/// fractions.
		/// </summary>
		bool _tic = false;

		/// <summary>
		/// Starts true, so no analysis can start and EnableFlow cannot switch flow on until a
		/// status update has seen carrier pressure.
		/// </summary>
		private bool _noPressure = true;

		/// <summary>
		/// Idle ticks with the flow output on, compared against TimeFlow*2. EnableFlow resets it.
		/// </summary>
		private int _flowTime = 0;
		/// <summary>
		/// Runs on each PelbenorCom status update and works through gas saving, carrier pressure,
		/// the catalyst output and the baseline check, in that order.
		/// </summary>
		private void PelbenorCom_StatusUpdatedUnsafe()
		{
			// Gas saving: when idle with the flow output (0x400000) on for TimeFlow seconds, the
			// 0x402000 outputs are switched off. After that the counter stays at or above TimeFlow*2
			// until EnableFlow resets it.
			if ( Analysis.IsRunning == false )
				if ( _config.TimeFlow > 0 )
					if ( (PelbenorCom.DigitalOutputs & 0x400000u) != 0 )
					{
						_flowTime++;
						if ( _flowTime >= (_config.TimeFlow * 2) )
						{
							ChildStatus.AddStatus(Msg.Status.GasSaving, true);
							PelbenorCom.SetOut(0, 0x402000u);
						}
					}

			// Input bit 1 set means no carrier pressure. The status is raised, _noPressure is
			// latched, and the 0x400000 output is cleared if it is on.
			if ( (PelbenorCom.DigitalInputs & 1) != 0 ) // pressure
			{
				ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
				_noPressure = true;
				if ( (PelbenorCom.DigitalOutputs & 0x400000u) != 0 )
					PelbenorCom.SetOut(0, 0x400000u);
			}
			else
			{
				// Raised only on the first tick after pressure returns. The _noPressure latch
				// stops outputs being set again on every tick.
				ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
				// Flow comes back on pressure recovery only if gas saving had not yet expired. A
				// counter at or past TimeFlow*2 keeps it off until EnableFlow.
				if ( _noPressure == true )
				{
					_noPressure = false;
					if ( ((_config.TimeFlow <= 0) || (_flowTime < (_config.TimeFlow * 2))) && ((PelbenorCom.DigitalOutputs & 0x400000u) == 0) ) // no pressure last time but flow still on
						PelbenorCom.SetOut(0x402000u, 0);
				}
			}

			// Example: with CatalystFurnaceTime 60, the 0x200 output is switched on and the
			// counter restarts from 0. AnalysisStart then waits until _catalystTime/2 reaches 60,
			// which is 120 ticks.
			if ( _config.CatalystFurnaceTime > 0 )
			{
				if ( (PelbenorCom.DigitalOutputs & 0x200u) == 0 )
				{
					PelbenorCom.SetOut(0x200u, 0);
					_catalystTime = 0;
				}
				_catalystTime++;
			}
			else
			{
				// With the catalyst time at 0, the output is switched off once and the counter
				// cleared. Later ticks find the bit already clear and do nothing.
				if ( (PelbenorCom.DigitalOutputs & 0x200u) != 0 )
				{
					PelbenorCom.SetOut(0, 0x200u);
					_catalystTime = 0;
				}
			}

			// Runs on every status tick, after the output handling.
			Common.BaselineCheck();
		}

		private void PelbenorCom_EEPROMUpdated()
		{
			// Passes a fixed mask and offset to the shared EEPROM check.
			Common.CheckEEPROM(0, 0xffff7fff);
		}

		/// <summary>
		/// Called once from Init and again on every Hook.Event. It does nothing during an analysis
		/// or in offline mode.
		/// </summary>
		private void EnableFlow()
		{
			if ( (Analysis.IsRunning == false) && (App.IsOfflineMode == false) )
			{
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				// Clearing the counter restarts the gas-saving interval, so the flow stays on for
				// another TimeFlow seconds of idle time.
				_flowTime = 0;
				// Switches the 0x402000 outputs on only when pressure is present and at least one
				// of the two bits is off.
				if ( (_noPressure == false) && (((PelbenorCom.DigitalOutputs & 0x400000u) == 0) || ((PelbenorCom.DigitalOutputs & 0x2000u) == 0)) )
					PelbenorCom.SetOut(0x402000u, 0);
			}
		}

		/// <summary>
		/// Rebuilds the display columns of one row from its serialized BLOB. The column names must
		/// match those created in DataInit.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB blob = BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB)) as BLOB;
			double moisture = GetMoisture((DateTime)row["id"]);

			row["moisture"] = moisture;
			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Ticks count half seconds, and integer division gives whole seconds: 121 ticks shows
			// as 60.
			row["time"] = blob.Ticks / 2;
			row["application"] = blob.Application;

			// Fraction columns get the unit correction but no moisture scaling.
			for ( int n = 0; n < Channel.Instance.Count; n++ )
				for ( int i = 0; i < 5; i++ )
					row["fraction" + n.ToString() + i.ToString()] = Units.ApplyCorrection(Channel.Instance.ChannelElement(n), blob.Fractions[n][i], false);
			// C and S come from the stored blob and are scaled to a dry basis: 2.0 with moisture
			// 20 shows as 2.5.
			if ( Channel.Instance.IsElement('C') )
				row["c"] = Common.GetResult('C', blob, false) * 100 / (100 - moisture);
			if ( Channel.Instance.IsElement('S') )
				row["s"] = Common.GetResult('S', blob, false) * 100 / (100 - moisture);

			double[][] data = Common.DecodeForCalculation(blob.Data);
			for ( int n = 0; n < Channel.Instance.Count; n++ )
				if ( blob.Channels[n] == true )
				{
					// Disabled channels get NaN in both columns instead of a computed value. Area
					// is recomputed from the raw data with unit factors, using only the stored
					// linearity.
					row[Extension.AddIndex("channel", n)] = blob.Results[n] * 100 / (100 - moisture);
					row[Extension.AddIndex("area", n)] = Factor.CalculateResult(data[n], blob.Factors[n].Linearity, 1, 1, 1, null, 0, 100) * 100 / (100 - moisture);
				}
				else
				{
					row[Extension.AddIndex("channel", n)] = double.NaN;
					row[Extension.AddIndex("area", n)] = double.NaN;
				}
				
			row["channels"] = Common.DecodeChannels(blob.Channels);
		}

		public override BLOBBase GetBLOB(DateTime id)
		{
			// Any failure is logged and returns null. That includes an id with no row, where Find
			// returns null, and a blob that fails to deserialize.
			try { return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB)); }
			catch ( Exception exception ) { App.DumpError(exception, "Can't CS502.GetBLOB for id = " + id); }
			return null;
		}

		private void ChildAnalysis_FurnaceAlternative()
		{
			// Resets the heater before taking the new alternative-furnace flag into _tic.
			Heater.Reset();
			_tic = Profile.Instance.ChildAnalysisAlternativeFurnace;
		}

		public override bool StartupTest()
		{
			// The config files are checked first. In offline mode only that check applies.
			if ( Common.CheckConfigFiles(typeof(Config)) == false )
				return false;

			if ( App.IsOfflineMode == false )
			{
				// A com link that is not version 2 fails startup with a logged message.
				if ( PelbenorCom.IsVersion2 == false )
				{
					FormStartup.LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
					return false;
				}
				
				// Starts the device with every digital output off. The status handler and
				// EnableFlow then switch outputs on as conditions allow.
				PelbenorCom.DigitalOutputs = 0;
			}

			return true;
		}

		public override void Init(FormMain parent, bool config)
		{
			ChildComTest formComTest = new ChildComTest();
			formComTest.MdiParent = parent;

			// Linearity and MP calibration windows are created only for users above the common
			// level.
			if ( App.UserLevel > (int)UserType.CommonUser )
			{
				ChildLinearity formLinearity = new ChildLinearity();
				formLinearity.MdiParent = parent;

				ChildMPCalibration formMP = new ChildMPCalibration();
				formMP.MdiParent = parent;
			}

			ChildState formState = new ChildState();
			formState.MdiParent = parent;
			ChildState.ShowItems(ChildState.Item.CHS502, ChildState.Item.None);

			ChildHeater formHeater = new ChildHeater();
			formHeater.MdiParent = parent;

			ChildBaseLineOld formBaseLine = new ChildBaseLineOld();
			formBaseLine.MdiParent = parent;

			ChildConfig formConfig = new ChildConfig();
			formConfig.MdiParent = parent;

			ChildGraph formGraph = new ChildGraph(10, false);
			formGraph.MdiParent = parent;

			// Subscribes before the analysis window exists, so the window's furnace toggle reaches
			// ChildAnalysis_FurnaceAlternative.
			ChildAnalysis.FurnaceAlternative += ChildAnalysis_FurnaceAlternative;
			ChildAnalysis formAnalysis = new ChildAnalysis();
			formAnalysis.MdiParent = parent;
			ChildAnalysis.ShowItems(ChildAnalysis.Item.CS501, ChildAnalysis.Item.None);
			// The alternative-furnace control is shown only when the profile has a TIC furnace.
			if ( Profile.Instance.TICFurnace == true )
				ChildAnalysis.ShowItems(ChildAnalysis.Item.AlternativeFurnace, ChildAnalysis.Item.None);

			ChildDataBase formDataBase = new ChildDataBase();
			formDataBase.MdiParent = parent;

			ChildStatus formStatus = new ChildStatus();
			formStatus.MdiParent = parent;

			ChildReport formReport = new ChildReport();
			formReport.MdiParent = parent;
			ChildLoader formLoader = new ChildLoader(false);
			formLoader.MdiParent = parent;

			ChildCalibrate formCalibrate = new ChildCalibrate();
			formCalibrate.MdiParent = parent;

			// From here on, status ticks drive the gas-saving, pressure and catalyst logic.
			PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;

			PelbenorCom.EEPROMUpdated += PelbenorCom_EEPROMUpdated;

			Hook.Event += EnableFlow;

			// The EEPROM is read only when online; the read's completion is handled in
			// PelbenorCom_EEPROMUpdated.
			if ( App.IsOfflineMode == false )
				PelbenorCom.ReadEEPROM();

			// The moisture table is filled before base.Init is called.
			LoadMoisture();

			// Runs once at start. Because _noPressure is still true, it turns nothing on until a
			// status tick confirms pressure.
			EnableFlow();

			base.Init(parent, true);
		}

		/// <summary>
		/// Builds a fresh profile: a default Config, per-element linearity, database column
		/// visibility and graph colours.
		/// </summary>
		public override void CreateProfile()
		{
			_config = new Config();
			// Channels measuring C get linearity 10 and those measuring S get 30. Others keep the
			// Factor default.
			for ( int n = 0; n < Channel.Instance.Count; n++ )
			{
				if ( Channel.Instance.Channels[n] == 'C' )
					_config.Factors[n].Linearity = 10;
				if ( Channel.Instance.Channels[n] == 'S' )
					_config.Factors[n].Linearity = 30;
			}
			_config.BaseLineOldDeviation = 5;

			// Deinit is called after the new config is built and before the visibility and colour
			// settings are reset.
			Deinit();

			// init db colors
			Profile.Instance.ChildDataBaseState.Visible = new bool[Channel.Instance.Count * 5 + 1];
			// One flag per fraction column plus one: with 2 channels the array has 11 entries and
			// only the first is visible.
			Profile.Instance.ChildDataBaseState.Visible[0] = true;
			for ( int n = 1; n < Channel.Instance.Count * 5; n++ )
				Profile.Instance.ChildDataBaseState.Visible[n] = false;

			// init colors
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}
		/// <summary>
		/// Creates a default Config on first use, so callers never get null back from here.
		/// </summary>
		public override ConfigBase GetConfig()
		{
			if ( _config == null )
				_config = new Config();

			return _config;
		}

		public override void SetConfig(ConfigBase config)
		{
			// Keeps a typed reference for the device code and passes the same object on to the
			// base class.
			_config = config as Config;
			base.SetConfig(config);
		}

		/// <summary>
		/// Returns false only when a stop is requested during one of the waits before sampling.
		/// Once sampling starts, it returns true even if the run was aborted.
		/// </summary>
		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			using ( ComWait com = new ComWait() )
			{
				// Works on a clone, so settings edited during a run do not change the waits, the
				// stop rules or how results are computed.
				Config config = (Config)_config.Clone();

				while ( _noPressure == true )
				{
					com.Wait();
					if ( Analysis.IsStop == true )
						return false;
				}

				ChildStatus.SetStatus(Msg.Status.CatalystFurnace, false);
				// Polls every 500 ms instead of on com ticks. The remaining time shown is
				// CatalystFurnaceTime minus _catalystTime/2 seconds.
				while ( (config.CatalystFurnaceTime > 0) && ((_catalystTime / 2) < config.CatalystFurnaceTime) )
				{
					ChildStatus.SetInfo(Msg.Status.Info.CatalystFurnace + " " + App.TimeFromSeconds(config.CatalystFurnaceTime - (_catalystTime / 2), true));
					Thread.Sleep(500);
					if ( Analysis.IsStop == true )
						return false;
				}
				ChildStatus.SetInfo(null);

				// Flow is an error status while waiting, unlike the other waits, which set plain
				// status.
				ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
				while ( ChildState.IsFlowOk == false )
				{
					com.Wait();
					if ( Analysis.IsStop == true )
						return false;
				}

				ChildStatus.SetStatus(Msg.Status.FurnaceTemperature, false);
				// Skipped entirely when _tic is set.
				while ( _tic == false && Heater.IsStable == false )
				{
					com.Wait();
					if ( Analysis.IsStop == true )
						return false;
				}

				ChildStatus.SetStatus(Msg.Status.Beep, false);
				// The first beep sounds only if the baseline is not yet stable, so it precedes the
				// baseline wait.
				if ( config.AnalysisStartBeep == true && ChildBaseLineOld.IsStable == false )
					Beep.Play(true, config.BeepWav);

				ChildStatus.SetStatus(Msg.Status.Baseline, false);
				while ( ChildBaseLineOld.IsStable == false )
				{
					com.Wait();
					if ( Analysis.IsStop == true )
						return false;
				}

				// The baseline monitor is stopped once it is stable. Its per-channel averages are
				// copied into the blob below.
				ChildBaseLineOld.Stop();

				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if ( config.AnalysisStartBeep == true )
					Beep.Play(false, config.BeepWav);

				HeaterFraction.StartAnalysis(_tic);

				// Initial capacity is the channel's minimum time in ticks, two per second.
				ArrayList[] list = new ArrayList[Channel.Instance.Count];
				for ( int n = 0; n < Channel.Instance.Count; n++ )
					list[n] = new ArrayList(config.TimeMinArray[n] * 2);
				BLOB blob = BLOB.Create();
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = config.TimeMax;
				blob.Ticks = 0;
				blob.Application = config.Name;
				blob.Pressure = ChildState.AtmosphericPressure;
				for ( int n = 0; n < Channel.Instance.Count; n++ )
					blob.Averages[n] = ChildBaseLineOld.Average(n);
				// A channel is recorded only if it exists on the instrument and is selected in the
				// config.
				if ( Channel.Instance.IsChannel(0) && config.Channel1 == true )
					blob.Channels[0] = true;
				if ( Channel.Instance.IsChannel(1) && config.Channel2 == true )
					blob.Channels[1] = true;
				if ( Channel.Instance.IsChannel(2) && config.Channel3 == true )
					blob.Channels[2] = true;
				if ( Channel.Instance.IsChannel(3) && config.Channel4 == true )
					blob.Channels[3] = true;
				blob.Comporator = config.ComporatorArray;
				for ( int n = 0; n < Channel.Instance.Count; n++ )
					blob.Factors[n] = (Factor)config.Factors[n].Clone();

				// The comparator is built from the cloned config and decides when each channel
				// stops and when the run ends.
				Comparator comparator = new Comparator(config);
				// The channel list is made of digits with no separator; channels 1 and 3 show as
				// "13".
				string info = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n", Msg.Status.Info.SampleId, sampleId, Msg.Status.Info.SampleWeight, sampleWeight, Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");
				ChildStatus.SetStatus(Msg.Status.Analysis, false);
				blob.Ticks = 0;
				while ( true )
				{
					// A timeout is logged, but the loop carries on with the same tick.
					if ( com.Wait() == false )
						App.DumpError(null, "Analysis error - timeout");

					if ( Analysis.IsStop == true )
						break;

					// The heater fraction stepper may end the run itself and writes fraction
					// results into blob.Fractions.
					if ( HeaterFraction.Analysis(blob, comparator, blob.Fractions, _tic) == true )
						break;

					for ( int n = 0; n < Channel.Instance.Count; n++ )
						if ( blob.Channels[n] == true && comparator.IsStopped[n] == false )
						{
							// Example: average 1000, ADC 900 and factor 10000 give
							// 100*10000/(10000-8+1000) = 1000000/10992, about 90.98.
							double value = (blob.Averages[n] - PelbenorCom.Adc[n]) * Profile.Instance.NewIRFactor[n] / (Profile.Instance.NewIRFactor[n] - 8 + blob.Averages[n]);
							list[n].Add(value);
							// The whole array is rebuilt from the list on every tick, so blob.Data
							// is always complete for the graph and the stop check.
							blob.Data[n] = (double[])list[n].ToArray(typeof(double));
						}

					// graph data
					ChildGraph.LoadGraph(blob.Data, null, 0, 10);

					// The last argument tells the end check whether fraction mode is active,
					// meaning fractions are set and _tic is off.
					if ( comparator.EndCheck(blob, config, HeaterFraction.IsEmpty == false && _tic == false) == true )
						break;

					string str = info + Msg.Status.Info.Time + ": " + (blob.Ticks / 2);
					if ( HeaterFraction.IsEmpty == false && _tic == false )
						str += HeaterFraction.GetStageInfo();
					else
						str += "/" + blob.TimeMax;
					ChildStatus.SetInfo(str);

					// Ticks is incremented after the status text, so the time shown is the count
					// before this tick.
					blob.Ticks++;
				}
				ChildStatus.SetInfo(null);

				// Results are saved after a normal end or a stop, and skipped only on abort.
				if ( Analysis.IsAbort == false )
				{
					// In fraction mode the planned maximum time is replaced by the elapsed
					// seconds.
					if ( HeaterFraction.IsEmpty == false && _tic == false )
						blob.TimeMax = blob.Ticks / 2;

					// result
					double[][] value = Common.DecodeForCalculation(blob.Data);
					// In fraction mode a channel's result is the sum of its fractions. Example:
					// 0.1 and 0.2 with the second on alternative gas and a factor of 1.5 give 0.1
					// + 0.3 = 0.4. The scaled value is also stored back into Fractions.
					for ( int n = 0; n < Channel.Instance.Count; n++ )
					{
						if ( _tic == false && HeaterFraction.IsEmpty == false )
						{
							blob.Results[n] = 0;
							for ( int f = 0; f < config.HeaterFraction.Length; f++ )
							{
								if ( config.HeaterFraction[f].AlternativeGas == true )
									blob.Fractions[n][f] *= config.HeaterGasArray[n];
								blob.Results[n] += blob.Fractions[n][f];
							}
						}
						else
						{
							// Otherwise the factor computes from raw data, weight and pressure,
							// and the gas factor scales the whole result when alternative gas is
							// on.
							blob.Results[n] = blob.Factors[n].CalculateResult(value[n], blob.SampleWeight, blob.Pressure);
							if ( config.HeaterAlternativeGas == true )
								blob.Results[n] *= config.HeaterGasArray[n];
						}
					}

					ResultAdd(blob);
					ChildStatus.SetResults(blob, new FormatResult(), 'C', 'S');
				}

				// The stop beep plays whether or not the run was saved.
				ChildStatus.SetStatus(Msg.Status.Beep, false);
				if ( config.AnalysisStopBeep == true )
					Beep.Play(false, config.BeepWav);
			}

			return true;
		}

		public override void DataInit()
		{			
			// Creates the results table. The columns added here must line up with the names
			// UpdateRow writes.
			_results = new DataTable();

			DataColumn column = _results.Columns.Add("id", typeof(DateTime));
			column.Caption = Msg.Column.DateTime;
			// The id key lets Rows.Find look up a row by its DateTime.
			_results.PrimaryKey = new DataColumn[] { column };
			column.ExtendedProperties.Add("Formatter", new FormatId());

			// Holds the serialized BLOB and is hidden from display. UpdateRow and the report code
			// decode it.
			column = _results.Columns.Add("blob", typeof(byte[]));
			column.ColumnMapping = MappingType.Hidden;

			column = _results.Columns.Add("sample", typeof(string));
			column.Caption = Msg.Column.SampleId;
			column.ExtendedProperties.Add("ColumnAdjustable", null);

			// Names follow "fraction" + channel + index, for example "fraction13" for channel 1,
			// fraction 3, counted from zero.
			for ( int n = 0; n < Channel.Instance.Count; n++ )
			{
				for ( int i = 0; i < 5; i++ )
				{
					column = _results.Columns.Add("fraction" + n.ToString() + i.ToString(), typeof(double));
					column.Caption = Msg.Column.Fraction + (n + 1) + (i + 1);
					column.ExtendedProperties.Add("ColumnAdjustable", null);
					column.ExtendedProperties.Add("Formatter", new FormatResult());
				}
			}
			if ( Channel.Instance.IsElement('C') )
			{
				column = _results.Columns.Add("c", typeof(double));
				column.Caption = Msg.Column.Carbon;
				column.ExtendedProperties.Add("ColumnAdjustable", null);
				column.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if ( Channel.Instance.IsElement('S') )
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
			for ( int n = 0; n < Channel.Instance.Count; n++ )
			{
				column = _results.Columns.Add(Extension.AddIndex("channel", n), typeof(double));
				column.Caption = Extension.AddIndex(Msg.Column.Channel, n);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
				column.ExtendedProperties.Add("Formatter", new FormatResult());
			}

			for ( int n = 0; n < Channel.Instance.Count; n++ )
			{
				column = _results.Columns.Add(Extension.AddIndex("area", n), typeof(double));
				column.Caption = Extension.AddIndex(Msg.Column.Area, n);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
			}

			column = _results.Columns.Add("moisture", typeof(double));
			column.Caption = Msg.Column.Moisture;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			column.ExtendedProperties.Add("Formatter", new FormatResult());

			// DataView.Find in GetSampleDescription and GetReportItem searches by this sort key,
			// so the sort must stay on id.
			_results.DefaultView.Sort = "id ASC";
		}

		public override string[] CurrentChanged(DateTime[] ids)
		{
			// A null selection clears the graph down to the configured maximum time and returns no
			// info lines.
			if ( ids != null )
			{
				BLOBBase blob = GetBLOB(ids[0]);

				// graph data
				double[][] data = new double[ids.Length * 4][];
				// Each selected id gets four graph slots: channel i of the n-th id goes to slot
				// n*4+i. The time axis takes the largest TimeMax among them.
				int maxTime = blob.TimeMax;
				for ( int n = 0; n < ids.Length; n++ )
				{
					BLOBBase item = GetBLOB(ids[n]);
					if ( item.Data != null )
						for ( int i = 0; i < item.Data.Length; i++ )
							data[n * 4 + i] = item.Data[i];
					if ( item.TimeMax > maxTime )
						maxTime = item.TimeMax;
				}
				ChildGraph.LoadGraph(data, ids, maxTime, 10);

				// info box
				ArrayList list = new ArrayList();

				// Details apply to the first selected blob only. "*" marks a disabled channel,
				// brackets hold the sample count, and then come the stored result and a
				// recalculation.
				if ( App.UserLevel > (int)UserType.CommonUser )
				{
					list.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for ( int n = 0; n < Channel.Instance.Count; n++ )
					{
						string info = string.Format("- {0}: ", n);
						if ( blob.Channels[n] == false )
							info += "* ";
						if ( blob.Data[n] != null )
							info += string.Format("[{0}]", blob.Data[n].Length);
						list.Add(info);

						double result = blob.Results[n];
						result = Units.ApplyCorrection(Channel.Instance.ChannelElement(n), result, false);
						list.Add(string.Format("{0} ({1})", FormatResult.Format(result), blob.Results[n].ToString(App.NumberFormat)));

						// The recalculation uses the current config's factors and the moisture
						// factor, then the gas factor and the unit correction. The stored result
						// shown above gets no moisture scaling.
						result = _config.Factors[n].CalculateResult(Common.DecodeForCalculation(blob.Data)[n], blob.SampleWeight, blob.Pressure) * 100 / (100 - GetMoisture(ids[0]));
						if ( _config.HeaterAlternativeGas == true )
							result *= _config.HeaterGasArray[n];
						result = Units.ApplyCorrection(Channel.Instance.ChannelElement(n), result, false);
						list.Add(string.Format("{0} ({1})", FormatResult.Format(result), result.ToString(App.NumberFormat)));
					}
				}

				if ( ids != null && ids.Length > 1 )
				{
					ArrayList listC = new ArrayList();
					ArrayList listS = new ArrayList();
					foreach ( DateTime id in ids )
					{
						blob = GetBLOB(id);
						double v;
						// Values of 1000 or more are left out of the statistics.
						v = Common.GetResult('C', blob) * 100 / (100 - GetMoisture(id));
						if ( v < 1000 )
							listC.Add(v);
						v = Common.GetResult('S', blob) * 100 / (100 - GetMoisture(id));
						if ( v < 1000 )
							listS.Add(v);
					}

					double avg = App.CalculateAverage((double[])listC.ToArray(typeof(double)));
					double stdDev = App.CalculateDeviation((double[])listC.ToArray(typeof(double)));
					// A block is added only when the deviation is not NaN. The relative deviation
					// is stdDev*100/avg.
					if ( double.IsNaN(stdDev) == false )
					{
						list.Add(null);
						list.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
						list.Add(avg.ToString("F5"));
						list.Add(string.Format("{0:F5} ({1:F5} %)", stdDev, stdDev * 100 / avg));
					}

					avg = App.CalculateAverage((double[])listS.ToArray(typeof(double)));
					stdDev = App.CalculateDeviation((double[])listS.ToArray(typeof(double)));
					if ( double.IsNaN(stdDev) == false )
					{
						list.Add(null);
						list.Add(Lngo.Txt("Devices.Data.Info.Sulphur"));
						list.Add(avg.ToString("F5"));
						list.Add(string.Format("{0:F5} ({1:F5} %)", stdDev, stdDev * 100 / avg));
					}
				}

				// With exactly two selections the absolute C difference is shown, for example |2.5
				// - 1.9| = 0.6.
				if ( ids.Length == 2 && Channel.Instance.IsElement('C') )
				{
					double toc1 = Common.GetResult('C', GetBLOB(ids[0])) * 100 / (100 - GetMoisture(ids[0]));
					double toc2 = Common.GetResult('C', GetBLOB(ids[1])) * 100 / (100 - GetMoisture(ids[1]));
					if ( toc1 < 1000 && toc2 < 1000 )
					{
						double toc = Math.Abs(toc1 - toc2);
						list.Add(null);
						list.Add(Lngo.Txt("Devices.Data.Info.TOC"));
						list.Add(FormatResult.Format(toc));
						list.Add(string.Format("({0})", toc));
					}
				}

				return (string[])list.ToArray(typeof(string));
			}
			else
			{
				ChildGraph.LoadGraph(null, null, _config.TimeMax, 10);
				return null;
			}
		}

		public override string GetSampleDescription( DateTime id )
		{
			// Uses the view's id sort to find the row, then appends the formatted C and S cells
			// when those elements exist.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string result = row["sample"].ToString();

			if ( Channel.Instance.IsElement('C') == true )
				result += string.Format(" ({0})", FormatResult.Format(row["c"]));
			if ( Channel.Instance.IsElement('S') == true )
				result += string.Format(" ({0})", FormatResult.Format(row["s"]));

			return result;
		}

		/// <summary>
		/// The order of fields here must match the order of sub-items built in GetReportItem.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ArrayList list = new ArrayList();
			ChildReport.FieldInfo field;

			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.DateTime;
			list.Add(field);

			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.SampleId;
			list.Add(field);

			if ( Channel.Instance.IsElement('C') )
			{
				field = new ChildReport.FieldInfo();
				field.Name = Msg.Column.Carbon;
				field.Statistic = true;
				list.Add(field);
			}
			if ( Channel.Instance.IsElement('S') )
			{
				field = new ChildReport.FieldInfo();
				field.Name = Msg.Column.Sulphur;
				field.Statistic = true;
				list.Add(field);
			}

			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.Channels;
			list.Add(field);

			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.Weight;
			list.Add(field);

			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.Time;
			list.Add(field);

			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.Application;
			list.Add(field);

			// Channel loops run over indices 0 to 3 gated by IsChannel. The fraction loop below
			// runs over Channel.Instance.Count.
			for ( int n = 0; n < 4; n++ )
				if ( Channel.Instance.IsChannel(n) )
				{
					field = new ChildReport.FieldInfo();
					field.Name = Extension.AddIndex(Msg.Column.Channel, n);
					field.Statistic = true;
					field.Display = false;
					list.Add(field);
				}

			for ( int n = 0; n < 4; n++ )
				if ( Channel.Instance.IsChannel(n) )
				{
					field = new ChildReport.FieldInfo();
					field.Name = Extension.AddIndex(Msg.Column.Recalculated, n);
					field.Statistic = true;
					field.Display = false;
					list.Add(field);
				}

			for ( int n = 0; n < 4; n++ )
				if ( Channel.Instance.IsChannel(n) )
				{
					field = new ChildReport.FieldInfo();
					field.Name = Extension.AddIndex(Msg.Column.Calibration, n);
					field.Statistic = true;
					field.Display = false;
					list.Add(field);
				}

			for ( int n = 0; n < 4; n++ )
				if ( Channel.Instance.IsChannel(n) )
				{
					field = new ChildReport.FieldInfo();
					field.Name = Extension.AddIndex(Msg.Column.Area, n);
					field.Statistic = true;
					field.Display = false;
					list.Add(field);
				}

			field = new ChildReport.FieldInfo();
			field.Name = Msg.Column.Moisture;
			field.Statistic = true;
			field.Display = false;
			list.Add(field);

			for ( int n = 0; n < Channel.Instance.Count; n++ )
				for ( int i = 0; i < 5; i++ )
				{
					field = new ChildReport.FieldInfo();
					field.Name = Extension.AddIndex(Extension.AddIndex(Msg.Column.Fraction, n), i);
					field.Statistic = true;
					field.Display = false;
					list.Add(field);
				}

			return (ChildReport.FieldInfo[])list.ToArray(typeof(ChildReport.FieldInfo));
		}
		
		/// <summary>
		/// Builds one report row in the same order as GetReportFields.
		/// </summary>
		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];

			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			double[][] data = Common.DecodeForCalculation(blob.Data);

			ArrayList list = new ArrayList();
			ChildReport.SubItemInfo subItem;

			subItem = new ChildReport.SubItemInfo();
			subItem.Name = Msg.Column.DateTime;
			subItem.Text = FormatId.Format(id);
			subItem.Value = id;
			list.Add(subItem);

			subItem = new ChildReport.SubItemInfo();
			subItem.Name = Msg.Column.SampleId;
			subItem.Text = blob.SampleID.ToString();
			list.Add(subItem);

			if ( Channel.Instance.IsElement('C') )
			{
				subItem = new ChildReport.SubItemInfo();
				subItem.Name = Msg.Column.Carbon;
				subItem.Value = row["c"];
				subItem.Text = FormatResult.Format(subItem.Value);
				// Text is formatted before the cut-off, so values of 1000 or more still print but
				// become NaN for the statistics.
				if ( (double)subItem.Value >= 1000 )
					subItem.Value = double.NaN;
				list.Add(subItem);
			}
			if ( Channel.Instance.IsElement('S') )
			{
				subItem = new ChildReport.SubItemInfo();
				subItem.Name = Msg.Column.Sulphur;
				subItem.Value = row["s"];
				subItem.Text = FormatResult.Format(subItem.Value);
				if ( (double)subItem.Value >= 1000 )
					subItem.Value = double.NaN;
				list.Add(subItem);
			}

			subItem = new ChildReport.SubItemInfo();
			subItem.Name = Msg.Column.Channels;
			subItem.Text = row["channels"].ToString();
			list.Add(subItem);

			subItem = new ChildReport.SubItemInfo();
			subItem.Name = Msg.Column.Weight;
			subItem.Text = FormatWeight.Format(row["weight"]);
			list.Add(subItem);

			subItem = new ChildReport.SubItemInfo();
			subItem.Name = Msg.Column.Time;
			subItem.Text = row["time"].ToString();
			list.Add(subItem);

			subItem = new ChildReport.SubItemInfo();
			subItem.Name = Msg.Column.Application;
			subItem.Text = row["application"].ToString();
			list.Add(subItem);

			for ( int n = 0; n < 4; n++ )
				if ( Channel.Instance.IsChannel(n) )
				{
					subItem = new ChildReport.SubItemInfo();
					subItem.Name = Extension.AddIndex(Msg.Column.Channel, n);
					subItem.Value = blob.Results[n];
					subItem.Text = FormatResult.Format(subItem.Value);
					if ( (double)subItem.Value >= 1000 )
						subItem.Value = double.NaN;
					list.Add(subItem);
				}

			for ( int n = 0; n < 4; n++ )
				if ( Channel.Instance.IsChannel(n) )
				{
					subItem = new ChildReport.SubItemInfo();
					subItem.Name = Extension.AddIndex(Msg.Column.Recalculated, n);
					// Recalculated with the current config's factors and the gas factor, without
					// the moisture scaling applied to the C and S columns.
					subItem.Value = _config.Factors[n].CalculateResult(data[n], blob.SampleWeight, blob.Pressure);
					if ( _config.HeaterAlternativeGas == true )
						subItem.Value = (double)subItem.Value * _config.HeaterGasArray[n];
					subItem.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(n), (double)subItem.Value, false);
					subItem.Text = FormatResult.Format(subItem.Value);
					if ( (double)subItem.Value >= 1000 )
						subItem.Value = double.NaN;
					list.Add(subItem);
				}

			for ( int n = 0; n < 4; n++ )
				if ( Channel.Instance.IsChannel(n) )
				{
					subItem = new ChildReport.SubItemInfo();
					subItem.Name = Extension.AddIndex(Msg.Column.Calibration, n);
					subItem.Value = blob.Factors[n].Calibration;
					subItem.Text = blob.Factors[n].Calibration.ToString(App.NumberFormat);
					list.Add(subItem);
				}

			for ( int n = 0; n < 4; n++ )
				if ( Channel.Instance.IsChannel(n) )
				{
					subItem = new ChildReport.SubItemInfo();
					subItem.Name = Extension.AddIndex(Msg.Column.Area, n);
					// Area is computed from raw data using only the stored linearity, with unit
					// weight, pressure and calibration.
					subItem.Value = Factor.CalculateResult(data[n], blob.Factors[n].Linearity, 1, 1, 1, null, 0, 100);
					subItem.Text = ((double)subItem.Value).ToString(App.NumberFormat);
					list.Add(subItem);
				}

			subItem = new ChildReport.SubItemInfo();
			subItem.Name = Msg.Column.Moisture;
			subItem.Value = row["moisture"];
			subItem.Text = FormatResult.Format(row["moisture"]);
			list.Add(subItem);

			for ( int n = 0; n < Channel.Instance.Count; n++ )
				for ( int i = 0; i < 5; i++ )
				{
					subItem = new ChildReport.SubItemInfo();
					subItem.Name = Extension.AddIndex(Extension.AddIndex(Msg.Column.Fraction, n), i);
					subItem.Value = row["fraction" + n.ToString() + i.ToString()];
					subItem.Text = FormatResult.Format(subItem.Value);
					if ( (double)subItem.Value >= 1000 )
						subItem.Value = double.NaN;
					list.Add(subItem);
				}

			ChildReport.ItemInfo itemInfo = new ChildReport.ItemInfo();
			itemInfo.Index = list.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return itemInfo;
		}

		public override void ChangeUnits()
		{
			// Nothing is done before DataInit has created the table.
			if ( _results == null )
				return;

			base.ChangeUnits();

			// Only the captions change; UpdateRow and the formatters handle the values.
			if ( Channel.Instance.IsElement('C') )
				_results.Columns["c"].Caption = _config.CO2 ? Msg.Units.CO2 : Msg.Units.C;
			if ( Channel.Instance.IsElement('S') )
				switch ( _config.UnitS )
				{
					case ConfigBase.UnitSEnum.S:
						_results.Columns["s"].Caption = Msg.Units.S;
						break;
					case ConfigBase.UnitSEnum.SO3:
						_results.Columns["s"].Caption = Msg.Units.SO3;
						break;
					case ConfigBase.UnitSEnum.SO4:
						_results.Columns["s"].Caption = Msg.Units.SO4;
						break;
				}

			// Pushes the new captions to the database window.
			ChildDataBase.AssingData();
		}

		public override LimsData LimsExport(DateTime id)
		{
			// Fraction results are exported as stored, without the moisture correction applied to
			// C and S.
			BLOB blob = GetBLOB(id) as BLOB;

			LimsData data = new LimsData();

			double moisture = GetMoisture(id);
			if ( Channel.Instance.IsChannel(0) )
			{
				data.AddResult(LimsData.Element.f11, blob.Fractions[0][0]);
				data.AddResult(LimsData.Element.f12, blob.Fractions[0][1]);
				data.AddResult(LimsData.Element.f13, blob.Fractions[0][2]);
				data.AddResult(LimsData.Element.f14, blob.Fractions[0][3]);
				data.AddResult(LimsData.Element.f15, blob.Fractions[0][4]);
			}
			if ( Channel.Instance.IsChannel(1) )
			{
				data.AddResult(LimsData.Element.f21, blob.Fractions[1][0]);
				data.AddResult(LimsData.Element.f22, blob.Fractions[1][1]);
				data.AddResult(LimsData.Element.f23, blob.Fractions[1][2]);
				data.AddResult(LimsData.Element.f24, blob.Fractions[1][3]);
				data.AddResult(LimsData.Element.f25, blob.Fractions[1][4]);
			}
			if ( Channel.Instance.IsChannel(2) )
			{
				data.AddResult(LimsData.Element.f31, blob.Fractions[2][0]);
				data.AddResult(LimsData.Element.f32, blob.Fractions[2][1]);
				data.AddResult(LimsData.Element.f33, blob.Fractions[2][2]);
				data.AddResult(LimsData.Element.f34, blob.Fractions[2][3]);
				data.AddResult(LimsData.Element.f35, blob.Fractions[2][4]);
			}
			if ( Channel.Instance.IsChannel(3) )
			{
				data.AddResult(LimsData.Element.f41, blob.Fractions[3][0]);
				data.AddResult(LimsData.Element.f42, blob.Fractions[3][1]);
				data.AddResult(LimsData.Element.f43, blob.Fractions[3][2]);
				data.AddResult(LimsData.Element.f44, blob.Fractions[3][3]);
				data.AddResult(LimsData.Element.f45, blob.Fractions[3][4]);
			}

			if ( Channel.Instance.IsElement('C') )
			{
				double c = Common.GetResult('C', blob, true) * 100 / (100 - moisture);
				data.AddResult(LimsData.Element.c, c);

				// Example: C of 1.5 exports CO2 as 1.5*3.664 = 5.496.
				double co2 = c * 3.664;
				data.AddResult(LimsData.Element.co2, co2);
			}

			if ( Channel.Instance.IsElement('S') )
			{
				double s = Common.GetResult('S', blob, true) * 100 / (100 - moisture);
				data.AddResult(LimsData.Element.s, s);

				// Example: S of 0.4 exports SO3 as 0.9988 and SO4 as 1.1984.
				double so3 = s * 2.497;
				data.AddResult(LimsData.Element.so3, so3);

				double so4 = s * 2.996;
				data.AddResult(LimsData.Element.so4, so4);
			}

			return data;
		}

		public override void DoBaseCalibration(DateTime[] ids, double[] cal)
		{
			// Divides each channel's target by its gas factor in the caller's array. Results are
			// later multiplied by that factor, so the two cancel: a target of 2.0 with a factor of
			// 1.25 passes 1.6 to the base.
			if ( _config.HeaterAlternativeGas == true )
				for ( int n = 0; n < Channel.Instance.Count; n++ )
					cal[n] /= _config.HeaterGasArray[n];
			
			base.DoBaseCalibration(ids, cal);
		}

		public override void DoCalibration(DateTime[] ids, double[] cal)
		{
			// Same gas-factor division as in DoBaseCalibration, applied before the regular
			// calibration.
			if ( _config.HeaterAlternativeGas == true )
				for ( int n = 0; n < Channel.Instance.Count; n++ )
					cal[n] /= _config.HeaterGasArray[n];

			base.DoCalibration(ids, cal);
		}

		public override void DoBlankValueDetermination(DateTime[] ids, double[] blank)
		{
			// Blank values are divided by the gas factor too, so they match results that will be
			// multiplied by it.
			if ( _config.HeaterAlternativeGas == true )
				for ( int n = 0; n < Channel.Instance.Count; n++ )
					blank[n] /= _config.HeaterGasArray[n];

			base.DoBlankValueDetermination(ids, blank);
		}
	}
}
