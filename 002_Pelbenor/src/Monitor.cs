/*
 * Monitors controller status. CheckZeroCrosses counts consecutive zero-cross readings outside the
 * band from 47 to 63 to raise or clear an error status. Init attaches ComMonitor to the old or new
 * comm event, unless in offline mode. On each event, ComMonitor clears digital output mask 2 when
 * generator monitoring is on and no analysis runs, and flags a missing PID table.
 */
using static Pelbenor.Common;

namespace Pelbenor
{
	public static class Monitor
	{
		private static int _zeroCrossesLess, _zeroCrossesMore;
		private static bool _zeroCrossesLog;

		public static bool CheckZeroCrosses() {
			// An in-band reading resets both counters, so at most one is nonzero at a time.
			if (PelbenorCom.PwmZero < 47)
				_zeroCrossesLess++;
			else
				_zeroCrossesLess = 0;

			if (PelbenorCom.PwmZero > 63)
				_zeroCrossesMore++;
			else
				_zeroCrossesMore = 0;

			// The error needs at least 11 consecutive readings on one side while
			// Heater.Temperature is above -10.
			if ((_zeroCrossesMore + _zeroCrossesLess > 10) && Heater.Temperature > -10) {
				ChildStatus.AddStatus(Msg.Status.Error.ZeroCross, true);

				// The error is logged once per episode; clearing the status re-arms the log.
				if (!_zeroCrossesLog) {
					_zeroCrossesLog = true;
					App.DumpError(null, "Zero-cross check error " + PelbenorCom.PwmZero);
				}

				// Because only one counter can be nonzero, this returns false only for a low run.
				// Eleven readings of 40 give Less=11 and false; eleven readings of 70 give More=11
				// and true.
				return _zeroCrossesLess < 10;

			} else {
				_zeroCrossesLog = false;
				ChildStatus.DeleteStatus(Msg.Status.Error.ZeroCross);

				return true;
			}
		}

		public static void Init() {
			if (!App.IsOfflineMode) {
				if (Devices.IsOldCom)
					Com.ComEventUnsafe += ComMonitor;
				else
					PelbenorCom.StatusUpdatedUnsafe += ComMonitor;
			}
		}

		private static void ComMonitor() {
			if (Profile.Instance.MonitorGenerator && !Analysis.IsRunning) {
				if (Devices.IsOldCom) {
					if ((Com.DigitalOutputs & 2u) != 0)
						Com.SendDigitalOutputs(0u, 2u);
				} else {
					if ((PelbenorCom.DigitalOutputs & 2u) != 0)
						PelbenorCom.SetOut(0u, 2u);
				}
			}

			// check missing PIDs
			if ((Devices.Current.GetConfig() as IHeater) != null && ( // is an IHeater
				(Devices.Current.GetConfig() as IHeater).HeaterPID == null ||	// no PIDs
				(Devices.Current.GetConfig() as IHeater).HeaterPID.Length == 0)	// empty PIDs
			) {
				ChildStatus.AddStatus(Msg.Status.Error.PIDMissing, true);
			} else {
				ChildStatus.DeleteStatus(Msg.Status.Error.PIDMissing);
			}
		}
	}
}
