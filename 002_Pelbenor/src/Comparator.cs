// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class Comparator { }
public partial class Comparator { public Comparator(ConfigBase c) {} public bool[] IsStopped = new bool[4]; public bool EndCheck(BLOBBase blob, ConfigBase cfg, bool fraction) { return true; } }
}
