/*
 * Tracks five levels held in the profile, each starting at 100. Decrease subtracts the device
 * configuration's per-element amounts and clamps at zero, Reset restores chosen elements to 100,
 * and both raise ConfigBase.OnChanged. The static members read the current profile's copy and
 * report whether any level, or any loader-marked level, has reached zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
	[Serializable]
	public class Deficiency
	{
		[Serializable]
		public class Element
		{
			[XmlAttribute]
			public string Name = null;

			[XmlAttribute]
			public string Description = null;

			[XmlAttribute]
			public double Value = 100;

			[XmlAttribute]
			public bool Loader = true;
		}

		#region Static

		public static bool IsOk
		{
			get
			{
				return !Profile.Instance.Deficiency.Elements.Any(o => o.Value == 0);
			}
		}

		public static bool IsOkForLoader
		{
			get
			{
				return !Profile.Instance.Deficiency.Elements.Where(o => o.Loader)
				                                                .Any(o => o.Value == 0);
			}
		}

		#endregion
		#region Methods

		public void Decrease()
		{
			// Assumes both Elements and the config's Deficiency array hold at least five entries.
			// Example: 1 minus 2.5 is clamped to 0.
			for (int i = 0; i < 5; i++)
			{
				Elements[i].Value -= Devices.Current.GetConfig().Deficiency[i];
				if (Elements[i].Value < 0)
				{
					Elements[i].Value = 0;
				}
			}

			// OnChanged runs on the main window's thread, queued when called from another thread.
			if (FormMain.Instance.InvokeRequired)
			{
				FormMain.Instance.BeginInvoke
				(
					new MethodInvoker(() =>
					                  {
					                  	ConfigBase.OnChanged();
					                  })
				);
			}
			else
			{
				ConfigBase.OnChanged();
			}
		}

		public void Reset(bool reset1, bool reset2, bool reset3, bool reset4, bool reset5)
		{
			if (reset1)
			{
				Elements[0].Value = 100;
			}
			if (reset2)
			{
				Elements[1].Value = 100;
			}
			if (reset3)
			{
				Elements[2].Value = 100;
			}
			if (reset4)
			{
				Elements[3].Value = 100;
			}
			if (reset5)
			{
				Elements[4].Value = 100;
			}

			ConfigBase.OnChanged();
		}

		public static double GetValue(int index)
		{
			// Remaining level divided by the per-decrease amount: 100 with 2.5 gives 40. A zero
			// amount yields infinity or NaN, which is reported as 0.
			double val = Profile.Instance.Deficiency.Elements[index].Value /
			             Devices.Current.GetConfig().Deficiency[index];
			
			if (double.IsNaN(val) || double.IsInfinity(val))
			{
				val = 0.0;
			}
			
			return val;
		}

		public static double GetMaximum(int index)
		{
			double val = 100.0 / Devices.Current.GetConfig().Deficiency[index];

			if (double.IsNaN(val) || double.IsInfinity(val))
			{
				val = 0.0;
			}

			return val;
		}

		public static string GetName(int index)
		{
			return Profile.Instance.Deficiency.Elements[index].Name;
		}

		public static string GetDescription(int index)
		{
			return Profile.Instance.Deficiency.Elements[index].Description;
		}

		public static string GetErrors(bool loader = false)
		{
			List<string> list = new List<string>();
			for (int i = 0; i < 5; i++)
			{
				Element e = Profile.Instance.Deficiency.Elements[i];
				// With loader true only Loader-marked elements count; the result is one 'Name
				// (Description)' line per element at zero, and empty when there are none.
				if (e.Value == 0 && (!loader || e.Loader))
				{
					list.Add(e.Name + " (" + e.Description + ")");
				}
			}

			return string.Join("\n", list);
		}

		#endregion
		#region Variables

		public Element[] Elements = new[]
		                            {
		                            	new Element(),
		                            	new Element(),
		                            	new Element(),
		                            	new Element(),
		                            	new Element()
		                            };

		#endregion
	}
}
