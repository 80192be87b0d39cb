using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Sample queue of the autoloader. While Run is on, the first sample is analysed as soon as no
	/// analysis runs, moved into the furnace by the autoloader when the profile has one, and it
	/// leaves the queue when its analysis ends without a stop. A stop suspends the queue. With "furnace off" set, the
	/// furnace is switched off after the last sample, and a loader that hangs during an
	/// unattended run switches it off too (the models' loader waits).
	/// </summary>
	public class ChildLoader : FormChild
	{
		public static ChildLoader Instance = null;

		/// <summary>
		/// The "furnace off" option of the queue.
		/// </summary>
		public static bool IsFurnaceOff = false;

		/// <summary>
		/// Locks the queue, for instance while a furnace without loader is in use.
		/// </summary>
		public static bool Disable
		{
			set
			{
				Instance._disabled = value;
				if (value) Instance.Suspend();
				Instance.Redraw();
			}
		}

		private FormState _state = new FormState();
		private bool _surface;
		private bool _disabled = false;
		/// <summary>
		/// The row whose analysis runs now.
		/// </summary>
		private DataGridViewRow _current = null;

		public ChildLoader(bool surface)
		{
			InitializeComponent();
			_surface = surface;
			columnSurface.Visible = xTextBoxSurface.Visible = labelSurface.Visible = surface;
			xTextBoxPos.SetInt(1);
			xTextBoxWeight.SetDouble();
			xTextBoxSurface.SetDouble();

			Lng.ParentAdd(this, components);
			if (!App.IsLng) return;

			Instance = this;
			ToolbarIcon = Res.GetIcon("Childs.Loader.ico");
			Pelbenor.Layout.RegisterWindow(this);
			_state = Profile.Instance.ChildLoaderState;
			columnPos.HeaderText = Lngo.Txt("ChildLoader.ColumnNames.Pos");
			columnId.HeaderText = Lngo.Txt("ChildLoader.ColumnNames.Id");
			columnSurface.HeaderText = Lngo.Txt("ChildLoader.ColumnNames.Surface");
			columnWeight.HeaderText = Lngo.Txt("ChildLoader.ColumnNames.Weight");
			if (_state.Columns != null)
				for (int i = 0; i < _state.Columns.Length && i < dataGridView.Columns.Count; i++)
					dataGridView.Columns[i].Width = _state.Columns[i];
			Redraw();
		}

		/// <summary>
		/// Stops taking further samples; the one being analysed goes on. Safe from any thread.
		/// </summary>
		public void Suspend()
		{
			if (InvokeRequired) BeginInvoke(new MethodInvoker(Suspend));
			else
			{
				checkBoxRun.Checked = false;
				Redraw();
			}
		}

		private void Redraw()
		{
			checkBoxRun.Enabled = !_disabled && (checkBoxRun.Checked || dataGridView.Rows.Count > 0);
			huttonAdd.Enabled = huttonImport.Enabled = !_disabled;
			huttonDelete.Enabled = !_disabled && dataGridView.SelectedRows.Count > 0;
			timer.Enabled = checkBoxRun.Checked || _current != null;
		}

		/// <summary>
		/// Checks the value the analysis will take against the device's minimum, as the analysis
		/// window does: the surface on surface models showing results per surface, else the weight.
		/// </summary>
		private bool IsValid(double weight, double surface)
		{
			if (_surface && Units.IsUnitXSurface) return !double.IsNaN(surface) && surface >= ((Common.ISurfaceSpecial)Devices.Current.GetConfig()).MinimumSurface;
			return !double.IsNaN(weight) && weight >= Devices.Current.GetConfig().BalanceMinimumWeight;
		}

		private void ShowWeightError()
		{
			MessageBox.Show(Lngo.Txt("ChildLoader.Message.Weight.Text"), Lngo.Txt("ChildLoader.Message.Weight.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void AddRow(int pos, string id, double surface, double weight)
		{
			dataGridView.Rows.Add(pos, id, surface, weight);
			xTextBoxPos.SetInt(pos + 1);
		}

		/// <summary>
		/// Starts the first sample of the queue; surface models take the surface when results are
		/// shown per surface. Without an autoloader in the profile the samples are only analysed
		/// one after the other.
		/// </summary>
		private void StartNext()
		{
			_current = dataGridView.Rows[0];
			double weight = (double)_current.Cells[columnWeight.Index].Value;
			if (_surface && Units.IsUnitXSurface) weight = (double)_current.Cells[columnSurface.Index].Value;
			Devices.Current.UseLoader = Profile.Instance.AutoLoader;
			Analysis.Start((string)_current.Cells[columnId.Index].Value, weight);
		}

		#region Events

		/// <summary>
		/// Follows the analysis: a finished sample leaves the queue unless it was stopped, then the
		/// next one starts. An empty queue ends the run and, if chosen, switches the furnace off.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			if (Analysis.IsRunning) return;
			if (_current != null)
			{
				if (!Analysis.IsStop) dataGridView.Rows.Remove(_current);
				_current = null;
				if (checkBoxRun.Checked && dataGridView.Rows.Count == 0)
				{
					checkBoxRun.Checked = false;
					if (IsFurnaceOff) Devices.Current.LoaderFurnaceOff(false);
				}
			}
			if (checkBoxRun.Checked && dataGridView.Rows.Count > 0) StartNext();
			Redraw();
		}

		private void checkBoxRun_CheckedChanged(object sender, EventArgs e)
		{
			Redraw();
		}

		private void checkBoxFurnaceOff_CheckedChanged(object sender, EventArgs e)
		{
			IsFurnaceOff = checkBoxFurnaceOff.Checked;
		}

		private void hutton_HelpEvent(object sender, string id)
		{
			string s = Lngo.Txt(id);
			FormMain.Status = s;
			toolTip.SetToolTip(sender as Control, s);
		}

		private void huttonAdd_Click(object sender, EventArgs e)
		{
			if (!xTextBoxPos.IsIntOk)
			{
				xTextBoxPos.Focus();
				return;
			}
			double weight = xTextBoxWeight.IsDoubleOk ? xTextBoxWeight.GetDouble : double.NaN;
			double surface = xTextBoxSurface.IsDoubleOk ? xTextBoxSurface.GetDouble : double.NaN;
			if (!IsValid(weight, surface))
			{
				ShowWeightError();
				return;
			}
			AddRow(xTextBoxPos.GetInt, xTextBoxId.Text, surface, weight);
			xTextBoxWeight.SetDouble();
			xTextBoxId.Focus();
			Redraw();
		}

		private void huttonDelete_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(string.Format(Lngo.Txt("ChildLoader.Message.Delete.Text"), dataGridView.SelectedRows.Count), Lngo.Txt("ChildLoader.Message.Delete.Caption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				return;
			// The sample being analysed stays until its analysis ends.
			foreach (DataGridViewRow row in dataGridView.SelectedRows)
				if (row != _current) dataGridView.Rows.Remove(row);
			Redraw();
		}

		/// <summary>
		/// Reads a text file with one sample per line, its fields separated by ';' or a tab in the
		/// order of the columns: position, id, surface (surface models only) and weight.
		/// </summary>
		private void huttonImport_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "CSV (*.csv;*.txt)|*.csv;*.txt|" + Msg.App.AllFiles + " (*.*)|*.*";
			dialog.InitialDirectory = Profile.Instance.FullPath;
			dialog.RestoreDirectory = true;
			if (dialog.ShowDialog() != DialogResult.OK) return;
			if (dataGridView.Rows.Count > 0 &&
				MessageBox.Show(Lngo.Txt("ChildLoader.Message.Import.Text"), Lngo.Txt("ChildLoader.Message.Import.Caption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				return;

			List<object[]> rows = new List<object[]>();
			try
			{
				foreach (string line in File.ReadAllLines(dialog.FileName))
				{
					if (line.Trim().Length == 0) continue;
					string[] parts = line.Split(';', '\t');
					double surface = _surface ? Extension.Double(parts[2]) : double.NaN;
					double weight = Extension.Double(parts[_surface ? 3 : 2]);
					if (!IsValid(weight, surface))
					{
						ShowWeightError();
						return;
					}
					rows.Add(new object[] { int.Parse(parts[0].Trim()), parts[1].Trim(), surface, weight });
				}
			}
			catch (Exception ex)
			{
				App.DumpError(ex, "ChildLoader.Import " + dialog.FileName);
				return;
			}

			for (int i = dataGridView.Rows.Count - 1; i >= 0; i--)
				if (dataGridView.Rows[i] != _current) dataGridView.Rows.RemoveAt(i);
			foreach (object[] row in rows) AddRow((int)row[0], (string)row[1], (double)row[2], (double)row[3]);
			Redraw();
		}

		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			Redraw();
		}

		/// <summary>
		/// Column widths are taken on every show and hide, so the profile keeps the latest ones.
		/// </summary>
		private void ChildLoader_VisibleChanged(object sender, EventArgs e)
		{
			_state.Columns = new int[dataGridView.Columns.Count];
			for (int i = 0; i < _state.Columns.Length; i++) _state.Columns[i] = dataGridView.Columns[i].Width;
		}

		#endregion

		[System.Xml.Serialization.XmlType("ChildLoaderState")]
		public class FormState
		{
			public int[] Columns = null;
		}

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private DataGridView dataGridView;
		private DataGridViewTextBoxColumn columnPos;
		private DataGridViewTextBoxColumn columnId;
		private DataGridViewTextBoxColumn columnSurface;
		private DataGridViewTextBoxColumn columnWeight;
		private TableLayoutPanel tableLayoutPanel;
		private Label labelPos;
		private Label labelId;
		private Label labelSurface;
		private Label labelWeight;
		private XTextBox xTextBoxPos;
		private XTextBox xTextBoxId;
		private XTextBox xTextBoxSurface;
		private XTextBox xTextBoxWeight;
		private FlowLayoutPanel panelButtons;
		private Hutton huttonAdd;
		private Hutton huttonDelete;
		private Hutton huttonImport;
		private CheckBox checkBoxRun;
		private CheckBox checkBoxFurnaceOff;
		private Timer timer;
		private ToolTip toolTip;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void SetupField(Label label, string name, string text, XTextBox box, int column)
		{
			label.AutoSize = true;
			label.Name = "label" + name;
			label.Text = text;
			box.Dock = DockStyle.Fill;
			box.Name = "xTextBox" + name;
			box.TabIndex = column + 1;
			this.tableLayoutPanel.Controls.Add(label, column, 0);
			this.tableLayoutPanel.Controls.Add(box, column, 1);
		}

		private void SetupButton(Hutton button, string name, string text, EventHandler click)
		{
			button.Name = name;
			button.TabIndex = this.panelButtons.Controls.Count;
			button.Text = text;
			button.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			button.Click += click;
			this.panelButtons.Controls.Add(button);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.dataGridView = new DataGridView();
			this.columnPos = new DataGridViewTextBoxColumn();
			this.columnId = new DataGridViewTextBoxColumn();
			this.columnSurface = new DataGridViewTextBoxColumn();
			this.columnWeight = new DataGridViewTextBoxColumn();
			this.tableLayoutPanel = new TableLayoutPanel();
			this.labelPos = new Label();
			this.labelId = new Label();
			this.labelSurface = new Label();
			this.labelWeight = new Label();
			this.xTextBoxPos = new XTextBox();
			this.xTextBoxId = new XTextBox();
			this.xTextBoxSurface = new XTextBox();
			this.xTextBoxWeight = new XTextBox();
			this.panelButtons = new FlowLayoutPanel();
			this.huttonAdd = new Hutton();
			this.huttonDelete = new Hutton();
			this.huttonImport = new Hutton();
			this.checkBoxRun = new CheckBox();
			this.checkBoxFurnaceOff = new CheckBox();
			this.timer = new Timer(this.components);
			this.toolTip = new ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.tableLayoutPanel.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = SystemColors.Window;
			this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { this.columnPos, this.columnId, this.columnSurface, this.columnWeight });
			this.dataGridView.Dock = DockStyle.Fill;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.TabIndex = 0;
			this.dataGridView.SelectionChanged += new EventHandler(this.dataGridView_SelectionChanged);
			// 
			// columnPos
			// 
			this.columnPos.HeaderText = "Position";
			this.columnPos.Name = "columnPos";
			this.columnPos.ValueType = typeof(int);
			// 
			// columnId
			// 
			this.columnId.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.columnId.HeaderText = "ID";
			this.columnId.Name = "columnId";
			// 
			// columnSurface
			// 
			this.columnSurface.HeaderText = "Surface";
			this.columnSurface.Name = "columnSurface";
			this.columnSurface.ValueType = typeof(double);
			// 
			// columnWeight
			// 
			this.columnWeight.HeaderText = "Weight";
			this.columnWeight.Name = "columnWeight";
			this.columnWeight.ValueType = typeof(double);
			// 
			// tableLayoutPanel: one caption above each field
			// 
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.ColumnCount = 4;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
			this.tableLayoutPanel.Dock = DockStyle.Bottom;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 2;
			this.tableLayoutPanel.TabIndex = 1;
			this.SetupField(this.labelPos, "Pos", "Position", this.xTextBoxPos, 0);
			this.SetupField(this.labelId, "Id", "ID", this.xTextBoxId, 1);
			this.SetupField(this.labelSurface, "Surface", "Surface", this.xTextBoxSurface, 2);
			this.SetupField(this.labelWeight, "Weight", "Weight", this.xTextBoxWeight, 3);
			// 
			// panelButtons
			// 
			this.panelButtons.AutoSize = true;
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.TabIndex = 2;
			this.SetupButton(this.huttonAdd, "huttonAdd", "Add", new EventHandler(this.huttonAdd_Click));
			this.SetupButton(this.huttonDelete, "huttonDelete", "Delete", new EventHandler(this.huttonDelete_Click));
			this.SetupButton(this.huttonImport, "huttonImport", "Import ...", new EventHandler(this.huttonImport_Click));
			// 
			// checkBoxRun
			// 
			this.checkBoxRun.Appearance = Appearance.Button;
			this.checkBoxRun.Name = "checkBoxRun";
			this.checkBoxRun.Size = new Size(72, 24);
			this.checkBoxRun.Text = "Run";
			this.checkBoxRun.TextAlign = ContentAlignment.MiddleCenter;
			this.checkBoxRun.CheckedChanged += new EventHandler(this.checkBoxRun_CheckedChanged);
			this.panelButtons.Controls.Add(this.checkBoxRun);
			// 
			// checkBoxFurnaceOff
			// 
			this.checkBoxFurnaceOff.AutoSize = true;
			this.checkBoxFurnaceOff.Name = "checkBoxFurnaceOff";
			this.checkBoxFurnaceOff.Text = "Furnace off";
			this.checkBoxFurnaceOff.CheckedChanged += new EventHandler(this.checkBoxFurnaceOff_CheckedChanged);
			this.panelButtons.Controls.Add(this.checkBoxFurnaceOff);
			// 
			// timer
			// 
			this.timer.Interval = 500;
			this.timer.Tick += new EventHandler(this.timer_Tick);
			// 
			// toolTip
			// 
			this.toolTip.Tag = "ToolTip";
			// 
			// ChildLoader
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(400, 300);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.tableLayoutPanel);
			this.Controls.Add(this.panelButtons);
			this.Name = "ChildLoader";
			((Form)this).Text = "Loader";
			this.VisibleChanged += new EventHandler(this.ChildLoader_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.panelButtons.ResumeLayout(false);
			this.panelButtons.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}

	public abstract partial class DeviceBase
	{
		/// <summary>
		/// Set by ChildLoader before it starts a queued sample: the model's AnalysisStart then
		/// moves the sample in with the loader and clears the flag.
		/// </summary>
		public bool UseLoader
		{
			set { _useLoader = value; }
		}
	}
}
