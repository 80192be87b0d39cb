/*
 * Drives an instrument over PelbenorCom: runs analyses, stores each result as a serialized BLOB in
 * the `_results` table, and feeds the grid, graph, report and LIMS views from those BLOBs. A
 * status-update handler reads digital input bit 0 (carrier-gas pressure) and bit 1 (main switch).
 * When gas saving is on, the same handler switches the gas outputs on and off. It also sets the
 * `_noPressure` and `_noSwitch` flags that `AnalysisStart` waits on. `Init` must run first: it
 * subscribes that handler and `EnableFlow`, and the config comes from `GetConfig`, `SetConfig` or
 * `CreateProfile`. `DataInit` builds the table schema that `UpdateRow`, `GetBLOB` and the report
 * methods index into by column name and by id.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
namespace Pelbenor {
  // --------------------------------------------------
  public class H501 : DeviceBase {
    /// <summary>
    /// The active configuration shared by the status handler, `AnalysisStart` and the report code.
    /// `GetConfig` creates it on first use, and `SetConfig` and `CreateProfile` replace it.
    /// </summary>
    Config _config = null;
    /// <summary>
    /// Counts consecutive status updates during which output bit 5 is on while no analysis runs.
    /// `EnableFlow` and the start of an analysis reset it.
    /// </summary>
    int _flowTime = 0;
    /// <summary>
    /// AnalysisStart waits while _noSwitch is true, or this flag when gas saving is on (only then
    /// do the status updates watch the pressure). Both start as true, so no analysis begins
    /// before the status updates have seen pressure and the switch.
    /// </summary>
    bool _noPressure = true;
    /// <summary>
    /// Set on every status update from input bit 1, whether or not gas saving is on.
    /// </summary>
    bool _noSwitch = true;
    // --------------------------------------------------
    void PelbenorCom_StatusUpdatedUnsafe() {
      // ---
      if (!Analysis.IsRunning && PelbenorCom.Counter % 20 == 0) PelbenorCom.SendAdcInternal();
      // --- GAS SAVING
      if (Profile.Instance.GasSaving) {
        // The idle shut-off only counts while no analysis runs, and a `TimeFlow` of 0 or less
        // turns it off.
        if (!Analysis.IsRunning) {
          if (_config.TimeFlow > 0) {
            if ((PelbenorCom.DigitalOutputs & (1 << 5)) != 0) {
              _flowTime++;
              // The threshold is `TimeFlow*2` updates. With `TimeFlow` 30, the 61st consecutive
              // update with bit 5 on adds the GasSaving status and switches bits 2 and 5 off.
              if (_flowTime > _config.TimeFlow * 2) {
                ChildStatus.AddStatus(Msg.Status.GasSaving, true);
                PelbenorCom.SetOut(0, 1 << 2 | 1 << 5);
                _flowTime = 0;
              }
            } else {
              // Any update with bit 5 already off restarts the count, so only an unbroken run of
              // updates triggers the shut-off.
              _flowTime = 0;
            }
          }
        }
        // Input bit 0 set is treated as missing carrier-gas pressure.
        if ((PelbenorCom.DigitalInputs & (1 << 0)) != 0) {
          ChildStatus.AddStatus(Msg.Status.Error.CarrierGasPressure, true);
          // Bits 3 and 5 are only switched off when one of them is still on, so a lasting pressure
          // loss does not resend the command on every update.
          if ((PelbenorCom.DigitalOutputs & (1 << 3 | 1 << 5)) != 0) {
            PelbenorCom.SetOut(0, 1 << 3 | 1 << 5);
          }
          _noPressure = true;
        } else {
          ChildStatus.DeleteStatus(Msg.Status.Error.CarrierGasPressure);
          // Outputs 2, 3 and 5 are switched on once, on the first update that sees pressure after
          // a loss. Because `_noPressure` starts true, this includes the very first such update
          // after start-up.
          if (_noPressure) {
            PelbenorCom.SetOut(1 << 2 | 1 << 3 | 1 << 5, 0);
            _noPressure = false;
          }
        }
      }
      // --- MAIN SWITCH
      if ((PelbenorCom.DigitalInputs & (1 << 1)) != 0) {
        // The PowerSwitch3 error and `_noSwitch` follow input bit 1, which blocks `AnalysisStart`
        // while it is set.
        ChildStatus.AddStatus(Msg.Status.Error.PowerSwitch3, true);
        _noSwitch = true;
      } else {
        ChildStatus.DeleteStatus(Msg.Status.Error.PowerSwitch3);
        _noSwitch = false;
      }
      // --- 
    }
    // --------------------------------------------------
    void EnableFlow() {
      // Runs from `Init` and on each `Hook.Event`. It does nothing offline, during an analysis, or
      // when gas saving is off.
      if (Profile.Instance.GasSaving && !Analysis.IsRunning && !App.IsOfflineMode) {
        ChildStatus.DeleteStatus(Msg.Status.GasSaving);
        _flowTime = 0;
        // Outputs are only turned back on when pressure was last seen present and bit 5 is
        // currently off. Otherwise the status handler's own re-enable path takes over.
        if (!_noPressure && (PelbenorCom.DigitalOutputs & (1 << 5)) == 0) PelbenorCom.SetOut(1 << 2 | 1 << 3 | 1 << 5, 0);
      }
    }
    // --------------------------------------------------
    public class Config : ConfigBase, Common.IGasCalibration, Common.IHeater, Common.IDevice, Common.IHeaterPreheat {
      /// <summary>
      /// The backing fields start at the same values that the `Default` attributes on their
      /// properties declare.
      /// </summary>
      bool _analysisStartBeep = true;
      bool _analysisStopBeep = true;
      double _deviceIRTMin = 45.0;
      double _deviceIRTMax = 60.0;
      double _deviceNormalFlow = 15.0;
      double _devicePumpValveK = 5.4545;
      double _devicePumpValveB = 0.0;
      double _devicePumpValveMin = 6.0;
      double _devicePumpValveMax = 18.0;
      int _heaterSetpoint = 0;
      int _heaterStabilityDeviation = 50;
      HeaterPID[] _heaterPID = null;
      int _heaterPreheat = 0;
      bool _beepWav = true;
      int _gasT1 = 5;
      int _gasT2 = 3;
      // ---
      public Config() : base() {
        // Sets defaults for the time limits that come from `ConfigBase`. `CreateProfile` writes
        // `TimeMin` 30 and `TimeMax` 60 again explicitly.
        SetDefault("TimeMax", 60);
        SetDefault("TimeMax1", 60);
        SetDefault("TimeMax2", 60);
        SetDefault("TimeMin", 30);
        SetDefault("TimeMin1", 30);
        SetDefault("TimeMin2", 30);
      }
      // ---
      [Category("Analysis")]
      [TypeConverter(typeof(ConverterBoolOnOff))]
      [Default(true)]
      public bool AnalysisStartBeep {
        get { return _analysisStartBeep; }
        set { _analysisStartBeep = value; OnChanged(); }
      }
      // ---
      [Category("Analysis")]
      [TypeConverter(typeof(ConverterBoolOnOff))]
      [Default(true)]
      public bool AnalysisStopBeep {
        get { return _analysisStopBeep; }
        set { _analysisStopBeep = value; OnChanged(); }
      }
      // ---
      [Category("Device"), Admin]
      [TypeConverter(typeof(ConverterDouble))]
      [Default(45.0)]
      public double DeviceIRTMin {
        get { return _deviceIRTMin; }
        set { _deviceIRTMin = value; OnChanged(); }
      }
      // ---
      [Category("Device"), Admin]
      [TypeConverter(typeof(ConverterDouble))]
      [Default(60.0)]
      public double DeviceIRTMax {
        get { return _deviceIRTMax; }
        set { _deviceIRTMax = value; OnChanged(); }
      }
      // ---
      [Category("Device"), Admin]
      [TypeConverter(typeof(ConverterDouble))]
      [Default(15.0)]
      public double DeviceNormalFlow {
        get { return _deviceNormalFlow; }
        set { _deviceNormalFlow = value; OnChanged(); }
      }
      // ---
      [Category("Device"), Admin]
      [TypeConverter(typeof(ConverterDouble))]
      [Default(5.4545)]
      public double DevicePumpValveK {
        get { return _devicePumpValveK; }
        set { _devicePumpValveK = value; OnChanged(); }
      }
      // ---
      [Category("Device"), Admin]
      [TypeConverter(typeof(ConverterDouble))]
      [Default(0.0)]
      public double DevicePumpValveB {
        get { return _devicePumpValveB; }
        set { _devicePumpValveB = value; OnChanged(); }
      }
      // ---
      [Category("Device"), Admin]
      [TypeConverter(typeof(ConverterDouble))]
      [Default(6.0)]
      public double DevicePumpValveMin {
        get { return _devicePumpValveMin; }
        set { _devicePumpValveMin = value; OnChanged(); }
      }
      // ---
      [Category("Device"), Admin]
      [TypeConverter(typeof(ConverterDouble))]
      [Default(18.0)]
      public double DevicePumpValveMax {
        get { return _devicePumpValveMax; }
        set { _devicePumpValveMax = value; OnChanged(); }
      }
      // ---
      [Category("Heater")]
      [TypeConverter(typeof(ConverterInt))]
      [Default(0)]
      public int HeaterSetpoint {
        get { return _heaterSetpoint; }
        set {
          // The value is clamped to 0..1000 before `OnChanged`. For example, 1200 is stored as
          // 1000 and -5 as 0.
          _heaterSetpoint = value;
          if (_heaterSetpoint < 0) _heaterSetpoint = 0;
          if (_heaterSetpoint > 1000) _heaterSetpoint = 1000;
          OnChanged();
        }
      }
      // ---
      [Category("Heater"), Admin]
      [Default(50)]
      public int HeaterStabilityDeviation {
        get { return _heaterStabilityDeviation; }
        // Only a lower bound applies: 2 is stored as 5, and large values pass unchanged.
        set { _heaterStabilityDeviation = value; if (_heaterStabilityDeviation < 5) _heaterStabilityDeviation = 5; OnChanged(); }
      }
      // ---
      [Category("Heater"), Admin]
      [Editor(typeof(EditorHeaterPID), typeof(UITypeEditor))]
      [TypeConverter(typeof(ConverterArray))]
      public HeaterPID[] HeaterPID {
        // The array reference is stored as given and starts as null.
        get { return _heaterPID; }
        set { _heaterPID = value; OnChanged(); }
      }
      // ---
      [Category("Heater"), Admin]
      [TypeConverter(typeof(ConverterInt))]
      [Default(0)]
      public int HeaterPreheat {
        get { return _heaterPreheat; }
        // Negative values are stored as 0. AutorunCheck receives the stored value.
        set { _heaterPreheat = value; if (_heaterPreheat < 0) _heaterPreheat = 0; Heater.AutorunCheck(_heaterPreheat != 0); OnChanged(); }
      }
      // ---
      [Category("Misc")]
      [TypeConverter(typeof(ConverterBoolWav))]
      [Default(true)]
      public bool BeepWav {
        get { return _beepWav; }
        set { _beepWav = value; OnChanged(); }
      }
      // ---
      [Category("Valves"), Admin]
      [TypeConverter(typeof(ConverterIntTime))]
      [Default(5)]
      public int GasT1 {
        // `AnalysisStart` runs the first blank gas phase as `GasT1*2` sleeps of 500 ms. The
        // default 5 therefore gives 10 sleeps, which is 5 seconds.
        get { return _gasT1; }
        set { _gasT1 = value; OnChanged(); }
      }
      // ---
      [Category("Valves"), Admin]
      [TypeConverter(typeof(ConverterIntTime))]
      [Default(3)]
      public int GasT2 {
        // The second blank gas phase also lasts `GasT2*2` half-second sleeps, so the default 3
        // gives 3 seconds.
        get { return _gasT2; }
        set { _gasT2 = value; OnChanged(); }
      }
    }
    // --------------------------------------------------
    [Serializable]
    public class BLOB : BLOBBase, Common.IBlobXml {
      string _version;
      public string Version { get { return _version; } set { _version = value; } }
      // ---
      public BLOB() : base() { }
      /// <summary>
      /// Use this instead of the bare constructor, which leaves `Version` null.
      /// </summary>
      public static BLOB Create() {
        BLOB blob = new BLOB();
        blob._version = "h501.1.1";
        return blob;
      }
    }
    /// <summary>
    /// Fills a row's visible columns from its serialized blob column. The row must already hold the
    /// blob bytes.
    /// </summary>
    protected override void UpdateRow(DataRow row) {
      BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
      row["sample"] = blob.SampleID;
      row["weight"] = blob.SampleWeight;
      // The stored time is `Ticks` halved with integer division, so 121 ticks become 60. The same
      // halving appears in the live time display.
      row["time"] = blob.Ticks / 2;
      row["h"] = Common.GetResult('H', blob,false);
      row["application"] = blob.Application;
      double[][] dataFactor = Common.DecodeForCalculation(blob.Data);
      // The loop runs over `Channel.Instance.Count` channels. Disabled channels get NaN in both
      // their channel and area columns.
      for (int i = 0; i < Channel.Instance.Count; i++) if (blob.Channels[i] == true) {
          row[Extension.AddIndex("channel", i)] = blob.Results[i];
          // The area is the channel's decoded data run through `CalculateResult` with its
          // linearity and neutral weight and pressure arguments (1.0). It does not depend on
          // calibration or sample weight.
          row[Extension.AddIndex("area", i)] = Factor.CalculateResult(dataFactor[i], blob.Factors[i].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
        } else {
          row[Extension.AddIndex("channel", i)] = double.NaN;
          row[Extension.AddIndex("area", i)] = double.NaN;
        }
      // The channels column holds the text form of the channel flags made by
      // `Common.DecodeChannels`.
      row["channels"] = Common.DecodeChannels(blob.Channels);
    }
    // --------------------------------------------------
    public override BLOBBase GetBLOB(DateTime id) {
      try {
        // The lookup goes through the table's primary key on id. An id not in the table makes
        // `Find` return null, and the indexer then throws.
        return (BLOB)BLOBBase.Deserialize((byte[])_results.Rows.Find(id)["blob"], typeof(BLOB));
      } catch (Exception e) { App.DumpError(e, "Can't H501.GetBLOB for id = " + id); }
      // Any failure, such as an unknown id or unreadable bytes, is logged and gives null.
      return null;
    }
    // --------------------------------------------------
    public override bool StartupTest() {
      // The config-file check runs first, even in offline mode. Hardware checks follow only when
      // the device is connected.
      if (!Common.CheckConfigFiles(typeof(Config), null, null)) return false;
      if (!App.IsOfflineMode) {
        if (PelbenorCom.IsVersion2) {
          // Version-2 firmware is rejected, and start-up stops here with an error icon.
          FormStartup.LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Wrong"), PelbenorCom.Version), FormStartup.StateUpdateMode.ErrorIcon);
          return false;
        }
        Com.DeviceTC = true;
        ushort outputs = 0x0000;
        // Only the low 15 output bits are compared with 0, so bit 15 is ignored. If any of bits
        // 0..14 is on, both values are logged, and all outputs are cleared and stored to the
        // device.
        if (outputs != (PelbenorCom.DigitalOutputs & 0x7FFF)) {
          FormStartup.LogMessage(Msg.Startup.Eeprom, FormStartup.StateUpdateMode.None);
          FormStartup.LogMessage(string.Format("{0}, {1}", PelbenorCom.DigitalOutputs, outputs), FormStartup.StateUpdateMode.None);
          PelbenorCom.DigitalOutputs = outputs;
          PelbenorCom.SendStoreOutputs(outputs);
        }
      }
      return true;
    }
    // --------------------------------------------------
    public override void Init(FormMain parent, bool config) {
      new ChildComTest().MdiParent = parent;
      // The linearity and MP calibration windows only open for users above `CommonUser`.
      if (App.UserLevel > (int)UserType.CommonUser) {
        new ChildLinearity().MdiParent = parent;
        new ChildMPCalibration().MdiParent = parent;
      }
      new ChildState().MdiParent = parent;
      ChildState.ShowItems(ChildState.Item.H501, ChildState.Item.None);
      new ChildHeater().MdiParent = parent;
      new ChildBaseLineOld().MdiParent = parent;
      new ChildConfig().MdiParent = parent;
      new ChildGraph(10, false).MdiParent = parent;
      new ChildAnalysis().MdiParent = parent;
      ChildAnalysis.ShowItems(ChildAnalysis.Item.H500, ChildAnalysis.Item.None);
      new ChildDataBase().MdiParent = parent;
      new ChildStatus().MdiParent = parent;
      new ChildReport().MdiParent = parent;
      new ChildLoader(false).MdiParent = parent;
      new ChildCalibrate().MdiParent = parent;
      // The status handler and `EnableFlow` are subscribed here. Without this call, gas saving,
      // the pressure and switch flags and the `AnalysisStart` gates are never updated.
      PelbenorCom.StatusUpdatedUnsafe += new Action(PelbenorCom_StatusUpdatedUnsafe);
      Hook.Event += new Action(EnableFlow);
      // Applied once immediately so that flow resumes at start-up without waiting for a hook
      // event.
      EnableFlow();
      // The base class always gets `true`, whatever value the `config` argument had.
      base.Init(parent, true);
    }
    // --------------------------------------------------
    public override void CreateProfile() {
      _config = new Config();
      // Every channel's linearity factor starts at 9999999.000 in a new profile.
      for (int i = 0; i < Channel.Instance.Count; i++) _config.Factors[i].Linearity = 9999999.000;
      _config.TimeMin = 30;
      _config.TimeMax = 60;
      // `Deinit` runs after the new config is in place, and the graph and baseline colour tables
      // are reset afterwards.
      Deinit();
      ChildGraph.InitColors();
      ChildBaseLineOld.InitColors();
    }
    // --------------------------------------------------
    public override ConfigBase GetConfig() {
      // The config is created on first use, so callers never get null.
      if (_config == null) _config = new Config();
      return _config;
    }
    // --------------------------------------------------
    public override void SetConfig(ConfigBase config) {
      // Any `ConfigBase` that is not an H501 `Config` throws `InvalidCastException` before the
      // base class is updated.
      _config = (Config)config;
      base.SetConfig(config);
    }
    // --------------------------------------------------
    public override bool AnalysisStart(double sampleWeight, string sampleId) {
      // Runs on the caller's thread and blocks until the analysis ends. The `using` block disposes
      // the `ComWait` on every return path.
      using (ComWait comWait = new ComWait()) {
        // ---
        Config config = (Config)_config.Clone();
        // ---
        while ((_noPressure && Profile.Instance.GasSaving) || _noSwitch) {
          comWait.Wait();
          if (Analysis.IsStop) return false;
        }
        // ---
        ChildStatus.SetStatus(Msg.Status.Error.Flow, true);
        // Stage 2 waits for the flow reported by `ChildState`. A stop request here also returns
        // false.
        while (ChildState.IsFlowOk == false) {
          comWait.Wait();
          if (Analysis.IsStop) return false;
        }
        // ---
        if (sampleWeight == -1) {
          ChildStatus.SetStatus(Msg.Status.GasCalibrateT1, false);
          // Phase T1 turns outputs 11 and 12 on. Phase T2 then turns 12 off for `GasT2` seconds,
          // and finally 11 goes off, followed by a 1 s pause.
          PelbenorCom.SetOut((1 << 11) | (1 << 12), 0x0000);
          for (int i = 0; i < config.GasT1 * 2; i++) {
            System.Threading.Thread.Sleep(500);
            if (Analysis.IsStop) {
              // A stop during T1 turns both outputs off again before returning false.
              PelbenorCom.SetOut(0, (1 << 11) | (1 << 12));
              return false;
            }
          }
          ChildStatus.SetStatus(Msg.Status.GasCalibrateT2, false);
          PelbenorCom.SetOut(0, 1 << 12);
          for (int i = 0; i < config.GasT2 * 2; i++) {
            System.Threading.Thread.Sleep(500);
            if (Analysis.IsStop) {
              // During T2 only bit 11 is still on, so only bit 11 is turned off.
              PelbenorCom.SetOut(0, 1 << 11);
              return false;
            }
          }
          PelbenorCom.SetOut(0, 1 << 11);
          System.Threading.Thread.Sleep(1000);
        }
        // ---
        ChildStatus.SetStatus(Msg.Status.Baseline, false);
        // Stage 3 waits for a stable baseline and then stops baseline tracking. The baseline
        // averages read below come from that stopped state.
        while (ChildBaseLineOld.IsStable == false) {
          comWait.Wait();
          if (Analysis.IsStop) return false;
        }
        ChildBaseLineOld.Stop();
        // ---
        ChildStatus.SetStatus(Msg.Status.Beep, false);
        // The start beep is skipped for blanks (-1) and for a weight of 0.
        if (sampleWeight > 0 && config.AnalysisStartBeep) Beep.Play(false, config.BeepWav);
        // ---
        ArrayList[] al = new ArrayList[] {
          new ArrayList(config.TimeMin1 * 2),
          new ArrayList(config.TimeMin2 * 2),
        };
        BLOB blob = BLOB.Create();
        // ---
        blob.SampleID = sampleId;
        blob.SampleWeight = sampleWeight;
        blob.TimeMax = config.TimeMax;
        blob.Ticks = 0;
        blob.Application = config.Name;
        blob.Pressure = ChildState.AtmosphericPressure;
        // The baseline averages are captured once here and subtracted from every later reading.
        blob.Averages[0] = ChildBaseLineOld.Average(0);
        blob.Averages[1] = ChildBaseLineOld.Average(1);
        blob.Channels[0] = config.Channel1;
        blob.Channels[1] = config.Channel2;
        blob.Comporator = config.ComporatorArray;
        // Factors are cloned so the stored BLOB keeps the calibration in force at this moment.
        blob.Factors[0] = (Factor)config.Factors[0].Clone();
        blob.Factors[1] = (Factor)config.Factors[1].Clone();
        Comparator comparator = new Comparator(config);
        string info = String.Format("{0}: {1}\n{2}: {3}\n{4}: {5}{6}{7}{8}\n",
                                    Msg.Status.Info.SampleId, sampleId,
                                    Msg.Status.Info.SampleWeight, sampleWeight,
                                    Msg.Status.Info.Channels, blob.Channels[0] ? "1" : "", blob.Channels[1] ? "2" : "", blob.Channels[2] ? "3" : "", blob.Channels[3] ? "4" : "");
        // --- ANALYSIS
        _flowTime = 0;
        ChildStatus.SetStatus(Msg.Status.Analysis, false);
        blob.Ticks = 0;
        while (true) {
          // In a blank run, output 13 is switched on after a 1 s pause at tick 6 and turned off
          // again after the loop.
          if (sampleWeight == -1 && blob.Ticks == 6) {
            System.Threading.Thread.Sleep(1000);
            PelbenorCom.SetOut(1 << 13, 0x0000);
          }
          // A `Wait` timeout is only logged, and the tick is processed anyway.
          if (comWait.Wait() == false) App.DumpError(null, "Analysis error - timeout");
          // When gas saving is on and pressure is lost during the run, the status becomes
          // Terminated and the analysis is interrupted.
          if (Profile.Instance.GasSaving && (PelbenorCom.DigitalInputs & (1 << 0)) != 0) {
            ChildStatus.SetStatus(Msg.Status.Error.Terminated, true);
            Analysis.Interrupt();
          }
          // ---
          if (Analysis.IsStop) {
            // Leaving here skips the end check. Results are still computed below unless the run
            // was aborted.
            break;
          }
          // ---
          for (int i = 0; i < 2; i++) if (blob.Channels[i] == true && comparator.IsStopped[i] == false) {
              // Channel i is read from ADC input i+2 and stored as baseline minus reading. For
              // example, an average of 1200 with a reading of 1150 stores 50.
              double value = blob.Averages[i] - PelbenorCom.Adc[i + 2];
              al[i].Add(value);
              // The data array is rebuilt from the list on every tick, so the graph and the
              // comparator always see the whole curve so far. A channel stops growing once its
              // comparator flag is set.
              blob.Data[i] = (double[])al[i].ToArray(typeof(double));
            }
          ChildGraph.LoadGraph(blob.Data, null, blob.TimeMax, 10.0);
          // ---
          if (comparator.EndCheck(blob, config,false)) {
            break;
          }
          // ---
          string info2 = string.Format("{0}{1}: {2}/{3}", info, Msg.Status.Info.Time, blob.Ticks / 2, blob.TimeMax);
          ChildStatus.SetInfo(info2);
          blob.Ticks++;
        }
        ChildStatus.SetInfo(null);
        // ---
        if (sampleWeight == -1) {
          System.Threading.Thread.Sleep(1000);
          PelbenorCom.SetOut(0, 1 << 13);
          // A blank's result is computed with `BlankWeight*1000` in place of the -1 marker.
          blob.SampleWeight = config.BlankWeight * 1000;
        }
        // ---
        if (!Analysis.IsAbort) {
          double[][] dataFactor = Common.DecodeForCalculation(blob.Data);
          // Results are computed with the BLOB's cloned factors and the sample weight and pressure
          // recorded at the start.
          blob.Results[0] = blob.Factors[0].CalculateResult(dataFactor[0], blob.SampleWeight, blob.Pressure);
          blob.Results[1] = blob.Factors[1].CalculateResult(dataFactor[1], blob.SampleWeight, blob.Pressure);
          // `ResultAdd` receives the finished BLOB once both channel results are filled in.
          ResultAdd(blob);
          ChildStatus.SetResults(blob, new FormatResult(), 'H', ' ', ' ', ' ');
        }
        ChildStatus.SetStatus(Msg.Status.Beep, false);
        if (config.AnalysisStopBeep) Beep.Play(false, config.BeepWav);
        // ---
      }
      // Once the main loop has been entered, the method returns true even if the run was stopped
      // or aborted.
      return true;
    }
    // --------------------------------------------------
    public override void DataInit() {
      // The table is replaced entirely, and the column names must match those used by `UpdateRow`
      // and the report methods.
      _results = new DataTable();
      DataColumn column = _results.Columns.Add("id", typeof(DateTime));
      column.Caption = Msg.Column.DateTime;
      // The id primary key is what `Rows.Find` in `GetBLOB` relies on.
      _results.PrimaryKey = new DataColumn[] { column };
      column.ExtendedProperties.Add("Formatter", new FormatId());
      // ---
      column = _results.Columns.Add("blob", typeof(byte[]));
      // The serialized BLOB stays in the table but is hidden from the grid.
      column.ColumnMapping = MappingType.Hidden;
      // ---
      column = _results.Columns.Add("sample", typeof(string));
      column.Caption = Msg.Column.SampleId;
      column.ExtendedProperties.Add("ColumnAdjustable", null);
      // ---
      column = _results.Columns.Add("h", typeof(double));
      column.Caption = Msg.Column.Hydrogen;
      column.ExtendedProperties.Add("ColumnAdjustable", null);
      column.ExtendedProperties.Add("Formatter", new FormatResult());
      // ---
      column = _results.Columns.Add("channels", typeof(string));
      column.Caption = Msg.Column.Channels;
      column.ExtendedProperties.Add("ColumnAdjustable", null);
      // ---
      column = _results.Columns.Add("weight", typeof(double));
      column.Caption = Msg.Column.Weight;
      column.ExtendedProperties.Add("ColumnAdjustable", null);
      column.ExtendedProperties.Add("Formatter", new FormatWeight());
      // ---
      column = _results.Columns.Add("time", typeof(int));
      column.Caption = Msg.Column.Time;
      column.ExtendedProperties.Add("ColumnAdjustable", null);
      // ---
      column = _results.Columns.Add("application", typeof(string));
      column.Caption = Msg.Column.Application;
      column.ExtendedProperties.Add("ColumnAdjustable", null);
      // ---
      for (int i = 0; i < Channel.Instance.Count; i++) {
        column = _results.Columns.Add(Extension.AddIndex("channel", i), typeof(double));
        column.Caption = Extension.AddIndex(Msg.Column.Channel, i);
        column.ExtendedProperties.Add("ColumnAdjustable", null);
        column.ExtendedProperties.Add("Formatter", new FormatResult());
      }
      // ---
      for (int i = 0; i < Channel.Instance.Count; i++) {
        column = _results.Columns.Add(Extension.AddIndex("area", i), typeof(double));
        column.Caption = Extension.AddIndex(Msg.Column.Area, i);
        column.ExtendedProperties.Add("ColumnAdjustable", null);
      }
      // ---
      _results.DefaultView.Sort = string.Format("{0} ASC", "id");
    }
    // --------------------------------------------------
    public override string[] CurrentChanged(DateTime[] ids) {
      // A null selection clears the graph to the configured `TimeMax` and returns null.
      if (ids != null) {
        BLOBBase blob = GetBLOB(ids[0]);
        // ---
        double[][] datas = new double[ids.Length * 4][];
        int max = blob.TimeMax;
        for (int i = 0; i < ids.Length; i++) {
          BLOBBase blobX = GetBLOB(ids[i]);
          if (blobX.Data != null) {
            for (int j = 0; j < blobX.Data.Length; j++) datas[i * 4 + j] = blobX.Data[j];
          }
          if (blobX.TimeMax > max) max = blobX.TimeMax;
        }
        ChildGraph.LoadGraph(datas, ids, max, 10.0);
        // ---
        ArrayList al = new ArrayList();
        // ---
        if (App.UserLevel > (int)UserType.CommonUser) {
          // ---
          al.Add(Lngo.Txt("Devices.Data.Info.PowerUser"));
          // For power users, the first selected blob is described per channel: its index, a "*"
          // when the channel is disabled, the data length, and the stored result after unit
          // correction.
          for (int i = 0; i < 2; i++) {
            string text = string.Format("- {0}: ", i);
            if (blob.Channels[i] == false) text += "* ";
            if (blob.Data[i] != null) text += string.Format("[{0}]", blob.Data[i].Length);
            al.Add(text);
            double valueX = blob.Results[i];
            valueX = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), valueX);
            al.Add(String.Format("{0} ({1})", FormatResult.Format(valueX), blob.Results[i].ToString(App.NumberFormat)));
            // The same data is recalculated with the current config's factors. A difference from
            // the stored line shows the effect of calibration changes since the run.
            valueX = _config.Factors[i].CalculateResult(Common.DecodeForCalculation(blob.Data)[i], blob.SampleWeight, blob.Pressure);
            valueX = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), valueX);
            al.Add(String.Format("{0} ({1})", FormatResult.Format(valueX), valueX.ToString(App.NumberFormat)));
          }
        }
        // ---
        if (ids != null && ids.Length > 1) {
          ArrayList al2 = new ArrayList();
          foreach (DateTime id in ids) {
            blob = GetBLOB(id);
            double h = Common.GetResult('H', blob,false);
            // Hydrogen results of 1000 or more are left out of the statistics.
            if (h < 1000) al2.Add(h);
          }
          double average = App.CalculateAverage((double[])al2.ToArray(typeof(double)));
          double standardDeviation = App.CalculateDeviation((double[])al2.ToArray(typeof(double)));
          // Statistics are shown only when the deviation is a number. The relative deviation is
          // SD×100/average, so an SD of 0.002 on an average of 0.05 shows 4 %.
          if (!double.IsNaN(standardDeviation)) {
            al.Add(null);
            al.Add(Lngo.Txt("Devices.Data.Info.Hydrogen"));
            al.Add(average.ToString("F5"));
            al.Add(string.Format("{0:F5} ({1:F5} %)", standardDeviation, standardDeviation * 100 / average));
          }
        }
        return (string[])al.ToArray(typeof(string));
      }
      ChildGraph.LoadGraph(null, null, _config.TimeMax, 10.0);
      return null;
    }
    // --------------------------------------------------
    public override string GetSampleDescription(DateTime id) {
      // The row is located through the id-sorted default view and shows the sample id followed by
      // the formatted hydrogen result.
      DataRowView dataRowView = _results.DefaultView[_results.DefaultView.Find(id)];
      string s = dataRowView["sample"].ToString();
      s += string.Format(" ({0})", FormatResult.Format(dataRowView["h"]));
      return s;
    }
    // --------------------------------------------------
    public override ChildReport.FieldInfo[] GetReportFields() {
      // The fields are listed in the same order as the sub-items built by `GetReportItem`. Keep
      // both lists aligned when adding or reordering.
      ArrayList al = new ArrayList();
      ChildReport.FieldInfo fi = new ChildReport.FieldInfo();
      fi.Name = Msg.Column.DateTime;
      al.Add(fi);
      fi = new ChildReport.FieldInfo();
      fi.Name = Msg.Column.SampleId;
      al.Add(fi);
      fi = new ChildReport.FieldInfo();
      fi.Name = Msg.Column.Hydrogen;
      fi.Statistic = true;
      al.Add(fi);
      fi = new ChildReport.FieldInfo();
      fi.Name = Msg.Column.Channels;
      al.Add(fi);
      fi = new ChildReport.FieldInfo();
      fi.Name = Msg.Column.Weight;
      al.Add(fi);
      fi = new ChildReport.FieldInfo();
      fi.Name = Msg.Column.Time;
      al.Add(fi);
      fi = new ChildReport.FieldInfo();
      fi.Name = Msg.Column.Application;
      al.Add(fi);
      // The per-channel result, recalculated and calibration fields count statistics but are
      // hidden by default.
      for (int j = 0; j < 2; j++) {
        fi = new ChildReport.FieldInfo();
        fi.Name = Extension.AddIndex(Msg.Column.Channel, j);
        fi.Statistic = true;
        fi.Display = false;
        al.Add(fi);
      }
      for (int j = 0; j < 2; j++) {
        fi = new ChildReport.FieldInfo();
        fi.Name = Extension.AddIndex(Msg.Column.Recalculated, j);
        fi.Statistic = true;
        fi.Display = false;
        al.Add(fi);
      }
      for (int j = 0; j < 2; j++) {
        fi = new ChildReport.FieldInfo();
        fi.Name = Extension.AddIndex(Msg.Column.Calibration, j);
        fi.Statistic = true;
        fi.Display = false;
        al.Add(fi);
      }
      // Area fields exist only for channel indexes 0..3 that `Channel.Instance` reports as
      // present.
      for (int j = 0; j < 4; j++) if (Channel.Instance.IsChannel(j)) {
          fi = new ChildReport.FieldInfo();
          fi.Name = Extension.AddIndex(Msg.Column.Area, j);
          fi.Statistic = true;
          fi.Display = false;
          al.Add(fi);
        }
      return (ChildReport.FieldInfo[])al.ToArray(typeof(ChildReport.FieldInfo));
    }
    // --------------------------------------------------
    public override ChildReport.ItemInfo GetReportItem(DateTime id) {
      // The row is found by id in the sorted default view, and its blob is deserialized for the
      // per-channel values.
      DataRowView row = _results.DefaultView[_results.DefaultView.Find(id)];
      BLOB blob = (BLOB)BLOBBase.Deserialize((byte[])row["blob"], typeof(BLOB));
      double[][] dataFactor = Common.DecodeForCalculation(blob.Data);
      // ---
      ArrayList ais = new ArrayList();
      ChildReport.SubItemInfo sii = new ChildReport.SubItemInfo();
      sii.Name = Msg.Column.DateTime;
      sii.Text = FormatId.Format(id);
      sii.Value = id;
      ais.Add(sii);
      // ---
      sii = new ChildReport.SubItemInfo();
      sii.Name = Msg.Column.SampleId;
      sii.Text = blob.SampleID.ToString();
      ais.Add(sii);
      // ---
      sii = new ChildReport.SubItemInfo();
      sii.Name = Msg.Column.Hydrogen;
      sii.Value = row["h"];
      sii.Text = FormatResult.Format(sii.Value);
      // The text keeps the formatted hydrogen value, but a value of 1000 or more becomes NaN so it
      // does not enter the report statistics.
      if ((double)sii.Value >= 1000) sii.Value = Double.NaN;
      ais.Add(sii);
      // ---
      sii = new ChildReport.SubItemInfo();
      sii.Name = Msg.Column.Channels;
      sii.Text = row["channels"].ToString();
      ais.Add(sii);
      // ---
      sii = new ChildReport.SubItemInfo();
      sii.Name = Msg.Column.Weight;
      sii.Text = FormatWeight.Format(row["weight"]);
      ais.Add(sii);
      // ---
      sii = new ChildReport.SubItemInfo();
      sii.Name = Msg.Column.Time;
      sii.Text = row["time"].ToString();
      ais.Add(sii);
      // ---
      sii = new ChildReport.SubItemInfo();
      sii.Name = Msg.Column.Application;
      sii.Text = row["application"].ToString();
      ais.Add(sii);
      // ---
      for (int i = 0; i < 2; i++) {
        sii = new ChildReport.SubItemInfo();
        sii.Name = Extension.AddIndex(Msg.Column.Channel, i);
        sii.Value = blob.Results[i];
        sii.Text = FormatResult.Format(sii.Value);
        // Values of 1000 or more become NaN here too.
        if ((double)sii.Value >= 1000) sii.Value = Double.NaN;
        ais.Add(sii);
      }
      // ---
      for (int i = 0; i < 2; i++) {
        sii = new ChildReport.SubItemInfo();
        sii.Name = Extension.AddIndex(Msg.Column.Recalculated, i);
        // The recalculated value uses the current config's factors with the blob's stored weight
        // and pressure, followed by unit correction.
        sii.Value = _config.Factors[i].CalculateResult(dataFactor[i], blob.SampleWeight, blob.Pressure);
        sii.Value = Units.ApplyCorrection(Channel.Instance.ChannelElement(i), (double)sii.Value);
        sii.Text = FormatResult.Format(sii.Value);
        if ((double)sii.Value >= 1000) sii.Value = Double.NaN;
        ais.Add(sii);
      }
      // ---
      for (int i = 0; i < 2; i++) {
        sii = new ChildReport.SubItemInfo();
        sii.Name = Extension.AddIndex(Msg.Column.Calibration, i);
        // The calibration shown is the one cloned into the BLOB when the run was made.
        sii.Value = blob.Factors[i].Calibration;
        sii.Text = blob.Factors[i].Calibration.ToString(App.NumberFormat);
        ais.Add(sii);
      }
      // ---
      for (int i = 0; i < 4; i++) if (Channel.Instance.IsChannel(i)) {
          sii = new ChildReport.SubItemInfo();
          sii.Name = Extension.AddIndex(Msg.Column.Area, i);
          // The area uses the same neutral-argument calculation as `UpdateRow`, for each channel
          // index that `Channel.Instance` reports as present.
          sii.Value = Factor.CalculateResult(dataFactor[i], blob.Factors[i].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
          sii.Text = ((double)sii.Value).ToString(App.NumberFormat);
          ais.Add(sii);
        }
      // --
      ChildReport.ItemInfo ii = new ChildReport.ItemInfo();
      ii.Index = ais.ToArray(typeof(ChildReport.SubItemInfo)) as ChildReport.SubItemInfo[];
      return ii;
    }
    // --------------------------------------------------
    public override int GetTCChannel() {
      // Always reports channel 0.
      return 0;
    }
    // --------------------------------------------------
    public override LimsData LimsExport(DateTime id) {
      // Only the hydrogen result goes to the LIMS data. It is computed by `Common.GetResult` in
      // the same way as the grid column.
      BLOBBase blob = GetBLOB(id);
      LimsData ld = new LimsData();
      double h = Common.GetResult('H', blob,false);
      ld.AddResult(LimsData.Element.h, h);
      return ld;
    }
  }
}
