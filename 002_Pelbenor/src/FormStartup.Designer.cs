namespace Pelbenor
{
  partial class FormStartup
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStartup));
      this.statusBar = new System.Windows.Forms.StatusBar();
      this.hider = new Pelbenor.Hider();
      this.groupBoxPowerUser = new System.Windows.Forms.GroupBox();
      this.comboBoxCom = new System.Windows.Forms.ComboBox();
      this.huttonBalance = new Pelbenor.Hutton();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.huttonRetry = new Pelbenor.Hutton();
      this.huttonOffline = new Pelbenor.Hutton();
      this.huttonHelp = new Pelbenor.Hutton();
      this.panel1 = new System.Windows.Forms.Panel();
      this.listView = new System.Windows.Forms.ListView();
      this.columnHeader = new System.Windows.Forms.ColumnHeader();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.hider.SuspendLayout();
      this.groupBoxPowerUser.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.panel1.SuspendLayout();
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
      this.hider.Controls.Add(this.groupBoxPowerUser);
      this.hider.Controls.Add(this.groupBox1);
      this.hider.IsReduced = false;
      this.hider.Name = "hider";
      this.toolTip.SetToolTip(this.hider, resources.GetString("hider.ToolTip"));
      this.hider.IsReducedChanged += new System.EventHandler(this.hider_IsReducedChanged);

      //@@@@@
      // groupBoxPowerUser
      //@@@@@

      resources.ApplyResources(this.groupBoxPowerUser, "groupBoxPowerUser");
      this.groupBoxPowerUser.Controls.Add(this.comboBoxCom);
      this.groupBoxPowerUser.Controls.Add(this.huttonBalance);
      this.groupBoxPowerUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBoxPowerUser.Name = "groupBoxPowerUser";
      this.groupBoxPowerUser.TabStop = false;
      this.toolTip.SetToolTip(this.groupBoxPowerUser, resources.GetString("groupBoxPowerUser.ToolTip"));

      //@@@@@
      // comboBoxCom
      //@@@@@

      resources.ApplyResources(this.comboBoxCom, "comboBoxCom");
      this.comboBoxCom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxCom.Name = "comboBoxCom";
      this.toolTip.SetToolTip(this.comboBoxCom, resources.GetString("comboBoxCom.ToolTip"));
      this.comboBoxCom.SelectedIndexChanged += new System.EventHandler(this.comboBoxCom_SelectedIndexChanged);

      //@@@@@
      // huttonBalance
      //@@@@@

      resources.ApplyResources(this.huttonBalance, "huttonBalance");
      this.huttonBalance.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonBalance.Name = "huttonBalance";
      this.toolTip.SetToolTip(this.huttonBalance, resources.GetString("huttonBalance.ToolTip"));
      this.huttonBalance.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonBalance.Click += new System.EventHandler(this.huttonBalance_Click);

      //@@@@@
      // groupBox1
      //@@@@@

      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.huttonRetry);
      this.groupBox1.Controls.Add(this.huttonOffline);
      this.groupBox1.Controls.Add(this.huttonHelp);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));

      //@@@@@
      // huttonRetry
      //@@@@@
      resources.ApplyResources(this.huttonRetry, "huttonRetry");
      this.huttonRetry.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonRetry.Name = "huttonRetry";
      this.toolTip.SetToolTip(this.huttonRetry, resources.GetString("huttonRetry.ToolTip"));
      this.huttonRetry.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonRetry.Click += new System.EventHandler(this.huttonRetry_Click);

      //@@@@@
      // huttonOffline
      //@@@@@

      resources.ApplyResources(this.huttonOffline, "huttonOffline");
      this.huttonOffline.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonOffline.Name = "huttonOffline";
      this.toolTip.SetToolTip(this.huttonOffline, resources.GetString("huttonOffline.ToolTip"));
      this.huttonOffline.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonOffline.Click += new System.EventHandler(this.huttonOffline_Click);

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
      this.panel1.Controls.Add(this.listView);
      this.panel1.Name = "panel1";
      this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));

      //@@@@@
      // listView
      //@@@@@
      resources.ApplyResources(this.listView, "listView");
      this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader});
      this.listView.FullRowSelect = true;
      this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.listView.HideSelection = false;
      this.listView.MultiSelect = false;
      this.listView.Name = "listView";
      this.listView.SmallImageList = this.imageList;
      this.toolTip.SetToolTip(this.listView, resources.GetString("listView.ToolTip"));
      this.listView.UseCompatibleStateImageBehavior = false;
      this.listView.View = System.Windows.Forms.View.Details;

      //@@@@@
      // columnHeader
      //@@@@@
      resources.ApplyResources(this.columnHeader, "columnHeader");

      //@@@@@
      // imageList
      //@@@@@
      this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
      resources.ApplyResources(this.imageList, "imageList");
      this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;

      //@@@@@
      // FormStartup
      //@@@@@
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.hider);
      this.Controls.Add(this.statusBar);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormStartup";
      this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.Closing += new System.ComponentModel.CancelEventHandler(this.FormStartup_Closing);
      this.Move += new System.EventHandler(this.FormStartup_Move);
      this.Resize += new System.EventHandler(this.FormStartup_Resize);
      this.hider.ResumeLayout(false);
      this.groupBoxPowerUser.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.StatusBar statusBar;
    private System.Windows.Forms.GroupBox groupBox1;
    private Hutton huttonOffline;
    private System.Windows.Forms.GroupBox groupBoxPowerUser;
    private Hutton huttonRetry;
    private System.Windows.Forms.ComboBox comboBoxCom;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.ListView listView;
    private System.Windows.Forms.ImageList imageList;
    private Hider hider;
    private System.Windows.Forms.ColumnHeader columnHeader;
    private System.Windows.Forms.ToolTip toolTip;
    private Hutton huttonHelp;
    private Hutton huttonBalance;
    private System.ComponentModel.IContainer components;
  }
}
