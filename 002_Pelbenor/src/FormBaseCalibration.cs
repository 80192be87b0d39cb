/*
 * Runs a dialog that sets base calibration factors for up to four channels of the current device,
 * for the ids passed in. The constructor shows only the channels Channel.Instance reports, fills
 * each channel's unit list and shows its stored factor through UpdateFactors. Apply parses each
 * checked channel's value, converts it from the common unit to that channel's unit and hands all
 * four values to DoBaseCalibration, with NaN for unchecked channels. Reset writes 1.0 straight
 * into the checked channels' factors. Window position and the common unit choice go back into the
 * FormState obtained from Profile.Instance.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Pelbenor
{
	/// <summary>
	/// Summary description for FormBaseCalibration.
	/// </summary>
	public class FormBaseCalibration : Form
	{
		#region Form, Serializable class
		/// <summary>
		/// Public fields are what XmlSerializer writes; the defaults apply to a freshly constructed
		/// state.
		/// </summary>
		[XmlTypeAttribute("FormBaseCalibrationState")]
		public class FormState
		{
			public int Left = 100;
			public int Top = 100;
			public int UnitIndex = 0;
		}

		/// <summary>
		/// Taken from the profile in the constructor, then updated by the Move and Closed handlers.
		/// </summary>
		private FormState _state = null;
		/// <summary>
		/// Not read here, only passed unchanged to DoBaseCalibration.
		/// </summary>
		private DateTime[] _ids = null;

		#endregion

		#region Form, Initialize
		public FormBaseCalibration(DateTime[] ids)
		{
			InitializeComponent();
			this.Icon = App.Icon;
			_state = Profile.Instance.FormBaseCalibrationState;
			this.Location = new System.Drawing.Point(_state.Left, _state.Top);
			_ids = ids;
			
			// Each channel's row is set up only when that channel exists, so absent channels keep
			// the visibility the designer resources give them.
			if( Channel.Instance.IsChannel(0) )
			{
				checkBoxChannel1.Visible = true;
				checkBoxChannel1.Text = Channel.Instance.ChannelName(0);
				textBoxChannel1.Visible = true;
				textBoxFactor1.Visible = true;
				comboBox1.Visible = true;
				comboBox1.DataSource = Units.GetElementsList(0);
				comboBox1.SelectedIndex = Units.GetElementsIndex(0);
			}
			if( Channel.Instance.IsChannel(1) )
			{
				checkBoxChannel2.Visible = true;
				checkBoxChannel2.Text = Channel.Instance.ChannelName(1);
				textBoxChannel2.Visible = true;
				textBoxFactor2.Visible = true;
				comboBox2.Visible = true;
				comboBox2.DataSource = Units.GetElementsList(1);
				comboBox2.SelectedIndex = Units.GetElementsIndex(1);
			}
			if( Channel.Instance.IsChannel(2) )
			{
				checkBoxChannel3.Visible = true;
				checkBoxChannel3.Text = Channel.Instance.ChannelName(2);
				textBoxChannel3.Visible = true;
				textBoxFactor3.Visible = true;
				comboBox3.Visible = true;
				comboBox3.DataSource = Units.GetElementsList(2);
				comboBox3.SelectedIndex = Units.GetElementsIndex(2);
			}
			if( Channel.Instance.IsChannel(3) )
			{
				checkBoxChannel4.Visible = true;
				checkBoxChannel4.Text = Channel.Instance.ChannelName(3);
				textBoxChannel4.Visible = true;
				textBoxFactor4.Visible = true;
				comboBox4.Visible = true;
				comboBox4.DataSource = Units.GetElementsList(3);
				comboBox4.SelectedIndex = Units.GetElementsIndex(3);
			}

			UpdateFactors();

			comboBoxUnits.DataSource = Units.GetCommonList();
			// A saved index beyond the list falls back to 0, for example saved 5 with 3 entries
			// gives 0.
			comboBoxUnits.SelectedIndex = _state.UnitIndex < comboBoxUnits.Items.Count ? _state.UnitIndex : 0;
		}
		#endregion

		#region Form, Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}
		#endregion

		#region Form, Designer generated code
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.GroupBox groupBox2;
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
		private Hutton huttonApply;
		private Hutton huttonReset;
		private Hutton huttonClose;
		private Hutton huttonHelp;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.ComboBox comboBox3;
		private System.Windows.Forms.ComboBox comboBox4;
		private System.Windows.Forms.ComboBox comboBoxUnits;
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// All four buttons share hutton_HelpEvent and all four checkboxes share
		/// checkBoxChannel_CheckedChanged; huttonClose is also the CancelButton, so Escape closes
		/// the form.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBaseCalibration));
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.huttonReset = new Pelbenor.Hutton();
			this.huttonClose = new Pelbenor.Hutton();
			this.huttonApply = new Pelbenor.Hutton();
			this.huttonHelp = new Pelbenor.Hutton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.textBoxFactor4 = new System.Windows.Forms.TextBox();
			this.textBoxFactor3 = new System.Windows.Forms.TextBox();
			this.textBoxFactor2 = new System.Windows.Forms.TextBox();
			this.textBoxFactor1 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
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
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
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
			this.groupBox2.Controls.Add(this.huttonReset);
			this.groupBox2.Controls.Add(this.huttonClose);
			this.groupBox2.Controls.Add(this.huttonApply);
			this.groupBox2.Controls.Add(this.huttonHelp);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
			// 
			// huttonReset
			// 
			this.huttonReset.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.huttonReset, "huttonReset");
			this.huttonReset.Name = "huttonReset";
			this.toolTip.SetToolTip(this.huttonReset, resources.GetString("huttonReset.ToolTip"));
			this.huttonReset.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonReset.Click += new System.EventHandler(this.huttonReset_Click);
			// 
			// huttonClose
			// 
			this.huttonClose.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.huttonClose, "huttonClose");
			this.huttonClose.Name = "huttonClose";
			this.toolTip.SetToolTip(this.huttonClose, resources.GetString("huttonClose.ToolTip"));
			this.huttonClose.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonClose.Click += new System.EventHandler(this.huttonClose_Click);
			// 
			// huttonApply
			// 
			this.huttonApply.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.huttonApply, "huttonApply");
			this.huttonApply.Name = "huttonApply";
			this.toolTip.SetToolTip(this.huttonApply, resources.GetString("huttonApply.ToolTip"));
			this.huttonApply.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonApply.Click += new System.EventHandler(this.huttonApply_Click);
			// 
			// huttonHelp
			// 
			this.huttonHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.huttonHelp, "huttonHelp");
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
			this.groupBox1.Controls.Add(this.textBoxFactor1);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label2);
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
			// FormBaseCalibration
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.huttonClose;
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBaseCalibration";
			this.ShowInTaskbar = false;
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Closed += new System.EventHandler(this.FormBaseCalibration_Closed);
			this.Move += new System.EventHandler(this.FormBaseCalibration_Move);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region Form, Update
		/// <summary>
		/// Reads the factors again from the device config each time, only for present channels;
		/// casting to float limits the text to float precision.
		/// </summary>
		private void UpdateFactors()
		{
			if( Channel.Instance.IsChannel(0) )
				textBoxFactor1.Text = ((float)Devices.Current.GetConfig().Factors[0].BaseCalibration).ToString("G", App.NumberFormat);
			if( Channel.Instance.IsChannel(1) )
				textBoxFactor2.Text = ((float)Devices.Current.GetConfig().Factors[1].BaseCalibration).ToString("G", App.NumberFormat);
			if( Channel.Instance.IsChannel(2) )
				textBoxFactor3.Text = ((float)Devices.Current.GetConfig().Factors[2].BaseCalibration).ToString("G", App.NumberFormat);
			if( Channel.Instance.IsChannel(3) )
				textBoxFactor4.Text = ((float)Devices.Current.GetConfig().Factors[3].BaseCalibration).ToString("G", App.NumberFormat);
		}
		#endregion

		#region Form, Help
		/// <summary>
		/// The localized text goes both to the status bar and to the tooltip of the control that
		/// raised the event.
		/// </summary>
		private void hutton_HelpEvent(object sender, string id)
		{
			string str = Lngo.Txt(id);
			statusBar.Text = str;
			toolTip.SetToolTip(sender as Control, str);
		}
		#endregion

		#region Form, Button
		private void huttonApply_Click(object sender, System.EventArgs e)
		{
			// NaN marks a channel that was not checked and should be left out.
			double[] channelValues = new double[]{ Double.NaN, Double.NaN, Double.NaN, Double.NaN };
			
			if( checkBoxChannel1.Checked == true )
			{
				try
				{
					// Replacing commas lets "1,5" and "1.5" both reach Parse as "1.5".
					channelValues[0] = double.Parse(textBoxChannel1.Text.Replace(',', '.'), App.NumberFormat);
					// Zero or negative values are sent to the catch, the same path as unparsable
					// text.
					if( channelValues[0] <= 0.0 )
						throw new Exception();
					// Converts from the common unit to the channel's unit; value 2, common factor
					// 10 and element factor 5 give 2 × 10 / 5 = 4.
					channelValues[0] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(0, comboBox1.SelectedIndex);
				}
				catch
				{
					// The first bad channel stops the whole apply: focus moves to its box and no
					// channel is calibrated.
					textBoxChannel1.Focus();
					return;
				}
			}
			if( checkBoxChannel2.Checked == true )
			{
				try
				{
					channelValues[1] = double.Parse(textBoxChannel2.Text.Replace(',', '.'), App.NumberFormat);
					if( channelValues[1] <= 0.0 )
						throw new Exception();
					channelValues[1] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(1, comboBox2.SelectedIndex);
				}
				catch
				{
					textBoxChannel2.Focus();
					return;
				}
			}
			if( checkBoxChannel3.Checked == true )
			{
				try
				{
					channelValues[2] = double.Parse(textBoxChannel3.Text.Replace(',', '.'), App.NumberFormat);
					if( channelValues[2] <= 0.0 )
						throw new Exception();
					channelValues[2] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(2, comboBox3.SelectedIndex);
				}
				catch
				{
					textBoxChannel3.Focus();
					return;
				}
			}
			if( checkBoxChannel4.Checked == true )
			{
				try
				{
					channelValues[3] = double.Parse(textBoxChannel4.Text.Replace(',', '.'), App.NumberFormat);
					if( channelValues[3] <= 0.0 )
						throw new Exception();
					channelValues[3] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(3, comboBox4.SelectedIndex);
				}
				catch
				{
					textBoxChannel4.Focus();
					return;
				}
			}
			Devices.Current.DoBaseCalibration(_ids, channelValues);
			// Clearing the checkboxes raises CheckedChanged, which disables Apply once all four
			// are off.
			UpdateFactors();
			checkBoxChannel1.Checked = false;
			checkBoxChannel2.Checked = false;
			checkBoxChannel3.Checked = false;
			checkBoxChannel4.Checked = false;
			textBoxChannel1.Text = null;
			textBoxChannel2.Text = null;
			textBoxChannel3.Text = null;
			textBoxChannel4.Text = null;
			// Tells the rest of the program the configuration changed after the factors were
			// rewritten.
			ConfigBase.OnChanged();
		}

		/// <summary>
		/// Closing raises Closed, where the selected unit is saved.
		/// </summary>
		private void huttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		#region Form, Check
		/// <summary>
		/// Keeps the saved position current on every move, so it is already stored when the form
		/// closes.
		/// </summary>
		private void FormBaseCalibration_Move(object sender, System.EventArgs e)
		{
			_state.Left = Left;
			_state.Top = Top;
		}

		private void checkBoxChannel_CheckedChanged(object sender, System.EventArgs e)
		{
			// Apply is usable only while at least one channel is checked.
			huttonApply.Enabled = checkBoxChannel1.Checked || checkBoxChannel2.Checked  || checkBoxChannel3.Checked || checkBoxChannel4.Checked;
		}
		
		/// <summary>
		/// Writes 1.0 directly without calling DoBaseCalibration, and leaves the checkboxes and
		/// entered values as they are.
		/// </summary>
		private void huttonReset_Click(object sender, EventArgs e)
		{
			if( checkBoxChannel1.Checked == true )
				Devices.Current.GetConfig().Factors[0].BaseCalibration = 1.0;
			if( checkBoxChannel2.Checked == true )
				Devices.Current.GetConfig().Factors[1].BaseCalibration = 1.0;
			if( checkBoxChannel3.Checked == true )
				Devices.Current.GetConfig().Factors[2].BaseCalibration = 1.0;
			if( checkBoxChannel4.Checked == true )
				Devices.Current.GetConfig().Factors[3].BaseCalibration = 1.0;
			UpdateFactors();
			ConfigBase.OnChanged();
		}

		private void huttonHelp_Click(object sender, EventArgs e)
		{
			Help.DisplayTopic(this);
		}

		/// <summary>
		/// Stored so the next dialog opens with the same common unit.
		/// </summary>
		private void FormBaseCalibration_Closed(object sender, System.EventArgs e)
		{
			_state.UnitIndex = comboBoxUnits.SelectedIndex;
		}
		#endregion
	}
}
