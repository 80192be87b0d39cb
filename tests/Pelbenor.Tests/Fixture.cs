using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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

	/// <summary>Drops results on a window, as a right-button drag from the results grid does.</summary>
	public static void Drop(Form window, DateTime[] ids)
	{
		typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window,
			new object[] { new DragEventArgs(new DataObject(ids), 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link) });
	}

	/// <summary>Lets the program run until done holds, for 10 s at most; gives done.</summary>
	public static bool Until(Func<bool> done)
	{
		for (int i = 0; i < 200 && !done(); i++)
		{
			Application.DoEvents();
			Thread.Sleep(50);
		}
		return done();
	}

	/// <summary>The static events of the given classes, which the devices and windows subscribe to.</summary>
	public static FieldInfo[] Events(params Type[] owners)
	{
		return owners.SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
			.Where(field => !field.IsInitOnly && typeof(Delegate).IsAssignableFrom(field.FieldType))).ToArray();
	}
}
