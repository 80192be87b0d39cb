/*
 * Holds the program's message texts as public static string fields, grouped in nested classes, and
 * looks a text up by type and field name. Because the fields are writable, whatever assigns them
 * at run time changes the text that every later read gets, while a string already read into a
 * variable keeps its old value. GetValue searches only the fields of the exact type it is given,
 * so a text inside a nested class is found only when that nested type is passed. Field names
 * repeat across classes, and each such field holds its own separate text.
 */
using System;
using System.Reflection;

namespace Pelbenor
{
	/// <summary>
	/// Message texts shown by the program. Every field is a static, writable string: Lng switches
	/// them by reflection under the key "Pelbenor.Msg.Nested.Field".
	/// </summary>
	public class Msg
	{
		/// <summary>The text of the static string field <paramref name="name"/> of type <paramref name="type"/>, or the name itself where there is none.</summary>
		public static string GetValue(Type type, string name)
		{
			// A null name skips the lookup, so the method returns null. The search is
			// case-sensitive and finds public static fields only: GetValue(typeof(Msg.Status),
			// "piercer") finds no field and returns "piercer" unchanged. A null type with a
			// non-null name throws NullReferenceException.
			FieldInfo field = name == null ? null : type.GetField(name, BindingFlags.Public | BindingFlags.Static);
			// Only a field of type string counts. A field of another type, or no field at all,
			// falls back to the name, so a missing text shows as its own field name. For example,
			// GetValue(typeof(Msg.Channel.High), "Water") gives "Water high" as long as nothing
			// has reassigned that field.
			return field != null && field.FieldType == typeof(string) ? (string)field.GetValue(null) : name;
		}

		/// <summary>
		/// These are texts for read errors of the application, configuration and profile files, the
		/// AllFiles label, the words for positive and negative infinity and not-a-number, and the
		/// caption of an unhandled exception.
		/// </summary>
		public class App
		{
			public static string AllFiles = "All files";
			public static string ApplicationError = "The application file could not be read.";
			public static string ConfigError = "The device configuration could not be read.";
			public static string NumberFormatInfMinus = "-Inf";
			public static string NumberFormatInfPlus = "+Inf";
			public static string NumberFormatNaN = "NaN";
			public static string ProfileError = "The profile could not be read.";
			public static string UnhandledException = "Unhandled exception";
		}
		public class Balance
		{
			public static string Error = "The balance does not answer.";
		}
		/// <summary>
		/// This class holds eight channel names. High and Low repeat the same eight field names
		/// with " high" or " low" appended, so one field name picks the matching text in any of the
		/// three classes by passing a different type to GetValue.
		/// </summary>
		public class Channel
		{
			public static string CO2 = "CO2";
			public static string Carbon = "Carbon";
			public static string Hydrogen = "Hydrogen";
			public static string NH = "N/H";
			public static string Nitrogen = "Nitrogen";
			public static string Oxygen = "Oxygen";
			public static string Sulphur = "Sulphur";
			public static string Water = "Water";
			public class High
			{
				public static string CO2 = "CO2 high";
				public static string Carbon = "Carbon high";
				public static string Hydrogen = "Hydrogen high";
				public static string NH = "N/H high";
				public static string Nitrogen = "Nitrogen high";
				public static string Oxygen = "Oxygen high";
				public static string Sulphur = "Sulphur high";
				public static string Water = "Water high";
			}
			public class Low
			{
				public static string CO2 = "CO2 low";
				public static string Carbon = "Carbon low";
				public static string Hydrogen = "Hydrogen low";
				public static string NH = "N/H low";
				public static string Nitrogen = "Nitrogen low";
				public static string Oxygen = "Oxygen low";
				public static string Sulphur = "Sulphur low";
				public static string Water = "Water low";
			}
		}
		/// <summary>
		/// Child holds no fields of its own, only nested classes, so GetValue(typeof(Msg.Child),
		/// name) returns the name for any name.
		/// </summary>
		public class Child
		{
			public class Analysis
			{
				/// <summary>
				/// AlternativeGasCalibrationID and GasCalibrationID hold display texts like the
				/// other fields here, even though their names end in ID.
				/// </summary>
				public static string AlternativeGasCalibrationID = "Alternative gas calibration";
				public static string Deficiency = "Consumables";
				public static string DeficiencyError = "A consumable is used up.";
				public static string GasCalibrationID = "Gas calibration";
				public static string Surface = "The surface is below the minimum.";
				public static string Weight = "The weight is below the minimum.";
			}
			public class Calibrate
			{
				public static string Apply = "Apply the new calibration?";
				public static string Clear = "Clear the list?";
				/// <summary>
				/// These fields sit four classes deep, so a lookup must pass
				/// typeof(Msg.Child.Calibrate.Graph) or typeof(Msg.Child.Calibrate.Graph.Tip).
				/// Passing Calibrate returns the name unchanged.
				/// </summary>
				public class Graph
				{
					public static string X = "X";
					public static string Y = "Y";
					public class Tip
					{
						public static string New = "New";
						public static string Now = "Now";
						public static string Points = "Points";
					}
				}
				/// <summary>
				/// Msg.Child.Calibrate.Pdf is a separate class from the top-level Msg.Pdf. It has
				/// its own fields, among them Application and Channel, which are also defined in
				/// Msg.Column.
				/// </summary>
				public class Pdf
				{
					public static string Administrator = "Administrator";
					public static string Application = "Application";
					public static string BaseCalibration = "Base calibration";
					public static string Blank = "Blank";
					public static string Calibration = "Calibration";
					public static string Caption = "Calibration report";
					public static string Channel = "Channel";
					public static string Units = "Units";
				}
			}
		}
		/// <summary>
		/// These are column headings. The channel names here (Carbon, Hydrogen, Water and others)
		/// are separate fields from those in Msg.Channel, so assigning one does not change the
		/// other. Inside this class, the simple name DateTime refers to the field below and not to
		/// System.DateTime.
		/// </summary>
		public class Column
		{
			public static string Application = "Application";
			public static string Area = "Area";
			public static string Calibration = "Calibration";
			public static string Carbon = "Carbon";
			public static string Channel = "Channel";
			public static string Channels = "Channels";
			public static string DateTime = "Date/time";
			public static string Fraction = "Fraction";
			public static string Hydrogen = "Hydrogen";
			public static string IgnitionLoss = "Ignition loss";
			public static string Moisture = "Moisture";
			public static string Nitrogen = "Nitrogen";
			public static string Oxygen = "Oxygen";
			public static string Recalculated = "Recalculated";
			public static string SampleId = "Sample id";
			public static string Sulphur = "Sulphur";
			public static string Surface = "Surface";
			public static string Time = "Time";
			public static string Water = "Water";
			public static string Weight = "Weight";
		}
		public class Config
		{
			/// <summary>
			/// This class has no fields, so every GetValue on it returns the name it was given.
			/// </summary>
			public class Category
			{
			}
			public class Converter
			{
				/// <summary>
				/// The field names match bool.ToString(), which gives "False" and "True". So
				/// GetValue(typeof(Msg.Config.Converter.BoolOnOff), true.ToString()) gives "On",
				/// and false gives "Off". BoolWav uses the same two field names for its own pair of
				/// texts.
				/// </summary>
				public class BoolOnOff
				{
					public static string False = "Off";
					public static string True = "On";
				}
				public class BoolWav
				{
					public static string False = "Speaker";
					public static string True = "Sound file";
				}
			}
			public class Description
			{
				/// <summary>
				/// Admin and Restart are enclosed in parentheses, and Default ends with a colon;
				/// each text carries its own punctuation.
				/// </summary>
				public static string Admin = "(Administrator only.)";
				public static string Default = "Default:";
				public static string Restart = "(Takes effect after a restart.)";
			}
		}
		public class Form
		{
			public class HeaterFractions
			{
				/// <summary>
				/// The text has two parts separated by a bar: a description and the pattern *.xml,
				/// in the form used by Windows Forms file dialog filters. A replacement text with
				/// no bar has a different shape.
				/// </summary>
				public static string File = "Heater fractions (*.xml)|*.xml";
			}
			public class Main
			{
				public static string Close = "Close the program?";
			}
			public class Startup
			{
				public static string CreateDatabase = "Creating the database";
			}
		}
		public class Lims
		{
			public static string ErrorCaption = "LIMS error";
			public static string ExportParse = "LIMS export settings could not be read";
			public static string ImportParse = "LIMS import settings could not be read";
		}
		public class Pdf
		{
			public static string Open = "The PDF file could not be written.";
			public static string Show = "The PDF file is written, but no program could show it:";
		}
		/// <summary>
		/// Most texts here are questions or prompts tied to list, application and password popups.
		/// Empty and NoSelect are statements rather than questions.
		/// </summary>
		public class Popup
		{
			public class AnalysisId
			{
				public static string Clear = "Clear the list of ids?";
			}
			public class Application
			{
				public static string Add = "Overwrite the application?";
				public static string Delete = "Delete the application?";
				public static string Empty = "Enter a name.";
				public static string NoSelect = "No application selected.";
				public static string Select = "Select the application?";
			}
			public class PasswordNew
			{
				public static string Error = "The passwords do not match.";
			}
		}
		/// <summary>
		/// BallPointDetected and BallPointRetry form a pair, a finding and a yes/no question.
		/// DataBaseLoad and Ok are the loading and loaded texts for the database.
		/// </summary>
		public class Startup
		{
			public static string BallPointDetected = "The serial mouse driver holds the port.";
			public static string BallPointRetry = "Disable the serial mouse driver and retry?";
			public static string CellNew = "The board does not report the integrating cell of this device";
			public static string CellOld = "The board does not report the non-integrating cell of this device";
			public static string DataBaseLoad = "Loading the database";
			public static string Eeprom = "The board's power-on outputs do not suit this device: storing them in its EEPROM";
			public static string LimsClear = "Clearing LIMS files";
			public static string Ok = "Database loaded";
		}
		/// <summary>
		/// These are stage names. Error and Info below reuse some of the same field names
		/// (Baseline, Loader, CatalystFurnace), but those are separate fields, so each keeps its
		/// own text.
		/// </summary>
		public class Status
		{
			public static string AlternativeGasCalibrate = "Alternative gas calibrate";
			public static string Analysis = "Analysis";
			public static string Baseline = "Baseline";
			public static string Beep = "Beep";
			public static string CatalystFurnace = "Catalyst furnace";
			public static string FurnaceClose = "Furnace close";
			public static string FurnaceOpen = "Furnace open";
			public static string FurnaceTemperature = "Furnace temperature";
			public static string GasCalibrateT1 = "Gas calibration T1";
			public static string GasCalibrateT2 = "Gas calibration T2";
			public static string GasSaving = "Gas saving";
			public static string IntegrationDelay = "Integration delay";
			public static string LeakageOk = "No leakage";
			public static string LeakageTest = "Leakage test";
			public static string Loader = "Loader";
			public static string ManualLoad = "Manual load";
			public static string Outgassing = "Outgassing";
			public static string Piercer = "Piercer";
			public static string Postwaiting = "Postwaiting";
			public static string Prepurge = "Prepurge";
			public static string Purging = "Purging";
			public static string SampleDrop = "Sample drop";
			public static string Stabilizing = "Stabilizing";
			/// <summary>
			/// These are texts of Status.Error. Baseline and Loader here start out equal to
			/// Status.Baseline and Status.Loader, but each can be assigned on its own.
			/// </summary>
			public class Error
			{
				public static string Baseline = "Baseline";
				public static string CarrierGasPressure = "Carrier gas pressure";
				public static string Flow = "Flow";
				public static string FurnaceCurrent = "Furnace current";
				public static string FurnaceOff = "Furnace off";
				public static string FurnacePlatform = "Furnace platform";
				public static string FurnaceVoltage = "Furnace voltage";
				public static string GridCurrent = "Grid current";
				public static string Leakage = "Leakage";
				public static string Loader = "Loader";
				public static string Overheating = "Overheating";
				public static string PIDMissing = "PID table missing";
				public static string PowerSwitch2 = "Power switch 2";
				public static string PowerSwitch3 = "Power switch 3";
				public static string Terminated = "Terminated";
				public static string WaterFlow = "Water flow";
				public static string ZeroCross = "Zero cross";
			}
			public class Info
			{
				public static string AlternativeGas1 = "Alternative gas 1";
				public static string AlternativeGas2 = "Alternative gas 2";
				public static string CatalystFurnace = "Catalyst furnace";
				public static string Channels = "Channels";
				public static string CloseInGas = "Close in gas";
				public static string CloseOutGas = "Close out gas";
				public static string FurnacePower = "Furnace power";
				public static string Heating = "Heating";
				public static string LeakageInside = "Leakage inside";
				public static string LeakageOutside = "Leakage outside";
				public static string LoaderBusy = "Loader busy";
				public static string LoaderWait = "Loader wait";
				public static string SampleId = "Sample id";
				public static string SampleWeight = "Sample weight";
				public static string Stage = "Stage";
				public static string StageTime = "Stage time";
				public static string Surface = "Surface";
				public static string Time = "Time";
			}
		}
		/// <summary>
		/// These are unit texts. Default and Percent both start as "%" but are separate fields. The
		/// Area texts and Grad contain non-ASCII characters (², µ, °).
		/// </summary>
		public class Units
		{
			public static string AreaGCm2 = "g/cm²";
			public static string AreaGDm2 = "g/dm²";
			public static string AreaGM2 = "g/m²";
			public static string AreaMgCm2 = "mg/cm²";
			public static string AreaMgDm2 = "mg/dm²";
			public static string AreaMgM2 = "mg/m²";
			public static string AreaMgMm2 = "mg/mm²";
			public static string AreaMkgCm2 = "µg/cm²";
			public static string AreaMkgDm2 = "µg/dm²";
			public static string AreaMkgMm2 = "µg/mm²";
			public static string Bar = "bar";
			public static string C = "C";
			public static string CO2 = "CO2";
			public static string Default = "%";
			public static string Grad = "°C";
			public static string GradPerMin = "°C/min";
			public static string H = "H";
			public static string H2O = "H2O";
			public static string Ml100gmet = "ml/100g";
			public static string N = "N";
			public static string O = "O";
			public static string Percent = "%";
			public static string Ppm = "ppm";
			public static string S = "S";
			public static string SO3 = "SO3";
			public static string SO4 = "SO4";
			public static string Second = "s";
			/// <summary>
			/// Volt starts with a space, so appending it directly to a number gives "5 V". The
			/// other units here carry no leading space.
			/// </summary>
			public static string Volt = " V";
		}
	}
}
