// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public static partial class Devices {}
public static partial class Devices { public static DeviceBase Current; public static bool IsOldCom; public static bool IsValidDevice(string n) { return true; } public static void SelectDevice(string n) {}
  public static string[] DisplayNames = new string[0]; public static object[] GetChannels(string d) { return null; } public static object[] GetNames(string d) { return null; } public static bool IsChannelSensitive(int c) { return false; } public static string TCTypeText = ""; public static bool IsONHUnitsH; }
}
