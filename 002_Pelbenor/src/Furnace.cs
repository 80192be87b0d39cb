// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public static partial class Furnace {
  public static void Use(bool open, bool fromAutomation = false) {} public static bool IsOpened(bool wait) { return false; }
  public static bool IsBusy { get { return false; } } public static void SetInvoke(Control c) {} public static void Toggle() {}
  public static event Action Finished;
 }
}
