using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

/// <summary>
/// A CS902 profile online against the board stand-in (stubs/board.py, opened through the pty
/// shim that test.sh preloads), with its main window as App.Run builds it. The board's peak,
/// 2 V high and 3 s long, comes 2 s after the furnace closes. Disposing puts back the statics
/// the program sets: profile, device, flags, main window and the static events.
/// </summary>
public sealed class BoardProgram : IDisposable
{
	static readonly Type[] _eventOwners = { typeof(PelbenorCom), typeof(Com), typeof(Analysis), typeof(ConfigBase), typeof(Profile), typeof(FormMain), typeof(Furnace), typeof(Balance), typeof(Hook), typeof(LimsImport), typeof(LimsExport), typeof(Factor) };
	readonly FieldInfo[] _statics;
	readonly object[] _values;
	readonly DeviceBase _device = Devices.Current;
	readonly Process _board;
	public readonly FormMain Main;

	public BoardProgram()
	{
		_statics = Fixture.Events(_eventOwners)
			.Concat(new[] { typeof(Profile).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static), typeof(App).GetField("IsOfflineMode"),
				typeof(App).GetField("_isLng", BindingFlags.NonPublic | BindingFlags.Static), typeof(FormMain).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static) }).ToArray();
		_values = _statics.Select(f => f.GetValue(null)).ToArray();
		// The events start empty, as in a new program: the devices and windows of earlier tests do not
		// answer this board; no output write of their boards waits for its echo.
		foreach (FieldInfo field in _statics.Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType))) field.SetValue(null, null);
		typeof(PelbenorCom).GetField("_digitalOutputsNew", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);

		string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pelbenor-board-" + Guid.NewGuid().ToString("N"))).FullName;
		string stubs = AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(stubs, "stubs", "board.py"))) stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));
		_board = Process.Start(new ProcessStartInfo("python3", $"{stubs}/stubs/board.py --model CS902 --dir {dir} --delay 2 --width 3") { UseShellExecute = false });
		for (int i = 0; i < 50 && !File.Exists(Path.Combine(dir, "COM1")); i++) Thread.Sleep(100);

		Fixture.LoadNewProfile("analysis", "CS902");
		Devices.Current.CreateProfile();
		ConfigBase config = Devices.Current.GetConfig();
		// A short baseline and run; with a linearity this large the area is the plain integral.
		config.BaseLineTime = 2;
		config.TimeMin = 8;
		foreach (Factor factor in config.Factors) factor.Linearity = 1e9;
		Devices.Current.Deinit();

		App.IsOfflineMode = false;
		typeof(App).GetField("_isLng", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		Assert.True(PelbenorCom.Connect(Path.Combine(dir, "COM1")));
		Pump(() => PelbenorCom.IsVersion2, 5);
		DataBase.CheckProfile();
		Devices.Current.DataInit();
		Devices.Current.Select(DateTime.Now.Date, DateTime.Now.Date.AddDays(1), null);
		Main = new FormMain();
		PelbenorCom.SetInvoke(Main);
		Analysis.SetInvoke(Main);
		Main.Show();
	}

	/// <summary>Runs the main window's messages until the condition holds; false after the time.</summary>
	public static bool Pump(Func<bool> done, double seconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.Elapsed.TotalSeconds < seconds)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
		return done();
	}

	/// <summary>Opens the furnace as F2 does, so that the next start closes it and the board peaks,
	/// once the peak of an earlier start (2 s after its close, 3 s long) has passed the baseline.</summary>
	public void OpenFurnace()
	{
		Furnace.Use(true);
		Pump(() => (PelbenorCom.DigitalOutputs & PelbenorCom.OutPneumatic) == 0 && !Furnace.IsBusy, 5);
		Pump(() => false, 5);
	}

	public void Dispose()
	{
		if (Analysis.IsRunning) Analysis.Stop(true);
		Pump(() => !Analysis.IsRunning, 10);
		Main.Dispose();
		PelbenorCom.Disconnect();
		_board.Kill();
		Devices.Current = _device;
		for (int i = 0; i < _statics.Length; i++) _statics[i].SetValue(null, _values[i]);
		// The program leaves its popups (the errors of refused starts) to the finalizer, which
		// under Mono fails once the display is gone and ends the run: they are disposed here.
		FieldInfo strips = typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static);
		foreach (WeakReference strip in ((System.Collections.Generic.List<WeakReference>)strips?.GetValue(null))?.ToArray() ?? new WeakReference[0])
			if (strip.Target is ToolStripDropDown popup && popup.Items.Count == 1 && (popup.Items[0] as ToolStripControlHost)?.Control is XPopup) popup.Dispose();
	}
}

public class AnalysisTests : IClassFixture<BoardProgram>
{
	readonly BoardProgram _program;

	public AnalysisTests(BoardProgram program)
	{
		_program = program;
	}

	/// <summary>The integral of the board's peak over the baseline in the signal's units: 2 V for 3 s,
	/// scaled by NewIRFactor 20 over (20 - 8 + the 5 V baseline), per mg.</summary>
	const double Area = 2 * 3 / 2.0 * 20 / 17.0;

	static DateTime[] Ids()
	{
		return Devices.Current.Results.Rows.Cast<DataRow>().Select(row => (DateTime)row["id"]).ToArray();
	}

	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	[Fact]
	public void AnalysisStoresTheResultOfTheBoardsPeakWithTheChannelsFactors()
	{
		ConfigBase config = Devices.Current.GetConfig();
		config.Factors[0].Calibration = 2;
		config.Deficiency[0] = 50;
		Profile.Instance.Deficiency.Elements[0].Value = 100;
		// The results list shows none of the day's results, as on a new day.
		ChildDataBase results = _program.Main.MdiChildren.OfType<ChildDataBase>().Single();
		results.Show();
		Devices.Current.Results.DefaultView.RowFilter = "sample = 'T1'";
		_program.OpenFurnace();

		Analysis.Start("T1", 100);
		Assert.True(BoardProgram.Pump(() => !Analysis.IsRunning, 40));

		DateTime id = (DateTime)Devices.Current.Results.DefaultView[0]["id"];
		BLOBBase blob = Devices.Current.GetBLOB(id);
		Assert.InRange(blob.Results[0], 0.98 * 2 * Area / 100, 1.02 * 2 * Area / 100);
		Assert.InRange(blob.Results[1], 0.98 * Area / 100, 1.02 * Area / 100);
		Assert.Equal(50, Profile.Instance.Deficiency.Elements[0].Value);
		bool stored = false;
		DataBase.Select(id, id, (found, data) => stored = true);
		Assert.True(stored);
		// The list follows the newest result from its first one on.
		typeof(DeviceBase).GetMethod("ResultAdd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Devices.Current, new object[] { blob });
		DataGrid grid = Field<DataGrid>(results, "dbGrid");
		Assert.True(BoardProgram.Pump(() => grid.CurrentRowIndex == 1, 2));
		Devices.Current.Results.DefaultView.RowFilter = null;
	}

	[Fact]
	public void StopKeepsTheResultSoFarAndAbortDiscardsIt()
	{
		foreach (bool abort in new[] { false, true })
		{
			_program.OpenFurnace();
			DateTime[] before = Ids();
			Analysis.Start(abort ? "aborted" : "stopped", 100);
			Assert.True(BoardProgram.Pump(() => ChildBaseLineOld.IsStable && (PelbenorCom.DigitalOutputs & PelbenorCom.OutPneumatic) != 0, 20));
			BoardProgram.Pump(() => false, 3);
			Analysis.Stop(abort);
			Assert.True(BoardProgram.Pump(() => !Analysis.IsRunning, 10));
			Assert.Equal(abort ? 0 : 1, Ids().Except(before).Count());
		}
	}

	[Fact]
	public void StartIsRefusedBelowTheMinimumWeightAndWithAConsumableUsedUp()
	{
		ChildAnalysis analysis = _program.Main.MdiChildren.OfType<ChildAnalysis>().Single();
		MethodInfo start = typeof(ChildAnalysis).GetMethod("xButtonAnalysisStart_Click", BindingFlags.NonPublic | BindingFlags.Instance);
		Devices.Current.GetConfig().BalanceMinimumWeight = 100;
		Profile.Instance.Deficiency.Elements[1].Value = 100;

		Field<XTextBox>(analysis, "xTextBoxWeight").Text = "99";
		start.Invoke(analysis, new object[] { null, EventArgs.Empty });
		Assert.False(Analysis.IsRunning);

		Profile.Instance.Deficiency.Elements[1].Value = 0;
		Field<XTextBox>(analysis, "xTextBoxWeight").Text = "100";
		start.Invoke(analysis, new object[] { null, EventArgs.Empty });
		Assert.False(Analysis.IsRunning);

		Profile.Instance.Deficiency.Elements[1].Value = 100;
		start.Invoke(analysis, new object[] { null, EventArgs.Empty });
		Assert.True(Analysis.IsRunning);
		Analysis.Stop(true);
		Assert.True(BoardProgram.Pump(() => !Analysis.IsRunning, 10));
	}

	/// <summary>Two standards measured 20 % low with a blank area of 0.5 on 100 mg and 200 mg.</summary>
	[Fact]
	public void TwoPointCalibrationFindsTheFactorAndBlankOfTheStandards()
	{
		CalculateCalibrate.Start(new[] { 8.5, 16.5 }, new[] { 0.1, 0.1 }, new[] { 1.0, 1.0 }, new[] { 100.0, 200.0 }, new[] { 100.0, 100.0 }, 1, 1);
		Assert.True(BoardProgram.Pump(() => CalculateCalibrate.IsFinished, 60));
		Assert.Equal(1.25, CalculateCalibrate.Calibration, 2);
		Assert.Equal(0.5, CalculateCalibrate.Blank, 1);
	}

	/// <summary>A standard of area 0 leaves the search no blank steps: it ends by itself.</summary>
	[Fact]
	public void TwoPointCalibrationEndsWithAStandardOfNoArea()
	{
		CalculateCalibrate.Start(new[] { 0.0, 16.5 }, new[] { 0.1, 0.1 }, new[] { 1.0, 1.0 }, new[] { 100.0, 200.0 }, new[] { 100.0, 100.0 }, 1, 1);
		try
		{
			Assert.True(BoardProgram.Pump(() => CalculateCalibrate.IsFinished, 20));
		}
		finally
		{
			CalculateCalibrate.Stop();
		}
	}
}
