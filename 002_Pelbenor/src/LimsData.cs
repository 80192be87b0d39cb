// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class LimsData { }
public partial class LimsData { public enum Element { c, co2, h, h2o, s, so3, so4, o, n, f11, f12, f13, f14, f15, f21, f22, f23, f24, f25, f31, f32, f33, f34, f35, f41, f42, f43, f44, f45 }
  public void AddResult(Element e, double v) {} public void AddCustomResult(string n, string v) {} public int ElementCount { get { return 0; } } public string GetElementAt(int i) { return null; } public double GetResultAt(int i) { return 0; } public int CustomElementCount { get { return 0; } } public string GetCustomElementAt(int i) { return null; } public string GetCustomValueAt(int i) { return null; } }
}
