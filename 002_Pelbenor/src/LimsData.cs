using System.Collections.Generic;

namespace Pelbenor
{
	/// <summary>
	/// Results of one analysis for the LIMS export: element results in the order they were added,
	/// and free name/value pairs. Element names become the XML element text.
	/// </summary>
	public partial class LimsData
	{
		public enum Element { c, co2, h, h2o, s, so3, so4, o, n, f11, f12, f13, f14, f15, f21, f22, f23, f24, f25, f31, f32, f33, f34, f35, f41, f42, f43, f44, f45 }

		List<KeyValuePair<Element, double>> _results = new List<KeyValuePair<Element, double>>();
		List<KeyValuePair<string, string>> _custom = new List<KeyValuePair<string, string>>();

		public void AddResult(Element element, double value)
		{
			_results.Add(new KeyValuePair<Element, double>(element, value));
		}

		public void AddCustomResult(string name, string value)
		{
			_custom.Add(new KeyValuePair<string, string>(name, value));
		}

		public int ElementCount
		{
			get { return _results.Count; }
		}

		public string GetElementAt(int index)
		{
			return _results[index].Key.ToString();
		}

		public double GetResultAt(int index)
		{
			return _results[index].Value;
		}

		public int CustomElementCount
		{
			get { return _custom.Count; }
		}

		public string GetCustomElementAt(int index)
		{
			return _custom[index].Key;
		}

		public string GetCustomValueAt(int index)
		{
			return _custom[index].Value;
		}
	}
}
