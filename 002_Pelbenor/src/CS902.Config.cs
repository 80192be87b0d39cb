/*
 * Holds the device's editable settings as a property-grid object. Attributes give most properties
 * a category, converter, admin-only flag and default; setters store the value, clamp a few values
 * and raise OnChanged. The three private fields at the top are runtime state of the device, not
 * settings. AnalysisStart reads a clone, so edits made during a run apply to the next run.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
	public partial class CS902 : DeviceBase
	{
		/// <summary>
		/// Created lazily by GetConfig and replaced by SetConfig and CreateProfile; AnalysisStart
		/// works on a clone of it.
		/// </summary>
		private Config _config = null;
		/// <summary>
		/// Counts idle status updates since EnableFlow last reset it; gas saving starts once it
		/// passes TimeFlow * 2.
		/// </summary>
		private int _flowTime = 0;
		/// <summary>
		/// Stays true until a status update sees carrier gas pressure; while it is true, EnableFlow
		/// won't open flow and AnalysisStart keeps waiting.
		/// </summary>
		private bool _noPressure = true;

		public class Config : ConfigBase, Common.IWater, Common.IDevice, Common.IH2O, Common.IHeater, Common.IHeaterCurrent, Common.IHeaterPreheat, Common.IHeaterAlternativeGas 
		{
			/// <summary>
			/// Pause after the furnace closes: AnalysisStart sleeps 500 ms IntegrationDelay * 2
			/// times, so 5 gives 10 sleeps, about 5 s; zero or a negative value skips the pause.
			/// </summary>
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int IntegrationDelay
			{
				get { return _integrationDelay; }
				set 
				{ 
					_integrationDelay = value;
					OnChanged();  
				}
			}
			private int _integrationDelay = 0;

			/// <summary>
			/// Read twice in AnalysisStart: once before the baseline wait, only if the baseline
			/// isn't stable yet, and again after the integration delay.
			/// </summary>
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
			private bool _analysisStartBeep = true;

			/// <summary>
			/// Controls the beep after the measuring loop ends, whether or not results were stored.
			/// </summary>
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
			private bool _analysisStopBeep = true;

			/// <summary>
			/// Multiplies the baseline average of every H channel when an analysis starts; values
			/// below 1 are raised to 1, e.g. 0.5 is stored as 1, so H baselines are only ever
			/// scaled up or kept.
			/// </summary>
			[Category("BaseLine")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(1.0)]
			public double SensitiveFactor
			{
				get { return _sensitiveFactor; }
				set 
				{ 
					_sensitiveFactor = value;
					if(_sensitiveFactor < 1) _sensitiveFactor = 1;
					OnChanged();  
				}
			}
			private double _sensitiveFactor = 1;

			/// <summary>
			/// Like the rest of the Device group, the setter stores the value without any range
			/// check and raises OnChanged; the attribute default and the field initializer both
			/// give 45.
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
			private double _deviceIRTMin = 45;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(60.0)]
			public double DeviceIRTMax             
			{
				get { return _deviceIRTMax; }        
				set { _deviceIRTMax = value; OnChanged(); }        
			}
			private double _deviceIRTMax = 60;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(180.0)]
			public double DeviceNormalFlow             
			{
				get { return _deviceNormalFlow; }        
				set { _deviceNormalFlow = value; OnChanged(); }        
			}
			private double _deviceNormalFlow = 180;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(4.8)]
			public double DevicePumpValveK             
			{
				get { return _devicePumpValveK; }        
				set { _devicePumpValveK = value; OnChanged(); }        
			}
			private double _devicePumpValveK = 4.8;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			public double DevicePumpValveB             
			{
				get { return _devicePumpValveB; }        
				set { _devicePumpValveB = value; OnChanged(); }        
			}
			private double _devicePumpValveB = 0;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6.0)]
			public double DevicePumpValveMin             
			{
				get { return _devicePumpValveMin; }        
				set { _devicePumpValveMin = value; OnChanged(); }        
			}
			private double _devicePumpValveMin = 6;

			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(18.0)]
			public double DevicePumpValveMax             
			{
				get { return _devicePumpValveMax; }        
				set { _devicePumpValveMax = value; OnChanged(); }        
			}
			private double _devicePumpValveMax = 18;

			/// <summary>
			/// Clamped to 0..1550 before OnChanged, so -10 becomes 0 and 2000 becomes 1550;
			/// LoaderFurnaceOff zeroes Heater.Setpoint directly, not this property.
			/// </summary>
			[Category("Heater")]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int HeaterSetpoint
			{
				get { return _heaterSetpoint; }
				set 
				{ 
					_heaterSetpoint = value;
					if(_heaterSetpoint < 0) _heaterSetpoint = 0;
					if(_heaterSetpoint > 1550) _heaterSetpoint = 1550;
					OnChanged();  
				}
			}
			private int _heaterSetpoint = 0;

			/// <summary>
			/// Floor of 5, so 3 is stored as 5; unlike its neighbours it has no TypeConverter
			/// attribute.
			/// </summary>
			[Category("Heater")]
			[Admin]
			[Default(50)]
			public int HeaterStabilityDeviation
			{
				get { return _heaterStabilityDeviation; }        
				set 
				{ 
					_heaterStabilityDeviation = value; 
					if(_heaterStabilityDeviation < 5) _heaterStabilityDeviation = 5;
					OnChanged(); 
				}        
			}
			private int _heaterStabilityDeviation = 50;

			/// <summary>
			/// Starts null and has no Default attribute, so readers must cope with a null array
			/// until one is assigned.
			/// </summary>
			[Category("Heater")]
			[Editor(typeof(EditorHeaterPID), typeof(UITypeEditor))]
			[TypeConverterAttribute(typeof(ConverterArray))]
			[Admin]
			public HeaterPID[] HeaterPID
			{
				get { return _heaterPID; }
				set { _heaterPID = value; OnChanged(); }
			}
			private HeaterPID[] _heaterPID = null;

			/// <summary>
			/// Stored as given, with no range check.
			/// </summary>
			[Category("Heater")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.0)]
			public double CurrentSetpoint
			{
				get { return _currentSetpoint; }        
				set { _currentSetpoint = value; OnChanged(); }        
			}
			private double _currentSetpoint = 0;

			[Category("Heater")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(false)]
			public bool HeaterAlternativeGas
			{
				get { return _heaterAlternativeGas; }        
				set { _heaterAlternativeGas = value; OnChanged(); }        
			}
			private bool _heaterAlternativeGas = false;

			/// <summary>
			/// Negative values become 0, then Heater.AutorunCheck is told whether preheat is
			/// nonzero, before OnChanged runs; assigning the property therefore always touches
			/// Heater.
			/// </summary>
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
					if(_heaterPreheat < 0) _heaterPreheat = 0;
					Heater.AutorunCheck(_heaterPreheat != 0);
					OnChanged();  
				}
			}
			private int _heaterPreheat = 0;

			/// <summary>
			/// The HeaterCLPID setters only store and raise OnChanged; nothing checks that a Min
			/// stays below its Max or that a value lies between them.
			/// </summary>
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.5)]
			public double CurrentP
			{
				get { return _currentP; }        
				set { _currentP = value; OnChanged(); }        
			}
			private double _currentP = 0.5;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(-255.0)]
			public double CurrentPMin             
			{
				get { return _currentPMin; }        
				set { _currentPMin = value; OnChanged(); }        
			}
			private double _currentPMin = -255;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(10.0)]
			public double CurrentPMax             
			{
				get { return _currentPMax; }        
				set { _currentPMax = value; OnChanged(); }        
			}
			private double _currentPMax = 10;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.1)]
			public double CurrentIOn
			{
				get { return _currentIOn; }        
				set { _currentIOn = value; OnChanged(); }        
			}
			private double _currentIOn = 0.1;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(1.3)]
			public double CurrentIOff
			{
				get { return _currentIOff; }        
				set { _currentIOff = value; OnChanged(); }        
			}
			private double _currentIOff = 1.3;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(80.0)]
			public double CurrentIMin             
			{
				get { return _currentIMin; }        
				set { _currentIMin = value; OnChanged(); }        
			}
			private double _currentIMin = 80;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(255.0)]
			public double CurrentIMax             
			{
				get { return _currentIMax; }        
				set { _currentIMax = value; OnChanged(); }        
			}
			private double _currentIMax = 255;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.1)]
			public double CurrentD
			{
				get { return _currentD; }        
				set { _currentD = value; OnChanged(); }        
			}
			private double _currentD = 0.1;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(-255.0)]
			public double CurrentDMin             
			{
				get { return _currentDMin; }        
				set { _currentDMin = value; OnChanged(); }        
			}
			private double _currentDMin = -255;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(255.0)]
			public double CurrentDMax             
			{
				get { return _currentDMax; }        
				set { _currentDMax = value; OnChanged(); }        
			}
			private double _currentDMax = 255;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int CurrentMin
			{
				get { return _currentMin; }        
				set { _currentMin = value; OnChanged(); }        
			}
			private int _currentMin = 0;

			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterInt))]
			[Default(255)]
			public int CurrentMax
			{
				get { return _currentMax; }        
				set { _currentMax = value; OnChanged(); }        
			}
			private int _currentMax = 255;

			/// <summary>
			/// The three Browsable(false) properties are hidden from the grid, and their setters
			/// don't raise OnChanged.
			/// </summary>
			[Browsable(false)]
			[Default(1.0)]
			public double HeaterFactorI
			{
				get { return _heaterFactorI; }
				set { _heaterFactorI = value; }
			}
			private double _heaterFactorI = 1;

			[Browsable(false)]
			[Default(0.05)]
			public double HeaterThresholdIK
			{
				get { return _heaterThresholdIK; }
				set { _heaterThresholdIK = value; }
			}
			private double _heaterThresholdIK = 0.05;

			[Browsable(false)]
			[Default(15.0)]
			public double HeaterThresholdIB
			{
				get { return _heaterThresholdIB; }
				set { _heaterThresholdIB = value; }
			}
			private double _heaterThresholdIB = 15;

			[Category("Misc")]
			[TypeConverter(typeof(ConverterBoolWav))]
			[Default(true)]
			public bool BeepWav             
			{
				get { return _beepWav; }        
				set { _beepWav = value; OnChanged(); }        
			}
			private bool _beepWav = true;

			/// <summary>
			/// After OnChanged it asks Devices.Current to refresh units, so it acts on the current
			/// device even when this Config isn't that device's.
			/// </summary>
			[Category("Units")]
			[TypeConverter(typeof(ConverterEnumH))]
			[Default(UnitHEnum.H)]
			public UnitHEnum UnitH
			{
				get { return _unitH; }
				set 
				{ 
					_unitH = value;
					OnChanged(); 
					Devices.Current.ChangeUnits();
				}
			}
			private UnitHEnum _unitH = UnitHEnum.H;

			/// <summary>
			/// Overrides two base defaults; CreateProfile assigns the same two values again
			/// explicitly.
			/// </summary>
			public Config()
			{
				SetDefault("NormalFlow", 2.4);
				SetDefault("BaseLineOldDeviation", 5);
			}
		}
	}
}
