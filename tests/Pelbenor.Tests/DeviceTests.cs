/*
 * Tests that drive a device model through the program's own start-up path with no board attached:
 * load a new profile, prepare its storage and today's results, then open the main window. The
 * Windows helper puts the program in offline mode and saves the statics the windows change,
 * restoring them on Dispose. ResultAdd and Result together store a synthetic channel-0 result and
 * return its id, which the tests use to find rows, run blank and calibration, list drift and drive
 * the comparator.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

public class DeviceTests
{
	/// <summary>What FormStartup does before the main window: storage, table, today's results.</summary>
	static void Preload()
	{
		DataBase.CheckProfile();
		Devices.Current.DataInit();
		// The window ends one millisecond before tomorrow's midnight, so it covers today
		// 00:00:00.000 through 23:59:59.999 and nothing of tomorrow.
		Devices.Current.Select(DateTime.Now.Date, DateTime.Now.AddDays(1).Date.AddMilliseconds(-1), null);
	}

	/// <summary>
	/// The program offline, as App.Run starts it after its language set-up, with the main window
	/// shown on demand. Disposing closes it and restores the statics the program changes once per
	/// run: the offline and language flags, the main window and the configuration and profile
	/// events the windows subscribe to.
	/// </summary>
	sealed class Windows : IDisposable
	{
		/// <summary>
		/// Indices 0 and 1 are the offline and language flags that the constructor sets; the other
		/// three are only saved and restored.
		/// </summary>
		static readonly FieldInfo[] _statics = { typeof(App).GetField("IsOfflineMode"), typeof(App).GetField("_isLng", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(FormMain).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(ConfigBase).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static), typeof(Profile).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static) };
		/// <summary>
		/// Field initializers run before the constructor body, so this captures each static as it
		/// was before the constructor overwrites indices 0 and 1.
		/// </summary>
		readonly object[] _values = _statics.Select(field => field.GetValue(null)).ToArray();
		/// <summary>
		/// Null until Main is called; Dispose skips it then.
		/// </summary>
		FormMain _main;

		public Windows()
		{
			_statics[0].SetValue(null, true);
			_statics[1].SetValue(null, true);
		}

		public FormMain Main()
		{
			_main = new FormMain();
			_main.Show();
			return _main;
		}

		public void Dispose()
		{
			if (_main != null) _main.Dispose();
			// Restores in the same index order the values were read, including FormMain._instance,
			// so the next test starts without this run's main window.
			for (int i = 0; i < _statics.Length; i++) _statics[i].SetValue(null, _values[i]);
		}
	}

	internal static DateTime ResultAdd(BLOBBase blob)
	{
		// Calls the device's non-public ResultAdd on Devices.Current; the DateTime it returns is
		// the key the tests pass to Results.Rows.Find and to the blank, calibration and drift
		// calls.
		return (DateTime)typeof(DeviceBase).GetMethod("ResultAdd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Devices.Current, new object[] { blob });
	}

	/// <summary>A CS902 result of channel 0: a triangle of the given height.</summary>
	internal static CS902.BLOB Result(double weight, double height = 1)
	{
		CS902.BLOB blob = CS902.BLOB.Create();
		blob.SampleWeight = weight;
		blob.Channels[0] = true;
		// Five points rising to height and back; height 2 gives 0, 1, 2, 1, 0.
		blob.Data[0] = new double[] { 0, height / 2, height, height / 2, 0 };
		// Only channel 0 gets a factor and a channel flag, so channel 1 counts as unmeasured in
		// these results.
		blob.Factors[0] = new Factor();
		return blob;
	}

	[Theory]
	[InlineData("CS500", true)]
	[InlineData("CS902", false)]
	[InlineData("ONH2000", true)] // loads its own configs: Init(parent, false)
	public void SelectedModelOpensItsWindowsWithItsConfig(string model, bool oldCom)
	{
		using (Windows windows = new Windows())
		{
			Fixture.LoadNewProfile("device", model);
			Assert.Equal(model, Devices.Current.GetName);
			Assert.Equal(oldCom, Devices.IsOldCom);
			Devices.Current.CreateProfile();
			Devices.Current.GetConfig().TimeMax = 77;
			// Deinit followed by SelectDevice repeats what a restart with this model does; the
			// TimeMax check below expects the 77 set here to survive it.
			Devices.Current.Deinit();

			Devices.SelectDevice(model);
			Assert.True(Devices.Current.StartupTest());
			Preload();
			FormMain main = windows.Main();
			Assert.Contains(main.MdiChildren, child => child is ChildDataBase);
			Assert.Contains(main.MdiChildren, child => child is ChildAnalysis);
			Assert.Equal(77, Devices.Current.GetConfig().TimeMax);
			// The configuration window lists the profile's settings from the start.
			ChildConfig config = main.MdiChildren.OfType<ChildConfig>().Single();
			// DoEvents runs the window messages still queued after Show, before the private
			// property grid is read.
			Application.DoEvents();
			Assert.NotNull(((PropertyGrid)typeof(ChildConfig).GetField("xPropertyGridProfile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(config)).SelectedObject);
		}
	}

	[Fact]
	public void NewProfileDialogOffersEachModelWithAClassUnderItsFamily()
	{
		using (new Windows())
		using (FormProfileNew form = new FormProfileNew())
		{
			Func<string, ComboBox> combo = name => (ComboBox)typeof(FormProfileNew).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			string[] models = new string[0];
			// Each device family is selected in turn; each must offer at least one channel set,
			// and the model lists of all families are added up.
			for (int i = 0; i < combo("xComboBoxDevice").Items.Count; i++)
			{
				combo("xComboBoxDevice").SelectedIndex = i;
				Assert.NotEmpty(combo("xComboBoxChannels").Items);
				models = models.Concat(combo("xComboBoxType").Items.Cast<string>()).ToArray();
			}
			// Twenty-six models over all families, CS2001 among them and CS2000 not.
			Assert.Equal(26, models.Length);
			Assert.Contains("CS2001", models);
			Assert.DoesNotContain("CS2000", models);
		}
	}

	[Fact]
	public void StoredResultIsSelectedAgainAfterRestartUntilCleared()
	{
		DateTime id;
		using (Windows windows = new Windows())
		{
			Fixture.LoadNewProfile("device", "CS902");
			Devices.Current.CreateProfile();
			Preload();
			windows.Main();
			// The result is stored while the main window is open; DoEvents lets the window handle
			// it before the row is looked up.
			id = ResultAdd(Result(100));
			Application.DoEvents();
			Assert.NotNull(Devices.Current.Results.Rows.Find(id));
		}

		// With the window disposed, reselecting the model and preloading today's results reads the
		// result back from storage; the new profile holds only this one row.
		Devices.SelectDevice("CS902");
		Preload();
		Assert.Equal(100.0, (double)Devices.Current.Results.Rows.Find(id)["weight"]);
		Assert.Equal(1, Devices.Current.Results.Rows.Count);

		DataBase.Clear();
		// A full date range after Clear shows that Clear removed the stored row and not only
		// today's selection.
		Devices.Current.Select(DateTime.MinValue, DateTime.MaxValue, null);
		Assert.Equal(0, Devices.Current.Results.Rows.Count);
	}

	[Fact]
	public void CalibrationAndBlankMakeTheStoredResultsHitTheirValues()
	{
		DateTime[] ids;
		using (Windows windows = new Windows())
		{
			Fixture.LoadNewProfile("device", "CS902");
			Devices.Current.CreateProfile();
			Preload();
			windows.Main();
			// Weights 100 and 300 with triangle heights 1 and 2, so the two raw results differ.
			ids = new[] { ResultAdd(Result(100, 1)), ResultAdd(Result(300, 2)) };
			Application.DoEvents();
		}
		// The factor objects are read after the window closes; the blank and calibration below
		// change them in place.
		Factor carbon = Devices.Current.GetConfig().Factors[0];
		Factor sulphur = Devices.Current.GetConfig().Factors[1];

		// Empty runs of other weights read 0 on average with their blank, one above, one below.
		Devices.Current.GetConfig().AllowNegative = true;
		// Target 0 for channel 0; NaN for the other three channels.
		Devices.Current.DoBlankValueDetermination(ids, new[] { 0.0, double.NaN, double.NaN, double.NaN });
		// The mean of both ids' channel-0 results must be 0 to nine decimal places.
		Assert.Equal(0, ids.Average(id => Devices.Current.GetResultForChannelById(id, 0)), 9);

		// The blank from the step above is reset to 0 before calibrating.
		carbon.Blank = 0;
		// Targets 0.05 for channel 0 and 1.0 for channel 1; only channel 0 was flagged in the
		// stored results.
		Devices.Current.DoCalibration(ids, new[] { 0.05, 1.0, double.NaN, double.NaN });
		Assert.Equal(0.05, ids.Average(id => Devices.Current.GetResultForChannelById(id, 0)), 9);
		// Sulphur was measured by neither run: its factor stays.
		Assert.Equal(1.0, sulphur.Calibration);
	}

	[Fact]
	public void DriftListsEachResultsOwnValueInTimeOrder()
	{
		using (Windows windows = new Windows())
		{
			Fixture.LoadNewProfile("device", "CS902");
			Devices.Current.CreateProfile();
			Preload();
			windows.Main();
			DateTime[] ids = new[] { 0.1, 0.2, 0.3 }.Select(value =>
			{
				CS902.BLOB blob = Result(100);
				// Results[0] is set directly, so the drift list shows these values as given rather
				// than values worked out from the data.
				blob.Results[0] = value;
				return ResultAdd(blob);
			}).ToArray();
			Application.DoEvents();

			// The selection comes current row first, as the results window gives it.
			using (FormDrift drift = new FormDrift(new[] { ids[2], ids[0], ids[1] }))
			{
				// Redraw fills listBoxPoints; the ids are passed out of order, yet the expected
				// list is 0.1, 0.2, 0.3 in storage order, each shown with three decimals.
				typeof(FormDrift).GetMethod("Redraw", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(drift, new object[] { false });
				ListBox points = (ListBox)typeof(FormDrift).GetField("listBoxPoints", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(drift);
				Assert.Equal(new[] { "0.100", "0.200", "0.300" }, points.Items.Cast<string>());
			}
		}
	}

	/// <summary>
	/// A CW800 start waits while the carrier pressure input is in error. The board's inputs reach the
	/// device while the start runs, so the wait ends once the pressure is back.
	/// </summary>
	[Fact]
	public void PressureBackDuringAStartEndsItsWait()
	{
		FieldInfo inputs = typeof(Com).GetField("_digitalInputs", BindingFlags.NonPublic | BindingFlags.Static);
		FieldInfo running = typeof(Analysis).GetField("_thread", BindingFlags.NonPublic | BindingFlags.Static);
		FieldInfo outputs = typeof(Com).GetField("_digitalOutputs", BindingFlags.NonPublic | BindingFlags.Static);
		MethodInfo comEvent = typeof(CW800).GetMethod("Com_ComEvent", BindingFlags.NonPublic | BindingFlags.Instance);
		using (new Windows())
		{
			Fixture.LoadNewProfile("device", "CW800", "KW");
			Devices.Current.CreateProfile();
			// The first event runs with input word 1 before any start is marked running.
			inputs.SetValue(null, 1u);
			comEvent.Invoke(Devices.Current, null);
			// Putting the current thread into Analysis._thread makes the program treat a start as
			// running while the second event arrives.
			running.SetValue(null, System.Threading.Thread.CurrentThread);
			try
			{
				inputs.SetValue(null, 0u);
				comEvent.Invoke(Devices.Current, null);
				Assert.False((bool)typeof(CW800).GetField("_noPressure", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Devices.Current));
			}
			finally
			{
				// The finally block clears the running thread and the output word and
				// deinitializes the device even if the assertion fails, so later tests do not see
				// a start in progress.
				running.SetValue(null, null);
				outputs.SetValue(null, 0u);
				Devices.Current.Deinit();
			}
		}
	}

	[Fact]
	public void ComparatorStopsAChannelBelowItsLevelAfterTimeMinAndAllAtTimeMax()
	{
		Fixture.LoadNewProfile("device", "CS902");
		ConfigBase config = Devices.Current.GetConfig();
		// Level 1.0 on every channel; channel 0 reads 0.5, below it, and channel 1 reads 3.0,
		// above it.
		BLOBBase blob = new BLOBBase { Comporator = new[] { 1.0, 1.0, 1.0, 1.0 } };
		blob.Channels[0] = blob.Channels[1] = true;
		blob.Data[0] = new[] { 0.5 };
		blob.Data[1] = new[] { 3.0 };
		Comparator comparator = new Comparator(config);

		// The test counts two ticks for each unit of TimeMinArray and TimeMax; this is one tick
		// short of channel 0's minimum time, so channel 0 must not stop yet.
		blob.Ticks = config.TimeMinArray[0] * 2 - 1;
		Assert.False(comparator.EndCheck(blob, config, false));
		Assert.False(comparator.IsStopped[0]);

		// At exactly the minimum time channel 0, below its level, stops; channel 1, above its
		// level, keeps running.
		blob.Ticks++;
		Assert.False(comparator.EndCheck(blob, config, false));
		Assert.True(comparator.IsStopped[0]);
		Assert.False(comparator.IsStopped[1]);

		// At TimeMax the call returns false when its third argument is true and true when it is
		// false.
		blob.Ticks = config.TimeMax * 2;
		Assert.False(comparator.EndCheck(blob, config, true));
		Assert.True(comparator.EndCheck(blob, config, false));
	}
}
