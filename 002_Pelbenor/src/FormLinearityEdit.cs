using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Edits the expected value of the reference samples selected in ChildLinearity. The auto
	/// linearity divides each sample's result by it, so samples of one standard keep the same
	/// value and other standards get their own.
	/// </summary>
	public class FormLinearityEdit : Form
	{
		private FormState _state = null;

		/// <summary>
		/// The value shown when the dialog opens, and the one accepted with OK.
		/// </summary>
		public double Factor
		{
			get { return xTextBoxFactor.GetDouble; }
			set { xTextBoxFactor.SetDouble(value); }
		}

		public FormLinearityEdit()
		{
			InitializeComponent();
			xTextBoxFactor.SetDouble();

			Lng.ParentAdd(this, components);
			if (!App.IsLng) return;

			Icon = App.Icon;
			// The state is taken before Location is set, because Move writes into it.
			_state = Profile.Instance.FormLinearityEditState;
			Location = new Point(_state.Left, _state.Top);
		}

		#region Events

		private void huttonOk_Click(object sender, EventArgs e)
		{
			// The value divides results, so only a positive number closes the dialog.
			if (!xTextBoxFactor.IsDoubleOk || xTextBoxFactor.GetDouble <= 0)
			{
				xTextBoxFactor.Focus();
				return;
			}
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

		private void FormLinearityEdit_Shown(object sender, EventArgs e)
		{
			xTextBoxFactor.Focus();
		}

		private void FormLinearityEdit_Move(object sender, EventArgs e)
		{
			if (_state == null) return;
			_state.Left = Left;
			_state.Top = Top;
		}

		private void FormLinearityEdit_FormClosed(object sender, FormClosedEventArgs e)
		{
			Lng.ParentDelete(this);
		}

		#endregion

		[System.Xml.Serialization.XmlType("FormLinearityEditState")]
		public class FormState
		{
			public int Left = 100;
			public int Top = 100;
		}

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private TableLayoutPanel tableLayoutPanel;
		private Label labelFactor;
		private XTextBox xTextBoxFactor;
		private FlowLayoutPanel panelButtons;
		private Hutton huttonOk;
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
			this.labelFactor = new Label();
			this.xTextBoxFactor = new XTextBox();
			this.panelButtons = new FlowLayoutPanel();
			this.huttonOk = new Hutton();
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
			this.tableLayoutPanel.Controls.Add(this.labelFactor, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.xTextBoxFactor, 1, 0);
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.Padding = new Padding(6);
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// labelFactor
			// 
			this.labelFactor.Anchor = AnchorStyles.Left;
			this.labelFactor.AutoSize = true;
			this.labelFactor.Name = "labelFactor";
			this.labelFactor.Text = "Expected value";
			// 
			// xTextBoxFactor
			// 
			this.xTextBoxFactor.Dock = DockStyle.Fill;
			this.xTextBoxFactor.Name = "xTextBoxFactor";
			this.xTextBoxFactor.TabIndex = 1;
			// 
			// panelButtons
			// 
			this.panelButtons.AutoSize = true;
			this.panelButtons.Controls.Add(this.huttonHelp);
			this.panelButtons.Controls.Add(this.huttonCancel);
			this.panelButtons.Controls.Add(this.huttonOk);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.FlowDirection = FlowDirection.RightToLeft;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Padding = new Padding(3);
			this.panelButtons.TabIndex = 2;
			// 
			// huttonOk
			// 
			this.huttonOk.Name = "huttonOk";
			this.huttonOk.TabIndex = 0;
			this.huttonOk.Text = "OK";
			this.huttonOk.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonOk.Click += new EventHandler(this.huttonOk_Click);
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
			// FormLinearityEdit
			// 
			this.AcceptButton = this.huttonOk;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this.huttonCancel;
			this.ClientSize = new Size(280, 95);
			this.Controls.Add(this.tableLayoutPanel);
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.statusBar);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormLinearityEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Reference sample";
			this.FormClosed += new FormClosedEventHandler(this.FormLinearityEdit_FormClosed);
			this.Move += new EventHandler(this.FormLinearityEdit_Move);
			this.Shown += new EventHandler(this.FormLinearityEdit_Shown);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
