using System;
using System.Reflection;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

public class CalibrationTests
{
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
				Action<string> click = name => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window.Controls.Find(name, true)[0], new object[] { EventArgs.Empty });
				Fixture.Drop(window, ids);
				click("huttonCalculate");
				Control apply = window.Controls.Find("huttonApply", true)[0];
				Assert.True(Fixture.Until(() => apply.Enabled));
				click("huttonApply");

				Assert.InRange(Devices.Current.GetConfig().Factors[0].Linearity, 1.9, 2.1);
				Assert.InRange(ratio(), 0.99, 1.01);
			}
		}
		finally
		{
			App.UserLevel = level;
		}
	}
}
