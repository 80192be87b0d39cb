/*
 * Drives an ONH2000 analyser and keeps its results: two configuration sets, one for hydrogen and
 * one for nitrogen, are chosen by a digital input read on every Com event. Com_ComEvent watches
 * gas pressure, water flow and overheating, runs gas saving, and drives a furnace purge limit and
 * a pulsed output. AnalysisStart is the blocking run: flow check, an optional gas calibration, a
 * baseline wait, then a staged outgas, purge, load, stabilise and sample-drop sequence, and
 * finally integration of the channels into a BLOB. DataInit, UpdateRow and the report and LIMS
 * methods turn each stored BLOB into table rows, report items and export values, and they use the
 * same column names.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using static Pelbenor.Common;

namespace Pelbenor
{
	/// <summary>
	/// Init must run before the other members, because it subscribes the Com and Hook handlers and
	/// loads both configurations. _switchH then selects which configuration GetConfig,
	/// AnalysisStart and the per-event checks use.
	/// </summary>
	public class ONH2000 : DeviceBase
	{
		/// <summary>
		/// Settings for the hydrogen mode, stored in config.xml. It has the same members as
		/// ConfigN; the two differ only in the DeviceIRTMax default and in the extra defaults set
		/// by this constructor.
		/// </summary>
		public class ConfigH : ConfigBase, ITCCell, ITCFurnace, IGasCalibration, IDevice
		{
			/// <summary>
			/// Read after integration: the sample-drop output is pulsed again only if this is on
			/// and the run reached the sample-drop stage.
			/// </summary>
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(false)]
			public bool SampleDropAfter
			{
				get { return _sampleDropAfter; }
				set
				{
					_sampleDropAfter = value;
					OnChanged();
				}
			}

			/// <summary>
			/// During the sample-drop stage a value above zero adds a shake pulse that fires
			/// SampleShake*2 ticks after the first four ticks; zero skips the pulse.
			/// </summary>
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(3)]
			public int SampleShake
			{
				get { return _sampleShake; }
				set
				{
					_sampleShake = value;
					OnChanged();
				}
			}

			/// <summary>
			/// After a run, waits this many seconds in 500 ms steps, and a stop request can cut the
			/// wait short.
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
					// Clamps to 0..180 before OnChanged fires, so 200 is stored as 180 and -5 as
					// 0.
					if (_analysisPostwaiting<0)
						_analysisPostwaiting = 0;
					if (_analysisPostwaiting > 180)
						_analysisPostwaiting = 180;
					OnChanged();
				}
			}

			/// <summary>
			/// The Admin attribute marks it as an admin-level setting; the value is stored and
			/// raises OnChanged like the other properties.
			/// </summary>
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
			[Default(65.0)]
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
			[Default(15.0)]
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


			/// <summary>
			/// Browsable(false) keeps these members out of the property grid. AnalysisStart reads
			/// them through the ITCCell and ITCFurnace interfaces, and each time is counted as two
			/// loop ticks per unit.
			/// </summary>
			[Browsable(false)]
			[Default(30)]
			public int TimeOutgas
			{
				get { return _timeOutgas; }
				set
				{
					_timeOutgas = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(4.0)]
			public double PowerOutgas
			{
				get { return _powerOutgas; }
				set
				{
					_powerOutgas = value;
					OnChanged();
				}
			}

			/// <summary>
			/// When set, furnace power stays on from the end of outgassing through integration
			/// instead of being dropped for purging and raised again at stage 8.
			/// </summary>
			[Browsable(false)]
			[Default(false)]
			public bool ContinousPower
			{
				get { return _continousPower; }
				set
				{
					_continousPower = value;
					OnChanged();
				}
			}

			/// <summary>
			/// When set, the run waits for a manual furnace load, seen as output 0x8000 going off
			/// and then on again, instead of using the automatic sample drop.
			/// </summary>
			[Browsable(false)]
			[Default(false)]
			public bool ManualLoad
			{
				get { return _manualLoad; }
				set
				{
					_manualLoad = value;
					OnChanged();
				}
			}

			/// <summary>
			/// The power ramp levels for integration. AnalysisStart copies this array at the start
			/// of a run and turns it into a per-tick power profile.
			/// </summary>
			[Browsable(false)]
			public TCLevelClass[] TCLevel
			{
				get { return _TCLevel; }
				set
				{
					_TCLevel = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(10)]
			public int TimePurge
			{
				get { return _timePurge; }
				set
				{
					_timePurge = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(20)]
			public int TimeStability
			{
				get { return _timeStability; }
				set
				{
					_timeStability = value;
					OnChanged();
				}
			}

			/// <summary>
			/// Integration starts after the smaller of the IR and TC delays. Until its own delay
			/// has passed, each channel group records its baseline average in place of the reading.
			/// </summary>
			[Browsable(false)]
			[Default(0)]
			public int IntegrationDelayIR
			{
				get { return _integrationDelayIR; }
				set
				{
					_integrationDelayIR = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(0)]
			public int IntegrationDelayTC
			{
				get { return _integrationDelayTC; }
				set
				{
					_integrationDelayTC = value;
					OnChanged();
				}
			}

			/// <summary>
			/// Gas calibration times in seconds. Each one is waited out as GasT*2 sleeps of 500 ms,
			/// so 5 gives 10 sleeps.
			/// </summary>
			[Category("Valves")]
			[TypeConverter(typeof (ConverterIntTime))]
			[Admin]
			[Default(5)]
			public int GasT1
			{
				get { return _gasT1; }
				set
				{
					_gasT1 = value;
					OnChanged();
				}
			}

			[Category("Valves")]
			[TypeConverter(typeof (ConverterIntTime))]
			[Admin]
			[Default(3)]
			public int GasT2
			{
				get { return _gasT2; }
				set
				{
					_gasT2 = value;
					OnChanged();
				}
			}

			/// <summary>
			/// The field initialisers repeat the Default attribute values, so a fresh instance
			/// already holds the defaults before any deserialisation.
			/// </summary>
			private bool _sampleDropAfter = false;
			private int _sampleShake = 3;
			private int _analysisPostwaiting = 0;
			private double _deviceIRTMin = 45.0;
			private double _deviceIRTMax = 65.0;
			private double _deviceNormalFlow = 15.0;
			private double _devicePumpValveK = 5.4545;
			private double _devicePumpValveB = 0.0;
			private double _devicePumpValveMin = 6.0;
			private double _devicePumpValveMax = 18.0;
			private int _timeOutgas = 30;
			private double _powerOutgas = 4.0;
			private bool _continousPower = false;
			private bool _manualLoad = false;
			/// <summary>
			/// One ramp level by default. The power profile is built from every entry, so this
			/// single level defines the whole power curve.
			/// </summary>
			private TCLevelClass[] _TCLevel = new[] { new TCLevelClass(30, 3.0, 3.0) };
			private int _timePurge = 10;
			private int _timeStability = 20;
			private int _integrationDelayIR = 0;
			private int _integrationDelayTC = 0;
			private int _gasT1 = 5;
			private int _gasT2 = 3;

			/// <summary>
			/// Sets defaults for members inherited from ConfigBase; ConfigN has no such
			/// constructor, so CreateProfile sets TimeMin, TimeMax and BaseLineOldDeviation on both
			/// sets explicitly.
			/// </summary>
			public ConfigH()
			{
				// additional channels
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
				// The baseline deviation default is changed only for profiles that enable the
				// NewIR or NewTC option.
				if (Profile.Instance.NewIR || Profile.Instance.NewTC)
					SetDefault("BaseLineOldDeviation", 5);
			}
		}

		/// <summary>
		/// Settings for the nitrogen mode, stored in config2.xml. It is chosen when digital input
		/// 0x0010 is high.
		/// </summary>
		public class ConfigN : ConfigBase, ITCCell, ITCFurnace, IGasCalibration, IDevice
		{
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(false)]
			public bool SampleDropAfter
			{
				get { return _sampleDropAfter; }
				set
				{
					_sampleDropAfter = value;
					OnChanged();
				}
			}

			[Category("Analysis")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(3)]
			public int SampleShake
			{
				get { return _sampleShake; }
				set
				{
					_sampleShake = value;
					OnChanged();
				}
			}

			[Category("Analysis")]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(0)]
			public int AnalysisPostwaiting
			{
				get { return _analysisPostwaiting; }
				set
				{
					_analysisPostwaiting = value;
					if (_analysisPostwaiting < 0)
						_analysisPostwaiting = 0;
					if (_analysisPostwaiting > 180)
						_analysisPostwaiting = 180;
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

			/// <summary>
			/// The only default that differs from ConfigH, which uses 65.0.
			/// </summary>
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
			[Default(15.0)]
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


			[Browsable(false)]
			[Default(30)]
			public int TimeOutgas
			{
				get { return _timeOutgas; }
				set
				{
					_timeOutgas = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(4.0)]
			public double PowerOutgas
			{
				get { return _powerOutgas; }
				set
				{
					_powerOutgas = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(false)]
			public bool ContinousPower
			{
				get { return _continousPower; }
				set
				{
					_continousPower = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(false)]
			public bool ManualLoad
			{
				get { return _manualLoad; }
				set
				{
					_manualLoad = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			public TCLevelClass[] TCLevel
			{
				get { return _TCLevel; }
				set
				{
					_TCLevel = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(10)]
			public int TimePurge
			{
				get { return _timePurge; }
				set
				{
					_timePurge = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(20)]
			public int TimeStability
			{
				get { return _timeStability; }
				set
				{
					_timeStability = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(0)]
			public int IntegrationDelayIR
			{
				get { return _integrationDelayIR; }
				set
				{
					_integrationDelayIR = value;
					OnChanged();
				}
			}

			[Browsable(false)]
			[Default(0)]
			public int IntegrationDelayTC
			{
				get { return _integrationDelayTC; }
				set
				{
					_integrationDelayTC = value;
					OnChanged();
				}
			}
		
			[Category("Valves")]
			[TypeConverter(typeof (ConverterIntTime))]
			[Admin]
			[Default(5)]
			public int GasT1
			{
				get { return _gasT1; }
				set
				{
					_gasT1 = value;
					OnChanged();
				}
			}

			[Category("Valves")]
			[TypeConverter(typeof (ConverterIntTime))]
			[Admin]
			[Default(3)]
			public int GasT2
			{
				get { return _gasT2; }
				set
				{
					_gasT2 = value;
					OnChanged();
				}
			}

			private bool _sampleDropAfter = false;
			private int _sampleShake = 3;
			private int _analysisPostwaiting = 0;
			private double _deviceIRTMin = 45.0;
			private double _deviceIRTMax = 60.0;
			private double _deviceNormalFlow = 15.0;
			private double _devicePumpValveK = 5.4545;
			private double _devicePumpValveB = 0.0;
			private double _devicePumpValveMin = 6.0;
			private double _devicePumpValveMax = 18.0;
			private int _timeOutgas = 30;
			private double _powerOutgas = 4.0;
			private bool _continousPower = false;
			private bool _manualLoad = false;
			private TCLevelClass[] _TCLevel = new[] { new TCLevelClass(30, 3.0, 3.0) };
			private int _timePurge = 10;
			private int _timeStability = 20;
			private int _integrationDelayIR = 0;
			private int _integrationDelayTC = 0;
			private int _gasT1 = 5;
			private int _gasT2 = 3;
		}

		/// <summary>
		/// A run record serialised into the "blob" column. It adds a flag saying which mode
		/// produced the TC result.
		/// </summary>
		[Serializable]
		public class BLOB : BLOBBase
		{
			/// <summary>
			/// Copied from _switchH when a run starts. UpdateRow, CurrentChanged and LimsExport use
			/// it to file the TC result as hydrogen or as nitrogen.
			/// </summary>
			public bool ResultForH = true;
		}

		/// <summary>
		/// File name for the nitrogen configuration; the hydrogen one uses config.xml in the same
		/// profile folder.
		/// </summary>
		private const string Config2Name = "config2.xml";
		private ConfigH _configH;
		private ConfigN _configN;

		/// <summary>
		/// Starts true, so the first Com event that sees carrier gas pressure switches the gas
		/// outputs 0x002c on once. It stays false until pressure is lost again.
		/// </summary>
		private bool _noPressure = true;
		/// <summary>
		/// True while digital input 0x0010 is low; it selects ConfigH over ConfigN and is stamped
		/// into each run's BLOB.
		/// </summary>
		private bool _switchH = true;
		/// <summary>
		/// Counts Com events with gas output 0x0020 on while idle. EnableFlow resets it, and so
		/// does the start of the integration loop.
		/// </summary>
		private int _flowTime;
		/// <summary>
		/// Free-running event counter used to space the 0x0010 pulses while output 0x0002 is on.
		/// </summary>
		private int _triggerTime;
		/// <summary>
		/// Counts events while outputs 0x8000 and 0x0040 are both on; analysis stages 1 and 2 keep
		/// resetting it so the purge limit cannot drop 0x0040 during them.
		/// </summary>
		private int _furnacePurge;

		/// <summary>
		/// Runs on the UI thread after the mode switch changes and at the end of Init. It refreshes
		/// configuration listings, restores gas flow and redraws units for the newly selected set.
		/// </summary>
		void ChangeFurnaceType()
		{
			ConfigBase.Enumerate(false);
			ConfigBase.OnChanged();
			EnableFlow();
			Units.DisplayUnits();
		}

		/// <summary>
		/// The new modifier hides the base handler, so Init subscribes this version, which finishes
		/// by calling the base one. In this class's calls, SendDigitalOutputs takes a mask of bits
		/// to switch on first and a mask of bits to switch off second.
		/// </summary>
		new void Com_ComEvent()
		{
			// A low input bit means hydrogen mode. The configuration is switched only on a change,
			// so a steady input triggers no work.
			bool switchH = (Com.DigitalInputs & 0x0010) == 0;

			if (switchH!=_switchH)
			{
				_switchH = switchH;
				// Com events may arrive off the UI thread. The refresh is then queued with
				// BeginInvoke, so this handler does not wait for the UI.
				if (FormMain.Instance.InvokeRequired)
					FormMain.Instance.BeginInvoke(new MethodInvoker(() => ChangeFurnaceType()));
				else
					ChangeFurnaceType();
			}

			// gas saving
			if (!Analysis.IsRunning)
			if (GetConfig().TimeFlow>0)
			{
				// Gas saving applies only when no analysis is running and TimeFlow is positive;
				// once the flow output has stayed on longer than TimeFlow*2 events, outputs 0x0024
				// are switched off.
				if ((Com.DigitalOutputs & 0x0020) != 0)
				{
					_flowTime++;
					// With TimeFlow 60, the 121st consecutive event with 0x0020 on reports gas
					// saving, drops 0x0020 and 0x0004, and restarts the count.
					if (_flowTime > GetConfig().TimeFlow * 2)
					{
						ChildStatus.AddStatus(Msg.Status.GasSaving, true);
						Com.SendDigitalOutputs(0, 0x0024);
						_flowTime = 0;
					}
				}
				else
					_flowTime = 0;
			}

			// 1. Power with sample drop
			// 2. Power is off && Sample drop
			if ((Com.DigitalOutputs & 0x8000) != 0 && (Com.DigitalOutputs & 0x0040) != 0)
			{
				// Post-increment compares the old count, so with a purge time of 10 the output
				// 0x0040 is dropped on the 22nd consecutive event, when the old value 21 first
				// exceeds 20.
				if (_furnacePurge++ > Profile.Instance.HiddenFurnaceTcPurgeTime * 2)
					Com.SendDigitalOutputs(0, 0x0040);
			}
			else
				_furnacePurge = 0;

			// No gas
			if ((Com.DigitalInputs & 0x0001) != 0)
			{
				ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
				
				// The gas outputs are switched off only if any of them is still on, which avoids
				// resending the command on every event while pressure stays low.
				if ((Com.DigitalOutputs & 0x002c) != 0)
					Com.SendDigitalOutputs(0, 0x002c);

				_noPressure = true;
			}
			else
			{
				ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
				// Gas is restored only on the transition back to pressure; later events leave the
				// outputs alone, so gas saving and manual changes are not overridden.
				if (_noPressure)
				{
					Com.SendDigitalOutputs(0x002c, 0);
					_noPressure = false;
				}
			}

			// no flow
			if ((Com.DigitalInputs & 0x0002) != 0)
			{
				ChildStatus.AddStatus(Msg.Status.Error.WaterFlow, true);
				// Loss of water flow and overheating both switch off output 0x0002, the output
				// that the analysis raises for furnace power.
				Com.SendDigitalOutputs(0, 0x0002);
			}
			else
				ChildStatus.DeleteStatus(Msg.Status.Error.WaterFlow);

			// overheating
			if ((Com.DigitalInputs & 0x0004) != 0)
			{
				ChildStatus.AddStatus(Msg.Status.Error.Overheating, true);
				Com.SendDigitalOutputs(0, 0x0002);
			}
			else
				ChildStatus.DeleteStatus(Msg.Status.Error.Overheating);

			// While 0x0002 is on, this makes a pulse. When 0x0010 is seen on, it is dropped and
			// the counter restarts; after more than 20 further events it is raised again. Because
			// the counter keeps running while 0x0002 is off, the first pulse comes at once if more
			// than 20 events have passed.
			_triggerTime++;
			if ((Com.DigitalOutputs & 0x0002) != 0)
			{
				if ((Com.DigitalOutputs & 0x0010) != 0)
				{
					Com.SendDigitalOutputs(0, 0x0010);
					_triggerTime = 0;
				}
				else
				{
					if (_triggerTime > 20)
						Com.SendDigitalOutputs(0x0010, 0);
				}
			}

			// The base handler runs after all of the checks above have sent their output changes.
			base.Com_ComEvent();
		}

		/// <summary>
		/// Also bound to Hook.Event. When idle and online, it clears the gas-saving state and
		/// switches the gas outputs back on, but only if pressure is present and output 0x0020 is
		/// off.
		/// </summary>
		void EnableFlow()
		{
			if ((!Analysis.IsRunning) && (!App.IsOfflineMode))
			{
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				_flowTime = 0;
				if (!_noPressure)
				if ((Com.DigitalOutputs & 0x0020) == 0)
					Com.SendDigitalOutputs(0x002c, 0);
			}
		}

		/// <summary>
		/// Rebuilds the display columns of a results row from its stored BLOB. It writes the same
		/// column names that DataInit creates, including "o" only when an O channel exists.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof (BLOB));
			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Ticks are counted two per unit, so integer division turns 121 ticks into 60.
			row["time"] = blob.Ticks/2;
			row["application"] = blob.Application;
			double[][] data = Common.DecodeForCalculation(blob.Data);

			// channels
			if (Channel.Instance.IsElement ('O'))
				row["o"] = Common.GetResult('O', blob, false);

			// The TC result goes to the column of the mode it was measured in. The other column
			// gets 1001, which lies at or above the 1000 limit that GetReportItem and
			// CurrentChanged treat as "no value".
			if (blob.ResultForH)
			{
				row["n"] = 1001;
				row["h"] = Common.GetResult('T', blob, false);
			}
			else
			{
				row["n"] = Common.GetResult('T', blob, false);
				row["h"] = 1001;
			}

			for (int i = 0; i < Channel.Instance.Count; i++)
				if (blob.Channels[i])
				{
					row[Extension.AddIndex("channel", i)] = blob.Results[i];
					row[Extension.AddIndex("area", i)] = Factor.CalculateResult(data[i], blob.Factors[i].Linearity);
				}
				else
				{
					row[Extension.AddIndex("channel", i)] = double.NaN;
					row[Extension.AddIndex("area", i)] = double.NaN;
				}

			// The mode letter is prefixed so that H and N runs can be told apart in the channel
			// list.
			row["channels"] = (blob.ResultForH ? "H " : "N ") + Common.DecodeChannels(blob.Channels);
		}

		/// <summary>
		/// Looks the run up by its primary key and deserialises it. A missing row makes the indexer
		/// throw; that exception, like any other, is logged and turned into a null return, which
		/// callers receive.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id)
		{
			try
			{
				return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			}
			catch (Exception e)
			{
				App.DumpError(e, "Can't ONH2000.GetBLOB for id = " + id);
			}
			return null;
		}

		/// <summary>
		/// Fails if either configuration file fails the check. When online, it also sets up the
		/// device for TC, checks cell mode and EEPROM, and writes -5.0 to DAC channel 3, the level
		/// every power-off path in this class uses.
		/// </summary>
		public override bool StartupTest()
		{
			if (!Common.CheckConfigFiles(typeof(ConfigH), typeof(ConfigN), Config2Name))
				return false;

			if (!App.IsOfflineMode)
			{
				Com.DeviceTC = true;
				if (!Common.StartupCheckCellMode(false))
					return false;

				Common.StartupCheckEeprom(0);
				Com.SendSetDac(new[] { 0.0, 0.0, 0.0, -5.0 });
			}

			return true;
		}

		/// <summary>
		/// Creates the MDI child windows (some only for users above CommonUser) and hooks events.
		/// It loads both configurations, runs base.Init, and then applies the current mode.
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
			ChildState.ShowItems(ChildState.Item.H500, ChildState.Item.None);
			if (Channel.Instance.IsElement('O'))
				ChildState.ShowItems(ChildState.Item.IRTV, ChildState.Item.None);
			new ChildBaseLineOld { MdiParent = parent };
			new ChildConfig { MdiParent = parent };
			new ChildGraph(10, false) { MdiParent = parent };
			new ChildAnalysis { MdiParent = parent };
			ChildAnalysis.ShowItems (ChildAnalysis.Item.OH900, ChildAnalysis.Item.None);
			new ChildDataBase { MdiParent = parent };
			new ChildStatus { MdiParent = parent };
			new ChildReport { MdiParent = parent };
			new ChildLoader(false) { MdiParent = parent };
			new ChildPower { MdiParent = parent };
			new ChildCalibrate { MdiParent = parent };

			// Events can fire before the configurations below are loaded. GetConfig covers that
			// case by creating default sets, which the deserialised ones then replace.
			Com.ComEvent += Com_ComEvent;
			Hook.Event += EnableFlow;
			EnableFlow();

			// Each mode loads from its own file. Deinit writes back to the same two paths.
			_configH = (ConfigH)ConfigBase.Deserialize(Path.Combine(Profile.Instance.FullPath, "config.xml"), typeof(ConfigH));
			_configN = (ConfigN)ConfigBase.Deserialize(Path.Combine(Profile.Instance.FullPath, Config2Name), typeof(ConfigN));
			ConfigBase.OnChanged();
			base.Init(parent, false);
			// Runs last so the flow state and units reflect the configuration that was just loaded
			// and the current switch position.
			ChangeFurnaceType();
		}

		/// <summary>
		/// Saves both configuration sets whatever the current mode, so changes to the inactive set
		/// are kept too.
		/// </summary>
		public override void Deinit()
		{
			_configH.Serialize(Path.Combine(Profile.Instance.FullPath, "config.xml"));
			_configN.Serialize(Path.Combine(Profile.Instance.FullPath, Config2Name));
		}

		/// <summary>
		/// Builds fresh configuration sets with per-element linearity values for O and T channels
		/// and the shared time limits. It then writes them through Deinit and resets the graph
		/// colours.
		/// </summary>
		public override void CreateProfile()
		{
			_configH = new ConfigH();
			_configN = new ConfigN();

			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				if (Channel.Instance.Channels[i] == 'O')
				{
					_configH.Factors[i].Linearity = 5;
					_configN.Factors[i].Linearity = 5;
				}
				if (Channel.Instance.Channels[i] == 'T')
				{
					_configH.Factors[i].Linearity = 9999999;
					_configN.Factors[i].Linearity = 9999999;
				}
			}
			_configH.TimeMin = 30;
			_configN.TimeMin = 30;
			_configH.TimeMax = 60;
			_configN.TimeMax = 60;

			if (Profile.Instance.NewIR || Profile.Instance.NewTC)
			{
				_configN.BaseLineOldDeviation = 5;
				_configH.BaseLineOldDeviation = 5;
			}

			// Deinit is reused here purely to write both new configurations to the profile folder.
			Deinit();
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		/// <summary>
		/// Creates a default set for either mode if it has not been loaded yet, then returns the
		/// one that the last Com event's switch reading selected.
		/// </summary>
		public override ConfigBase GetConfig()
		{
			if (_configH == null)
				_configH = new ConfigH();
			if (_configN == null)
				_configN = new ConfigN();
			return _switchH ? (ConfigBase)_configH : _configN;
		}

		/// <summary>
		/// Routes the set by its runtime type. Anything that is not a ConfigH is cast to ConfigN,
		/// and that cast throws for any other type.
		/// </summary>
		public override void SetConfig(ConfigBase config)
		{
			if (config as ConfigH != null)
				_configH = (ConfigH)config;
			else
				_configN = (ConfigN)config;
			base.SetConfig(config);
		}

		/// <summary>
		/// Blocking run. Returns false only if stopped while waiting for flow, during gas
		/// calibration or before the baseline is stable; a stop or interrupt inside the stage loop
		/// still reaches the end and returns true. A sample weight of -1 marks a gas-calibration
		/// (blank) run, which skips furnace power throughout.
		/// </summary>
		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			using (ComWait wait = new ComWait())
			{
				// load config
				ConfigBase config = _switchH ? (ConfigBase)_configH : _configN;
				// The mode is fixed for the whole run. A switch change during analysis changes
				// GetConfig but not this local configuration or b.ResultForH.
				ITCCell cell = (config as ITCCell);
				// The array is copied, so replacing the configuration's TCLevel mid-run does not
				// change this run's profile. The level objects themselves are shared.
				TCLevelClass[] levels = (TCLevelClass[])(config as ITCCell).TCLevel.Clone();

				if (Furnace.IsOpened(false))
					Furnace.Use(false, false);

				// Shows the flow error until the state window reports flow OK, polling once per
				// wait.
				ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
				while (!ChildState.IsFlowOk)
				{
					wait.Wait();
					if (Analysis.IsStop)
						return false;
				}


				// Gas calibration: outputs 0x1800 are held for GasT1 seconds, then 0x1000 is
				// dropped and 0x0800 is held for GasT2 seconds. A stop in either phase switches
				// off the bits that are still on.
				if (sampleWeight == -1)
				{
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
					Com.SendDigitalOutputs(0x1800, 0);
					for (int i = 0; i < (config as IGasCalibration).GasT1 * 2; i++)
					{
						Thread.Sleep(500);
						if (Analysis.IsStop)
						{
							Com.SendDigitalOutputs(0, 0x1800);
							return false;
						}
					}

					ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
					Com.SendDigitalOutputs(0, 0x1000);
					for (int i = 0; i < (config as IGasCalibration).GasT2 * 2; i++)
					{
						Thread.Sleep(500);
						if (Analysis.IsStop)
						{
							Com.SendDigitalOutputs(0, 0x0800);
							return false;
						}
					}
					Com.SendDigitalOutputs(0, 0x0800);
					Thread.Sleep(500);
				}

				// Output 0x0200 is dropped before the baseline wait. Stage 2 may raise it again,
				// and the cleanup after integration drops it.
				Com.SendDigitalOutputs (0, 0x0200);

				ChildStatus.SetStatus(Msg.Status.Baseline, false);
				while (!ChildBaseLineOld.IsStable)
				{
					wait.Wait();
					if (Analysis.IsStop)
						return false;
				}

				// Halting the baseline window keeps the averages taken below steady until stage 8
				// releases and stops it.
				ChildBaseLineOld.Halted = true;

				ArrayList[] data = new ArrayList[Channel.Instance.Count];

				// TimeMinArray[i]*2 is only an initial capacity; the lists keep growing for as
				// long as integration runs.
				for (int i = 0; i < Channel.Instance.Count; i++)
					data[i] = new ArrayList (config.TimeMinArray[i] * 2);

				BLOB b = new BLOB();
				b.ResultForH = _switchH;
				b.SampleID = sampleId;
				b.SampleWeight = sampleWeight;
				b.TimeMax = config.TimeMax;
				b.Ticks = 0;
				b.Application = config.Name;
				b.Pressure = ChildState.AtmosphericPressure;

				// Сохраняем средние значения базовой линии
				for (int i = 0; i < Channel.Instance.Count; i++)
					b.Averages[i] = ChildBaseLineOld.Average(i);

				if (Channel.Instance.IsChannel(0) && config.Channel1)
					b.Channels[0] = true;
				if (Channel.Instance.IsChannel(1) && config.Channel2)
					b.Channels[1] = true;
				if (Channel.Instance.IsChannel(2) && config.Channel3)
					b.Channels[2] = true;
				if (Channel.Instance.IsChannel(3) && config.Channel4)
					b.Channels[3] = true;
				// The factors are cloned, so later calibration changes to the configuration do not
				// change the factors stored with this run.
				b.Comporator = config.ComporatorArray;

				for (int i = 0; i < Channel.Instance.Count; i++)
					b.Factors[i] = (Factor) config.Factors[i].Clone();

				Comparator comparator = new Comparator(config);

				//time flow
				_flowTime = 0;

				// Stages run in order 0 to 9, except that automatic load jumps from 2 to 6 and
				// manual load from 6 to 8. Each stage that sets time to 0 sees 1 on its next tick,
				// because time is incremented at the bottom of the loop.
				int stage = 0;
				double[] powerProfile = null;
				bool shakeFlag = false;
				for (int time = 0; ; )
				{
					// A timeout is only logged; that tick is processed as usual.
					if (!wait.Wait())
						App.DumpError(null, "Analysis error - timeout");

					// Any of input bits 0x0001, 0x0002 or 0x0004 (gas pressure, water flow,
					// overheating) interrupts the run, and the stop check below then leaves the
					// loop.
					if (!(((Com.DigitalInputs & 0x0001) == 0) && ((Com.DigitalInputs & 0x0002) == 0)) || ((Com.DigitalInputs & 0x0004) != 0))
					{
						ChildStatus.SetStatus(Msg.Status.Error.Terminated, true);
						Analysis.Interrupt();
					}

					if (Analysis.IsStop)
						break;

					bool breakFlag = false;
					// The stage time is shown in whole units as time/2; stage 9 puts the furnace
					// power line in front of it.
					string infoString = string.Format("{0}: {1}\n", Msg.Status.Info.StageTime, time / 2);

					switch (stage)
					{
						// Outgassing. For a real sample, if DAC 3 is still above -4 it is first
						// dropped to -5 for 2 s. Power output 0x0002 is then raised with 0x0040
						// and the outgas power is applied 500 ms later; a blank run raises only
						// 0x0040.
						case 0:
							ChildStatus.SetStatus(Msg.Status.Outgassing, false);
							stage++;
							time = 0;
							if (Com.Dac[3] > -4 && sampleWeight != -1)
							{
								Com.SendSetDac(new[] {Com.Dac[0], Com.Dac[1], Com.Dac[2], -5.0});
								Thread.Sleep(2000);
							}
							if (sampleWeight != -1)
								Com.SendDigitalOutputs(0x0042, 0x0010);
							else
								Com.SendDigitalOutputs(0x0040, 0x0010);
							Thread.Sleep(500);
							if (sampleWeight != -1)
								Com.SendSetDac(new[] {Com.Dac[0], Com.Dac[1], Com.Dac[2], cell.PowerOutgas});
							break;

						case 1:
							// Resetting the purge counter on every tick stops Com_ComEvent from
							// dropping 0x0040 while outgassing and purging.
							_furnacePurge = 0;
							if (time >= cell.TimeOutgas * 2)
							{
								ChildStatus.SetStatus(Msg.Status.Purging, false);
								stage++;
								time = 0;
								// The else belongs to the inner if. For a real sample, power is
								// either dropped for purging or, in continuous mode, moved
								// straight to the first ramp level's Power1.
								if (sampleWeight != -1)
								if (!cell.ContinousPower)
								{
									Com.SendDigitalOutputs(0, 0x0002);
									Com.SendSetDac(new[] { Com.Dac[0], Com.Dac[1], Com.Dac[2], -5.0 });
								}
								else
									Com.SendSetDac(new[] {Com.Dac[0], Com.Dac[1], Com.Dac[2], levels[0].Power1});
								}
							break;

						case 2:
							_furnacePurge = 0;
							// At the end of purging, 0x0040 is dropped. Manual load enables the
							// furnace control and goes to stage 3; automatic load jumps to
							// stabilising in stage 6.
							if (time >= cell.TimePurge * 2)
							{
								// подготовка к заброске пробы
								Com.SendDigitalOutputs(0, 0x0040);

								if (cell.ManualLoad)
								{
									ChildStatus.SetStatus(Msg.Status.ManualLoad, false);
									ChildAnalysis.FurnaceEnable(true);
									stage++;
									time = 0;
								}
								else
								{
									// no sample drop now
									ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
									time = 0;
									stage = 6;
								}

								// Output 0x0200 is raised only while input 0x0200 is low.
								if ((Com.DigitalInputs & 0x0200) == 0)
									Com.SendDigitalOutputs(0x0200, 0);
							}
							break;

						// Stages 3 and 4 wait for output 0x8000 to go off and then on again, which
						// marks a manual load. Stage 5 then purges for TimePurge*2 ticks before
						// stabilising.
						case 3:
							if ((Com.DigitalOutputs & 0x8000)==0)
								stage++;
							break;

						case 4:
							if ((Com.DigitalOutputs & 0x8000) != 0)
							{
								ChildAnalysis.FurnaceEnable(false);
								time = 0;
								stage++;
							}
							break;

						case 5:
							if (time > cell.TimePurge * 2)
							{
								time = 0;
								stage++;
								ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
							}
							break;
						
						// After TimeStability*2 ticks, automatic load raises sample-drop output
						// 0x0080 and goes to stage 7. Manual load skips the drop and goes straight
						// to integration setup.
						case 6:
							if (time >= cell.TimeStability * 2)
							{
								if (!cell.ManualLoad)
								{
									ChildStatus.SetStatus(Msg.Status.SampleDrop, false);
									stage++;
									time = 0;
									Com.SendDigitalOutputs(0x0080, 0);
								}
								else
									stage = 8;
							}

							// avoid old sample deposit in the opened furnace
							if (time == cell.TimeStability*2-1)
								Com.SendDigitalOutputs(0, 0x0100);
							// With TimeStability 20, 0x0100 is raised at tick 36, dropped at 37,
							// raised at 38 and dropped at 39. A stability time below 2 leaves some
							// of these ticks negative, so they never occur.
							if (time == cell.TimeStability * 2 - 2)
								Com.SendDigitalOutputs (0x0100, 0);
							if (time == cell.TimeStability * 2 - 3)
								Com.SendDigitalOutputs (0, 0x0100);
							if (time == cell.TimeStability * 2 - 4)
								Com.SendDigitalOutputs (0x0100, 0);
							break;

						// 0x0080 stays on through tick 4. From tick 5 it is held off, and the
						// stage ends at tick 7 without a shake.
						case 7:
							if (time>4)
							{
								shakeFlag = true;
								// With a shake of 3, the stage ends at tick 11, when time first
								// exceeds 4 + 6, with an on pulse lasting HiddenSampleShakePulse
								// milliseconds.
								if ((config as ITCFurnace).SampleShake > 0)
								{
									// pulse of sample shake
									if (time > 4 + (config as ITCFurnace).SampleShake*2)
									{
										Com.SendDigitalOutputs (0x0080, 0);
										Thread.Sleep(Profile.Instance.HiddenSampleShakePulse);
										Com.SendDigitalOutputs(0, 0x0080);
									
										time = 0;
										stage ++;
									}
									else
										Com.SendDigitalOutputs(0, 0x0080);
								}
								else
								{
									if (time > 6)
									{
										time = 0;
										stage++;
									}
									else
										Com.SendDigitalOutputs(0, 0x0080);
								}
							}
							break;

						// Integration setup. A blank run switches from 0x1800 to 0x2000; the
						// baseline window is released; and the ramp is expanded to two entries per
						// unit of each level's Time.
						case 8:
							if (sampleWeight == -1)
							{
								Com.SendDigitalOutputs(0x2000, 0x1800);
								Thread.Sleep(1000);
							}

							ChildBaseLineOld.Halted = false;
							ChildBaseLineOld.Stop();

							ChildStatus.SetStatus(Msg.Status.Analysis, false);
							int seconds = 0;
							foreach (TCLevelClass level in levels)
								seconds += level.Time;
							powerProfile = new double[seconds*2];

							// Each level ramps linearly from Power1 towards Power2. A level of
							// Time 10 with Power1 2.0 and Power2 4.0 gives 20 entries with step
							// 0.1, running 2.0, 2.1 … 3.9, so Power2 itself is never written.
							int k = 0;
							for (int i = 0; i < levels.Length; i++)
							{
								double start = levels[i].Power1;
								double step = (levels[i].Power2 - start)/levels[i].Time/2;
								for (int j = 0; j < levels[i].Time*2; j++)
									powerProfile[k++] = j*step + start;
							}

							// Without continuous power, the furnace output is raised again and
							// entry 0 is applied here. Stage 9 starts at index 1 because time is
							// already 1 there.
							if (!cell.ContinousPower && sampleWeight != -1)
							{
								Com.SendDigitalOutputs (2, 0);
								Thread.Sleep(500);
								Com.SendSetDac(new[] { Com.Dac[0], Com.Dac[1], Com.Dac[2], powerProfile[0] });
							}
							stage ++;
							time = 0;
							break;

						// A real sample follows the ramp one entry per tick; on the first tick
						// past its end, power output 0x0002 is dropped and DAC 3 is set to -5.
						case 9:
							if (sampleWeight != -1)
							if (time < powerProfile.Length)
							{
								//Удержание току нагревателя всей печи
								Com.SendSetDac(new[] { Com.Dac[0], Com.Dac[1], Com.Dac[2], powerProfile[time] });

								infoString = Extension.F("{0}: {1:0.0}\n{2}",
									Msg.Status.Info.FurnacePower,
									Com.Dac[3],
									infoString);
							}
							else
							{
								if (time == powerProfile.Length)
								{
									Com.SendDigitalOutputs(0, 2);
									Com.SendSetDac(new[] {Com.Dac[0], Com.Dac[1], Com.Dac[2], -5.0});
								}
							}

							// Sampling starts after the smaller of the two delays. The channel
							// group with the larger delay then uses its baseline average until its
							// own delay is reached.
							int delay = cell.IntegrationDelayIR>cell.IntegrationDelayTC?cell.IntegrationDelayTC:cell.IntegrationDelayIR;
							
							if (time > delay * 2)
							{
								b.Ticks++;

								for (int i = 0; i < Channel.Instance.Count ; i++)
									if (b.Channels[i] && !comparator.IsStopped[i])
									{
										// With a TC channel of Count - 2, as GetTCChannel in this
										// class returns, the last two channels always read ADC 2
										// and 3. With Count 3, channels 1 and 2 read Adc[2] and
										// Adc[3].
										int index = i;
										if (Devices.Current.GetTCChannel () != -1)
										if (i >= Devices.Current.GetTCChannel ())
											index = i + 2 - Devices.Current.GetTCChannel ();

										// при первом обращении восстанваливаем баз. линии без разложения
										if (b.Ticks == 1)
											b.Averages[i] = Com.Adc[index];

										double valueSignal = Com.Adc[index];
										// The last two channels follow the TC delay and the rest
										// the IR delay. On the tick equal to its delay, a group
										// re-bases its average on the current reading. Only the
										// group with the longer delay can hit that tick, since
										// sampling needs time above the shorter one.
										if (Devices.Current.GetTCChannel () != -1 && i >= Channel.Instance.Count - 2)
										{
											if (time < cell.IntegrationDelayTC*2)
												valueSignal = b.Averages[i];
											if (time == cell.IntegrationDelayTC*2)
												b.Averages[i] = valueSignal;
										}
										else
										{
											if (time < cell.IntegrationDelayIR*2)
												valueSignal = b.Averages[i];
											if (time == cell.IntegrationDelayIR*2)
												b.Averages[i] = valueSignal;
										}

										// Channels below the TC channel are IR: a scaled
										// difference when NewIR is set, otherwise reading minus
										// average. For TC channels the sign depends on mode:
										// reading minus average for nitrogen without NewTC, and
										// average minus reading otherwise. With no TC channel
										// (-1), every channel takes the TC path.
										if (i < Devices.Current.GetTCChannel ())
										{
											if (Profile.Instance.NewIR)
											{
												valueSignal = (b.Averages[i] - valueSignal) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + b.Averages[i]);
											}
											else
												valueSignal = valueSignal - b.Averages[i];
										}
										else
											if (!b.ResultForH && !Profile.Instance.NewTC)
												valueSignal = valueSignal - b.Averages[i];
											else
												valueSignal = b.Averages [i] - valueSignal;

										// b.Data is replaced by a fresh array on each tick, so the
										// graph and the end check always see the full series so
										// far.
										data[i].Add(valueSignal);
										b.Data[i] = (double[])data[i].ToArray(typeof(double));
									}

								ChildGraph.LoadGraph(b.Data, null, b.TimeMax, 10, null);

								// The comparator decides when the run ends. Channels it has
								// stopped are no longer sampled.
								if (comparator.EndCheck(b, config, false))
									breakFlag = true;
							}
							break;
					}

					if (breakFlag)
						break;
					
					ChildStatus.SetInfo(infoString);
					time++;
				}

				ChildStatus.SetInfo(null);

				// Cleanup after the loop, reached by normal end, stop or interrupt: outputs 0x0010
				// and 0x0002 are dropped, DAC 3 goes to -5, and 0x0200 is dropped if input 0x0200
				// is low.
				Com.SendDigitalOutputs(0, 0x0012);
				Com.SendSetDac(new[] {Com.Dac[0], Com.Dac[1], Com.Dac[2], -5.0});

				if ((Com.DigitalInputs & 0x0200) == 0)
					Com.SendDigitalOutputs(0, 0x0200);

				ChildStatus.SetStatus(Msg.Status.SampleDrop, false);

				// shakeFlag is set only once stage 7 has passed its first four ticks, so
				// manual-load runs never repeat the drop. The repeat holds 0x0080 for four 500 ms
				// sleeps, showing stage times 0, 0, 1, 1.
				if ((config as ITCFurnace).SampleDropAfter && shakeFlag)
				{
					Com.SendDigitalOutputs(0x0080, 0);
					for (int i = 0; i < 4; i ++)
					{
						ChildStatus.SetInfo(string.Format("{0}: {1}", Msg.Status.Info.StageTime, i / 2));
						Thread.Sleep(500);
					}
					ChildStatus.SetInfo(null);
					Com.SendDigitalOutputs(0, 0x0080);
				}

				ChildStatus.SetStatus(Msg.Status.Postwaiting, false);
				if ((config as ITCFurnace).AnalysisPostwaiting > 0)
				{
					for (int i = 0; i < (config as ITCFurnace).AnalysisPostwaiting*2; i++)
					{
						ChildStatus.SetInfo(string.Format("{0}: {1}", Msg.Status.Info.StageTime, i/2));
						Thread.Sleep(500);
						if (Analysis.IsStop)
							break;
					}
					ChildStatus.SetInfo(null);
				}

				// A blank run drops 0x2000 and records the configured blank weight times 1000 as
				// its sample weight before the results are computed.
				if (sampleWeight == -1)
				{
					Thread.Sleep(1000);
					Com.SendDigitalOutputs(0, 0x2000);
					b.SampleWeight = config.BlankWeight*1000;
				}

				// Results are computed and stored unless the run was aborted; a plain stop still
				// saves what was integrated.
				if (!Analysis.IsAbort)
				{
					double[][] data2 = Common.DecodeForCalculation(b.Data);
					for (int i = 0; i < Channel.Instance.Count; i++)
						b.Results[i] = b.Factors[i].CalculateResult(data2[i], b.SampleWeight, b.Pressure);
					ResultAdd(b);
					ChildStatus.SetResults(b, new FormatResult(), 'O', 'T', ' ', ' ');
				}
			}
			return true;
		}

		/// <summary>
		/// Defines the results table. The column names here must match those written by UpdateRow
		/// and read by the report and description methods.
		/// </summary>
		public override void DataInit()
		{
			_results = new DataTable();
			DataColumn column = _results.Columns.Add("id", typeof (DateTime));
			column.Caption = Msg.Column.DateTime;
			_results.PrimaryKey = new[] { column };
			column.ExtendedProperties.Add("Formatter", new FormatId());
			
			column = _results.Columns.Add("blob", typeof (Byte[]));
			column.ColumnMapping = MappingType.Hidden;
			
			column = _results.Columns.Add("sample", typeof(string));
			column.Caption = Msg.Column.SampleId;
			column.ExtendedProperties.Add("ColumnAdjustable", null);

			// The "o" column exists only with an O channel. UpdateRow and GetSampleDescription
			// check the same condition before using it.
			if (Channel.Instance.IsElement ('O'))
			{
				column = _results.Columns.Add("o", typeof(double));
				column.Caption = Msg.Column.Oxygen;
				column.ExtendedProperties.Add("ColumnAdjustable", null);
				column.ExtendedProperties.Add("Formatter", new FormatResult());
			}

			column = _results.Columns.Add("n", typeof(double));
			column.Caption = Msg.Column.Nitrogen;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			column.ExtendedProperties.Add("Formatter", new FormatResult());

			column = _results.Columns.Add("h", typeof(double));
			column.Caption = Msg.Column.Hydrogen;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			column.ExtendedProperties.Add("Formatter", new FormatResult());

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

			for (int i=0; i<Channel.Instance.Count; i++)
			{
				column = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
				column.Caption = Extension.AddIndex(Msg.Column.Channel, i);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
				column.ExtendedProperties.Add("Formatter", new FormatResult());
			}

			for (int i = 0; i < Channel.Instance.Count; i++)
			{
				column = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
				column.Caption = Extension.AddIndex(Msg.Column.Area, i);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
			}

			// The sort on "id" is what lets DefaultView.Find look rows up by id in
			// GetSampleDescription and GetReportItem.
			_results.DefaultView.Sort = string.Format("{0} ASC", "id");
		}

		/// <summary>
		/// Loads the graph for the selected runs and returns text lines for the info panel; with
		/// null ids it shows an empty graph at the current TimeMax and returns null.
		/// </summary>
		public override string[] CurrentChanged(DateTime[] ids)
		{
			if (ids != null)
			{
				BLOBBase blob0 = GetBLOB (ids[0]);
				// Each run gets four slots, so run j's channel i is drawn from slot j*4 + i. The
				// graph's time axis takes the largest TimeMax among the runs.
				double[][] data = new double[ids.Length * 4][];
				int maxTime = blob0.TimeMax;

				for (int j = 0; j < ids.Length; j++)
				{
					BLOBBase blob = GetBLOB(ids[j]);
					if (blob.Data != null)
					{
						for (int i = 0; i < blob.Data.Length; i++)
							data[j * 4 + i] = blob.Data[i];
					}

					if (blob.TimeMax > maxTime)
						maxTime = blob.TimeMax;
				}

				ChildGraph.LoadGraph(data, ids, maxTime, 10, null);

				// info
				ArrayList infos = new ArrayList();
				// For users above CommonUser, each channel of the first run lists its index, a
				// star if it was disabled, and the sample count. It then shows the stored result
				// and a result recalculated with the current configuration's factors, both
				// unit-corrected.
				if (App.UserLevel > (int)UserType.CommonUser)
				{
					infos.Add(Lngo.Txt ("Devices.Data.Info.PowerUser"));
					for (int i = 0; i < Channel.Instance.Count; i++)
					{
						string str = string.Format("- {0}: ", i);
						if (!blob0.Channels[i])
							str += "* ";
						if (blob0.Data[i] != null)
							str += string.Format("[{0}]", blob0.Data[i].Length);
						infos.Add(str);

						double value = blob0.Results[i];
						value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), value);
						infos.Add (string.Format("{0} ({1})", FormatResult.Format(value), blob0.Results[i].ToString(App.NumberFormat)));

						value = GetConfig ().Factors[i].CalculateResult (Common.DecodeForCalculation(blob0.Data)[i], blob0.SampleWeight, blob0.Pressure);
						value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), value);
						infos.Add(string.Format("{0} ({1})", FormatResult.Format(value), value.ToString(App.NumberFormat)));
					}
				}

				if (ids != null)
					if (ids.Length > 1)
					{
						ArrayList arrayO = new ArrayList();
						ArrayList arrayN = new ArrayList();
						ArrayList arrayH = new ArrayList();

						// Statistics need at least two runs. Results of 1000 or more, such as the
						// 1001 placeholder, are skipped, and each TC result is counted as H or N
						// by the run's mode flag.
						foreach (DateTime t in ids)
						{
							blob0 = GetBLOB(t);
							double oValue = Common.GetResult ('O', blob0, false);
							if (oValue < 1000)
								arrayO.Add (oValue);

							double nhValue = Common.GetResult ('T', blob0, false);
							if (nhValue < 1000)
							{
								if (((BLOB)blob0).ResultForH)
									arrayH.Add(nhValue);
								else
									arrayN.Add(nhValue);
							}
						}

						double val = App.CalculateAverage((double[])arrayO.ToArray(typeof (double)));
						double dev = App.CalculateDeviation((double[])arrayO.ToArray(typeof (double)));
						// A block is added only when the deviation is a number, with a null entry
						// before it as a separator. The relative deviation is dev*100/val, so a
						// mean of 0.002 with deviation 0.0001 shows 5 %.
						if (!double.IsNaN(dev))
						{
							infos.Add(null);
							infos.Add(Lngo.Txt ("Devices.Data.Info.Oxygen"));
							infos.Add(val.ToString("F5"));
							infos.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev*100/val));
						}

						val = App.CalculateAverage((double[])arrayN.ToArray(typeof (double)));
						dev = App.CalculateDeviation((double[])arrayN.ToArray(typeof (double)));
						if (!double.IsNaN(dev))
						{
							infos.Add(null);
							infos.Add(Lngo.Txt ("Devices.Data.Info.Nitrogen"));
							infos.Add(val.ToString("F5"));
							infos.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev*100/val));
						}

						val = App.CalculateAverage((double[])arrayH.ToArray(typeof (double)));
						dev = App.CalculateDeviation((double[])arrayH.ToArray(typeof (double)));
						if (!double.IsNaN(dev))
						{
							infos.Add(null);
							infos.Add(Lngo.Txt ("Devices.Data.Info.Hydrogen"));
							infos.Add(val.ToString("F5"));
							infos.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev*100/val));
						}
					}

				return (string[])infos.ToArray(typeof(string));
			}
			else
				ChildGraph.LoadGraph(null, null, GetConfig().TimeMax, 10, null);
			return null;
		}

		/// <summary>
		/// Builds a label from the sample id and the formatted O (if present), N and H values; the
		/// mode not measured shows the formatted 1001 placeholder.
		/// </summary>
		public override string GetSampleDescription(DateTime id)
		{
			// DataView.Find returns -1 for an unknown id, and the indexer then throws.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string str = row["sample"].ToString();
			if (Channel.Instance.IsElement ('O'))
				str += string.Format(" ({0})", FormatResult.Format(row["o"]));
			str += string.Format(" ({0})", FormatResult.Format(row["n"]));
			str += string.Format(" ({0})", FormatResult.Format(row["h"]));
			return str;
		}

		/// <summary>
		/// Returns report fields in the exact order that GetReportItem adds its sub-items: fixed
		/// columns first, then four per-channel groups for channel slots 0 to 3 that exist.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ArrayList list = new ArrayList();
			
			ChildReport.FieldInfo fieldInfo = new ChildReport.FieldInfo
			{
				Name = Msg.Column.DateTime
			};
			list.Add(fieldInfo);

			fieldInfo = new ChildReport.FieldInfo
			{
				Name = Msg.Column.SampleId
			};
			list.Add(fieldInfo);

			if (Channel.Instance.IsElement('O'))
			{
				fieldInfo = new ChildReport.FieldInfo
				{
					Name = Msg.Column.Oxygen,
					Statistic = true
				};
				list.Add(fieldInfo);
			}

			fieldInfo = new ChildReport.FieldInfo
			{
				Name = Msg.Column.Nitrogen,
				Statistic = true
			};
			list.Add(fieldInfo);

			fieldInfo = new ChildReport.FieldInfo
			{
				Name = Msg.Column.Hydrogen,
				Statistic = true
			};
			list.Add(fieldInfo);

			fieldInfo = new ChildReport.FieldInfo
			{
				Name = Msg.Column.Channels
			};
			list.Add(fieldInfo);

			fieldInfo = new ChildReport.FieldInfo
			{
				Name = Msg.Column.Weight
			};
			list.Add(fieldInfo);

			fieldInfo = new ChildReport.FieldInfo
			{
				Name = Msg.Column.Time
			};
			list.Add(fieldInfo);

			fieldInfo = new ChildReport.FieldInfo
			{
				Name = Msg.Column.Application
			};
			list.Add(fieldInfo);

			// The per-channel statistic fields are hidden by default through Display = false.
			for (int i=0; i<4; i++)
			if (Channel.Instance.IsChannel(i))
			{
				fieldInfo = new ChildReport.FieldInfo
				{
					Name = Extension.AddIndex(Msg.Column.Channel, i),
					Statistic = true,
					Display = false
				};
				list.Add(fieldInfo);
			}

			for (int i=0; i<4; i++)
			if (Channel.Instance.IsChannel(i))
			{
				fieldInfo = new ChildReport.FieldInfo
				{
					Name = Extension.AddIndex(Msg.Column.Recalculated, i),
					Statistic = true,
					Display = false
				};
				list.Add(fieldInfo);
			}

			for (int i=0; i<4; i++)
			if (Channel.Instance.IsChannel(i))
			{
				fieldInfo = new ChildReport.FieldInfo
				{
					Name = Extension.AddIndex(Msg.Column.Calibration, i),
					Statistic = true,
					Display = false
				};
				list.Add(fieldInfo);
			}

			for (int i=0; i<4; i++)
			if (Channel.Instance.IsChannel(i))
			{
				fieldInfo = new ChildReport.FieldInfo
				{
					Name = Extension.AddIndex(Msg.Column.Area, i),
					Statistic = true,
					Display = false
				};
				list.Add(fieldInfo);
			}

			return (ChildReport.FieldInfo[])list.ToArray(typeof (ChildReport.FieldInfo));
		}

		/// <summary>
		/// Builds one report row from the stored columns and BLOB. The sub-item order must match
		/// GetReportFields.
		/// </summary>
		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			DataRowView view = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])view["blob"], typeof (BLOB));
			double[][] data = Common.DecodeForCalculation(blob.Data);
			ArrayList list = new ArrayList();

			// time
			ChildReport.SubItemInfo subItemInfo = new ChildReport.SubItemInfo
			{
				Name = Msg.Column.DateTime,
				Text = FormatId.Format(id),
				Value = id
			};
			list.Add(subItemInfo);

			// sample
			subItemInfo = new ChildReport.SubItemInfo
			{
				Name = Msg.Column.SampleId,
				Text = blob.SampleID
			};
			list.Add(subItemInfo);

			// oxygen
			if (Channel.Instance.IsElement('O'))
			{
				subItemInfo = new ChildReport.SubItemInfo
				{
					Name = Msg.Column.Oxygen,
					Value = view["o"]
				};
				subItemInfo.Text = FormatResult.Format(subItemInfo.Value);
				// Text keeps the formatted value while Value becomes NaN at 1000 or more, so the
				// 1001 placeholder still prints but carries no number.
				if ((double) subItemInfo.Value >= 1000)
					subItemInfo.Value = double.NaN;
				list.Add(subItemInfo);
			}

			// nitrogen
			subItemInfo = new ChildReport.SubItemInfo
			{
				Name = Msg.Column.Nitrogen,
				Value = view["n"]
			};
			subItemInfo.Text = FormatResult.Format(subItemInfo.Value);
			if ((double) subItemInfo.Value >= 1000)
				subItemInfo.Value = double.NaN;
			list.Add(subItemInfo);

			// hydrogen
			subItemInfo = new ChildReport.SubItemInfo
			{
				Name = Msg.Column.Hydrogen,
				Value = view["h"]
			};
			subItemInfo.Text = FormatResult.Format(subItemInfo.Value);
			if ((double) subItemInfo.Value >= 1000)
				subItemInfo.Value = double.NaN;
			list.Add(subItemInfo);

			// channels
			subItemInfo = new ChildReport.SubItemInfo
			{
				Name = Msg.Column.Channels,
				Text = view["channels"].ToString()
			};
			list.Add(subItemInfo);

			// weight
			subItemInfo = new ChildReport.SubItemInfo
			{
				Name = Msg.Column.Weight,
				Text = FormatWeight.Format(view["weight"])
			};
			list.Add(subItemInfo);

			// time
			subItemInfo = new ChildReport.SubItemInfo
			{
				Name = Msg.Column.Time,
				Text = view["time"].ToString()
			};
			list.Add(subItemInfo);

			// application
			subItemInfo = new ChildReport.SubItemInfo
			{
				Name = Msg.Column.Application,
				Text = view["application"].ToString()
			};
			list.Add(subItemInfo);

			//ADC
			for (int i=0; i<4; i++)
			if (Channel.Instance.IsChannel(i))
			{
				subItemInfo = new ChildReport.SubItemInfo
				{
					Name = Extension.AddIndex (Msg.Column.Channel, i),
					Value = blob.Results[i]
				};
				subItemInfo.Text = FormatResult.Format(subItemInfo.Value);
				// Values of 1000 or more are dropped here and in the recalculated column.
				if ((double) subItemInfo.Value >= 1000)
					subItemInfo.Value = double.NaN;
				list.Add(subItemInfo);
			}

			// recalculated
			for (int i=0; i<4; i++)
			if (Channel.Instance.IsChannel(i))
			{
				// The recalculation uses the factors of the configuration selected now by the
				// switch, not the run's own mode or its stored factors. It is then unit-corrected
				// and follows the same 1000 rule.
				subItemInfo = new ChildReport.SubItemInfo
				{
					Name = Extension.AddIndex (Msg.Column.Recalculated, i),
					Value = GetConfig ().Factors[i].CalculateResult (data[i], blob.SampleWeight, blob.Pressure),
				};
				subItemInfo.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)subItemInfo.Value);
				subItemInfo.Text = FormatResult.Format(subItemInfo.Value);
				if ((double) subItemInfo.Value >= 1000)
					subItemInfo.Value = double.NaN;
				list.Add(subItemInfo);
			}

			// calibration
			for (int i=0; i<4; i++)
			if (Channel.Instance.IsChannel(i))
			{
				subItemInfo = new ChildReport.SubItemInfo
				{
					Name = Extension.AddIndex (Msg.Column.Calibration, i),
					Value = blob.Factors[i].Calibration,
					Text = blob.Factors[i].Calibration.ToString(App.NumberFormat)
				};
				list.Add(subItemInfo);
			}

			// area
			for (int i=0; i<4; i++)
			if (Channel.Instance.IsChannel(i))
			{
				// Area comes from the stored data using the run's own linearity, the same
				// calculation UpdateRow uses for the area columns.
				subItemInfo = new ChildReport.SubItemInfo
				{
					Name = Extension.AddIndex (Msg.Column.Area, i),
					Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity),
				};
				subItemInfo.Text = ((double) subItemInfo.Value).ToString(App.NumberFormat);
				list.Add(subItemInfo);
			}

			// return
			ChildReport.ItemInfo result = new ChildReport.ItemInfo
			{
				Index = list.ToArray(typeof (ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[]
			};
			return result;
		}

		/// <summary>
		/// The last two channels are the TC channels. AnalysisStart uses this index for ADC
		/// mapping, delays and sign handling.
		/// </summary>
		public override int GetTCChannel ()
		{
			return Channel.Instance.Count - 2;
		}

		/// <summary>
		/// Exports the O result if present and the TC result under the element of the run's mode.
		/// GetBLOB's null return is not checked here.
		/// </summary>
		public override LimsData LimsExport(DateTime id)
		{
			BLOB blob = GetBLOB(id) as BLOB;
			LimsData result = new LimsData();

			// bool.ToString gives "True" or "False", which tells the receiver whether the TC value
			// is hydrogen.
			result.AddCustomResult("hydrogen", blob.ResultForH.ToString());

			double values;
			if (Channel.Instance.IsElement ('O'))
			{
				values = Common.GetResult('O', blob, false);
				result.AddResult(LimsData.Element.o, values);
			}

			values = Common.GetResult('T', blob, false);
			if (blob.ResultForH)
				result.AddResult(LimsData.Element.h, values);
			else
				result.AddResult(LimsData.Element.n, values);

			return result;
		}
	}
}
