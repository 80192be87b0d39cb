/*
 * Turns raw detector samples into calibrated results and searches for the best linearity constant.
 * A Factor instance holds one channel's coefficients and passes them to the static
 * CalculateResult. That method corrects and sums the samples, subtracts the blank, and scales by
 * calibration, weight and optionally pressure. It then applies the multi-point table through
 * MPCalibrationApply. The auto-linearity search reads static fields set by AutoLinearityBegin and
 * runs on its own thread until the range is covered or AutoLinearityEnd sets the stop flag. It
 * reports through static events raised on that thread.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;

namespace Pelbenor
{
	[Serializable]
	public class Factor : ICloneable
	{
		#region Auto linearity
		/// <summary>
		/// Holds the best linearity found so far for each of four channels, with the percent
		/// deviation it gave; LinearityNow is the value being tried.
		/// </summary>
		public class AutoLinearityResult
		{
			/// <summary>
			/// Copies the arrays so event handlers get a snapshot that the worker thread will not
			/// change afterwards.
			/// </summary>
			public AutoLinearityResult CreateCopy()
			{
				AutoLinearityResult ret=new AutoLinearityResult();
				ret.LinearityNow=LinearityNow;
				for(int i=0;i<4;i++)
				{
					ret.Linearity[i]=Linearity[i];
					ret.Deviation[i]=Deviation[i];
				}
				return ret;
			}
			public double LinearityNow=100;
			public double[] Linearity=new double[4];
			/// <summary>
			/// Starting at MaxValue lets the first computed deviation of each channel replace it.
			/// </summary>
			public double[] Deviation=new double[4] {double.MaxValue,double.MaxValue,double.MaxValue,double.MaxValue};
		}
		public delegate void AutoLinearityDelegate(AutoLinearityResult result);
		public static event AutoLinearityDelegate AutoLinearityReadyEvent=null;
		public static event AutoLinearityDelegate AutoLinearityEndEvent=null;
		public class AutoLinearityItem
		{
			public double Factor;
			public double Weight;
			/// <summary>
			/// Samples for four channels, indexed 0 to 3 like the Channel properties.
			/// </summary>
			public double[][] Data
			{
				get
				{
					return _data;
				}
				set
				{
					_data=value;
				}
			}
			public double[] Channel1
			{
				get
				{
					return _data[0];
				}
				set
				{
					_data[0]=value;
				}
			}
			public double[] Channel2
			{
				get
				{
					return _data[1];
				}
				set
				{
					_data[1]=value;
				}
			}
			public double[] Channel3
			{
				get
				{
					return _data[2];
				}
				set
				{
					_data[2]=value;
				}
			}
			public double[] Channel4
			{
				get
				{
					return _data[3];
				}
				set
				{
					_data[3]=value;
				}
			}
			private double[][] _data=new double[4][];
		}
		private static Thread _threadAutoLinearity=null;
		private static AutoLinearityItem[] _autoLinearityItems=null;
		private static volatile bool _autoLinearityStop=false;
		private static double _autoLinearityFrom=1000;
		private static double _autoLinearityTo=100000;
		private static double _autoLinearityStep=100;
		/// <summary>
		/// Stores the sweep settings in static fields, clears the stop flag and starts the worker
		/// thread that reads them.
		/// </summary>
		public static void AutoLinearityBegin(AutoLinearityItem[] items, double from, double to, double step)
		{
			_autoLinearityItems=items;
			_autoLinearityFrom=from;
			_autoLinearityTo=to;
			_autoLinearityStep=step;
			_autoLinearityStop=false;
			_threadAutoLinearity=new Thread(ThreadAutoLinearity);
			_threadAutoLinearity.Start();
		}
		public static void AutoLinearityEnd()
		{
			// The worker checks this volatile flag once per sweep step, then raises the end event.
			_autoLinearityStop=true;
		}
		private static void ThreadAutoLinearity()
		{
			AutoLinearityResult result=new AutoLinearityResult();
			result.LinearityNow=_autoLinearityFrom;
			for(int i=0;i<4;i++)
			{
				result.Linearity[i]=result.LinearityNow;
				result.Deviation[i]=double.MaxValue;
			}
			result.Linearity[0]=result.LinearityNow;
			int counter=0;
			if(_autoLinearityItems!=null)
				while(!_autoLinearityStop)
				{
					for(int i=0;i<4;i++)
					{
						double[] res=new double[_autoLinearityItems.Length];
						// Each item's result, computed with unit calibration, is divided by that
						// item's expected Factor, so a fitting linearity makes all entries close.
						// Items without Data leave 0 in their slot.
						for(int t=0;t<_autoLinearityItems.Length;t++)
							if(_autoLinearityItems[t].Data!=null)
								res[t]=CalculateResult(_autoLinearityItems[t].Data[i],
									result.LinearityNow,1,1,_autoLinearityItems[t].Weight,null,
									Profile.Instance.BlankLinearity?Devices.Current.GetConfig().Factors[i].Blank:0)/_autoLinearityItems[t].Factor;
							
						// Gives the relative standard deviation in percent: a deviation of 2
						// around an average of 50 gives 4.
						double dev=App.CalculateDeviation(res)*100/App.CalculateAverage(res);
						if(dev<result.Deviation[i])
						{
							result.Deviation[i]=dev;
							result.Linearity[i]=result.LinearityNow;
						}
					}
					// The post-increment compares before adding, so the ready event fires on the
					// 101st step and then every 101 steps.
					if(counter++==100)
					{
						if(AutoLinearityReadyEvent!=null)
							AutoLinearityReadyEvent(result.CreateCopy());
						counter=0;
					}
					result.LinearityNow+=_autoLinearityStep;
					// Stops once the trial value reaches To in the direction of the step; with a
					// step of 0, only AutoLinearityEnd ends the loop.
					if((_autoLinearityStep>0 && result.LinearityNow>=_autoLinearityTo) ||
						(_autoLinearityStep<0 && result.LinearityNow<=_autoLinearityTo))
						break;
				}
			// Also raised when no items were given, in which case it carries the starting values.
			if(AutoLinearityEndEvent!=null)
				AutoLinearityEndEvent(result.CreateCopy());
		}

		#endregion

		#region Multi Calibration
		[Serializable]
		public class MultiCalibrationItem : IComparable
		{
			public MultiCalibrationItem()
			{
			}
			public MultiCalibrationItem(double result,double standart)
			{
				Result=result;
				Standart=standart;
			}
			[XmlAttribute]
			public double Result=0;
			[XmlAttribute]
			public double Standart=0;
			/// <summary>
			/// Orders items by Result only, so a sorted table matches the order MPCalibrationApply
			/// walks when restore is false.
			/// </summary>
			public int CompareTo(object obj)
			{
				if(Result < (obj as MultiCalibrationItem).Result)
					return -1;
				else if(Result > (obj as MultiCalibrationItem).Result)
					return 1;
				else
					return 0;
			}
		}
		public MultiCalibrationItem[] MPCalibration=null;
		/// <summary>
		/// Converts the stored Blank into result units. Blank*BaseCalibration*Calibration is
		/// divided by BlankSurface/100 on surface devices, or by BlankWeight*1000 otherwise
		/// (BlankWeight 0.5 gives 500). The value is then made positive and corrected by the
		/// multi-point table.
		/// </summary>
		public double BlankResult
		{
			get
			{
				if(Devices.Current.GetConfig() is Common.ISurfaceSpecial)
				{
					double surface=(Devices.Current.GetConfig() as Common.ISurfaceSpecial).BlankSurface/100.0;
					double result=Math.Abs(Blank*BaseCalibration*Calibration/surface);
					return MPCalibrationApply(result,MPCalibration,false);
				}
				else
				{
					double weightBlank=Devices.Current.GetConfig().BlankWeight*1000;
					double result=Math.Abs(Blank*BaseCalibration*Calibration/weightBlank);
					return MPCalibrationApply(result,MPCalibration,false);
				}
			}
		}
		#endregion

		public double Linearity=1.0;
		public double Calibration=1.0;
		public double BaseCalibration=1.0;
		public double Blank=0.0;

		public object Clone()
		{
			// MemberwiseClone would share the array, so a new array is built, though its items are
			// the same objects.
			Factor ret=(Factor)MemberwiseClone();
			if(MPCalibration!=null)
			{
				ret.MPCalibration=new MultiCalibrationItem[MPCalibration.Length];
				MPCalibration.CopyTo(ret.MPCalibration,0);
			}
			return ret;
		}
		public double CalculateResult(double[] data,double weight, double pressure)
		{
			return CalculateResult(data,Linearity,Calibration,BaseCalibration,weight,MPCalibration,Blank,pressure);
		}
		public static double CalculateResult(double[] data,double linearity,double calibration=1.0,double basic=1.0,double weight=1.0,MultiCalibrationItem[] multi=null,double blank=0.0,double pressure=100.0)
		{
			double avg=0;
			if(data==null)
				return double.NaN;
			// Data with fewer than two samples sums to 0.
			for(int i=0;i<data.Length-1;i++)
			{
				// Each sample x becomes x*exp(|x|/linearity): x=100 with linearity 1000 gives
				// about 110.5, and a larger linearity means a weaker correction.
				double val1=data[i]*Math.Exp(Math.Abs(data[i])/linearity);
				double val2=data[i+1]*Math.Exp(Math.Abs(data[i+1])/linearity);
				if(val1>val2)
				{
					double valt=val1;
					val1=val2;
					val2=valt;
				}
				// Adds half the trapezoid of each adjacent pair: data {1,2,3} with a very large
				// linearity gives 0.75+1.25=2.0.
				avg+=(val1+val2)/4.0;
			}
			avg=(avg-blank)*basic*calibration/weight;
			// Scales to a pressure of 100: pressure 95 multiplies the result by about 1.053.
			if(Profile.Instance.PressureCompensate)
				avg*=100/pressure;
			if(avg<0 && !Devices.Current.GetConfig().AllowNegative)
				avg=0;

			return MPCalibrationApply(avg,multi);
		}
		/// <summary>
		/// Applies the same scaling to an area integrated elsewhere, with no linearity step.
		/// </summary>
		public static double CalculateResult(double area, double weight, double pressure, double calibration, double basic, double blank, MultiCalibrationItem[] multi)
		{
			double avg=(area-blank)*calibration*basic/weight;
			if(Profile.Instance.PressureCompensate)
				avg*=100/pressure;
			if(avg<0 && !Devices.Current.GetConfig().AllowNegative)
				avg=0;

			return MPCalibrationApply(avg,multi);
		}
		/// <summary>
		/// Piecewise-linear correction through the table: restore false maps Result to Standart,
		/// and true maps back.
		/// </summary>
		public static double MPCalibrationApply(double result,MultiCalibrationItem[] points,bool restore=false)
		{
			// NaN, negative values and values above 999 pass through unchanged.
			if(double.IsNaN(result) || result<0 || result>999)
				return result;

			double ret=result;
			if(points!=null && points.Length>0)
			{
				// Implicit end points (0,0) and (1000,1000) bound the first and last segments.
				double x1=0, x2=1000;
				double y1=0, y2=1000;
				// The loop stops at the first point above the value, so points must be in
				// ascending order on the compared field.
				for(int i=0;i<points.Length;i++)
				{
					if(restore)
					{
						if(points[i].Standart<=result)
						{
							x1=points[i].Standart;
							y1=points[i].Result;
						}
						else
						{
							x2=points[i].Standart;
							y2=points[i].Result;
							break;
						}
					}
					else
					{
						if(points[i].Result<=result)
						{
							x1=points[i].Result;
							y1=points[i].Standart;
						}
						else
						{
							x2=points[i].Result;
							y2=points[i].Standart;
							break;
						}
					}
				}
				// With points (Result 10, Standart 12) and (20, 22), result 15 gives slope 1 and
				// offset 2, so 17. Result 25 uses the segment (20,22) to (1000,1000) and gives
				// about 26.99.
				double y=(y2-y1)/(x2-x1);
				double b=y1-y*x1;
				ret=y*result+b;
			}
			return ret;
		}
	}
}
