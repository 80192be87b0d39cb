/*
 * Drives an oxygen and nitrogen instrument through PelbenorCom digital outputs, inputs, ADC and
 * DAC, and keeps each run as a serialized BLOB in a DataTable. AnalysisStart runs one measurement
 * as a stage machine that advances once per ComWait tick, then stores the BLOB through ResultAdd.
 * UpdateRow later expands the BLOB into the computed columns that DataInit declares. Between runs
 * the StatusUpdatedUnsafe handler watches alarm inputs and switches outputs, sharing its counters
 * and the pressure flag with EnableFlow, StartupTest and AnalysisStart. Init wires these handlers,
 * and the view, report and LIMS methods read stored BLOBs back by their DateTime key.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.Reflection;
using System.Drawing.Design;
using System.Runtime.Serialization;
using Microsoft.CSharp;



namespace Pelbenor {
	public class ON901 : DeviceBase {
		#region Внутренние процедуры для работы с БД
		/// <summary>
		/// Per-run record stored in the blob column. UpdateRow, GetBLOB and GetReportItem each pass
		/// typeof(BLOB) to BLOBBase.Deserialize to read it back.
		/// </summary>
		[Serializable]
		public class BLOB : BLOBBase, Common.IBlobXml {
			private string _version;
			public String Version { set { _version = value; } get { return _version; } }
			public BLOB() : base() { }
			/// <summary>
			/// Only Create stamps the version. A BLOB built with the parameterless constructor, as
			/// deserialization does, keeps Version null until it is read.
			/// </summary>
			public static new BLOB Create() { // Конструктор
				BLOB blob = new BLOB();
				blob._version = "on901.1.1";
				return blob;
			}
		}
		/// <summary>
		/// Fills a row's derived columns from its blob bytes. The o and n writes use the same
		/// IsElement checks that decide in DataInit whether those columns exist. Every channel
		/// index below Channel.Instance.Count gets a channel and an area value, and NaN when the
		/// run had that channel off.
		/// </summary>
		protected override void UpdateRow(DataRow row) { // Корректирует blob и создает различные вычисляемые поля для дальнейшего использования
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Ticks counts half-second integration passes, so 120 ticks show as 60 seconds.
			row["time"] = blob.Ticks / 2;
			row["application"] = blob.Application;
			if (Channel.Instance.IsElement('O')) row["o"] = Common.GetResult('O', blob, false);
			if (Channel.Instance.IsElement('N')) row["n"] = Common.GetResult('N', blob, false);
			double[][] data = Common.DecodeForCalculation(blob.Data); // Площади рассчитываются плотно
			for (int i = 0; i < Channel.Instance.Count; i++) if (blob.Channels[i]) {
				row[Extension.AddIndex("channel", i)] = blob.Results[i];
				// Same call and fixed arguments as the area rows in GetReportItem, so the table
				// and the report show the same area.
				row[Extension.AddIndex("area", i)] = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
			} else {
				row[Extension.AddIndex("channel", i)] = double.NaN;
				row[Extension.AddIndex("area", i)] = double.NaN;
			}
			row["channels"] = Common.DecodeChannels(blob.Channels);
		}
		#endregion
		#region Глобальные события
		/// <summary>
		/// Runs on each controller status update. The counters here count updates, and settings
		/// given in seconds are doubled, so one update is treated as half a second; for example,
		/// Counter % 20 requests the ADC every 20 updates, which is 10 s. The alarm, purge and
		/// load-signal checks run even during an analysis; the ADC request and gas saving run only
		/// while idle.
		/// </summary>
		void PelbenorCom_StatusUpdatedUnsafe() {
			// Каждые 10 сек
			if (!Analysis.IsRunning && PelbenorCom.Counter % 20 == 0) PelbenorCom.SendAdcInternal();
			// Экономия газа
			if (!Analysis.IsRunning && GetConfig().TimeFlow > 0) {
				// While output 0x20 stays on, _flowTime counts updates, and any update with 0x20
				// off resets it. With TimeFlow = 60 the count must exceed 120, so on the 121st
				// update 0x24 is cleared and GasSaving is raised until EnableFlow deletes it.
				if ((PelbenorCom.DigitalOutputs & 0x20) != 0) {
					_flowTime++;
					if (_flowTime > GetConfig().TimeFlow * 2) {
						ChildStatus.AddStatus(Msg.Status.GasSaving, true);
						PelbenorCom.SetOut(0, 0x24);
						_flowTime = 0;
					}
				} else _flowTime = 0;
			}
			// Продувка CT
			if ((PelbenorCom.DigitalOutputs & 0x8000) != 0 && (PelbenorCom.DigitalOutputs & 0x40) != 0) {
				// The post-increment compares the count from before the increment: with
				// HiddenFurnaceTcPurgeTime = 10, 0x40 is cleared once the count already exceeds
				// 20. AnalysisStart zeroes _furnacePurge on every pass of its outgassing and purge
				// stages, which holds this timer near zero there.
				if (_furnacePurge++ > Profile.Instance.HiddenFurnaceTcPurgeTime * 2) PelbenorCom.SetOut(0, 0x40);
			} else _furnacePurge = 0;
			// Давление
			if ((PelbenorCom.DigitalInputs & 1) != 0) {
				// Each update with input bit 1 set re-raises the error, and 0x2c is cleared only
				// while any of those bits is on. _noPressure remembers the loss, so when pressure
				// returns the else branch switches 0x2c back on just once.
				ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
				if ((PelbenorCom.DigitalOutputs & 0x2c) != 0) PelbenorCom.SetOut(0x00, 0x02c);
				_noPressure = true;
			} else { // Давление восстановлено
				ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
				if (_noPressure) {
					PelbenorCom.SetOut(0x2c, 0x00); // Включаем насос
					_noPressure = false;
				}
			}
			// Проток воды
			if ((PelbenorCom.DigitalInputs & 2) != 0) {
				// Water flow and overheating both clear output 0x02 on every update while the
				// input stays set, and drop their status as soon as it clears. Unlike pressure,
				// they switch nothing back on.
				ChildStatus.AddStatus(Msg.Status.Error.WaterFlow, true);
				PelbenorCom.SetOut(0x0, 0x02);
			} else ChildStatus.DeleteStatus(Msg.Status.Error.WaterFlow);
			// Перегрев
			if ((PelbenorCom.DigitalInputs & 4) != 0) {
				ChildStatus.AddStatus(Msg.Status.Error.Overheating, true);
				PelbenorCom.SetOut(0x0, 0x02); // Отключаем печки
			} else ChildStatus.DeleteStatus(Msg.Status.Error.Overheating);
			// Сигнал загрузки
			_triggerTime++;
			// _triggerTime counts every update. While 0x02 is on, 0x10 is switched off on the
			// update that sees it on, which restarts the count, and switched on again once the
			// count exceeds 20, giving a pulse roughly every 22 updates. Because the count keeps
			// running while 0x02 is off, 0x10 can be switched on at the first update after 0x02
			// comes on.
			if ((PelbenorCom.DigitalOutputs & 0x02) != 0) {
				if ((PelbenorCom.DigitalOutputs & 0x10) != 0) {
					PelbenorCom.SetOut(0x00, 0x10);
					_triggerTime = 0;
				} else {
					if (_triggerTime > 20) PelbenorCom.SetOut(0x10, 0x00);
				}
			}
		}
		/// <summary>
		/// Runs from Init and on each Hook.Event, but only while idle and online. Drops the
		/// gas-saving status, restarts the _flowTime count and, unless pressure is lost or 0x20 is
		/// already on, switches 0x2c back on; this undoes the 0x24 clear made by the handler.
		/// </summary>
		void EnableFlow() { // Разрешение экономия газа
			if (!Analysis.IsRunning && !App.IsOfflineMode) {
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				_flowTime = 0;
				if (!_noPressure && (PelbenorCom.DigitalOutputs & 0x20) == 0) PelbenorCom.SetOut(0x2c, 0x00);
			}
		}
		#endregion
		/// <summary>
		/// Counters measured in status updates. The handler increments them, and AnalysisStart
		/// resets _flowTime and _furnacePurge. _noPressure is set by StartupTest and by the
		/// handler's pressure check.
		/// </summary>
		int _flowTime = 0;
		int _triggerTime = 0;
		int _furnacePurge = 0;
		bool _noPressure = false;
		/// <summary>
		/// Looks the row up through the id primary key set in DataInit. An unknown id, a missing
		/// row or unreadable bytes all end in the catch, which logs the error and returns null.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id) {
			try {
				return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			} catch (Exception ex) { App.DumpError(ex, "Can't ON901.GetBLOB for id = " + id); }
			return null;
		}
		/// <summary>
		/// Returns false only for a config mismatch, a version-2 controller or a failed cell-mode
		/// check; in offline mode only the config check runs. Every hardware write comes after the
		/// version check, so a rejected controller gets no outputs set.
		/// </summary>
		public override bool StartupTest() {
			// Соответствие конфигов серверу
			if (!Common.CheckConfigFiles(typeof(Config), null, null)) return false;
			// COM тест
			if (!App.IsOfflineMode) {
				// Версия контроллера
				if (PelbenorCom.IsVersion2) {
					FormStartup.LogMessage(String.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
					return false;
				}
				Com.DeviceTC = true; // Двигатель TC
				// Не вытаскивается держатель
				if(!Common.StartupCheckCellMode(false)) return false;
				Common.StartupCheckEeprom(0);
				uint mask = 0x0008; // Делитель только включаем при открытой печке
				// Печка резистивная - выключаем всегда, индуктивная - только если закрыта
				if ((PelbenorCom.DigitalOutputs & 0x8000) == 0) mask |= 0x0040;
				// 0x08 is always switched on, and 0x40 is added only when output 0x8000 reads
				// clear, all in one call. Next, _noPressure is seeded from input bit 1, so the
				// handler's recovery branch can restore 0x2c if pressure was missing at startup.
				// DAC index 3 is then set to -5, the value AnalysisStart writes whenever it stops
				// heating.
				PelbenorCom.SetOut(mask, 0);
				// Проверяем наличие давления
				_noPressure = (PelbenorCom.DigitalInputs & 0x01) != 0;
				// Настройка ПСА номинал
				PelbenorCom.SendSetDac(new double[] { 0, 0, 0, -5 });
			}
			return true;
		}
		/// <summary>
		/// Creates the MDI child windows, adding the linearity and multi-component calibration
		/// windows only above CommonUser level. It then subscribes the status handler and
		/// EnableFlow before calling EnableFlow once, and calls base.Init last, always passing
		/// true.
		/// </summary>
		public override void Init(FormMain parent, bool config) {
			// Окно с COM портом
			new ChildComTest() { MdiParent = parent };
			if(App.UserLevel > (int)UserType.CommonUser) {
				// Графики метрологических характеристик
				new ChildLinearity() { MdiParent = parent };
				// Калибровка многокомпонентных баллонов
				new ChildMPCalibration() { MdiParent = parent };
			}
			// Состояние
			new ChildState() { MdiParent = parent };
			ChildState.ShowItems(ChildState.Item.OH901, ChildState.Item.None);
			// Базовые линии
			new ChildBaseLineOld() { MdiParent = parent };
			// Конфигурация
			new ChildConfig() { MdiParent = parent };
			// График
			new ChildGraph(10, false) { MdiParent = parent };
			// Анализ
			new ChildAnalysis() { MdiParent = parent };
			ChildAnalysis.ShowItems(ChildAnalysis.Item.OH900, ChildAnalysis.Item.None);
			// База данных
			new ChildDataBase() { MdiParent = parent };
			// Ошибки
			new ChildStatus() { MdiParent = parent };
			// Отчеты
			new ChildReport() { MdiParent = parent };
			// Пробоподготовка
			new ChildLoader(false) { MdiParent = parent };
			// Включение и выключение устройств
			new ChildPower() { MdiParent = parent };
			// Проверка устройства
			new ChildCalibrate() { MdiParent = parent };
			// События
			PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
			Hook.Event += EnableFlow;
			// Разрешение насоса
			EnableFlow();
			base.Init(parent, true);
		}
		/// <summary>
		/// Replaces the config with a fresh one and seeds channel defaults: linearity 5 for O
		/// channels, 9999999 for N channels, TimeMin 30 and TimeMax 60, and BaseLineOldDeviation 5
		/// under NewIR. Deinit runs after the config is built, and the graph colors are reset last.
		/// </summary>
		public override void CreateProfile() {
			_config = new Config();
			// Линейность по умолчанию для каналов TGA
			for (int i = 0; i < Channel.Instance.Count; i++) {
				if (Channel.Instance.Channels[i] == 'O') _config.Factors[i].Linearity = 5;
				if (Channel.Instance.Channels[i] == 'N') _config.Factors[i].Linearity = 9999999;
			}
			_config.TimeMin = 30;
			_config.TimeMax = 60;
			if (Profile.Instance.NewIR) _config.BaseLineOldDeviation = 5;
			Deinit();
			// Для графиков перекрсим
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}
		#region Конфигурация
		/// <summary>
		/// Settings for a run; each setter calls OnChanged. Times are in seconds, and AnalysisStart
		/// doubles them into half-second ticks, so TimeOutgas 30 gives 60 ticks. Browsable(false)
		/// values stay hidden from the property grid but AnalysisStart still uses them.
		/// </summary>
		public class Config : ConfigBase, Common.ITCCell, Common.IGasCalibration, Common.IDevice {
			#region Свойства
			private bool _sampleDropAfter = false;
			private int _sampleShake = 3;
			private int _analysisPostwaiting = 0;
			[Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Default(false)]
			public bool SampleDropAfter { set { _sampleDropAfter = value; OnChanged(); } get { return _sampleDropAfter; } }
			[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Default(3)]
			public int SampleShake { set { _sampleShake = value; OnChanged(); } get { return _sampleShake; } }
			[Category("Analysis"), TypeConverter(typeof(ConverterIntTime)), Default(0)]
			public int AnalysisPostwaiting {
				// Clamped to the range 0 to 180 before OnChanged: 200 is stored as 180 and -5 as
				// 0. AnalysisStart waits this many seconds after each run.
				set {
					_analysisPostwaiting = value;
					if (_analysisPostwaiting < 0) _analysisPostwaiting = 0;
					if (_analysisPostwaiting > 180) _analysisPostwaiting = 180;
					OnChanged();
				}
				get { return _analysisPostwaiting; }
			}
			private double _deviceIRTMin = 45;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(45d)]
			public double DeviceIRTMin { set { _deviceIRTMin = value; OnChanged(); } get { return _deviceIRTMin; } }
			private double _deviceIRTMax = 60;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(60d)]
			public double DeviceIRTMax { set { _deviceIRTMax = value; OnChanged(); } get { return _deviceIRTMax; } }
			private double _deviceNormalFlow = 15;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(15d)]
			public double DeviceNormalFlow { set { _deviceNormalFlow = value; OnChanged(); } get { return _deviceNormalFlow; } }
			private double _devicePumpValveK = 5.4545;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(5.4545)]
			public double DevicePumpValveK { set { _devicePumpValveK = value; OnChanged(); } get { return _devicePumpValveK; } }
			private double _devicePumpValveB = 0;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(0d)]
			public double DevicePumpValveB { set { _devicePumpValveB = value; OnChanged(); } get { return _devicePumpValveB; } }
			private double _devicePumpValveMin = 6;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(6d)]
			public double DevicePumpValveMin { set { _devicePumpValveMin = value; OnChanged(); } get { return _devicePumpValveMin; } }
			private double _devicePumpValveMax = 18;
			[Category("Device"), Admin, TypeConverter(typeof(ConverterDouble)), Default(18d)]
			public double DevicePumpValveMax { set { _devicePumpValveMax = value; OnChanged(); } get { return _devicePumpValveMax; } }
			private int _timeOutgas = 30;
			[Browsable(false), Default(30)]
			public int TimeOutgas { set { _timeOutgas = value; OnChanged(); } get { return _timeOutgas; } }
			private double _powerOutgas = 4;
			[Browsable(false), Default(4d)]
			public double PowerOutgas { set { _powerOutgas = value; OnChanged(); } get { return _powerOutgas; } }
			private bool _continousPower = false;
			[Browsable(false), Default(false)]
			public bool ContinousPower { set { _continousPower = value; OnChanged(); } get { return _continousPower; } }
			private bool _manualLoad = false;
			[Browsable(false), Default(false)]
			public bool ManualLoad { set { _manualLoad = value; OnChanged(); } get { return _manualLoad; } }
			/// <summary>
			/// Heating program levels. AnalysisStart expands them into a half-second power table,
			/// and uses the first level's Power1 when ContinousPower keeps the furnace on through
			/// purging.
			/// </summary>
			private Common.TCLevelClass[] _TCLevel = new Common.TCLevelClass[] { new Common.TCLevelClass(30, 3, 3) };
			[Browsable(false)]
			public Common.TCLevelClass[] TCLevel { set { _TCLevel = value; OnChanged(); } get { return _TCLevel; } }
			private int _timePurge = 10;
			[Browsable(false), Default(10)]
			public int TimePurge { set { _timePurge = value; OnChanged(); } get { return _timePurge; } }
			private int _timeStability = 20;
			[Browsable(false), Default(20)]
			public int TimeStability { set { _timeStability = value; OnChanged(); } get { return _timeStability; } }
			private int _integrationDelayIR = 0;
			[Browsable(false), Default(0)]
			public int IntegrationDelayIR { set { _integrationDelayIR = value; OnChanged(); } get { return _integrationDelayIR; } }
			private int _integrationDelayTC = 0;
			[Browsable(false), Default(0)]
			public int IntegrationDelayTC { set { _integrationDelayTC = value; OnChanged(); } get { return _integrationDelayTC; } }
			/// <summary>
			/// GasT1 and GasT2 are the durations in seconds of the two valve steps of a blank run
			/// in AnalysisStart, each timed in 500 ms sleeps.
			/// </summary>
			private int _gasT1 = 5;
			[Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Admin, Default(5)]
			public int GasT1 { set { _gasT1 = value; OnChanged(); } get { return _gasT1; } }
			private int _gasT2 = 3;
			[Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Admin, Default(3)]
			public int GasT2 { set { _gasT2 = value; OnChanged(); } get { return _gasT2; } }
			#endregion // Свойства
			/// <summary>
			/// Registers defaults for TimeMax, TimeMin and their numbered variants 1 to 4, plus
			/// BaseLineOldDeviation only under NewIR, with the same values CreateProfile assigns.
			/// </summary>
			public Config() : base() {
				// Значения по умолчанию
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
				if (Profile.Instance.NewIR) SetDefault("BaseLineOldDeviation", 5);
			}
		}
		private Config _config;
		/// <summary>
		/// Creates a default Config on first use, so callers never receive null. AnalysisStart and
		/// the view and report methods read _config directly instead of calling this.
		/// </summary>
		public override ConfigBase GetConfig() {
			if (_config == null) _config = new Config();
			return _config;
		}
		/// <summary>
		/// The cast throws InvalidCastException for any other ConfigBase type before base.SetConfig
		/// runs.
		/// </summary>
		public override void SetConfig(ConfigBase config) {
			_config = (Config)config;
			base.SetConfig(config);
		}
		#endregion // Конфигурация
		#region Анализ
		/// <summary>
		/// Runs one analysis synchronously, blocking the caller for the whole run. A sampleWeight
		/// of -1 marks a blank run, which adds valve steps before and after and later replaces the
		/// weight with BlankWeight * 1000. It returns false only when stopped while waiting for
		/// flow or during the blank valve steps. A stop or alarm inside the loop still goes through
		/// the shutdown steps and returns true, and results are stored unless Analysis.IsAbort is
		/// set.
		/// </summary>
		public override bool AnalysisStart(double sampleWeight, string sampleId) {
			using (var wait = new ComWait()) {
				// Working on a clone keeps the settings fixed for the run if the config is edited
				// meanwhile. The TCLevel array is cloned on its own; an array clone copies the
				// array but not the level objects it holds.
				Config cfg = (Config)_config.Clone();
				Common.ITCCell cellConfigTC = cfg;
				Common.TCLevelClass[] TCLevelArray = (Common.TCLevelClass[])cfg.TCLevel.Clone();
				if (Furnace.IsOpened(false)) Furnace.Use(false, false); // Загрузка печки - перезагрузка
				ChildStatus.SetStatus(Msg.Status.Error.Flow, true); // Проверка потока
				// The Flow error status stays set until ChildState reports flow OK. Each wait is
				// one status tick, and a stop here returns false before the blank valve steps or
				// the stage machine start.
				while (!ChildState.IsFlowOk) {
					wait.Wait();
					if (Analysis.IsStop) return false;
				}
				ArrayList[] data;
				BLOB blob;
				Comparator comparator;
				int stage; // Стадии измерения
				double[] temperatureProgram = null;
				bool pause = false;
				#region 0. Переадсорбция
				if (sampleWeight == -1) { // Холостой опыт
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
					// Blank run valve sequence: 0x1800 on for GasT1 seconds, then 0x1000 off for
					// GasT2 seconds, then 0x0800 off, each wait in 500 ms sleeps that check for a
					// stop; GasT1 = 5 means 10 sleeps. A stop in the first wait clears both 0x1800
					// bits; a stop in the second clears only 0x0800, since 0x1000 is already off.
					PelbenorCom.SetOut(0x1800, 0x0000); // Клапаны T1: Atmo -> Analyzer
					for (int i = 0; i < cfg.GasT1 * 2; i++) {
						Thread.Sleep(500);
						if (Analysis.IsStop) {
							PelbenorCom.SetOut(0, 0x1800);
							return false;
						}
					}
					ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
					PelbenorCom.SetOut(0x0000, 0x1000); // Клапаны T2: Reference -> Sample
					for (int i = 0; i < cfg.GasT2 * 2; i++) {
						Thread.Sleep(500);
						if (Analysis.IsStop) {
							PelbenorCom.SetOut(0, 0x0800);
							return false;
						}
					}
					PelbenorCom.SetOut(0, 0x0800); // Закрываем TR1
					Thread.Sleep(500);
				}
				#endregion
				#region Инициализация данных
				data = new ArrayList[Channel.Instance.Count];
				// Each channel list is presized for TimeMin seconds of half-second samples, so
				// TimeMin 30 gives capacity 60; the list grows past that as needed.
				for (int i = 0; i < Channel.Instance.Count; i++) data[i] = new ArrayList(cfg.TimeMinArray[i] * 2);
				blob = BLOB.Create();
				blob.SampleID = sampleId;
				blob.SampleWeight = sampleWeight;
				blob.TimeMax = cfg.TimeMax;
				blob.Ticks = 0;
				blob.Application = cfg.Name;
				blob.Pressure = ChildState.AtmosphericPressure;
				for (int i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
				// A channel is recorded only if the hardware has it and the matching ChannelN
				// setting is on, and only indices 0 to 3 are checked. The integration loop skips
				// channels left false, and UpdateRow writes NaN for them.
				if (Channel.Instance.IsChannel(0) && cfg.Channel1) blob.Channels[0] = true;
				if (Channel.Instance.IsChannel(1) && cfg.Channel2) blob.Channels[1] = true;
				if (Channel.Instance.IsChannel(2) && cfg.Channel3) blob.Channels[2] = true;
				if (Channel.Instance.IsChannel(3) && cfg.Channel4) blob.Channels[3] = true;
				blob.Comporator = cfg.ComporatorArray;
				// The factors are cloned into the blob, so the stored run keeps the calibration it
				// used. CurrentChanged and GetReportItem recompute with the current _config
				// factors for comparison.
				for (int i = 0; i < Channel.Instance.Count; i++) blob.Factors[i] = (Factor)cfg.Factors[i].Clone();
				comparator = new Comparator(cfg);
				_flowTime = 0;
				stage = 0;
				int tick = 0;
				#endregion
				#region Цикл измерения
				// One pass per wait.Wait tick. tick counts passes within the current stage and is
				// incremented at the bottom, so a stage entered with tick = 0 first runs with tick
				// = 1. A Wait timeout is logged but the pass still runs. Alarm inputs 1, 2 or 4
				// call Analysis.Interrupt, and the loop ends once Analysis.IsStop is true.
				while (true) {
					if (!wait.Wait()) App.DumpError(null, "Analysis error - timeout"); // Синхронизация и ошибки связи при не остановленном анализе
					// Авария прерывает анализ
					if ((PelbenorCom.DigitalInputs & 0x01) != 0 || (PelbenorCom.DigitalInputs & 0x02) != 0 || (PelbenorCom.DigitalInputs & 0x04) != 0) {
						ChildStatus.SetStatus(Msg.Status.Error.Terminated, true);
						Analysis.Interrupt();
					}
					// Прерывание анализа
					if (Analysis.IsStop) {
						break;
					}
					#region Стадии измерения
					bool complete = false; // Окончание цикла анализа
					// The default status text shows the seconds spent in the stage, tick / 2;
					// stages 6 and 9 replace or extend it.
					string info = String.Format("{0}: {1}\n", Msg.Status.Info.StageTime, tick / 2);
					switch (stage) {
						// Entered once and moves to stage 1 right away. For a sample run, DAC
						// index 3 is first forced to -5 with a 2 s settle if it reads above -4.
						// Then 0x40 and 0x02 are switched on with 0x10 off, and after 500 ms DAC 3
						// is set to PowerOutgas. A blank run switches on only 0x40 and leaves DAC
						// 3 as it is.
						case 0: // Переход к выжиганию
							ChildStatus.SetStatus(Msg.Status.Outgassing, false);
							stage++; tick = 0;
							// Температура программного генератора оставляем, если холостой опыт пошел сразу, иначе устанавливаем минимальную
							if (PelbenorCom.Dac[3] > -4 && sampleWeight != -1) {
								PelbenorCom.SendSetDac(new double[] { PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], -5 });
								Thread.Sleep(2000);
							}
							// Загрузка открыта, продувка печки выключаем только при закрытой гришке - для холостого опыта
							if(sampleWeight != -1) PelbenorCom.SetOut(0x0040 | 0x0002, 0x0010); // Закрытие загрузки - продувка печи выключится сама
							else PelbenorCom.SetOut(0x0040, 0x0010);
							Thread.Sleep(500);
							if (sampleWeight != -1) PelbenorCom.SendSetDac(new double[] { PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], cfg.PowerOutgas }); // Устанавливаем значение выжигания
							break;
						// Waits TimeOutgas * 2 ticks, and zeroing _furnacePurge on each pass holds
						// off the handler's purge timer. For a sample run the furnace is then
						// switched off with DAC 3 at -5, or, with ContinousPower, kept on at the
						// first level's Power1.
						case 1: // Выжигание
							_furnacePurge = 0;
							if (tick >= cfg.TimeOutgas * 2) {
								ChildStatus.SetStatus(Msg.Status.Purging, false);
								stage++; tick = 0;
								// Выключение печки для выжигания выше отбора пробы
								if (sampleWeight != -1) {
									if (!cfg.ContinousPower) { // Выключение печки - начащие работы на холостом выжигании
										PelbenorCom.SetOut(0x0000, 0x0002);
										PelbenorCom.SendSetDac(new double[] { PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], -5 });
									} else PelbenorCom.SendSetDac(new double[] { PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], TCLevelArray[0].Power1 }); // Включение печки длы первого отбора - нормальная схема
								}
							}
							break;
						// After TimePurge * 2 ticks, 0x40 is cleared. ManualLoad goes on to the
						// lid stages 3 to 5; otherwise the run goes straight to stabilization at
						// stage 6.
						case 2: // Продувка
							_furnacePurge = 0;
							if (tick >= cfg.TimePurge * 2) {
								PelbenorCom.SetOut(0x0000, 0x0040); // Индуктивная печка включается сама
								if (cfg.ManualLoad) {
									ChildStatus.SetStatus(Msg.Status.ManualLoad, false);
									ChildAnalysis.FurnaceEnable(true);
									stage++; tick = 0;
								} else {
									ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
									tick = 0;
									stage = 6; // Пропускаем загрузку пробы и встряхивание
								}
							}
							break;
						// Stages 3 and 4 have no tick limit. They wait for output bit 0x8000 to
						// read clear and then set again, and the FurnaceEnable(true) from stage 2
						// stays in effect until the second change.
						case 3: // Ручная загрузка - ожидание закрытия крышки
							if((PelbenorCom.DigitalOutputs & 0x8000) == 0) stage++;
							break;
						case 4: // Ручная загрузка - ожидание открытия крышки
							if ((PelbenorCom.DigitalOutputs & 0x8000) != 0) {
								ChildAnalysis.FurnaceEnable(false);
								tick = 0;
								stage++;
							}
							break;
						case 5: // Ручная загрузка - продувка
							// Uses > where stage 2 uses >=, so with TimePurge 10 this purge ends
							// at tick 21 rather than 20.
							if (tick > cfg.TimePurge * 2) {
								tick = 0;
								stage++;
								ChildStatus.SetStatus(Msg.Status.Stabilizing, false);
							}
							break;
						case 6: // Стабилизация
							// Waits TimeStability * 2 ticks, then counts down tpp = 60 - tick / 2
							// + TimeStability. With TimeStability 20, tpp is 60 at tick 40 and
							// reaches 0 at tick 160, so the baseline gets at most 60 more seconds
							// to turn stable. Either way the averages are retaken; automatic
							// loading then sets 0x80 and goes to stage 7, while ManualLoad jumps
							// to stage 8 without resetting tick.
							if (tick >= cfg.TimeStability*2) {
								int tpp = 60 - tick / 2 + cellConfigTC.TimeStability;
								info = Extension.F("{0}: {1}{2}\n", Msg.Status.Baseline, tpp, Msg.Units.Second);
								// Стабильность базовой линии или прошло заранее рассчитанное время - повторяем инициализацию базовой линии
								if (ChildBaseLineOld.IsStable || tpp <= 0) {
									for (int i = 0; i < Channel.Instance.Count; i++) blob.Averages[i] = ChildBaseLineOld.Average(i);
									if (!cfg.ManualLoad) {
										ChildStatus.SetStatus(Msg.Status.SampleDrop, false); // Загрузка
										stage++; tick = 0;
										PelbenorCom.SetOut(0x0080, 0x0000);
									} else stage = 8;
								}
							}
							break;
						case 7: // Встряхивание пробы
							// Waits 4 ticks, then sets pause so the end of the run can repeat the
							// drop. With SampleShake 3, ticks 5 to 10 clear 0x80 on each pass; at
							// tick 11, 0x80 is set, held for HiddenSampleShakePulse ms, cleared,
							// and stage 8 begins. With SampleShake 0 the clearing repeats until
							// tick 7.
							if (tick > 4) {
								pause = true; // Отмечаем, чтобы закрыть загрузку если стоп по таймауту
								if (cfg.SampleShake > 0) { // N встряхиваний пробы - длительность из профиля
									if (tick > 4 + cfg.SampleShake * 2) {
										PelbenorCom.SetOut(0x0080, 0x0000); // Превентивное закрытие
										System.Threading.Thread.Sleep(Profile.Instance.HiddenSampleShakePulse);
										PelbenorCom.SetOut(0x0000, 0x0080); // Открытие
										tick = 0;
										stage++;
									} else PelbenorCom.SetOut(0x0000, 0x0080); // Открытие
								} else { // Фиксированное встряхивание 3 сек
									if (tick > 6) { tick = 0; stage++; } else PelbenorCom.SetOut(0x0000, 0x0080); // Открытие
								}
							}
							break;
						case 8: // Переход к холостому опыту
							// Runs once. A blank run switches 0x2000 on and 0x1800 off and waits 1
							// s. Each TCLevel then contributes Time * 2 table entries, ramping
							// from Power1 by (Power2 - Power1) / Time / 2 per entry: Power1 2,
							// Power2 4 and Time 10 give 20 entries 2.0, 2.1 ... 3.9, one step
							// short of Power2. A sample run without ContinousPower then turns 0x02
							// on and applies entry 0.
							if(sampleWeight == -1) { // Холостой опыт - загрузка с задержкой
								PelbenorCom.SetOut(0x2000, 0x1800);
								Thread.Sleep(1000);
							}
							ChildBaseLineOld.Stop();
							ChildStatus.SetStatus(Msg.Status.Analysis, false);
							// Считаем температурную программу заранее
							int seconds = 0;
							foreach (Common.TCLevelClass level in TCLevelArray) seconds += level.Time;
							temperatureProgram = new double[seconds * 2];
							int k = 0;
							for (int i = 0; i < TCLevelArray.Length; i++) {
								double pm = TCLevelArray[i].Power1; double st = (TCLevelArray[i].Power2 - pm) / TCLevelArray[i].Time / 2;
								for (int j = 0; j < TCLevelArray[i].Time * 2; j++) temperatureProgram[k++] = j * st + pm;
							}
							// Включение печки, если она не работала постоянно
							if (!cfg.ContinousPower && sampleWeight != -1) {
								PelbenorCom.SetOut(0x0002, 0x0000);
								Thread.Sleep(500);
								PelbenorCom.SendSetDac(new double[] { PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], temperatureProgram[0] });
							}
							stage++; tick = 0;
							break;
						case 9: // Измерение
							// For a sample run the power table is replayed by tick. Stage 9 starts
							// at tick 1, so entry 0 is applied only in stage 8. When tick reaches
							// the table length the furnace is switched off once, and later ticks
							// change nothing. Blank runs skip the table.
							if(sampleWeight != -1) if (tick < temperatureProgram.Length) {
								PelbenorCom.SendSetDac(new double[] { PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], temperatureProgram[tick] });
								info = Extension.F("{0}: {1:0.0}\n{2}", Msg.Status.Info.FurnacePower, PelbenorCom.Dac[3], info); // Дополнительная информация про анализ
							} else { // На последней температуре закрываем печку
								if (tick == temperatureProgram.Length) {
									PelbenorCom.SetOut(0x0000, 0x0002);
									PelbenorCom.SendSetDac(new double[] { PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], -5 });
								}
							}
							// Integration starts after the smaller of the two delays: with
							// IntegrationDelayIR 0 and IntegrationDelayTC 5 it starts at tick 1.
							// From then on blob.Ticks counts integrated passes, which UpdateRow
							// shows in seconds.
							if (tick > (cfg.IntegrationDelayIR > cfg.IntegrationDelayTC ? cfg.IntegrationDelayTC : cfg.IntegrationDelayIR) * 2) {
								blob.Ticks++; // Время с начала интегрирования
								for (int i = 0; i < Channel.Instance.Count; i++) if (blob.Channels[i]) if (!comparator.IsStopped[i]) {
									int di = i;
									// When a TC channel exists at index tc, channels from tc on
									// read ADC index i + 2 - tc, so the TC pair always comes from
									// ADC 2 and 3. With two channels and N present, tc = 0, so
									// channel 0 reads ADC 2 and channel 1 reads ADC 3.
									if (Devices.Current.GetTCChannel() != -1 && i >= Devices.Current.GetTCChannel()) di = i + 2 - Devices.Current.GetTCChannel();
									// On the first integrated pass the live reading replaces the
									// average that stage 6 took.
									if (blob.Ticks == 1) blob.Averages[i] = PelbenorCom.Adc[di];
									double ad = PelbenorCom.Adc[di];
									// Задержка калькуляции
									if (Devices.Current.GetTCChannel() != -1 && i >= Channel.Instance.Count - 2) { // TC
										if (tick < cfg.IntegrationDelayTC * 2) ad = blob.Averages[i];
										if (tick == cfg.IntegrationDelayTC * 2) blob.Averages[i] = ad;
									} else { // IR
										if (tick < cfg.IntegrationDelayIR * 2) ad = blob.Averages[i];
										if (tick == cfg.IntegrationDelayIR * 2) blob.Averages[i] = ad;
									}
									// Вычитание базовой линии
									if (Devices.Current.GetTCChannel() != -1  && i >= Devices.Current.GetTCChannel()) ad = Profile.Instance.NewTC ? (blob.Averages[i] - ad) : (ad - blob.Averages[i]); // TC отрицательны
									else ad = Profile.Instance.NewIR ? ((blob.Averages[i] - ad) * Profile.Instance.NewIRFactor[i] / (Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i])) : (ad - blob.Averages[i]); // Расчет базовой по физике - абсорбции нет
									data[i].Add(ad);
									// blob.Data gets a full copy of the list on every pass, so the
									// graph and EndCheck see all samples taken so far.
									blob.Data[i] = (double[])data[i].ToArray(typeof(double));
								}
								ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, null); // Обновление данных анализа
								if (comparator.EndCheck(blob, cfg, false)) complete = true;
							}
							break;
					}
					#endregion
					if (complete) break; // Все каналы (не бесконечные) достигли максимума
					#region Отображение информации о процессе анализа
					ChildStatus.SetInfo(info);
					#endregion
					tick++;
				}
				#endregion
				#region Завершение измерения
				ChildStatus.SetInfo(null);
				// Runs after completion and after a stop or an alarm alike.
				PelbenorCom.SetOut(0x0000, 0x0012); // IR выключаем жестко, TC нет, чтобы охладилась
				PelbenorCom.SendSetDac(new double[] { PelbenorCom.Dac[0], PelbenorCom.Dac[1], PelbenorCom.Dac[2], -5 });
				ChildStatus.SetStatus(Msg.Status.SampleDrop, false);
				// The & evaluates both flags. The drop repeats only when stage 7 set pause and
				// SampleDropAfter is on: 0x80 is set for four 500 ms sleeps (2 s) and then
				// cleared, and the displayed seconds i / 2 read 0, 0, 1, 1.
				if (cfg.SampleDropAfter & pause) {
					PelbenorCom.SetOut(0x0080, 0x0000);
					for (int i = 0; i < 4; i++) {
						ChildStatus.SetInfo(String.Format("{0}: {1}", Msg.Status.Info.StageTime, i / 2));
						Thread.Sleep(500);
					}
					ChildStatus.SetInfo(null);
					PelbenorCom.SetOut(0x0000, 0x0080);
				}
				#region Послевыпускание
				ChildStatus.SetStatus(Msg.Status.Postwaiting, false);
				// Sleeps up to AnalysisPostwaiting * 2 half seconds and ends early on a stop;
				// given the clamp, that is at most 360 sleeps, or three minutes.
				if (cfg.AnalysisPostwaiting > 0) {
					for (int i = 0; i < cfg.AnalysisPostwaiting * 2; i++) {
						ChildStatus.SetInfo(String.Format("{0}: {1}", Msg.Status.Info.StageTime, i / 2));
						Thread.Sleep(500);
						if (Analysis.IsStop) break;
					}
					ChildStatus.SetInfo(null);
				}
				#endregion
				#region Окончание холостого опыта
				// After 1 s, 0x2000 is cleared and the placeholder weight of -1 is replaced by
				// BlankWeight * 1000 before the results are computed.
				if (sampleWeight == -1) {
					Thread.Sleep(1000);
					PelbenorCom.SetOut(0x0000, 0x2000); // Анализ - Reference
					blob.SampleWeight = cfg.BlankWeight * 1000; // Подменяем фиктивную навеску на реальную в граммах
				}
				#endregion
				#region Вычисление результатов
				// Results use the factors stored in the blob, not the live config. An aborted run
				// stores nothing, while a run that was stopped but not aborted is still computed,
				// stored through ResultAdd and shown.
				if (!Analysis.IsAbort) {
					double[][] area = Common.DecodeForCalculation(blob.Data);
					for (int i = 0; i < Channel.Instance.Count; i++) blob.Results[i] = blob.Factors[i].CalculateResult(area[i], blob.SampleWeight, blob.Pressure);
					ResultAdd(blob);
					ChildStatus.SetResults(blob, new FormatResult(), 'O', 'N', ' ', ' ');
				}
				#endregion
				#endregion
			}
			return true;
		}
		#endregion // Анализ
		#region База данных
		/// <summary>
		/// The id primary key is what Rows.Find in GetBLOB needs, and sorting DefaultView by id is
		/// what DataView.Find(id) needs in GetSampleDescription and GetReportItem. Columns o and n
		/// exist only when the element is present, matching the guarded writes in UpdateRow, while
		/// channel and area columns exist for every index below Channel.Instance.Count.
		/// </summary>
		public override void DataInit() { // Инициализация базы данных
			_results = new DataTable();
			// Колонки
			DataColumn id;
			id = _results.Columns.Add("id", typeof(DateTime));
			id.Caption = Msg.Column.DateTime;
			_results.PrimaryKey = new DataColumn[] { id };
			id.ExtendedProperties.Add("Formatter", new FormatId());
			DataColumn blob = _results.Columns.Add("blob", typeof(Byte[]));
			blob.ColumnMapping = MappingType.Hidden;
			DataColumn sample = _results.Columns.Add("sample", typeof(string));
			sample.Caption = Msg.Column.SampleId;
			sample.ExtendedProperties.Add("ColumnAdjustable", null);
			if (Channel.Instance.IsElement('O')) {
				DataColumn oxygen = _results.Columns.Add("o", typeof(double));
				oxygen.Caption = Msg.Column.Oxygen;
				oxygen.ExtendedProperties.Add("ColumnAdjustable", null);
				oxygen.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			if (Channel.Instance.IsElement('N')) {
				DataColumn nitrogen = _results.Columns.Add("n", typeof(double));
				nitrogen.Caption = Msg.Column.Nitrogen;
				nitrogen.ExtendedProperties.Add("ColumnAdjustable", null);
				nitrogen.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			DataColumn channels = _results.Columns.Add("channels", typeof(string));
			channels.Caption = Msg.Column.Channels;
			channels.ExtendedProperties.Add("ColumnAdjustable", null);
			DataColumn weight = _results.Columns.Add("weight", typeof(double));
			weight.Caption = Msg.Column.Weight;
			weight.ExtendedProperties.Add("ColumnAdjustable", null);
			weight.ExtendedProperties.Add("Formatter", new FormatWeight());
			DataColumn time = _results.Columns.Add("time", typeof(int));
			time.Caption = Msg.Column.Time;
			time.ExtendedProperties.Add("ColumnAdjustable", null);
			DataColumn application = _results.Columns.Add("application", typeof(string));
			application.Caption = Msg.Column.Application;
			application.ExtendedProperties.Add("ColumnAdjustable", null);
			for (int i = 0; i < Channel.Instance.Count; i++) {
				DataColumn channel = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
				channel.Caption = Extension.AddIndex(Msg.Column.Channel, i);
				channel.ExtendedProperties.Add("ColumnAdjustable", null);
				channel.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			for (int i = 0; i < Channel.Instance.Count; i++) {
				DataColumn area = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
				area.Caption = Extension.AddIndex(Msg.Column.Area, i);
				area.ExtendedProperties.Add("ColumnAdjustable", null);
			}
			_results.DefaultView.Sort = string.Format("{0} ASC", id.ColumnName);
		}
		#endregion // База данных
		#region Просмотр
		/// <summary>
		/// Loads the graph for the selected runs and returns info lines; null ids clear the graph
		/// to the config's TimeMax and return null. Each run takes four graph slots at id index * 4
		/// + channel, so run 1's channel 0 is slot 4. The time axis uses the largest TimeMax of the
		/// selection.
		/// </summary>
		public override string[] CurrentChanged(DateTime[] ids) {
			if (ids != null) {
				BLOBBase fb = GetBLOB(ids[0]);
				double[][] area = new double[ids.Length * 4][];
				int maxTime = fb.TimeMax;
				for (int i = 0; i < ids.Length; i++) {
					BLOBBase blob = GetBLOB(ids[i]);
					if (blob.Data != null) { for (int ch = 0; ch < blob.Data.Length; ch++) area[i * 4 + ch] = blob.Data[ch]; }
					if (blob.TimeMax > maxTime) maxTime = blob.TimeMax;
				}
				ChildGraph.LoadGraph(area, ids, maxTime, 10, null);
				ArrayList info = new ArrayList();
				// Power users get lines for the first selected run. For each channel, '*' marks a
				// channel that was off and [n] gives its sample count. Then come the stored result
				// after ApplyCorrection, with the raw stored value in brackets, and the same data
				// recomputed with the current config factors.
				if (App.UserLevel > (int)UserType.CommonUser) {
					info.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for (int i = 0; i < Channel.Instance.Count; i++) {
						string s = String.Format("- {0}: ", i);
						if (!fb.Channels[i]) s += "* ";
						if (fb.Data[i] != null) s += String.Format("[{0}]", fb.Data[i].Length);
						info.Add(s);
						double v = fb.Results[i];
						v = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), v, false);
						info.Add(String.Format("{0} ({1})", FormatResult.Format(v), fb.Results[i].ToString(App.NumberFormat)));
						v = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(fb.Data)[i], fb.SampleWeight, fb.Pressure);
						v = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), v, false);
						info.Add(String.Format("{0} ({1})", FormatResult.Format(v), v.ToString(App.NumberFormat)));
					}
				}
				// With two or more runs, O and N results below 1000 feed a mean and a deviation.
				// Each block appears only when the deviation is not NaN, and shows the relative
				// deviation d * 100 / a; for example, mean 0.002 with deviation 0.0001 shows 5 %.
				if (ids != null && ids.Length > 1) {
					ArrayList list = new ArrayList();
					ArrayList list2 = new ArrayList();
					foreach (DateTime id in ids) {
						fb = GetBLOB(id);
						double v = Common.GetResult('O', fb, false);
						if (v < 1000) list.Add(v);
						v = Common.GetResult('N', fb, false);
						if (v < 1000) list2.Add(v);
					}
					double a = App.CalculateAverage((double[])list.ToArray(typeof(double)));
					double d = App.CalculateDeviation((double[])list.ToArray(typeof(double)));
					if (!double.IsNaN(d)) {
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Oxygen"));
						info.Add(a.ToString("F5"));
						info.Add(String.Format("{0:F5} ({1:F5} %)", d, d * 100 / a));
					}
					a = App.CalculateAverage((double[])list2.ToArray(typeof(double)));
					d = App.CalculateDeviation((double[])list2.ToArray(typeof(double)));
					if (!double.IsNaN(d)) {
						info.Add(null);
						info.Add(Lngo.Txt("Devices.Data.Info.Nitrogen"));
						info.Add(a.ToString("F5"));
						info.Add(String.Format("{0:F5} ({1:F5} %)", d, d * 100 / a));
					}
				}
				return (string[])info.ToArray(typeof(string));
			} else {
				ChildGraph.LoadGraph(null, null, _config.TimeMax, 10, null);
				return null;
			}
		}
		/// <summary>
		/// Uses the id-sorted DefaultView and appends the formatted O and N values in brackets when
		/// those columns exist. For an id not in the view, Find returns -1 and the indexer throws.
		/// </summary>
		public override string GetSampleDescription(DateTime id) {
			DataRowView rw = _results.DefaultView[_results.DefaultView.Find(id)];
			String s = rw["sample"].ToString();
			if (Channel.Instance.IsElement('O')) s += String.Format(" ({0})", FormatResult.Format(rw["o"]));
			if (Channel.Instance.IsElement('N')) s += String.Format(" ({0})", FormatResult.Format(rw["n"]));
			return s;
		}
		#endregion
		#region Отчеты
		/// <summary>
		/// Field order must match the sub-items GetReportItem adds: the fixed columns, O and N when
		/// present, then per-channel blocks for result, recalculated, calibration and area. The
		/// channel loops check indices 0 to 3 with IsChannel, as GetReportItem does, and mark those
		/// fields for statistics with Display false.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields() {
			ArrayList fields = new ArrayList();
			ChildReport.FieldInfo fi;
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.DateTime; fields.Add(fi);
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.SampleId; fields.Add(fi);
			if (Channel.Instance.IsElement('O')) {
				fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Oxygen; fi.Statistic = true; fields.Add(fi);
			}
			if (Channel.Instance.IsElement('N')) {
				fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Nitrogen; fi.Statistic = true; fields.Add(fi);
			}
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Channels; fields.Add(fi);
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Weight; fields.Add(fi);
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Time; fields.Add(fi);
			fi = new ChildReport.FieldInfo(); fi.Name = Msg.Column.Application; fields.Add(fi);
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
				fi = new ChildReport.FieldInfo(); fi.Name = Extension.AddIndex(Msg.Column.Channel, i); fi.Statistic = true; fi.Display = false; fields.Add(fi);
			}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
				fi = new ChildReport.FieldInfo(); fi.Name = Extension.AddIndex(Msg.Column.Recalculated, i); fi.Statistic = true; fi.Display = false; fields.Add(fi);
			}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
				fi = new ChildReport.FieldInfo(); fi.Name = Extension.AddIndex(Msg.Column.Calibration, i); fi.Statistic = true; fi.Display = false; fields.Add(fi);
			}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
				fi = new ChildReport.FieldInfo(); fi.Name = Extension.AddIndex(Msg.Column.Area, i); fi.Statistic = true; fi.Display = false; fields.Add(fi);
			}
			return (ChildReport.FieldInfo[])fields.ToArray(typeof(ChildReport.FieldInfo));
		}
		/// <summary>
		/// Builds one report row from the view row's stored columns and from the deserialized blob.
		/// Recalculated applies the current config factors to the stored data, as CurrentChanged
		/// does, while Calibration shows the factor stored with the run.
		/// </summary>
		public override ChildReport.ItemInfo GetReportItem(DateTime id) {
			DataRowView rw = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])rw["blob"], typeof(BLOB));
			double[][] data = Common.DecodeForCalculation(blob.Data);
			ArrayList items = new ArrayList();
			ChildReport.SubItemInfo si;
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.DateTime; si.Text = FormatId.Format(id); si.Value = id; items.Add(si);
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.SampleId; si.Text = blob.SampleID.ToString(); items.Add(si);
			if (Channel.Instance.IsElement('O')) {
				si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Oxygen; si.Value = rw["o"]; si.Text = FormatResult.Format(si.Value);
				// The text keeps the formatted value; only the statistic value becomes NaN at 1000
				// or more. The channel rows below use the same limit.
				if ((double)si.Value >= 1000) si.Value = double.NaN;
				items.Add(si);
			}
			if (Channel.Instance.IsElement('N')) {
				si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Nitrogen; si.Value = rw["n"]; si.Text = FormatResult.Format(si.Value);
				if ((double)si.Value >= 1000) si.Value = double.NaN;
				items.Add(si);
			}
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Channels; si.Text = rw["channels"].ToString(); items.Add(si);
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Weight; si.Text = FormatWeight.Format(rw["weight"]); items.Add(si);
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Time; si.Text = rw["time"].ToString(); items.Add(si);
			si = new ChildReport.SubItemInfo(); si.Name = Msg.Column.Application; si.Text = rw["application"].ToString(); items.Add(si);
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
				si = new ChildReport.SubItemInfo(); si.Name = Extension.AddIndex(Msg.Column.Channel, i); si.Value = blob.Results[i]; si.Text = FormatResult.Format(si.Value);
				if ((double)si.Value >= 1000) si.Value = double.NaN;
				items.Add(si);
			}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
				// ApplyCorrection runs before the 1000 check here, whereas the stored channel
				// results above are checked as stored.
				si = new ChildReport.SubItemInfo(); si.Name = Extension.AddIndex(Msg.Column.Recalculated, i); si.Value = _config.Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
				si.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)si.Value, false);
				si.Text = FormatResult.Format(si.Value); if ((double)si.Value >= 1000) si.Value = double.NaN; items.Add(si);
			}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
				si = new ChildReport.SubItemInfo(); si.Name = Extension.AddIndex(Msg.Column.Calibration, i); si.Value = blob.Factors[i].Calibration; si.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat); items.Add(si);
			}
			for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
				// Same call and fixed arguments as the area column written by UpdateRow.
				si = new ChildReport.SubItemInfo(); si.Name = Extension.AddIndex(Msg.Column.Area, i); 
				// Всегда расчет площади по признаку линейности
				si.Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
				si.Text = ((double)si.Value).ToString(App.NumberFormat); items.Add(si);
			}
			ChildReport.ItemInfo item = new ChildReport.ItemInfo();
			item.Index = items.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return item;
		}
		#endregion // Отчеты
		#region Внешний расчет
		/// <summary>
		/// When N is present, the TC channels are the last two, starting at Count - 2, so Count 4
		/// gives 2; otherwise the result is -1. AnalysisStart reads it through Devices.Current to
		/// map channels to ADC inputs.
		/// </summary>
		public override int GetTCChannel() {
			return Channel.Instance.IsElement('N') ? Channel.Instance.Count - 2 : -1;
		}
		/// <summary>
		/// Adds one Common.GetResult value per element present, O and then N, computed from the
		/// stored blob.
		/// </summary>
		public override LimsData LimsExport(DateTime id) {
			BLOBBase blob = GetBLOB(id);
			LimsData limsData = new LimsData();
			if (Channel.Instance.IsElement('O')) {
				double result = Common.GetResult('O', blob, false);
				limsData.AddResult(LimsData.Element.o, result);
			}
			if (Channel.Instance.IsElement('N')) {
				double result = Common.GetResult('N', blob, false);
				limsData.AddResult(LimsData.Element.n, result);
			}
			return limsData;
		}
		#endregion
	}
}
