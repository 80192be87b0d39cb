// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class ChildComTest : FormChild { public static bool IsLog; public static bool PwmTest; }
}
