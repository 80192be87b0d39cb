/*
 * Round-trips device configurations through signed XML files and checks the property list
 * ConfigWrapper gives the settings grid: which settings appear for the profile's channels, the
 * show-all flag and the user level, and what resetting a setting yields. Each test sets the shared
 * statics it depends on (current device, profile channels, user level, show-all flag). The last
 * test saves a named application file, then lists it, selects it and writes it back.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Pelbenor;
using Xunit;

public class ConfigTests
{
	static string NewFolder()
	{
		// A fresh folder per call, named by a dash-free GUID, keeps the files of one test apart
		// from every other.
		string folder = Path.Combine(Path.GetTempPath(), "pelbenor-config-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	static void ShowAll(bool showAll)
	{
		// _showAll is a private static of ChildConfig and stays set after a test, so callers put
		// it back to false.
		typeof(ChildConfig).GetField("_showAll", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, showAll);
	}

	static PropertyDescriptorCollection Grid(ConfigBase config)
	{
		// The wrapper's property list is what the grid shows, so a setting missing here is missing
		// from the grid.
		return new ConfigWrapper(config).GetProperties(null);
	}

	[Fact]
	public void DeviceConfigIsWrittenToConfigXmlAndReadBack()
	{
		Devices.Current = new CS802();
		CS802.Config config = new CS802.Config();
		config.TimeMin = 25;
		config.TimeMin2 = 35;
		config.TimeBlower = 20;
		config.UnitS = ConfigBase.UnitSEnum.SO3;
		config.Factors[1].Calibration = 1.25;
		config.Deficiency[2] = 0.5;

		string file = Path.Combine(NewFolder(), "config.xml");
		config.Serialize(file);
		// The file is signed, and its signature is checked also while another reader holds it.
		using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
			Assert.True(App.IsFileSigned(file));
		CS802.Config read = (CS802.Config)ConfigBase.Deserialize(file, typeof(CS802.Config));

		// Only TimeMin and TimeMin2 were set; the third and fourth entries read back as 25.
		Assert.Equal(new[] { 25, 35, 25, 25 }, read.TimeMinArray);
		Assert.Equal(20, read.TimeBlower);
		Assert.Equal(ConfigBase.UnitSEnum.SO3, read.UnitS);
		Assert.Equal(1.25, read.Factors[1].Calibration);
		Assert.Equal(0.5, read.Deficiency[2]);

		// The start-up check tells the two configurations of CS2001 and ONH apart this way.
		App.BeginIgnoreErrors();
		// The same file read as a CS2001 resistance configuration gives null, with the error
		// reporting bracketed by the ignore pair.
		Assert.Null(ConfigBase.Deserialize(file, typeof(CS2001.ConfigResistance)));
		App.EndIgnoreErrors();
	}

	[Fact]
	public void AnalysisCopyHasItsOwnFactors()
	{
		CS802.Config config = new CS802.Config();
		// Clone must copy the factors and deficiency values: changing the copy leaves the original
		// at calibration 1.0 and deficiency 0.
		CS802.Config copy = (CS802.Config)config.Clone();
		copy.Factors[0].Calibration = 2;
		copy.Deficiency[0] = 1;

		Assert.Equal(1.0, config.Factors[0].Calibration);
		Assert.Equal(0.0, config.Deficiency[0]);
	}

	[Fact]
	public void GridLeavesOutSettingsOfMissingChannels()
	{
		// With channels C and S only, the second channel's time is listed and the third's is not.
		Profile.Instance.Channels = new Channel { Channels = "CS" };
		PropertyDescriptorCollection grid = Grid(new CS802.Config());

		Assert.NotNull(grid["TimeMin2"]);
		Assert.Null(grid["TimeMin3"]);
	}

	[Fact]
	public void AdminSettingIsReadOnlyBelowLevel6AndHiddenWithoutShowAll()
	{
		Profile.Instance.Channels = new Channel { Channels = "CS" };
		App.UserLevel = 0;
		ShowAll(false);
		Assert.Null(Grid(new CS802.Config())["NormalFlow"]);

		ShowAll(true);
		PropertyDescriptor flow = Grid(new CS802.Config())["NormalFlow"];
		Assert.True(flow.IsReadOnly);
		App.UserLevel = 6;
		// The same descriptor turns writable once the level reaches 6, so the check is made
		// against App.UserLevel on each call.
		Assert.False(flow.IsReadOnly);

		App.UserLevel = 0;
		ShowAll(false);
	}

	[Fact]
	public void ResetTakesTheModelsDefault()
	{
		Devices.Current = new CS802();
		Profile.Instance.Channels = new Channel { Channels = "CS" };

		// CS802 sets 60 s over the common default.
		CS802.Config config = new CS802.Config();
		config.TimeMax = 100;
		ConfigWrapper wrapper = new ConfigWrapper(config);
		PropertyDescriptor timeMax = wrapper.GetProperties(null)["TimeMax"];
		// Reset takes CS802's 60, not the common default, and the value then counts as default, so
		// it is not serialized.
		timeMax.ResetValue(wrapper);
		Assert.Equal(60, config.TimeMax);
		Assert.False(timeMax.ShouldSerializeValue(wrapper));

		// [Default(0)] on a double.
		CW801.Config water = new CW801.Config();
		water.CurrentSetpoint = 5;
		wrapper = new ConfigWrapper(water);
		PropertyDescriptor setpoint = wrapper.GetProperties(null)["CurrentSetpoint"];
		Assert.True(setpoint.ShouldSerializeValue(wrapper));
		setpoint.ResetValue(wrapper);
		Assert.Equal(0.0, water.CurrentSetpoint);
		Assert.False(setpoint.ShouldSerializeValue(wrapper));
	}

	[Fact]
	public void SavedApplicationIsListedSelectedAndKeptOnSaveAll()
	{
		string folder = NewFolder();
		// The profile's private name is pointed at the folder, so its configuration files are
		// written there.
		typeof(Profile).GetField("_name", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Profile.Instance, folder);
		Profile.Instance.Channels = new Channel { Channels = "CS" };
		Devices.Current = new CS802();
		ConfigBase current = Devices.Current.GetConfig();
		current.Serialize(Path.Combine(folder, "config.xml"));

		// As PopupApplication saves a new application.
		ConfigBase.Enumerate(false);
		string file = ConfigBase.GetNewFileName();
		ConfigBase.CheckAndSave("Steel");
		current.Name = "Steel";
		current.Description = "low carbon";
		current.TimeMax = 70;
		current.Serialize(file);

		Assert.Equal(new[] { "Steel" }, ConfigBase.Enumerate(false));
		Assert.Equal("low carbon", ConfigBase.GetDescription("Steel"));
		// Once the application file exists, the next new name differs from it.
		Assert.NotEqual(file, ConfigBase.GetNewFileName());

		current.TimeMax = 90;
		// Selecting loads the stored 70 over the 90 set in memory.
		ConfigBase.Select("Steel");
		Assert.Equal(70, Devices.Current.GetConfig().TimeMax);

		// Save all writes the selected application back.
		Devices.Current.GetConfig().TimeMax = 80;
		// A null name saves the selected application back to its own file, so the file then holds
		// 80.
		ConfigBase.CheckAndSave(null);
		Assert.Equal(80, ((ConfigBase)ConfigBase.Deserialize(file, typeof(CS802.Config))).TimeMax);
	}
}
