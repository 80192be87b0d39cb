// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class ChildState : FormChild {
  [Flags] public enum Item { None = 0, CHS500 = 1, CHS501 = 2, CHS502 = 4, CS2000 = 8, CS2001 = 16, CS2002 = 32, H500 = 64, H501 = 128, H502 = 256, OH901 = 512, IRTV = 1024, TCTV = 2048, Pump = 4096, Valve = 8192 }
  public static void ShowItems(Item show, Item hide = Item.None) {}
  public static bool IsFlowOk = true; public static double AtmosphericPressure = 100, PressureSensor, Tpp24, Tpp15, Tpp10, Tpp5, Tpm10, Tpm15, IRT, IRTV, PumpFlowV, PumpFlowLH, ValveVoltage; public static bool IsValveVoltageOk = true;
 }
}
