namespace Pelbenor
{
    partial class FormGraphPosition
    {
        /// <summary>
        /// Required designer variable.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGraphPosition));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.huttonOk = new Pelbenor.Hutton();
            this.huttonCancel = new Pelbenor.Hutton();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.labelX = new System.Windows.Forms.Label();
            this.labelY = new System.Windows.Forms.Label();
            this.labelW = new System.Windows.Forms.Label();
            this.labelH = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.BackColor = System.Drawing.Color.White;
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBox, resources.GetString("pictureBox.ToolTip"));
            this.pictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
            this.pictureBox.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
            this.pictureBox.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseMove);
            // 
            // huttonOk
            // 
            resources.ApplyResources(this.huttonOk, "huttonOk");
            this.huttonOk.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonOk.Name = "huttonOk";
            this.toolTip.SetToolTip(this.huttonOk, resources.GetString("huttonOk.ToolTip"));
            this.huttonOk.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonOk.Click += new System.EventHandler(this.huttonOk_Click);
            // 
            // huttonCancel
            // 
            resources.ApplyResources(this.huttonCancel, "huttonCancel");
            this.huttonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.huttonCancel.Name = "huttonCancel";
            this.toolTip.SetToolTip(this.huttonCancel, resources.GetString("huttonCancel.ToolTip"));
            this.huttonCancel.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            // 
            // statusBar
            // 
            resources.ApplyResources(this.statusBar, "statusBar");
            this.statusBar.Name = "statusBar";
            this.statusBar.SizingGrip = false;
            this.toolTip.SetToolTip(this.statusBar, resources.GetString("statusBar.ToolTip"));
            // 
            // labelX
            // 
            resources.ApplyResources(this.labelX, "labelX");
            this.labelX.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelX.Name = "labelX";
            this.toolTip.SetToolTip(this.labelX, resources.GetString("labelX.ToolTip"));
            // 
            // labelY
            // 
            resources.ApplyResources(this.labelY, "labelY");
            this.labelY.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelY.Name = "labelY";
            this.toolTip.SetToolTip(this.labelY, resources.GetString("labelY.ToolTip"));
            // 
            // labelW
            // 
            resources.ApplyResources(this.labelW, "labelW");
            this.labelW.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelW.Name = "labelW";
            this.toolTip.SetToolTip(this.labelW, resources.GetString("labelW.ToolTip"));
            // 
            // labelH
            // 
            resources.ApplyResources(this.labelH, "labelH");
            this.labelH.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelH.Name = "labelH";
            this.toolTip.SetToolTip(this.labelH, resources.GetString("labelH.ToolTip"));
            // 
            // FormGraphPosition
            // 
            this.AcceptButton = this.huttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.huttonCancel;
            this.Controls.Add(this.labelX);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.huttonOk);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.huttonCancel);
            this.Controls.Add(this.labelY);
            this.Controls.Add(this.labelW);
            this.Controls.Add(this.labelH);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGraphPosition";
            this.ShowInTaskbar = false;
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Hutton huttonOk;
        private Hutton huttonCancel;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label labelX;
        private System.Windows.Forms.Label labelY;
        private System.Windows.Forms.Label labelW;
        private System.Windows.Forms.Label labelH;
    }
}
