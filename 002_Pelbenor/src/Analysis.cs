/*
 * Runs either an analysis or a leakage test on one background thread, sharing static flags with
 * callers. Start and Leakage reset all three flags and launch the worker, while Stop and Interrupt
 * only set flags that are read later. The worker raises Started and Finished on the UI thread
 * through the control given to SetInvoke, and clears _thread near its end, which is what IsRunning
 * reports. The leakage test reads pressure in two timed phases and, if the drop reaches the
 * threshold, repeats them to tell inside from outside leakage.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Pelbenor
{
  public class Analysis
  {
    private static string _id;
    private static double _weight;
    private static Control _invoke;
    private static Thread _thread;
    private static bool _stop;
    private static bool _abort;
    private static bool _interrupt;
    public static event Action Started;
    public static event Action Finished;

    /// <summary>
    /// In an analysis, _thread is cleared before Heater.Reset, so IsRunning is already false while
    /// that call runs.
    /// </summary>
    public static bool IsRunning => _thread != null;

    public static bool IsStop => _stop;

    public static bool IsAbort => _abort;

    public static void SetInvoke(Control control)
    {
      _invoke = control;
    }

    public static void Start(string id, double weight)
    {
      _id = id;
      _weight = weight;
      _interrupt = _abort = _stop = false;
      _thread = new Thread(ThreadAnalysis);
      _thread.Start();
    }

    public static void Stop(bool abort = false)
    {
      _abort = abort;
      _stop = true;
    }

    public static void Interrupt()
    {
      _interrupt = _abort = _stop = true;
    }

    public static void Leakage()
    {
      _interrupt = _abort = _stop = false;
      _thread = new Thread(ThreadLeakage);
      _thread.Start();
    }

    private static void ThreadAnalysis()
    {
      FormMain.CloseDisable();
      ChildStatus.ClearResults();
      ChildStatus.SetStatus(null);
      ChildStatus.SetInfo(null);
      if (_invoke?.IsHandleCreated == true && Started != null)
      {
        _invoke.BeginInvoke(Started);
      }
      // A true result decreases the profile's Deficiency, and on false the result labels are
      // cleared.
      if (Devices.Current.AnalysisStart(_weight, _id))
      {
        Profile.Instance.Deficiency.Decrease();
      }
      else
      {
        ChildStatus.ClearResults();
      }
      // After an interrupt the status text stays on screen and only the info line is cleared.
      if (!_interrupt)
      {
        ChildStatus.SetStatus(null);
      }
      ChildStatus.SetInfo(null);
      ChildBaseLineOld.Start();
      ChildBaseLineOld.Halted = false;
      Autec.AutecStatus = Autec.Status.Ready;
      if (_interrupt)
      {
        Autec.AutecDescription = Autec.StatusDescription.Ready;
      }
      if (_invoke?.IsHandleCreated == true && Finished != null)
      {
        _invoke.BeginInvoke(Finished);
      }
      FormMain.CloseEnable();
      // A stop request, including one from Interrupt, also suspends the loader after closing is
      // re-enabled.
      if (_stop)
      {
        ChildLoader.Instance.Suspend();
      }
      _thread = null;
      Heater.Reset();
    }

    private static void ThreadLeakage()
    {
      FormMain.CloseDisable();
      ChildStatus.SetStatus(Msg.Status.LeakageTest);
      ChildStatus.SetInfo(null);
      if (_invoke?.IsHandleCreated == true && Started != null)
      {
        _invoke.BeginInvoke(Started);
      }
      ChildBaseLineOld.Halted = true;
      LeakageTest();
      if (_stop)
      {
        ChildStatus.SetStatus(null);
        ChildStatus.SetInfo(null);
      }
      ChildStatus.DeleteStatus(Msg.Status.LeakageTest);
      ChildBaseLineOld.Halted = false;
      if (_invoke?.IsHandleCreated == true && Finished != null)
      {
        _invoke.BeginInvoke(Finished);
      }
      FormMain.CloseEnable();
      _thread = null;
    }

    private static void LeakageTest()
    {
      // Elapsed time includes the furnace wait, and milliseconds use integer division, so 2500 ms
      // shows 2 seconds.
      Stopwatch sw = new Stopwatch();
      sw.Start();
      Furnace.Use(false, false);
      // Polls every 500 ms until the furnace reports closed, and a stop here returns before any
      // output is set.
      while (Furnace.IsOpened(true))
      {
        Thread.Sleep(500);
        if (IsStop)
        {
          return;
        }
      }
      PelbenorCom.SetOut(0, 0x0040);
      // Counts down HiddenLeakageT1 seconds, one per pass, showing the remaining count: T1 = 3
      // shows 3, 2, 1, and 0 skips the phase.
      for (int i = 0; i < Profile.Instance.HiddenLeakageT1; i++)
      {
        ChildStatus.SetInfo($"{Msg.Status.Info.CloseOutGas}\n{App.TimeFromSeconds(sw.ElapsedMilliseconds / 1000, true)} ({Profile.Instance.HiddenLeakageT1 - i})\n{ChildState.PressureSensor:0.000}{Msg.Units.Bar}");
        Thread.Sleep(1000);
        if (_stop)
        {
          PelbenorCom.SetOut(0x0040, 0);
          return;
        }
      }
      double p1 = ChildState.PressureSensor;
      PelbenorCom.SetOut(0, 0x0020);
      for (int i = 0; i < Profile.Instance.HiddenLeakageT2; i++)
      {
        ChildStatus.SetInfo($"{Msg.Status.Info.CloseInGas}\n{App.TimeFromSeconds(sw.ElapsedMilliseconds / 1000, true)} ({Profile.Instance.HiddenLeakageT2 - i})\n{p1:0.000}/{ChildState.PressureSensor:0.000}{Msg.Units.Bar}");
        Thread.Sleep(1000);
        if (_stop)
        {
          // 0x0060 is 0x0040 | 0x0020, covering both masks set so far.
          PelbenorCom.SetOut(0x0060, 0);
          return;
        }
      }
      double p2 = ChildState.PressureSensor;
      PelbenorCom.SetOut(0x0060, 0);
      Furnace.Use(true, false);
      // Passes when the drop is below the threshold. For example, p1 1.200 and p2 1.150 give
      // 0.050, which fails a 0.020 threshold and runs the second pass.
      if (p1 - p2 < Profile.Instance.HiddenLeakageThreshold)
      {
        ChildStatus.SetStatus(Msg.Status.LeakageOk);
        ChildStatus.SetInfo(null);
      }
      else
      {
        string pre = $"{p1:0.000}/{p2:0.000}{Msg.Units.Bar}";
        PelbenorCom.SetOut(0, 0x0040);
        for (int i = 0; i < Profile.Instance.HiddenLeakageT1; i++)
        {
          ChildStatus.SetInfo($"{Msg.Status.Info.CloseOutGas}\n{pre}\n{App.TimeFromSeconds(sw.ElapsedMilliseconds / 1000, true)} ({Profile.Instance.HiddenLeakageT1 - i})\n{ChildState.PressureSensor:0.000}{Msg.Units.Bar}");
          Thread.Sleep(1000);
          if (_stop)
          {
            PelbenorCom.SetOut(0x0040, 0);
            return;
          }
        }
        double inp1 = ChildState.PressureSensor;
        PelbenorCom.SetOut(0, 0x0020);
        for (int i = 0; i < Profile.Instance.HiddenLeakageT2; i++)
        {
          ChildStatus.SetInfo($"{Msg.Status.Info.CloseInGas}\n{pre}\n{App.TimeFromSeconds(sw.ElapsedMilliseconds / 1000, true)} ({Profile.Instance.HiddenLeakageT2 - i})\n{inp1:0.000}/{ChildState.PressureSensor:0.000}{Msg.Units.Bar}");
          Thread.Sleep(1000);
          if (_stop)
          {
            PelbenorCom.SetOut(0x0060, 0);
            return;
          }
        }
        double inp2 = ChildState.PressureSensor;
        PelbenorCom.SetOut(0x0060, 0);
        ChildStatus.SetStatus(Msg.Status.Error.Leakage, true);
        // A drop below the threshold in the second pass reports inside leakage with the first
        // readings, otherwise outside leakage with the second.
        if (inp1 - inp2 < Profile.Instance.HiddenLeakageThreshold)
        {
          ChildStatus.SetInfo($"{Msg.Status.Info.LeakageInside}\n{pre}");
        }
        else
        {
          ChildStatus.SetInfo($"{Msg.Status.Info.LeakageOutside}\n{inp1:0.000}/{inp2:0.000}{Msg.Units.Bar}");
        }
      }
    }
  }
}
