// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class Maxthermo { public static Maxthermo Instance = new Maxthermo(); public int Setpoint; public double PID_P, PID_I, PID_D; public bool AutoTune; public void SetAutotune(bool on) {} }
}
