// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public static partial class Blower { public static void Do(bool position2, bool gasSaving) {} public static bool Block { get { return false; } } public static bool Slow { get; set; } public static bool Full { set {} } public static bool Zero { set {} } }
}
