using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

public class CalibrationTests
{
	/// <summary>Clicks a button of a window; works where the window is hidden too.</summary>
	static void Click(Form window, string button)
	{
		typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window.Controls.Find(button, true)[0], new object[] { EventArgs.Empty });
	}

	/// <summary>
	/// The multipoint window takes a run's result from the device and maps it back through the
	/// points to the value it stores: a run on a point reads its standard, and its point stays.
	/// </summary>
	[Fact]
	public void MultipointResultOfARunReadsItsStandardAndMapsBackToItsPoint()
	{
		Fixture.LoadNewProfile("calibration", "CS902");
		Devices.Current.CreateProfile();
		DataBase.CheckProfile();
		Devices.Current.DataInit();

		CS902.BLOB blob = CS902.BLOB.Create();
		blob.SampleWeight = 100;
		blob.Channels[0] = true;
		blob.Data[0] = new double[] { 0, 0.5, 1, 0.5, 0 };
		blob.Factors[0] = new Factor();
		DateTime id = DataBase.Add(blob.Serialize());
		Devices.Current.Select(DateTime.MinValue, DateTime.MaxValue, null);

		Factor carbon = Devices.Current.GetConfig().Factors[0];
		double raw = Devices.Current.GetResultForChannelById(id, 0);
		carbon.MPCalibration = new[] { new Factor.MultiCalibrationItem(raw, 2 * raw) };

		double result = Devices.Current.GetResultForChannelById(id, 0);
		Assert.Equal(2 * raw, result, 9);
		Assert.Equal(raw, Factor.MPCalibrationApply(result, carbon.MPCalibration, true), 9);
	}

	/// <summary>
	/// Two runs of one standard whose peaks differ read the same only at one linearity: dropped
	/// into the linearity window, Calculate finds it, and Apply gives it to the channel, so the
	/// results computed from then on agree.
	/// </summary>
	[Fact]
	public void LinearityFoundForDroppedRunsIsAppliedToTheChannelsResults()
	{
		int level = App.UserLevel;
		App.UserLevel = 6; // the linearity window is there from level 6
		try
		{
			using (MeasurementTests.Main main = new MeasurementTests.Main("CS902", "CS"))
			{
				DateTime[] ids = { DeviceTests.ResultAdd(DeviceTests.Result(100, 1)), DeviceTests.ResultAdd(DeviceTests.Result(300, 2)) };
				Func<double> ratio = () => Devices.Current.GetResultForChannelById(ids[1], 0) / Devices.Current.GetResultForChannelById(ids[0], 0);
				Assert.NotInRange(ratio(), 0.99, 1.01);

				ChildLinearity window = main.Child<ChildLinearity>();
				window.Show();
				Fixture.Drop(window, ids);
				Click(window, "huttonCalculate");
				Control apply = window.Controls.Find("huttonApply", true)[0];
				Assert.True(Fixture.Until(() => apply.Enabled));
				Click(window, "huttonApply");

				Assert.InRange(Devices.Current.GetConfig().Factors[0].Linearity, 1.9, 2.1);
				Assert.InRange(ratio(), 0.99, 1.01);
			}
		}
		finally
		{
			App.UserLevel = level;
		}
	}

	/// <summary>
	/// Auto-calculate in the multipoint window stores one point per standard: a second run
	/// replaces the point, with carbon shown as CO2 too, whose stored standard is corrected; a
	/// dropped sample whose value cell was cleared is left out.
	/// </summary>
	[Fact]
	public void MultipointAutoCalculateKeepsOnePointPerStandard()
	{
		int level = App.UserLevel;
		App.UserLevel = 6; // the multipoint window is there from level 6
		try
		{
			using (MeasurementTests.Main main = new MeasurementTests.Main("CS902", "CS"))
			{
				Devices.Current.GetConfig().CO2 = true; // the stored standards are corrected to CO2
				DateTime[] ids = { DeviceTests.ResultAdd(DeviceTests.Result(100, 1)), DeviceTests.ResultAdd(DeviceTests.Result(100, 1)) };
				ChildMPCalibration window = main.Child<ChildMPCalibration>();
				window.Show();
				Fixture.Drop(window, ids);
				Click(window, "huttonAutoCalculate");
				Click(window, "huttonAutoCalculate");
				// The value cell of the second sample cleared: the first gives the point alone.
				((DataTable)typeof(ChildMPCalibration).GetField("_tableAuto", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).Rows[1]["value"] = DBNull.Value;
				Click(window, "huttonAutoCalculate");
				Assert.Single(Devices.Current.GetConfig().Factors[0].MPCalibration);
			}
		}
		finally
		{
			App.UserLevel = level;
		}
	}

	/// <summary>
	/// A configuration change during the two-point search abandons it: once the search has
	/// ended, the window offers no Apply of its factors.
	/// </summary>
	[Fact]
	public void CalibrateOffersNoApplyOfASearchAbandonedByAConfigChange()
	{
		using (MeasurementTests.Main main = new MeasurementTests.Main("CS902", "CS"))
		{
			DateTime[] ids = { DeviceTests.ResultAdd(DeviceTests.Result(100, 1)), DeviceTests.ResultAdd(DeviceTests.Result(200, 2)) };
			ChildCalibrate window = main.Child<ChildCalibrate>();
			window.Show();
			Fixture.Drop(window, ids);
			DataGridView grid = (DataGridView)window.Controls.Find("xDataGridView", true)[0];
			for (int i = 0; i < 2; i++)
			{
				grid["ColumnStandard", i].Value = "1";
				grid["ColumnFactor", i].Value = "1";
			}
			Click(window, "xButtonCalculate");
			Control stop = window.Controls.Find("xButtonStop", true)[0], apply = window.Controls.Find("xButtonApply", true)[0];
			Assert.True(stop.Visible);
			ConfigBase.OnChanged();
			Assert.True(Fixture.Until(() => !stop.Visible));
			Assert.False(apply.Visible);
		}
	}
}
