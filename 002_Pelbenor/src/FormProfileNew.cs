/*
 * Implements a dialog that collects the settings for a new profile: a name, a device, a channel
 * configuration, a device type and optional feature flags. Picking a device refills the channel
 * and type lists and shows that device's picture. Picking a type clears every option check box and
 * shows only those whose type list names it. Static getters read the controls of the most recently
 * constructed form, so other code can query the choices while Profile.CreateNew runs. Window size,
 * position and maximized state are stored in ConfigGlobal and restored on the next opening.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Pelbenor
{
	public class FormProfileNew : XForm
	{
		/// <summary>
		/// Assigned only when App.IsLng is true; the static getters dereference it, so they throw
		/// while it is still null.
		/// </summary>
		static FormProfileNew _instance;

		System.ComponentModel.IContainer components = null;

		XTableLayoutPanel xTableLayoutPanel;
		XLabel xLabelName;
		XTextBox xTextBoxName;
		XLabel xLabelDevice;
		XComboBox xComboBoxDevice;
		XLabel xLabelOptions;
		XTableLayoutPanel xTableLayoutPanelOptions;
		XLabel xLabelChannels;
		XComboBox xComboBoxChannels;
		XLabel xLabelType;
		XComboBox xComboBoxType;
		XButton xButtonOk;
		PictureBox pictureBoxDevice;
		XCheckBox xCheckBoxLoader;
		XCheckBox xCheckBoxGasSaving;
		XCheckBox xCheckBoxNewIR;
		XCheckBox xCheckBoxNewTC;
		XCheckBox xCheckBoxDivertingValve;
		XCheckBox xCheckBoxIRF;
		XCheckBox xCheckBoxTIC;

		/// <summary>
		/// Each getter reads the live control, so a form constructed later replaces the one these
		/// values come from.
		/// </summary>
		public static string GetName => _instance.xTextBoxName.Text;
		public static string GetDevice => _instance.xComboBoxDevice.Text;
		public static string GetChannels => _instance.xComboBoxChannels.Text;
		public static string GetDeviceType => _instance.xComboBoxType.Text;
		public static bool GetLoader => _instance.xCheckBoxLoader.Checked;
		public static bool GetGasSaving => _instance.xCheckBoxGasSaving.Checked;
		public static bool GetNewIR => _instance.xCheckBoxNewIR.Checked;
		public static bool GetNewTC => _instance.xCheckBoxNewTC.Checked;
		public static bool GetDivertingValve => _instance.xCheckBoxDivertingValve.Checked;
		public static bool GetIRFurnace => _instance.xCheckBoxIRF.Checked;
		public static bool GetTICFurnace => _instance.xCheckBoxTIC.Checked;

		public FormProfileNew()
		{
			InitializeComponent();
			Lng.ParentAdd(this, components);

			// When App.IsLng is false the constructor stops here, skipping the icon, the saved
			// geometry, the device list and the _instance assignment.
			if (!App.IsLng) return;

			_instance = this;

			Icon = App.Icon;

			xButtonOk.Image = Res.GetImage("Buttons.Ok.ico");

			// A stored width of 0 is taken as "no geometry saved yet", so the form opens centred.
			if (ConfigGlobal.Instance.FormProfileNewW == 0) StartPosition = FormStartPosition.CenterScreen;
			else
			{
				if (ConfigGlobal.Instance.FormProfileNewM) WindowState = FormWindowState.Maximized;
				Location = new Point(ConfigGlobal.Instance.FormProfileNewX, ConfigGlobal.Instance.FormProfileNewY);
				Size = new Size(ConfigGlobal.Instance.FormProfileNewW, ConfigGlobal.Instance.FormProfileNewH);
			}

			xComboBoxDevice.Items.AddRange(Devices.DisplayNames);
			// Setting index 0 raises SelectedIndexChanged, which fills the channels, types and
			// picture before the form is shown; an empty device list would make this throw.
			xComboBoxDevice.SelectedIndex = 0;
		}

		void FormProfileNew_SizeChanged(object sender, EventArgs e)
		{
			// Only normal-state bounds are saved, so maximizing does not overwrite the size to
			// restore, while the maximized flag is recorded on every change.
			if (WindowState == FormWindowState.Normal)
			{
				ConfigGlobal.Instance.FormProfileNewW = Width;
				ConfigGlobal.Instance.FormProfileNewH = Height;
			}
			ConfigGlobal.Instance.FormProfileNewM = WindowState == FormWindowState.Maximized;
		}

		void FormProfileNew_LocationChanged(object sender, EventArgs e)
		{
			if (WindowState == FormWindowState.Normal)
			{
				ConfigGlobal.Instance.FormProfileNewX = Left;
				ConfigGlobal.Instance.FormProfileNewY = Top;
			}
		}

		void xComboBoxDevice_SelectedIndexChanged(object sender, EventArgs e)
		{
			xComboBoxChannels.BeginUpdate();
			xComboBoxChannels.Items.Clear();
			xComboBoxChannels.Items.AddRange(Devices.GetChannels(xComboBoxDevice.Text));
			xComboBoxChannels.SelectedIndex = 0;
			xComboBoxChannels.EndUpdate();

			xComboBoxType.BeginUpdate();
			xComboBoxType.Items.Clear();
			xComboBoxType.Items.AddRange(Devices.GetNames(xComboBoxDevice.Text));
			// This raises xComboBoxType_SelectedIndexChanged, so the option visibility always
			// follows the first type of the new device.
			xComboBoxType.SelectedIndex = 0;
			xComboBoxType.EndUpdate();

			var b = Res.GetDeviceImage(xComboBoxDevice.Text);
			b.MakeTransparent();
			pictureBoxDevice.Image = b;
		}

		void xComboBoxType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Each option is unchecked before its visibility is set, so a hidden box never reports
			// true. Matching is an exact, case-sensitive lookup of the type text. For example,
			// switching from CS900 to H500 keeps Gas saving visible but cleared, and hides
			// Diverting valve.
			xCheckBoxLoader.Checked = false;
			xCheckBoxLoader.Visible = Array.IndexOf("CS2000,CS2001,CS2002,CS800,CS801,CS802,CS900,CS902".Split(','), xComboBoxType.Text) >= 0;

			xCheckBoxGasSaving.Checked = false;
			xCheckBoxGasSaving.Visible = Array.IndexOf("CS900,H500,H501".Split(','), xComboBoxType.Text) >= 0;

			xCheckBoxNewIR.Checked = false;
			xCheckBoxNewIR.Visible = Array.IndexOf("CHS500,CHS501,CS2000,CS2001,CS500,CS501,CS800,CS801,CS900,CW800,CW801,OH900,OH901,ON900,ON901,ONH2000,SC500,SC800".Split(','), xComboBoxType.Text) >= 0;

			xCheckBoxNewTC.Checked = false;
			xCheckBoxNewTC.Visible = Array.IndexOf("OH901,ON901,ONH2000".Split(','), xComboBoxType.Text) >= 0;

			xCheckBoxDivertingValve.Checked = false;
			xCheckBoxDivertingValve.Visible = Array.IndexOf("CS900".Split(','), xComboBoxType.Text) >= 0;

			xCheckBoxIRF.Checked = false;
			xCheckBoxIRF.Visible = Array.IndexOf("H502,CW802,SC802".Split(','), xComboBoxType.Text) >= 0;

			xCheckBoxTIC.Checked = false;
			xCheckBoxTIC.Visible = Array.IndexOf("CS501,CS502,CW802".Split(','), xComboBoxType.Text) >= 0;
		}

		void xTextBoxName_TextChanged(object sender, EventArgs e)
		{
			// The designer starts the button disabled, so OK stays unavailable until
			// Profile.IsValidName accepts the text.
			xButtonOk.Enabled = Profile.IsValidName(xTextBoxName.Text);
		}

		void xCheckBoxOptions_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelOptions);
		}

		void xButtonOk_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanel);
			// Runs before Close, so the static getters still read this form's controls.
			Profile.CreateNew();
			DialogResult = DialogResult.OK;
			Close();
		}

		void FormProfileNew_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Pairs with the Lng.ParentAdd call in the constructor.
			Lng.ParentDelete(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out a seven-row table whose sixth row stretches; the picture spans all rows of the
		/// third column, and the options sit in a nested auto-sized table.
		/// </summary>
		void InitializeComponent()
		{
			this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
			this.xLabelName = new Pelbenor.XLabel();
			this.xTextBoxName = new Pelbenor.XTextBox();
			this.xLabelDevice = new Pelbenor.XLabel();
			this.xComboBoxDevice = new Pelbenor.XComboBox();
			this.xLabelChannels = new Pelbenor.XLabel();
			this.xComboBoxChannels = new Pelbenor.XComboBox();
			this.xLabelOptions = new Pelbenor.XLabel();
			this.xLabelType = new Pelbenor.XLabel();
			this.xComboBoxType = new Pelbenor.XComboBox();
			this.xTableLayoutPanelOptions = new Pelbenor.XTableLayoutPanel();
			this.xCheckBoxLoader = new Pelbenor.XCheckBox();
			this.xCheckBoxGasSaving = new Pelbenor.XCheckBox();
			this.xCheckBoxNewIR = new Pelbenor.XCheckBox();
			this.xCheckBoxNewTC = new Pelbenor.XCheckBox();
			this.xCheckBoxDivertingValve = new Pelbenor.XCheckBox();
			this.xCheckBoxIRF = new Pelbenor.XCheckBox();
			this.xCheckBoxTIC = new Pelbenor.XCheckBox();
			this.pictureBoxDevice = new System.Windows.Forms.PictureBox();
			this.xButtonOk = new Pelbenor.XButton();
			this.xTableLayoutPanel.SuspendLayout();
			this.xTableLayoutPanelOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDevice)).BeginInit();
			this.SuspendLayout();
			// 
			// xTableLayoutPanel
			// 
			this.xTableLayoutPanel.ColumnCount = 3;
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
			this.xTableLayoutPanel.Controls.Add(this.xLabelName, 0, 0);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxName, 1, 0);
			this.xTableLayoutPanel.Controls.Add(this.xLabelDevice, 0, 1);
			this.xTableLayoutPanel.Controls.Add(this.xComboBoxDevice, 1, 1);
			this.xTableLayoutPanel.Controls.Add(this.xLabelChannels, 0, 2);
			this.xTableLayoutPanel.Controls.Add(this.xComboBoxChannels, 1, 2);
			this.xTableLayoutPanel.Controls.Add(this.xLabelOptions, 0, 4);
			this.xTableLayoutPanel.Controls.Add(this.xLabelType, 0, 3);
			this.xTableLayoutPanel.Controls.Add(this.xComboBoxType, 1, 3);
			this.xTableLayoutPanel.Controls.Add(this.xTableLayoutPanelOptions, 1, 4);
			this.xTableLayoutPanel.Controls.Add(this.pictureBoxDevice, 2, 0);
			this.xTableLayoutPanel.Controls.Add(this.xButtonOk, 0, 6);
			this.xTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanel.Name = "xTableLayoutPanel";
			this.xTableLayoutPanel.RowCount = 7;
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.Size = new System.Drawing.Size(512, 283);
			this.xTableLayoutPanel.TabIndex = 0;
			// 
			// xLabelName
			// 
			this.xLabelName.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelName.Location = new System.Drawing.Point(23, 4);
			this.xLabelName.Name = "xLabelName";
			this.xLabelName.Size = new System.Drawing.Size(34, 14);
			this.xLabelName.TabIndex = 0;
			this.xLabelName.Text = "Name";
			this.xLabelName.Tooltip = "Enter unique profile name";
			// 
			// xTextBoxName
			// 
			this.xTextBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxName.Location = new System.Drawing.Point(81, 3);
			this.xTextBoxName.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.xTextBoxName.Name = "xTextBoxName";
			this.xTextBoxName.Size = new System.Drawing.Size(129, 20);
			this.xTextBoxName.TabIndex = 0;
			this.xTextBoxName.TextChanged += new System.EventHandler(this.xTextBoxName_TextChanged);
			// 
			// xLabelDevice
			// 
			this.xLabelDevice.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelDevice.Location = new System.Drawing.Point(21, 26);
			this.xLabelDevice.Name = "xLabelDevice";
			this.xLabelDevice.Size = new System.Drawing.Size(39, 14);
			this.xLabelDevice.TabIndex = 0;
			this.xLabelDevice.Text = "Device";
			this.xLabelDevice.Tooltip = "Select device";
			// 
			// xComboBoxDevice
			// 
			this.xComboBoxDevice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xComboBoxDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.xComboBoxDevice.FormattingEnabled = true;
			this.xComboBoxDevice.Location = new System.Drawing.Point(81, 23);
			this.xComboBoxDevice.Margin = new System.Windows.Forms.Padding(0);
			this.xComboBoxDevice.Name = "xComboBoxDevice";
			this.xComboBoxDevice.Size = new System.Drawing.Size(129, 21);
			this.xComboBoxDevice.TabIndex = 1;
			this.xComboBoxDevice.SelectedIndexChanged += new System.EventHandler(this.xComboBoxDevice_SelectedIndexChanged);
			// 
			// xLabelChannels
			// 
			this.xLabelChannels.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelChannels.Location = new System.Drawing.Point(14, 47);
			this.xLabelChannels.Name = "xLabelChannels";
			this.xLabelChannels.Size = new System.Drawing.Size(52, 14);
			this.xLabelChannels.TabIndex = 0;
			this.xLabelChannels.Text = "Channels";
			this.xLabelChannels.Tooltip = "Select channel configuration";
			// 
			// xComboBoxChannels
			// 
			this.xComboBoxChannels.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xComboBoxChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.xComboBoxChannels.FormattingEnabled = true;
			this.xComboBoxChannels.Location = new System.Drawing.Point(81, 44);
			this.xComboBoxChannels.Margin = new System.Windows.Forms.Padding(0);
			this.xComboBoxChannels.Name = "xComboBoxChannels";
			this.xComboBoxChannels.Size = new System.Drawing.Size(129, 21);
			this.xComboBoxChannels.TabIndex = 2;
			// 
			// xLabelOptions
			// 
			this.xLabelOptions.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelOptions.Location = new System.Drawing.Point(19, 141);
			this.xLabelOptions.Name = "xLabelOptions";
			this.xLabelOptions.Size = new System.Drawing.Size(43, 14);
			this.xLabelOptions.TabIndex = 0;
			this.xLabelOptions.Text = "Options";
			this.xLabelOptions.Tooltip = "Enable/disable various device options";
			// 
			// xLabelType
			// 
			this.xLabelType.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelType.Location = new System.Drawing.Point(26, 68);
			this.xLabelType.Name = "xLabelType";
			this.xLabelType.Size = new System.Drawing.Size(29, 14);
			this.xLabelType.TabIndex = 0;
			this.xLabelType.Text = "Type";
			this.xLabelType.Tooltip = "Select device type";
			// 
			// xComboBoxType
			// 
			this.xComboBoxType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xComboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.xComboBoxType.FormattingEnabled = true;
			this.xComboBoxType.Location = new System.Drawing.Point(81, 65);
			this.xComboBoxType.Margin = new System.Windows.Forms.Padding(0);
			this.xComboBoxType.Name = "xComboBoxType";
			this.xComboBoxType.Size = new System.Drawing.Size(129, 21);
			this.xComboBoxType.TabIndex = 3;
			this.xComboBoxType.SelectedIndexChanged += new System.EventHandler(this.xComboBoxType_SelectedIndexChanged);
			// 
			// xTableLayoutPanelOptions
			// 
			this.xTableLayoutPanelOptions.AutoSize = true;
			this.xTableLayoutPanelOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelOptions.ColumnCount = 1;
			this.xTableLayoutPanelOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxLoader, 0, 0);
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxGasSaving, 0, 1);
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxNewIR, 0, 2);
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxNewTC, 0, 3);
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxDivertingValve, 0, 4);
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxIRF, 0, 5);
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxTIC, 0, 6);
			this.xTableLayoutPanelOptions.Location = new System.Drawing.Point(81, 89);
			this.xTableLayoutPanelOptions.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.xTableLayoutPanelOptions.Name = "xTableLayoutPanelOptions";
			this.xTableLayoutPanelOptions.RowCount = 7;
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.Size = new System.Drawing.Size(97, 119);
			this.xTableLayoutPanelOptions.TabIndex = 4;
			// 
			// xCheckBoxLoader
			// 
			this.xCheckBoxLoader.AutoSize = true;
			this.xCheckBoxLoader.Location = new System.Drawing.Point(0, 0);
			this.xCheckBoxLoader.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxLoader.Name = "xCheckBoxLoader";
			this.xCheckBoxLoader.Size = new System.Drawing.Size(59, 17);
			this.xCheckBoxLoader.TabIndex = 0;
			this.xCheckBoxLoader.Text = "Loader";
			this.xCheckBoxLoader.Tooltip = "Add loader support";
			this.xCheckBoxLoader.UseVisualStyleBackColor = true;
			this.xCheckBoxLoader.Click += new System.EventHandler(this.xCheckBoxOptions_Click);
			// 
			// xCheckBoxGasSaving
			// 
			this.xCheckBoxGasSaving.AutoSize = true;
			this.xCheckBoxGasSaving.Location = new System.Drawing.Point(0, 17);
			this.xCheckBoxGasSaving.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxGasSaving.Name = "xCheckBoxGasSaving";
			this.xCheckBoxGasSaving.Size = new System.Drawing.Size(79, 17);
			this.xCheckBoxGasSaving.TabIndex = 1;
			this.xCheckBoxGasSaving.Text = "Gas saving";
			this.xCheckBoxGasSaving.Tooltip = "Enable gas saving";
			this.xCheckBoxGasSaving.UseVisualStyleBackColor = true;
			this.xCheckBoxGasSaving.Click += new System.EventHandler(this.xCheckBoxOptions_Click);
			// 
			// xCheckBoxNewIR
			// 
			this.xCheckBoxNewIR.AutoSize = true;
			this.xCheckBoxNewIR.Location = new System.Drawing.Point(0, 34);
			this.xCheckBoxNewIR.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxNewIR.Name = "xCheckBoxNewIR";
			this.xCheckBoxNewIR.Size = new System.Drawing.Size(62, 17);
			this.xCheckBoxNewIR.TabIndex = 2;
			this.xCheckBoxNewIR.Text = "New IR";
			this.xCheckBoxNewIR.Tooltip = "Enable new IR mode";
			this.xCheckBoxNewIR.UseVisualStyleBackColor = true;
			this.xCheckBoxNewIR.Click += new System.EventHandler(this.xCheckBoxOptions_Click);
			// 
			// xCheckBoxNewTC
			// 
			this.xCheckBoxNewTC.AutoSize = true;
			this.xCheckBoxNewTC.Location = new System.Drawing.Point(0, 51);
			this.xCheckBoxNewTC.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxNewTC.Name = "xCheckBoxNewTC";
			this.xCheckBoxNewTC.Size = new System.Drawing.Size(65, 17);
			this.xCheckBoxNewTC.TabIndex = 3;
			this.xCheckBoxNewTC.Text = "New TC";
			this.xCheckBoxNewTC.Tooltip = "Enable new TC mode";
			this.xCheckBoxNewTC.UseVisualStyleBackColor = true;
			this.xCheckBoxNewTC.Click += new System.EventHandler(this.xCheckBoxOptions_Click);
			// 
			// xCheckBoxDivertingValve
			// 
			this.xCheckBoxDivertingValve.AutoSize = true;
			this.xCheckBoxDivertingValve.Location = new System.Drawing.Point(0, 68);
			this.xCheckBoxDivertingValve.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxDivertingValve.Name = "xCheckBoxDivertingValve";
			this.xCheckBoxDivertingValve.Size = new System.Drawing.Size(97, 17);
			this.xCheckBoxDivertingValve.TabIndex = 4;
			this.xCheckBoxDivertingValve.Text = "Diverting valve";
			this.xCheckBoxDivertingValve.Tooltip = "Enable support of diverting valve";
			this.xCheckBoxDivertingValve.UseVisualStyleBackColor = true;
			this.xCheckBoxDivertingValve.Click += new System.EventHandler(this.xCheckBoxOptions_Click);
			// 
			// xCheckBoxIRF
			// 
			this.xCheckBoxIRF.AutoSize = true;
			this.xCheckBoxIRF.Location = new System.Drawing.Point(0, 85);
			this.xCheckBoxIRF.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxIRF.Name = "xCheckBoxIRF";
			this.xCheckBoxIRF.Size = new System.Drawing.Size(43, 17);
			this.xCheckBoxIRF.TabIndex = 5;
			this.xCheckBoxIRF.Text = "IRF";
			this.xCheckBoxIRF.Tooltip = "Enable support of IR furnace";
			this.xCheckBoxIRF.UseVisualStyleBackColor = true;
			this.xCheckBoxIRF.Click += new System.EventHandler(this.xCheckBoxOptions_Click);
			// 
			// xCheckBoxTIC
			// 
			this.xCheckBoxTIC.AutoSize = true;
			this.xCheckBoxTIC.Location = new System.Drawing.Point(0, 102);
			this.xCheckBoxTIC.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxTIC.Name = "xCheckBoxTIC";
			this.xCheckBoxTIC.Size = new System.Drawing.Size(43, 17);
			this.xCheckBoxTIC.TabIndex = 6;
			this.xCheckBoxTIC.Text = "TIC";
			this.xCheckBoxTIC.Tooltip = "Enable support of TIC furnace";
			this.xCheckBoxTIC.UseVisualStyleBackColor = true;
			this.xCheckBoxTIC.Click += new System.EventHandler(this.xCheckBoxOptions_Click);
			// 
			// pictureBoxDevice
			// 
			this.pictureBoxDevice.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxDevice.Location = new System.Drawing.Point(213, 3);
			this.pictureBoxDevice.Name = "pictureBoxDevice";
			this.xTableLayoutPanel.SetRowSpan(this.pictureBoxDevice, 7);
			this.pictureBoxDevice.Size = new System.Drawing.Size(296, 277);
			this.pictureBoxDevice.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBoxDevice.TabIndex = 6;
			this.pictureBoxDevice.TabStop = false;
			// 
			// xButtonOk
			// 
			this.xButtonOk.Enabled = false;
			this.xButtonOk.Location = new System.Drawing.Point(3, 257);
			this.xButtonOk.Name = "xButtonOk";
			this.xButtonOk.Size = new System.Drawing.Size(75, 23);
			this.xButtonOk.TabIndex = 0;
			this.xButtonOk.Text = "Ok";
			this.xButtonOk.Tooltip = "Create new profile";
			this.xButtonOk.UseVisualStyleBackColor = true;
			this.xButtonOk.Click += new System.EventHandler(this.xButtonOk_Click);
			// 
			// FormProfileNew
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(512, 283);
			this.Controls.Add(this.xTableLayoutPanel);
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "FormProfileNew";
			this.ShowInTaskbar = false;
			this.Text = "New Profile";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormProfileNew_FormClosed);
			this.LocationChanged += new System.EventHandler(this.FormProfileNew_LocationChanged);
			this.SizeChanged += new System.EventHandler(this.FormProfileNew_SizeChanged);
			this.xTableLayoutPanel.ResumeLayout(false);
			this.xTableLayoutPanel.PerformLayout();
			this.xTableLayoutPanelOptions.ResumeLayout(false);
			this.xTableLayoutPanelOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDevice)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
