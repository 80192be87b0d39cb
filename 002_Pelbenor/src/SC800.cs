/*
 * Runs SC800 analyses and keeps each finished measurement as a serialized BLOB in the "blob"
 * column of the _results table, which is keyed by its DateTime id. AnalysisStart waits for flow
 * and a stable baseline, then collects per-channel samples until the Comparator ends the run,
 * computes results and hands the record to ResultAdd. UpdateRow, GetBLOB, CurrentChanged, the
 * report methods and LimsExport all read results back by deserializing that column. DataInit must
 * run first, because the column names it creates are the ones UpdateRow writes. ShouldBeHidden
 * masks values that were recorded under the opposite unit mode (surface versus weight).
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using System.Data;
//--------------------------------------------------------------------------
namespace Pelbenor
{
public class SC800 : DeviceBase
{
/// <summary>
/// Per-analysis record stored in the "blob" column; Mode records whether the sample value was
/// entered as a surface or as a weight.
/// </summary>
[Serializable] public class BLOB : BLOBBase
  {
  public enum ModeType {Old, Surface, Concentration};
  /// <summary>
  /// Records serialized before this field existed carry no Mode, so deserialization leaves it at
  /// its zero value, Old, and ShouldBeHidden never hides Old records.
  /// </summary>
  [OptionalField] public ModeType Mode = ModeType.Old; //backward compatibility
  }
//--------------------------------------------------------------------------
bool ShouldBeHidden(BLOB blob)
  {
  // True only when the record's mode is the opposite of the current units: surface units hide
  // Concentration records, other units hide Surface records, and Old records are never hidden.
  return (Units.IsUnitXSurface && blob.Mode == BLOB.ModeType.Concentration) || (!Units.IsUnitXSurface && blob.Mode == BLOB.ModeType.Surface);
  }
//--------------------------------------------------------------------------
protected override void UpdateRow(DataRow row)
  {
  // Rebuilds every visible column of a row from its BLOB. Hidden records get NaN for weight,
  // carbon and channel results, while the area columns stay filled.
  BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
  row["sample"] = blob.SampleID;
  row["weight"] = ShouldBeHidden(blob) ? double.NaN : blob.SampleWeight;
  // Integer division by two, matching the Ticks/2 shown during analysis; for example, 121 ticks
  // are stored as 60.
  row["time"] = blob.Ticks/2;
  row["c"] = ShouldBeHidden(blob) ? double.NaN : Common.GetResult('X', blob, false);
  row["application"] = blob.Application;
  double[][] data = Common.DecodeForCalculation(blob.Data);
  for(int c=0; c<Channel.Instance.Count; c++)
    {
    // NaN when the channel was not used in this run, or when the record is hidden.
    row[Extension.AddIndex("channel", c)] = blob.Channels[c] && !ShouldBeHidden(blob) ? blob.Results[c] : double.NaN;
    // Area uses the stored linearity with unit multipliers, so it does not depend on sample weight
    // or pressure; unused channels get NaN.
    row[Extension.AddIndex("area", c)] = !blob.Channels[c] ? double.NaN : Factor.CalculateResult(data[c], blob.Factors[c].Linearity, 1, 1, 1, null, 0, 100);
    }
  row["channels"] = Common.DecodeChannels(blob.Channels);
  }
//--------------------------------------------------------------------------
public override BLOBBase GetBLOB(DateTime id)
  {
  BLOB blob;
  // Rows.Find works through the primary key set in DataInit. A missing id or a bad payload ends in
  // the catch, which logs the error and returns null.
  try
    {
    blob = (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
    }
  catch(Exception e)
    {
    App.DumpError(e, "Can't SC800.GetBLOB for id = "+id);
    blob = null;
    }
  return blob;
  }
//--------------------------------------------------------------------------
public override bool StartupTest()
  {
  // Configuration files are checked even in offline mode. The cell mode and EEPROM checks run only
  // online, and only the cell-mode check can make startup fail.
  if (!Common.CheckConfigFiles(typeof(Config), null,null)) return false;
  if (!App.IsOfflineMode)
    {
    if (!Common.StartupCheckCellMode(false)) return false;
    Common.StartupCheckEeprom(12);
    }
  return true;
  }
//--------------------------------------------------------------------------
public override void Init(FormMain parent, bool config)
  {
  // Each child window is created as an MDI child of parent. The linearity and MP calibration
  // windows are created only for users above CommonUser.
  new ChildComTest(){MdiParent=parent};
  if (App.UserLevel > (int)UserType.CommonUser) new ChildLinearity(){MdiParent=parent};
  if (App.UserLevel > (int)UserType.CommonUser) new ChildMPCalibration(){MdiParent=parent};
  new ChildState(){MdiParent=parent};    ChildState.ShowItems(ChildState.Item.CHS500, ChildState.Item.None);
  new ChildBaseLineOld(){MdiParent=parent};
  new ChildConfig(){MdiParent=parent};
  new ChildGraph(10, false){MdiParent=parent};
  // The analysis window shows the gas item, plus Surface or Weight depending on the current units;
  // ChangeUnits swaps the last two later.
  new ChildAnalysis(){MdiParent=parent};    ChildAnalysis.ShowItems(ChildAnalysis.Item.Gas, ChildAnalysis.Item.None); if (Units.IsUnitXSurface) ChildAnalysis.ShowItems(ChildAnalysis.Item.Surface, ChildAnalysis.Item.None); else ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.None);
  new ChildDataBase(){MdiParent=parent};
  new ChildStatus(){MdiParent=parent};
  new ChildReport(){MdiParent=parent};
  new ChildLoader(true){MdiParent=parent};
  new ChildCalibrate(){MdiParent=parent};
  // The COM event handler is attached before base.Init, which always receives true whatever the
  // config argument was.
  Com.ComEvent += new Action(Com_ComEvent);
  base.Init(parent, true);
  }
//--------------------------------------------------------------------------
public override void CreateProfile()
  {
  // Starts a fresh profile: linearity 5 on every channel, base calibration 0.0001 and 0.001 for
  // the first two channels, then Deinit and a reset of the graph and baseline colors.
  _config = new Config();
  for(int c=0; c<Channel.Instance.Count; c++) _config.Factors[c].Linearity = 5;
  _config.Factors[0].BaseCalibration = 0.0001;
  _config.Factors[1].BaseCalibration = 0.001;
  // Repeats the deviation default that the Config constructor registers through SetDefault when
  // NewIR is on.
  if (Profile.Instance.NewIR) _config.BaseLineOldDeviation = 5;
  Deinit();
  ChildGraph.InitColors();
  ChildBaseLineOld.InitColors();
  }
//--------------------------------------------------------------------------
Config _config = null;
/// <summary>
/// Creates a default Config on first use, so callers never get null. SetConfig replaces it, and
/// AnalysisStart works on a clone of it.
/// </summary>
public override ConfigBase GetConfig()
  {
  if (_config == null) _config = new Config();
  return _config;
  }
//--------------------------------------------------------------------------
public override void SetConfig(ConfigBase config)
  {
  // The cast throws if the object is not an SC800.Config.
  _config = (Config)config;
  base.SetConfig(config);
  }
//--------------------------------------------------------------------------
public class Config : ConfigBase, Common.IGasCalibration,Common.IDevice,Common.ISurfaceSpecial
  {
  public Config()
    {
    if (Profile.Instance.NewIR) SetDefault("BaseLineOldDeviation", 5);
    }
  double _minimumSurface = 5; [Category("UI"), TypeConverter(typeof(ConverterDouble))]
  [Default(5.0)]public double MinimumSurface{get{return _minimumSurface;}set{_minimumSurface=value;if(_minimumSurface<0)_minimumSurface=0;OnChanged();}}

  bool _analysisStartBeep = true; [Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Default(true)]
  public bool AnalysisStartBeep{get{return _analysisStartBeep;}set{_analysisStartBeep=value;OnChanged();}}
  bool _analysisStopBeep = true; [Category("Analysis"), TypeConverter(typeof(ConverterBoolOnOff)), Default(true)]
  public bool AnalysisStopBeep{get{return _analysisStopBeep;}set{_analysisStopBeep=value;OnChanged();}}

  double _deviceIRTMin = 45; [Category("Device"), TypeConverter(typeof(ConverterDouble)), Admin, Default(45.0)]
  public double DeviceIRTMin{get{return _deviceIRTMin;}set{_deviceIRTMin=value;OnChanged();}}
  double _deviceIRTMax = 60; [Category("Device"), TypeConverter(typeof(ConverterDouble)), Admin, Default(60.0)]
  public double DeviceIRTMax{get{return _deviceIRTMax;}set{_deviceIRTMax=value;OnChanged();}}

  double _deviceNormalFlow = 15; [Category("Device"), TypeConverter(typeof(ConverterDouble)), Admin, Default(15.0)]
  public double DeviceNormalFlow{get{return _deviceNormalFlow;}set{_deviceNormalFlow=value;OnChanged();}}

  double _devicePumpValveK = 5.4545; [Category("Device"), TypeConverter(typeof(ConverterDouble)), Admin, Default(5.4545)]
  public double DevicePumpValveK{get{return _devicePumpValveK;}set{_devicePumpValveK=value;OnChanged();}}
  double _devicePumpValveB = 0; [Category("Device"), TypeConverter(typeof(ConverterDouble)), Admin, Default(0.0)]
  public double DevicePumpValveB{get{return _devicePumpValveB;}set{_devicePumpValveB=value;OnChanged();}}
  double _devicePumpValveMin = 6; [Category("Device"), TypeConverter(typeof(ConverterDouble)), Admin, Default(6.0)]
  public double DevicePumpValveMin{get{return _devicePumpValveMin;}set{_devicePumpValveMin=value;OnChanged();}}
  double _devicePumpValveMax = 18; [Category("Device"), TypeConverter(typeof(ConverterDouble)), Admin, Default(18.0)]
  public double DevicePumpValveMax{get{return _devicePumpValveMax;}set{_devicePumpValveMax=value;OnChanged();}}

  double _blankSurface = 100; [Category("Misc"), TypeConverter(typeof(ConverterDouble)), Admin, Default(100.0)]
  public double BlankSurface{get{return _blankSurface;}set{if (_blankSurface!=value){_blankSurface=value;OnChanged();}}}
  bool _beepWav = true; [Category("Misc"), TypeConverter(typeof(ConverterBoolWav)), Default(true)]
  public bool BeepWav{get{return _beepWav;}set{_beepWav=value;OnChanged();}}

  UnitXEnum _unitX = UnitXEnum.AreaMgDm2; [Category("Units"), TypeConverter(typeof(ConverterEnumX)), Default(UnitXEnum.AreaMgDm2)]
  public UnitXEnum UnitX{get{return _unitX;}set{_unitX=value;OnChanged();Devices.Current.ChangeUnits();}}

  /// <summary>
  /// AnalysisStart uses GasT1 and GasT2 as counts of two 500 ms sleeps each, so they are in
  /// seconds; the default 5 gives 10 sleeps.
  /// </summary>
  int _gasT1 = 5; [Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Admin, Default(5)]
  public int GasT1{get{return _gasT1;}set{_gasT1=value;OnChanged();}}
  int _gasT2 = 3; [Category("Valves"), TypeConverter(typeof(ConverterIntTime)), Admin, Default(3)]
  public int GasT2{get{return _gasT2;}set{_gasT2=value;OnChanged();}}
  }
//--------------------------------------------------------------------------
public override bool AnalysisStart(double sampleWeight, string sampleId)
  {
  // Blocks the calling thread with sleeps and waits throughout. It returns false only when stopped
  // before the sampling loop; a stop during sampling still stores results, while an abort skips
  // them.
  using (ComWait comWait = new ComWait())
    {
    // The clone keeps one set of settings for the whole run even if the live config is edited
    // meanwhile.
    Config conf = (Config)_config.Clone(); //in the case somebody changes config since analysis started

    // Read once so that the label shown and the Mode stored in the BLOB agree.
    bool isUnitXSurface = Units.IsUnitXSurface;

    #region initial check
    // A sample weight of -1 marks a gas run. Here bits 4096 and 2048 (6144 together) go in the
    // first argument; 4096 later appears in the second argument after GasT1 and 2048 after GasT2.
    if (sampleWeight == -1)
      {
      ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
      Com.SendDigitalOutputs(6144, 0);
      for(int c=0; c<conf.GasT1*2; c++)
        {
        Thread.Sleep(500);
        // The stop flag is checked every half second; on a stop both bits are sent in the second
        // argument before returning false.
        if (Analysis.IsStop){Com.SendDigitalOutputs(0, 6144); return false;}
        }

      ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
      Com.SendDigitalOutputs(0, 4096);
      for(int c=0; c<conf.GasT2*2; c++)
        {
        Thread.Sleep(500);
        // Only 2048 is sent here, because 4096 was already sent in the second argument when T2
        // began.
        if (Analysis.IsStop){Com.SendDigitalOutputs(0, 2048); return false;}
        }

      Com.SendDigitalOutputs(0, 2048);
      Thread.Sleep(500);
      }
    #endregion
    
    #region wait for flow
    ChildStatus.SetInfo(string.Format("{0}: {1}\n{2}: {3}",
      Msg.Status.Info.SampleId, sampleId, isUnitXSurface ? Msg.Status.Info.Surface : Msg.Status.Info.SampleWeight, sampleWeight));
    // The flow error is shown until ChildState reports that flow is OK; each Wait lets new data
    // arrive, and the stop flag is polled after it.
    ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
    while(!ChildState.IsFlowOk)
      {
      comWait.Wait();
      if (Analysis.IsStop) return false;
      }
    #endregion
    
    #region baseline
    ChildStatus.SetStatus(Msg.Status.Beep, false);
    // The start beep sounds here only if the baseline is not yet stable; it sounds again once the
    // baseline settles.
    if (conf.AnalysisStartBeep && !ChildBaseLineOld.IsStable) Beep.Play(true, conf.BeepWav);
    ChildStatus.SetStatus(Msg.Status.Baseline, false);
    while(!ChildBaseLineOld.IsStable)
      {
      comWait.Wait();
      if (Analysis.IsStop) return false;
      }
    // Stopping the baseline fixes the averages that are read into blob.Averages below.
    ChildBaseLineOld.Stop();
    ChildStatus.SetStatus(Msg.Status.Beep, false);
    if (conf.AnalysisStartBeep) Beep.Play(false, conf.BeepWav);
    #endregion

    #region declare
    ArrayList[] analysis = new ArrayList[Channel.Instance.Count];
    // The initial capacity is twice TimeMinArray for each channel; the lists still grow as needed.
    for(int c=0; c<Channel.Instance.Count; c++) analysis[c] = new ArrayList(conf.TimeMinArray[c]*2);
    BLOB blob = new BLOB();
    blob.Mode = isUnitXSurface ? BLOB.ModeType.Surface : BLOB.ModeType.Concentration;
    blob.SampleID = sampleId;
    blob.SampleWeight = sampleWeight;
    blob.TimeMax = conf.TimeMax;
    blob.Ticks = 0;
    blob.Application = conf.Name;
    blob.Pressure = ChildState.AtmosphericPressure;
    for(int c=0; c<Channel.Instance.Count; c++) blob.Averages[c] = ChildBaseLineOld.Average(c);
    // A channel is recorded as used only when the hardware reports it and the matching config flag
    // is set; only indices 0 to 3 are considered.
    if (Channel.Instance.IsChannel(0) && conf.Channel1) blob.Channels[0] = true;
    if (Channel.Instance.IsChannel(1) && conf.Channel2) blob.Channels[1] = true;
    if (Channel.Instance.IsChannel(2) && conf.Channel3) blob.Channels[2] = true;
    if (Channel.Instance.IsChannel(3) && conf.Channel4) blob.Channels[3] = true;
    blob.Comporator = conf.ComporatorArray;

    // The factors are cloned so that the stored results keep the calibration in force at this
    // moment.
    for(int c=0; c<Channel.Instance.Count; c++) blob.Factors[c] = (Factor)conf.Factors[c].Clone();
    Comparator comparator = new Comparator(conf);
    // The enabled channel numbers are concatenated, one-based; for example, channels 0 and 2 show
    // as "13".
    string sampleInfo = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
      Msg.Status.Info.SampleId, sampleId, isUnitXSurface ? Msg.Status.Info.Surface : Msg.Status.Info.SampleWeight, sampleWeight,
      Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");
    #endregion

    #region analysis loop
    ChildStatus.SetStatus(Msg.Status.Analysis, false);
    if (sampleWeight == -1)
      {
      Thread.Sleep(1000);
      // For a gas run, bit 8192 is sent in the first argument and 6144 in the second, one second
      // after the loop starts.
      Com.SendDigitalOutputs(8192, 6144);
      }
    blob.Ticks = 0;
    while(true)
      {
      // A timeout is only logged; the loop goes on and still checks the stop flag.
      if (!comWait.Wait()) App.DumpError(null, "Analysis error - timeout");
      if (Analysis.IsStop) break;
      // Once the comparator stops a channel, no more samples are appended to it.
      for(int c=0; c<Channel.Instance.Count; c++) if (blob.Channels[c] && !comparator.IsStopped[c])
        {
        // With NewIR the value is ((avg - adc) * k) / (k - 8 + avg); for example, avg 10, adc 6
        // and k 20 give 80 / 22 ≈ 3.64. Otherwise it is adc - avg, which is -4 for the same
        // inputs.
        double a = Profile.Instance.NewIR ? ((blob.Averages[c] - Com.Adc[c]) * Profile.Instance.NewIRFactor[c])/(Profile.Instance.NewIRFactor[c] - 8 + blob.Averages[c]) : Com.Adc[c] - blob.Averages[c];
        analysis[c].Add(a);
        // The whole array is copied on every tick, so the graph and the comparator always see the
        // complete series so far.
        blob.Data[c] = (double[])analysis[c].ToArray(typeof(double));
        }
      ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10, null);
      // When EndCheck ends the run, the loop breaks before Ticks is incremented.
      if (comparator.EndCheck(blob, conf, false)) break;
      string s = string.Format("{0}{1}: {2}/{3}", sampleInfo, Msg.Status.Info.Time, blob.Ticks/2, blob.TimeMax);
      ChildStatus.SetInfo(s);
      blob.Ticks ++;
      }
    ChildStatus.SetInfo(null);
    // After a gas run, bit 8192 is sent in the second argument, and the weight becomes BlankWeight
    // × 1000.
    if (sampleWeight == -1)
      {
      Thread.Sleep(1000);
      Com.SendDigitalOutputs(0, 8192);
      blob.SampleWeight = conf.BlankWeight*1000;
      }
    #endregion

    // An abort discards the run; a plain stop still computes and stores results from the partial
    // data.
    if (!Analysis.IsAbort)
      {
      #region adjust and results
      double[][] data = Common.DecodeForCalculation(blob.Data);
      // The stored weight is divided by 100 before calculating; for example, 250 becomes 2.5, and
      // a gas run ends up with BlankWeight × 10.
      blob.SampleWeight /= 100;
      for(int c=0; c<Channel.Instance.Count; c++) blob.Results[c] = blob.Factors[c].CalculateResult(data[c], blob.SampleWeight, blob.Pressure);
      ResultAdd(blob);
      ChildStatus.SetResults(blob, new FormatX(), 'X', ' ', ' ', ' ');
      #endregion
      }
    
    ChildStatus.SetStatus(Msg.Status.Beep, false);
    if (conf.AnalysisStopBeep) Beep.Play(false, conf.BeepWav);
    }
  // Reached after a stop in the sampling loop and after an abort as well, so true does not mean a
  // result was stored.
  return true;
  }
//--------------------------------------------------------------------------
public override void DataInit()
  {
  // Builds the results table. The id primary key makes Rows.Find possible, and the column names
  // must match the ones UpdateRow fills.
  _results = new DataTable();
  DataColumn C;

  C = _results.Columns.Add("id", typeof(DateTime));
  C.Caption = Msg.Column.DateTime;
  _results.PrimaryKey = new DataColumn[]{C};
  C.ExtendedProperties.Add("Formatter", new FormatId());

  C = _results.Columns.Add("blob", typeof(byte[]));
  // The serialized record is kept in the table but hidden from display.
  C.ColumnMapping = MappingType.Hidden;

  C = _results.Columns.Add("sample", typeof(string));
  C.Caption = Msg.Column.SampleId;
  C.ExtendedProperties.Add("ColumnAdjustable", null);

  C = _results.Columns.Add("c", typeof(double));
  C.Caption = Msg.Column.Carbon;
  C.ExtendedProperties.Add("ColumnAdjustable", null); C.ExtendedProperties.Add("Formatter", new FormatX());

  C = _results.Columns.Add("channels", typeof(string));
  C.Caption = Msg.Column.Channels;
  C.ExtendedProperties.Add("ColumnAdjustable", null);

  C = _results.Columns.Add("weight", typeof(double));
  // The weight column is captioned and formatted as surface, whatever the unit mode.
  C.Caption = Msg.Column.Surface;
  C.ExtendedProperties.Add("ColumnAdjustable", null); C.ExtendedProperties.Add("Formatter", new FormatSurface());

  C = _results.Columns.Add("time", typeof(Int32));
  C.Caption = Msg.Column.Time;
  C.ExtendedProperties.Add("ColumnAdjustable", null);

  C = _results.Columns.Add("application", typeof(string));
  C.Caption = Msg.Column.Application;
  C.ExtendedProperties.Add("ColumnAdjustable", null);

  // Adds one channel column per channel, then one area column per channel, with names built by
  // Extension.AddIndex.
  for(int c=0; c<Channel.Instance.Count; c++)
    {
    C = _results.Columns.Add(Extension.AddIndex("channel", c), typeof(double));
    C.Caption = Extension.AddIndex(Msg.Column.Channel, c);
    C.ExtendedProperties.Add("ColumnAdjustable", null); C.ExtendedProperties.Add("Formatter", new FormatX());
    }
  for(int c=0; c<Channel.Instance.Count; c++)
    {
    C = _results.Columns.Add(Extension.AddIndex("area", c), typeof(double));
    C.Caption = Extension.AddIndex(Msg.Column.Area, c);
    C.ExtendedProperties.Add("ColumnAdjustable", null);
    }
  // DefaultView.Find in GetSampleDescription and GetReportItem searches this sort key, so the view
  // must stay sorted by id.
  _results.DefaultView.Sort = string.Format("{0} ASC", "id");
  }
//--------------------------------------------------------------------------
public override string[] CurrentChanged(DateTime[] ids)
  {
  // Loads the graph for the selected ids and returns info lines. With null ids it clears the graph
  // to the current TimeMax and returns null.
  if (ids != null)
    {
    BLOBBase main = GetBLOB(ids[0]);
    // Each record gets four consecutive graph slots, so the series of record c, channel a lands at
    // c*4 + a.
    double[][] data = new double[ids.Length*4][];
    int maxtime = main.TimeMax;
    for(int c=0; c<ids.Length; c++)
      {
      BLOBBase blob = GetBLOB(ids[c]);
      if (blob.Data != null)
        {
        for(int a=0; a<blob.Data.Length; a++) data[c*4 + a] = blob.Data[a];
        }
      if (blob.TimeMax > maxtime) maxtime = blob.TimeMax;
      }
    ChildGraph.LoadGraph(data, ids, maxtime, 10, null);
    ArrayList list = new ArrayList();

    // For users above CommonUser, each channel of the first selected record gets a line: an
    // asterisk if unused, then the sample count, then the stored result and a result recalculated
    // with the current config.
    if (App.UserLevel > (int)UserType.CommonUser)
      {
      list.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
      for(int c=0; c<Channel.Instance.Count; c++)
        {
        string s = string.Format("- {0}: ", c);
        if (!main.Channels[c]) s = s + "* ";
        if (main.Data[c] != null) s = s + string.Format("[{0}]", main.Data[c].Length);
        list.Add(s);
        double r = main.Results[c];
        r = Units.ApplyCorrection(Channel.Instance.ChannelElement(c), r, false);

        // A hidden record shows "***" in place of its stored result, but the recalculated line is
        // still added.
        if (ShouldBeHidden((BLOB)main)) list.Add("***");
        else list.Add(string.Format("{0} ({1})", FormatX.Format(r), main.Results[c].ToString(App.NumberFormat)));
       
        r = _config.Factors[c].CalculateResult(Common.DecodeForCalculation(main.Data)[c], main.SampleWeight, main.Pressure);
        r = Units.ApplyCorrection(Channel.Instance.ChannelElement(c), r, false);

        list.Add(string.Format("{0} ({1})", FormatX.Format(r), r.ToString(App.NumberFormat)));
        }
      }

    if (ids != null && ids.Length>1)
      {
      ArrayList n = new ArrayList();
      foreach(DateTime id in ids)
        {
        main = GetBLOB(id);
        double d = Common.GetResult('X', main, false);
        // Values of 1000 or more, and hidden records, are left out of the average and deviation.
        if (d<1000 && !ShouldBeHidden((BLOB)main)) n.Add(d);
        }
      double avg = App.CalculateAverage((double[])n.ToArray(typeof(double)));
      double dev = App.CalculateDeviation((double[])n.ToArray(typeof(double)));
      // With a NaN deviation the statistics block is skipped. Otherwise the relative deviation is
      // dev*100/avg; for example, avg 0.5 and dev 0.01 give 2 %.
      if (!double.IsNaN(dev))
        {
        list.Add(null);
        list.Add(Lngo.Txt("Devices.Data.Info.Carbon"));
        list.Add(avg.ToString("F5"));
        list.Add(string.Format("{0:F5} ({1:F5} %)", dev, dev*100/avg));
        }
      }

    return (string[])list.ToArray(typeof(string));
    }
  ChildGraph.LoadGraph(null, null, _config.TimeMax, 10, null);
  return null;
  }
//--------------------------------------------------------------------------
public override string GetSampleDescription(DateTime id)
  {
  // The row is located through the id sort that DataInit sets on the view.
  DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
  string s = row["sample"].ToString();
  s +=  string.Format(" ({0})", FormatX.Format(row["c"]));
  return s;
  }
//--------------------------------------------------------------------------
public override ChildReport.FieldInfo[] GetReportFields()
  {
  // The field order here must match the subitem order built by GetReportItem. Channel,
  // recalculated and calibration fields cover only the first two channels, while area covers four.
  ArrayList list = new ArrayList();
  ChildReport.FieldInfo f;

  f = new ChildReport.FieldInfo();
  f.Name = Msg.Column.DateTime;
  list.Add(f);
  
  f = new ChildReport.FieldInfo();
  f.Name = Msg.Column.SampleId;
  list.Add(f);
  
  f = new ChildReport.FieldInfo();
  f.Name = Msg.Column.Carbon;
  f.Statistic = true;
  list.Add(f);

  f = new ChildReport.FieldInfo();
  f.Name = Msg.Column.Channels;
  list.Add(f);

  f = new ChildReport.FieldInfo();
  f.Name = Msg.Column.Surface;
  list.Add(f);
 
  f = new ChildReport.FieldInfo();
  f.Name = Msg.Column.Time;
  list.Add(f);
  
  f = new ChildReport.FieldInfo();
  f.Name = Msg.Column.Application;
  list.Add(f);

  for(int c=0; c<2; c++) if (Channel.Instance.IsChannel(c))
    {
    f = new ChildReport.FieldInfo();
    f.Name = Extension.AddIndex(Msg.Column.Channel, c);
    f.Statistic = true;
    f.Display = false;
    list.Add(f);
    }

  for(int c=0; c<2; c++) if (Channel.Instance.IsChannel(c))
    {
    f = new ChildReport.FieldInfo();
    f.Name = Extension.AddIndex(Msg.Column.Recalculated, c);
    f.Statistic = true;
    f.Display = false;
    list.Add(f);
    }
  
  for(int c=0; c<2; c++) if (Channel.Instance.IsChannel(c))
    {
    f = new ChildReport.FieldInfo();
    f.Name = Extension.AddIndex(Msg.Column.Calibration, c);
    f.Statistic = true;
    f.Display = false;
    list.Add(f);
    }
  
  for(int c=0; c<4; c++) if (Channel.Instance.IsChannel(c))
    {
    f = new ChildReport.FieldInfo();
    f.Name = Extension.AddIndex(Msg.Column.Area, c);
    f.Statistic = true;
    f.Display = false;
    list.Add(f);
    }

  return (ChildReport.FieldInfo[])list.ToArray(typeof(ChildReport.FieldInfo));
  }
//--------------------------------------------------------------------------
public override ChildReport.ItemInfo GetReportItem(DateTime id)
  {
  // Builds the report subitems in the same order as GetReportFields, reading both the row and its
  // deserialized BLOB.
  DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
  BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
  double[][] data = Common.DecodeForCalculation(blob.Data);

  ArrayList list = new ArrayList();
  ChildReport.SubItemInfo s;

  s = new ChildReport.SubItemInfo();
  s.Name = Msg.Column.DateTime;
  s.Text = FormatId.Format(id);
  s.Value = id;
  list.Add(s);

  s = new ChildReport.SubItemInfo();
  s.Name = Msg.Column.SampleId;
  s.Text = blob.SampleID.ToString();
  list.Add(s);
  
  s = new ChildReport.SubItemInfo();
  s.Name = Msg.Column.Carbon;
  s.Value = row["c"];
  s.Text = FormatX.Format(s.Value);
  // Carbon values of 1000 or more keep their text but get a NaN Value, so they drop out of
  // statistics.
  if ((double)s.Value >= 1000) s.Value = double.NaN;
  list.Add(s);

  s = new ChildReport.SubItemInfo();
  s.Name = Msg.Column.Channels;
  s.Text = row["channels"].ToString();
  list.Add(s);

  s = new ChildReport.SubItemInfo();
  s.Name = Msg.Column.Surface;
  s.Text = FormatSurface.Format(row["weight"]);
  list.Add(s);

  s = new ChildReport.SubItemInfo();
  s.Name = Msg.Column.Time;
  s.Text = row["time"].ToString();
  list.Add(s);

  s = new ChildReport.SubItemInfo();
  s.Name = Msg.Column.Application;
  s.Text = row["application"].ToString();
  list.Add(s);

  for(int c=0; c<2; c++) if (Channel.Instance.IsChannel(c))
    {
    s = new ChildReport.SubItemInfo();
    s.Name = Extension.AddIndex(Msg.Column.Channel, c);
    s.Value = blob.Results[c];
    s.Text = FormatX.Format(s.Value);
    if ((double)s.Value>1000) s.Value = double.NaN;
    if (ShouldBeHidden(blob)){s.Value = double.NaN; s.Text = "";}
    list.Add(s);
    }

  for(int c=0; c<2; c++) if (Channel.Instance.IsChannel(c))
    {
    s = new ChildReport.SubItemInfo();
    s.Name = Extension.AddIndex(Msg.Column.Recalculated, c);
    // Recalculated uses the current config factors rather than the stored ones, so it shows the
    // effect of a calibration change on an old run.
    s.Value = _config.Factors[c].CalculateResult(data[c], blob.SampleWeight, blob.Pressure);
    s.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(c), (double)s.Value, false);
    s.Text = FormatX.Format(s.Value);
    if ((double)s.Value>1000) s.Value = double.NaN;
    if (ShouldBeHidden(blob)){s.Value = double.NaN; s.Text = "";}
    list.Add(s);
    }

  for(int c=0; c<2; c++) if (Channel.Instance.IsChannel(c))
    {
    s = new ChildReport.SubItemInfo();
    s.Name = Extension.AddIndex(Msg.Column.Calibration, c);
    s.Value = blob.Factors[c].Calibration;
    s.Text = blob.Factors[c].Calibration.ToString(App.NumberFormat);
    list.Add(s);
    }

  for(int c=0; c<4; c++) if (Channel.Instance.IsChannel(c))
    {
    s = new ChildReport.SubItemInfo();
    s.Name = Extension.AddIndex(Msg.Column.Area, c);
    s.Value = Factor.CalculateResult(data[c], blob.Factors[c].Linearity, 1, 1, 1, null, 0, 100);
    s.Text = ((double)s.Value).ToString(App.NumberFormat);
    // Here hidden records also blank the area, and unused channels are not skipped.
    if (ShouldBeHidden(blob)){s.Value = double.NaN; s.Text = "";}
    list.Add(s);
    }

  ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
  ii.Index = list.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
  return ii;
  }
//--------------------------------------------------------------------------
public override void ChangeUnits()
  {
  // Does nothing before DataInit has created the table. Otherwise it swaps the Surface and Weight
  // items to match the new units.
  if (_results==null) return;
  base.ChangeUnits();
  if (Units.IsUnitXSurface) ChildAnalysis.ShowItems(ChildAnalysis.Item.Surface, ChildAnalysis.Item.Weight); else ChildAnalysis.ShowItems(ChildAnalysis.Item.Weight, ChildAnalysis.Item.Surface);
  }
//--------------------------------------------------------------------------
public override LimsData LimsExport(DateTime id)
  {
  BLOBBase blob = GetBLOB(id);
  LimsData limsData = new LimsData();

  double c = Common.GetResult('X', blob, true);
  limsData.AddResult(LimsData.Element.c, c);
  // CO2 is the carbon result multiplied by 3.664; for example, 1.0 gives 3.664.
  double co2 = (c)*3.664;
  limsData.AddResult(LimsData.Element.co2, co2);

  return limsData;
  }
//--------------------------------------------------------------------------
}
}
