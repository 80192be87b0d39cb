/*
 * A fixed dialog that parses a non-negative number for each checked channel, converts it from the
 * common unit to that channel's unit, and passes the results with the ids given at construction to
 * the current device's blank-value determination. It then shows each channel's blank result and
 * when it was last set. The constructor shows only the rows for channels that exist, fills the
 * unit lists, and restores the position and common unit index from the profile's state object,
 * which the Move and Closed handlers write back to. Apply and Clear act only on checked channels,
 * stamp the time of change, refresh the display through UpdateFactors, uncheck the boxes and call
 * ConfigBase.OnChanged.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.Xml.Serialization;
using DataTable = System.Data.DataTable;

namespace Pelbenor
{
	public class FormBlankValue : System.Windows.Forms.Form
	{
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.GroupBox groupBox2;
		private Pelbenor.Hutton huttonApply;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox textBoxFactor4;
		private System.Windows.Forms.TextBox textBoxFactor3;
		private System.Windows.Forms.TextBox textBoxFactor2;
		private System.Windows.Forms.TextBox textBoxFactor1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxChannel4;
		private System.Windows.Forms.CheckBox checkBoxChannel4;
		private System.Windows.Forms.TextBox textBoxChannel3;
		private System.Windows.Forms.CheckBox checkBoxChannel3;
		private System.Windows.Forms.TextBox textBoxChannel2;
		private System.Windows.Forms.CheckBox checkBoxChannel2;
		private System.Windows.Forms.TextBox textBoxChannel1;
		private System.Windows.Forms.CheckBox checkBoxChannel1;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.GroupBox groupBoxPowerUser;
		private Pelbenor.Hutton huttonClear;
		private Pelbenor.Hutton huttonClose;
		private Pelbenor.Hutton huttonHelp;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.ComboBox comboBox3;
		private System.Windows.Forms.ComboBox comboBox4;
		private System.Windows.Forms.ComboBox comboBoxUnits;
		private System.Windows.Forms.TextBox textBoxDate4;
		private System.Windows.Forms.TextBox textBoxDate3;
		private System.Windows.Forms.TextBox textBoxDate2;
		private System.Windows.Forms.TextBox textBoxDate1;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The container holds the tooltip, so it is disposed only on an explicit dispose, before
		/// the base form releases its own resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBlankValue));
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.huttonClose = new Pelbenor.Hutton();
			this.huttonApply = new Pelbenor.Hutton();
			this.huttonHelp = new Pelbenor.Hutton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.textBoxFactor4 = new System.Windows.Forms.TextBox();
			this.textBoxFactor3 = new System.Windows.Forms.TextBox();
			this.textBoxFactor2 = new System.Windows.Forms.TextBox();
			this.textBoxDate4 = new System.Windows.Forms.TextBox();
			this.textBoxDate3 = new System.Windows.Forms.TextBox();
			this.textBoxDate2 = new System.Windows.Forms.TextBox();
			this.textBoxDate1 = new System.Windows.Forms.TextBox();
			this.textBoxFactor1 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxChannel4 = new System.Windows.Forms.TextBox();
			this.checkBoxChannel4 = new System.Windows.Forms.CheckBox();
			this.textBoxChannel3 = new System.Windows.Forms.TextBox();
			this.checkBoxChannel3 = new System.Windows.Forms.CheckBox();
			this.textBoxChannel2 = new System.Windows.Forms.TextBox();
			this.checkBoxChannel2 = new System.Windows.Forms.CheckBox();
			this.textBoxChannel1 = new System.Windows.Forms.TextBox();
			this.checkBoxChannel1 = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.comboBox3 = new System.Windows.Forms.ComboBox();
			this.comboBox4 = new System.Windows.Forms.ComboBox();
			this.comboBoxUnits = new System.Windows.Forms.ComboBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBoxPowerUser = new System.Windows.Forms.GroupBox();
			this.huttonClear = new Pelbenor.Hutton();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBoxPowerUser.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			resources.ApplyResources(this.statusBar, "statusBar");
			this.statusBar.Name = "statusBar";
			this.statusBar.SizingGrip = false;
			this.toolTip.SetToolTip(this.statusBar, resources.GetString("statusBar.ToolTip"));
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.huttonClose);
			this.groupBox2.Controls.Add(this.huttonApply);
			this.groupBox2.Controls.Add(this.huttonHelp);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
			// 
			// huttonClose
			// 
			resources.ApplyResources(this.huttonClose, "huttonClose");
			this.huttonClose.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.huttonClose.Name = "huttonClose";
			this.toolTip.SetToolTip(this.huttonClose, resources.GetString("huttonClose.ToolTip"));
			this.huttonClose.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonClose.Click += new System.EventHandler(this.huttonClose_Click);
			// 
			// huttonApply
			// 
			resources.ApplyResources(this.huttonApply, "huttonApply");
			this.huttonApply.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonApply.Name = "huttonApply";
			this.toolTip.SetToolTip(this.huttonApply, resources.GetString("huttonApply.ToolTip"));
			this.huttonApply.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonApply.Click += new System.EventHandler(this.huttonApply_Click);
			// 
			// huttonHelp
			// 
			resources.ApplyResources(this.huttonHelp, "huttonHelp");
			this.huttonHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonHelp.Name = "huttonHelp";
			this.toolTip.SetToolTip(this.huttonHelp, resources.GetString("huttonHelp.ToolTip"));
			this.huttonHelp.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonHelp.Click += new System.EventHandler(this.huttonHelp_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBox1);
			this.groupBox1.Controls.Add(this.textBoxFactor4);
			this.groupBox1.Controls.Add(this.textBoxFactor3);
			this.groupBox1.Controls.Add(this.textBoxFactor2);
			this.groupBox1.Controls.Add(this.textBoxDate4);
			this.groupBox1.Controls.Add(this.textBoxDate3);
			this.groupBox1.Controls.Add(this.textBoxDate2);
			this.groupBox1.Controls.Add(this.textBoxDate1);
			this.groupBox1.Controls.Add(this.textBoxFactor1);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.textBoxChannel4);
			this.groupBox1.Controls.Add(this.checkBoxChannel4);
			this.groupBox1.Controls.Add(this.textBoxChannel3);
			this.groupBox1.Controls.Add(this.checkBoxChannel3);
			this.groupBox1.Controls.Add(this.textBoxChannel2);
			this.groupBox1.Controls.Add(this.checkBoxChannel2);
			this.groupBox1.Controls.Add(this.textBoxChannel1);
			this.groupBox1.Controls.Add(this.checkBoxChannel1);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.comboBox2);
			this.groupBox1.Controls.Add(this.comboBox3);
			this.groupBox1.Controls.Add(this.comboBox4);
			this.groupBox1.Controls.Add(this.comboBoxUnits);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// comboBox1
			// 
			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Name = "comboBox1";
			this.toolTip.SetToolTip(this.comboBox1, resources.GetString("comboBox1.ToolTip"));
			// 
			// textBoxFactor4
			// 
			resources.ApplyResources(this.textBoxFactor4, "textBoxFactor4");
			this.textBoxFactor4.Name = "textBoxFactor4";
			this.textBoxFactor4.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxFactor4, resources.GetString("textBoxFactor4.ToolTip"));
			// 
			// textBoxFactor3
			// 
			resources.ApplyResources(this.textBoxFactor3, "textBoxFactor3");
			this.textBoxFactor3.Name = "textBoxFactor3";
			this.textBoxFactor3.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxFactor3, resources.GetString("textBoxFactor3.ToolTip"));
			// 
			// textBoxFactor2
			// 
			resources.ApplyResources(this.textBoxFactor2, "textBoxFactor2");
			this.textBoxFactor2.Name = "textBoxFactor2";
			this.textBoxFactor2.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxFactor2, resources.GetString("textBoxFactor2.ToolTip"));
			// 
			// textBoxDate4
			// 
			resources.ApplyResources(this.textBoxDate4, "textBoxDate4");
			this.textBoxDate4.Name = "textBoxDate4";
			this.textBoxDate4.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxDate4, resources.GetString("textBoxDate4.ToolTip"));
			// 
			// textBoxDate3
			// 
			resources.ApplyResources(this.textBoxDate3, "textBoxDate3");
			this.textBoxDate3.Name = "textBoxDate3";
			this.textBoxDate3.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxDate3, resources.GetString("textBoxDate3.ToolTip"));
			// 
			// textBoxDate2
			// 
			resources.ApplyResources(this.textBoxDate2, "textBoxDate2");
			this.textBoxDate2.Name = "textBoxDate2";
			this.textBoxDate2.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxDate2, resources.GetString("textBoxDate2.ToolTip"));
			// 
			// textBoxDate1
			// 
			resources.ApplyResources(this.textBoxDate1, "textBoxDate1");
			this.textBoxDate1.Name = "textBoxDate1";
			this.textBoxDate1.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxDate1, resources.GetString("textBoxDate1.ToolTip"));
			// 
			// textBoxFactor1
			// 
			resources.ApplyResources(this.textBoxFactor1, "textBoxFactor1");
			this.textBoxFactor1.Name = "textBoxFactor1";
			this.textBoxFactor1.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxFactor1, resources.GetString("textBoxFactor1.ToolTip"));
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Name = "label4";
			this.toolTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Name = "label2";
			this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Name = "label5";
			this.toolTip.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Name = "label1";
			this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// textBoxChannel4
			// 
			resources.ApplyResources(this.textBoxChannel4, "textBoxChannel4");
			this.textBoxChannel4.Name = "textBoxChannel4";
			this.toolTip.SetToolTip(this.textBoxChannel4, resources.GetString("textBoxChannel4.ToolTip"));
			// 
			// checkBoxChannel4
			// 
			resources.ApplyResources(this.checkBoxChannel4, "checkBoxChannel4");
			this.checkBoxChannel4.Name = "checkBoxChannel4";
			this.toolTip.SetToolTip(this.checkBoxChannel4, resources.GetString("checkBoxChannel4.ToolTip"));
			this.checkBoxChannel4.CheckedChanged += new System.EventHandler(this.checkBoxChannel_CheckedChanged);
			// 
			// textBoxChannel3
			// 
			resources.ApplyResources(this.textBoxChannel3, "textBoxChannel3");
			this.textBoxChannel3.Name = "textBoxChannel3";
			this.toolTip.SetToolTip(this.textBoxChannel3, resources.GetString("textBoxChannel3.ToolTip"));
			// 
			// checkBoxChannel3
			// 
			resources.ApplyResources(this.checkBoxChannel3, "checkBoxChannel3");
			this.checkBoxChannel3.Name = "checkBoxChannel3";
			this.toolTip.SetToolTip(this.checkBoxChannel3, resources.GetString("checkBoxChannel3.ToolTip"));
			this.checkBoxChannel3.CheckedChanged += new System.EventHandler(this.checkBoxChannel_CheckedChanged);
			// 
			// textBoxChannel2
			// 
			resources.ApplyResources(this.textBoxChannel2, "textBoxChannel2");
			this.textBoxChannel2.Name = "textBoxChannel2";
			this.toolTip.SetToolTip(this.textBoxChannel2, resources.GetString("textBoxChannel2.ToolTip"));
			// 
			// checkBoxChannel2
			// 
			resources.ApplyResources(this.checkBoxChannel2, "checkBoxChannel2");
			this.checkBoxChannel2.Name = "checkBoxChannel2";
			this.toolTip.SetToolTip(this.checkBoxChannel2, resources.GetString("checkBoxChannel2.ToolTip"));
			this.checkBoxChannel2.CheckedChanged += new System.EventHandler(this.checkBoxChannel_CheckedChanged);
			// 
			// textBoxChannel1
			// 
			resources.ApplyResources(this.textBoxChannel1, "textBoxChannel1");
			this.textBoxChannel1.Name = "textBoxChannel1";
			this.toolTip.SetToolTip(this.textBoxChannel1, resources.GetString("textBoxChannel1.ToolTip"));
			// 
			// checkBoxChannel1
			// 
			resources.ApplyResources(this.checkBoxChannel1, "checkBoxChannel1");
			this.checkBoxChannel1.Name = "checkBoxChannel1";
			this.toolTip.SetToolTip(this.checkBoxChannel1, resources.GetString("checkBoxChannel1.ToolTip"));
			this.checkBoxChannel1.CheckedChanged += new System.EventHandler(this.checkBoxChannel_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Name = "label3";
			this.toolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
			// 
			// comboBox2
			// 
			resources.ApplyResources(this.comboBox2, "comboBox2");
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.Name = "comboBox2";
			this.toolTip.SetToolTip(this.comboBox2, resources.GetString("comboBox2.ToolTip"));
			// 
			// comboBox3
			// 
			resources.ApplyResources(this.comboBox3, "comboBox3");
			this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox3.Name = "comboBox3";
			this.toolTip.SetToolTip(this.comboBox3, resources.GetString("comboBox3.ToolTip"));
			// 
			// comboBox4
			// 
			resources.ApplyResources(this.comboBox4, "comboBox4");
			this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox4.Name = "comboBox4";
			this.toolTip.SetToolTip(this.comboBox4, resources.GetString("comboBox4.ToolTip"));
			// 
			// comboBoxUnits
			// 
			resources.ApplyResources(this.comboBoxUnits, "comboBoxUnits");
			this.comboBoxUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUnits.Name = "comboBoxUnits";
			this.toolTip.SetToolTip(this.comboBoxUnits, resources.GetString("comboBoxUnits.ToolTip"));
			// 
			// groupBoxPowerUser
			// 
			resources.ApplyResources(this.groupBoxPowerUser, "groupBoxPowerUser");
			this.groupBoxPowerUser.Controls.Add(this.huttonClear);
			this.groupBoxPowerUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxPowerUser.Name = "groupBoxPowerUser";
			this.groupBoxPowerUser.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxPowerUser, resources.GetString("groupBoxPowerUser.ToolTip"));
			// 
			// huttonClear
			// 
			resources.ApplyResources(this.huttonClear, "huttonClear");
			this.huttonClear.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonClear.Name = "huttonClear";
			this.toolTip.SetToolTip(this.huttonClear, resources.GetString("huttonClear.ToolTip"));
			this.huttonClear.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonClear.Click += new System.EventHandler(this.huttonClear_Click);
			// 
			// FormBlankValue
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.huttonClose;
			this.Controls.Add(this.groupBoxPowerUser);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBlankValue";
			this.ShowInTaskbar = false;
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Closed += new System.EventHandler(this.FormBlankValue_Closed);
			this.Move += new System.EventHandler(this.FormBaseCalibration_Move);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBoxPowerUser.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Position and chosen common unit, stored under the XML type name FormBlankValueState; a
		/// fresh state puts the form at 100,100 with the first unit.
		/// </summary>
		[XmlType("FormBlankValueState")]
		public class FormState
		{
			public int Left = 100;
			public int Top = 100;
			public int UnitIndex = 0;
		}

		/// <summary>
		/// Taken from Profile.Instance in the constructor; Move and Closed write into this object,
		/// not into a local copy.
		/// </summary>
		private FormState _state = null;
		/// <summary>
		/// Passed unchanged to DoBlankValueDetermination on each Apply.
		/// </summary>
		private DateTime[] _ids = null;

		public FormBlankValue(DateTime[] ids)
		{
			InitializeComponent();

			Icon = App.Icon;

			_state = Profile.Instance.FormBlankValueState;
			_ids = ids;

			Location = new System.Drawing.Point(_state.Left, _state.Top);

			// Channel indexes 0 to 3 map to rows 1 to 4; a row is made visible, named, and given
			// its own unit list and starting unit only when its channel exists.
			if(Channel.Instance.IsChannel(0))
			{
				checkBoxChannel1.Visible = true;
				checkBoxChannel1.Text = Channel.Instance.ChannelName(0);
				textBoxChannel1.Visible = true;
				textBoxFactor1.Visible = true;
				comboBox1.Visible = true;
				comboBox1.DataSource = Units.GetElementsList(0);
				comboBox1.SelectedIndex = Units.GetElementsIndex(0);
				textBoxDate1.Visible = true;
			}

			if(Channel.Instance.IsChannel(1))
			{
				checkBoxChannel2.Visible = true;
				checkBoxChannel2.Text = Channel.Instance.ChannelName(1);
				textBoxChannel2.Visible = true;
				textBoxFactor2.Visible = true;
				comboBox2.Visible = true;
				comboBox2.DataSource = Units.GetElementsList(1);
				comboBox2.SelectedIndex = Units.GetElementsIndex(1);
				textBoxDate2.Visible = true;
			}

			if(Channel.Instance.IsChannel(2))
			{
				checkBoxChannel3.Visible = true;
				checkBoxChannel3.Text = Channel.Instance.ChannelName(2);
				textBoxChannel3.Visible = true;
				textBoxFactor3.Visible = true;
				comboBox3.Visible = true;
				comboBox3.DataSource = Units.GetElementsList(2);
				comboBox3.SelectedIndex = Units.GetElementsIndex(2);
				textBoxDate3.Visible = true;
			}

			if(Channel.Instance.IsChannel(3))
			{
				checkBoxChannel4.Visible = true;
				checkBoxChannel4.Text = Channel.Instance.ChannelName(3);
				textBoxChannel4.Visible = true;
				textBoxFactor4.Visible = true;
				comboBox4.Visible = true;
				comboBox4.DataSource = Units.GetElementsList(3);
				comboBox4.SelectedIndex = Units.GetElementsIndex(3);
				textBoxDate4.Visible = true;
			}

			// Fills the result and date boxes before the form is first shown, so they reflect the
			// stored configuration.
			UpdateFactors();

			// The group with the Clear button is shown only to users above the common level.
			if(App.UserLevel > (int)UserType.CommonUser)
				groupBoxPowerUser.Visible = true;

			comboBoxUnits.DataSource = Units.GetCommonList();
			// Only the upper bound is checked: a saved index of 5 with 3 units falls back to 0.
			comboBoxUnits.SelectedIndex = _state.UnitIndex < comboBoxUnits.Items.Count ? _state.UnitIndex : 0;
		}

		/// <summary>
		/// The text looked up for the id goes both to the status bar and to the sender's tooltip.
		/// </summary>
		private void hutton_HelpEvent(object sender, string id)
		{
			string text = Lngo.Txt(id);
			statusBar.Text = text;
			toolTip.SetToolTip(sender as System.Windows.Forms.Control, text);
		}

		private void huttonApply_Click(object sender, System.EventArgs e)
		{
			// Unchecked channels stay NaN in the array sent to the device; modified records which
			// channels need a new time stamp.
			double[] factors = new double[] {double.NaN, double.NaN, double.NaN, double.NaN};
            bool[] modified = new bool[4];

			if(checkBoxChannel1.Checked)
			{
				try
				{
					// Commas become points before parsing. A negative value takes the same path as
					// a parse failure: focus moves to this box and the method returns before
					// anything is sent, so values already parsed for earlier channels are dropped.
					// The value is then scaled by the common-unit factor over the channel-unit
					// factor. For example, 2 with factors 1000 and 10 gives 200.
					factors[0] = double.Parse(textBoxChannel1.Text.Replace(',', '.'), App.NumberFormat);
					if(factors[0] < 0.0) throw new Exception();
					factors[0] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(0, comboBox1.SelectedIndex);
					modified[0] = true;
				}
				catch
				{
					textBoxChannel1.Focus();
					return;
				}
			}

			if(checkBoxChannel2.Checked)
			{
				try
				{
					factors[1] = double.Parse(textBoxChannel2.Text.Replace(',', '.'), App.NumberFormat);
					if(factors[1] < 0.0) throw new Exception();
					factors[1] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(1, comboBox2.SelectedIndex);
					modified[1] = true;
                }
				catch
				{
					textBoxChannel2.Focus();
					return;
				}
			}

			if(checkBoxChannel3.Checked)
			{
				try
				{
					factors[2] = double.Parse(textBoxChannel3.Text.Replace(',', '.'), App.NumberFormat);
					if(factors[2] < 0.0) throw new Exception();
					factors[2] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(2, comboBox3.SelectedIndex);
					modified[2] = true;
                }
				catch
				{
					textBoxChannel3.Focus();
					return;
				}
			}

			if(checkBoxChannel4.Checked)
			{
				try
				{
					factors[3] = double.Parse(textBoxChannel4.Text.Replace(',', '.'), App.NumberFormat);
					if(factors[3] < 0.0) throw new Exception();
					factors[3] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(3, comboBox4.SelectedIndex);
					modified[3] = true;
                }
				catch
				{
					textBoxChannel4.Focus();
					return;
				}
			}

			// Reached only when every checked channel parsed successfully.
			Devices.Current.DoBlankValueDetermination(_ids, factors);

            // The stamps are read back by UpdateFactors to show the date and to decide whether it
            // is highlighted.
            for(int i = 0; i < 4; i++) if(modified[i]) Devices.Current.GetConfig().BlankModified[i] = DateTime.Now.Ticks;

			// Unchecking each box raises CheckedChanged, which disables Apply once the last one is
			// cleared.
			UpdateFactors();
			checkBoxChannel1.Checked = false;
			checkBoxChannel2.Checked = false;
			checkBoxChannel3.Checked = false;
			checkBoxChannel4.Checked = false;
			textBoxChannel1.Text = null;
			textBoxChannel2.Text = null;
			textBoxChannel3.Text = null;
			textBoxChannel4.Text = null;

            // Lets other parts of the program know the configuration changed.
            ConfigBase.OnChanged();
		}

		private void huttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Wired to this form's Move event; it keeps the saved position current so the next form
		/// opens there.
		/// </summary>
		private void FormBaseCalibration_Move(object sender, System.EventArgs e)
		{
			_state.Left = Left;
			_state.Top = Top;
		}

		/// <summary>
		/// Shared by all four checkboxes: Apply is enabled while at least one channel is checked.
		/// </summary>
		private void checkBoxChannel_CheckedChanged(object sender, System.EventArgs e)
		{
			huttonApply.Enabled = checkBoxChannel1.Checked || checkBoxChannel2.Checked || checkBoxChannel3.Checked || checkBoxChannel4.Checked;
		}

		/// <summary>
		/// Resets the stored blank of each checked channel to zero and stamps the time, without
		/// calling the device determination. The value text boxes keep their contents.
		/// </summary>
		private void huttonClear_Click(object sender, System.EventArgs e)
		{
			if(checkBoxChannel1.Checked)
            {
			    Devices.Current.GetConfig().Factors[0].Blank = 0.0;
                Devices.Current.GetConfig().BlankModified[0] = DateTime.Now.Ticks;
            }
			if(checkBoxChannel2.Checked)
            {
                Devices.Current.GetConfig().Factors[1].Blank = 0.0;
                Devices.Current.GetConfig().BlankModified[1] = DateTime.Now.Ticks;
            }
			if(checkBoxChannel3.Checked)
            {
                Devices.Current.GetConfig().Factors[2].Blank = 0.0;
                Devices.Current.GetConfig().BlankModified[2] = DateTime.Now.Ticks;
            }
			if(checkBoxChannel4.Checked)
            {
                Devices.Current.GetConfig().Factors[3].Blank = 0.0;
                Devices.Current.GetConfig().BlankModified[3] = DateTime.Now.Ticks;
            }

			UpdateFactors();
			checkBoxChannel1.Checked = false;
			checkBoxChannel2.Checked = false;
			checkBoxChannel3.Checked = false;
			checkBoxChannel4.Checked = false;

			ConfigBase.OnChanged();
		}

		/// <summary>
		/// Each existing channel shows its BlankResult passed through Units.ApplyCorrection, with
		/// at most six decimals: 0.1234567 shows as 0.123457 and 2 shows as 2.
		/// </summary>
		private void UpdateFactors()
		{
			double weight = Devices.Current.GetConfig().BlankWeight;

			if(Channel.Instance.IsChannel(0))
				textBoxFactor1.Text = Units.ApplyCorrection(Channel.Instance.ChannelElement(0), Devices.Current.GetConfig().Factors[0].BlankResult, false).ToString("0.######", App.NumberFormat);
			if(Channel.Instance.IsChannel(1))
				textBoxFactor2.Text = Units.ApplyCorrection(Channel.Instance.ChannelElement(1), Devices.Current.GetConfig().Factors[1].BlankResult, false).ToString("0.######", App.NumberFormat);
			if(Channel.Instance.IsChannel(2))
				textBoxFactor3.Text = Units.ApplyCorrection(Channel.Instance.ChannelElement(2), Devices.Current.GetConfig().Factors[2].BlankResult, false).ToString("0.######", App.NumberFormat);
			if(Channel.Instance.IsChannel(3))
				textBoxFactor4.Text = Units.ApplyCorrection(Channel.Instance.ChannelElement(3), Devices.Current.GetConfig().Factors[3].BlankResult, false).ToString("0.######", App.NumberFormat);

			TextBox[] textBox = new TextBox[] {textBoxDate1, textBoxDate2, textBoxDate3, textBoxDate4};

			for(int i = 0 ; i < 4 ; i ++)
				if(Channel.Instance.IsChannel(i))
				{
					long ticks = Devices.Current.GetConfig().BlankModified[i];
					// Ticks outside the DateTime range fall back to MinValue, which is far older
					// than ten days and so is always highlighted.
					DateTime date = ticks <= DateTime.MaxValue.Ticks && ticks >= DateTime.MinValue.Ticks ? new DateTime(ticks) : DateTime.MinValue;
					// Day, month, hour and minute only; no year is shown.
					textBox[i].Text = date.ToString("dd.MM HH:mm");
					// A stamp under ten days old keeps the normal control colour. For example, 3
					// days gives the normal colour, while 11 days gives salmon.
					textBox[i].BackColor = DateTime.Now.Ticks - date.Ticks < 10L * TimeSpan.TicksPerDay ? System.Drawing.SystemColors.Control : Color.Salmon;
				}
		}

		private void huttonHelp_Click(object sender, System.EventArgs e)
		{
			Help.DisplayTopic(this);
		}

		private void FormBlankValue_Closed(object sender, EventArgs e)
		{
			// Saved on close so the constructor can restore the same common unit next time.
			_state.UnitIndex = comboBoxUnits.SelectedIndex;
		}
	}
}
