/*
 * Fits a calibration factor and blank on a background thread by grid search, keeping the pair with
 * the least weighted squared error between computed and standard results. Start stores parallel
 * sample arrays and launches the worker, and the caller polls Progress and IsFinished, then reads
 * Calibration, Blank and Pearson. Stop ends the search early and leaves the best values found so
 * far.
 */
using System;

namespace Pelbenor
{
  public class CalculateCalibrate
  {
    private static double[] _standard;
    private static double[] _factor;
    private static double[] _area;
    private static double[] _weight;
    private static double[] _pressure;
    private static double _basic;
    private static double _units;
    private static bool _stop;
    private static System.Threading.Thread _thread;
    private static double _error;
    private static double _calibration;
    private static double _blank;
    private static double _pearson;
    private static bool _valid;
    private static double _progress;

    public static double Calibration => _calibration;
    public static double Blank => _blank;
    public static double Pearson => _pearson;
    public static bool IsFinished => _thread == null;
    public static bool IsValid => _valid;
    public static double Progress => _progress;

    public static void Start(double[] area, double[] standard, double[] factor, double[] weight, double[] pressure, double basic, double units)
    {
      _area = area;
      _standard = standard;
      _factor = factor;
      _weight = weight;
      _pressure = pressure;
      _basic = basic;
      _units = units;
      _stop = false;
      _valid = true;
      _thread = new System.Threading.Thread(ThreadCalculate);
      _thread.Start();
    }

    public static void Stop(bool invalid = false)
    {
      _stop = true;
      if (invalid)
      {
        _valid = false;
      }
    }

    private static void ThreadCalculate()
    {
      // Starts from the smallest absolute area, and five times it bounds the blank range. For
      // example, areas -4, 2 and 10 give 2, so blanks run from -10 to 10 in steps of 0.01. At
      // least one area is needed.
      double maxArea = Math.Abs(_area[0]);
      for (int i = 1; i < _area.Length; i++)
      {
        if (Math.Abs(_area[i]) < maxArea)
        {
          maxArea = Math.Abs(_area[i]);
        }
      }
      maxArea *= 5;
      _calibration = 0.5d;
      _blank = -maxArea;
      _error = double.PositiveInfinity;
      // About 1501 factors times 2001 blanks is just over this, so Math.Min caps Progress at 100.
      int t = 3000000;
      int n = 0;
      for (double cal = 0.5d; cal <= 2d; cal += 0.001d)
      {
        for (double blank = -maxArea; blank <= maxArea; blank += maxArea / 1000)
        {
          _progress = Math.Min(100d, 100d * n++ / t);
          double error = 0;
          double sa = 0;
          double so = 0;
          double sao = 0;
          double sa2 = 0;
          double so2 = 0;
          double count = _area.Length;
          for (int i = 0; i < count; i++)
          {
            double o = Factor.CalculateResult(_area[i], _weight[i], _pressure[i], cal, _basic, blank, null);
            error += (o - _standard[i]) * (o - _standard[i]) * _factor[i];
            o *= _units;
            double s = _standard[i] * _units;
            sa += s;
            so += o;
            sao += s * o;
            sa2 += s * s;
            so2 += o * o;
          }
          if (error < _error)
          {
            _calibration = cal;
            _blank = blank;
            _error = error;
            // Pearson correlation of unit-scaled standards against results, computed only for the
            // best pair so far.
            _pearson = (count * sao - sa * so) / Math.Sqrt((count * sa2 - sa * sa) * (count * so2 - so * so));
          }
          if (_stop)
          {
            _progress = 0;
            _thread = null;
            return;
          }
          // With a zero range the blank step is zero, so only blank 0 is tried for each factor.
          if (maxArea == 0)
          {
            break;
          }
        }
      }
      _progress = 0;
      _thread = null;
    }
  }
}
