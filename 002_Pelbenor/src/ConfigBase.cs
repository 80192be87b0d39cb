// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public abstract partial class ConfigBase {
  public static event System.Action Changed; public static void OnChanged() { if (Changed != null) Changed(); }
  protected void SetDefault(string property, object value) {}
 public enum UnitHEnum {H, H2O, Ml100gmet} public enum UnitSEnum {S, SO3, SO4} public enum UnitXEnum {ConcentrationC, ConcentrationCO2, AreaMkgMm2, AreaMkgCm2, AreaMkgDm2, AreaMgMm2, AreaMgCm2, AreaMgDm2, AreaMgM2, AreaGCm2, AreaGDm2, AreaGM2} }
public abstract partial class ConfigBase : ICloneable {
  public static object Deserialize(string file, Type t) { return null; } public static IEnumerable<string> EnumerateFilesUnsafe() { yield break; } public static IEnumerable<string> Enumerate(bool b) { yield break; }
  public static void Select(string name) {} public static string GetDescription(string n) { return null; } public static string GetFile(string n) { return null; } public static string GetNewFileName() { return null; } public static void CheckAndSave(string n) {}
  public object Clone() { return MemberwiseClone(); } public void Serialize(string file) {}
  public string Name { get; set; } public string Description { get; set; } public int TimeMin { get; set; } public int TimeMax { get; set; }
  public int TimeMin1 { get; set; } public int TimeMin2 { get; set; } public int TimeMin3 { get; set; } public int TimeMin4 { get; set; }
  public int TimeMax1 { get; set; } public int TimeMax2 { get; set; } public int TimeMax3 { get; set; } public int TimeMax4 { get; set; }
  public int[] TimeMinArray { get { return null; } } public int TimeFlow { get; set; } public bool Channel1 { get; set; } public bool Channel2 { get; set; } public bool Channel3 { get; set; } public bool Channel4 { get; set; }
  public double[] ComporatorArray { get { return null; } } public Factor[] Factors = new Factor[4]; public double NormalFlow { get; set; } public int BaseLineOldDeviation { get; set; } public int BaseLineTime { get; set; } public int BaseLineFastJump { get; set; } public int BaseLineStep { get; set; }
  public double BlankWeight { get; set; } public bool AllowNegative { get; set; } public bool CO2 { get; set; } public UnitSEnum UnitS { get; set; } public double[] Deficiency = new double[5]; public int DigitPpm { get; set; } public int DigitPercent { get; set; } public double PpmFactor { get; set; }
  public string FormatCalibrate { get; set; } public string FormatIdAutoNumber { get; set; } public string FormatPDFValue { get; set; } public string FormatStatistic { get; set; } public double BalanceMinimumWeight { get; set; }
  public long[] CalibrationModified = new long[4]; public long[] BlankModified = new long[4]; public bool LimsAuto { get; set; } public string LimsConverter { get; set; } public string LimsExport { get; set; } public string LimsImport { get; set; } public string PDFLogo { get; set; }
 }
}
