/*
 * Drives the results window, the report window and the custom filter form of a CS902 profile
 * through their private members. The first test brings up the main window offline, adds two
 * results, clicks a column header of the results grid and drops the results on the report window,
 * saving the statics it changes beforehand and restoring them in finally. The second stores two
 * samples whose ids differ only in one character and filters them with a text condition built as
 * the form builds it.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelbenor;
using Xunit;

public class DataBaseTests
{
	/// <summary>
	/// A click on a column header of the results grid leaves the results as they were listed, so
	/// the results dragged from it onto the report window are listed there.
	/// </summary>
	[Fact]
	public void HeaderClickOfTheResultsKeepsThemForTheReport()
	{
		// Offline mode, the language flag, the main window instance and both change flags are read
		// before any is changed.
		FieldInfo[] statics = { typeof(App).GetField("IsOfflineMode"), typeof(App).GetField("_isLng", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(FormMain).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(ConfigBase).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static), typeof(Profile).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static) };
		object[] values = statics.Select(field => field.GetValue(null)).ToArray();
		// Offline mode and the language flag are on before the profile is loaded and the window is
		// built.
		statics[0].SetValue(null, true);
		statics[1].SetValue(null, true);
		Fixture.LoadNewProfile("database", "CS902");
		Devices.Current.CreateProfile();
		DataBase.CheckProfile();
		Devices.Current.DataInit();
		FormMain main = new FormMain();
		try
		{
			main.Show();
			CS902.BLOB blob = CS902.BLOB.Create();
			blob.SampleWeight = 100;
			// Both channels get a small peak and a result of 0.01.
			for (int channel = 0; channel < 2; channel++)
			{
				blob.Channels[channel] = true;
				blob.Data[channel] = new double[] { 0, 0.5, 1, 0.5, 0 };
				blob.Factors[channel] = new Factor();
				blob.Results[channel] = 0.01;
			}
			// The same blob goes through the device's private ResultAdd twice, giving two ids.
			DateTime[] ids = Enumerable.Range(0, 2).Select(i => (DateTime)typeof(DeviceBase).GetMethod("ResultAdd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Devices.Current, new object[] { blob })).ToArray();
			// One turn of the message loop before the child windows are looked up.
			Application.DoEvents();
			ChildDataBase results = main.MdiChildren.OfType<ChildDataBase>().Single();
			results.Show();
			results.Size = new Size(900, 500);
			DataGrid grid = (DataGrid)typeof(ChildDataBase).GetField("dbGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(results);
			// Bounds of row 0, column 2; the point 5 pixels above it is asserted to be on the
			// column header.
			Rectangle cell = grid.GetCellBounds(0, 2);
			Assert.Equal(DataGrid.HitTestType.ColumnHeader, grid.HitTest(cell.X + 5, cell.Y - 5).Type);

			// OnMouseDown invoked directly stands for a click on that header, with no real mouse.
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y - 5, 0) });
			ChildReport report = main.MdiChildren.OfType<ChildReport>().Single();
			Fixture.Drop(report, ids);

			// The caption, the two results and the statistic.
			Assert.Equal(4, ((ListBox)typeof(ChildReport).GetField("listBoxItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(report)).Items.Count);
		}
		finally
		{
			// The window is disposed before the statics go back to their saved values.
			main.Dispose();
			for (int i = 0; i < statics.Length; i++) statics[i].SetValue(null, values[i]);
		}
	}

	/// <summary>
	/// A text condition of the custom filter is matched as written: "a*b" under Contain lists the
	/// result of that sample and not the one of "a-b".
	/// </summary>
	[Fact]
	public void CustomFilterMatchesAWildcardOfATextConditionAsWritten()
	{
		Fixture.LoadNewProfile("database", "CS902");
		Devices.Current.CreateProfile();
		DataBase.CheckProfile();
		Devices.Current.DataInit();
		foreach (string sample in new[] { "a*b", "a-b" })
		{
			CS902.BLOB blob = DeviceTests.Result(100);
			blob.SampleID = sample;
			DataBase.Add(blob.Serialize());
		}
		using (FormDataBaseFilter form = new FormDataBaseFilter())
		{
			// Reads a private field of the form by name.
			Func<string, object> field = name => typeof(FormDataBaseFilter).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			((ComboBox)field("comboBoxFields")).SelectedItem = Devices.Current.Results.Columns["sample"].Caption;
			((TextBox)field("textBoxString")).Text = "a*b";
			((RadioButton)field("radioButtonStringLike")).Checked = true;
			// The handlers run in the order a user clicks them: add the condition, then OK, which
			// leaves form.Filter set.
			foreach (string click in new[] { "huttonStringAdd_Click", "huttonOk_Click" })
				typeof(FormDataBaseFilter).GetMethod(click, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
			Devices.Current.Select(DateTime.MinValue, DateTime.MaxValue, form.Filter);
		}
		// Exactly one row, "a*b": the * matched as a plain character, so "a-b" is left out.
		Assert.Equal("a*b", Devices.Current.Results.DefaultView.Cast<DataRowView>().Single()["sample"]);
	}
}
