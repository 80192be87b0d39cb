/*
 * Pairs a one-character element symbol with the units it can be reported in; both static instances
 * carry the same four units, in the order C, Cppm, CO2, CO2ppm.
 */
using System.Linq;

namespace Pelbenor
{
	public class Element
	{
		private char _name;
		private Unit[] _units;

		public char Name
		{
			get
			{
				return _name;
			}
		}

		public string Text
		{
			get
			{
				return _name.ToString();
			}
		}

		public Unit[] Units
		{
			get
			{
				return _units;
			}
		}

		public Element(char name, params object[] units)
		{
			_name = name;
			// Cast throws InvalidCastException if any argument is not a Unit, so only Unit values
			// may be passed.
			_units = units.Cast<Unit>().ToArray();
		}

		public static Element C = new Element('C', Unit.C, Unit.Cppm, Unit.CO2, Unit.CO2ppm);
		public static Element X = new Element('X', Unit.C, Unit.Cppm, Unit.CO2, Unit.CO2ppm);
	}
}
