/*
 * Tests profile creation, the window layouts, the profile manager, backups and the standards
 * editor by driving the program's own forms through reflection on their private fields and click
 * handlers. Each test runs inside a Kept, which snapshots the statics the program changes and
 * writes them back on Dispose. CreateProfile makes a profile with a unique name through the
 * new-profile dialog, and each test deletes that profile's folder in its finally block, so a
 * failed assertion still leaves no profile behind.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Pelbenor;
using Xunit;

public class ProfileTests
{
	/// <summary>
	/// Binding flags for reaching the forms' private instance fields and event handlers.
	/// </summary>
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	/// <summary>
	/// Keeps the statics these tests change (profile, device, main window, language flag, layout
	/// slot, the events the windows subscribe to) and puts them back on Dispose.
	/// </summary>
	sealed class Kept : IDisposable
	{
		/// <summary>
		/// The constructor sets _fields[3] by index, so the order of this array must not change.
		/// </summary>
		static readonly FieldInfo[] _fields = { typeof(Profile).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(Devices).GetField("Current"), typeof(App).GetField("IsOfflineMode"), typeof(App).GetField("_isLng", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(FormMain).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static), typeof(Pelbenor.Layout).GetField("_current", BindingFlags.NonPublic | BindingFlags.Static),
			typeof(ConfigBase).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static), typeof(Profile).GetField("Changed", BindingFlags.NonPublic | BindingFlags.Static) };
		/// <summary>
		/// This initializer runs before the constructor body, so the offline and language flags are
		/// captured before they are changed, and Dispose puts back the state from before the test.
		/// </summary>
		readonly object[] _values = _fields.Select(field => field.GetValue(null)).ToArray();

		public Kept()
		{
			App.IsOfflineMode = true;
			// Index 3 is the language flag, _isLng.
			_fields[3].SetValue(null, true);
		}

		public void Dispose()
		{
			// Every saved value is written back, including nulls, so a main window or profile
			// created by a test does not carry over into the next test.
			for (int i = 0; i < _fields.Length; i++) _fields[i].SetValue(null, _values[i]);
		}
	}

	/// <summary>A profile made as the new-profile dialog makes it, for the family's model.</summary>
	static string CreateProfile(string family, string model)
	{
		// Format "N" gives 32 hex digits with no hyphens, so the name cannot clash with an
		// existing profile.
		string name = "profile-test-" + Guid.NewGuid().ToString("N");
		using (FormProfileNew form = new FormProfileNew())
		{
			((TextBox)typeof(FormProfileNew).GetField("xTextBoxName", Private).GetValue(form)).Text = name;
			((ComboBox)typeof(FormProfileNew).GetField("xComboBoxDevice", Private).GetValue(form)).SelectedItem = family;
			((ComboBox)typeof(FormProfileNew).GetField("xComboBoxType", Private).GetValue(form)).SelectedItem = model;
			// The OK handler is called directly with a null sender, which creates the profile
			// without showing the dialog.
			typeof(FormProfileNew).GetMethod("xButtonOk_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
		}
		return name;
	}

	[Fact]
	public void ProfileCreatedForAModelLoadsAgainWithItsDevice()
	{
		using (new Kept())
		{
			string name = CreateProfile("CS800", "CS802");
			try
			{
				// Selecting a different model before loading means the assertions below pass only
				// if Load switches the device back to the profile's CS802.
				Devices.SelectDevice("CS902");
				Assert.True(Profile.Load(name));
				Assert.Equal("CS802", Devices.Current.GetName);
				Assert.Equal("CS", Profile.Instance.Channels.Channels);
			}
			finally
			{
				Directory.Delete(Path.Combine(App.PathProfiles, name), true);
			}
		}
	}

	[Fact]
	public void ExportedLayoutRestoresThePlacesAndShortFilesAndClosingLeaveTheOtherSlots()
	{
		using (new Kept())
		{
			string name = CreateProfile("CS900", "CS902");
			string file = Path.Combine(Path.GetTempPath(), name + ".layout");
			try
			{
				Assert.True(Profile.Load(name));
				// The database and the device data are set up before FormMain is constructed.
				DataBase.CheckProfile();
				Devices.Current.DataInit();
				using (FormMain main = new FormMain())
				{
					main.Show();
					FormChild analysis = main.MdiChildren.OfType<ChildAnalysis>().Single();
					// Changing Current moves the windows to that slot's positions, as the slot
					// switch further down shows, so every export and import here works on slot 0.
					Pelbenor.Layout.Current = 0;
					analysis.Location = new Point(10, 20);
					Pelbenor.Layout.Export(file);
					analysis.Location = new Point(300, 200);
					Pelbenor.Layout.Import(file);
					Assert.Equal(new Point(10, 20), analysis.Location);

					// A file with one slot of one window: the other nine slots stay as they were.
					Pelbenor.Layout.Current = 1;
					// Slot 1 gets (30, 40) and slot 0 keeps (10, 20) when Current goes back to 0.
					analysis.Location = new Point(30, 40);
					Pelbenor.Layout.Current = 0;
					Pelbenor.Layout.LayoutExport.Window window = new Pelbenor.Layout.LayoutExport.Window { Name = analysis.Name,
						Layouts = new[] { new Pelbenor.Layout.LayoutExport.Window.Layout { Left = 5, Top = 6, Width = 600, Height = 400, Visible = true } } };
					// The file holds one window with one layout entry. Importing it sets slot 0 to
					// (5, 6), and switching to slot 1 must still give (30, 40).
					App.Serialize(file, new Pelbenor.Layout.LayoutExport { Windows = new[] { window } });
					Pelbenor.Layout.Import(file);
					Assert.Equal(new Point(5, 6), analysis.Location);
					Pelbenor.Layout.Current = 1;
					Assert.Equal(new Point(30, 40), analysis.Location);

					// Closing the main window hides its windows; the layouts keep them shown.
					main.Close();
					// Slot 0 of the analysis window's stored layout must still be marked visible
					// after the main window has closed.
					Assert.True(Profile.Instance.LayoutData.Single(w => w.Name == analysis.Name).Layouts[0].V);
				}
			}
			finally
			{
				File.Delete(file);
				Directory.Delete(Path.Combine(App.PathProfiles, name), true);
			}
		}
	}

	[Fact]
	public void RefreshAfterTheLastProfileFolderIsGoneLeavesNothingToSelect()
	{
		using (new Kept())
		{
			// The real profiles folder is moved aside, so the new profile is the only one the
			// manager lists.
			string kept = App.PathProfiles + "-kept";
			Directory.Move(App.PathProfiles, kept);
			try
			{
				Directory.CreateDirectory(App.PathProfiles);
				string name = CreateProfile("CS900", "CS902");
				using (FormProfileManager manager = new FormProfileManager())
				{
					manager.Show();
					MenuItem current = (MenuItem)typeof(FormProfileManager).GetField("menuItemCurrent", Private).GetValue(manager);
					Assert.True(current.Enabled);
					// The folder is deleted by hand, as the Browse menu allows, and the list refreshed.
					Directory.Delete(Path.Combine(App.PathProfiles, name), true);
					// After the refresh, the deleted profile's folder is gone, so both the
					// current-profile menu item and the select button must be disabled.
					typeof(FormProfileManager).GetMethod("menuItemRefresh_Click", Private).Invoke(manager, new object[] { null, EventArgs.Empty });
					Assert.False(current.Enabled);
					Assert.False(((Control)typeof(FormProfileManager).GetField("huttonSelect", Private).GetValue(manager)).Enabled);
				}
			}
			finally
			{
				// The test folder is deleted first, because Directory.Move fails when the
				// destination already exists.
				Directory.Delete(App.PathProfiles, true);
				Directory.Move(kept, App.PathProfiles);
			}
		}
	}

	[Fact]
	public void BackupZipHoldsTheProfilesFilesAndResultsUnderItsName()
	{
		using (new Kept())
		{
			string name = CreateProfile("CS900", "CS902");
			Assert.True(Profile.Load(name));
			DataBase.CheckProfile();
			// Storing one result creates the results file that the archive must contain.
			DataBase.Add(new byte[] { 1, 2, 3 });
			try
			{
				using (FormProfileManager manager = new FormProfileManager())
				{
					// The save dialog is accepted as it opens: the archive goes to the temporary folder.
					using (Timer accept = new Timer { Interval = 200 })
					{
						// menuItemBackup_Click blocks in the modal save dialog, so the timer is
						// started before the handler is invoked. Its ticks run on the dialog's
						// message loop, where it clicks the last open form that has an accept
						// button and then stops.
						accept.Tick += (s, e) =>
						{
							Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.AcceptButton != null);
							if (dialog == null) return;
							accept.Stop();
							dialog.AcceptButton.PerformClick();
						};
						accept.Start();
						typeof(FormProfileManager).GetMethod("menuItemBackup_Click", Private).Invoke(manager, new object[] { null, EventArgs.Empty });
					}
				}
				// The archive name begins with the profile name followed by a space, and Single
				// requires exactly one match in the temporary folder.
				string zip = Directory.GetFiles(Path.GetTempPath(), name + " *").Single();
				using (ZipFile archive = new ZipFile(zip))
				{
					string[] entries = archive.Cast<ZipEntry>().Select(entry => entry.Name).ToArray();
					Assert.Contains(name + "/profile.xml", entries);
					Assert.Contains(name + "/config.xml", entries);
					Assert.Contains(name + "/results/" + DateTime.Now.ToString("yyyyMMdd") + ".dat", entries);
				}
				File.Delete(zip);
			}
			finally
			{
				Directory.Delete(Path.Combine(App.PathProfiles, name), true);
			}
		}
	}

	[Fact]
	public void StandardsSavedWithOkAreReadBackWithTheirElements()
	{
		using (new Kept())
		{
			Directory.CreateDirectory(App.PathStandards);
			// Existing standard files are read into memory and deleted so the library starts
			// empty. The finally block writes them back.
			string[] kept = Directory.GetFiles(App.PathStandards, "*.xml");
			byte[][] keptData = kept.Select(File.ReadAllBytes).ToArray();
			foreach (string file in kept) File.Delete(file);
			string id = "test-" + Guid.NewGuid().ToString("N");
			string path = Path.Combine(App.PathStandards, id + ".xml");
			Func<FormStandards, string, DataGridView> grid = (form, name) => (DataGridView)typeof(FormStandards).GetField(name, Private).GetValue(form);
			// Selects the cell and lets the grid process that, starts editing, sets the text and
			// commits it. EndEdit must succeed for the value to count.
			Action<DataGridView, int, int, string> type = (view, column, row, text) =>
			{
				view.Focus();
				view.CurrentCell = view[column, row];
				Application.DoEvents();
				view.BeginEdit(true);
				view.EditingControl.Text = text;
				Assert.True(view.EndEdit());
				Application.DoEvents();
			};
			Action<FormStandards> ok = form =>
			{
				typeof(FormStandards).GetMethod("xButtonOk_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
				Assert.Equal(DialogResult.OK, form.DialogResult);
			};
			try
			{
				// The first standard of an empty library and its element, with a unit chosen, typed on
				// the grids' new-row lines; an element line entered and left untouched, and one escaped
				// once editing began in it, add nothing.
				using (FormStandards form = new FormStandards())
				{
					form.Show();
					DataGridView standards = grid(form, "xDataGridViewStandard"), elements = grid(form, "xDataGridViewElement");
					Assert.False(elements.Visible);
					// Typing an id on the standards grid's new row creates the standard. The
					// elements grid is hidden until a standard exists.
					type(standards, 0, standards.NewRowIndex, id);
					type(elements, 1, elements.NewRowIndex, "%");
					type(elements, 2, 0, "0.25");
					// Entering the new row and leaving it, and pressing Escape after editing
					// begins, must not add a row. The call to Single below checks this.
					elements.CurrentCell = elements[2, elements.NewRowIndex];
					Application.DoEvents();
					elements.CurrentCell = elements[0, elements.NewRowIndex];
					elements.BeginEdit(true);
					// ProcessDialogKey is protected, so Escape is delivered to the grid through
					// reflection.
					typeof(Control).GetMethod("ProcessDialogKey", Private).Invoke(elements, new object[] { Keys.Escape });
					Application.DoEvents();
					ok(form);
				}
				Standard.Element element = Standard.Deserialize(File.ReadAllBytes(path)).Elements.Single();
				Assert.Equal("%", element.Unit);
				Assert.Equal(0.25, element.Standard);

				// Read back, its description changed and its element deleted.
				using (FormStandards form = new FormStandards())
				{
					form.Show();
					((BindingList<Standard>)typeof(FormStandards).GetField("_standards", Private).GetValue(form)).Single(s => s.Id == id).Description = "Iron";
					DataGridView elements = grid(form, "xDataGridViewElement");
					Assert.Equal("%", elements[1, 0].Value);
					elements.Focus();
					elements.CurrentCell = elements[2, 0];
					// A Delete key press on a cell removes that element's row, leaving the
					// standard with no elements.
					typeof(Control).GetMethod("OnKeyDown", Private).Invoke(elements, new object[] { new KeyEventArgs(Keys.Delete) });
					ok(form);
				}
				Standard standard = Standard.Deserialize(File.ReadAllBytes(path));
				Assert.Equal("Iron", standard.Description);
				Assert.Empty(standard.Elements);
			}
			finally
			{
				File.Delete(path);
				// Puts the library's original files back after the test's own file is deleted.
				for (int i = 0; i < kept.Length; i++) File.WriteAllBytes(kept[i], keptData[i]);
			}
		}
	}
}
