using System;
using System.IO;

namespace Pelbenor
{
	/// <summary>
	/// Result storage of the current profile: the folder "results" in the profile's folder holds
	/// one file per day, yyyyMMdd.dat, of records appended in the order they were added: the id
	/// (Int64, DateTime.ToBinary), the length of the blob (Int32) and the serialized blob. The
	/// model's columns are not stored; UpdateRow derives them from the blob. The standards
	/// library is the folder App.PathStandards with one XML file per standard.
	/// </summary>
	public static class DataBase
	{
		const string _folder = "results";
		const string _dayFormat = "yyyyMMdd";
		const string _extension = ".dat";

		static object _lock = new object();
		static DateTime _last = DateTime.MinValue;

		static string Folder
		{
			get { return Path.Combine(Profile.Instance.FullPath, _folder); }
		}

		/// <summary>
		/// Makes sure the storage exists. True when it had to be created.
		/// </summary>
		public static bool CheckProfile()
		{
			if (Directory.Exists(Folder))
				return false;
			Directory.CreateDirectory(Folder);
			return true;
		}

		/// <summary>
		/// Deletes every stored result of the profile.
		/// </summary>
		public static void Clear()
		{
			lock (_lock)
			{
				if (Directory.Exists(Folder))
					Directory.Delete(Folder, true);
				Directory.CreateDirectory(Folder);
			}
		}

		/// <summary>
		/// Stores a serialized result under a new id, the time it is added. Ids only grow, so two
		/// results added within the clock's resolution still get two ids.
		/// </summary>
		public static DateTime Add(byte[] blob)
		{
			lock (_lock)
			{
				DateTime id = DateTime.Now;
				if (id <= _last)
					id = _last.AddTicks(1);
				_last = id;
				Directory.CreateDirectory(Folder);
				using (BinaryWriter writer = new BinaryWriter(new FileStream(Path.Combine(Folder, id.ToString(_dayFormat, System.Globalization.CultureInfo.InvariantCulture) + _extension), FileMode.Append, FileAccess.Write)))
				{
					writer.Write(id.ToBinary());
					writer.Write(blob.Length);
					writer.Write(blob);
				}
				return id;
			}
		}

		/// <summary>
		/// Passes every stored result with an id from..to (both included) to found, day by day.
		/// </summary>
		public static void Select(DateTime from, DateTime to, Action<DateTime, byte[]> found)
		{
			lock (_lock)
			{
				if (!Directory.Exists(Folder))
					return;
				string[] files = Directory.GetFiles(Folder, "*" + _extension);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					DateTime day;
					if (!DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), _dayFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out day) || day < from.Date || day > to.Date)
						continue;
					using (BinaryReader reader = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read)))
					{
						while (reader.BaseStream.Position < reader.BaseStream.Length)
						{
							DateTime id = DateTime.FromBinary(reader.ReadInt64());
							byte[] blob = reader.ReadBytes(reader.ReadInt32());
							if (id >= from && id <= to)
								found(id, blob);
						}
					}
				}
			}
		}

		/// <summary>
		/// Passes each standard of the library, its file name without extension as id and the
		/// file's bytes, until filter returns false.
		/// </summary>
		public static void StandardsSelect(Func<string, byte[], bool> filter)
		{
			if (!Directory.Exists(App.PathStandards))
				return;
			foreach (string file in Directory.GetFiles(App.PathStandards, "*.xml"))
				if (!filter(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)))
					return;
		}

		/// <summary>
		/// Replaces the library by the given standards, one file per standard named by its id.
		/// </summary>
		public static void StandardsSave(Standard[] standards)
		{
			Directory.CreateDirectory(App.PathStandards);
			string[] files = Array.ConvertAll(standards, standard => Path.Combine(App.PathStandards, standard.Id + ".xml"));
			for (int i = 0; i < standards.Length; i++)
				File.WriteAllBytes(files[i], standards[i].Serialize());
			foreach (string file in Directory.GetFiles(App.PathStandards, "*.xml"))
				if (Array.IndexOf(files, file) < 0)
					File.Delete(file);
		}
	}
}
