using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

public class MeasurementTests
{
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	static object Call(object target, string method, params object[] args)
	{
		return (target as Type ?? target.GetType()).GetMethod(method, Private).Invoke(target is Type ? null : target, args);
	}

	static T Find<T>(Control window, string name) where T : Control
	{
		return (T)window.Controls.Find(name, true)[0];
	}

	/// <summary>
	/// A board on the new protocol that counts the mains zero crosses; frames reach PelbenorCom's
	/// parser as they come from the port. Disposing restores the parser's state.
	/// </summary>
	sealed class Board : IDisposable
	{
		static readonly FieldInfo[] _statics = { typeof(PelbenorCom).GetField("_version", Private), typeof(PelbenorCom).GetField("_pwmZero", Private), typeof(ChildComTest).GetField("IsLog") };
		readonly object[] _values = _statics.Select(field => field.GetValue(null)).ToArray();

		public Board()
		{
			_statics[0].SetValue(null, "pelbenor1.0");
			_statics[1].SetValue(null, 50);
		}

		public void Receive(byte command, params byte[] payload)
		{
			byte[] frame = new byte[] { 0x2A, (byte)(payload.Length + 4), command }.Concat(payload).Concat(new byte[1]).ToArray();
			for (int i = 0; i < frame.Length - 1; i++) frame[frame.Length - 1] = (byte)((frame[frame.Length - 1] ^ frame[i]) << 1 | (frame[frame.Length - 1] ^ frame[i]) >> 7);
			Call(typeof(PelbenorCom), "DataParse", frame);
		}

		/// <summary>
		/// The furnace thermocouple on ADC 30 at 5 mV/°C, a sum of 8 samples of 0.305 mV.
		/// </summary>
		public void Thermocouple(double celsius)
		{
			Receive(4, new byte[] { 30 }.Concat(BitConverter.GetBytes((int)Math.Round(celsius * 0.005 / 0.000305) * 8)).Concat(new byte[] { 8 }).ToArray());
		}

		/// <summary>
		/// The furnace half a second on: first order, 20 s, towards 25 °C plus 1575 °C at full PWM.
		/// </summary>
		public static double Furnace(double celsius)
		{
			return celsius + (25 + Heater.Pwm / 255 * 1575 - celsius) / 40;
		}

		/// <summary>
		/// The lines of the profile's board log with this entry: count fields from the column.
		/// </summary>
		public static string[][] Logged(string entry, string column, int count)
		{
			string[] file = Directory.GetFiles(Profile.Instance.FullPath, Devices.IsOldCom ? "com2*.csv" : "unicom*.csv");
			if (file.Length == 0) return new string[0][];
			string[][] lines = File.ReadAllLines(file[0]).Select(line => line.Split(';')).ToArray();
			int info = Array.IndexOf(lines[0], "Info"), from = Array.IndexOf(lines[0], column);
			return lines.Where(fields => fields[info] == entry).Select(fields => fields.Skip(from).Take(count).ToArray()).ToArray();
		}

		public void Dispose()
		{
			for (int i = 0; i < _statics.Length; i++) _statics[i].SetValue(null, _values[i]);
		}
	}

	static readonly HeaterPID[] Pid = { new HeaterPID { Tmin = 0, Tmax = 1600, P = 2, Pmin = -255, Pmax = 255, I = 0.2, Imax = 255, D = 10, Dmin = -50, Dmax = 50, Threshold = 100 } };

	[Fact]
	public void HeaterReachesItsSetpointOnTheThermocouple()
	{
		Fixture.LoadNewProfile("measurement", "CS902");
		Common.IHeater config = (Common.IHeater)Devices.Current.GetConfig();
		config.HeaterPID = Pid;
		config.HeaterSetpoint = 800;
		using (Board board = new Board())
		{
			// What the heater window does on a change of the config and on each status.
			Heater.Reset();
			double celsius = 25;
			for (int i = 0; i < 600; i++)
			{
				board.Thermocouple(celsius);
				Heater.Regulate();
				celsius = Board.Furnace(celsius);
			}
			Assert.InRange(Heater.Temperature, 790, 810);
			Assert.True(Heater.IsStable);
			config.HeaterSetpoint = 0;
			Heater.Reset();
		}
	}

	[Fact]
	public void FractionProgramHoldsEachStageAndRampsAtItsSpeed()
	{
		Fixture.LoadNewProfile("measurement", "CS502");
		ConfigBase config = Devices.Current.GetConfig();
		((Common.IHeater)config).HeaterPID = Pid;
		((Common.IHeaterFraction)config).HeaterFraction = new[] { new HeaterFraction { Number = 10, Setpoint = 550, Duration = 20 }, new HeaterFraction { Number = 20, Setpoint = 950, Duration = 20, Speed = 300 } };
		using (Board board = new Board())
		{
			Heater.Reset();
			HeaterFraction.StartAnalysis();
			double celsius = 25;
			int ticks = 0, rampStart = 0, rampEnd = 0;
			do
			{
				board.Thermocouple(celsius);
				Heater.Regulate();
				celsius = Board.Furnace(celsius);
				if (rampStart == 0 && Heater.Setpoint == 950) rampStart = ticks;
				if (rampStart > 0 && rampEnd == 0 && celsius > 900) rampEnd = ticks;
			}
			while (!HeaterFraction.Analysis(new BLOBBase(), new Comparator(config), new double[4][]) && ++ticks < 2000);
			// 350 °C at 300 °C/min take 70 s; then the last stage is held for its 20 s.
			Assert.InRange((rampEnd - rampStart) / 2, 65, 80);
			Assert.InRange((ticks - rampEnd) / 2, 20, 30);
			Heater.Reset();
		}
	}

	[Fact]
	public void ComTestLogsThePwmSetByHandAndTheHeaterLeavesItUntilZero()
	{
		Fixture.LoadNewProfile("measurement", "CS902");
		((Common.IHeater)Devices.Current.GetConfig()).HeaterPID = Pid;
		((Common.IHeater)Devices.Current.GetConfig()).HeaterSetpoint = 800;
		using (Board board = new Board())
		using (ChildComTest window = new ChildComTest())
		{
			Heater.Reset();
			board.Thermocouple(25);
			Find<CheckBox>(window, "checkBoxLog").Checked = true;
			Find<XTextBox>(window, "xTextBoxPwmMax").Text = "100";
			Call(window, "huttonPwmSet_Click", null, EventArgs.Empty);
			Heater.Regulate();
			Call(window, "huttonPwmZero_Click", null, EventArgs.Empty);
			Heater.Regulate();
			// I, U, P and the maximum: by hand, zero, then the heater's own full power.
			Assert.Equal(new[] { "100", "0", "255" }, Board.Logged("Send PWM", "Info", 5).Select(fields => fields[4]));
			((Common.IHeater)Devices.Current.GetConfig()).HeaterSetpoint = 0;
			Heater.Reset();
		}
	}

	[Fact]
	public void BaselineMonitorBringsAnOffsetChannelBackByItsDac()
	{
		using (Main main = new Main("CS500", "CS"))
		using (new Board())
		{
			ChildBaseLineOld window = main.Child<ChildBaseLineOld>();
			ChildComTest.IsLog = true;
			ChildBaseLineOld.Start();
			// An old IR channel sits 2.5 mV above the zero its DAC output sets; channel 1 is 0.2 V off.
			double[] dac = new double[4];
			for (int i = 0; i < 300; i++)
			{
				Call(window, "StateUpdate", new[] { 0.0025 + dac[0], 0.2025 + dac[1], 0, 0 }, dac.Clone());
				dac = Board.Logged("Send DAC", "DAC0", 4).Select(sent => sent.Select(double.Parse).ToArray()).LastOrDefault() ?? dac;
			}
			Assert.InRange(0.2025 + dac[1], 0, Devices.Current.GetConfig().BaseLineOldDeviation / 1000.0);
			Assert.Equal(0, dac[0]);
			Assert.True(ChildBaseLineOld.IsStable);
		}
	}

	[Fact]
	public void PowerProfileListsTheLevelOfAWindowThatStartedHidden()
	{
		using (Main main = new Main("ON901", "ONN"))
		{
			ChildPower window = main.Child<ChildPower>();
			Assert.False(window.Visible);
			// Delete asks the grid which of the listed levels are selected.
			Assert.False(Find<DataGrid>(window, "dataGrid").IsSelected(0));
		}
	}

	/// <summary>
	/// The main window of the model, started offline with today's results; disposing closes it and
	/// restores the statics that the program changes once per run.
	/// </summary>
	internal sealed class Main : IDisposable
	{
		static readonly FieldInfo[] _statics = { typeof(App).GetField("IsOfflineMode"), typeof(App).GetField("_isLng", Private),
			typeof(FormMain).GetField("_instance", Private), typeof(ConfigBase).GetField("Changed", Private), typeof(Profile).GetField("Changed", Private) };
		readonly object[] _values = _statics.Select(field => field.GetValue(null)).ToArray();
		public readonly FormMain Form;

		public Main(string model, string channels)
		{
			_statics[0].SetValue(null, true);
			_statics[1].SetValue(null, true);
			Fixture.LoadNewProfile("measurement", model, channels);
			Devices.Current.CreateProfile();
			DataBase.CheckProfile();
			Devices.Current.DataInit();
			Devices.Current.Select(DateTime.Now.Date, DateTime.Now.AddDays(1).Date, null);
			Form = new FormMain();
			Form.Show();
			Application.DoEvents();
		}

		public T Child<T>() { return Form.MdiChildren.OfType<T>().Single(); }

		public void Dispose()
		{
			Form.Dispose();
			for (int i = 0; i < _statics.Length; i++) _statics[i].SetValue(null, _values[i]);
		}
	}

	[Fact]
	public void GraphDrawsTheSelectedResultsInTheirColours()
	{
		using (Main main = new Main("CS902", "CS"))
		{
			CS902.BLOB blob = CS902.BLOB.Create();
			blob.Channels[0] = blob.Channels[1] = true;
			blob.Data[0] = Enumerable.Range(0, 40).Select(i => Math.Sin(i / 40.0 * Math.PI)).ToArray();
			blob.Data[1] = blob.Data[0].Select(value => value / 2).ToArray();
			blob.Factors[0] = blob.Factors[1] = new Factor();
			DateTime id = (DateTime)Call(Devices.Current, "ResultAdd", blob);
			// What the results window asks when its selection changes.
			Devices.Current.CurrentChanged(new[] { id });
			Application.DoEvents();
			Graph graph = Find<Graph>(main.Child<ChildGraph>(), "graph");
			Func<int> carbon = () =>
			{
				using (Bitmap bitmap = new Bitmap(400, 300))
				{
					using (Graphics g = Graphics.FromImage(bitmap)) graph.PaintGraph(g, new Rectangle(0, 0, 400, 300), true);
					return Enumerable.Range(0, 400 * 300).Count(p => bitmap.GetPixel(p % 400, p / 400).ToArgb() == graph.Color1.ToArgb());
				}
			};
			Assert.True(carbon() > 100);
			Find<CheckBox>(main.Child<ChildGraph>(), "checkBox1").Checked = false;
			Assert.Equal(0, carbon());
			Find<CheckBox>(main.Child<ChildGraph>(), "checkBox1").Checked = true;
		}
	}

	/// <summary>Auto on a channel the result did not measure finds no fractions.</summary>
	[Fact]
	public void FractionsOfAnUnmeasuredChannelAreNone()
	{
		using (new Main("CS902", "CS"))
		{
			CS902.BLOB blob = DeviceTests.Result(100);
			blob.Factors[1] = new Factor(); // a run keeps the factors of every channel
			using (FormFractions form = new FormFractions(DeviceTests.ResultAdd(blob), null))
			{
				Find<RadioButton>(form, "radioButton2").Checked = true;
				Call(form, "huttonAuto_Click", null, EventArgs.Empty);
				Assert.Empty((int[])typeof(FormFractions).GetField("_points", Private).GetValue(form));
			}
		}
	}

	[Fact]
	public void LoaderHandsItsFirstSampleToTheAnalysisAndKeepsItWhenStopped()
	{
		using (Main main = new Main("CS902", "CS"))
		{
			ChildLoader loader = main.Child<ChildLoader>();
			foreach (string sample in new[] { "S1;500", "S2;250" })
			{
				Find<XTextBox>(loader, "xTextBoxId").Text = sample.Split(';')[0];
				Find<XTextBox>(loader, "xTextBoxWeight").Text = sample.Split(';')[1];
				Call(loader, "huttonAdd_Click", null, EventArgs.Empty);
			}
			Find<CheckBox>(loader, "checkBoxRun").Checked = true;
			Call(loader, "timer_Tick", null, EventArgs.Empty);
			Assert.True(Analysis.IsRunning);
			Assert.Equal("S1", typeof(Analysis).GetField("_id", Private).GetValue(null));
			Assert.Equal(500.0, typeof(Analysis).GetField("_weight", Private).GetValue(null));
			// The run is switched off, the analysis stopped: the sample stays in the queue.
			Find<CheckBox>(loader, "checkBoxRun").Checked = false;
			Analysis.Stop();
			while (Analysis.IsRunning) Application.DoEvents();
			Call(loader, "timer_Tick", null, EventArgs.Empty);
			Assert.Equal(2, Find<DataGridView>(loader, "dataGridView").Rows.Count);
			Assert.False(Analysis.IsRunning);
		}
	}
}
