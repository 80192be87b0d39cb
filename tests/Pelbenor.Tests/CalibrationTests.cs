using System;
using System.IO;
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
}
