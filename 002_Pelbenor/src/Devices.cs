using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelbenor
{
	/// <summary>
	/// The catalogue of analyzer models and the model of the loaded profile. A model is offered
	/// under its family, the display name: the model name with its last digit 0 ("CS902" is a
	/// "CS900"). Names listed here without a class are not offered.
	/// </summary>
	public static partial class Devices
	{
		static readonly string[] _names =
		{
			"CHS500", "CHS501", "CHS502",
			"CS500", "CS501", "CS502",
			"CS800", "CS801", "CS802",
			"CS900", "CS902",
			"CS2000", "CS2001", "CS2002",
			"CW800", "CW801", "CW802",
			"H500", "H501", "H502",
			"OH900", "OH901",
			"ON900", "ON901",
			"ONH2000", "ONH2001",
			"SC500",
			"SC800", "SC802",
		};

		/// <summary>
		/// Models on the old board (Com); all others use PelbenorCom.
		/// </summary>
		static readonly string[] _oldCom = { "CHS500", "CS500", "CS800", "CS900", "CW800", "H500", "OH900", "ON900", "ONH2000", "SC500", "SC800" };

		/// <summary>
		/// Channel layouts offered per display name: one element letter per channel. TC channels
		/// (H of OH, N of ON, T of ONH) are the last two.
		/// </summary>
		static readonly Dictionary<string, string[]> _channels = new Dictionary<string, string[]>
		{
			{ "CHS500", new[] { "CHS", "CCHS", "CHSS", "CS" } },
			{ "CS500", new[] { "CS", "CCS", "CSS", "CCSS", "C", "S" } },
			{ "CS800", new[] { "CS", "CCS", "CSS", "CCSS", "C", "S" } },
			{ "CS900", new[] { "CS", "CCS", "CSS", "CCSS", "CHS", "C", "S" } },
			{ "CS2000", new[] { "CS", "CCS", "CSS", "CCSS", "C", "S" } },
			{ "CW800", new[] { "KW" } },
			{ "H500", new[] { "H", "HH" } },
			{ "OH900", new[] { "OHH", "OOHH", "O", "OO" } },
			{ "ON900", new[] { "ONN", "OONN", "O", "OO" } },
			{ "ONH2000", new[] { "OTT", "OOTT" } },
			{ "SC500", new[] { "XX" } },
			{ "SC800", new[] { "XX" } },
		};

		/// <summary>
		/// The model of the loaded profile.
		/// </summary>
		public static DeviceBase Current;

		public static bool IsOldCom
		{
			get { return _oldCom.Contains(Current.GetName); }
		}

		static Type FindType(string name)
		{
			Type type = Type.GetType("Pelbenor." + name);
			return type != null && type.IsSubclassOf(typeof(DeviceBase)) ? type : null;
		}

		public static bool IsValidDevice(string name)
		{
			return _names.Contains(name) && FindType(name) != null;
		}

		/// <summary>
		/// Makes a new instance of the named model the current device.
		/// </summary>
		public static void SelectDevice(string name)
		{
			Current = (DeviceBase)Activator.CreateInstance(FindType(name));
		}

		static string GetDisplayName(string name)
		{
			return name.Substring(0, name.Length - 1) + "0";
		}

		public static string[] DisplayNames
		{
			get { return _names.Where(IsValidDevice).Select(GetDisplayName).Distinct().ToArray(); }
		}

		public static object[] GetChannels(string display)
		{
			return _channels[display];
		}

		public static object[] GetNames(string display)
		{
			return _names.Where(name => IsValidDevice(name) && GetDisplayName(name) == display).ToArray();
		}

		/// <summary>
		/// Water and hydrogen channels of models with a sensitive range: their baseline is kept
		/// divided by IWater.SensitiveFactor.
		/// </summary>
		public static bool IsChannelSensitive(int channel)
		{
			return Current.GetConfig() is Common.IWater && "HW".IndexOf(Channel.Instance.ChannelElement(channel)) != -1;
		}

		/// <summary>
		/// The thermocouple conversion of Heater.VoltsToTemperature.
		/// </summary>
		public static string TCTypeText
		{
			get { return "TC 5 mV/" + Msg.Units.Grad; }
		}

		/// <summary>
		/// True while an ONH model runs its hydrogen configuration, so its T channels show H.
		/// </summary>
		public static bool IsONHUnitsH
		{
			get { return Current.GetConfig() is ONH2000.ConfigH || Current.GetConfig() is ONH2001.ConfigH; }
		}
	}
}
