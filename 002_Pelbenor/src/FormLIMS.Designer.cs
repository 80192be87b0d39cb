namespace Pelbenor
{
    partial class FormLIMS
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLIMS));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.diodeStatus = new Pelbenor.Diode();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.listBoxId = new System.Windows.Forms.ListBox();
            this.huttonClear = new Pelbenor.Hutton();
            this.huttonSelect = new Pelbenor.Hutton();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.hider1 = new Pelbenor.Hider();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxDelete = new System.Windows.Forms.CheckBox();
            this.huttonDelete = new Pelbenor.Hutton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.diodeStatus)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.hider1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.labelStatus);
            this.groupBox1.Controls.Add(this.diodeStatus);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // labelStatus
            // 
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.Name = "labelStatus";
            this.toolTip.SetToolTip(this.labelStatus, resources.GetString("labelStatus.ToolTip"));
            // 
            // diodeStatus
            // 
            resources.ApplyResources(this.diodeStatus, "diodeStatus");
            this.diodeStatus.ColorOff = System.Drawing.Color.Red;
            this.diodeStatus.ColorOn = System.Drawing.Color.Green;
            this.diodeStatus.Name = "diodeStatus";
            this.diodeStatus.State = false;
            this.diodeStatus.TabStop = false;
            this.toolTip.SetToolTip(this.diodeStatus, resources.GetString("diodeStatus.ToolTip"));
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.listBoxId);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
            // 
            // listBoxId
            // 
            this.listBoxId.FormattingEnabled = true;
            resources.ApplyResources(this.listBoxId, "listBoxId");
            this.listBoxId.Name = "listBoxId";
            this.toolTip.SetToolTip(this.listBoxId, resources.GetString("listBoxId.ToolTip"));
            // 
            // huttonClear
            // 
            resources.ApplyResources(this.huttonClear, "huttonClear");
            this.huttonClear.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonClear.Name = "huttonClear";
            this.toolTip.SetToolTip(this.huttonClear, resources.GetString("huttonClear.ToolTip"));
            this.huttonClear.UseVisualStyleBackColor = true;
            this.huttonClear.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonClear.Click += new System.EventHandler(this.huttonClear_Click);
            // 
            // huttonSelect
            // 
            resources.ApplyResources(this.huttonSelect, "huttonSelect");
            this.huttonSelect.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonSelect.Name = "huttonSelect";
            this.toolTip.SetToolTip(this.huttonSelect, resources.GetString("huttonSelect.ToolTip"));
            this.huttonSelect.UseVisualStyleBackColor = true;
            this.huttonSelect.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonSelect.Click += new System.EventHandler(this.huttonSelect_Click);
            // 
            // statusStrip
            // 
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip.Name = "statusStrip";
            this.toolTip.SetToolTip(this.statusStrip, resources.GetString("statusStrip.ToolTip"));
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            // 
            // hider1
            // 
            this.hider1.Controls.Add(this.groupBox3);
            this.hider1.IsReduced = false;
            resources.ApplyResources(this.hider1, "hider1");
            this.hider1.Name = "hider1";
            this.toolTip.SetToolTip(this.hider1, resources.GetString("hider1.ToolTip"));
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.checkBoxDelete);
            this.groupBox3.Controls.Add(this.huttonDelete);
            this.groupBox3.Controls.Add(this.huttonClear);
            this.groupBox3.Controls.Add(this.huttonSelect);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
            // 
            // checkBoxDelete
            // 
            resources.ApplyResources(this.checkBoxDelete, "checkBoxDelete");
            this.checkBoxDelete.Name = "checkBoxDelete";
            this.toolTip.SetToolTip(this.checkBoxDelete, resources.GetString("checkBoxDelete.ToolTip"));
            this.checkBoxDelete.UseVisualStyleBackColor = true;
            // 
            // huttonDelete
            // 
            resources.ApplyResources(this.huttonDelete, "huttonDelete");
            this.huttonDelete.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonDelete.Name = "huttonDelete";
            this.toolTip.SetToolTip(this.huttonDelete, resources.GetString("huttonDelete.ToolTip"));
            this.huttonDelete.UseVisualStyleBackColor = true;
            this.huttonDelete.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonDelete.Click += new System.EventHandler(this.huttonDelete_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Name = "panel1";
            this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
            // 
            // FormLIMS
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.hider1);
            this.Controls.Add(this.statusStrip);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLIMS";
            this.ShowInTaskbar = false;
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormLIMS_FormClosing);
            this.Move += new System.EventHandler(this.FormLIMS_Move);
            this.Resize += new System.EventHandler(this.FormLIMS_Resize);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.diodeStatus)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.hider1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelStatus;
        private Pelbenor.Diode diodeStatus;
        private System.Windows.Forms.GroupBox groupBox2;
        private Hutton huttonClear;
        private Hutton huttonSelect;
        private System.Windows.Forms.ListBox listBoxId;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolTip toolTip;
        private Pelbenor.Hider hider1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkBoxDelete;
        private Hutton huttonDelete;

    }
}
