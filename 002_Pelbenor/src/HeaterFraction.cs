/*
 * Steps the heater through an ordered list of stages during an analysis. The list comes from the
 * device configuration, sorted by Number and cached; a configuration change drops the cache unless
 * an analysis holds it. StartAnalysis resets the stage state and applies stage 0, Analysis is
 * called repeatedly to wait for heating, count time and record each finished stage, and Reset
 * releases the hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Pelbenor
{
	public class HeaterFraction
	{
		#region Variables

		public int Number;
		public string Name;
		public int Setpoint;
		public int Duration;
		public int Speed;
		public bool AlternativeGas;

		#endregion
		#region Static

		public static bool IsEmpty
		{
			get
			{
				return _cache == null || _cache.Length == 0;
			}
		}

		static HeaterFraction()
		{
			// While _hold is set the handler keeps the cache, so a running analysis sees a fixed
			// list.
			ConfigBase.Changed += new Action(() => _cache = _hold ? _cache : null);
		}

		public static HeaterFraction Get(int index)
		{
			TryCache();

			return (_cache == null || index >= _cache.Length) ? null : _cache[index];
		}

		public static void StartAnalysis(bool ignore = false)
		{
			_stage = 0;
			_stageCounter = 0;
			_heating = true;

			// Предотвращение обновления списка фракций при выполнении анализа
			TryCache();
			_hold = true;

			if (!ignore && !IsEmpty)
			{
				Heater.Setpoint = _cache[0].Setpoint;
				Heater.Speed = _cache[0].Speed;
				Heater.AlternativeGas = _cache[0].AlternativeGas;
			}
		}

		public static bool Analysis(BLOBBase blob, Comparator comporator, double[][] fractions, bool ignore = false)
		{
			if (ignore || IsEmpty)
			{
				return false;
			}
			
			// Each stage first waits until Heater.IsHeating is false; counting starts on the
			// following call.
			if (_heating)
			{
				// Дождаться разгона
				if (!Heater.IsHeating)
				{
					_heating = false;
				}
			}
			else
			{
				_stageCounter++;

				// Two counted calls per Duration unit: Duration 30 ends the stage on the 60th call
				// after heating finished.
				if (_stageCounter / 2 >= _cache[_stage].Duration)
				{
					// Расчет для завершенной фракции
					double[][] r = Common.DecodeForCalculation(blob.Data);
					// For each active channel not stopped by the comparator, the calculated result
					// is cumulative, so earlier stages are subtracted: totals 5 then 8 store 5 and
					// 3.
					for (int i = 0; i < Channel.Instance.Count; i++)
					{
						if (blob.Channels[i] && !comporator.IsStopped[i])
						{
							// Сумма результирующего содержания на всех ранее завершенных фракциях
							double exSum = 0;
							for (int k = 0; k < _stage; k++)
							{
								exSum += fractions[i][k];
							}

							// Результат фракции минус результат предыдущих фракций
							fractions[i][_stage] = blob.Factors[i]
							                           .CalculateResult(r[i], blob.SampleWeight, blob.Pressure) -
							                       exSum;
						}
					}

					_stage++;
					_stageCounter = 0;
					_heating = true;

					// True only once the last stage is finished.
					if (_stage >= _cache.Length)
					{
						return true;
					}

					Heater.Setpoint = _cache[_stage].Setpoint;
					Heater.Speed = _cache[_stage].Speed;
					Heater.AlternativeGas = _cache[_stage].AlternativeGas;
				}
			}

			return false;
		}

		public static string GetStageInfo()
		{
			// Requires _cache to be set, as it is after StartAnalysis.
			return string.Format(
				"\n{0}: {1}/{2}\n{3}: {4}",
				Msg.Status.Info.Stage,
				_stage + 1,
				_cache.Length,
				Msg.Status.Info.StageTime,
				_heating
					? Msg.Status.Info.Heating
					: (_stageCounter / 2) + "/" + _cache[_stage].Duration
				);
		}

		public static void Reset()
		{
			_hold = false;
			_cache = null;
		}

		public static HeaterFraction[] SortRenumber(List<HeaterFraction> list)
		{
			HeaterFraction[] result = list.OrderBy(item => item.Number)
			                              .ToArray();

			for (int i = 0; i < result.Length; i++)
			{
				// Renumbers the passed items in place as 10, 20, 30 and so on in their sorted
				// order.
				result[i].Number = (i + 1)*10;
			}

			return result;
		}

		#endregion
		#region Methods

		public override string ToString()
		{
			return string.Format(
				@"{0} {1}: {2} {3}, {4} {5}, {6} {7} [{8}]", 
				Number,
				Name,
				Setpoint,
				Msg.Units.Grad,
				Duration,
				Msg.Units.Second,
				Speed,
				Msg.Units.GradPerMin,
				AlternativeGas ? Msg.Config.Converter.BoolOnOff.True : Msg.Config.Converter.BoolOnOff.False
				);
		}

		#endregion
		#region Privates

		private static void TryCache()
		{
			// Fills only an empty cache; it stays null if the config lacks IHeaterFraction or its
			// list.
			if (_cache == null)
			{
				Common.IHeaterFraction c = Devices.Current.GetConfig() as Common.IHeaterFraction;
				if (c != null && c.HeaterFraction != null)
				{
					_cache = c.HeaterFraction.OrderBy(item => item.Number)
					          .ToArray();
				}
			}
		}

		#endregion

		private static HeaterFraction[] _cache;
		private static bool _hold;

		private static int _stage;
		private static int _stageCounter;
		private static bool _heating;
	}
}
