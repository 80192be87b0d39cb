/*
 * Describes a reporting unit by base name, scale factor and display, percent and ppm flags. Four
 * static instances cover C and CO2, each as a percent and as a ppm variant.
 */
namespace Pelbenor
{
	public class Unit
	{
		public static Unit C = new Unit("C", 1, true, true, false);
		/// <summary>
		/// Each ppm factor is the percent factor times 10000: 1 gives 10000, and 3.664 gives 36640.
		/// </summary>
		public static Unit Cppm = new Unit("C", 10000, false, false, true);
		public static Unit CO2 = new Unit("CO2", 3.664, true, true, false);
		public static Unit CO2ppm = new Unit("CO2", 36640, false, false, true);

		private static Unit[] _list = new Unit[] { C, Cppm, CO2, CO2ppm };

		private string _name;
		private double _factor;
		private bool _display;
		private bool _percent;
		private bool _ppm;

		public string Name
		{
			get
			{
				// The ppm flag appends "ppm", so Cppm's Name is "Cppm" while its _name stays "C".
				return _name + (_ppm ? "ppm" : "");
			}
		}

		public string Text
		{
			get
			{
				// The percent or ppm label comes first, then the label looked up in Msg.Config
				// under the base name.
				return (_percent ? Msg.Units.Percent : "")
					+ (_ppm ? Msg.Units.Ppm : "")
					+ Msg.GetValue(typeof(Msg.Config), _name);
			}
		}

		public double Factor
		{
			get
			{
				return _factor;
			}
		}

		public bool Display
		{
			get
			{
				return _display;
			}
		}

		public bool Percent
		{
			get
			{
				return _percent;
			}
		}

		public bool Ppm
		{
			get
			{
				return _ppm;
			}
		}

		public static Unit[] List
		{
			get
			{
				return _list;
			}
		}

		public Unit(string name, double factor, bool display, bool percent, bool ppm)
		{
			_name = name;
			_factor = factor;
			_display = display;
			_percent = percent;
			_ppm = ppm;
		}
	}
}
