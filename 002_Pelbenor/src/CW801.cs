/*
 * Drives one instrument model: it watches hardware status updates, runs the timed analysis and the
 * alternative-gas calibration, and turns the stored results into table rows, graphs, reports,
 * statistics and LIMS values. The status handler and EnableFlow switch outputs and keep the
 * counters and alarm flags (_flowTime, _catalystTime, _noPressure, _noSwitch) that AnalysisStart's
 * wait loops read. Each finished analysis is packed into a BLOB, and every later view deserializes
 * that BLOB again from the "blob" column. DataInit must build the table before UpdateRow fills
 * rows, and Init must subscribe the handlers before the first EnableFlow call.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System;
using System.IO;
using System.Threading;
using Microsoft.VisualBasic;
using Pelbenor;

namespace Pelbenor
{
	/// <summary>
	/// Device class that pairs the generic DeviceBase workflow with a two-channel layout, five
	/// fractions per channel, and the K and W result letters used for the CO2, water and
	/// ignition-loss figures.
	/// </summary>
	public class CW801 : DeviceBase
	{
		/// <summary>
		/// This runs on every status update from PelbenorCom. It requests the ADC on every 20th update
		/// while idle, and it drives the gas-saving timer, the two alarm interlocks, the catalyst
		/// output and the baseline check, in that order.
		/// </summary>
		private void PelbenorCom_StatusUpdatedUnsafe()
		{
			//Посылаем запрос АЦП. Раньше АЦП отсылался по спецтаймеру от сервера.
			if (!Analysis.IsRunning && PelbenorCom.Counter % 20 == 0) PelbenorCom.SendAdcInternal();
			//Таймер газа сушения
			if (!Analysis.IsRunning && _config.TimeFlow > 0) {
				// Output bit 32 is the one the alarm branches below switch off and EnableFlow
				// switches on, so the gas-saving count runs only while it is set.
				if ((PelbenorCom.DigitalOutputs & 32u) != 0u) {
					// One count per status update; the limit below is twice TimeFlow, the same
					// two-counts-per-unit scale that _catalystTime and blob.Ticks use when they
					// are halved elsewhere.
					_flowTime++;
					// Example: TimeFlow 300 trips after 600 counted updates. _flowTime is not
					// reset here, so it stays at or above the limit until EnableFlow sets it back
					// to 0. That held value is what stops the alarm-recovery branches below from
					// turning the outputs back on.
					if (_flowTime >= _config.TimeFlow * 2) {
						ChildStatus.AddStatus(Msg.Status.GasSaving, true);
						// Clears bits 32 and 4 (mask 36). With bit 32 off, the outer test fails on
						// later updates, so counting stops and the status is added only once per
						// timeout.
						PelbenorCom.SetOut(0u, 36u);
					}
				}
			}
			//Защита по падению газа
			if ((PelbenorCom.DigitalInputs & 1) != 0) {
				// Input bit 1 raises the pressure alarm. The status is re-added on every update
				// while the bit stays set.
				ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
				// AnalysisStart waits in a loop while this flag is true, and EnableFlow will not
				// switch the outputs on while it is set.
				_noPressure = true;
				//Если произошла аварийная остановка - выключить насос
				if ((PelbenorCom.DigitalOutputs & 32u) != 0u) PelbenorCom.SetOut(0u, 32u);
			} else {
				// Runs on every clear update. The restart logic below runs only on the first clear
				// update after an alarm, because _noPressure is reset at once.
				ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
				if (_noPressure) {
					// Cleared before the restart test, so a later alarm on the switch input is
					// judged on its own.
					_noPressure = false;
					// The flow restarts only when the other alarm is also clear, gas saving is off
					// (TimeFlow 0 or less) or its limit has not been reached, and bit 32 is off.
					if (!_noSwitch && (_config.TimeFlow <= 0 || _flowTime < _config.TimeFlow * 2) && (PelbenorCom.DigitalOutputs & 32u) == 0u)
						PelbenorCom.SetOut(36u, 0u);
				}
			}
			//Защита по выключателям питания
			if ((PelbenorCom.DigitalInputs & 2) != 0) {
				// Input bit 2 raises the power-switch alarm. Unlike the pressure branch, which
				// clears only bit 32, this one clears both 32 and 4.
				ChildStatus.AddStatus(Msg.Status.Error.PowerSwitch3, true);
				_noSwitch = true;
				//Если произошла аварийная остановка - выключить насос
				if ((PelbenorCom.DigitalOutputs & 32u) != 0u) PelbenorCom.SetOut(0u, 36u);
			} else {
				// Mirrors the pressure branch: the status is removed on every clear update, and
				// outputs 36 are restored only on the transition out of the alarm.
				ChildStatus.DeleteStatus(Msg.Status.Error.PowerSwitch3);
				if (_noSwitch) {
					_noSwitch = false;
					// Same restart rule as the pressure branch, with the roles of the two flags
					// swapped. Both alarms must be clear and the gas-saving limit must not have
					// been reached.
					if (!_noPressure && (_config.TimeFlow <= 0 || _flowTime < _config.TimeFlow * 2) && (PelbenorCom.DigitalOutputs & 32u) == 0u)
						PelbenorCom.SetOut(36u, 0u);
				}
			}

			//Выключение катализатора
			if (_config.CatalystFurnaceTime > 0) {
				// With a positive catalyst time, bit 2 is forced on. The counter restarts from 0
				// only when the bit was off, so _catalystTime counts the updates since the output
				// last came on.
				if ((PelbenorCom.DigitalOutputs & 2u) == 0u) {
					PelbenorCom.SetOut(2u, 0u);
					_catalystTime = 0;
				}
				// AnalysisStart compares _catalystTime / 2 against CatalystFurnaceTime in seconds.
				// Example: 600 s needs 1200 updates with bit 2 on.
				_catalystTime++;
			}
			else {
				// A time of 0 (the setter turns negatives into 0) turns bit 2 off and resets the
				// counter, so a later positive setting starts counting from zero.
				if ((PelbenorCom.DigitalOutputs & 2u) != 0u) {
					PelbenorCom.SetOut(0u, 2u);
					_catalystTime = 0;
				}
			}
			//Detector zero setting
			Common.BaselineCheck();
		}
		//Запуск отсчёта газа по команде или по дверце
		private void EnableFlow() {
			// Called once from Init and again on every Hook.Event. It does nothing during an
			// analysis or in offline mode.
			if (!Analysis.IsRunning && !App.IsOfflineMode) {
				// Resets the gas-saving timeout. This is the only place _flowTime goes back to 0,
				// which lets the status handler count again.
				ChildStatus.DeleteStatus(Msg.Status.GasSaving);
				_flowTime = 0;
				// Switches bits 32 and 4 on only when neither alarm flag is set. Both flags start
				// true, so the call made from Init leaves the outputs off, and the first clear
				// status update turns them on through the recovery branches.
				if (!_noSwitch && !_noPressure && (PelbenorCom.DigitalOutputs & 32u) == 0u)
					PelbenorCom.SetOut(36u, 0u);
			}
		}

		/// <summary>
		/// Rebuilds the display columns of one result row from its serialized BLOB. The column
		/// names must match those created in DataInit, because the DataRow indexer throws for an
		/// unknown name.
		/// </summary>
		protected override void UpdateRow(DataRow row)
		{
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			row["sample"] = blob.SampleID;
			row["weight"] = blob.SampleWeight;
			// Ticks advance once per analysis loop pass, and halving them gives the time value
			// shown (e.g. 241 ticks become 120, with integer division).
			row["time"] = blob.Ticks / 2;
			row["application"] = blob.Application;
			double[][] data;
			for (int i = 0; i < Channel.Instance.Count; i++) {
				// Column names join channel and fraction index with no separator, e.g. channel 1,
				// fraction 2 becomes "fraction12". Fraction values pass through the same unit
				// correction used for the per-channel results.
				for (int j = 0; j < 5; j++)
					row["fraction" + i + j] = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), blob.Fractions[i][j], false);
			}
			row["c"] = Common.GetResult('K', blob, false);
			row["w"] = Common.GetResult('W', blob, false);
			// Ignition loss is the sum of the W and K results, computed with the same arguments as
			// the two columns above.
			row["ignitionlost"] = Common.GetResult('W', blob, false) + Common.GetResult('K', blob, false);
			// Decodes the stored raw series once. These decoded series feed the area columns and
			// nothing else in this method.
			data = Common.DecodeForCalculation(blob.Data);
			for (int i = 0; i < Channel.Instance.Count; i++) {
				// Channels that were off during the analysis get NaN for both result and area, so
				// the columns exist for every channel even when no data was recorded.
				if (blob.Channels[i]) {
					row[Extension.AddIndex("channel", i)] = blob.Results[i];
					// The area uses only the channel's stored linearity. The remaining arguments
					// are fixed (1, 1, 1, null, 0, 100) instead of the sample weight and pressure
					// that AnalysisStart passes.
					row[Extension.AddIndex("area", i)] = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
				}
				else {
					row[Extension.AddIndex("channel", i)] = double.NaN;
					row[Extension.AddIndex("area", i)] = double.NaN;
				}
			}
			row["channels"] = Common.DecodeChannels(blob.Channels);
		}

		/// <summary>
		/// Looks the row up by its DateTime primary key and deserializes its BLOB. Any failure,
		/// including an id that has no row (Find returns null and the indexer then throws), is
		/// logged and turned into a null return.
		/// </summary>
		public override BLOBBase GetBLOB(DateTime id)
		{
			BLOBBase result;
			try {
				result = (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
			} catch (Exception e) {
				App.DumpError(e, "Can't CW801.GetBLOB for id = " + id);
				result = null;
			}
			return result;
		}
		
		private void ChildAnalysis_FurnaceAlternative() {
			// Resets the heater and then reads the alternative-furnace flag from the profile.
			// While _tic is true, AnalysisStart skips the heater-stability wait, the
			// alternative-gas offset subtraction and the fraction-program timing.
			Heater.Reset();
			_tic = Profile.Instance.ChildAnalysisAlternativeFurnace;
		}

		public override bool StartupTest()
		{
			// A failed configuration-file check stops the startup test before any hardware is
			// touched, and this check also runs in offline mode.
			if (!Common.CheckConfigFiles(typeof(Config), null, null))
				return false;
			if (!App.IsOfflineMode) {
				// The controller must not report version 2; if it does, the test fails with the
				// version shown in the log.
				if (PelbenorCom.IsVersion2) {
					FormStartup.LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
					return false;
				}
				ushort val = 0;
				// Only the low 15 output bits are compared with zero, so bit 0x8000 is ignored.
				// Example: outputs 0x24 are logged as "36, 0", then zero is written to the outputs
				// and stored.
				if (val != (PelbenorCom.DigitalOutputs & 0x7fff)) {
					FormStartup.LogMessage(Msg.Startup.Eeprom, FormStartup.StateUpdateMode.None);
					FormStartup.LogMessage(string.Format("{0}, {1}", PelbenorCom.DigitalOutputs, val), FormStartup.StateUpdateMode.None);
					PelbenorCom.DigitalOutputs = val;
					PelbenorCom.SendStoreOutputs(val);
				}
			}
			return true;
		}
		
		public override void Init(FormMain parent, bool config)
		{
			// Creates the MDI child windows. Linearity and MP calibration are added only for users
			// above CommonUser.
			new ChildComTest().MdiParent = parent;
			if (App.UserLevel > (int)UserType.CommonUser) {
				new ChildLinearity().MdiParent = parent;
				new ChildMPCalibration().MdiParent = parent;
			}
			new ChildState().MdiParent = parent;
			ChildState.ShowItems(ChildState.Item.CHS501);
			new ChildHeater().MdiParent = parent;
			new ChildBaseLineOld().MdiParent = parent;
			new ChildConfig().MdiParent = parent;
			new ChildGraph(10, false).MdiParent = parent;
			// The handler is attached before the analysis window is created.
			ChildAnalysis.FurnaceAlternative += ChildAnalysis_FurnaceAlternative;
			new ChildAnalysis().MdiParent = parent;
			ChildAnalysis.ShowItems(ChildAnalysis.Item.CW801);
			if (Profile.Instance.TICFurnace) {
				ChildAnalysis.ShowItems(ChildAnalysis.Item.AlternativeFurnace);
			}
			new ChildDataBase().MdiParent = parent;
			new ChildStatus().MdiParent = parent;
			new ChildReport().MdiParent = parent;
			new ChildLoader(false).MdiParent = parent;
			new ChildCalibrate().MdiParent = parent;
			// From here on, every status update runs the interlock and timer logic, and every
			// Hook.Event restarts the gas-saving timeout.
			PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
			Hook.Event += EnableFlow;
			// The first call only resets _flowTime and clears the gas-saving status, because both
			// alarm flags still start out true.
			EnableFlow();
			// The base is always called with true, whatever value the config argument holds.
			base.Init(parent, true);
		}

		public override void CreateProfile()
		{
			// Starts from a fresh Config and then overrides linearity per channel letter: 10 for
			// 'K' and 30 for 'W'. Other letters keep the default.
			_config = new Config();
			for (int i = 0; i < Channel.Instance.Count; i++) {
				if (Channel.Instance.Channels[i] == 'K') _config.Factors[i].Linearity = 10;
				if (Channel.Instance.Channels[i] == 'W') _config.Factors[i].Linearity = 30;
			}
			_config.CO2 = true;
			if (Profile.Instance.NewIR)
				_config.BaseLineOldDeviation = 5;
			Deinit();
			// One visibility flag per fraction column plus one more, with only the first shown.
			// Example: 2 channels give 11 flags, index 0 true.
			Profile.Instance.ChildDataBaseState.Visible = new bool[Channel.Instance.Count * 5 + 1];
			Profile.Instance.ChildDataBaseState.Visible[0] = true;
			for (int i = 1; i < Channel.Instance.Count * 5; i++) Profile.Instance.ChildDataBaseState.Visible[i] = false;
			ChildGraph.InitColors();
			ChildBaseLineOld.InitColors();
		}

		public override ConfigBase GetConfig()
		{
			// Created on first use, so callers never get null even before CreateProfile or
			// SetConfig has run.
			if (_config == null) _config = new Config();
			return _config;
		}

		public override void SetConfig(ConfigBase config)
		{
			// The typed field is set before base.SetConfig, so this class already sees the new
			// configuration by the time the base code runs. A config of any other type throws
			// InvalidCastException here.
			_config = (Config)config;
			base.SetConfig(config);
		}

		public override bool AnalysisStart(double sampleWeight, string sampleId)
		{
			// A sample weight of -2 selects the alternative-gas calibration instead of a
			// measurement. Both paths return false as soon as Analysis.IsStop is seen in a wait,
			// and true otherwise.
			using (ComWait w = new ComWait()) {
				//Копия конфигурации
				Config c = (Config)_config.Clone();
				//Тест альтернативного газа
				if (sampleWeight == -2) {
					//Получение офсетов
					double[] val = new double[2], val1 = new double[2];
					//Подождать снятия тревог и стабилизации пуфера и детектора
					while (_noPressure || _noSwitch) {
						w.Wait();
						if (Analysis.IsStop) {
							return false;
						}
					}
					//Stabilizing gas pressure
					ChildStatus.SetStatus(Msg.Status.Baseline);
					// Calibration starts only after both alarms are clear and the baseline reports
					// stable.
					while (!ChildBaseLineOld.IsStable) {
						w.Wait();
						if (Analysis.IsStop) {
							return false;
						}
					}
					ChildStatus.SetStatus(Msg.Status.AlternativeGasCalibrate);
					//Газ-носитель
					Heater.AlternativeGas = false;
					// 120 waits are shown as 0 to 59 out of 60 (i / 2). This first pass with
					// carrier gas records nothing.
					for (int i = 0; i < 120; i++) {
						ChildStatus.SetInfo(Msg.Status.Info.AlternativeGas1 + " " + (i / 2) + " / 60");
						w.Wait();
						if (Analysis.IsStop) {
							return false;
						}
					}
					for (int i = 0; i < 120; i++) {
						ChildStatus.SetInfo(Msg.Status.Info.AlternativeGas1 + " " +
						                    (i / 2) + " / 60" + "\n" +
						                    val[0].ToString("F3", App.NumberFormat) + Msg.Units.Volt + "\n" +
						                    val[1].ToString("F3", App.NumberFormat) + Msg.Units.Volt);
						w.Wait();
						// Overwritten on every wait, so the value kept is the average at the last
						// wait. The text shows the reading from the previous wait.
						val[0] = ChildBaseLineOld.Average(0);
						val[1] = ChildBaseLineOld.Average(1);
						if (Analysis.IsStop) {
							return false;
						}
					}
					//Альтернативный газ
					Heater.AlternativeGas = true;
					// Switches to the alternative gas and repeats the same settle-then-read
					// pattern, putting the readings in val1.
					for (int i = 0; i < 120; i++) {
						ChildStatus.SetInfo(Msg.Status.Info.AlternativeGas2 + " " + (i / 2) + " / 60");
						w.Wait();
						if (Analysis.IsStop) {
							return false;
						}
					}
					for (int i = 0; i < 120; i++) {
						ChildStatus.SetInfo(Msg.Status.Info.AlternativeGas2 + " " +
						                    (i / 2) + " / 60" + "\n" +
						                    val[0].ToString("F3", App.NumberFormat) + Msg.Units.Volt + " / " +
						                    val1[0].ToString("F3", App.NumberFormat) + Msg.Units.Volt + "\n" +
						                    val[1].ToString("F3", App.NumberFormat) + Msg.Units.Volt + " / " +
						                    val1[1].ToString("F3", App.NumberFormat) + Msg.Units.Volt);
						w.Wait();
						val1[0] = ChildBaseLineOld.Average(0);
						val1[1] = ChildBaseLineOld.Average(1);
						if (Analysis.IsStop) {
							return false;
						}
					}
					//Подсчёт офсетов
					_config.AlternativeGasOffsetArray[0] = (val1[0] - val[0]) * 1000;
					_config.AlternativeGasOffsetArray[1] = (val1[1] - val[1]) * 1000;
				} else {
					//Подождать снятия тревог
					while (_noPressure || _noSwitch) {
						w.Wait();
						if (Analysis.IsStop) {
							return false;
						}
					}
					//Выжигание катализатора
					ChildStatus.SetStatus(Msg.Status.CatalystFurnace);
					// Skipped when CatalystFurnaceTime is 0. Otherwise the loop polls every 500 ms
					// until the status handler's counter reaches twice the setting. Example: 600 s
					// and _catalystTime 1000 show 100 s remaining.
					while (c.CatalystFurnaceTime > 0 && _catalystTime / 2 < c.CatalystFurnaceTime) {
						ChildStatus.SetInfo(Msg.Status.Info.CatalystFurnace + " " +
						           App.TimeFromSeconds(c.CatalystFurnaceTime - (_catalystTime / 2), true));
						Thread.Sleep(500);
						if (Analysis.IsStop) {
							return false;
						}
					}
					//Проверка потока от датчика перепада давления
					ChildStatus.SetInfo(null);
					// The flow error is shown as the status while waiting, and replaced when the
					// flow check passes.
					ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
					while (!ChildState.IsFlowOk) {
						w.Wait();
						if (Analysis.IsStop) {
							return false;
						}
					}
					//Stabilizing temperature
					ChildStatus.SetStatus(Msg.Status.FurnaceTemperature);
					// With the alternative furnace (_tic) selected, the heater-stability wait is
					// skipped entirely.
					while (!_tic && !Heater.IsStable) {
						w.Wait();
						if (Analysis.IsStop) {
							return false;
						}
					} 
					//Stabilizing carrier gas pressure and IR detectors
					ChildStatus.SetStatus(Msg.Status.Beep);
					// This beep plays only when the baseline is not yet stable, so a start that is
					// already stable goes straight on.
					if (c.AnalysisStartBeep && !ChildBaseLineOld.IsStable) Beep.Play(true, c.BeepWav);
					ChildStatus.SetStatus(Msg.Status.Baseline);
					while (!ChildBaseLineOld.IsStable) {
						w.Wait();
						if (Analysis.IsStop) {
							return false;
						}
					}
					// The baseline monitor is stopped once it is stable. The averages read into
					// the BLOB below are taken after this call.
					ChildBaseLineOld.Stop();
					ChildStatus.SetStatus(Msg.Status.Beep);
					if (c.AnalysisStartBeep) Beep.Play(false, c.BeepWav);
					HeaterFraction.StartAnalysis(_tic);
					// Analysis start
					ArrayList[] chs = new ArrayList[Channel.Instance.Count];
					for (int i = 0; i < Channel.Instance.Count;        i++)
						chs[i] = new ArrayList(c.TimeMinArray[i]*2);
					List<double> tempList = new List<double>();
					BLOB blob = BLOB.Create();
					blob.SampleID = sampleId;
					blob.SampleWeight = sampleWeight;
						blob.TimeMax = c.TimeMax;
					// Ticks is also reset just before the loop, so the loop always starts counting
					// from zero.
					blob.Ticks = 0;
					blob.Application = c.Name;
					blob.Pressure = ChildState.AtmosphericPressure;
					for (int i = 0; i < Channel.Instance.Count; i++)
						blob.Averages[i] = ChildBaseLineOld.Average(i);
					blob.Averages[1] *= c.SensitiveFactor;
					// Only the first two channels can be measured, and each needs both the
					// hardware channel and its config switch. Channels 2 and 3 are always off.
					if (Channel.Instance.IsChannel(0) && c.Channel1) blob.Channels[0] = true;
					if (Channel.Instance.IsChannel(1) && c.Channel2) blob.Channels[1] = true;
					blob.Channels[2] = false; 
					blob.Channels[3] = false; 
					blob.Comporator = c.ComporatorArray;
					for (int i = 0; i < Channel.Instance.Count; i++)
						blob.Factors[i] = (Factor)c.Factors[i].Clone();
					Comparator comparator = new Comparator(c);
					// The channel list joins the numbers of the enabled channels, e.g. "12" when
					// both are on.
					string info = Msg.Status.Info.SampleId + ": " + sampleId + "\n" +
						Msg.Status.Info.SampleWeight + ": " + sampleWeight + "\n" +
						Msg.Status.Info.Channels + ": " +
						(blob.Channels[0] ? "1" : "") +
						(blob.Channels[1] ? "2" : "") +
						(blob.Channels[2] ? "3" : "") +
						(blob.Channels[3] ? "4" : "") + "\n";
					ChildStatus.SetStatus(Msg.Status.Analysis);
					blob.Ticks = 0;
					while(true) {
						// A false return from Wait is only logged. The loop goes on, so a timeout
						// does not end the analysis.
						if (!w.Wait()) {
							App.DumpError(null, "Analysis error - timeout");
						}
						//Прерывание
						if (Analysis.IsStop) break;
						//Analysis prolongation
						if (HeaterFraction.Analysis(blob, comparator, blob.Fractions, _tic)) break;
						//Сохранение данных
						for (int i = 0; i < Channel.Instance.Count; i++) {
							// A channel stops collecting once the comparator marks it stopped,
							// while the other channel keeps going.
							if (blob.Channels[i] && !comparator.IsStopped[i]) {
								double result1 = PelbenorCom.Adc[i];
								// The calibrated alternative-gas offset is subtracted only when a
								// fraction program is set and the alternative furnace is not in
								// use.
								if (!_tic && !HeaterFraction.IsEmpty) result1 -= c.AlternativeGasOffsetArray[i]/1000;
								// NewIR example: average 2.0 V, reading 1.5 V and factor 10 give
								// 0.5 × 10 / (10 − 8 + 2.0) = 1.25. Otherwise the result is the
								// reading minus the average, here −0.5.
								double result = Profile.Instance.NewIR ?
									(blob.Averages[i] - result1) * Profile.Instance.NewIRFactor[i] /
									(Profile.Instance.NewIRFactor[i] - 8 + blob.Averages[i]) :
									result1 - blob.Averages[i];
								chs[i].Add(result);
								// The whole list is copied into the BLOB on every pass, so
								// blob.Data always holds the full series so far for the graph and
								// the end check.
								blob.Data[i] = (double[])chs[i].ToArray(typeof(double));
							}
						}
						//Сохранение температуры
						tempList.Add(Heater.AverageTemperature);
						//Заполнение графика
						ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10,
						                     new double[][] {tempList == null ? null : tempList.Select(o => o/100).ToArray()});
						//Проверка на окончание анализа
						if (comparator.EndCheck(blob, c, !HeaterFraction.IsEmpty && !_tic)) break;
						//Handling time and information
						string info1 = info + Msg.Status.Info.Time + ": " + blob.Ticks / 2;
						// With a fraction program, the stage description replaces the "/TimeMax"
						// total.
						if (!HeaterFraction.IsEmpty && !_tic) info1 += HeaterFraction.GetStageInfo();
						else info1 += "/" + blob.TimeMax;
						ChildStatus.SetInfo(info1);
						//Дальше по таймеру
						blob.Ticks++;
					}
					ChildStatus.SetInfo(null);
					//Если своевременно прервали, собираем данные
					if (!Analysis.IsAbort) {
						// Temperatures are truncated to int for storage. Readers divide them by
						// 100 again.
						blob.Temperature = tempList.Select(o => (int)o).ToArray();
						// Under a fraction program, the elapsed time replaces the configured
						// maximum. Example: 901 ticks give 450.
						if (!HeaterFraction.IsEmpty && !_tic) blob.TimeMax = blob.Ticks / 2;
						double[][] data = Common.DecodeForCalculation(blob.Data);
						for (int i = 0; i < Channel.Instance.Count; i++)
							blob.Results[i] = blob.Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
						//Пихаем в хранилище
						ResultAdd(blob);
						//Pass results to the State window
                        ChildStatus.SetResults(blob, new FormatResult(), 'K', 'W', ' ', ' ');
					}
					// Reached by every path that leaves the loop, so the stop beep also plays
					// after an abort.
					ChildStatus.SetStatus(Msg.Status.Beep);
					//Звук окончания анализа
					if (c.AnalysisStopBeep) Beep.Play(false, c.BeepWav);
				}
			}
			return true;
		}


		public override void DataInit()
		{
			// Rebuilds the result table from scratch. UpdateRow and the report methods read
			// columns by the names created here.
			_results = new DataTable();
			DataColumn column = _results.Columns.Add("id", typeof(DateTime));
			column.Caption = Msg.Column.DateTime;
			// The DateTime id is the primary key that GetBLOB uses with Rows.Find.
			_results.PrimaryKey = new DataColumn[] {column};
			column.ExtendedProperties.Add("Formatter", new FormatId());
			column = _results.Columns.Add("blob", typeof(byte[]));
			// Hidden from display, but it holds the serialized BLOB that every other view
			// deserializes again.
			column.ColumnMapping = MappingType.Hidden;
			column = _results.Columns.Add("sample", typeof(string));
			column.Caption = Msg.Column.SampleId;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			for (int i = 0; i < Channel.Instance.Count; i++) {
				for (int j = 0; j < 5; j++) {
					column = _results.Columns.Add("fraction" + i + j, typeof(double));
					// Captions count from 1 while the names count from 0. Example: "fraction00"
					// gets the caption Fraction + "11".
					column.Caption = Msg.Column.Fraction + (i+1) + (j+1);
					column.ExtendedProperties.Add("ColumnAdjustable", null);
					column.ExtendedProperties.Add("Formatter", new FormatResult());
				}
			}
			column = _results.Columns.Add("c", typeof(double));
			column.Caption = Msg.Units.CO2;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			column.ExtendedProperties.Add("Formatter", new FormatResult());
			column = _results.Columns.Add("w", typeof(double));
			column.Caption = Msg.Column.Water;
			column.ExtendedProperties.Add("ColumnAdjustable", null);
			column.ExtendedProperties.Add("Formatter", new FormatResult());
			column = _results.Columns.Add("ignitionlost", typeof(double));
			column.Caption = Msg.Column.IgnitionLoss;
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
			for (int i = 0; i < Channel.Instance.Count; i++) {
				column = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
				column.Caption = Extension.AddIndex(Msg.Column.Channel, i);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
				column.ExtendedProperties.Add("Formatter", new FormatResult());
			}
			for (int i = 0; i < Channel.Instance.Count; i++) {
				column = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
				column.Caption = Extension.AddIndex(Msg.Column.Area, i);
				column.ExtendedProperties.Add("ColumnAdjustable", null);
			}
			// DataView.Find searches on the sort key, so GetSampleDescription and GetReportItem
			// rely on this sort by id.
			_results.DefaultView.Sort = string.Format("{0} ASC", "id");
		}
		
		public override string[] CurrentChanged(DateTime[] ids)
		{
			// Null ids clear the graph to the configured TimeMax. Otherwise the method returns
			// information lines for the first selected result.
			if (ids != null) {
				BLOBBase blob = GetBLOB(ids[0]);
				// Four series slots per selected result. Result i fills slots 4i to 4i+3, and
				// missing channels leave null gaps.
				double[][] data = new double[ids.Length * 4][];
				double[][] temp = new double[ids.Length][];
				int timemax = ((BLOB)blob).TimeMax;
				for (int i = 0; i < ids.Length; i++) {
					BLOBBase localblob = GetBLOB(ids[i]);
					temp[i] = ((BLOB)localblob).Temperature == null ? null :
						((BLOB)localblob).Temperature.Select(o => (double)o/100).ToArray();
					if (localblob.Data != null)
						for (int j = 0; j < localblob.Data.Length; j++)
							data[i * 4 + j] = localblob.Data[j];
					// The graph width is the longest TimeMax among the selected results.
					if (localblob.TimeMax > timemax) timemax = localblob.TimeMax;
				}
				ChildGraph.LoadGraph(data, ids, timemax, 10, temp);
				ArrayList l = new ArrayList();
				//PowerUser extension
				if (App.UserLevel > (int)UserType.CommonUser) {
					l.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
					for (int i = 0; i < Channel.Instance.Count; i++) {
						string s = string.Format("- {0}: ", i);
						if (!blob.Channels[i]) s += "* ";
						if (blob.Data[i] != null) s += string.Format("[{0}]", blob.Data[i].Length);
						l.Add(s);
						double result = blob.Results[i];
						result = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), result, false);
						l.Add(string.Format("{0} ({1})",
						                    FormatResult.Format(result), blob.Results[i].ToString(App.NumberFormat)));
						// Recomputes with the live _config factors, not the ones saved in the
						// BLOB, so the two figures differ after a recalibration.
						result = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure);
						result = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), result, false);
						l.Add(string.Format("{0} ({1})",
						                    FormatResult.Format(result), result.ToString(App.NumberFormat)));
					}
				}
				//Average and quadratic deviation
				if (ids != null && ids.Length > 1) {
					ArrayList k = new ArrayList();
					ArrayList w = new ArrayList();
					ArrayList i = new ArrayList();
					foreach (DateTime id in ids) {
						blob = GetBLOB(id);
						double result = Common.GetResult('K', blob, false);
						// Values of 1000 or more are left out of the statistics. Each of the three
						// series filters on its own value.
						if (result < 1000) k.Add(result);
						result = Common.GetResult('W', blob, false);
						if (result < 1000) w.Add(result);
						result = Common.GetResult('K', blob, false) + Common.GetResult('W', blob, false);
						if (result < 1000) i.Add(result);
					}
					double average = App.CalculateAverage((double[])k.ToArray(typeof(double)));
					double deviation = App.CalculateDeviation((double[])k.ToArray(typeof(double)));
					// A NaN deviation skips the section. The relative figure is the deviation over
					// the average times 100, e.g. 0.01 over 2.0 gives 0.50000 %.
					if (!double.IsNaN(deviation)) {
						l.Add(null);
						l.Add(Lngo.Txt("Devices.Data.Info.CO2"));
						l.Add(average.ToString("F5"));
						l.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
					average = App.CalculateAverage((double[])w.ToArray(typeof(double)));
					deviation = App.CalculateDeviation((double[])w.ToArray(typeof(double)));
					if (!double.IsNaN(deviation)) {
						l.Add(null);
						l.Add(Lngo.Txt("Devices.Data.Info.Water"));
						l.Add(average.ToString("F5"));
						l.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
					average = App.CalculateAverage((double[])i.ToArray(typeof(double)));
					deviation = App.CalculateDeviation((double[])i.ToArray(typeof(double)));
					if (!double.IsNaN(deviation)) {
						l.Add(null);
						l.Add(Lngo.Txt("Devices.Data.Info.IgnitionLoss"));
						l.Add(average.ToString("F5"));
						l.Add(string.Format("{0:F5} ({1:F5} %)", deviation, deviation * 100 / average));
					}
				}
				return (string[])l.ToArray(typeof(string));
			} else {
				ChildGraph.LoadGraph(null, null, _config.TimeMax, 10, null);
				return null;
			}
		}
		
		public override string GetSampleDescription(DateTime id)
		{
			// Find returns a DefaultView index, which works only because DataInit sorts the view
			// by id.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			string info = row["sample"].ToString();
			info += string.Format(" ({0})", FormatResult.Format(row["c"]));
			info += string.Format(" ({0})", FormatResult.Format(row["w"]));
			return info;
		}

		/// <summary>
		/// Lists report columns for two channels. GetReportItem builds sub-items with the same
		/// names and formatting calls.
		/// </summary>
		public override ChildReport.FieldInfo[] GetReportFields()
		{
			ArrayList l = new ArrayList();
			ChildReport.FieldInfo fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.DateTime;
			l.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.SampleId;
			l.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Carbon;
			fi.Statistic = true;
			l.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Water;
			fi.Statistic = true;
			l.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.IgnitionLoss;
			fi.Statistic = true;
			l.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Channels;
			l.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Weight;
			l.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Time;
			l.Add(fi);
			fi = new ChildReport.FieldInfo();
			fi.Name = Msg.Column.Application;
			l.Add(fi);
			// The per-channel groups (results, recalculated values, calibrations and fractions)
			// are marked Statistic and not displayed.
			for (int i = 0; i < 2; i++) {
				fi = new ChildReport.FieldInfo();
				fi.Name = Extension.AddIndex(Msg.Column.Channel, i);
				fi.Statistic = true;
				fi.Display = false;
				l.Add(fi);
			}
			for (int i = 0; i < 2; i++) {
				fi = new ChildReport.FieldInfo();
				fi.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
				fi.Statistic = true;
				fi.Display = false;
				l.Add(fi);
			}
			for (int i = 0; i < 2; i++) {
				fi = new ChildReport.FieldInfo();
				fi.Name = Extension.AddIndex(Msg.Column.Calibration, i);
				fi.Statistic = true;
				fi.Display = false;
                l.Add(fi);
            }
			for (int i = 0; i < 2; i++) {
				for (int j = 0; j < 5; j++) {
					fi = new ChildReport.FieldInfo();
					fi.Name = Extension.AddIndex(Extension.AddIndex(Msg.Column.Fraction, i), j);
					fi.Statistic = true;
					fi.Display = false;
					l.Add(fi);
				}
			}
			return (ChildReport.FieldInfo[])l.ToArray(typeof(ChildReport.FieldInfo));
		}
		
		public override ChildReport.ItemInfo GetReportItem(DateTime id)
		{
			// Reads the row through the id-sorted view and the BLOB from its hidden column. The
			// raw series are decoded once for the recalculation and area values.
			DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
			BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
			double[][] data = Common.DecodeForCalculation(blob.Data);
			ArrayList l = new ArrayList();
			ChildReport.SubItemInfo si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.DateTime;
			si.Text = FormatId.Format(id);
			si.Value = id;
			l.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.SampleId;
			si.Text = blob.SampleID.ToString();
			l.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Carbon;
			si.Value = row["c"];
			si.Text = FormatResult.Format(si.Value);
			// Values of 1000 or more keep their formatted text, but their numeric Value becomes
			// NaN.
			if ((double)si.Value >= 1000) si.Value = double.NaN;
			l.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Water;
			si.Value = row["w"];
			si.Text = FormatResult.Format(si.Value);
			if ((double)si.Value >= 1000) si.Value = double.NaN;
			l.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.IgnitionLoss;
			si.Value = row["ignitionlost"];
			si.Text = FormatResult.Format(si.Value);
			if ((double)si.Value >= 1000) si.Value = double.NaN;
			l.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Channels;
			si.Text = row["channels"].ToString();
			l.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Weight;
			si.Text = FormatWeight.Format(row["weight"]);
			l.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Time;
			si.Text = row["time"].ToString();
			l.Add(si);
			si = new ChildReport.SubItemInfo();
			si.Name = Msg.Column.Application;
			si.Text = row["application"].ToString();
			l.Add(si);
			for (int i = 0; i < 2; i++) {
				si = new ChildReport.SubItemInfo();
				si.Name = Extension.AddIndex(Msg.Column.Channel, i);
				si.Value = blob.Results[i];
				si.Text = FormatResult.Format(si.Value);
				if ((double)si.Value >= 1000) si.Value = double.NaN;
				l.Add(si);
			}
			for (int i = 0; i < 2; i++) {
				si = new ChildReport.SubItemInfo();
				si.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
				// Recalculated with the current configuration's factors, then unit-corrected, like
				// the power-user line in CurrentChanged.
				si.Value = _config.Factors[i].CalculateResult(data[i], blob.SampleWeight, blob.Pressure);
				si.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)si.Value, false);
				si.Text = FormatResult.Format(si.Value);
				if ((double)si.Value >= 1000) si.Value = double.NaN;
				l.Add(si);
			}
			for (int i = 0; i < 2; i++) {
				si = new ChildReport.SubItemInfo();
				si.Name = Extension.AddIndex(Msg.Column.Calibration, i);
				si.Value = blob.Factors[i].Calibration;
				si.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
				l.Add(si);
			}
			for (int i = 0; i < 2; i++) {
				// Area entries are added only for channels the hardware has, so the item count
				// depends on the channel setup.
				if (Channel.Instance.IsChannel(i)) {
					si = new ChildReport.SubItemInfo();
					si.Name = Extension.AddIndex(Msg.Column.Area, i);
					si.Value = Factor.CalculateResult(data[i], blob.Factors[i].Linearity, 1, 1, 1, null, 0, 100);
					si.Text = ((double)si.Value).ToString(App.NumberFormat);
					l.Add(si);
				}
			}
			
			for (int i = 0; i < 2; i++) {
				for (int j = 0; j < 5; j++) {
					si = new ChildReport.SubItemInfo();
					si.Name = Extension.AddIndex(Extension.AddIndex(Msg.Column.Fraction, i), j);
					si.Value = row["fraction" + i + j];
					si.Text = FormatResult.Format(si.Value);
					if ((double)si.Value >= 1000) si.Value = double.NaN;
					l.Add(si);
				}
			}
			ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
			ii.Index = l.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
			return ii;
		}

		public override void ChangeUnits()
		{
			// Does nothing before DataInit has created the table.
			if (_results == null) return;
			base.ChangeUnits();
			// The CO2 switch changes only the caption of the "c" column. The stored values are
			// left as they are.
			_results.Columns["c"].Caption = _config.CO2 ? Msg.Units.CO2 : Msg.Units.C;
			ChildDataBase.AssingData();
		}

		public override LimsData LimsExport(DateTime id)
		{
			BLOB blob = GetBLOB(id) as BLOB;
			LimsData limsData = new LimsData();
			// Fractions are exported for each channel the hardware has, straight from the BLOB and
			// without unit correction.
			if (Channel.Instance.IsChannel(0)) {
				limsData.AddResult(LimsData.Element.f11, blob.Fractions[0][0]);
				limsData.AddResult(LimsData.Element.f12, blob.Fractions[0][1]);
				limsData.AddResult(LimsData.Element.f13, blob.Fractions[0][2]);
				limsData.AddResult(LimsData.Element.f14, blob.Fractions[0][3]);
				limsData.AddResult(LimsData.Element.f15, blob.Fractions[0][4]);
			}
			if (Channel.Instance.IsChannel(1)) {
				limsData.AddResult(LimsData.Element.f21, blob.Fractions[1][0]);
				limsData.AddResult(LimsData.Element.f22, blob.Fractions[1][1]);
				limsData.AddResult(LimsData.Element.f23, blob.Fractions[1][2]);
				limsData.AddResult(LimsData.Element.f24, blob.Fractions[1][3]);
				limsData.AddResult(LimsData.Element.f25, blob.Fractions[1][4]);
			}
			// The CO2 value uses the true flag, while the water value below uses false.
			double c = Common.GetResult('K', blob, true);
			limsData.AddResult(LimsData.Element.co2, c);
			// Example: a co2 value of 36.64 exports carbon as 10.
			double carbon = c / 3.664;
			limsData.AddResult(LimsData.Element.c, carbon);
			double h2o = Common.GetResult('W', blob, false);
			limsData.AddResult(LimsData.Element.h2o, h2o);
			return limsData;
		}

		
		/// <summary>
		/// Replaced by CreateProfile and SetConfig, and created lazily by GetConfig. AnalysisStart
		/// works on a clone, except for the calibration offsets.
		/// </summary>
		private Config _config = null;
		/// <summary>
		/// Status updates counted while output bit 32 is on. EnableFlow resets it.
		/// </summary>
		private int _flowTime = 0;
		/// <summary>
		/// Status updates counted since catalyst output bit 2 came on, compared in halves against
		/// CatalystFurnaceTime.
		/// </summary>
		private int _catalystTime = 0;
		/// <summary>
		/// Set by ChildAnalysis_FurnaceAlternative and read throughout AnalysisStart.
		/// </summary>
		private bool _tic = false;
		/// <summary>
		/// Starts true, so nothing switches on until the first status update has seen the switch
		/// input clear.
		/// </summary>
		private bool _noSwitch = true;
		/// <summary>
		/// Starts true for the same reason as _noSwitch. Both flags must be false for the outputs
		/// to be switched on.
		/// </summary>
		private bool _noPressure = true;

		#region Config and BLOB
		/// <summary>
		/// Configuration edited through a property grid. Most setters call OnChanged after storing,
		/// and some clamp the value first.
		/// </summary>
		public class Config : ConfigBase, Common.IWater, Common.IDevice, Common.IHeater,
			Common.IHeaterCurrent, Common.IHeaterPreheat, Common.IHeaterAlternativeGas, Common.IHeaterFraction
		{
			public Config()
			{
				// The same CO2 and baseline-deviation defaults are also applied by CreateProfile.
				SetDefault("CO2", true);
				if (Profile.Instance.NewIR)
					SetDefault("BaseLineOldDeviation", 5);
			}
			
			//IConfigAnalysis
			#region IConfigAnalysis 
			private bool _analysisStartBeep = true;
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStartBeep {
				get {return _analysisStartBeep;}
				set {_analysisStartBeep = value; OnChanged();}
			}
			
			private bool _analysisStopBeep = true;
			[Category("Analysis")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(true)]
			public bool AnalysisStopBeep {
				get {return _analysisStopBeep;}
				set {_analysisStopBeep = value; OnChanged();}
			}
			#endregion
			
			//IConfigBaseLine
			#region IConfigBaseLine 
			private double _sensitiveFactor = 1;
			[Category("BaseLine")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(1)]
			public double SensitiveFactor {
				get {return _sensitiveFactor;}
				set {
					_sensitiveFactor = value;
					// Values below 1 are raised to 1, so channel 1's baseline average is never
					// scaled down.
					if (_sensitiveFactor < 1) _sensitiveFactor = 1;
					OnChanged();
				}
			}
			#endregion
			
			//IConfigDevice
			#region IConfigDevice 
			private double _deviceIRTMin = 45;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(45)]
			public double DeviceIRTMin {
				get {return _deviceIRTMin;}
				set {_deviceIRTMin = value; OnChanged();}
			}
			
			private double _deviceIRTMax = 60;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(60)]
			public double DeviceIRTMax {
				get {return _deviceIRTMax;}
				set {_deviceIRTMax = value; OnChanged();}
			}

			private double _deviceNormalFlow = 130;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(130)]
			public double DeviceNormalFlow {
				get {return _deviceNormalFlow;}
				set {_deviceNormalFlow = value; OnChanged();}
			}
			
			private double _devicePumpValveK = 5.4545;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(5.4545)]
			public double DevicePumpValveK {
				get {return _devicePumpValveK;}
				set {_devicePumpValveK = value; OnChanged();}
			}

			private double _devicePumpValveB = 0.000000;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0)]
			public double DevicePumpValveB {
				get {return _devicePumpValveB;}
				set {_devicePumpValveB = value; OnChanged();}
			}

			private double _devicePumpValveMin = 6;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(6)]
			public double DevicePumpValveMin {
				get {return _devicePumpValveMin;}
				set {_devicePumpValveMin = value; OnChanged();}
			}
			
			private double _devicePumpValveMax = 18;
			[Category("Device")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(18)]
			public double DevicePumpValveMax {
				get {return _devicePumpValveMax;}
				set {_devicePumpValveMax = value; OnChanged();}
			}
			#endregion
			
			//IConfigHeater
			#region IConfigHeater 
			private int _heaterSetpoint = 0;
			[Category("Heater")]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int HeaterSetpoint {
				get {return _heaterSetpoint;}
				set {
					_heaterSetpoint = value;
					// Kept in the range 0 to 1000, e.g. 1200 becomes 1000.
					if (_heaterSetpoint < 0) _heaterSetpoint = 0;
					if (_heaterSetpoint > 1000) _heaterSetpoint = 1000;
					OnChanged();
				}
			}
			
			private int _heaterStabilityDeviation = 50;
			[Category("Heater")]
			[Admin]
			[Default(50)]
			public int HeaterStabilityDeviation {
				get {return _heaterStabilityDeviation;}
				set {
					_heaterStabilityDeviation = value;
					// The smallest value accepted is 5.
					if (_heaterStabilityDeviation < 5) _heaterStabilityDeviation = 5;
					OnChanged();
				}
			}

			private HeaterPID[] _heaterPID = null;
			[Category("Heater")]
			[Editor(typeof(EditorHeaterPID), typeof(UITypeEditor))]
			[TypeConverter(typeof(ConverterArray))]
			[Admin]
			public HeaterPID[] HeaterPID {
				get {return _heaterPID;}
				set {_heaterPID = value; OnChanged();}
			}
			#endregion
			
			//IConfigHeaterCurrent
			#region IConfigHeaterCurrent 
			private double _currentSetpoint = 0;
			[Category("Heater")]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0)]
			public double CurrentSetpoint {
				get {return _currentSetpoint;}
				set {
					_currentSetpoint = value;
					OnChanged();
				}
			}
			
			private bool _heaterAlternativeGas = false;
			[Category("Heater")]
			[TypeConverter(typeof(ConverterBoolOnOff))]
			[Default(false)]
			public bool HeaterAlternativeGas {
				get {return _heaterAlternativeGas;}
				set {_heaterAlternativeGas = value; OnChanged();}
			}
			
			private int _heaterPreheat = 0;
			[Category("Heater")]
			[Admin]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int HeaterPreheat {
				get {return _heaterPreheat;}
				set {
					_heaterPreheat = value;
					if (_heaterPreheat < 0) _heaterPreheat = 0;
					// AutorunCheck receives the clamped value.
					Heater.AutorunCheck(_heaterPreheat != 0);
					OnChanged();
				}
			}

			private int _catalystFurnaceTime = 0;
			[Category("Heater")]
			[Admin]
			[TypeConverter(typeof(ConverterIntTime))]
			[Default(0)]
			public int CatalystFurnaceTime {
				get {return _catalystFurnaceTime;}
				set {
					// Zero and negative values are stored as 0, which turns the catalyst output
					// off on the next status update.
					if (value > 0) _catalystFurnaceTime = value;
					else _catalystFurnaceTime = 0;
					OnChanged();
				}
			}

			private double[] _alternativeGasOffset = new double[2];
			[Category("Heater")]
			[Admin]
			[Default("0.0; 0.0")]
			public string AlternativeGasOffset
			{
				get { return _alternativeGasOffset[0].ToString("F1", App.NumberFormat) + "; " +
						_alternativeGasOffset[1].ToString("F1", App.NumberFormat); }
				set
				{
					try {
						// Commas become dots before splitting on ';', so "12,5; -3" is read as
						// 12.5 and -3.
						string[] val = value.Replace(',', '.').Split(new char[] { ';' });
						_alternativeGasOffset[0] = double.Parse(val[0].Trim(), App.NumberFormat);
						// On a parse failure the exception is swallowed and OnChanged still runs.
						// If only the second value fails, the first keeps its new value.
						_alternativeGasOffset[1] = double.Parse(val[1].Trim(), App.NumberFormat);
					} catch {
					}
					OnChanged();
				}
			}
			
			/// <summary>
			/// Returns the live array itself, so AnalysisStart's calibration writes show up here
			/// and in the string form without an OnChanged call.
			/// </summary>
			[Browsable(false)]
			public double[] AlternativeGasOffsetArray {get {return _alternativeGasOffset;}}
			#endregion
			
			//IHeaterFraction
			#region IHeaterFraction 
			private HeaterFraction[] _heaterFraction = null;
			[Category("Heater")]
			[Editor(typeof(EditorHeaterFractions), typeof(UITypeEditor))]
			[TypeConverter(typeof(ConverterArray))]
			public HeaterFraction[] HeaterFraction {
				get {return _heaterFraction;}
				set {_heaterFraction = value; OnChanged();}
			}
			#endregion
			
			//IConfigHeaterCL
			#region IConfigHeaterCL 
			private double _currentP = 2;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(2)]
			public double CurrentP {
				get {return _currentP;}
				set {_currentP = value; OnChanged();}
			}
			
			private double _currentPMin = -255;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(-255)]
			public double CurrentPMin {
				get {return _currentPMin;}
				set {_currentPMin = value; OnChanged();}
			}
			
			private double _currentPMax = 0;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0)]
			public double CurrentPMax {
				get {return _currentPMax;}
				set {_currentPMax = value; OnChanged();}
			}
			
			private double _currentIOn = 0.1;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.1)]
			public double CurrentIOn {
				get {return _currentIOn;}
				set {_currentIOn = value; OnChanged();}
			}
			
			private double _currentIOff = 1.3;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(1.3)]
			public double CurrentIOff {
				get {return _currentIOff;}
				set {_currentIOff = value; OnChanged();}
			}

			private double _currentIMin = 68;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(68)]
			public double CurrentIMin {
				get {return _currentIMin;}
				set {_currentIMin = value; OnChanged();}
			}

			private double _currentIMax = 255;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(255)]
			public double CurrentIMax {
				get {return _currentIMax;}
				set {_currentIMax = value; OnChanged();}
			}

			private double _currentD = 0.1;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(0.1)]
			public double CurrentD {
				get {return _currentD;}
				set {_currentD = value; OnChanged();}
			}
			
			private double _currentDMin = -255;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(-255)]
			public double CurrentDMin {
				get {return _currentDMin;}
				set {_currentDMin = value; OnChanged();}
			}

			private double _currentDMax = 255;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterDouble))]
			[Default(255)]
			public double CurrentDMax {
				get {return _currentDMax;}
				set {_currentDMax = value; OnChanged();}
			}

			private int _currentMin = 0;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterInt))]
			[Default(0)]
			public int CurrentMin {
				get {return _currentMin;}
				set {_currentMin = value; OnChanged();}
			}
			
			private int _currentMax = 255;
			[Category("HeaterCLPID")]
			[Admin]
			[TypeConverter(typeof(ConverterInt))]
			[Default(255)]
			public int CurrentMax {
				get {return _currentMax;}
				set {_currentMax = value; OnChanged();}
			}
			
			private double _heaterFactorI = 1;
			/// <summary>
			/// This and the two thresholds below are hidden from the grid, and their setters do not
			/// call OnChanged.
			/// </summary>
			[Browsable(false)]
			[Default(1)]
			public double HeaterFactorI {
				get {return _heaterFactorI;}
				set {_heaterFactorI = value;}
			}
			
			private double _heaterThresholdIK = 0.05;
			[Browsable(false)]
			[Default(0.05)]
			public double HeaterThresholdIK {
				get {return _heaterThresholdIK;}
				set {_heaterThresholdIK = value;}
			}

			private double _heaterThresholdIB = 15;
			[Browsable(false)]
			[Default(15)]
			public double HeaterThresholdIB {
				get {return _heaterThresholdIB;}
				set {_heaterThresholdIB = value;}
			}
			#endregion
			
			//Misc
			#region Misc
			private bool 
				_beepWav = true;
			[Category("Misc")]
			[TypeConverter(typeof(ConverterBoolWav))]
			[Default(true)]
			public bool BeepWav {
				get {return _beepWav;}
				set { _beepWav = value; OnChanged();}
			}
			#endregion
		}

		[Serializable]
		public class BLOB : BLOBBase, Common.IBlobXml
		{
			public string Version {get; set;}

			public double[][] Fractions {get; set;}

			public int[] Temperature {get; set;}

			public BLOB()
			{
				// Two channels of five fractions each, filled with NaN so that fractions never set
				// stay NaN rather than zero.
				Fractions = new double[][] { new double[5], new double[5] };
				for (int i = 0; i < 2; i++) {
					for (int j = 0; j < 5; j++) Fractions[i][j] = double.NaN;
				}
			}

			/// <summary>
			/// New analyses use Create, which sets the version tag. The plain constructor leaves
			/// Version null.
			/// </summary>
			public static BLOB Create() {
				BLOB b = new BLOB();
				b.Version = "cw801.1.1";
				return b;
			}
		}
		#endregion
	}
}
