// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public static partial class Heater {
  public static int Setpoint { get; set; } public static int Speed { set {} } public static bool AlternativeGas { get; set; }
  public static bool IsStable { get { return true; } } public static bool IsHeating { get { return false; } }
  public static double Temperature { get; set; } public static double AverageTemperature { get; set; }
  public static bool IsFrozenI { get; set; } public static bool IsPx { get; set; }
  public static double P, I, D, E, Pwm, Slope, CP, CI, CD, CE, CPwm; public static string Info = "";
  public static void Reset() {} public static void Regulate() {} public static void AutorunCheck(bool b) {}
  public static double VoltsToTemperature(double volts) { return volts; } public static double ApplyTCMultiPointCalibration(double t) { return t; }
 }
}
