/*
 * Writes LIMS exchange files as XML into the profile folder, numbered lims0000.xml to
 * lims9999.xml, and does so only when the current device config has LimsAuto set. Status writes a
 * short error/info note. DoExport writes one full result file per analysis id from the device's
 * LimsData and BLOB. After each file is closed, an optional converter program from App.PathBin is
 * started with the file path. GetFileName picks each name from a counter shared by all calls, and
 * DoCleanup deletes those files again.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.OleDb;

namespace Pelbenor
{
	public class Lims
	{
		/// <summary>
		/// Does nothing unless LimsAuto is on; any failure while writing or starting the converter
		/// is logged through App.DumpError and not rethrown.
		/// </summary>
		public static void Status(bool error, string info)
		{
			if (Devices.Current.GetConfig().LimsAuto)
			{
				StreamWriter writer = null;
				try
				{
					string fileName = GetFileName();
					// GetFileName only returns names that do not exist yet, so each call creates a
					// new file.
					writer = new StreamWriter(fileName, false);
					XmlTextWriter xml = new XmlTextWriter(writer);
					xml.Formatting = Formatting.Indented;
					xml.WriteStartDocument();
					xml.WriteStartElement("pelbenor");
					xml.WriteElementString("error", error.ToString());
					xml.WriteElementString("info", info);
					xml.WriteEndElement();
					xml.WriteEndDocument();
					xml.Close();

					string converter = Devices.Current.GetConfig().LimsConverter;
					if (converter != null && converter.Length > 0)
						Process.Start(Path.Combine(App.PathBin, converter), fileName);
				}
				catch (Exception error_1)
				{
					App.DumpError(error_1, "LIMS error");
				}
				finally
				{
					if (writer != null)
						writer.Close();
				}
			}
		}

		public static void ExportResult(DateTime id)
		{
			if (Devices.Current.GetConfig().LimsAuto)
				Lims.DoExport(new DateTime[]{ id }); 
		}

        public const string ElementInduction = "induction";
        public const string ElementHydrogen = "hydrogen";

        /// <summary>
        /// Each id gets its own file and its own try block, so a failed write is logged and the
        /// loop goes on. LimsExport and GetBLOB are called before that try, so an exception from
        /// them leaves this method and skips the remaining ids.
        /// </summary>
        public static void DoExport(DateTime[] ids)
		{
			// Taken once, so every file of one batch carries the same header date and time.
			DateTime at = DateTime.Now;
			
			foreach (DateTime id in ids)
			{
				StreamWriter writer = null;
                
                LimsData data = Devices.Current.LimsExport(id);

				BLOBBase blob = Devices.Current.GetBLOB(id);
				
				try
				{
					string fileName = GetFileName();
					writer = new StreamWriter(fileName, false);
					XmlTextWriter xml = new XmlTextWriter(writer);
					xml.Formatting = Formatting.Indented;
					xml.WriteStartDocument();
					xml.WriteStartElement("pelbenor");
					
					xml.WriteStartElement("header");
					xml.WriteElementString("version", "1.3");
					xml.WriteElementString("profile", Profile.Instance.Name);
					xml.WriteElementString("device", Devices.Current.GetName);
					xml.WriteElementString("loader", Profile.Instance.AutoLoader.ToString());
					xml.WriteElementString("channels", Channel.Instance.Count.ToString());
					xml.WriteElementString("elements", Channel.Instance.Channels);
					
					xml.WriteElementString("date", at.ToString("dd.MM.yy"));
					xml.WriteElementString("time", at.ToString("HH:mm:ss"));
					if (blob is Common.IBlobXml)
						xml.WriteElementString("blob", (blob as Common.IBlobXml).Version);
					xml.WriteEndElement();


					xml.WriteStartElement("analyse");

					xml.WriteElementString("date", id.ToString("dd.MM.yy"));
					xml.WriteElementString("time", id.ToString("HH:mm:ss"));
					xml.WriteElementString("application", blob.Application);
					xml.WriteElementString("pressure", blob.Pressure.ToString(App.NumberFormat));
					xml.WriteElementString("sample", blob.FieldID);
					
					try
					{
						// The last space-separated word is the number and the rest is the id, with
						// a trailing "-" or "/" word dropped: "ABC 12 - 7" gives id "ABC 12" and
						// number 7. A single word "42" gives an empty id.
						string[] parts = blob.SampleID.Split(new char[] { ' ' });
						int number = int.Parse(parts[parts.Length - 1], App.NumberFormat);
						string id1 = string.Join(" ", parts, 0, parts.Length - 1);
						if (parts.Length > 1 && (parts[parts.Length-2] == "-" || parts[parts.Length-2] == "/"))
							id1 = string.Join(" ", parts, 0, parts.Length - 2);
						xml.WriteElementString("id", id1);
						xml.WriteElementString("number", number.ToString());
					}
					catch{}
					
					xml.WriteElementString("weight", blob.FieldWeight.ToString(App.NumberFormat));
					xml.WriteElementString("duration", blob.FieldTime.ToString(App.NumberFormat));
					xml.WriteElementString("timemin", blob.TimeMin.ToString());
					xml.WriteElementString("timemax", blob.TimeMax.ToString());

                    // Device-specific extra values, each written as an element named by the
                    // LimsData.
                    for (int i1 = 0; i1 < data.CustomElementCount; i1++)
                        xml.WriteElementString(data.GetCustomElementAt(i1), data.GetCustomValueAt(i1));
					xml.WriteEndElement();


					xml.WriteStartElement("deficiency");
					
					for (int i = 0; i < 5; i++)
					{
						// period_elem is 100 divided by the configured limit, and the counter is
						// Value scaled by it: a limit of 0.5 gives 200, and a Value of 25 gives
						// curvalue 50. A limit of 0 gives Infinity, which is set to 0 and so
						// skipped below.
						double period_elem = 100.0 / (Devices.Current.GetConfig()).Deficiency[i];
						if( double.IsNaN(period_elem) || double.IsInfinity(period_elem) )
							period_elem = 0;

						double curr_time = Profile.Instance.Deficiency.Elements[i].Value * period_elem / 100.0;
						
						// A counter is written only if the period is positive; curvalue and
						// maxvalue are cut to whole numbers.
						if (period_elem > 0)
						{
							xml.WriteStartElement("counter");
							xml.WriteElementString("number", i.ToString());
							xml.WriteElementString("name", Profile.Instance.Deficiency.Elements[i].Name);
							xml.WriteElementString("curvalue", ((int)curr_time).ToString());
							xml.WriteElementString("maxvalue", ((int)period_elem).ToString());
							xml.WriteEndElement();
						}
					}					
					xml.WriteEndElement();


					xml.WriteStartElement("results");

					for (int i = 0; i < data.ElementCount; i++)
					{
						xml.WriteStartElement("element");
						xml.WriteElementString("name", data.GetElementAt(i));
						xml.WriteElementString("value", data.GetResultAt(i).ToString(App.NumberFormat));
						xml.WriteEndElement();
					}

					xml.WriteEndElement();
					

					xml.WriteStartElement("measurement");
					// Only the four fixed channel slots that Channel.Instance reports as present
					// are written, keeping their index in "number".
					for (int i = 0; i < 4; i++)
						if ( Channel.Instance.IsChannel(i) )
						{
							xml.WriteStartElement("channel");
							xml.WriteElementString("number", i.ToString());
							xml.WriteElementString("enabled", blob.Channels[i].ToString());
							xml.WriteElementString("element", Channel.Instance.ChannelElement(i).ToString());

							xml.WriteElementString("result", blob.Results[i].ToString(App.NumberFormat));
							xml.WriteElementString("zero", blob.Averages[i].ToString(App.NumberFormat));
							xml.WriteElementString("comporator", blob.Comporator[i].ToString(App.NumberFormat));
							xml.WriteElementString("maximum", App.CalculateMax(blob.Data[i]).ToString(App.NumberFormat));
							// Length is 0 when a channel has no data array.
							xml.WriteElementString("length", (blob.Data[i] == null ? 0 : blob.Data[i].Length).ToString(App.NumberFormat));
							xml.WriteElementString("blank", blob.Factors[i].Blank.ToString(App.NumberFormat));
							xml.WriteElementString("basecalibration", blob.Factors[i].BaseCalibration.ToString(App.NumberFormat));
							xml.WriteElementString("calibration", blob.Factors[i].Calibration.ToString(App.NumberFormat));
							xml.WriteElementString("linearity", blob.Factors[i].Linearity.ToString(App.NumberFormat));

							xml.WriteStartElement("multipoint");
							if (blob.Factors[i].MPCalibration != null)
							{
								for (int j = 0; j < blob.Factors[i].MPCalibration.Length; j++)
								{
									xml.WriteStartElement("point"); 
									xml.WriteElementString("position", j.ToString());
									xml.WriteElementString("result", blob.Factors[i].MPCalibration[j].Result.ToString(App.NumberFormat));
									xml.WriteElementString("standard", blob.Factors[i].MPCalibration[j].Standart.ToString(App.NumberFormat));
									xml.WriteEndElement();
								}
							}
							xml.WriteEndElement();

							xml.WriteEndElement();
						}
					xml.WriteEndElement();


					xml.WriteStartElement("graph");
					// One "peak" per channel with data; the average is written only when the
					// Averages array reaches that index.
					if (blob.Data != null)
						for (int i = 0; i < 4; i++)
						{
							if (blob.Data[i] != null)
							{
								xml.WriteStartElement("peak");
								xml.WriteElementString("number", (i).ToString(App.NumberFormat));
								if (blob.Averages != null && i < blob.Averages.Length)
									xml.WriteElementString("average", blob.Averages[i].ToString(App.NumberFormat));
								xml.WriteStartElement("point");
								if (blob.Data[i] != null)
								{
									for (int j = 0; j < blob.Data[i].Length; j++)
										xml.WriteElementString("v", blob.Data[i][j].ToString(App.NumberFormat));
								}
								xml.WriteEndElement();
								xml.WriteEndElement();
							}
						}
					xml.WriteEndElement();
					
					xml.WriteEndElement();
					xml.WriteEndDocument();
					xml.Close();

					string converter = Devices.Current.GetConfig().LimsConverter;
					if (converter != null && converter.Length > 0) 
						Process.Start(Path.Combine(App.PathBin, converter), fileName);
				}
				catch (Exception error_1)
				{
					App.DumpError(error_1, "LIMS error");
				}
				finally
				{
					if (writer != null)
						writer.Close();
				}
			}
		}

		/// <summary>
		/// Deletes the LIMS files in the profile folder; the first failure is logged and ends the
		/// loop, so later files are left.
		/// </summary>
		public static void DoCleanup()
		{
			try
			{
				foreach (string fileName in Directory.GetFiles(Profile.Instance.FullPath, "lims????.xml"))
					File.Delete(fileName);
			}
			catch (Exception error)
			{ 
				App.DumpError(error, "Lims.DoCleanup"); 
		}	}

		/// <summary>
		/// Shared by all calls and starts at 0, so the first name tried is lims0001.xml; later
		/// searches go on from the last name used.
		/// </summary>
		private static int _fileNumber = 0;
		private static string GetFileName()
		{
			// 10000 tries cover every four-digit number once: after 9999 the counter goes back to
			// 0, so lims0000.xml is tried too.
			for (int i = 0; i < 10000; i++)
			{
				_fileNumber++;
				if (_fileNumber > 9999)
					_fileNumber = 0;

				string fileName = Path.Combine(Profile.Instance.FullPath, "lims" + _fileNumber.ToString("0000", App.NumberFormat) + ".xml");
				if ( !File.Exists(fileName) ) 
					return fileName;
			}

			// Reached only when all 10000 names already exist in the folder.
			throw new Exception("LIMS - all file names are used!");
		}
	};
}
