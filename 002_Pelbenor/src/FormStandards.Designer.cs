using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor {
    partial class FormStandards {
        private IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.xDataGridViewStandard = new Pelbenor.XDataGridView();
            this.ColumnStandardId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnStandardDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bindingSourceStandard = new System.Windows.Forms.BindingSource(this.components);
            this.xTableLayoutPanelStandards = new Pelbenor.XTableLayoutPanel();
            this.xDataGridViewElement = new Pelbenor.XDataGridView();
            this.ColumnElementName = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.bindingSourceElementName = new System.Windows.Forms.BindingSource(this.components);
            this.ColumnElementUnit = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.bindingSourceElementUnit = new System.Windows.Forms.BindingSource(this.components);
            this.ColumnElementStandard = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnElementMin = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnElementMax = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bindingSourceElement = new System.Windows.Forms.BindingSource(this.components);
            this.xTableLayoutPanelButtons = new Pelbenor.XTableLayoutPanel();
            this.xButtonOk = new Pelbenor.XButton();
            this.xButtonCancel = new Pelbenor.XButton();
            ((System.ComponentModel.ISupportInitialize)(this.xDataGridViewStandard)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceStandard)).BeginInit();
            this.xTableLayoutPanelStandards.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xDataGridViewElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceElementName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceElementUnit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceElement)).BeginInit();
            this.xTableLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // xDataGridViewStandard
            // 
            this.xDataGridViewStandard.AllowUserToAddRows = true;
            this.xDataGridViewStandard.AutoGenerateColumns = false;
            this.xDataGridViewStandard.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnStandardId,
            this.ColumnStandardDescription});
            this.xDataGridViewStandard.DataSource = this.bindingSourceStandard;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.AliceBlue;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.xDataGridViewStandard.DefaultCellStyle = dataGridViewCellStyle1;
            this.xDataGridViewStandard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xDataGridViewStandard.Location = new System.Drawing.Point(3, 3);
            this.xDataGridViewStandard.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.xDataGridViewStandard.Name = "xDataGridViewStandard";
            this.xDataGridViewStandard.Size = new System.Drawing.Size(339, 196);
            this.xDataGridViewStandard.TabIndex = 0;
            // 
            // ColumnStandardId
            // 
            this.ColumnStandardId.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ColumnStandardId.DataPropertyName = "ID";
            this.ColumnStandardId.HeaderText = "Id";
            this.ColumnStandardId.Name = "ColumnStandardId";
            this.ColumnStandardId.Width = 41;
            // 
            // ColumnStandardDescription
            // 
            this.ColumnStandardDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ColumnStandardDescription.DataPropertyName = "Description";
            this.ColumnStandardDescription.HeaderText = "Description";
            this.ColumnStandardDescription.Name = "ColumnStandardDescription";
            this.ColumnStandardDescription.Width = 85;
            // 
            // bindingSourceStandard
            // 
            this.bindingSourceStandard.CurrentChanged += new System.EventHandler(this.bindingSourceStandard_CurrentChanged);
            // 
            // xTableLayoutPanelStandards
            // 
            this.xTableLayoutPanelStandards.ColumnCount = 1;
            this.xTableLayoutPanelStandards.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.xTableLayoutPanelStandards.Controls.Add(this.xDataGridViewStandard, 0, 0);
            this.xTableLayoutPanelStandards.Controls.Add(this.xDataGridViewElement, 0, 1);
            this.xTableLayoutPanelStandards.Controls.Add(this.xTableLayoutPanelButtons, 0, 2);
            this.xTableLayoutPanelStandards.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xTableLayoutPanelStandards.Location = new System.Drawing.Point(0, 0);
            this.xTableLayoutPanelStandards.Margin = new System.Windows.Forms.Padding(0);
            this.xTableLayoutPanelStandards.Name = "xTableLayoutPanelStandards";
            this.xTableLayoutPanelStandards.RowCount = 3;
            this.xTableLayoutPanelStandards.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.xTableLayoutPanelStandards.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.xTableLayoutPanelStandards.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanelStandards.Size = new System.Drawing.Size(345, 425);
            this.xTableLayoutPanelStandards.TabIndex = 1;
            // 
            // xDataGridViewElement
            // 
            this.xDataGridViewElement.AllowUserToAddRows = true;
            this.xDataGridViewElement.AutoGenerateColumns = false;
            this.xDataGridViewElement.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnElementName,
            this.ColumnElementUnit,
            this.ColumnElementStandard,
            this.ColumnElementMin,
            this.ColumnElementMax});
            this.xDataGridViewElement.DataSource = this.bindingSourceElement;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.AliceBlue;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.xDataGridViewElement.DefaultCellStyle = dataGridViewCellStyle2;
            this.xDataGridViewElement.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xDataGridViewElement.Location = new System.Drawing.Point(3, 202);
            this.xDataGridViewElement.Name = "xDataGridViewElement";
            this.xDataGridViewElement.Size = new System.Drawing.Size(339, 193);
            this.xDataGridViewElement.TabIndex = 0;
            this.xDataGridViewElement.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.xDataGridViewElement_DataError);
            // 
            // ColumnElementName
            // 
            this.ColumnElementName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ColumnElementName.DataPropertyName = "Name";
            this.ColumnElementName.DataSource = this.bindingSourceElementName;
            this.ColumnElementName.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.ColumnElementName.HeaderText = "Element";
            this.ColumnElementName.Name = "ColumnElementName";
            this.ColumnElementName.Width = 51;
            // 
            // bindingSourceElementName
            // 
            this.bindingSourceElementName.AllowNew = false;
            // 
            // ColumnElementUnit
            // 
            this.ColumnElementUnit.DataPropertyName = "Unit";
            this.ColumnElementUnit.DataSource = this.bindingSourceElementUnit;
            this.ColumnElementUnit.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.ColumnElementUnit.HeaderText = "Units";
            this.ColumnElementUnit.Name = "ColumnElementUnit";
            this.ColumnElementUnit.Width = 39;
            // 
            // bindingSourceElementUnit
            // 
            this.bindingSourceElementUnit.AllowNew = false;
            // 
            // ColumnElementStandard
            // 
            this.ColumnElementStandard.DataPropertyName = "Standard";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.ColumnElementStandard.DefaultCellStyle = dataGridViewCellStyle3;
            this.ColumnElementStandard.HeaderText = "Standard";
            this.ColumnElementStandard.Name = "ColumnElementStandard";
            this.ColumnElementStandard.Width = 75;
            // 
            // ColumnElementMin
            // 
            this.ColumnElementMin.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ColumnElementMin.DataPropertyName = "Min";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.ColumnElementMin.DefaultCellStyle = dataGridViewCellStyle4;
            this.ColumnElementMin.HeaderText = "Min";
            this.ColumnElementMin.Name = "ColumnElementMin";
            this.ColumnElementMin.Width = 49;
            // 
            // ColumnElementMax
            // 
            this.ColumnElementMax.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ColumnElementMax.DataPropertyName = "Max";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.ColumnElementMax.DefaultCellStyle = dataGridViewCellStyle5;
            this.ColumnElementMax.HeaderText = "Max";
            this.ColumnElementMax.Name = "ColumnElementMax";
            this.ColumnElementMax.Width = 52;
            // 
            // xTableLayoutPanelButtons
            // 
            this.xTableLayoutPanelButtons.AutoSize = true;
            this.xTableLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.xTableLayoutPanelButtons.ColumnCount = 2;
            this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.xTableLayoutPanelButtons.Controls.Add(this.xButtonOk, 0, 0);
            this.xTableLayoutPanelButtons.Controls.Add(this.xButtonCancel, 1, 0);
            this.xTableLayoutPanelButtons.Location = new System.Drawing.Point(0, 398);
            this.xTableLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(0);
            this.xTableLayoutPanelButtons.Name = "xTableLayoutPanelButtons";
            this.xTableLayoutPanelButtons.RowCount = 1;
            this.xTableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanelButtons.Size = new System.Drawing.Size(153, 26);
            this.xTableLayoutPanelButtons.TabIndex = 1;
            // 
            // xButtonOk
            // 
            this.xButtonOk.Location = new System.Drawing.Point(3, 0);
            this.xButtonOk.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.xButtonOk.Name = "xButtonOk";
            this.xButtonOk.Size = new System.Drawing.Size(75, 23);
            this.xButtonOk.TabIndex = 0;
            this.xButtonOk.Text = "Ok";
            this.xButtonOk.Tooltip = "Apply changes and close";
            this.xButtonOk.UseVisualStyleBackColor = true;
            this.xButtonOk.Click += new System.EventHandler(this.xButtonOk_Click);
            // 
            // xButtonCancel
            // 
            this.xButtonCancel.Location = new System.Drawing.Point(78, 0);
            this.xButtonCancel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.xButtonCancel.Name = "xButtonCancel";
            this.xButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.xButtonCancel.TabIndex = 0;
            this.xButtonCancel.Text = "Cancel";
            this.xButtonCancel.Tooltip = "Discard changes and close";
            this.xButtonCancel.UseVisualStyleBackColor = true;
            this.xButtonCancel.Click += new System.EventHandler(this.xButtonCancel_Click);
            // 
            // FormStandards
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(345, 425);
            this.Controls.Add(this.xTableLayoutPanelStandards);
            this.MinimizeBox = false;
            this.Name = "FormStandards";
            this.Text = "Standards";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormStandards_FormClosed);
            this.LocationChanged += new System.EventHandler(this.FormStandards_LocationChanged);
            this.SizeChanged += new System.EventHandler(this.FormStandards_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.xDataGridViewStandard)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceStandard)).EndInit();
            this.xTableLayoutPanelStandards.ResumeLayout(false);
            this.xTableLayoutPanelStandards.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xDataGridViewElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceElementName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceElementUnit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceElement)).EndInit();
            this.xTableLayoutPanelButtons.ResumeLayout(false);
            this.xTableLayoutPanelButtons.PerformLayout();
            this.ResumeLayout(false);

        }

        private Pelbenor.XDataGridView xDataGridViewStandard;
        private Pelbenor.XTableLayoutPanel xTableLayoutPanelStandards;
        private Pelbenor.XDataGridView xDataGridViewElement;
        private Pelbenor.XTableLayoutPanel xTableLayoutPanelButtons;
        private Pelbenor.XButton xButtonOk;
        private Pelbenor.XButton xButtonCancel;
        private System.Windows.Forms.BindingSource bindingSourceStandard;
        private System.Windows.Forms.BindingSource bindingSourceElement;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnStandardId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnStandardDescription;
        private System.Windows.Forms.BindingSource bindingSourceElementName;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnElementName;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnElementUnit;
        private System.Windows.Forms.BindingSource bindingSourceElementUnit;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnElementStandard;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnElementMin;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnElementMax;
    }
}
