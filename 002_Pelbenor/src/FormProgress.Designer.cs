using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor {
    partial class FormProgress {
        private IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.xBusy = new Pelbenor.XBusy();
            this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
            this.xLabelProgress = new Pelbenor.XLabel();
            this.xButtonStop = new Pelbenor.XButton();
            this.xLabelText = new Pelbenor.XLabel();
            this.timerUpdate = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.xBusy)).BeginInit();
            this.xTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // xBusy
            // 
            this.xBusy.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.xBusy.Location = new System.Drawing.Point(3, 9);
            this.xBusy.Name = "xBusy";
            this.xTableLayoutPanel.SetRowSpan(this.xBusy, 2);
            this.xBusy.Running = false;
            this.xBusy.Size = new System.Drawing.Size(40, 40);
            this.xBusy.TabIndex = 0;
            this.xBusy.TabStop = false;
            // 
            // xTableLayoutPanel
            // 
            this.xTableLayoutPanel.ColumnCount = 2;
            this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.xTableLayoutPanel.Controls.Add(this.xLabelProgress, 1, 0);
            this.xTableLayoutPanel.Controls.Add(this.xBusy, 0, 0);
            this.xTableLayoutPanel.Controls.Add(this.xButtonStop, 0, 2);
            this.xTableLayoutPanel.Controls.Add(this.xLabelText, 1, 1);
            this.xTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.xTableLayoutPanel.Name = "xTableLayoutPanel";
            this.xTableLayoutPanel.RowCount = 3;
            this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanel.Size = new System.Drawing.Size(200, 84);
            this.xTableLayoutPanel.TabIndex = 1;
            // 
            // xLabelProgress
            // 
            this.xLabelProgress.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.xLabelProgress.Location = new System.Drawing.Point(116, 9);
            this.xLabelProgress.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
            this.xLabelProgress.Name = "xLabelProgress";
            this.xLabelProgress.Size = new System.Drawing.Size(10, 14);
            this.xLabelProgress.TabIndex = 2;
            this.xLabelProgress.Text = "#";
            // 
            // xButtonStop
            // 
            this.xTableLayoutPanel.SetColumnSpan(this.xButtonStop, 2);
            this.xButtonStop.Location = new System.Drawing.Point(3, 58);
            this.xButtonStop.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.xButtonStop.Name = "xButtonStop";
            this.xButtonStop.Size = new System.Drawing.Size(75, 23);
            this.xButtonStop.TabIndex = 3;
            this.xButtonStop.Text = "Stop";
            this.xButtonStop.Tooltip = "Stop";
            this.xButtonStop.UseVisualStyleBackColor = true;
            this.xButtonStop.Click += new System.EventHandler(this.xButtonStop_Click);
            // 
            // xLabelText
            // 
            this.xLabelText.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.xLabelText.Location = new System.Drawing.Point(116, 38);
            this.xLabelText.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
            this.xLabelText.Name = "xLabelText";
            this.xLabelText.Size = new System.Drawing.Size(10, 14);
            this.xLabelText.TabIndex = 2;
            this.xLabelText.Text = "#";
            // 
            // timerUpdate
            // 
            this.timerUpdate.Enabled = true;
            this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
            // 
            // FormProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(200, 84);
            this.ControlBox = false;
            this.Controls.Add(this.xTableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormProgress_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.xBusy)).EndInit();
            this.xTableLayoutPanel.ResumeLayout(false);
            this.xTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        private Pelbenor.XBusy xBusy;
        private Pelbenor.XTableLayoutPanel xTableLayoutPanel;
        private Pelbenor.XLabel xLabelProgress;
        private System.Windows.Forms.Timer timerUpdate;
        private Pelbenor.XButton xButtonStop;
        private Pelbenor.XLabel xLabelText;
    }
}
