/*
 * Edits the heater's table of PID sets, one per temperature range, in a list beside a column of
 * number fields. The list is rebuilt from Items by Refill, and each row's Tag holds its range
 * object, which Update and Delete use to find the entry to replace or remove. New, Update and
 * Delete build a fresh list, and Store sorts it into Items and selects the affected range again,
 * which through SelectedIndexChanged fills the fields. The window's position, size and maximized
 * state are kept in the profile and restored on the next opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Edits the heater's PID table: one P, I and D set with their limits per setpoint range. The
	/// table is kept sorted the way HeaterPID.Get searches it.
	/// </summary>
	public class FormHeaterPID : XForm
	{
		/// <summary>
		/// The edited table; null or empty when no range is defined.
		/// </summary>
		public HeaterPID[] Items;

		/// <summary>
		/// For App.LngInit only, which creates each form once so that its texts are known before
		/// the language is switched.
		/// </summary>
		public FormHeaterPID() : this(null)
		{
		}

		public FormHeaterPID(HeaterPID[] items)
		{
			InitializeComponent();
			// The form is registered here and removed in FormClosing.
			Lng.ParentAdd(this, components);
			// When App.IsLng is false the constructor stops after registration, leaving Items null
			// and the list empty; the window placement below is also skipped.
			if (!App.IsLng) return;

			Icon = App.Icon;
			// A stored width of 0 means no size was saved yet, so the window is centred; otherwise
			// the last normal bounds saved by SizeChanged and LocationChanged are reused.
			if (Profile.Instance.FormHeaterPIDW == 0) StartPosition = FormStartPosition.CenterScreen;
			else
			{
				if (Profile.Instance.FormHeaterPIDM) WindowState = FormWindowState.Maximized;
				Location = new System.Drawing.Point(Profile.Instance.FormHeaterPIDX, Profile.Instance.FormHeaterPIDY);
				Size = new System.Drawing.Size(Profile.Instance.FormHeaterPIDW, Profile.Instance.FormHeaterPIDH);
			}

			// Edits build new arrays and new ranges, so the caller's array stays as it was until it
			// takes Items after OK.
			Items = items;
			Refill();
		}

		/// <summary>
		/// Fills the list from Items and selects nothing, so the fields show the next free range.
		/// </summary>
		private void Refill()
		{
			xListView.BeginUpdate();
			xListView.Items.Clear();
			if (Items != null)
				foreach (HeaterPID item in Items)
				{
					// A range with Tmin 20 and Tmax 100 shows as "20 - 100"; the second column
					// holds the range's own ToString.
					ListViewItem row = xListView.Items.Add(item.Tmin + " - " + item.Tmax);
					row.SubItems.Add(item.ToString());
					// The Tag keeps the range object itself; Update, Delete and Store match rows
					// to ranges through it.
					row.Tag = item;
				}
			xListView.SizeContent();
			xListView.EndUpdate();
			// After Clear no row is selected, so this resets the fields to a new HeaterPID and
			// turns Update and Delete off.
			Reselect();
		}

		/// <summary>
		/// Shows the selected range in the fields; without a selection they are cleared.
		/// </summary>
		private void Reselect()
		{
			HeaterPID pid = xListView.SelectedItems.Count == 0 ? new HeaterPID() : xListView.SelectedItems[0].Tag as HeaterPID;
			xTextBoxTmin.SetInt(pid.Tmin);
			xTextBoxTmax.SetInt(pid.Tmax);
			xTextBoxP.SetDouble(pid.P);
			xTextBoxPmin.SetDouble(pid.Pmin);
			xTextBoxPmax.SetDouble(pid.Pmax);
			xTextBoxI.SetDouble(pid.I);
			xTextBoxImin.SetDouble(pid.Imin);
			xTextBoxImax.SetDouble(pid.Imax);
			xTextBoxD.SetDouble(pid.D);
			xTextBoxDmin.SetDouble(pid.Dmin);
			xTextBoxDmax.SetDouble(pid.Dmax);
			xTextBoxThreshold.SetInt(pid.Threshold);
			// Update and Delete are enabled only with a selection, which lets their handlers read
			// SelectedItems[0] and Items without checking for null.
			huttonUpdate.Enabled = huttonDelete.Enabled = xListView.SelectedItems.Count > 0;
		}

		/// <summary>
		/// Reads the fields into a new range. The first field that does not hold a number gets the
		/// focus and null is returned.
		/// </summary>
		private HeaterPID ReadFields()
		{
			// Whole-number fields are checked before the decimals, so with both Tmax and P invalid
			// the focus goes to Tmax; nothing is built until every field passes.
			foreach (XTextBox box in new XTextBox[] { xTextBoxTmin, xTextBoxTmax, xTextBoxThreshold })
				if (!box.IsIntOk)
				{
					box.Focus();
					return null;
				}
			foreach (XTextBox box in new XTextBox[] { xTextBoxP, xTextBoxPmin, xTextBoxPmax, xTextBoxI, xTextBoxImin, xTextBoxImax, xTextBoxD, xTextBoxDmin, xTextBoxDmax })
				if (!box.IsDoubleOk)
				{
					box.Focus();
					return null;
				}

			HeaterPID pid = new HeaterPID();
			pid.Tmin = xTextBoxTmin.GetInt;
			pid.Tmax = xTextBoxTmax.GetInt;
			pid.P = xTextBoxP.GetDouble;
			pid.Pmin = xTextBoxPmin.GetDouble;
			pid.Pmax = xTextBoxPmax.GetDouble;
			pid.I = xTextBoxI.GetDouble;
			pid.Imin = xTextBoxImin.GetDouble;
			pid.Imax = xTextBoxImax.GetDouble;
			pid.D = xTextBoxD.GetDouble;
			pid.Dmin = xTextBoxDmin.GetDouble;
			pid.Dmax = xTextBoxDmax.GetDouble;
			pid.Threshold = xTextBoxThreshold.GetInt;
			return pid;
		}

		/// <summary>
		/// Stores the list sorted and selects the given range again.
		/// </summary>
		private void Store(List<HeaterPID> items, HeaterPID select)
		{
			// Items takes whatever HeaterPID.Sort returns for the list; Refill then shows the rows
			// in that order.
			Items = HeaterPID.Sort(items);
			xListView.BeginUpdate();
			Refill();
			// Tag is object, so == compares references: select must be one of the listed range
			// objects, and null, as after Delete, selects nothing and the fields stay cleared.
			// Setting Selected raises SelectedIndexChanged, which fills the fields from that
			// range.
			foreach (ListViewItem row in xListView.Items) if (row.Tag == select) row.Selected = true;
			xListView.EndUpdate();
		}

		private string FileFilter
		{
			get { return "PID (*.pid)|*.pid|" + Msg.App.AllFiles + " (*.*)|*.*"; }
		}

		#region Events

		private void FormHeaterPID_FormClosing(object sender, FormClosingEventArgs e)
		{
			Lng.ParentDelete(this);
		}

		private void FormHeaterPID_SizeChanged(object sender, EventArgs e)
		{
			// The restore size is stored only in the normal state; the maximized flag separately.
			if (WindowState == FormWindowState.Normal)
			{
				Profile.Instance.FormHeaterPIDW = Width;
				Profile.Instance.FormHeaterPIDH = Height;
			}
			// The maximized flag is stored in either state, so restoring the window from maximized
			// clears it.
			Profile.Instance.FormHeaterPIDM = WindowState == FormWindowState.Maximized;
			xListView.SizeContent();
		}

		private void FormHeaterPID_LocationChanged(object sender, EventArgs e)
		{
			// Moves while maximized or minimized are not stored, so the saved position stays the
			// one of the normal window.
			if (WindowState == FormWindowState.Normal)
			{
				Profile.Instance.FormHeaterPIDX = Left;
				Profile.Instance.FormHeaterPIDY = Top;
			}
		}

		private void hutton_HelpEvent(object sender, string id)
		{
			string s = Lngo.Txt(id);
			statusBar.Text = s;
			toolTip.SetToolTip(sender as Control, s);
		}

		private void xListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			Reselect();
		}

		private void huttonNew_Click(object sender, EventArgs e)
		{
			HeaterPID pid = ReadFields();
			if (pid == null) return;
			// Items may be null when the form was opened without a table, so a new list then
			// starts empty.
			List<HeaterPID> items = Items == null ? new List<HeaterPID>() : Items.ToList();
			items.Add(pid);
			Store(items, pid);
		}

		private void huttonUpdate_Click(object sender, EventArgs e)
		{
			HeaterPID pid = ReadFields();
			if (pid == null) return;
			List<HeaterPID> items = Items.ToList();
			// The slot is found with IndexOf on the selected row's Tag; the new object takes its
			// place, so the old range object is not changed.
			items[items.IndexOf(xListView.SelectedItems[0].Tag as HeaterPID)] = pid;
			Store(items, pid);
		}

		private void huttonDelete_Click(object sender, EventArgs e)
		{
			List<HeaterPID> items = Items.ToList();
			// Every selected row is removed, not only the first; Store with null then leaves
			// nothing selected.
			foreach (ListViewItem row in xListView.SelectedItems) items.Remove(row.Tag as HeaterPID);
			Store(items, null);
		}

		private void huttonImport_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.DefaultExt = "pid";
			dialog.Filter = FileFilter;
			dialog.InitialDirectory = App.PathLibrary;
			dialog.RestoreDirectory = true;
			// An import replaces the whole table; an unreadable file leaves it empty.
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				Items = (HeaterPID[])App.Deserialize(dialog.FileName, typeof(HeaterPID[]));
				Refill();
			}
		}

		private void huttonExport_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.DefaultExt = "pid";
			dialog.Filter = FileFilter;
			dialog.FileName = "heater";
			dialog.InitialDirectory = App.PathLibrary;
			dialog.RestoreDirectory = true;
			// A null table is written as an empty array, so the export still writes an array when
			// no range exists.
			if (dialog.ShowDialog() == DialogResult.OK) App.Serialize(dialog.FileName, Items ?? new HeaterPID[0]);
		}

		private void huttonOk_Click(object sender, EventArgs e)
		{
			// EditorHeaterPID reads Items once ShowDialog returns OK.
			DialogResult = DialogResult.OK;
		}

		private void huttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		#endregion

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private XListView xListView;
		private ColumnHeader columnHeaderRange;
		private ColumnHeader columnHeaderDescription;
		private TableLayoutPanel tableLayoutPanelFields;
		private Label labelTmin;
		private Label labelTmax;
		private Label labelP;
		private Label labelPmin;
		private Label labelPmax;
		private Label labelI;
		private Label labelImin;
		private Label labelImax;
		private Label labelD;
		private Label labelDmin;
		private Label labelDmax;
		private Label labelThreshold;
		private XTextBox xTextBoxTmin;
		private XTextBox xTextBoxTmax;
		private XTextBox xTextBoxP;
		private XTextBox xTextBoxPmin;
		private XTextBox xTextBoxPmax;
		private XTextBox xTextBoxI;
		private XTextBox xTextBoxImin;
		private XTextBox xTextBoxImax;
		private XTextBox xTextBoxD;
		private XTextBox xTextBoxDmin;
		private XTextBox xTextBoxDmax;
		private XTextBox xTextBoxThreshold;
		private FlowLayoutPanel panelButtons;
		private Hutton huttonNew;
		private Hutton huttonUpdate;
		private Hutton huttonDelete;
		private Hutton huttonImport;
		private Hutton huttonExport;
		private Hutton huttonOk;
		private Hutton huttonCancel;
		private StatusBar statusBar;
		private ToolTip toolTip;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Adds one caption and its field in the next row of the field table.
		/// </summary>
		private void AddField(Label label, string name, string text, XTextBox box, int row)
		{
			label.Anchor = AnchorStyles.Left;
			label.AutoSize = true;
			label.Name = "label" + name;
			label.Text = text;
			box.Name = "xTextBox" + name;
			box.TabIndex = row;
			// Every field is 80 pixels wide; the field table docks right and sizes itself around
			// them, leaving the rest of the window to the list.
			box.Width = 80;
			this.tableLayoutPanelFields.Controls.Add(label, 0, row);
			this.tableLayoutPanelFields.Controls.Add(box, 1, row);
		}

		/// <summary>
		/// Sets up one button of the bottom row.
		/// </summary>
		private void AddButton(Hutton button, string name, string text, EventHandler click)
		{
			button.Name = name;
			// The tab index is the count of buttons already added, so tab order follows the
			// AddButton calls: New is 0 and Cancel 6.
			button.TabIndex = this.panelButtons.Controls.Count;
			button.Text = text;
			button.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			button.Click += click;
			this.panelButtons.Controls.Add(button);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.xListView = new XListView();
			this.columnHeaderRange = new ColumnHeader();
			this.columnHeaderDescription = new ColumnHeader();
			this.tableLayoutPanelFields = new TableLayoutPanel();
			this.labelTmin = new Label();
			this.labelTmax = new Label();
			this.labelP = new Label();
			this.labelPmin = new Label();
			this.labelPmax = new Label();
			this.labelI = new Label();
			this.labelImin = new Label();
			this.labelImax = new Label();
			this.labelD = new Label();
			this.labelDmin = new Label();
			this.labelDmax = new Label();
			this.labelThreshold = new Label();
			this.xTextBoxTmin = new XTextBox();
			this.xTextBoxTmax = new XTextBox();
			this.xTextBoxP = new XTextBox();
			this.xTextBoxPmin = new XTextBox();
			this.xTextBoxPmax = new XTextBox();
			this.xTextBoxI = new XTextBox();
			this.xTextBoxImin = new XTextBox();
			this.xTextBoxImax = new XTextBox();
			this.xTextBoxD = new XTextBox();
			this.xTextBoxDmin = new XTextBox();
			this.xTextBoxDmax = new XTextBox();
			this.xTextBoxThreshold = new XTextBox();
			this.panelButtons = new FlowLayoutPanel();
			this.huttonNew = new Hutton();
			this.huttonUpdate = new Hutton();
			this.huttonDelete = new Hutton();
			this.huttonImport = new Hutton();
			this.huttonExport = new Hutton();
			this.huttonOk = new Hutton();
			this.huttonCancel = new Hutton();
			this.statusBar = new StatusBar();
			this.toolTip = new ToolTip(this.components);
			this.tableLayoutPanelFields.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// xListView
			// 
			this.xListView.Columns.AddRange(new ColumnHeader[] { this.columnHeaderRange, this.columnHeaderDescription });
			this.xListView.Dock = DockStyle.Fill;
			this.xListView.Name = "xListView";
			this.xListView.TabIndex = 0;
			this.xListView.SelectedIndexChanged += new EventHandler(this.xListView_SelectedIndexChanged);
			// 
			// columnHeaderRange
			// 
			this.columnHeaderRange.Tag = "Range";
			this.columnHeaderRange.Text = "°C";
			// 
			// columnHeaderDescription
			// 
			this.columnHeaderDescription.Tag = "Description";
			this.columnHeaderDescription.Text = "PID";
			// 
			// tableLayoutPanelFields
			// 
			this.tableLayoutPanelFields.AutoSize = true;
			this.tableLayoutPanelFields.ColumnCount = 2;
			this.tableLayoutPanelFields.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelFields.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelFields.Dock = DockStyle.Right;
			this.tableLayoutPanelFields.Name = "tableLayoutPanelFields";
			this.tableLayoutPanelFields.RowCount = 12;
			this.tableLayoutPanelFields.TabIndex = 1;
			this.AddField(this.labelTmin, "Tmin", "T min", this.xTextBoxTmin, 0);
			this.AddField(this.labelTmax, "Tmax", "T max", this.xTextBoxTmax, 1);
			this.AddField(this.labelP, "P", "P", this.xTextBoxP, 2);
			this.AddField(this.labelPmin, "Pmin", "P min", this.xTextBoxPmin, 3);
			this.AddField(this.labelPmax, "Pmax", "P max", this.xTextBoxPmax, 4);
			this.AddField(this.labelI, "I", "I", this.xTextBoxI, 5);
			this.AddField(this.labelImin, "Imin", "I min", this.xTextBoxImin, 6);
			this.AddField(this.labelImax, "Imax", "I max", this.xTextBoxImax, 7);
			this.AddField(this.labelD, "D", "D", this.xTextBoxD, 8);
			this.AddField(this.labelDmin, "Dmin", "D min", this.xTextBoxDmin, 9);
			this.AddField(this.labelDmax, "Dmax", "D max", this.xTextBoxDmax, 10);
			this.AddField(this.labelThreshold, "Threshold", "Threshold ±°C", this.xTextBoxThreshold, 11);
			// 
			// panelButtons
			// 
			this.panelButtons.AutoSize = true;
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.TabIndex = 2;
			this.AddButton(this.huttonNew, "huttonNew", "New", new EventHandler(this.huttonNew_Click));
			this.AddButton(this.huttonUpdate, "huttonUpdate", "Update", new EventHandler(this.huttonUpdate_Click));
			this.AddButton(this.huttonDelete, "huttonDelete", "Delete", new EventHandler(this.huttonDelete_Click));
			this.AddButton(this.huttonImport, "huttonImport", "Import ...", new EventHandler(this.huttonImport_Click));
			this.AddButton(this.huttonExport, "huttonExport", "Export ...", new EventHandler(this.huttonExport_Click));
			this.AddButton(this.huttonOk, "huttonOk", "OK", new EventHandler(this.huttonOk_Click));
			this.AddButton(this.huttonCancel, "huttonCancel", "Cancel", new EventHandler(this.huttonCancel_Click));
			// 
			// statusBar
			// 
			this.statusBar.Name = "statusBar";
			// 
			// toolTip
			// 
			this.toolTip.Tag = "ToolTip";
			// 
			// FormHeaterPID
			// 
			this.CancelButton = this.huttonCancel;
			this.ClientSize = new System.Drawing.Size(640, 360);
			this.Controls.Add(this.xListView);
			this.Controls.Add(this.tableLayoutPanelFields);
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.statusBar);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 300);
			// The help keys of the buttons are filed under FormHeaterConfig in Txt, so the form
			// keeps that name.
			this.Name = "FormHeaterConfig";
			this.Text = "Heater PID";
			this.FormClosing += new FormClosingEventHandler(this.FormHeaterPID_FormClosing);
			this.LocationChanged += new EventHandler(this.FormHeaterPID_LocationChanged);
			this.SizeChanged += new EventHandler(this.FormHeaterPID_SizeChanged);
			this.tableLayoutPanelFields.ResumeLayout(false);
			this.tableLayoutPanelFields.PerformLayout();
			this.panelButtons.ResumeLayout(false);
			this.panelButtons.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
