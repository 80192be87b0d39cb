/*
 * Keeps a moisture percentage per result in a hashtable keyed by DateTime.ToBinary and saves it as
 * an XML array in the profile folder. LoadMoisture replaces the table from the file, GetMoisture
 * reads it and returns 0 for missing ids, and EditMoisture updates one entry, refreshes its row
 * and rewrites the whole file.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Collections;

namespace Pelbenor
{
	public partial class CS902 : DeviceBase, Common.IMoisture
	{
		private const string _moistureDB = "moisture.xml";
		private Hashtable _moisture = new Hashtable();

		[Serializable]
		public class Moisture
		{
			/// <summary>
			/// XmlAttribute writes ID as an attribute, and the parameterless constructor lets XML
			/// deserialization create instances.
			/// </summary>
			[XmlAttribute]
			public long ID;
			public double Value;

			public Moisture()
			{
				ID = 0;
				Value = 0;
			}

			public Moisture(long id, double value)
			{
				ID = id;
				Value = value;
			}
		}

		private void LoadMoisture()
		{
			_moisture = new Hashtable();
			string fileName = Path.Combine(Profile.Instance.FullPath, _moistureDB);
			// A missing file or a null result leaves the table empty; a duplicate ID keeps the
			// last value read.
			if(File.Exists(fileName))
			{
				Moisture[] moistures = (Moisture[])App.Deserialize(fileName, typeof(Moisture[]));
				if(moistures != null)
				{
					for(int i = 0; i < moistures.Length; i++) _moisture[moistures[i].ID] = moistures[i].Value;
				}
			}
		}

		public double GetMoisture(DateTime id)
		{
			// The key is the long from ToBinary, matching the IDs loaded from the file.
			object moisture = _moisture[id.ToBinary()];
			return moisture != null ? (double)moisture : 0;
		}

		public void EditMoisture(DateTime id, double value)
		{
			_moisture[id.ToBinary()] = value;
			// If id has no row this throws after the table has changed but before the file is
			// written.
			UpdateRow(_results.Rows.Find(id));
			Moisture[] moistures = new Moisture[_moisture.Count];
			int i = 0;
			foreach(DictionaryEntry de in _moisture) moistures[i++] = new Moisture((long)de.Key, (double)de.Value);
			App.Serialize(Path.Combine(Profile.Instance.FullPath, _moistureDB), moistures);
		}
	}  
}
