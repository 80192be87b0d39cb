/*
 * The grid rows hold the sample id, its description and its expected value. Calculate turns the
 * rows into items and starts Factor's background search. Factor's interim and end events carry the
 * current best result. The handlers move it to the UI thread, store it in _result and refresh the
 * labels and buttons. Redraw decides which buttons may be used, and Apply reads _result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Auto linearity: reference samples are dragged in from the database, each with the value it
	/// is expected to give. Calculate tries every linearity from Profile.AutoLinearityFrom to
	/// AutoLinearityTo in AutoLinearityStep steps and keeps, per channel, the one whose results
	/// divided by the expected values spread least. Apply writes the found linearities into the
	/// device config.
	/// </summary>
	public class ChildLinearity : FormChild
	{
		/// <summary>
		/// The constructor replaces this with the profile's object, so column widths are saved with
		/// the profile. The new object is kept only when App.IsLng is false.
		/// </summary>
		private FormState _state = new FormState();
		/// <summary>
		/// This is null before the first result and again right after Calculate starts; Apply stays
		/// disabled while it is null.
		/// </summary>
		private Factor.AutoLinearityResult _result = null;
		/// <summary>
		/// There is one label per channel index, 0 to 3.
		/// </summary>
		private Label[] _labels;

		public ChildLinearity()
		{
			InitializeComponent();
			_labels = new Label[] { labelResult1, labelResult2, labelResult3, labelResult4 };

			Lng.ParentAdd(this, components);
			if (!App.IsLng) return;

			ToolbarIcon = Res.GetIcon("Childs.Linearity.ico");
			Pelbenor.Layout.RegisterWindow(this);
			_state = Profile.Instance.ChildLinearityState;

			columnId.HeaderText = Lngo.Txt("ChildLinearity.ColumnNames.Id");
			columnSample.HeaderText = Lngo.Txt("ChildLinearity.ColumnNames.Sample");
			columnFactor.HeaderText = Lngo.Txt("ChildLinearity.ColumnNames.Factor");
			// Only as many widths are restored as both the saved array and the grid have.
			if (_state.Columns != null)
				for (int i = 0; i < _state.Columns.Length && i < dataGridView.Columns.Count; i++)
					dataGridView.Columns[i].Width = _state.Columns[i];

			xTextBoxFrom.SetDouble(Profile.Instance.AutoLinearityFrom);
			xTextBoxTo.SetDouble(Profile.Instance.AutoLinearityTo);
			xTextBoxStep.SetDouble(Profile.Instance.AutoLinearityStep);

			for (int i = 0; i < _labels.Length; i++) _labels[i].Visible = Channel.Instance.IsChannel(i);

			// These handlers are called from the calculation thread.
			Factor.AutoLinearityReadyEvent += Factor_AutoLinearity;
			Factor.AutoLinearityEndEvent += Factor_AutoLinearityEnd;
			// This call disables Calculate until samples are dropped in.
			Redraw(false);
		}

		/// <summary>
		/// Shows the best linearity and its spread per channel and the value being tried.
		/// </summary>
		private void ShowResult()
		{
			labelNow.Text = _result == null ? "" : _result.LinearityNow.ToString("F3", App.NumberFormat);
			for (int i = 0; i < _labels.Length; i++)
			{
				string s = Channel.Instance.IsChannel(i) ? Channel.Instance.ChannelName(i) + ": " : "";
				// A Deviation of double.MaxValue marks a channel without a result, and its label
				// shows only the name. Example: linearity 1.025 and deviation 0.432 show "1.025
				// (0.432 %)" after the name.
				if (_result != null && _result.Deviation[i] != double.MaxValue)
					s += _result.Linearity[i].ToString("F3", App.NumberFormat) + " (" + _result.Deviation[i].ToString("F3", App.NumberFormat) + " %)";
				_labels[i].Text = s;
			}
		}

		/// <summary>
		/// While a calculation runs only Break is available.
		/// </summary>
		private void Redraw(bool running)
		{
			// Calculate needs at least one row, and Apply needs a result.
			huttonCalculate.Enabled = !running && dataGridView.Rows.Count > 0;
			huttonBreak.Enabled = running;
			huttonApply.Enabled = !running && _result != null;
			huttonEdit.Enabled = !running;
			dataGridView.AllowUserToDeleteRows = !running;
			xTextBoxFrom.Enabled = xTextBoxTo.Enabled = xTextBoxStep.Enabled = !running;
		}

		#region Factor events

		/// <summary>
		/// Both events come from the calculation thread.
		/// </summary>
		private void Factor_AutoLinearity(Factor.AutoLinearityResult result)
		{
			// BeginInvoke throws without a window handle, so early results are dropped. _result is
			// assigned inside the lambda, so it is only touched on the UI thread.
			if (IsHandleCreated) BeginInvoke(new MethodInvoker(() => { _result = result; ShowResult(); }));
		}

		private void Factor_AutoLinearityEnd(Factor.AutoLinearityResult result)
		{
			// Only the end event re-enables the controls.
			if (IsHandleCreated) BeginInvoke(new MethodInvoker(() => { _result = result; ShowResult(); Redraw(false); }));
		}

		#endregion

		#region Events

		private void ChildLinearity_DragEnter(object sender, DragEventArgs e)
		{
			// Only DateTime[] data, the sample ids, is accepted; anything else cannot be dropped.
			if (e.Data.GetDataPresent(typeof(DateTime[]))) e.Effect = DragDropEffects.Link;
		}

		/// <summary>
		/// Samples already in the list are not added twice. New ones start with the expected value
		/// 1, which fits repeated runs of a single standard.
		/// </summary>
		private void ChildLinearity_DragDrop(object sender, DragEventArgs e)
		{
			// Each id is compared against every row, so an id repeated in the same drop is added
			// only once.
			DateTime[] ids = (DateTime[])e.Data.GetData(typeof(DateTime[]));
			foreach (DateTime id in ids)
			{
				bool found = false;
				foreach (DataGridViewRow row in dataGridView.Rows)
					if ((DateTime)row.Cells[0].Value == id) found = true;
				if (!found) dataGridView.Rows.Add(id, Devices.Current.GetSampleDescription(id), 1.0);
			}
			// Break is enabled only while a calculation runs, so this keeps the current state.
			Redraw(huttonBreak.Enabled);
		}

		private void hutton_HelpEvent(object sender, string id)
		{
			string s = Lngo.Txt(id);
			FormMain.Status = s;
			toolTip.SetToolTip(sender as Control, s);
		}

		private void huttonCalculate_Click(object sender, EventArgs e)
		{
			List<Factor.AutoLinearityItem> items = new List<Factor.AutoLinearityItem>();
			foreach (DataGridViewRow row in dataGridView.Rows)
			{
				// Rows whose BLOB is missing are skipped, so the item list can be shorter than the
				// grid, or empty.
				BLOBBase blob = Devices.Current.GetBLOB((DateTime)row.Cells[0].Value);
				if (blob == null) continue;
				Factor.AutoLinearityItem item = new Factor.AutoLinearityItem();
				item.Data = Common.DecodeForCalculation(blob.Data);
				item.Weight = blob.SampleWeight;
				item.Factor = (double)row.Cells[2].Value;
				items.Add(item);
			}
			// Clearing the result empties the labels and disables Apply until the first event
			// arrives.
			_result = null;
			ShowResult();
			Redraw(true);
			// The range comes from the profile, which the From, To and Step boxes update on every
			// valid entry.
			Factor.AutoLinearityBegin(items.ToArray(), Profile.Instance.AutoLinearityFrom, Profile.Instance.AutoLinearityTo, Profile.Instance.AutoLinearityStep);
		}

		private void huttonBreak_Click(object sender, EventArgs e)
		{
			Factor.AutoLinearityEnd();
		}

		/// <summary>
		/// Channels for which no sample gave a result keep their linearity.
		/// </summary>
		private void huttonApply_Click(object sender, EventArgs e)
		{
			ConfigBase config = Devices.Current.GetConfig();
			for (int i = 0; i < Channel.Instance.Count; i++)
				if (_result.Deviation[i] != double.MaxValue) config.Factors[i].Linearity = _result.Linearity[i];
			// The change is announced after the loop, once for all channels.
			ConfigBase.OnChanged();
		}

		private void huttonEdit_Click(object sender, EventArgs e)
		{
			// The dialog starts with the first selected row's value, and OK writes the new value
			// to every selected row.
			if (dataGridView.SelectedRows.Count == 0) return;
			using (FormLinearityEdit form = new FormLinearityEdit())
			{
			form.Factor = (double)dataGridView.SelectedRows[0].Cells[2].Value;
			if (form.ShowDialog() == DialogResult.OK)
				foreach (DataGridViewRow row in dataGridView.SelectedRows) row.Cells[2].Value = form.Factor;
			}
		}

		private void dataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
		{
			Redraw(huttonBreak.Enabled);
		}

		private void xTextBoxRange_TextChanged(object sender, EventArgs e)
		{
			if (sender == xTextBoxFrom && xTextBoxFrom.IsDoubleOk) Profile.Instance.AutoLinearityFrom = xTextBoxFrom.GetDouble;
			if (sender == xTextBoxTo && xTextBoxTo.IsDoubleOk) Profile.Instance.AutoLinearityTo = xTextBoxTo.GetDouble;
			if (sender == xTextBoxStep && xTextBoxStep.IsDoubleOk) Profile.Instance.AutoLinearityStep = xTextBoxStep.GetDouble;
		}

		/// <summary>
		/// Column widths are taken on every show and hide, so the profile keeps the latest ones.
		/// </summary>
		private void ChildLinearity_VisibleChanged(object sender, EventArgs e)
		{
			_state.Columns = new int[dataGridView.Columns.Count];
			for (int i = 0; i < _state.Columns.Length; i++) _state.Columns[i] = dataGridView.Columns[i].Width;
		}

		#endregion

		/// <summary>
		/// The XmlType name is the element name this state has in the saved profile.
		/// </summary>
		[System.Xml.Serialization.XmlType("ChildLinearityState")]
		public class FormState
		{
			public int[] Columns = null;
		}

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private DataGridView dataGridView;
		private DataGridViewTextBoxColumn columnId;
		private DataGridViewTextBoxColumn columnSample;
		private DataGridViewTextBoxColumn columnFactor;
		private TableLayoutPanel tableLayoutPanel;
		private Label labelFrom;
		private Label labelTo;
		private Label labelStep;
		private XTextBox xTextBoxFrom;
		private XTextBox xTextBoxTo;
		private XTextBox xTextBoxStep;
		private Label labelNowCaption;
		private Label labelNow;
		private Label labelResult1;
		private Label labelResult2;
		private Label labelResult3;
		private Label labelResult4;
		private FlowLayoutPanel panelButtons;
		private Hutton huttonCalculate;
		private Hutton huttonBreak;
		private Hutton huttonApply;
		private Hutton huttonEdit;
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
		/// The grid is read-only, so expected values change only through Edit. The grid and the
		/// form both take drops with the same handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.dataGridView = new DataGridView();
			this.columnId = new DataGridViewTextBoxColumn();
			this.columnSample = new DataGridViewTextBoxColumn();
			this.columnFactor = new DataGridViewTextBoxColumn();
			this.tableLayoutPanel = new TableLayoutPanel();
			this.labelFrom = new Label();
			this.labelTo = new Label();
			this.labelStep = new Label();
			this.xTextBoxFrom = new XTextBox();
			this.xTextBoxTo = new XTextBox();
			this.xTextBoxStep = new XTextBox();
			this.labelNowCaption = new Label();
			this.labelNow = new Label();
			this.labelResult1 = new Label();
			this.labelResult2 = new Label();
			this.labelResult3 = new Label();
			this.labelResult4 = new Label();
			this.panelButtons = new FlowLayoutPanel();
			this.huttonCalculate = new Hutton();
			this.huttonBreak = new Hutton();
			this.huttonApply = new Hutton();
			this.huttonEdit = new Hutton();
			this.toolTip = new ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.tableLayoutPanel.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = SystemColors.Window;
			this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { this.columnId, this.columnSample, this.columnFactor });
			this.dataGridView.Dock = DockStyle.Fill;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.TabIndex = 0;
			this.dataGridView.DragDrop += new DragEventHandler(this.ChildLinearity_DragDrop);
			this.dataGridView.DragEnter += new DragEventHandler(this.ChildLinearity_DragEnter);
			this.dataGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.dataGridView_RowsRemoved);
			// 
			// columnId
			// 
			this.columnId.DefaultCellStyle.Format = "G";
			this.columnId.HeaderText = "Id";
			this.columnId.Name = "columnId";
			this.columnId.ValueType = typeof(DateTime);
			// 
			// columnSample
			// 
			this.columnSample.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.columnSample.HeaderText = "Sample";
			this.columnSample.Name = "columnSample";
			// 
			// columnFactor
			// 
			this.columnFactor.HeaderText = "Expected";
			this.columnFactor.Name = "columnFactor";
			this.columnFactor.ValueType = typeof(double);
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.ColumnCount = 4;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.labelFrom, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.xTextBoxFrom, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.labelTo, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.xTextBoxTo, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.labelStep, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.xTextBoxStep, 1, 2);
			this.tableLayoutPanel.Controls.Add(this.labelNowCaption, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.labelNow, 1, 3);
			this.tableLayoutPanel.Controls.Add(this.labelResult1, 3, 0);
			this.tableLayoutPanel.Controls.Add(this.labelResult2, 3, 1);
			this.tableLayoutPanel.Controls.Add(this.labelResult3, 3, 2);
			this.tableLayoutPanel.Controls.Add(this.labelResult4, 3, 3);
			this.tableLayoutPanel.Dock = DockStyle.Bottom;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 4;
			this.tableLayoutPanel.TabIndex = 1;
			// 
			// labelFrom
			// 
			this.labelFrom.Anchor = AnchorStyles.Left;
			this.labelFrom.AutoSize = true;
			this.labelFrom.Name = "labelFrom";
			this.labelFrom.Text = "From";
			// 
			// labelTo
			// 
			this.labelTo.Anchor = AnchorStyles.Left;
			this.labelTo.AutoSize = true;
			this.labelTo.Name = "labelTo";
			this.labelTo.Text = "To";
			// 
			// labelStep
			// 
			this.labelStep.Anchor = AnchorStyles.Left;
			this.labelStep.AutoSize = true;
			this.labelStep.Name = "labelStep";
			this.labelStep.Text = "Step";
			// 
			// xTextBoxFrom
			// 
			this.xTextBoxFrom.Dock = DockStyle.Fill;
			this.xTextBoxFrom.Name = "xTextBoxFrom";
			this.xTextBoxFrom.TabIndex = 1;
			this.xTextBoxFrom.TextChanged += new EventHandler(this.xTextBoxRange_TextChanged);
			// 
			// xTextBoxTo
			// 
			this.xTextBoxTo.Dock = DockStyle.Fill;
			this.xTextBoxTo.Name = "xTextBoxTo";
			this.xTextBoxTo.TabIndex = 2;
			this.xTextBoxTo.TextChanged += new EventHandler(this.xTextBoxRange_TextChanged);
			// 
			// xTextBoxStep
			// 
			this.xTextBoxStep.Dock = DockStyle.Fill;
			this.xTextBoxStep.Name = "xTextBoxStep";
			this.xTextBoxStep.TabIndex = 3;
			this.xTextBoxStep.TextChanged += new EventHandler(this.xTextBoxRange_TextChanged);
			// 
			// labelNowCaption
			// 
			this.labelNowCaption.Anchor = AnchorStyles.Left;
			this.labelNowCaption.AutoSize = true;
			this.labelNowCaption.Name = "labelNowCaption";
			this.labelNowCaption.Text = "Now";
			// 
			// labelNow
			// 
			this.labelNow.Anchor = AnchorStyles.Left;
			this.labelNow.AutoSize = true;
			this.labelNow.Name = "labelNow";
			// 
			// labelResult1 .. labelResult4: the best linearity of each channel so far
			// 
			this.labelResult1.Anchor = AnchorStyles.Left;
			this.labelResult1.AutoSize = true;
			this.labelResult1.Name = "labelResult1";
			this.labelResult2.Anchor = AnchorStyles.Left;
			this.labelResult2.AutoSize = true;
			this.labelResult2.Name = "labelResult2";
			this.labelResult3.Anchor = AnchorStyles.Left;
			this.labelResult3.AutoSize = true;
			this.labelResult3.Name = "labelResult3";
			this.labelResult4.Anchor = AnchorStyles.Left;
			this.labelResult4.AutoSize = true;
			this.labelResult4.Name = "labelResult4";
			// 
			// panelButtons
			// 
			this.panelButtons.AutoSize = true;
			this.panelButtons.Controls.Add(this.huttonCalculate);
			this.panelButtons.Controls.Add(this.huttonBreak);
			this.panelButtons.Controls.Add(this.huttonApply);
			this.panelButtons.Controls.Add(this.huttonEdit);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.TabIndex = 2;
			// 
			// huttonCalculate
			// 
			this.huttonCalculate.Name = "huttonCalculate";
			this.huttonCalculate.TabIndex = 0;
			this.huttonCalculate.Text = "Calculate";
			this.huttonCalculate.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonCalculate.Click += new EventHandler(this.huttonCalculate_Click);
			// 
			// huttonBreak
			// 
			this.huttonBreak.Name = "huttonBreak";
			this.huttonBreak.TabIndex = 1;
			this.huttonBreak.Text = "Break";
			this.huttonBreak.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonBreak.Click += new EventHandler(this.huttonBreak_Click);
			// 
			// huttonApply
			// 
			this.huttonApply.Name = "huttonApply";
			this.huttonApply.TabIndex = 2;
			this.huttonApply.Text = "Apply";
			this.huttonApply.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonApply.Click += new EventHandler(this.huttonApply_Click);
			// 
			// huttonEdit
			// 
			this.huttonEdit.Name = "huttonEdit";
			this.huttonEdit.TabIndex = 3;
			this.huttonEdit.Text = "Edit";
			this.huttonEdit.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonEdit.Click += new EventHandler(this.huttonEdit_Click);
			// 
			// toolTip
			// 
			this.toolTip.Tag = "ToolTip";
			// 
			// ChildLinearity
			// 
			this.AllowDrop = true;
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(420, 300);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.tableLayoutPanel);
			this.Controls.Add(this.panelButtons);
			this.Name = "ChildLinearity";
			((Form)this).Text = "Linearity";
			this.DragDrop += new DragEventHandler(this.ChildLinearity_DragDrop);
			this.DragEnter += new DragEventHandler(this.ChildLinearity_DragEnter);
			this.VisibleChanged += new EventHandler(this.ChildLinearity_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
