/*
 * Declares the form's controls and builds and wires them in InitializeComponent. UpdateFactors
 * redraws each present channel's factor and last-modified time from the current device config, and
 * the constructor, Apply and Reset all call it after factors change.
 */
namespace Pelbenor {
	partial class FormCalibration {
		private System.Windows.Forms.GroupBox groupBox1;

		private System.Windows.Forms.TextBox textBoxChannel1;
		private System.Windows.Forms.CheckBox checkBoxChannel1;

		private System.Windows.Forms.TextBox textBoxChannel2;
		private System.Windows.Forms.CheckBox checkBoxChannel2;

		private System.Windows.Forms.TextBox textBoxChannel3;
		private System.Windows.Forms.CheckBox checkBoxChannel3;

		private System.Windows.Forms.TextBox textBoxChannel4;
		private System.Windows.Forms.CheckBox checkBoxChannel4;

		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.ToolTip toolTip;

		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxFactor1;
		private System.Windows.Forms.TextBox textBoxFactor2;

		private System.Windows.Forms.TextBox textBoxFactor3;
		private System.Windows.Forms.TextBox textBoxFactor4;

		private Hutton huttonApply;
		private System.Windows.Forms.Label labelNow;

		private Hutton huttonReset;
		private Hutton huttonClose;
		private System.Windows.Forms.GroupBox groupBoxPowerUser;
		private Hutton huttonHelp;
		private System.Windows.Forms.ComboBox comboBoxUnits;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.ComboBox comboBox3;
		private System.Windows.Forms.ComboBox comboBox4;
		private System.Windows.Forms.TextBox textBoxDate4;
		private System.Windows.Forms.TextBox textBoxDate3;
		private System.Windows.Forms.TextBox textBoxDate2;
		private System.Windows.Forms.TextBox textBoxDate1;
		private System.Windows.Forms.Label label1;

		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Disposes the container that owns the tooltip before the base form releases its controls.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) if( components != null ) components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Layout and text come from the form's resources. All four channel checkboxes share one
		/// CheckedChanged handler, and every Hutton sends HelpEvent to hutton_HelpEvent. Close is
		/// also the CancelButton, so Escape closes the form. Closed and Move are hooked for the
		/// range check and for saving the position.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCalibration));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.comboBoxUnits = new System.Windows.Forms.ComboBox();
			this.textBoxDate4 = new System.Windows.Forms.TextBox();
			this.textBoxFactor4 = new System.Windows.Forms.TextBox();
			this.textBoxDate3 = new System.Windows.Forms.TextBox();
			this.textBoxFactor3 = new System.Windows.Forms.TextBox();
			this.textBoxDate2 = new System.Windows.Forms.TextBox();
			this.textBoxFactor2 = new System.Windows.Forms.TextBox();
			this.textBoxDate1 = new System.Windows.Forms.TextBox();
			this.textBoxFactor1 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labelNow = new System.Windows.Forms.Label();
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
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.huttonClose = new Pelbenor.Hutton();
			this.huttonApply = new Pelbenor.Hutton();
			this.huttonHelp = new Pelbenor.Hutton();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBoxPowerUser = new System.Windows.Forms.GroupBox();
			this.huttonReset = new Pelbenor.Hutton();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBoxPowerUser.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBox1);
			this.groupBox1.Controls.Add(this.comboBoxUnits);
			this.groupBox1.Controls.Add(this.textBoxDate4);
			this.groupBox1.Controls.Add(this.textBoxFactor4);
			this.groupBox1.Controls.Add(this.textBoxDate3);
			this.groupBox1.Controls.Add(this.textBoxFactor3);
			this.groupBox1.Controls.Add(this.textBoxDate2);
			this.groupBox1.Controls.Add(this.textBoxFactor2);
			this.groupBox1.Controls.Add(this.textBoxDate1);
			this.groupBox1.Controls.Add(this.textBoxFactor1);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.labelNow);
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
			// comboBoxUnits
			// 
			resources.ApplyResources(this.comboBoxUnits, "comboBoxUnits");
			this.comboBoxUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUnits.Name = "comboBoxUnits";
			this.toolTip.SetToolTip(this.comboBoxUnits, resources.GetString("comboBoxUnits.ToolTip"));
			// 
			// textBoxDate4
			// 
			resources.ApplyResources(this.textBoxDate4, "textBoxDate4");
			this.textBoxDate4.Name = "textBoxDate4";
			this.textBoxDate4.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxDate4, resources.GetString("textBoxDate4.ToolTip"));
			// 
			// textBoxFactor4
			// 
			resources.ApplyResources(this.textBoxFactor4, "textBoxFactor4");
			this.textBoxFactor4.Name = "textBoxFactor4";
			this.textBoxFactor4.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxFactor4, resources.GetString("textBoxFactor4.ToolTip"));
			// 
			// textBoxDate3
			// 
			resources.ApplyResources(this.textBoxDate3, "textBoxDate3");
			this.textBoxDate3.Name = "textBoxDate3";
			this.textBoxDate3.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxDate3, resources.GetString("textBoxDate3.ToolTip"));
			// 
			// textBoxFactor3
			// 
			resources.ApplyResources(this.textBoxFactor3, "textBoxFactor3");
			this.textBoxFactor3.Name = "textBoxFactor3";
			this.textBoxFactor3.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxFactor3, resources.GetString("textBoxFactor3.ToolTip"));
			// 
			// textBoxDate2
			// 
			resources.ApplyResources(this.textBoxDate2, "textBoxDate2");
			this.textBoxDate2.Name = "textBoxDate2";
			this.textBoxDate2.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxDate2, resources.GetString("textBoxDate2.ToolTip"));
			// 
			// textBoxFactor2
			// 
			resources.ApplyResources(this.textBoxFactor2, "textBoxFactor2");
			this.textBoxFactor2.Name = "textBoxFactor2";
			this.textBoxFactor2.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxFactor2, resources.GetString("textBoxFactor2.ToolTip"));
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
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Name = "label1";
			this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// labelNow
			// 
			resources.ApplyResources(this.labelNow, "labelNow");
			this.labelNow.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelNow.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelNow.Name = "labelNow";
			this.toolTip.SetToolTip(this.labelNow, resources.GetString("labelNow.ToolTip"));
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
			// statusBar
			// 
			resources.ApplyResources(this.statusBar, "statusBar");
			this.statusBar.Name = "statusBar";
			this.statusBar.SizingGrip = false;
			this.toolTip.SetToolTip(this.statusBar, resources.GetString("statusBar.ToolTip"));
			// 
			// groupBoxPowerUser
			// 
			resources.ApplyResources(this.groupBoxPowerUser, "groupBoxPowerUser");
			this.groupBoxPowerUser.Controls.Add(this.huttonReset);
			this.groupBoxPowerUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxPowerUser.Name = "groupBoxPowerUser";
			this.groupBoxPowerUser.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxPowerUser, resources.GetString("groupBoxPowerUser.ToolTip"));
			// 
			// huttonReset
			// 
			resources.ApplyResources(this.huttonReset, "huttonReset");
			this.huttonReset.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonReset.Name = "huttonReset";
			this.toolTip.SetToolTip(this.huttonReset, resources.GetString("huttonReset.ToolTip"));
			this.huttonReset.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonReset.Click += new System.EventHandler(this.huttonReset_Click);
			// 
			// FormCalibration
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
			this.Name = "FormCalibration";
			this.ShowInTaskbar = false;
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Closed += new System.EventHandler(this.FormCalibration_Closed);
			this.Move += new System.EventHandler(this.FormCalibration_Move);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBoxPowerUser.ResumeLayout(false);
			this.ResumeLayout(false);

		}



		/// <summary>
		/// For each present channel, writes the factor with up to six decimals and bolds it when it
		/// lies outside 0.5 to 2. labelNow turns red if any factor is outside the range, and
		/// otherwise goes back to the normal text color.
		/// </summary>
		private void UpdateFactors() {
			bool warning = false;

			if (Channel.Instance.IsChannel(0)) {
				textBoxFactor1.Text = Devices.Current.GetConfig().Factors[0].Calibration.ToString("0.######", App.NumberFormat);

				if (Devices.Current.GetConfig().Factors[0].Calibration > _max || Devices.Current.GetConfig().Factors[0].Calibration < _min) {
					// A new Font is built each time from the box's current font, so only the style
					// changes, not the family or size.
					textBoxFactor1.Font = new System.Drawing.Font(textBoxFactor1.Font, System.Drawing.FontStyle.Bold);
					warning = true;
				} else textBoxFactor1.Font = new System.Drawing.Font(textBoxFactor1.Font, System.Drawing.FontStyle.Regular);
			}

			if (Channel.Instance.IsChannel(1)) {
				textBoxFactor2.Text = Devices.Current.GetConfig().Factors[1].Calibration.ToString("0.######", App.NumberFormat);

				if (Devices.Current.GetConfig().Factors[1].Calibration > _max || Devices.Current.GetConfig().Factors[1].Calibration < _min) {
					textBoxFactor2.Font = new System.Drawing.Font(textBoxFactor2.Font, System.Drawing.FontStyle.Bold);
					warning = true;
				} else textBoxFactor2.Font = new System.Drawing.Font(textBoxFactor2.Font, System.Drawing.FontStyle.Regular);
			}

			if (Channel.Instance.IsChannel(2)) {
				textBoxFactor3.Text = Devices.Current.GetConfig().Factors[2].Calibration.ToString("0.######", App.NumberFormat);

				if (Devices.Current.GetConfig().Factors[2].Calibration > _max || Devices.Current.GetConfig().Factors[2].Calibration < _min) {
					textBoxFactor3.Font = new System.Drawing.Font(textBoxFactor3.Font, System.Drawing.FontStyle.Bold);
					warning = true;
				} else textBoxFactor3.Font = new System.Drawing.Font(textBoxFactor3.Font, System.Drawing.FontStyle.Regular);
			}

			if (Channel.Instance.IsChannel(3)) {
				textBoxFactor4.Text = Devices.Current.GetConfig().Factors[3].Calibration.ToString("0.######", App.NumberFormat);

				if (Devices.Current.GetConfig().Factors[3].Calibration > _max || Devices.Current.GetConfig().Factors[3].Calibration < _min) {
					textBoxFactor4.Font = new System.Drawing.Font(textBoxFactor4.Font, System.Drawing.FontStyle.Bold);
					warning = true;
				} else textBoxFactor4.Font = new System.Drawing.Font(textBoxFactor4.Font, System.Drawing.FontStyle.Regular);
			}

			if (warning) labelNow.ForeColor = System.Drawing.Color.Red;
			else labelNow.ForeColor = System.Drawing.SystemColors.ControlText;



			// Puts the date boxes in an array so one loop can serve all four channels.
			System.Windows.Forms.TextBox[] textBoxDate = new System.Windows.Forms.TextBox[4] { textBoxDate1, textBoxDate2, textBoxDate3, textBoxDate4 };

			for (int i = 0; i < 4; i++) { 
				if (Channel.Instance.IsChannel(i)) { 
					long d = Devices.Current.GetConfig().CalibrationModified[i];
					// Stored ticks outside DateTime's range fall back to MinValue instead of
					// throwing in the constructor.
					System.DateTime date = d <= System.DateTime.MaxValue.Ticks && d >= System.DateTime.MinValue.Ticks ? new System.DateTime(d) : System.DateTime.MinValue;
					// The pattern has no year, so only day, month and time show.
					textBoxDate[i].Text = date.ToString("dd.MM HH:mm");
					// 864000000000 ticks of 100 ns make 86,400 seconds, one day. A timestamp older
					// than a day, including the MinValue fallback, gets a salmon background.
					textBoxDate[i].BackColor = System.DateTime.Now.Ticks - date.Ticks < 864000000000 ? System.Drawing.SystemColors.Control : System.Drawing.Color.Salmon;
				}
			}
		}

	}
}
