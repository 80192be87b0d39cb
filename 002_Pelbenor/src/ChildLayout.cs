// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class ChildLayout { }
public partial class ChildLayout { public int X, Y, W, H; public bool V; }
}
