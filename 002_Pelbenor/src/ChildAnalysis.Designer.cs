using System;
namespace Pelbenor {
partial class ChildAnalysis {
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;
	XTableLayoutPanel xTableLayoutPanel;
	XTableLayoutPanel xTableLayoutPanelOptions;
	XCheckBox xCheckBoxAutoNumber;
	XCheckBox xCheckBoxPrepurge;
	XCheckBox xCheckBoxPostwaiting;
	XCheckBox xCheckBoxAlternativeFurnace;
	XLabel xLabelWeight;
	XLabel xLabelSurface;
	XComboBox xComboBoxApplication;
	XTableLayoutPanel xTableLayoutPanelId;
	XLabel xLabelId;
	XLabel xLabelNumber;
	XTextBox xTextBoxNumber;
	XComboBox xComboBoxId;
	XTableLayoutPanel xTableLayoutPanelButtonsTop;
	XButton xButtonBalance;
	XButton xButtonTare;
	XButton xButtonSurface;
	XTableLayoutPanel xTableLayoutPanelButtonsBottom;
	XButton xButtonAnalysisStart;
	XButton xButtonAnalysisStop;
	XButton xButtonAnalysisAbort;
	XButton xButtonFurnace;
	XButton xButtonGas;
	XButton xButtonAlternativeGas;
	XButton xButtonLIMS;
	XButton xButtonLeakage;
	System.Windows.Forms.PictureBox pictureBoxRun;
	XTextBox xTextBoxWeight;
	System.Windows.Forms.PictureBox pictureBoxProgress;
	XTextBox xTextBoxSurface;
	XLabel xLabelApplication;
	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	void InitializeComponent() {
			this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
			this.xTableLayoutPanelOptions = new Pelbenor.XTableLayoutPanel();
			this.xCheckBoxAutoNumber = new Pelbenor.XCheckBox();
			this.xCheckBoxPrepurge = new Pelbenor.XCheckBox();
			this.xCheckBoxPostwaiting = new Pelbenor.XCheckBox();
			this.xCheckBoxAlternativeFurnace = new Pelbenor.XCheckBox();
			this.xLabelWeight = new Pelbenor.XLabel();
			this.xLabelSurface = new Pelbenor.XLabel();
			this.xComboBoxApplication = new Pelbenor.XComboBox();
			this.xTableLayoutPanelId = new Pelbenor.XTableLayoutPanel();
			this.xLabelId = new Pelbenor.XLabel();
			this.xLabelNumber = new Pelbenor.XLabel();
			this.xTextBoxNumber = new Pelbenor.XTextBox();
			this.xComboBoxId = new Pelbenor.XComboBox();
			this.xTableLayoutPanelButtonsTop = new Pelbenor.XTableLayoutPanel();
			this.xButtonBalance = new Pelbenor.XButton();
			this.xButtonTare = new Pelbenor.XButton();
			this.xButtonSurface = new Pelbenor.XButton();
			this.xButtonLIMS = new Pelbenor.XButton();
			this.xTableLayoutPanelButtonsBottom = new Pelbenor.XTableLayoutPanel();
			this.xButtonAnalysisStart = new Pelbenor.XButton();
			this.xButtonAnalysisStop = new Pelbenor.XButton();
			this.xButtonAnalysisAbort = new Pelbenor.XButton();
			this.xButtonFurnace = new Pelbenor.XButton();
			this.xButtonGas = new Pelbenor.XButton();
			this.xButtonAlternativeGas = new Pelbenor.XButton();
			this.xButtonLeakage = new Pelbenor.XButton();
			this.pictureBoxRun = new System.Windows.Forms.PictureBox();
			this.xTextBoxWeight = new Pelbenor.XTextBox();
			this.pictureBoxProgress = new System.Windows.Forms.PictureBox();
			this.xTextBoxSurface = new Pelbenor.XTextBox();
			this.xLabelApplication = new Pelbenor.XLabel();
			this.xTableLayoutPanel.SuspendLayout();
			this.xTableLayoutPanelOptions.SuspendLayout();
			this.xTableLayoutPanelId.SuspendLayout();
			this.xTableLayoutPanelButtonsTop.SuspendLayout();
			this.xTableLayoutPanelButtonsBottom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxRun)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).BeginInit();
			this.SuspendLayout();
			// 
			// xTableLayoutPanel
			// 
			this.xTableLayoutPanel.ColumnCount = 4;
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 80F));
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.Controls.Add(this.xTableLayoutPanelOptions, 3, 0);
			this.xTableLayoutPanel.Controls.Add(this.xLabelWeight, 0, 1);
			this.xTableLayoutPanel.Controls.Add(this.xLabelSurface, 0, 2);
			this.xTableLayoutPanel.Controls.Add(this.xComboBoxApplication, 1, 3);
			this.xTableLayoutPanel.Controls.Add(this.xTableLayoutPanelId, 0, 0);
			this.xTableLayoutPanel.Controls.Add(this.xTableLayoutPanelButtonsTop, 0, 5);
			this.xTableLayoutPanel.Controls.Add(this.xTableLayoutPanelButtonsBottom, 0, 6);
			this.xTableLayoutPanel.Controls.Add(this.pictureBoxRun, 0, 4);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxWeight, 1, 1);
			this.xTableLayoutPanel.Controls.Add(this.pictureBoxProgress, 2, 4);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxSurface, 1, 2);
			this.xTableLayoutPanel.Controls.Add(this.xLabelApplication, 0, 3);
			this.xTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanel.Name = "xTableLayoutPanel";
			this.xTableLayoutPanel.RowCount = 6;
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.Size = new System.Drawing.Size(590, 367);
			this.xTableLayoutPanel.TabIndex = 0;
			// 
			// xTableLayoutPanelOptions
			// 
			this.xTableLayoutPanelOptions.AutoSize = true;
			this.xTableLayoutPanelOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelOptions.ColumnCount = 1;
			this.xTableLayoutPanelOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxAutoNumber, 0, 0);
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxPrepurge, 0, 1);
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxPostwaiting, 0, 2);
			this.xTableLayoutPanelOptions.Controls.Add(this.xCheckBoxAlternativeFurnace, 0, 3);
			this.xTableLayoutPanelOptions.Location = new System.Drawing.Point(472, 3);
			this.xTableLayoutPanelOptions.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.xTableLayoutPanelOptions.Name = "xTableLayoutPanelOptions";
			this.xTableLayoutPanelOptions.RowCount = 4;
			this.xTableLayoutPanel.SetRowSpan(this.xTableLayoutPanelOptions, 5);
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.xTableLayoutPanelOptions.Size = new System.Drawing.Size(115, 68);
			this.xTableLayoutPanelOptions.TabIndex = 6;
			// 
			// xCheckBoxAutoNumber
			// 
			this.xCheckBoxAutoNumber.AutoSize = true;
			this.xCheckBoxAutoNumber.Location = new System.Drawing.Point(0, 0);
			this.xCheckBoxAutoNumber.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxAutoNumber.Name = "xCheckBoxAutoNumber";
			this.xCheckBoxAutoNumber.Size = new System.Drawing.Size(100, 17);
			this.xCheckBoxAutoNumber.TabIndex = 0;
			this.xCheckBoxAutoNumber.Text = "Auto-numbering";
			this.xCheckBoxAutoNumber.Tooltip = "Enable automatically incremented sample numeration";
			this.xCheckBoxAutoNumber.UseVisualStyleBackColor = true;
			this.xCheckBoxAutoNumber.CheckedChanged += new System.EventHandler(this.xCheckBoxAutoNumber_CheckedChanged);
			this.xCheckBoxAutoNumber.Click += new System.EventHandler(this.xCheckBoxAutoNumber_Click);
			// 
			// xCheckBoxPrepurge
			// 
			this.xCheckBoxPrepurge.AutoSize = true;
			this.xCheckBoxPrepurge.Location = new System.Drawing.Point(0, 17);
			this.xCheckBoxPrepurge.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxPrepurge.Name = "xCheckBoxPrepurge";
			this.xCheckBoxPrepurge.Size = new System.Drawing.Size(69, 17);
			this.xCheckBoxPrepurge.TabIndex = 1;
			this.xCheckBoxPrepurge.Text = "Prepurge";
			this.xCheckBoxPrepurge.Tooltip = "Enable prepurge before analysis starts";
			this.xCheckBoxPrepurge.UseVisualStyleBackColor = true;
			this.xCheckBoxPrepurge.Click += new System.EventHandler(this.xCheckBoxPrepurge_Click);
			// 
			// xCheckBoxPostwaiting
			// 
			this.xCheckBoxPostwaiting.AutoSize = true;
			this.xCheckBoxPostwaiting.Location = new System.Drawing.Point(0, 34);
			this.xCheckBoxPostwaiting.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxPostwaiting.Name = "xCheckBoxPostwaiting";
			this.xCheckBoxPostwaiting.Size = new System.Drawing.Size(80, 17);
			this.xCheckBoxPostwaiting.TabIndex = 2;
			this.xCheckBoxPostwaiting.Text = "Postwaiting";
			this.xCheckBoxPostwaiting.Tooltip = "Enable postwaiting after analysis is finished";
			this.xCheckBoxPostwaiting.UseVisualStyleBackColor = true;
			this.xCheckBoxPostwaiting.Click += new System.EventHandler(this.xCheckBoxPostwaiting_Click);
			// 
			// xCheckBoxAlternativeFurnace
			// 
			this.xCheckBoxAlternativeFurnace.AutoSize = true;
			this.xCheckBoxAlternativeFurnace.Location = new System.Drawing.Point(0, 51);
			this.xCheckBoxAlternativeFurnace.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxAlternativeFurnace.Name = "xCheckBoxAlternativeFurnace";
			this.xCheckBoxAlternativeFurnace.Size = new System.Drawing.Size(115, 17);
			this.xCheckBoxAlternativeFurnace.TabIndex = 3;
			this.xCheckBoxAlternativeFurnace.Text = "Alternative furnace";
			this.xCheckBoxAlternativeFurnace.Tooltip = "Use alternative furnace for analyzing";
			this.xCheckBoxAlternativeFurnace.UseVisualStyleBackColor = true;
			this.xCheckBoxAlternativeFurnace.CheckedChanged += new System.EventHandler(this.xCheckBoxAlternativeFurnace_CheckedChanged);
			this.xCheckBoxAlternativeFurnace.Click += new System.EventHandler(this.xCheckBoxAlternativeFurnace_Click);
			// 
			// xLabelWeight
			// 
			this.xLabelWeight.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelWeight.Location = new System.Drawing.Point(6, 27);
			this.xLabelWeight.Name = "xLabelWeight";
			this.xLabelWeight.Size = new System.Drawing.Size(66, 14);
			this.xLabelWeight.TabIndex = 0;
			this.xLabelWeight.Text = "Weight (mg)";
			this.xLabelWeight.Tooltip = "Enter sample weight";
			// 
			// xLabelSurface
			// 
			this.xLabelSurface.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelSurface.Location = new System.Drawing.Point(3, 47);
			this.xLabelSurface.Name = "xLabelSurface";
			this.xLabelSurface.Size = new System.Drawing.Size(73, 14);
			this.xLabelSurface.TabIndex = 0;
			this.xLabelSurface.Text = "Surface (cm²)";
			this.xLabelSurface.Tooltip = "Enter sample surface";
			// 
			// xComboBoxApplication
			// 
			this.xComboBoxApplication.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xComboBoxApplication.AutoSize = false;
			this.xTableLayoutPanel.SetColumnSpan(this.xComboBoxApplication, 2);
			this.xComboBoxApplication.FormattingEnabled = true;
			this.xComboBoxApplication.IntegralHeight = false;
			this.xComboBoxApplication.Location = new System.Drawing.Point(79, 64);
			this.xComboBoxApplication.Margin = new System.Windows.Forms.Padding(0);
			this.xComboBoxApplication.Name = "xComboBoxApplication";
			this.xComboBoxApplication.Size = new System.Drawing.Size(390, 21);
			this.xComboBoxApplication.TabIndex = 3;
			this.xComboBoxApplication.DropDown += new System.EventHandler(this.xComboBoxApplication_DropDown);
			this.xComboBoxApplication.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xComboBoxApplication_KeyDown);
			// 
			// xTableLayoutPanelId
			// 
			this.xTableLayoutPanelId.AutoSize = true;
			this.xTableLayoutPanelId.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelId.ColumnCount = 4;
			this.xTableLayoutPanel.SetColumnSpan(this.xTableLayoutPanelId, 3);
			this.xTableLayoutPanelId.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelId.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanelId.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelId.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelId.Controls.Add(this.xLabelId, 0, 0);
			this.xTableLayoutPanelId.Controls.Add(this.xLabelNumber, 2, 0);
			this.xTableLayoutPanelId.Controls.Add(this.xTextBoxNumber, 3, 0);
			this.xTableLayoutPanelId.Controls.Add(this.xComboBoxId, 1, 0);
			this.xTableLayoutPanelId.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xTableLayoutPanelId.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanelId.Margin = new System.Windows.Forms.Padding(0);
			this.xTableLayoutPanelId.Name = "xTableLayoutPanelId";
			this.xTableLayoutPanelId.RowCount = 1;
			this.xTableLayoutPanelId.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanelId.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.xTableLayoutPanelId.Size = new System.Drawing.Size(469, 24);
			this.xTableLayoutPanelId.TabIndex = 0;
			// 
			// xLabelId
			// 
			this.xLabelId.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelId.Location = new System.Drawing.Point(3, 6);
			this.xLabelId.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.xLabelId.Name = "xLabelId";
			this.xLabelId.Size = new System.Drawing.Size(39, 14);
			this.xLabelId.TabIndex = 0;
			this.xLabelId.Text = "F3 - ID";
			this.xLabelId.Tooltip = "Enter sample ID";
			// 
			// xLabelNumber
			// 
			this.xLabelNumber.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelNumber.Location = new System.Drawing.Point(387, 6);
			this.xLabelNumber.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.xLabelNumber.Name = "xLabelNumber";
			this.xLabelNumber.Size = new System.Drawing.Size(44, 14);
			this.xLabelNumber.TabIndex = 0;
			this.xLabelNumber.Text = "Number";
			this.xLabelNumber.Tooltip = "Entered number will be added to the end of sampe ID";
			// 
			// xTextBoxNumber
			// 
			this.xTextBoxNumber.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xTextBoxNumber.Location = new System.Drawing.Point(434, 3);
			this.xTextBoxNumber.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.xTextBoxNumber.Name = "xTextBoxNumber";
			this.xTextBoxNumber.Size = new System.Drawing.Size(35, 20);
			this.xTextBoxNumber.TabIndex = 1;
			this.xTextBoxNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.xTextBoxNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxNumber_KeyDown);
			// 
			// xComboBoxId
			// 
			this.xComboBoxId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xComboBoxId.AutoSize = false;
			this.xComboBoxId.FormattingEnabled = true;
			this.xComboBoxId.IntegralHeight = false;
			this.xComboBoxId.Location = new System.Drawing.Point(42, 3);
			this.xComboBoxId.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.xComboBoxId.Name = "xComboBoxId";
			this.xComboBoxId.Size = new System.Drawing.Size(342, 21);
			this.xComboBoxId.TabIndex = 0;
			this.xComboBoxId.DropDown += new System.EventHandler(this.xComboBoxId_DropDown);
			this.xComboBoxId.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xComboBoxId_KeyDown);
			// 
			// xTableLayoutPanelButtonsTop
			// 
			this.xTableLayoutPanelButtonsTop.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xTableLayoutPanelButtonsTop.AutoSize = true;
			this.xTableLayoutPanelButtonsTop.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelButtonsTop.ColumnCount = 5;
			this.xTableLayoutPanel.SetColumnSpan(this.xTableLayoutPanelButtonsTop, 4);
			this.xTableLayoutPanelButtonsTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.xTableLayoutPanelButtonsTop.Controls.Add(this.xButtonBalance, 0, 0);
			this.xTableLayoutPanelButtonsTop.Controls.Add(this.xButtonTare, 1, 0);
			this.xTableLayoutPanelButtonsTop.Controls.Add(this.xButtonSurface, 2, 0);
			this.xTableLayoutPanelButtonsTop.Controls.Add(this.xButtonLIMS, 3, 0);
			this.xTableLayoutPanelButtonsTop.Location = new System.Drawing.Point(3, 318);
			this.xTableLayoutPanelButtonsTop.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xTableLayoutPanelButtonsTop.Name = "xTableLayoutPanelButtonsTop";
			this.xTableLayoutPanelButtonsTop.RowCount = 1;
			this.xTableLayoutPanelButtonsTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelButtonsTop.Size = new System.Drawing.Size(334, 23);
			this.xTableLayoutPanelButtonsTop.TabIndex = 4;
			// 
			// xButtonBalance
			// 
			this.xButtonBalance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonBalance.Location = new System.Drawing.Point(0, 0);
			this.xButtonBalance.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonBalance.Name = "xButtonBalance";
			this.xButtonBalance.Size = new System.Drawing.Size(77, 23);
			this.xButtonBalance.TabIndex = 0;
			this.xButtonBalance.Text = "F4 - Balance";
			this.xButtonBalance.Tooltip = "Read weight from balance";
			this.xButtonBalance.UseVisualStyleBackColor = true;
			this.xButtonBalance.Click += new System.EventHandler(this.xButtonBalance_Click);
			// 
			// xButtonTare
			// 
			this.xButtonTare.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonTare.Location = new System.Drawing.Point(77, 0);
			this.xButtonTare.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonTare.Name = "xButtonTare";
			this.xButtonTare.Size = new System.Drawing.Size(75, 23);
			this.xButtonTare.TabIndex = 1;
			this.xButtonTare.Text = "F6 - Tare";
			this.xButtonTare.Tooltip = "Tare balance";
			this.xButtonTare.UseVisualStyleBackColor = true;
			this.xButtonTare.Click += new System.EventHandler(this.xButtonTare_Click);
			// 
			// xButtonSurface
			// 
			this.xButtonSurface.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonSurface.Location = new System.Drawing.Point(152, 0);
			this.xButtonSurface.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonSurface.Name = "xButtonSurface";
			this.xButtonSurface.Size = new System.Drawing.Size(87, 23);
			this.xButtonSurface.TabIndex = 2;
			this.xButtonSurface.Text = "F4 - Surface ...";
			this.xButtonSurface.Tooltip = "Enter surface";
			this.xButtonSurface.UseVisualStyleBackColor = true;
			this.xButtonSurface.Visible = false;
			this.xButtonSurface.Click += new System.EventHandler(this.xButtonSurface_Click);
			// 
			// xButtonLIMS
			// 
			this.xButtonLIMS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonLIMS.Location = new System.Drawing.Point(239, 0);
			this.xButtonLIMS.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonLIMS.Name = "xButtonLIMS";
			this.xButtonLIMS.Size = new System.Drawing.Size(75, 23);
			this.xButtonLIMS.TabIndex = 3;
			this.xButtonLIMS.Text = "LIMS ...";
			this.xButtonLIMS.Tooltip = "LIMS import";
			this.xButtonLIMS.UseVisualStyleBackColor = true;
			this.xButtonLIMS.Visible = false;
			this.xButtonLIMS.Click += new System.EventHandler(this.xButtonLIMS_Click);
			// 
			// xTableLayoutPanelButtonsBottom
			// 
			this.xTableLayoutPanelButtonsBottom.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xTableLayoutPanelButtonsBottom.AutoSize = true;
			this.xTableLayoutPanelButtonsBottom.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelButtonsBottom.ColumnCount = 8;
			this.xTableLayoutPanel.SetColumnSpan(this.xTableLayoutPanelButtonsBottom, 4);
			this.xTableLayoutPanelButtonsBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtonsBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.xTableLayoutPanelButtonsBottom.Controls.Add(this.xButtonAnalysisStart, 0, 0);
			this.xTableLayoutPanelButtonsBottom.Controls.Add(this.xButtonAnalysisStop, 1, 0);
			this.xTableLayoutPanelButtonsBottom.Controls.Add(this.xButtonAnalysisAbort, 2, 0);
			this.xTableLayoutPanelButtonsBottom.Controls.Add(this.xButtonFurnace, 3, 0);
			this.xTableLayoutPanelButtonsBottom.Controls.Add(this.xButtonGas, 4, 0);
			this.xTableLayoutPanelButtonsBottom.Controls.Add(this.xButtonAlternativeGas, 5, 0);
			this.xTableLayoutPanelButtonsBottom.Controls.Add(this.xButtonLeakage, 6, 0);
			this.xTableLayoutPanelButtonsBottom.Location = new System.Drawing.Point(3, 341);
			this.xTableLayoutPanelButtonsBottom.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.xTableLayoutPanelButtonsBottom.Name = "xTableLayoutPanelButtonsBottom";
			this.xTableLayoutPanelButtonsBottom.RowCount = 1;
			this.xTableLayoutPanelButtonsBottom.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelButtonsBottom.Size = new System.Drawing.Size(572, 23);
			this.xTableLayoutPanelButtonsBottom.TabIndex = 5;
			// 
			// xButtonAnalysisStart
			// 
			this.xButtonAnalysisStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonAnalysisStart.Location = new System.Drawing.Point(0, 0);
			this.xButtonAnalysisStart.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonAnalysisStart.Name = "xButtonAnalysisStart";
			this.xButtonAnalysisStart.Size = new System.Drawing.Size(76, 23);
			this.xButtonAnalysisStart.TabIndex = 0;
			this.xButtonAnalysisStart.Text = "F5 - Analysis";
			this.xButtonAnalysisStart.Tooltip = "Start analysing";
			this.xButtonAnalysisStart.UseVisualStyleBackColor = true;
			this.xButtonAnalysisStart.Click += new System.EventHandler(this.xButtonAnalysisStart_Click);
			// 
			// xButtonAnalysisStop
			// 
			this.xButtonAnalysisStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonAnalysisStop.Location = new System.Drawing.Point(76, 0);
			this.xButtonAnalysisStop.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonAnalysisStop.Name = "xButtonAnalysisStop";
			this.xButtonAnalysisStop.Size = new System.Drawing.Size(75, 23);
			this.xButtonAnalysisStop.TabIndex = 1;
			this.xButtonAnalysisStop.Text = "Stop";
			this.xButtonAnalysisStop.Tooltip = "Stop analysing and obtain results if possible";
			this.xButtonAnalysisStop.UseVisualStyleBackColor = true;
			this.xButtonAnalysisStop.Click += new System.EventHandler(this.xButtonAnalysisStop_Click);
			// 
			// xButtonAnalysisAbort
			// 
			this.xButtonAnalysisAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonAnalysisAbort.Location = new System.Drawing.Point(151, 0);
			this.xButtonAnalysisAbort.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonAnalysisAbort.Name = "xButtonAnalysisAbort";
			this.xButtonAnalysisAbort.Size = new System.Drawing.Size(75, 23);
			this.xButtonAnalysisAbort.TabIndex = 2;
			this.xButtonAnalysisAbort.Text = "Abort";
			this.xButtonAnalysisAbort.Tooltip = "Abort analysing";
			this.xButtonAnalysisAbort.UseVisualStyleBackColor = true;
			this.xButtonAnalysisAbort.Click += new System.EventHandler(this.xButtonAnalysisAbort_Click);
			// 
			// xButtonFurnace
			// 
			this.xButtonFurnace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonFurnace.Location = new System.Drawing.Point(226, 0);
			this.xButtonFurnace.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonFurnace.Name = "xButtonFurnace";
			this.xButtonFurnace.Size = new System.Drawing.Size(77, 23);
			this.xButtonFurnace.TabIndex = 3;
			this.xButtonFurnace.Text = "F2 - Furnace";
			this.xButtonFurnace.Tooltip = "Open/close furnace";
			this.xButtonFurnace.UseVisualStyleBackColor = true;
			this.xButtonFurnace.Click += new System.EventHandler(this.xButtonFurnace_Click);
			// 
			// xButtonGas
			// 
			this.xButtonGas.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonGas.Location = new System.Drawing.Point(303, 0);
			this.xButtonGas.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonGas.Name = "xButtonGas";
			this.xButtonGas.Size = new System.Drawing.Size(87, 23);
			this.xButtonGas.TabIndex = 4;
			this.xButtonGas.Text = "Gas calibration";
			this.xButtonGas.Tooltip = "Run gas calibration";
			this.xButtonGas.UseVisualStyleBackColor = true;
			this.xButtonGas.Click += new System.EventHandler(this.xButtonGas_Click);
			// 
			// xButtonAlternativeGas
			// 
			this.xButtonAlternativeGas.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonAlternativeGas.Location = new System.Drawing.Point(390, 0);
			this.xButtonAlternativeGas.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonAlternativeGas.Name = "xButtonAlternativeGas";
			this.xButtonAlternativeGas.Size = new System.Drawing.Size(87, 23);
			this.xButtonAlternativeGas.TabIndex = 5;
			this.xButtonAlternativeGas.Text = "Alternative gas";
			this.xButtonAlternativeGas.Tooltip = "Run alternative gas calibration";
			this.xButtonAlternativeGas.UseVisualStyleBackColor = true;
			this.xButtonAlternativeGas.Click += new System.EventHandler(this.xButtonAlternativeGas_Click);
			// 
			// xButtonLeakage
			// 
			this.xButtonLeakage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xButtonLeakage.Location = new System.Drawing.Point(477, 0);
			this.xButtonLeakage.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonLeakage.Name = "xButtonLeakage";
			this.xButtonLeakage.Size = new System.Drawing.Size(75, 23);
			this.xButtonLeakage.TabIndex = 6;
			this.xButtonLeakage.Text = "Leakage";
			this.xButtonLeakage.Tooltip = "Run leakage test";
			this.xButtonLeakage.UseVisualStyleBackColor = true;
			this.xButtonLeakage.Click += new System.EventHandler(this.xButtonLeakage_Click);
			// 
			// pictureBoxRun
			// 
			this.xTableLayoutPanel.SetColumnSpan(this.pictureBoxRun, 2);
			this.pictureBoxRun.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxRun.Location = new System.Drawing.Point(3, 88);
			this.pictureBoxRun.Name = "pictureBoxRun";
			this.pictureBoxRun.Size = new System.Drawing.Size(151, 227);
			this.pictureBoxRun.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBoxRun.TabIndex = 7;
			this.pictureBoxRun.TabStop = false;
			// 
			// xTextBoxWeight
			// 
			this.xTextBoxWeight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTableLayoutPanel.SetColumnSpan(this.xTextBoxWeight, 2);
			this.xTextBoxWeight.Location = new System.Drawing.Point(79, 24);
			this.xTextBoxWeight.Margin = new System.Windows.Forms.Padding(0);
			this.xTextBoxWeight.Name = "xTextBoxWeight";
			this.xTextBoxWeight.Size = new System.Drawing.Size(390, 20);
			this.xTextBoxWeight.TabIndex = 1;
			this.xTextBoxWeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.xTextBoxWeight.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxWeight_KeyDown);
			// 
			// pictureBoxProgress
			// 
			this.pictureBoxProgress.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxProgress.Location = new System.Drawing.Point(160, 88);
			this.pictureBoxProgress.Name = "pictureBoxProgress";
			this.pictureBoxProgress.Size = new System.Drawing.Size(306, 227);
			this.pictureBoxProgress.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBoxProgress.TabIndex = 7;
			this.pictureBoxProgress.TabStop = false;
			// 
			// xTextBoxSurface
			// 
			this.xTextBoxSurface.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTableLayoutPanel.SetColumnSpan(this.xTextBoxSurface, 2);
			this.xTextBoxSurface.Location = new System.Drawing.Point(79, 44);
			this.xTextBoxSurface.Margin = new System.Windows.Forms.Padding(0);
			this.xTextBoxSurface.Name = "xTextBoxSurface";
			this.xTextBoxSurface.Size = new System.Drawing.Size(390, 20);
			this.xTextBoxSurface.TabIndex = 2;
			this.xTextBoxSurface.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.xTextBoxSurface.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxSurface_KeyDown);
			// 
			// xLabelApplication
			// 
			this.xLabelApplication.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelApplication.Location = new System.Drawing.Point(9, 67);
			this.xLabelApplication.Name = "xLabelApplication";
			this.xLabelApplication.Size = new System.Drawing.Size(60, 14);
			this.xLabelApplication.TabIndex = 0;
			this.xLabelApplication.Text = "Application";
			this.xLabelApplication.Tooltip = "Select application";
			// 
			// ChildAnalysis
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(590, 367);
			this.Controls.Add(this.xTableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(394, 160);
			this.Name = "ChildAnalysis";
			this.xTableLayoutPanel.ResumeLayout(false);
			this.xTableLayoutPanel.PerformLayout();
			this.xTableLayoutPanelOptions.ResumeLayout(false);
			this.xTableLayoutPanelOptions.PerformLayout();
			this.xTableLayoutPanelId.ResumeLayout(false);
			this.xTableLayoutPanelId.PerformLayout();
			this.xTableLayoutPanelButtonsTop.ResumeLayout(false);
			this.xTableLayoutPanelButtonsTop.PerformLayout();
			this.xTableLayoutPanelButtonsBottom.ResumeLayout(false);
			this.xTableLayoutPanelButtonsBottom.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxRun)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).EndInit();
			this.ResumeLayout(false);

	}

	#endregion
}}
