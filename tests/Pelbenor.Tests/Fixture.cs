using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Pelbenor;
using Xunit;

/// <summary>The setup the tests share.</summary>
static class Fixture
{
	/// <summary>A new profile folder with profile.xml, loaded as the program loads a profile; gives its name.</summary>
	public static string LoadNewProfile(string test, string device, string channels = "CS")
	{
		string name = test + "-test-" + Guid.NewGuid().ToString("N");
		Directory.CreateDirectory(Path.Combine(App.PathProfiles, name));
		// Writing a profile asks the device for its name, as Profile.CreateNew does.
		Devices.SelectDevice(device);
		App.Serialize(Path.Combine(App.PathProfiles, name, "profile.xml"), new Profile { Device = device, Channels = new Channel { Channels = channels } });
		Assert.True(Profile.Load(name));
		return name;
	}

	/// <summary>The static events of the given classes, which the devices and windows subscribe to.</summary>
	public static FieldInfo[] Events(params Type[] owners)
	{
		return owners.SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
			.Where(field => !field.IsInitOnly && typeof(Delegate).IsAssignableFrom(field.FieldType))).ToArray();
	}
}
