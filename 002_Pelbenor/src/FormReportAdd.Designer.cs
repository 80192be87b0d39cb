namespace Pelbenor
{
  partial class FormReportAdd
  {
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        if (components != null) components.Dispose();

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormReportAdd));
      this.statusBar = new System.Windows.Forms.StatusBar();
      this.hider = new Pelbenor.Hider();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.huttonCancel = new Pelbenor.Hutton();
      this.huttonOk = new Pelbenor.Hutton();
      this.huttonHelp = new Pelbenor.Hutton();
      this.panel1 = new System.Windows.Forms.Panel();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.textBoxText = new System.Windows.Forms.TextBox();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.hider.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.panel1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();

      //@@@@@
      // statusBar
      //@@@@@

      resources.ApplyResources(this.statusBar, "statusBar");
      this.statusBar.Name = "statusBar";
      this.toolTip.SetToolTip(this.statusBar, resources.GetString("statusBar.ToolTip"));

      //@@@@@
      // hider
      //@@@@@

      resources.ApplyResources(this.hider, "hider");
      this.hider.Controls.Add(this.groupBox1);
      this.hider.IsReduced = false;
      this.hider.Name = "hider";
      this.toolTip.SetToolTip(this.hider, resources.GetString("hider.ToolTip"));
      this.hider.IsReducedChanged += new System.EventHandler(this.hider_IsReducedChanged);

      //@@@@@
      // groupBox1
      //@@@@@

      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.huttonCancel);
      this.groupBox1.Controls.Add(this.huttonOk);
      this.groupBox1.Controls.Add(this.huttonHelp);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));

      //@@@@@
      // huttonCancel
      //@@@@@

      resources.ApplyResources(this.huttonCancel, "huttonCancel");
      this.huttonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonCancel.Name = "huttonCancel";
      this.toolTip.SetToolTip(this.huttonCancel, resources.GetString("huttonCancel.ToolTip"));
      this.huttonCancel.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonCancel.Click += new System.EventHandler(this.huttonCancel_Click);

      //@@@@@
      // huttonOk
      //@@@@@

      resources.ApplyResources(this.huttonOk, "huttonOk");
      this.huttonOk.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonOk.Name = "huttonOk";
      this.toolTip.SetToolTip(this.huttonOk, resources.GetString("huttonOk.ToolTip"));
      this.huttonOk.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonOk.Click += new System.EventHandler(this.huttonOk_Click);

      //@@@@@
      // huttonHelp
      //@@@@@

      resources.ApplyResources(this.huttonHelp, "huttonHelp");
      this.huttonHelp.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonHelp.Name = "huttonHelp";
      this.toolTip.SetToolTip(this.huttonHelp, resources.GetString("huttonHelp.ToolTip"));
      this.huttonHelp.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonHelp.Click += new System.EventHandler(this.huttonHelp_Click);

      //@@@@@
      // panel1
      //@@@@@

      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.groupBox2);
      this.panel1.Name = "panel1";
      this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));

      //@@@@@
      // groupBox2
      //@@@@@

      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.textBoxText);
      this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));

      //@@@@@
      // textBoxText
      //@@@@@
      resources.ApplyResources(this.textBoxText, "textBoxText");
      this.textBoxText.Name = "textBoxText";
      this.toolTip.SetToolTip(this.textBoxText, resources.GetString("textBoxText.ToolTip"));

      //@@@@@
      // FormReportAdd
      //@@@@@
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.hider);
      this.Controls.Add(this.statusBar);
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormReportAdd";
      this.ShowInTaskbar = false;
      this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormReportAdd_KeyDown);
      this.Move += new System.EventHandler(this.FormReportAdd_Move);
      this.Resize += new System.EventHandler(this.FormReportAdd_Resize);
      this.hider.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.StatusBar statusBar;
    private Hider hider;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.GroupBox groupBox1;
    private Hutton huttonOk;
    private Hutton huttonCancel;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.TextBox textBoxText;
    private Hutton huttonHelp;
    private System.ComponentModel.IContainer components;
  }
}
