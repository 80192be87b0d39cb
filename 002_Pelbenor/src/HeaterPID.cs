/*
 * Picks PID gains by setpoint from a static cache of ranges. Get fills the cache lazily from the
 * current device config, sorted by range midpoint. A config change drops the cache unless Set has
 * pinned a caller-supplied array, which is used unsorted; Reset unpins it and forces a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static Pelbenor.Common;

namespace Pelbenor {
	public class HeaterPID {
		public int Tmin;
		public int Tmax;

		public double P;
		public double Pmin;
		public double Pmax;

		public double I;
		public double Imin;
		public double Imax;

		public double D;
		public double Dmin;
		public double Dmax;

		public int Threshold;

		[Obsolete]
		public double Slope; // obsolete

		private static HeaterPID[] _cache;
		private static bool _hold;

		static HeaterPID() {
			// While _hold is set, a config change leaves the pinned array in place; otherwise the
			// next Get reloads it.
			ConfigBase.Changed += delegate { _cache = _hold ? _cache : null; };
		}

		public static HeaterPID Get(int setpoint) {
			if (_cache == null) {
				IHeater heater = Devices.Current.GetConfig() as IHeater;
				if (heater != null && heater.HeaterPID != null)
					_cache = HeaterPID.Sort(heater.HeaterPID.ToList());
			}

			if (_cache != null) {
				// Ranges are inclusive at both ends and the first match wins. For example,
				// setpoint 300 with ranges 0..400 (midpoint 200) and 250..600 (midpoint 425) gets
				// the first. Null means no range covers it or no config is loaded.
				foreach (HeaterPID item in _cache)
					if (setpoint >= item.Tmin && setpoint <= item.Tmax) return item;
			}

			return null;
		}

		public static void Set(HeaterPID[] pids) {
			_hold = true;
			_cache = pids;
		}

		public static void Reset() {
			_hold = false;
			_cache = null;
		}

		public static HeaterPID[] Sort(List<HeaterPID> list) {
			// The midpoint uses integer division, so ranges 0..5 and 1..4 both sort at 2 and keep
			// their list order.
			return list.OrderBy(item => (item.Tmin + item.Tmax) / 2).ToArray();
		}

		public override string ToString() {
			return string.Format("{0}/{1} {2}: P={3} ({4}/{5}) I={6} ({7}/{8}) D={9} ({10}/{11}) ±{12} {13}",
				Tmin, Tmax, Msg.Units.Grad,
				P, Pmin, Pmax,
				I, Imin, Imax,
				D, Dmin, Dmax,
				Threshold, Msg.Units.Grad);
		}
	}
}
