namespace Pelbenor
{
	partial class FormAlarm
	{
		private System.ComponentModel.IContainer components = null;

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
			this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
			this.xLabelDeviceOff = new Pelbenor.XLabel();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.xButtonClose = new Pelbenor.XButton();
			this.xTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// xTableLayoutPanel
			// 
			this.xTableLayoutPanel.ColumnCount = 1;
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.Controls.Add(this.xLabelDeviceOff, 0, 1);
			this.xTableLayoutPanel.Controls.Add(this.pictureBox, 0, 0);
			this.xTableLayoutPanel.Controls.Add(this.xButtonClose, 0, 2);
			this.xTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanel.Name = "xTableLayoutPanel";
			this.xTableLayoutPanel.RowCount = 3;
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.Size = new System.Drawing.Size(330, 319);
			this.xTableLayoutPanel.TabIndex = 0;
			// 
			// xLabelDeviceOff
			// 
			this.xLabelDeviceOff.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.xLabelDeviceOff.Location = new System.Drawing.Point(124, 276);
			this.xLabelDeviceOff.Name = "xLabelDeviceOff";
			this.xLabelDeviceOff.Size = new System.Drawing.Size(82, 14);
			this.xLabelDeviceOff.TabIndex = 0;
			this.xLabelDeviceOff.Text = "Turn device off!";
			// 
			// pictureBox
			// 
			this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox.Location = new System.Drawing.Point(3, 3);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(324, 270);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox.TabIndex = 1;
			this.pictureBox.TabStop = false;
			// 
			// xButtonClose
			// 
			this.xButtonClose.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.xButtonClose.Location = new System.Drawing.Point(127, 293);
			this.xButtonClose.Name = "xButtonClose";
			this.xButtonClose.Size = new System.Drawing.Size(75, 23);
			this.xButtonClose.TabIndex = 2;
			this.xButtonClose.Text = "Close";
			this.xButtonClose.Tooltip = "Close alarm window";
			this.xButtonClose.UseVisualStyleBackColor = true;
			this.xButtonClose.Click += new System.EventHandler(this.xButtonClose_Click);
			// 
			// FormAlarm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(330, 319);
			this.ControlBox = false;
			this.Controls.Add(this.xTableLayoutPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FormAlarm";
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormAlarm_FormClosed);
			this.xTableLayoutPanel.ResumeLayout(false);
			this.xTableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
		}

		private XTableLayoutPanel xTableLayoutPanel;
		private XLabel xLabelDeviceOff;
		private System.Windows.Forms.PictureBox pictureBox;
		private XButton xButtonClose;
	}
}
