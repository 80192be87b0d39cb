/*
 * Shows the current device's results table in a read-only grid, with buttons that filter it and
 * buttons that open tools for the selected rows. The constructor restores saved layout from the
 * profile, binds the grid to Devices.Current.Results.DefaultView and subscribes to configuration,
 * function-key and export events; Dispose removes those subscriptions. GetSelection turns the grid
 * selection into DateTime ids, with the current row first, and every tool and the info box work
 * from that array. The static _instance lets the static AssingData, ClearData and AfterAdding
 * methods reach the most recently constructed window. Column widths are saved before each rebind
 * and restored afterwards, because rebinding rebuilds the grid's first table style.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;


using static Pelbenor.Common;


namespace Pelbenor
{
  //==========================================================
  public class ChildDataBase : FormChild
  {
    /// <summary>
    /// Collapsible panel that holds the tool groups; its reduced flag is mirrored into
    /// _state.Reduced.
    /// </summary>
    private Hider hider;
    private System.Windows.Forms.Panel panel1;
    private DbGrid dbGrid;
    private System.Windows.Forms.GroupBox groupBox2;
    private Hutton huttonFilterToday;
    private Hutton huttonFilterCustom;
    private System.Windows.Forms.GroupBox groupBoxFilter;
    private System.Windows.Forms.GroupBox groupBox1;
    private Hutton huttonCalibrate;
    /// <summary>
    /// Collapsible panel around the info text box; its reduced flag is mirrored into
    /// _state.InfoReduced.
    /// </summary>
    private Hider hiderInfo;
    private System.Windows.Forms.GroupBox groupBoxInfo;
    private System.Windows.Forms.TextBox textBoxInfo;
    private System.Windows.Forms.ToolTip toolTip;
    private Hutton huttonBase;
    private System.Windows.Forms.GroupBox groupBoxPowerUser;
    private Hutton huttonBlank;
    private Hutton huttonColumn;
    private Hutton huttonLims;
    private Hutton huttonDrift;
    private Hutton huttonFractions;
    /// <summary> 
    /// Освободить все используемые ресурсы.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The three sources are static events, which keep a reference to this form; without removing
      // the handlers, they would go on calling into a disposed window.
      if(disposing)
      {
        ConfigBase.Changed -= new Action(ConfigBase_ConfigChanged);
        FormMain.FKeyPressed -= new FormMain.FKeyDelegate(FormMain_FKeyPressed);
        LimsExport.Event -= new LimsExport.EventDelegate(LimsExport_Event);
        if(components != null)
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Обязательный метод для поддержки конструктора - не изменяйте содержимое
    /// данного метода при помощи редактора кода.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildDataBase));
      this.hider = new Hider();
      this.groupBoxPowerUser = new System.Windows.Forms.GroupBox();
      this.huttonBase = new Hutton();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.huttonBlank = new Hutton();
      this.huttonCalibrate = new Hutton();
      this.huttonColumn = new Hutton();
      this.huttonLims = new Hutton();
      this.huttonDrift = new Hutton();
      this.huttonFractions = new Hutton();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.huttonFilterCustom = new Hutton();
      this.huttonFilterToday = new Hutton();
      this.panel1 = new System.Windows.Forms.Panel();
      this.groupBoxFilter = new System.Windows.Forms.GroupBox();
      this.dbGrid = new DbGrid();
      this.hiderInfo = new Hider();
      this.groupBoxInfo = new System.Windows.Forms.GroupBox();
      this.textBoxInfo = new System.Windows.Forms.TextBox();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.hider.SuspendLayout();
      this.groupBoxPowerUser.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.panel1.SuspendLayout();
      this.groupBoxFilter.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dbGrid)).BeginInit();
      this.hiderInfo.SuspendLayout();
      this.groupBoxInfo.SuspendLayout();
      this.SuspendLayout();
      // 
      // hider
      // 
      resources.ApplyResources(this.hider, "hider");
      this.hider.Controls.Add(this.groupBoxPowerUser);
      this.hider.Controls.Add(this.groupBox1);
      this.hider.Controls.Add(this.groupBox2);
      this.hider.IsReduced = false;
      this.hider.Name = "hider";
      this.toolTip.SetToolTip(this.hider, resources.GetString("hider.ToolTip"));
      this.hider.IsReducedChanged += new System.EventHandler(this.hider_IsReducedChanged);
      // 
      // groupBoxPowerUser
      // 
      resources.ApplyResources(this.groupBoxPowerUser, "groupBoxPowerUser");
      this.groupBoxPowerUser.Controls.Add(this.huttonBase);
      this.groupBoxPowerUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBoxPowerUser.Name = "groupBoxPowerUser";
      this.groupBoxPowerUser.TabStop = false;
      this.toolTip.SetToolTip(this.groupBoxPowerUser, resources.GetString("groupBoxPowerUser.ToolTip"));
      // 
      // huttonBase
      // 
      resources.ApplyResources(this.huttonBase, "huttonBase");
      this.huttonBase.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonBase.Name = "huttonBase";
      this.toolTip.SetToolTip(this.huttonBase, resources.GetString("huttonBase.ToolTip"));
      this.huttonBase.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonBase.Click += new System.EventHandler(this.huttonBase_Click);
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.huttonBlank);
      this.groupBox1.Controls.Add(this.huttonCalibrate);
      this.groupBox1.Controls.Add(this.huttonColumn);
      this.groupBox1.Controls.Add(this.huttonLims);
      this.groupBox1.Controls.Add(this.huttonDrift);
      this.groupBox1.Controls.Add(this.huttonFractions);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
      // 
      // huttonBlank
      // 
      resources.ApplyResources(this.huttonBlank, "huttonBlank");
      this.huttonBlank.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonBlank.Name = "huttonBlank";
      this.toolTip.SetToolTip(this.huttonBlank, resources.GetString("huttonBlank.ToolTip"));
      this.huttonBlank.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonBlank.Click += new System.EventHandler(this.huttonBlank_Click);
      // 
      // huttonCalibrate
      // 
      resources.ApplyResources(this.huttonCalibrate, "huttonCalibrate");
      this.huttonCalibrate.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonCalibrate.Name = "huttonCalibrate";
      this.toolTip.SetToolTip(this.huttonCalibrate, resources.GetString("huttonCalibrate.ToolTip"));
      this.huttonCalibrate.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonCalibrate.Click += new System.EventHandler(this.huttonCalibrate_Click);
      // 
      // huttonColumn
      // 
      resources.ApplyResources(this.huttonColumn, "huttonColumn");
      this.huttonColumn.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonColumn.Name = "huttonColumn";
      this.toolTip.SetToolTip(this.huttonColumn, resources.GetString("huttonColumn.ToolTip"));
      this.huttonColumn.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonColumn.Click += new System.EventHandler(this.huttonColumn_Click);
      // 
      // huttonLims
      // 
      resources.ApplyResources(this.huttonLims, "huttonLims");
      this.huttonLims.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonLims.Name = "huttonLims";
      this.toolTip.SetToolTip(this.huttonLims, resources.GetString("huttonLims.ToolTip"));
      this.huttonLims.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonLims.Click += new System.EventHandler(this.huttonLims_Click);
      // 
      // huttonDrift
      // 
      resources.ApplyResources(this.huttonDrift, "huttonDrift");
      this.huttonDrift.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonDrift.Name = "huttonDrift";
      this.toolTip.SetToolTip(this.huttonDrift, resources.GetString("huttonDrift.ToolTip"));
      this.huttonDrift.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonDrift.Click += new System.EventHandler(this.huttonDrift_Click);
      // 
      // huttonFractions
      // 
      resources.ApplyResources(this.huttonFractions, "huttonFractions");
      this.huttonFractions.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonFractions.Name = "huttonFractions";
      this.toolTip.SetToolTip(this.huttonFractions, resources.GetString("huttonFractions.ToolTip"));
      this.huttonFractions.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonFractions.Click += new System.EventHandler(this.huttonFractions_Click);
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.huttonFilterCustom);
      this.groupBox2.Controls.Add(this.huttonFilterToday);
      this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
      // 
      // huttonFilterCustom
      // 
      resources.ApplyResources(this.huttonFilterCustom, "huttonFilterCustom");
      this.huttonFilterCustom.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonFilterCustom.Name = "huttonFilterCustom";
      this.toolTip.SetToolTip(this.huttonFilterCustom, resources.GetString("huttonFilterCustom.ToolTip"));
      this.huttonFilterCustom.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonFilterCustom.Click += new System.EventHandler(this.huttonFilterCustom_Click);
      // 
      // huttonFilterToday
      // 
      resources.ApplyResources(this.huttonFilterToday, "huttonFilterToday");
      this.huttonFilterToday.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonFilterToday.Name = "huttonFilterToday";
      this.toolTip.SetToolTip(this.huttonFilterToday, resources.GetString("huttonFilterToday.ToolTip"));
      this.huttonFilterToday.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonFilterToday.Click += new System.EventHandler(this.huttonFilterToday_Click);
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.groupBoxFilter);
      this.panel1.Name = "panel1";
      this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
      // 
      // groupBoxFilter
      // 
      resources.ApplyResources(this.groupBoxFilter, "groupBoxFilter");
      this.groupBoxFilter.Controls.Add(this.dbGrid);
      this.groupBoxFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBoxFilter.Name = "groupBoxFilter";
      this.groupBoxFilter.TabStop = false;
      this.toolTip.SetToolTip(this.groupBoxFilter, resources.GetString("groupBoxFilter.ToolTip"));
      // 
      // dbGrid
      // 
      resources.ApplyResources(this.dbGrid, "dbGrid");
      this.dbGrid.AllowNavigation = false;
      this.dbGrid.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dbGrid.CaptionVisible = false;
      this.dbGrid.DataMember = "";
      this.dbGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.dbGrid.Name = "dbGrid";
      this.dbGrid.ReadOnly = true;
      this.toolTip.SetToolTip(this.dbGrid, resources.GetString("dbGrid.ToolTip"));
      this.dbGrid.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dbGrid_MouseDoubleClick);
      this.dbGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dbGrid_MouseDown);
      this.dbGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dbGrid_MouseUp);
      this.dbGrid.Resize += new System.EventHandler(this.dbGrid_Resize);
      // 
      // hiderInfo
      // 
      resources.ApplyResources(this.hiderInfo, "hiderInfo");
      this.hiderInfo.Controls.Add(this.groupBoxInfo);
      this.hiderInfo.IsReduced = false;
      this.hiderInfo.Name = "hiderInfo";
      this.toolTip.SetToolTip(this.hiderInfo, resources.GetString("hiderInfo.ToolTip"));
      this.hiderInfo.IsReducedChanged += new System.EventHandler(this.hiderInfo_IsReducedChanged);
      // 
      // groupBoxInfo
      // 
      resources.ApplyResources(this.groupBoxInfo, "groupBoxInfo");
      this.groupBoxInfo.Controls.Add(this.textBoxInfo);
      this.groupBoxInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBoxInfo.Name = "groupBoxInfo";
      this.groupBoxInfo.TabStop = false;
      this.toolTip.SetToolTip(this.groupBoxInfo, resources.GetString("groupBoxInfo.ToolTip"));
      // 
      // textBoxInfo
      // 
      resources.ApplyResources(this.textBoxInfo, "textBoxInfo");
      this.textBoxInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.textBoxInfo.Name = "textBoxInfo";
      this.textBoxInfo.ReadOnly = true;
      this.toolTip.SetToolTip(this.textBoxInfo, resources.GetString("textBoxInfo.ToolTip"));
      // 
      // ChildDataBase
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.hider);
      this.Controls.Add(this.hiderInfo);
      this.Name = "ChildDataBase";
      this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.VisibleChanged += new System.EventHandler(this.ChildDataBase_VisibleChanged);
      this.Resize += new System.EventHandler(this.ChildDataBase_Resize);
      this.hider.ResumeLayout(false);
      this.groupBoxPowerUser.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.groupBoxFilter.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dbGrid)).EndInit();
      this.hiderInfo.ResumeLayout(false);
      this.groupBoxInfo.ResumeLayout(false);
      this.groupBoxInfo.PerformLayout();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Owns the tooltip, so disposing it in Dispose releases the tooltip too.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    //==========================================================
    [System.Xml.Serialization.XmlType("ChildDataBaseState")]
    public class FormState
    {
      public bool     Reduced         = true;
      public bool     InfoReduced     = true;
      public int[]    Columns         = null;
      public bool[]   Visible         = null;
    }
    private FormState           _state = new FormState(); 
    /// <summary>
    /// Created once and reused for every custom filter request.
    /// </summary>
    private FormDataBaseFilter  _formFilter = new FormDataBaseFilter(); 
    //==========================================================
    //==========================================================
    public ChildDataBase()
    {
      InitializeComponent();
      // Set once the controls exist, so the static helpers can reach dbGrid.
      _instance = this;
      //
      hider.Init();
      hiderInfo.Init();
      ToolbarIcon = Res.GetIcon("Childs.DataBase.ico");
      Pelbenor.Layout.RegisterWindow(this);
      //
      _state = Profile.Instance.ChildDataBaseState;
      hider.IsReduced     = _state.Reduced;
      hiderInfo.IsReduced = _state.InfoReduced;
      // The index advances only on adjustable columns and stops when the saved array runs out.
      // With saved [true, false] and three adjustable columns, the first is shown, the second
      // hidden, and the third keeps its mapping.
      if(_state.Visible != null)
      {
        int i=0;
        foreach(DataColumn column in Devices.Current.Results.Columns)
          if(column.ExtendedProperties.ContainsKey("ColumnAdjustable") && i < _state.Visible.Length)
            column.ColumnMapping = _state.Visible[i++] ? MappingType.Element : MappingType.Hidden;
      }
      //
      groupBoxFilter.Text = Lngo.Txt("ChildDataBase.groupBoxFilter.Caption") + Lngo.Txt("ChildDataBase.Filter.Today");
      // Widths are applied after AssignData because they go on the table style that the call
      // builds; the loop stops at the shorter of the saved and actual column counts.
      dbGrid.AssignData(Devices.Current.Results.DefaultView);
      if(_state.Columns != null)
      {
        for(int i=0; i<_state.Columns.Length && i<dbGrid.TableStyles[0].GridColumnStyles.Count; i++)
          dbGrid.TableStyles[0].GridColumnStyles[i].Width = _state.Columns[i];
      }
      // Row moves in the bound view drive CurrentChange, which refreshes the info box.
      this.BindingContext[Devices.Current.Results.DefaultView].CurrentChanged += new System.EventHandler(this.ChildDataBase_CurrentChanged);
      ConfigBase.Changed += new Action(ConfigBase_ConfigChanged);
      //
      dbGrid.CurrentRowIndex = this.BindingContext[Devices.Current.Results.DefaultView].Count - 1;
      dbGrid.ScrollToCurrent();
      //
      groupBoxPowerUser.Visible = App.UserLevel > 11;
      if(Profile.Instance.SimpleRights && App.UserLevel < (int)UserType.PowerUser)
        groupBox1.Visible = false;
      //
      FormMain.FKeyPressed += new FormMain.FKeyDelegate(FormMain_FKeyPressed);
      //
      LimsExport.Event += new LimsExport.EventDelegate(LimsExport_Event);
    }
    //==========================================================
    void LimsExport_Event(LimsExport.EventType type, string message)
    {
      // Only Ok and Error produce a message box; any other event type is ignored.
      switch(type)
      {
        case LimsExport.EventType.Ok:
          MessageBox.Show(Lngo.Txt("ChildDataBase.Message.LimsOk.Text"), Lngo.Txt("ChildDataBase.Message.LimsOk.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          break;
        case LimsExport.EventType.Error:
          MessageBox.Show(Lngo.Txt("ChildDataBase.Message.LimsError.Text") + "\n" + message, Lngo.Txt("ChildDataBase.Message.LimsError.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            break;
      }
    }
    //==========================================================
    public static void AfterAdding()
    {
      // BeginInvoke queues the move to the last row on the window's UI thread, so AfterAdding can
      // be called from another thread.
      _instance.BeginInvoke((MethodInvoker)delegate()
      {
        _instance.dbGrid.CurrentRowIndex = _instance.BindingContext[Devices.Current.Results.DefaultView].Count - 1;
        _instance.dbGrid.ScrollToCurrent();
      });
    }
    //==========================================================
    private void ChildDataBase_Resize(object sender, System.EventArgs e)
    {
      // Keeps the info group the same height as the grid's group.
      groupBoxInfo.Height = groupBoxFilter.Height;
    }
    //==========================================================
    public static void AssingData()
    {
      if(_instance == null)
        return;
      //
      int[] saveColumns = new int[_instance.dbGrid.TableStyles[0].GridColumnStyles.Count];
      for(int i=0; i<_instance.dbGrid.TableStyles[0].GridColumnStyles.Count; i++)
        saveColumns[i] = _instance.dbGrid.TableStyles[0].GridColumnStyles[i].Width;
      //
      _instance.dbGrid.AssignData(Devices.Current.Results.DefaultView);
      _instance.dbGrid.ScrollToCurrent();
      //
      for(int i=0; i<saveColumns.Length && i<_instance.dbGrid.TableStyles[0].GridColumnStyles.Count; i++)
        _instance.dbGrid.TableStyles[0].GridColumnStyles[i].Width = saveColumns[i];
    }
    //==========================================================
    public static void ClearData()
    {
      if(_instance == null)
        return;
      //
      _instance.dbGrid.AssignData(null);
    }
    //==========================================================
    private void hider_IsReducedChanged(object sender, System.EventArgs e)
    {
      _state.Reduced = hider.IsReduced;
    }
    //==========================================================
    private void ConfigBase_ConfigChanged()
    {
      // Repaints the grid and refreshes the info box for the current selection.
      dbGrid.Invalidate();
      CurrentChange();
    }
    //==========================================================
    private void hutton_HelpEvent(object sender, string id)
    {
      // The help text goes to the main status bar and becomes the tooltip of the control that
      // raised the event.
      string text = Lngo.Txt(id);
      FormMain.Status = text;
      toolTip.SetToolTip(sender as Control, text);
    }
    //==========================================================
    private void huttonFilterToday_Click(object sender, System.EventArgs e)
    {
      SetFilter(true);
    }
    //==========================================================
    private void huttonFilterCustom_Click(object sender, System.EventArgs e)
    {
      SetFilter(false);
    }
    //==========================================================
    private void SetFilter(bool today)
    {
      string text = Lngo.Txt("ChildDataBase.groupBoxFilter.Caption");
      int[] saveColumns = new int[dbGrid.TableStyles[0].GridColumnStyles.Count];
      for(int i=0; i<dbGrid.TableStyles[0].GridColumnStyles.Count; i++)
        saveColumns[i] = dbGrid.TableStyles[0].GridColumnStyles[i].Width;
      //
      if(today)
      {
        groupBoxFilter.Text = text + Lngo.Txt("ChildDataBase.Filter.Today");
        // The grid is unbound while Select refills Results. The today range runs from midnight
        // today to midnight tomorrow, with no extra filter.
        dbGrid.DataSource = null;
        Devices.Current.Select(DateTime.Now.Date, DateTime.Now.Date.AddDays(1), null);
      }
      else
      {
        // On cancel, the caption, binding and widths stay as they were.
        if(_formFilter.ShowDialog() != DialogResult.OK)
          return;
        groupBoxFilter.Text = text + _formFilter.FilterCaption;
        // Unbound while the table is refilled, as for today: Mono's grid refilled under it ignores
        // every later current row.
        dbGrid.DataSource = null;
        // The date range is left fully open, so only the dialog's filter narrows the rows.
        Devices.Current.Select(DateTime.MinValue, DateTime.MaxValue, _formFilter.Filter);
      }
      dbGrid.AssignData(Devices.Current.Results.DefaultView);
      // After refilling, the last row becomes current, and the info box is updated before the
      // widths are put back.
      dbGrid.CurrentRowIndex = this.BindingContext[Devices.Current.Results.DefaultView].Count - 1;
      dbGrid.ScrollToCurrent();
      CurrentChange();
      for(int i=0; i<saveColumns.Length; i++)
        dbGrid.TableStyles[0].GridColumnStyles[i].Width = saveColumns[i];
    }
    //==========================================================
    private DateTime[] GetSelection()
    {
      // Returns null when the grid is unbound or has no rows, so callers do nothing.
      if(dbGrid.DataSource == null || this.BindingContext[dbGrid.DataSource] == null)
        return null;
      int count = this.BindingContext[dbGrid.DataSource].Count;
      if(count == 0)
        return null;
      // The current row's "id" always comes first. Other selected rows follow, read from the
      // grid's first column, and the current id is skipped so it is not repeated. With rows 0 to
      // 4, current row 3 and rows 1 and 3 selected, the result is [id of 3, id of 1].
      DateTime current = (DateTime)(this.BindingContext[dbGrid.DataSource].Current as System.Data.DataRowView).Row["id"];
      System.Collections.ArrayList alist = new System.Collections.ArrayList();
      for(int i=0; i<count; i++)
      {
        // Rows whose cell cannot be read or cast are skipped, not allowed to end the scan.
        try
        {
          if(dbGrid.IsSelected(i) && (DateTime)dbGrid[i, 0] != current)
            alist.Add(dbGrid[i, 0]);
        }
        catch
        {
        }
      }
      DateTime[] array = new DateTime[alist.Count+1];
      array[0] = current;
      for(int i=0; i<alist.Count; i++)
        array[i+1] = (DateTime)alist[i];
      return array;
    }
    //==========================================================
    private void dbGrid_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // A right-button press starts a drag that carries the id array with the Link effect.
      if(e.Button == MouseButtons.Right)
      {
        DateTime[] array = GetSelection();
        if(array != null)
          dbGrid.DoDragDrop(array, DragDropEffects.Link);
      }
    }
    //==========================================================
    private void dbGrid_Resize(object sender, System.EventArgs e)
    {
      // Keeps the current row visible when the grid changes size.
      dbGrid.ScrollToCurrent();
    }
    //==========================================================
    private void huttonCalibrate_Click(object sender, System.EventArgs e)
    {
      DateTime[] array = GetSelection();
      if(array != null)
      {
        // The info box is refreshed after the dialog closes, so it shows any change made there.
        using (FormCalibration dlg = new FormCalibration(array))
        dlg.ShowDialog();
        CurrentChange();
      }
    }
    //==========================================================
    private void hiderInfo_IsReducedChanged(object sender, System.EventArgs e)
    {
      _state.InfoReduced = hiderInfo.IsReduced;
    }
    //==========================================================
    private void ChildDataBase_CurrentChanged(object sender, System.EventArgs e)
    {
      CurrentChange();
    }
    //==========================================================
    private void dbGrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      CurrentChange();
    }
    //==========================================================
    private void CurrentChange()
    {
      // Runs only on the main form's UI thread and silently skips other threads. A null result
      // from the device clears the box.
      if(!FormMain.Instance.InvokeRequired)
        textBoxInfo.Lines = Devices.Current.CurrentChanged(GetSelection()) ?? new string[0];
    }
    //==========================================================
    private void huttonBase_Click(object sender, System.EventArgs e)
    {
      DateTime[] array = GetSelection();
      if(array != null)
      {
        using (FormBaseCalibration dlg = new FormBaseCalibration(array))
        dlg.ShowDialog();
        CurrentChange();
      }
    }
    //==========================================================
    private void huttonBlank_Click(object sender, System.EventArgs e)
    {
      DateTime[] array = GetSelection();
      if(array != null)
      {
        using (FormBlankValue dlg = new FormBlankValue(array))
        dlg.ShowDialog();
        CurrentChange();
      }
    }
    //==========================================================
    private void ChildDataBase_VisibleChanged(object sender, System.EventArgs e)
    {
      // Runs on both show and hide and stores the current widths and the visibility of adjustable
      // columns for the profile.
      _state.Columns = new int[dbGrid.TableStyles[0].GridColumnStyles.Count];
      for(int i=0; i<_state.Columns.Length; i++)
        _state.Columns[i] = dbGrid.TableStyles[0].GridColumnStyles[i].Width;
      ArrayList list = new ArrayList();
      foreach(DataColumn column in Devices.Current.Results.Columns)
        if(column.ExtendedProperties.ContainsKey("ColumnAdjustable"))
          list.Add(!(column.ColumnMapping == MappingType.Hidden));
      _state.Visible = (bool[])list.ToArray(typeof(bool));
    }
    //==========================================================
    private void huttonColumn_Click(object sender, System.EventArgs e)
    {
      // Lists each adjustable column, checked when it is not hidden, and opens the menu beside the
      // button's top-right corner.
      ContextMenu menu = new ContextMenu();
      foreach(DataColumn column in Devices.Current.Results.Columns)
      {
        if(!column.ExtendedProperties.ContainsKey("ColumnAdjustable"))
          continue;
        MenuItem item = new MenuItem(column.Caption);
        item.Click += new EventHandler(ColumnMenu_Click);
        item.Checked = !(column.ColumnMapping == MappingType.Hidden);
        menu.MenuItems.Add(item);
      }
      menu.Show(this, this.PointToClient(huttonColumn.PointToScreen(new Point(huttonColumn.Width, 0))));
    }
    //==========================================================
    private void ColumnMenu_Click(object sender, System.EventArgs e)
    {
      MenuItem item = sender as MenuItem;
      item.Checked = !item.Checked;
      // Widths are keyed by MappingName, not index, because showing or hiding a column shifts the
      // indexes. When B is hidden between A and C, C moves from index 2 to 1 but keeps its width.
      Hashtable ht = new Hashtable();
      for(int i=0; i<dbGrid.TableStyles[0].GridColumnStyles.Count; i++)
        ht.Add(dbGrid.TableStyles[0].GridColumnStyles[i].MappingName, dbGrid.TableStyles[0].GridColumnStyles[i].Width);
      foreach(DataColumn column in Devices.Current.Results.Columns)
      {
        if(!column.ExtendedProperties.ContainsKey("ColumnAdjustable"))
          continue;
        // Columns are matched by caption; the first adjustable column whose caption equals the
        // item text is switched.
        if(column.Caption == item.Text)
        {
          column.ColumnMapping = item.Checked ? MappingType.Element : MappingType.Hidden;
          dbGrid.AssignData(Devices.Current.Results.DefaultView);
          break;
        }
      }
      for(int i=0; i<dbGrid.TableStyles[0].GridColumnStyles.Count; i++)
        if(ht.ContainsKey(dbGrid.TableStyles[0].GridColumnStyles[i].MappingName))
          dbGrid.TableStyles[0].GridColumnStyles[i].Width = (int)ht[dbGrid.TableStyles[0].GridColumnStyles[i].MappingName];
      (item.Parent as ContextMenu).Show(this, this.PointToClient(huttonColumn.PointToScreen(new Point(huttonColumn.Width, 0))));
    }
    //==========================================================
    private void huttonLims_Click(object sender, System.EventArgs e)
    {
      DateTime[] array = GetSelection();
      if(array != null)
      {
        // Above level 12 with exactly Control held, the current row's BLOB is written to blob.dat
        // in the errors folder, replacing any earlier file. Otherwise the selection goes through
        // Lims.DoExport and then LimsExport.Export, whose outcome arrives in LimsExport_Event.
        if(App.UserLevel > 12 && ModifierKeys == Keys.Control)
        {
          BLOBBase blob = Devices.Current.GetBLOB(array[0]); 
          using (FileStream ostr = new FileStream(Path.Combine(App.PathErrors, "blob.dat"), FileMode.Create))
          {
            byte[] buffer = blob.Serialize();
            ostr.Write(buffer, 0, buffer.Length);
          }
          MessageBox.Show("Blob is exported into Errors\\blob.dat");
        }
        else
        {
          Lims.DoExport(array);
          LimsExport.Export(true, array);
        }
      }
    }
    //==========================================================
    private void huttonDrift_Click(object sender, System.EventArgs e)
    {
      DateTime[] array = GetSelection();
      if(array != null)
      {
        using (FormDrift dlg = new FormDrift(array))
        dlg.ShowDialog();
      }
    }
    //==========================================================
    private void huttonFractions_Click(object sender, System.EventArgs e)
    {
      DateTime current = DateTime.Now;
      try
      {
        // With no binding or no current row, the cast or lookup throws and the click does nothing.
        current = (DateTime)(this.BindingContext[dbGrid.DataSource].Current as System.Data.DataRowView).Row["id"];
      }
      catch  
      {
        return;
      }
      using (FormFractions dlg = new FormFractions(current, GetSelection()))
      dlg.ShowDialog();
    }
    //==========================================================
    private void FormMain_FKeyPressed(int fkey)
    {
      // F9 sends the selection to a single-click report; other keys are ignored.
      if(fkey == 9)
      {
        DateTime[] array = GetSelection();
        if(array == null)
          return;
        ChildReport.SingleClickReport(array);
      }
    }
    //==========================================================
    private static ChildDataBase _instance = null;
    //==========================================================
    private void dbGrid_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      DateTime[] array = GetSelection();
      // On a device with moisture values, a double-click opens a borderless, topmost 1×1 modal
      // form at the mouse holding a text box with the current row's moisture. form_Shown then fits
      // the form to the text box, and the row id travels in the text box's Tag.
      if(array != null && Devices.Current is IMoisture)
      {
        var form = new Form();
        form.FormBorderStyle = FormBorderStyle.None;
        form.ShowInTaskbar = false;
        var text = new TextBox();
        form.Controls.Add(text);
        form.Size = new Size(1, 1);
        form.TopMost = true;
        form.TopLevel = true;
        form.StartPosition = FormStartPosition.Manual;
        form.Location = MousePosition;
        //
        text.Text = (Devices.Current as IMoisture).GetMoisture(array[0]).ToString(App.NumberFormat);
        text.Tag = array[0];
        text.KeyDown += new KeyEventHandler(text_KeyDown);
        form.Shown += new EventHandler(form_Shown);
        form.ShowDialog();
        form.Dispose();
      }
    }
    //=========================================================
    private void form_Shown(object sender, System.EventArgs e)
    {
      (sender as Form).ClientSize = (sender as Form).Controls[0].Size;
    }
    //=========================================================
    private void text_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if(e.KeyCode == Keys.Return)
      {
        try
        {
          // Commas are turned into dots before parsing with App.NumberFormat. If parsing or saving
          // fails, the error is swallowed and the form stays open for another try.
          double value = double.Parse(((sender as TextBox).Text).Replace(',', '.'), App.NumberFormat);
          (Devices.Current as IMoisture).EditMoisture((DateTime)(sender as TextBox).Tag, value);
          ((sender as TextBox).Parent as Form).Close();
        }
        catch
        {
        }
      }
      // Escape closes the editor without saving.
      if(e.KeyCode == Keys.Escape)
        ((sender as TextBox).Parent as Form).Close();
    }
  }
}
