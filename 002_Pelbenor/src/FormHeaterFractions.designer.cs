using System;
using System.Windows.Forms;


namespace Pelbenor
{
   partial class FormHeaterFractions
   {
      private XTableLayoutPanel xTableLayoutPanel;
      private XListView xListView;
      private XTableLayoutPanel xTableLayoutPanelButtons;
      private XButton xButtonOk;
      private XButton xButtonAdd;
      private XButton xButtonDelete;
      private XButton xButtonImport;
      private XButton xButtonExport;
      private XLabel xLabelName;
      private XTextBox xTextBoxName;
      private XTextBox xTextBoxSetpoint;
      private XLabel xLabelSetpoint;
      private XLabel xLabelDuration;
      private XTextBox xTextBoxDuration;
      private XLabel xLabelSpeed;
      private XTextBox xTextBoxSpeed;
      private XCheckBox xCheckBoxAlternativeGas;
      private XLabel xLabelNumber;
      private XTextBox xTextBoxNumber;
      private ColumnHeader columnHeaderNumber;
      private ColumnHeader columnHeaderDescription;
      private ColumnHeader columnHeaderBlank;

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      #region Windows Form Designer generated code

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
         this.xListView = new Pelbenor.XListView();
         this.columnHeaderNumber = new System.Windows.Forms.ColumnHeader();
         this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
         this.columnHeaderBlank = new System.Windows.Forms.ColumnHeader();
         this.xTableLayoutPanelButtons = new Pelbenor.XTableLayoutPanel();
         this.xButtonOk = new Pelbenor.XButton();
         this.xButtonAdd = new Pelbenor.XButton();
         this.xButtonDelete = new Pelbenor.XButton();
         this.xButtonImport = new Pelbenor.XButton();
         this.xButtonExport = new Pelbenor.XButton();
         this.xTextBoxSetpoint = new Pelbenor.XTextBox();
         this.xLabelSetpoint = new Pelbenor.XLabel();
         this.xLabelDuration = new Pelbenor.XLabel();
         this.xTextBoxDuration = new Pelbenor.XTextBox();
         this.xLabelSpeed = new Pelbenor.XLabel();
         this.xTextBoxSpeed = new Pelbenor.XTextBox();
         this.xCheckBoxAlternativeGas = new Pelbenor.XCheckBox();
         this.xLabelName = new Pelbenor.XLabel();
         this.xLabelNumber = new Pelbenor.XLabel();
         this.xTextBoxName = new Pelbenor.XTextBox();
         this.xTextBoxNumber = new Pelbenor.XTextBox();
         this.xTableLayoutPanel.SuspendLayout();
         this.xTableLayoutPanelButtons.SuspendLayout();
         this.SuspendLayout();
         // 
         // xTableLayoutPanel
         // 
         this.xTableLayoutPanel.ColumnCount = 3;
         this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.xTableLayoutPanel.Controls.Add(this.xListView, 0, 0);
         this.xTableLayoutPanel.Controls.Add(this.xTableLayoutPanelButtons, 0, 8);
         this.xTableLayoutPanel.Controls.Add(this.xTextBoxSetpoint, 2, 3);
         this.xTableLayoutPanel.Controls.Add(this.xLabelSetpoint, 1, 3);
         this.xTableLayoutPanel.Controls.Add(this.xLabelDuration, 1, 4);
         this.xTableLayoutPanel.Controls.Add(this.xTextBoxDuration, 2, 4);
         this.xTableLayoutPanel.Controls.Add(this.xLabelSpeed, 1, 5);
         this.xTableLayoutPanel.Controls.Add(this.xTextBoxSpeed, 2, 5);
         this.xTableLayoutPanel.Controls.Add(this.xCheckBoxAlternativeGas, 1, 6);
         this.xTableLayoutPanel.Controls.Add(this.xLabelName, 1, 2);
         this.xTableLayoutPanel.Controls.Add(this.xLabelNumber, 1, 0);
         this.xTableLayoutPanel.Controls.Add(this.xTextBoxName, 2, 2);
         this.xTableLayoutPanel.Controls.Add(this.xTextBoxNumber, 2, 0);
         this.xTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.xTableLayoutPanel.Name = "xTableLayoutPanel";
         this.xTableLayoutPanel.RowCount = 9;
         this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
         this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.xTableLayoutPanel.Size = new System.Drawing.Size(584, 262);
         this.xTableLayoutPanel.TabIndex = 0;
         // 
         // xListView
         // 
         this.xListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderNumber,
            this.columnHeaderDescription,
            this.columnHeaderBlank});
         this.xListView.Dock = System.Windows.Forms.DockStyle.Fill;
         this.xListView.Location = new System.Drawing.Point(3, 3);
         this.xListView.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
         this.xListView.Name = "xListView";
         this.xTableLayoutPanel.SetRowSpan(this.xListView, 8);
         this.xListView.Size = new System.Drawing.Size(425, 230);
         this.xListView.TabIndex = 0;
         this.xListView.UseCompatibleStateImageBehavior = false;
         this.xListView.SelectedIndexChanged += new System.EventHandler(this.xListView_SelectedIndexChanged);
         // 
         // columnHeaderNumber
         // 
         this.columnHeaderNumber.Tag = "Number";
         this.columnHeaderNumber.Text = "Number";
         // 
         // columnHeaderDescription
         // 
         this.columnHeaderDescription.Tag = "Description";
         this.columnHeaderDescription.Text = "Description";
         // 
         // columnHeaderBlank
         // 
         this.columnHeaderBlank.Tag = "#";
         this.columnHeaderBlank.Text = "";
         // 
         // xTableLayoutPanelButtons
         // 
         this.xTableLayoutPanelButtons.AutoSize = true;
         this.xTableLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.xTableLayoutPanelButtons.ColumnCount = 6;
         this.xTableLayoutPanel.SetColumnSpan(this.xTableLayoutPanelButtons, 3);
         this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
         this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
         this.xTableLayoutPanelButtons.Controls.Add(this.xButtonOk, 0, 0);
         this.xTableLayoutPanelButtons.Controls.Add(this.xButtonAdd, 1, 0);
         this.xTableLayoutPanelButtons.Controls.Add(this.xButtonDelete, 2, 0);
         this.xTableLayoutPanelButtons.Controls.Add(this.xButtonImport, 3, 0);
         this.xTableLayoutPanelButtons.Controls.Add(this.xButtonExport, 4, 0);
         this.xTableLayoutPanelButtons.Location = new System.Drawing.Point(3, 236);
         this.xTableLayoutPanelButtons.Name = "xTableLayoutPanelButtons";
         this.xTableLayoutPanelButtons.RowCount = 1;
         this.xTableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.xTableLayoutPanelButtons.Size = new System.Drawing.Size(395, 23);
         this.xTableLayoutPanelButtons.TabIndex = 7;
         // 
         // xButtonOk
         // 
         this.xButtonOk.Location = new System.Drawing.Point(0, 0);
         this.xButtonOk.Margin = new System.Windows.Forms.Padding(0);
         this.xButtonOk.Name = "xButtonOk";
         this.xButtonOk.Size = new System.Drawing.Size(75, 23);
         this.xButtonOk.TabIndex = 0;
         this.xButtonOk.Text = "Ok";
         this.xButtonOk.Tooltip = "Confirm changes and close window";
         this.xButtonOk.UseVisualStyleBackColor = true;
         this.xButtonOk.Click += new System.EventHandler(this.xButtonOk_Click);
         // 
         // xButtonAdd
         // 
         this.xButtonAdd.Location = new System.Drawing.Point(75, 0);
         this.xButtonAdd.Margin = new System.Windows.Forms.Padding(0);
         this.xButtonAdd.Name = "xButtonAdd";
         this.xButtonAdd.Size = new System.Drawing.Size(75, 23);
         this.xButtonAdd.TabIndex = 1;
         this.xButtonAdd.Text = "Add";
         this.xButtonAdd.Tooltip = "Add/replace fraction";
         this.xButtonAdd.UseVisualStyleBackColor = true;
         this.xButtonAdd.Click += new System.EventHandler(this.xButtonAdd_Click);
         // 
         // xButtonDelete
         // 
         this.xButtonDelete.Location = new System.Drawing.Point(150, 0);
         this.xButtonDelete.Margin = new System.Windows.Forms.Padding(0);
         this.xButtonDelete.Name = "xButtonDelete";
         this.xButtonDelete.Size = new System.Drawing.Size(75, 23);
         this.xButtonDelete.TabIndex = 2;
         this.xButtonDelete.Text = "Delete";
         this.xButtonDelete.Tooltip = "Delete selected fractions";
         this.xButtonDelete.UseVisualStyleBackColor = true;
         this.xButtonDelete.Click += new System.EventHandler(this.xButtonDelete_Click);
         // 
         // xButtonImport
         // 
         this.xButtonImport.Location = new System.Drawing.Point(225, 0);
         this.xButtonImport.Margin = new System.Windows.Forms.Padding(0);
         this.xButtonImport.Name = "xButtonImport";
         this.xButtonImport.Size = new System.Drawing.Size(75, 23);
         this.xButtonImport.TabIndex = 3;
         this.xButtonImport.Text = "Import ...";
         this.xButtonImport.Tooltip = "Import heater fractions";
         this.xButtonImport.UseVisualStyleBackColor = true;
         this.xButtonImport.Click += new System.EventHandler(this.xButtonImport_Click);
         // 
         // xButtonExport
         // 
         this.xButtonExport.Location = new System.Drawing.Point(300, 0);
         this.xButtonExport.Margin = new System.Windows.Forms.Padding(0);
         this.xButtonExport.Name = "xButtonExport";
         this.xButtonExport.Size = new System.Drawing.Size(75, 23);
         this.xButtonExport.TabIndex = 4;
         this.xButtonExport.Text = "Export ...";
         this.xButtonExport.Tooltip = "Export heater fractions";
         this.xButtonExport.UseVisualStyleBackColor = true;
         this.xButtonExport.Click += new System.EventHandler(this.xButtonExport_Click);
         // 
         // xTextBoxSetpoint
         // 
         this.xTextBoxSetpoint.Location = new System.Drawing.Point(481, 48);
         this.xTextBoxSetpoint.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
         this.xTextBoxSetpoint.Name = "xTextBoxSetpoint";
         this.xTextBoxSetpoint.Size = new System.Drawing.Size(100, 20);
         this.xTextBoxSetpoint.TabIndex = 3;
         this.xTextBoxSetpoint.TextChanged += new System.EventHandler(this.xTextBox_TextChanged);
         // 
         // xLabelSetpoint
         // 
         this.xLabelSetpoint.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.xLabelSetpoint.Location = new System.Drawing.Point(431, 52);
         this.xLabelSetpoint.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
         this.xLabelSetpoint.Name = "xLabelSetpoint";
         this.xLabelSetpoint.Size = new System.Drawing.Size(46, 14);
         this.xLabelSetpoint.TabIndex = 2;
         this.xLabelSetpoint.Text = "Setpoint";
         this.xLabelSetpoint.Tooltip = "Setpoint temperature (°C)";
         // 
         // xLabelDuration
         // 
         this.xLabelDuration.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.xLabelDuration.Location = new System.Drawing.Point(431, 72);
         this.xLabelDuration.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
         this.xLabelDuration.Name = "xLabelDuration";
         this.xLabelDuration.Size = new System.Drawing.Size(47, 14);
         this.xLabelDuration.TabIndex = 2;
         this.xLabelDuration.Text = "Duration";
         this.xLabelDuration.Tooltip = "Define fraction duration (s) after setpoing is reached";
         // 
         // xTextBoxDuration
         // 
         this.xTextBoxDuration.Location = new System.Drawing.Point(481, 68);
         this.xTextBoxDuration.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
         this.xTextBoxDuration.Name = "xTextBoxDuration";
         this.xTextBoxDuration.Size = new System.Drawing.Size(100, 20);
         this.xTextBoxDuration.TabIndex = 4;
         this.xTextBoxDuration.TextChanged += new System.EventHandler(this.xTextBox_TextChanged);
         // 
         // xLabelSpeed
         // 
         this.xLabelSpeed.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.xLabelSpeed.Location = new System.Drawing.Point(436, 92);
         this.xLabelSpeed.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
         this.xLabelSpeed.Name = "xLabelSpeed";
         this.xLabelSpeed.Size = new System.Drawing.Size(37, 14);
         this.xLabelSpeed.TabIndex = 2;
         this.xLabelSpeed.Text = "Speed";
         this.xLabelSpeed.Tooltip = "Speed of heating (°C/min)";
         // 
         // xTextBoxSpeed
         // 
         this.xTextBoxSpeed.Location = new System.Drawing.Point(481, 88);
         this.xTextBoxSpeed.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
         this.xTextBoxSpeed.Name = "xTextBoxSpeed";
         this.xTextBoxSpeed.Size = new System.Drawing.Size(100, 20);
         this.xTextBoxSpeed.TabIndex = 5;
         this.xTextBoxSpeed.TextChanged += new System.EventHandler(this.xTextBox_TextChanged);
         // 
         // xCheckBoxAlternativeGas
         // 
         this.xCheckBoxAlternativeGas.AutoSize = true;
         this.xTableLayoutPanel.SetColumnSpan(this.xCheckBoxAlternativeGas, 2);
         this.xCheckBoxAlternativeGas.Location = new System.Drawing.Point(431, 111);
         this.xCheckBoxAlternativeGas.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
         this.xCheckBoxAlternativeGas.Name = "xCheckBoxAlternativeGas";
         this.xCheckBoxAlternativeGas.Size = new System.Drawing.Size(96, 17);
         this.xCheckBoxAlternativeGas.TabIndex = 6;
         this.xCheckBoxAlternativeGas.Text = "Alternative gas";
         this.xCheckBoxAlternativeGas.Tooltip = "Use alternative gas";
         this.xCheckBoxAlternativeGas.UseVisualStyleBackColor = true;
         this.xCheckBoxAlternativeGas.Click += new System.EventHandler(this.xCheckBoxAlternativeGas_Click);
         // 
         // xLabelName
         // 
         this.xLabelName.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.xLabelName.Location = new System.Drawing.Point(437, 31);
         this.xLabelName.Name = "xLabelName";
         this.xLabelName.Size = new System.Drawing.Size(34, 14);
         this.xLabelName.TabIndex = 2;
         this.xLabelName.Text = "Name";
         this.xLabelName.Tooltip = "Fraction name";
         // 
         // xLabelNumber
         // 
         this.xLabelNumber.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.xLabelNumber.Location = new System.Drawing.Point(432, 6);
         this.xLabelNumber.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
         this.xLabelNumber.Name = "xLabelNumber";
         this.xLabelNumber.Size = new System.Drawing.Size(44, 14);
         this.xLabelNumber.TabIndex = 2;
         this.xLabelNumber.Text = "Number";
         this.xLabelNumber.Tooltip = "Specify number at which fraction will be added";
         // 
         // xTextBoxName
         // 
         this.xTextBoxName.Location = new System.Drawing.Point(481, 28);
         this.xTextBoxName.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
         this.xTextBoxName.Name = "xTextBoxName";
         this.xTextBoxName.Size = new System.Drawing.Size(100, 20);
         this.xTextBoxName.TabIndex = 2;
         this.xTextBoxName.TextChanged += new System.EventHandler(this.xTextBox_TextChanged);
         // 
         // xTextBoxNumber
         // 
         this.xTextBoxNumber.Location = new System.Drawing.Point(481, 3);
         this.xTextBoxNumber.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
         this.xTextBoxNumber.Name = "xTextBoxNumber";
         this.xTextBoxNumber.Size = new System.Drawing.Size(100, 20);
         this.xTextBoxNumber.TabIndex = 1;
         this.xTextBoxNumber.TextChanged += new System.EventHandler(this.xTextBox_TextChanged);
         // 
         // FormHeaterFractions
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(584, 262);
         this.Controls.Add(this.xTableLayoutPanel);
         this.KeyPreview = true;
         this.MinimizeBox = false;
         this.MinimumSize = new System.Drawing.Size(500, 200);
         this.Name = "FormHeaterFractions";
         this.Text = "Heater fractions";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormHeaterFractions_FormClosing);
         this.LocationChanged += new System.EventHandler(this.FormHeaterFractions_LocationChanged);
         this.SizeChanged += new System.EventHandler(this.FormHeaterFractions_SizeChanged);
         this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormHeaterFractions_KeyDown);
         this.xTableLayoutPanel.ResumeLayout(false);
         this.xTableLayoutPanel.PerformLayout();
         this.xTableLayoutPanelButtons.ResumeLayout(false);
         this.xTableLayoutPanelButtons.PerformLayout();
         this.ResumeLayout(false);
      }
      #endregion
   }
}
