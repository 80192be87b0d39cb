using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Asks for one manual multipoint calibration point: the measured result and the standard's
	/// value. ChildMPCalibration shows the same instance again until a point is accepted or the
	/// dialog is cancelled, so the fields keep what was typed last.
	/// </summary>
	public class FormMPCalibrationAdd : Form
	{
		private FormState _state = null;
		private double _result = 0;
		private double _standart = 0;

		/// <summary>
		/// The measured result of the last accepted entry.
		/// </summary>
		public double GetResult
		{
			get { return _result; }
		}

		/// <summary>
		/// The standard value of the last accepted entry.
		/// </summary>
		public double GetStandart
		{
			get { return _standart; }
		}

		public FormMPCalibrationAdd()
		{
			InitializeComponent();
			xTextBoxResult.SetDouble();
			xTextBoxStandart.SetDouble();

			Lng.ParentAdd(this, components);
			if (!App.IsLng) return;

			Icon = App.Icon;
			// The state is taken before Location is set, because Move writes into it.
			_state = Profile.Instance.FormMPCalibrationAddState;
			Location = new Point(_state.Left, _state.Top);
		}

		#region Events

		private void huttonAdd_Click(object sender, EventArgs e)
		{
			// The first field that does not hold a number gets the focus and the dialog stays
			// open.
			if (!xTextBoxResult.IsDoubleOk)
			{
				xTextBoxResult.Focus();
				return;
			}
			if (!xTextBoxStandart.IsDoubleOk)
			{
				xTextBoxStandart.Focus();
				return;
			}
			_result = xTextBoxResult.GetDouble;
			_standart = xTextBoxStandart.GetDouble;
			DialogResult = DialogResult.OK;
		}

		private void huttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void huttonHelp_Click(object sender, EventArgs e)
		{
			Help.DisplayTopic(this);
		}

		private void hutton_HelpEvent(object sender, string id)
		{
			string s = Lngo.Txt(id);
			statusBar.Text = s;
			toolTip.SetToolTip(sender as Control, s);
		}

		private void FormMPCalibrationAdd_Shown(object sender, EventArgs e)
		{
			xTextBoxResult.Focus();
		}

		private void FormMPCalibrationAdd_Move(object sender, EventArgs e)
		{
			if (_state == null) return;
			_state.Left = Left;
			_state.Top = Top;
		}

		private void FormMPCalibrationAdd_FormClosed(object sender, FormClosedEventArgs e)
		{
			Lng.ParentDelete(this);
		}

		#endregion

		[System.Xml.Serialization.XmlType("FormMPCalibrationAddState")]
		public class FormState
		{
			public int Left = 100;
			public int Top = 100;
		}

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private TableLayoutPanel tableLayoutPanel;
		private Label labelResult;
		private Label labelStandart;
		private XTextBox xTextBoxResult;
		private XTextBox xTextBoxStandart;
		private FlowLayoutPanel panelButtons;
		private Hutton huttonAdd;
		private Hutton huttonCancel;
		private Hutton huttonHelp;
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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tableLayoutPanel = new TableLayoutPanel();
			this.labelResult = new Label();
			this.labelStandart = new Label();
			this.xTextBoxResult = new XTextBox();
			this.xTextBoxStandart = new XTextBox();
			this.panelButtons = new FlowLayoutPanel();
			this.huttonAdd = new Hutton();
			this.huttonCancel = new Hutton();
			this.huttonHelp = new Hutton();
			this.statusBar = new StatusBar();
			this.toolTip = new ToolTip(this.components);
			this.tableLayoutPanel.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.labelResult, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.xTextBoxResult, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.labelStandart, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.xTextBoxStandart, 1, 1);
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.Padding = new Padding(6);
			this.tableLayoutPanel.RowCount = 2;
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// labelResult
			// 
			this.labelResult.Anchor = AnchorStyles.Left;
			this.labelResult.AutoSize = true;
			this.labelResult.Name = "labelResult";
			this.labelResult.Text = "Result";
			// 
			// labelStandart
			// 
			this.labelStandart.Anchor = AnchorStyles.Left;
			this.labelStandart.AutoSize = true;
			this.labelStandart.Name = "labelStandart";
			this.labelStandart.Text = "Standard";
			// 
			// xTextBoxResult
			// 
			this.xTextBoxResult.Dock = DockStyle.Fill;
			this.xTextBoxResult.Name = "xTextBoxResult";
			this.xTextBoxResult.TabIndex = 1;
			// 
			// xTextBoxStandart
			// 
			this.xTextBoxStandart.Dock = DockStyle.Fill;
			this.xTextBoxStandart.Name = "xTextBoxStandart";
			this.xTextBoxStandart.TabIndex = 2;
			// 
			// panelButtons
			// 
			this.panelButtons.AutoSize = true;
			this.panelButtons.Controls.Add(this.huttonHelp);
			this.panelButtons.Controls.Add(this.huttonCancel);
			this.panelButtons.Controls.Add(this.huttonAdd);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.FlowDirection = FlowDirection.RightToLeft;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Padding = new Padding(3);
			this.panelButtons.TabIndex = 3;
			// 
			// huttonAdd
			// 
			this.huttonAdd.Name = "huttonAdd";
			this.huttonAdd.TabIndex = 0;
			this.huttonAdd.Text = "Add";
			this.huttonAdd.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonAdd.Click += new EventHandler(this.huttonAdd_Click);
			// 
			// huttonCancel
			// 
			this.huttonCancel.Name = "huttonCancel";
			this.huttonCancel.TabIndex = 1;
			this.huttonCancel.Text = "Cancel";
			this.huttonCancel.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonCancel.Click += new EventHandler(this.huttonCancel_Click);
			// 
			// huttonHelp
			// 
			this.huttonHelp.Name = "huttonHelp";
			this.huttonHelp.TabIndex = 2;
			this.huttonHelp.Text = "Help";
			this.huttonHelp.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonHelp.Click += new EventHandler(this.huttonHelp_Click);
			// 
			// statusBar
			// 
			this.statusBar.Name = "statusBar";
			this.statusBar.SizingGrip = false;
			// 
			// toolTip
			// 
			this.toolTip.Tag = "ToolTip";
			// 
			// FormMPCalibrationAdd
			// 
			this.AcceptButton = this.huttonAdd;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this.huttonCancel;
			this.ClientSize = new Size(280, 120);
			this.Controls.Add(this.tableLayoutPanel);
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.statusBar);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormMPCalibrationAdd";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Add calibration point";
			this.FormClosed += new FormClosedEventHandler(this.FormMPCalibrationAdd_FormClosed);
			this.Move += new EventHandler(this.FormMPCalibrationAdd_Move);
			this.Shown += new EventHandler(this.FormMPCalibrationAdd_Shown);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
