// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public abstract partial class DeviceBase {
  protected System.Data.DataTable _results; protected bool _useLoader;
  public System.Data.DataTable Results { get { return _results; } }
  public string GetName { get { return GetType().Name; } }
  public abstract bool StartupTest();
  public virtual void Init(FormMain parent, bool config) {}
  public virtual void Deinit() {}
  public abstract void CreateProfile();
  public abstract ConfigBase GetConfig();
  public virtual void SetConfig(ConfigBase config) {}
  public abstract bool AnalysisStart(double sampleWeight, string sampleId);
  public abstract void DataInit();
  protected abstract void UpdateRow(System.Data.DataRow row);
  public abstract BLOBBase GetBLOB(System.DateTime id);
  public abstract string[] CurrentChanged(System.DateTime[] ids);
  public virtual string GetSampleDescription(System.DateTime id) { return null; }
  public abstract ChildReport.FieldInfo[] GetReportFields();
  public abstract ChildReport.ItemInfo GetReportItem(System.DateTime id);
  public abstract LimsData LimsExport(System.DateTime id);
  public virtual void ChangeUnits() {}
  public virtual int GetTCChannel() { return -1; }
  public virtual void AutecResetFlowTimer() {}
  public virtual void LoaderFurnaceOff(bool error) {}
  public virtual void DoCalibration(System.DateTime[] ids, double[] values) {}
  public virtual void DoBaseCalibration(System.DateTime[] ids, double[] values) {}
  public virtual void DoBlankValueDetermination(System.DateTime[] ids, double[] values) {}
  protected System.DateTime ResultAdd(BLOBBase blob) { return System.DateTime.Now; }
  protected void Com_ComEvent() {}
  public void Select(System.DateTime from, System.DateTime to, string rowFilter) {}
  public double GetResultForChannelById(System.DateTime id, int channel) { return 0; }
 }
}
