using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using static Pelbenor.Common;

namespace Pelbenor
{
	/// <summary>
	/// Temperature control of the resistance furnace on the new board. Regulate runs on every
	/// status update while the heater window exists: it reads the thermocouple, moves the working
	/// setpoint towards Setpoint at Speed, and sends the duty of a PID from the config's HeaterPID
	/// table (the row whose range holds the setpoint) as the PWM maximum (0..255). Configs with
	/// IHeaterCurrent and a current setpoint cap that duty with a second PID on the heater current.
	/// With a Maxthermo controller the setpoint goes to it and no PWM is sent.
	/// </summary>
	public static partial class Heater
	{
		static int _setpoint;
		static int _speed;
		static double _ramp;
		static double _integral;
		static double _currentIntegral;
		static double _frozenTime;
		static bool _alternativeGas;
		static Queue<double> _history = new Queue<double>();

		/// <summary>
		/// PID terms, error and duty of the temperature loop (P, I, D, E, Pwm) and of the current
		/// loop (CP, CI, CD, CE, CPwm); Slope in °C/min. Updated by Regulate.
		/// </summary>
		public static double P, I, D, E, Pwm, Slope, CP, CI, CD, CE, CPwm;

		/// <summary>
		/// The PID row in use.
		/// </summary>
		public static string Info = "";

		/// <summary>
		/// True while P is multiplied by HiddenHeaterMultiplyPFactor: the error is beyond the
		/// row's threshold, and I does not integrate.
		/// </summary>
		public static bool IsPx { get; private set; }

		/// <summary>
		/// I holds its value, set at the start of an analysis so the burning sample does not wind
		/// it up. It thaws when the error stays above Profile.HeaterUnfreezeI for
		/// HiddenHeaterUnfreezeITimeout seconds, and on Reset.
		/// </summary>
		public static bool IsFrozenI
		{
			get { return _isFrozenI; }
			set { _isFrozenI = value; _frozenTime = 0; }
		}
		static bool _isFrozenI;

		/// <summary>
		/// Target temperature in °C; 0 switches the heater off.
		/// </summary>
		public static int Setpoint
		{
			get { return _setpoint; }
			set
			{
				_setpoint = value;
				_ramp = _speed > 0 ? Temperature : value;
				if (Profile.Instance.HiddenHeaterResetPIDOnSetpoint) _integral = 0;
				Maxthermo.Instance.Setpoint = value;
			}
		}

		/// <summary>
		/// Heating rate in °C/min for the next setpoints; 0 steps at once. The fraction program
		/// sets it just after a stage's Setpoint, so the ramp of that stage starts here.
		/// </summary>
		public static int Speed
		{
			set { _speed = value; _ramp = _speed > 0 ? Temperature : _setpoint; }
		}

		/// <summary>
		/// The alternative gas of the furnace (gas select output).
		/// </summary>
		public static bool AlternativeGas
		{
			get { return _alternativeGas; }
			set
			{
				_alternativeGas = value;
				if (value) PelbenorCom.SetOut(PelbenorCom.OutGasSelect, 0);
				else PelbenorCom.SetOut(0, PelbenorCom.OutGasSelect);
			}
		}

		public static double Temperature
		{
			get { return PelbenorCom.TCouple; }
		}

		/// <summary>
		/// Mean temperature of the last HiddenHeaterAverageTemperatureTime seconds
		/// (HiddenHeaterAverageTemperatureIRFTime on IR furnaces).
		/// </summary>
		public static double AverageTemperature
		{
			get
			{
				int n = (Profile.Instance.IRFurnace ? Profile.Instance.HiddenHeaterAverageTemperatureIRFTime : Profile.Instance.HiddenHeaterAverageTemperatureTime) * 2;
				lock (_history)
					return _history.Count == 0 ? Temperature : _history.Skip(Math.Max(0, _history.Count - n)).Average();
			}
		}

		static int Deviation
		{
			get { return (Devices.Current.GetConfig() as IHeater).HeaterStabilityDeviation; }
		}

		/// <summary>
		/// The heater is still on its way to the setpoint: the working setpoint moves, or the
		/// temperature is more than HeaterStabilityDeviation away.
		/// </summary>
		public static bool IsHeating
		{
			get { return _setpoint != 0 && Devices.Current.GetConfig() is IHeater && (_ramp != _setpoint || Math.Abs(Temperature - _setpoint) > Deviation); }
		}

		/// <summary>
		/// An analysis may start: the heater is off, or it has arrived and its mean temperature
		/// is within HeaterStabilityDeviation too.
		/// </summary>
		public static bool IsStable
		{
			get { return _setpoint == 0 || !(Devices.Current.GetConfig() is IHeater) || (!IsHeating && Math.Abs(AverageTemperature - _setpoint) <= Deviation); }
		}

		/// <summary>
		/// Back to the configuration after an analysis or a change of the configuration: its
		/// setpoint (0 on IR furnaces, which heat only during analyses), no ramp, I cleared and
		/// thawed, its alternative gas, and the fraction program released. Nothing changes while
		/// an analysis runs.
		/// </summary>
		public static void Reset()
		{
			if (Analysis.IsRunning)
				return;
			ConfigBase config = Devices.Current.GetConfig();
			_speed = 0;
			Setpoint = config is IHeater && !Profile.Instance.IRFurnace ? (config as IHeater).HeaterSetpoint : 0;
			_integral = 0;
			_currentIntegral = 0;
			IsFrozenI = false;
			if (config is IHeaterAlternativeGas) AlternativeGas = (config as IHeaterAlternativeGas).HeaterAlternativeGas;
			HeaterFraction.Reset();
		}

		/// <summary>
		/// One regulation step, on the serial thread at each status update (0.5 s).
		/// </summary>
		public static void Regulate()
		{
			ConfigBase config = Devices.Current.GetConfig();
			double temperature = Temperature;
			int keep = Math.Max(Math.Max(Profile.Instance.HiddenHeaterAverageTemperatureTime, Profile.Instance.HiddenHeaterAverageTemperatureIRFTime), Profile.Instance.HiddenHeaterSlopeTime) * 2 + 1;
			lock (_history)
			{
				_history.Enqueue(temperature);
				while (_history.Count > keep) _history.Dequeue();
				int n = Math.Min(_history.Count - 1, Profile.Instance.HiddenHeaterSlopeTime * 2);
				Slope = n == 0 ? 0 : (temperature - _history.ElementAt(_history.Count - 1 - n)) * 120 / n;
			}

			// The working setpoint moves by Speed / 120 °C per half second.
			double step = _speed / 120.0;
			if (_speed == 0 || Math.Abs(_setpoint - _ramp) <= step) _ramp = _setpoint;
			else _ramp += Math.Sign(_setpoint - _ramp) * step;

			HeaterPID pid = HeaterPID.Get(_setpoint);
			Info = pid == null ? Msg.Status.Error.PIDMissing : pid.ToString();
			E = _ramp - temperature;
			if (_setpoint == 0 || pid == null)
			{
				P = I = D = Pwm = 0;
				_integral = 0;
				IsPx = false;
			}
			else
			{
				IsPx = Math.Abs(E) > pid.Threshold;
				P = Clamp(pid.P * E * (IsPx ? Profile.Instance.HiddenHeaterMultiplyPFactor : 1), pid.Pmin, pid.Pmax);
				if (IsFrozenI)
				{
					_frozenTime = Math.Abs(E) > Profile.Instance.HeaterUnfreezeI ? _frozenTime + 0.5 : 0;
					if (_frozenTime > Profile.Instance.HiddenHeaterUnfreezeITimeout) IsFrozenI = false;
				}
				if (!IsFrozenI && !IsPx) _integral = Clamp(_integral + pid.I * E / 2, pid.Imin, pid.Imax);
				I = _integral;
				D = Clamp(-pid.D * Slope / 60, pid.Dmin, pid.Dmax);
				Pwm = Clamp(P + I + D, 0, 255);
			}

			IHeaterCurrent current = config as IHeaterCurrent;
			if (current != null && current.CurrentSetpoint > 0)
			{
				double error = current.CurrentSetpoint - PelbenorCom.PwmINowA;
				CP = Clamp(current.CurrentP * error, current.CurrentPMin, current.CurrentPMax);
				_currentIntegral = Clamp(_currentIntegral + (Pwm > 0 ? current.CurrentIOn : current.CurrentIOff) * error, current.CurrentIMin, current.CurrentIMax);
				CI = _currentIntegral;
				CD = Clamp(current.CurrentD * (error - CE), current.CurrentDMin, current.CurrentDMax);
				CE = error;
				CPwm = Clamp(CP + CI + CD, current.CurrentMin, current.CurrentMax);
			}
			else
			{
				CP = CI = CD = CE = _currentIntegral = 0;
				CPwm = 255;
			}

			// Without the mains zero crosses the heater must not run.
			double duty = Monitor.CheckZeroCrosses() ? Math.Min(Pwm, CPwm) : 0;
			if (config is IHeater && !ChildComTest.PwmTest && !Profile.Instance.IsMaxthermo)
				PelbenorCom.SendPwm(0, 0, 0, (int)duty);
		}

		static double Clamp(double value, double min, double max)
		{
			return value < min ? min : value > max ? max : value;
		}

		/// <summary>
		/// The furnace thermocouple comes amplified, 5 mV per °C.
		/// </summary>
		public static double VoltsToTemperature(double volts)
		{
			return volts / 0.005;
		}

		/// <summary>
		/// Corrects the thermocouple with Profile.HeaterTCFactor, pairs of measured and true
		/// temperatures in ascending order: linear between the pairs, and beyond the first or last
		/// pair along their segment. The default pairs 0/0 and 2000/2000 change nothing.
		/// </summary>
		public static double ApplyTCMultiPointCalibration(double temperature)
		{
			int[] points = Profile.Instance.HeaterTCFactor;
			int k = 2;
			while (k + 2 < points.Length && temperature > points[k]) k += 2;
			return points[k - 1] + (temperature - points[k - 2]) * (points[k + 1] - points[k - 1]) / (double)(points[k] - points[k - 2]);
		}

		/// <summary>
		/// Preheating needs the program running: with preheat on it starts with the user's session
		/// and loads the last profile; off removes that start.
		/// </summary>
		public static void AutorunCheck(bool preheat)
		{
			const string name = "Pelbenor";
			string command = "\"" + Application.ExecutablePath + "\" /autoloadlastprofile";
			try
			{
				using (RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
				{
					if (preheat && (string)run.GetValue(name) != command) run.SetValue(name, command);
					if (!preheat && run.GetValue(name) != null) run.DeleteValue(name);
				}
			}
			catch (Exception e)
			{
				App.DumpError(e, "Heater.AutorunCheck(" + preheat + ")");
			}
		}
	}
}
