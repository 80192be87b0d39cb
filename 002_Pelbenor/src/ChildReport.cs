/*
 * A report-building window. The user orders a list of fields (columns) and a list of report items,
 * which are data records, caption rows, statistic rows and free text, and then previews, prints or
 * exports the result. Records arrive as dropped DateTime[] ids, and each id is resolved through
 * Devices.Current.GetReportItem. GetItemsToPrint flattens the items into PrintItem rows and
 * computes each statistic row along the way. Printing, text export (PreText) and spreadsheet
 * export (PreExcel) all read those rows. Paged printing carries _printItems, _page and _itemPrint
 * from BeginPrint through the successive PrintPage calls.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Data;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using Microsoft.Win32;

namespace Pelbenor
{
  // Report child window
  public class ChildReport : FormChild
  {
    /// <summary>
    /// Set by the constructor to the most recently created window, and used by the static
    /// SingleClickReport to reach its controls and report.
    /// </summary>
    private static ChildReport _instance = null;

    // Variables
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.GroupBox groupBox4;
    private ToolTip toolTip;
    private System.ComponentModel.IContainer components = null;

    // Helper variables
    public PrintItem[] _printItems = null;
    /// <summary>
    /// Replaced in the constructor by the profile's own ChildReportState object, so the splitter
    /// and checkbox handlers write directly into the profile.
    /// </summary>
    private FormState _state = new FormState();
    /// <summary>
    /// Holds the fields and items that both list boxes show; FillFields and FillItems rebuild the
    /// lists from it after every change.
    /// </summary>
    private Report _report = new Report();
    /// <summary>
    /// Set when a left-button press starts a reorder drag in either list box, and shared by both
    /// lists' mouse handlers.
    /// </summary>
    private bool _doDrag = false;
    /// <summary>
    /// Tracks whether Ctrl is held in the item list; when it is, dropping an item inserts a second
    /// reference to it instead of moving it.
    /// </summary>
    private bool _control = false;

    private System.Windows.Forms.Splitter splitter;
    private ListBox listBoxFields;
    private Hutton huttonFieldsDefault;
    private ListBox listBoxItems;
    private System.Windows.Forms.GroupBox groupBox5;
    private System.Drawing.Printing.PrintDocument printDocument;
    private System.Windows.Forms.GroupBox groupBox6;
    private Hutton huttonReportGenerate;
    private Hutton huttonReportExport;
    private Hutton huttonItemsClear;
    private Hutton huttonItemsDelete;
    private Hutton huttonItemsAdd;
    private ContextMenu contextMenuReportExport;
    private MenuItem menuItemReportExportNotepad;
    private MenuItem menuItemAddItemsCaptions;
    private ContextMenu contextMenuAddItems;
    private MenuItem menuItemAddItemsStatistic;
    private MenuItem menuItemAddItemsText;
    private ContextMenu contextMenuGenerate;
    private MenuItem menuItemGenerateStandartReport;
    private CheckBox checkBoxAuto;
    private MenuItem menuItemGenerateCustomReport;
    private MenuItem menuItem1;
    private MenuItem menuItemReportExportMicrosoftOfficeExcel;
    private MenuItem menuItemReportExportMicrosoftOfficeWord;
    private MenuItem menuItem2;
    private MenuItem menuItemReportExportOpenOfficeExcel;
    private MenuItem menuItemReportExportOpenOfficeWord;

    /// <summary>
    /// _indexDrag is the index that was selected when a drag began; _page is the 1-based page
    /// number; _itemPrint is the row where the next page resumes.
    /// </summary>
    private int _indexDrag, _page, _itemPrint;

    // Dispose object
    protected override void Dispose(bool disposing)
    {
      // components owns the tooltip, so disposing it releases the tooltip too.
      if (disposing)
        if (components != null)
          components.Dispose();
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildReport));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.listBoxItems = new System.Windows.Forms.ListBox();
      this.panel1 = new System.Windows.Forms.Panel();
      this.groupBox5 = new System.Windows.Forms.GroupBox();
      this.huttonFieldsDefault = new Pelbenor.Hutton();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.huttonReportExport = new Pelbenor.Hutton();
      this.huttonReportGenerate = new Pelbenor.Hutton();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.listBoxFields = new System.Windows.Forms.ListBox();
      this.groupBox6 = new System.Windows.Forms.GroupBox();
      this.checkBoxAuto = new System.Windows.Forms.CheckBox();
      this.huttonItemsClear = new Pelbenor.Hutton();
      this.huttonItemsDelete = new Pelbenor.Hutton();
      this.huttonItemsAdd = new Pelbenor.Hutton();
      this.splitter = new System.Windows.Forms.Splitter();
      this.panel2 = new System.Windows.Forms.Panel();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.contextMenuReportExport = new System.Windows.Forms.ContextMenu();
      this.menuItemReportExportNotepad = new System.Windows.Forms.MenuItem();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuItemReportExportMicrosoftOfficeExcel = new System.Windows.Forms.MenuItem();
      this.menuItemReportExportMicrosoftOfficeWord = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.menuItemReportExportOpenOfficeExcel = new System.Windows.Forms.MenuItem();
      this.menuItemReportExportOpenOfficeWord = new System.Windows.Forms.MenuItem();
      this.printDocument = new System.Drawing.Printing.PrintDocument();
      this.menuItemAddItemsCaptions = new System.Windows.Forms.MenuItem();
      this.menuItemAddItemsStatistic = new System.Windows.Forms.MenuItem();
      this.menuItemAddItemsText = new System.Windows.Forms.MenuItem();
      this.contextMenuAddItems = new System.Windows.Forms.ContextMenu();
      this.contextMenuGenerate = new System.Windows.Forms.ContextMenu();
      this.menuItemGenerateStandartReport = new System.Windows.Forms.MenuItem();
      this.menuItemGenerateCustomReport = new System.Windows.Forms.MenuItem();
      this.groupBox1.SuspendLayout();
      this.panel1.SuspendLayout();
      this.groupBox5.SuspendLayout();
      this.groupBox3.SuspendLayout();
      this.groupBox4.SuspendLayout();
      this.groupBox6.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.listBoxItems);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
      // 
      // listBoxItems
      // 
      resources.ApplyResources(this.listBoxItems, "listBoxItems");
      this.listBoxItems.Name = "listBoxItems";
      this.toolTip.SetToolTip(this.listBoxItems, resources.GetString("listBoxItems.ToolTip"));
      this.listBoxItems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxItems_KeyDown);
      this.listBoxItems.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listBoxItems_KeyUp);
      this.listBoxItems.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxItems_MouseDown);
      this.listBoxItems.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBoxItems_MouseUp);
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.groupBox5);
      this.panel1.Controls.Add(this.groupBox3);
      this.panel1.Controls.Add(this.groupBox4);
      this.panel1.Controls.Add(this.groupBox6);
      this.panel1.Name = "panel1";
      this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
      // 
      // groupBox5
      // 
      resources.ApplyResources(this.groupBox5, "groupBox5");
      this.groupBox5.Controls.Add(this.huttonFieldsDefault);
      this.groupBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox5.Name = "groupBox5";
      this.groupBox5.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox5, resources.GetString("groupBox5.ToolTip"));
      // 
      // huttonFieldsDefault
      // 
      resources.ApplyResources(this.huttonFieldsDefault, "huttonFieldsDefault");
      this.huttonFieldsDefault.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonFieldsDefault.Name = "huttonFieldsDefault";
      this.toolTip.SetToolTip(this.huttonFieldsDefault, resources.GetString("huttonFieldsDefault.ToolTip"));
      this.huttonFieldsDefault.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonFieldsDefault.Click += new System.EventHandler(this.huttonFieldsDefault_Click);
      // 
      // groupBox3
      // 
      resources.ApplyResources(this.groupBox3, "groupBox3");
      this.groupBox3.Controls.Add(this.huttonReportExport);
      this.groupBox3.Controls.Add(this.huttonReportGenerate);
      this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
      // 
      // huttonReportExport
      // 
      resources.ApplyResources(this.huttonReportExport, "huttonReportExport");
      this.huttonReportExport.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonReportExport.Name = "huttonReportExport";
      this.toolTip.SetToolTip(this.huttonReportExport, resources.GetString("huttonReportExport.ToolTip"));
      this.huttonReportExport.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonReportExport.Click += new System.EventHandler(this.huttonReportExport_Click);
      // 
      // huttonReportGenerate
      // 
      resources.ApplyResources(this.huttonReportGenerate, "huttonReportGenerate");
      this.huttonReportGenerate.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonReportGenerate.Name = "huttonReportGenerate";
      this.toolTip.SetToolTip(this.huttonReportGenerate, resources.GetString("huttonReportGenerate.ToolTip"));
      this.huttonReportGenerate.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonReportGenerate.Click += new System.EventHandler(this.huttonReportGenerate_Click);
      // 
      // groupBox4
      // 
      resources.ApplyResources(this.groupBox4, "groupBox4");
      this.groupBox4.Controls.Add(this.listBoxFields);
      this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox4, resources.GetString("groupBox4.ToolTip"));
      // 
      // listBoxFields
      // 
      resources.ApplyResources(this.listBoxFields, "listBoxFields");
      this.listBoxFields.Name = "listBoxFields";
      this.toolTip.SetToolTip(this.listBoxFields, resources.GetString("listBoxFields.ToolTip"));
      this.listBoxFields.DoubleClick += new System.EventHandler(this.listBoxFields_DoubleClick);
      this.listBoxFields.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxFields_KeyDown);
      this.listBoxFields.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxFields_MouseDown);
      this.listBoxFields.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBoxFields_MouseUp);
      // 
      // groupBox6
      // 
      resources.ApplyResources(this.groupBox6, "groupBox6");
      this.groupBox6.Controls.Add(this.checkBoxAuto);
      this.groupBox6.Controls.Add(this.huttonItemsClear);
      this.groupBox6.Controls.Add(this.huttonItemsDelete);
      this.groupBox6.Controls.Add(this.huttonItemsAdd);
      this.groupBox6.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox6.Name = "groupBox6";
      this.groupBox6.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox6, resources.GetString("groupBox6.ToolTip"));
      // 
      // checkBoxAuto
      // 
      resources.ApplyResources(this.checkBoxAuto, "checkBoxAuto");
      this.checkBoxAuto.Name = "checkBoxAuto";
      this.toolTip.SetToolTip(this.checkBoxAuto, resources.GetString("checkBoxAuto.ToolTip"));
      this.checkBoxAuto.CheckedChanged += new System.EventHandler(this.checkBoxAuto_CheckedChanged);
      // 
      // huttonItemsClear
      // 
      resources.ApplyResources(this.huttonItemsClear, "huttonItemsClear");
      this.huttonItemsClear.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonItemsClear.Name = "huttonItemsClear";
      this.toolTip.SetToolTip(this.huttonItemsClear, resources.GetString("huttonItemsClear.ToolTip"));
      this.huttonItemsClear.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonItemsClear.Click += new System.EventHandler(this.huttonItemsClear_Click);
      // 
      // huttonItemsDelete
      // 
      resources.ApplyResources(this.huttonItemsDelete, "huttonItemsDelete");
      this.huttonItemsDelete.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonItemsDelete.Name = "huttonItemsDelete";
      this.toolTip.SetToolTip(this.huttonItemsDelete, resources.GetString("huttonItemsDelete.ToolTip"));
      this.huttonItemsDelete.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonItemsDelete.Click += new System.EventHandler(this.huttonItemsDelete_Click);
      // 
      // huttonItemsAdd
      // 
      resources.ApplyResources(this.huttonItemsAdd, "huttonItemsAdd");
      this.huttonItemsAdd.Cursor = System.Windows.Forms.Cursors.Hand;
      this.huttonItemsAdd.Name = "huttonItemsAdd";
      this.toolTip.SetToolTip(this.huttonItemsAdd, resources.GetString("huttonItemsAdd.ToolTip"));
      this.huttonItemsAdd.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
      this.huttonItemsAdd.Click += new System.EventHandler(this.huttonItemsAdd_Click);
      // 
      // splitter
      // 
      resources.ApplyResources(this.splitter, "splitter");
      this.splitter.Name = "splitter";
      this.splitter.TabStop = false;
      this.toolTip.SetToolTip(this.splitter, resources.GetString("splitter.ToolTip"));
      this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
      // 
      // panel2
      // 
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Controls.Add(this.groupBox1);
      this.panel2.Name = "panel2";
      this.toolTip.SetToolTip(this.panel2, resources.GetString("panel2.ToolTip"));
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
      // 
      // contextMenuReportExport
      // 
      this.contextMenuReportExport.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemReportExportNotepad,
            this.menuItem1,
            this.menuItem2});
      resources.ApplyResources(this.contextMenuReportExport, "contextMenuReportExport");
      // 
      // menuItemReportExportNotepad
      // 
      resources.ApplyResources(this.menuItemReportExportNotepad, "menuItemReportExportNotepad");
      this.menuItemReportExportNotepad.Index = 0;
      this.menuItemReportExportNotepad.Click += new System.EventHandler(this.menuItemReportExportNotepad_Click);
      this.menuItemReportExportNotepad.Select += new System.EventHandler(this.menuItemReportExport_Select);
      // 
      // menuItem1
      // 
      resources.ApplyResources(this.menuItem1, "menuItem1");
      this.menuItem1.Index = 1;
      this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemReportExportMicrosoftOfficeExcel,
            this.menuItemReportExportMicrosoftOfficeWord});
      this.menuItem1.Select += new System.EventHandler(this.menuItemReportExport_Select);
      // 
      // menuItemReportExportMicrosoftOfficeExcel
      // 
      resources.ApplyResources(this.menuItemReportExportMicrosoftOfficeExcel, "menuItemReportExportMicrosoftOfficeExcel");
      this.menuItemReportExportMicrosoftOfficeExcel.Index = 0;
      this.menuItemReportExportMicrosoftOfficeExcel.Click += new System.EventHandler(this.menuItemReportExportMicrosoftOfficeExcel_Click);
      this.menuItemReportExportMicrosoftOfficeExcel.Select += new System.EventHandler(this.menuItemReportExport_Select);
      // 
      // menuItemReportExportMicrosoftOfficeWord
      // 
      resources.ApplyResources(this.menuItemReportExportMicrosoftOfficeWord, "menuItemReportExportMicrosoftOfficeWord");
      this.menuItemReportExportMicrosoftOfficeWord.Index = 1;
      this.menuItemReportExportMicrosoftOfficeWord.Click += new System.EventHandler(this.menuItemReportExportMicrosoftOfficeWord_Click);
      this.menuItemReportExportMicrosoftOfficeWord.Select += new System.EventHandler(this.menuItemReportExport_Select);
      // 
      // menuItem2
      // 
      resources.ApplyResources(this.menuItem2, "menuItem2");
      this.menuItem2.Index = 2;
      this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemReportExportOpenOfficeExcel,
            this.menuItemReportExportOpenOfficeWord});
      this.menuItem2.Select += new System.EventHandler(this.menuItemReportExport_Select);
      // 
      // menuItemReportExportOpenOfficeExcel
      // 
      resources.ApplyResources(this.menuItemReportExportOpenOfficeExcel, "menuItemReportExportOpenOfficeExcel");
      this.menuItemReportExportOpenOfficeExcel.Index = 0;
      this.menuItemReportExportOpenOfficeExcel.Click += new System.EventHandler(this.menuItemReportExportOpenOfficeExcel_Click);
      this.menuItemReportExportOpenOfficeExcel.Select += new System.EventHandler(this.menuItemReportExport_Select);
      // 
      // menuItemReportExportOpenOfficeWord
      // 
      resources.ApplyResources(this.menuItemReportExportOpenOfficeWord, "menuItemReportExportOpenOfficeWord");
      this.menuItemReportExportOpenOfficeWord.Index = 1;
      this.menuItemReportExportOpenOfficeWord.Click += new System.EventHandler(this.menuItemReportExportOpenOfficeWord_Click);
      this.menuItemReportExportOpenOfficeWord.Select += new System.EventHandler(this.menuItemReportExport_Select);
      // 
      // printDocument
      // 
      this.printDocument.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument_BeginPrint);
      this.printDocument.EndPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument_EndPrint);
      this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument_PrintPage);
      // 
      // menuItemAddItemsCaptions
      // 
      resources.ApplyResources(this.menuItemAddItemsCaptions, "menuItemAddItemsCaptions");
      this.menuItemAddItemsCaptions.Index = 0;
      this.menuItemAddItemsCaptions.Click += new System.EventHandler(this.menuItemAddItemsCaptions_Click);
      this.menuItemAddItemsCaptions.Select += new System.EventHandler(this.menuItemAddItems_Select);
      // 
      // menuItemAddItemsStatistic
      // 
      resources.ApplyResources(this.menuItemAddItemsStatistic, "menuItemAddItemsStatistic");
      this.menuItemAddItemsStatistic.Index = 1;
      this.menuItemAddItemsStatistic.Click += new System.EventHandler(this.menuItemAddItemsStatistic_Click);
      this.menuItemAddItemsStatistic.Select += new System.EventHandler(this.menuItemAddItems_Select);
      // 
      // menuItemAddItemsText
      // 
      resources.ApplyResources(this.menuItemAddItemsText, "menuItemAddItemsText");
      this.menuItemAddItemsText.Index = 2;
      this.menuItemAddItemsText.Click += new System.EventHandler(this.menuItemAddItemsText_Click);
      this.menuItemAddItemsText.Select += new System.EventHandler(this.menuItemAddItems_Select);
      // 
      // contextMenuAddItems
      // 
      this.contextMenuAddItems.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAddItemsCaptions,
            this.menuItemAddItemsStatistic,
            this.menuItemAddItemsText});
      resources.ApplyResources(this.contextMenuAddItems, "contextMenuAddItems");
      // 
      // contextMenuGenerate
      // 
      this.contextMenuGenerate.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemGenerateStandartReport,
            this.menuItemGenerateCustomReport});
      resources.ApplyResources(this.contextMenuGenerate, "contextMenuGenerate");
      // 
      // menuItemGenerateStandartReport
      // 
      resources.ApplyResources(this.menuItemGenerateStandartReport, "menuItemGenerateStandartReport");
      this.menuItemGenerateStandartReport.Index = 0;
      this.menuItemGenerateStandartReport.Click += new System.EventHandler(this.menuItemGenerate_Click);
      this.menuItemGenerateStandartReport.Select += new System.EventHandler(this.menuItemGenerate_Select);
      // 
      // menuItemGenerateCustomReport
      // 
      resources.ApplyResources(this.menuItemGenerateCustomReport, "menuItemGenerateCustomReport");
      this.menuItemGenerateCustomReport.Index = 1;
      this.menuItemGenerateCustomReport.Click += new System.EventHandler(this.menuItemGenerate_Click);
      this.menuItemGenerateCustomReport.Select += new System.EventHandler(this.menuItemGenerate_Select);
      // 
      // ChildReport
      // 
      resources.ApplyResources(this, "$this");
      this.AllowDrop = true;
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.splitter);
      this.Controls.Add(this.panel1);
      this.Name = "ChildReport";
      this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ChildReport_DragDrop);
      this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ChildReport_DragEnter);
      this.groupBox1.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.groupBox5.ResumeLayout(false);
      this.groupBox3.ResumeLayout(false);
      this.groupBox4.ResumeLayout(false);
      this.groupBox6.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Builds and prints a report without any preview: it clears the items, runs the real drop
    /// handler so the auto-fill captions and statistic rows apply, then prints with the current
    /// settings. Print errors are logged through App.DumpError and not rethrown.
    /// </summary>
    public static void SingleClickReport(DateTime[] ids)
    {
      _instance.huttonItemsClear_Click(null, null);
      DataObject data = new DataObject(ids);
      _instance.ChildReport_DragDrop(null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.None, DragDropEffects.None));
      try { _instance.printDocument.Print(); }
      catch (Exception e) { App.DumpError(e, "Single click print"); }
    }

    // Class with form state
    [XmlType("ChildReportState")]
    public class FormState
    {
      /// <summary>
      /// Splitter holds the splitter position and AutoFill holds the checkbox state; the
      /// constructor copies both into the controls.
      /// </summary>
      public int Splitter = 1;
      public bool AutoFill = true;

      /// <summary>
      /// XmlSerializer needs a public parameterless constructor to rebuild this state.
      /// </summary>
      public FormState()
      {
      }
    }

    // Class defines report properties
    public class Properties : ConfigRoot, IPrintProperties
    {
      /// <summary>
      /// PrintPage compares DrawLogo with this same default: if they are equal it prints a text
      /// header with date and page number, any other non-blank value is loaded as an image file,
      /// and blank prints no header.
      /// </summary>
      private string _drawLogo = "syrerio";
      /// <summary>
      /// The fonts stay null until the first PrintPage call fills in defaults derived from the main
      /// form's font.
      /// </summary>
      private ReportFont _fontLogo = null;
      private ReportFont _fontCaptions = null;
      private ReportFont _fontItems = null;
      private ReportFont _fontStatistic = null;
      private ReportFont _fontText = null;

      [Category("UI")]
      [Editor(typeof(EditorOpenFile), typeof(UITypeEditor))]
      public string DrawLogo
      {
        get { return _drawLogo; }
        // Every setter calls OnChanged, so each edit in the property editor reaches
        // FormPreview.Reassign.
        set { _drawLogo = value; OnChanged(); }
      }

      [Category("Fonts")]
      [Editor(typeof(EditorReportFont), typeof(UITypeEditor))]
      public ReportFont FontLogo
      {
        get { return _fontLogo; }
        set { _fontLogo = value; OnChanged(); }
      }

      [Category("Fonts")]
      [Editor(typeof(EditorReportFont), typeof(UITypeEditor))]
      public ReportFont FontCaptions
      {
        get { return _fontCaptions; }
        set { _fontCaptions = value; OnChanged(); }
      }

      [Category("Fonts")]
      [Editor(typeof(EditorReportFont), typeof(UITypeEditor))]
      public ReportFont FontItems
      {
        get { return _fontItems; }
        set { _fontItems = value; OnChanged(); }
      }

      [Category("Fonts")]
      [Editor(typeof(EditorReportFont), typeof(UITypeEditor))]
      public ReportFont FontStatistic
      {
        get { return _fontStatistic; }
        set { _fontStatistic = value; OnChanged(); }
      }

      [Category("Fonts")]
      [Editor(typeof(EditorReportFont), typeof(UITypeEditor))]
      public ReportFont FontText
      {
        get { return _fontText; }
        set { _fontText = value; OnChanged(); }
      }

      /// <summary>
      /// Passes each property change on to the preview window through FormPreview.Reassign.
      /// </summary>
      public void OnChanged()
      {
        FormPreview.Reassign();
      }
    }

    // Class describes report
    public class Report
    {
      /// <summary>
      /// The two ArrayLists are edited in place by the handlers. ItemArray and FieldArray return
      /// copies that are safe to iterate while the lists change.
      /// </summary>
      private ArrayList _items = new ArrayList();
      private ArrayList _fields = new ArrayList();

      public ItemInfo[] ItemArray
      {
        get { return _items.ToArray(typeof(ItemInfo)) as ItemInfo[]; }
      }

      public ArrayList Items
      {
        get { return _items; }
        set { _items = value; }
      }

      public FieldInfo[] FieldArray
      {
        get { return _fields.ToArray(typeof(FieldInfo)) as FieldInfo[]; }
      }

      public ArrayList Fields
      {
        get { return _fields; }
        set { _fields = value; }
      }

      /// <summary>
      /// InsertItem calls this after each insertion so every item, the new one included, points
      /// back to this report before the list box calls ToString on it.
      /// </summary>
      public void UpdateItems()
      {
        foreach (ItemInfo item in ItemArray)
          item.OwnerReport = this;
      }
    }

    // Class describes field info
    public class FieldInfo
    {
      /// <summary>
      /// Display decides whether the field becomes a column. Statistic asks for average and
      /// deviation, which are computed only when Display is also set.
      /// </summary>
      public string Name = string.Empty;
      public bool Display = true;
      public bool Statistic = false;

      /// <summary>
      /// The "* " prefix marks displayed fields in listBoxFields; double-click or Space toggles the
      /// mark.
      /// </summary>
      public override string ToString()
      {
        if (Display)
          return "* " + Name;
        return Name;
      }
    }

    // Class describes report item
    public class ItemInfo
    {
      /// <summary>
      /// Items with a null Index and one of these marker texts are placeholders: a caption row or a
      /// statistic block that is expanded at print time.
      /// </summary>
      public const string TextFieldsCaption = "#FieldsCaption";
      public const string TextStatistic = "#Statistic";

      /// <summary>
      /// A non-null Index marks a data record, whose cells are looked up by field name. A null
      /// Index marks a marker or free text, and an empty text gives a blank line.
      /// </summary>
      public SubItemInfo[] Index = null;
      public Report OwnerReport = null;
      public string Text = string.Empty;

      /// <summary>
      /// Builds the list-box text from the displayed fields in their current order. With field A
      /// displayed and B hidden, a record with A="1.5" shows "1.5   " and a caption item shows "[A]
      /// ".
      /// </summary>
      public override string ToString()
      {
        string text = string.Empty;
        if (Index != null)
        {
          foreach (FieldInfo info in OwnerReport.FieldArray)
            if (info.Display)
            {
              SubItemInfo subItem = FindSubItem(info.Name);
              text += subItem.Text + "   ";
            }
        }
        else
        {
          text = Text;
          if (Text == TextFieldsCaption)
          {
            text = string.Empty;
            foreach (FieldInfo info in OwnerReport.FieldArray)
              if (info.Display)
                text += "[" + info.Name + "]   ";
          }
          if (Text == TextStatistic)
            text = Lngo.Txt("ChildReport.Statistic.Name");
        }
        return text;
      }

      /// <summary>
      /// Linear search by field name in which the first match wins; it returns null when no
      /// sub-item has that name.
      /// </summary>
      public SubItemInfo FindSubItem(string name)
      {
        foreach (SubItemInfo info in Index)
          if (info.Name == name)
            return info;
        return null;
      }
    }

    // Class describes report sub item
    public class SubItemInfo
    {
      public string Name = string.Empty;
      public string Text = string.Empty;
      public object Value = null;
    }

    // Class describes report print item
    public class PrintItem
    {
      public enum ItemTypes
      {
        ColumnCaption = 0,
        Text = 1,
        Item = 2,
        StatisticAverage = 3,
        StatisticDeviation = 4,
        StatisticRelativeDeviation = 5
      }

      /// <summary>
      /// Items holds one display string per displayed column (a Text row holds one). Values is the
      /// parallel array for spreadsheet export and is null for Text rows.
      /// </summary>
      public ItemTypes ItemType;
      public string[] Items;
      public object[] Values;

      public PrintItem(ItemTypes type, string[] items, object[] values)
      {
        ItemType = type;
        Items = items;
        Values = values;
      }
    }

    /// <summary>
    /// Replaced each time a report is generated; PrintPage fills in any fonts still null.
    /// </summary>
    private Properties _properties = new Properties();

    /// <summary>
    /// Controls must exist before the profile state is copied into them. Setting Checked fires
    /// CheckedChanged, which writes the same value back. Loading the default fields also refreshes
    /// the (empty) item list.
    /// </summary>
    public ChildReport()
    {
      InitializeComponent();
      _instance = this;

      printDocument.DocumentName = "Pelbenor - " + Profile.Instance.Name;

      ToolbarIcon = Res.GetIcon("Childs.Report.ico");
      Pelbenor.Layout.RegisterWindow(this);

      _state = Profile.Instance.ChildReportState;
      splitter.SplitPosition = _state.Splitter;
      checkBoxAuto.Checked = _state.AutoFill;

      huttonFieldsDefault_Click(null, null);
    }

    // Returns report items indexed
    private PrintItem[] GetItemsToPrint()
    {
      Hashtable statItems = new Hashtable();

      foreach (FieldInfo info in _report.FieldArray)
        if (info.Display && info.Statistic)
          statItems.Add(info.Name, new ArrayList());

      ArrayList printItems = new ArrayList();

      // Order matters: the Index test comes first, so a record whose Text happened to equal a
      // marker would still print as a record.
      foreach (ItemInfo info in _report.Items)
      {
        bool done = false;

        if (info.Index != null)
        {
          ArrayList al = new ArrayList();
          ArrayList al2 = new ArrayList();
          foreach (FieldInfo fieldInfo in _report.FieldArray)
            if (fieldInfo.Display)
            {
              al.Add(info.FindSubItem(fieldInfo.Name).Text);
              // The export value is the sub-item's raw Value when it has one, otherwise its
              // display text.
              al2.Add(info.FindSubItem(fieldInfo.Name).Value == null ? info.FindSubItem(fieldInfo.Name).Text : info.FindSubItem(fieldInfo.Name).Value);

              if (fieldInfo.Statistic)
                (statItems[fieldInfo.Name] as ArrayList).Add(info.FindSubItem(fieldInfo.Name).Value);
            }

          // A record with no displayed fields produces no row.
          if (al.Count > 0)
            printItems.Add(new PrintItem(PrintItem.ItemTypes.Item, al.ToArray(typeof(string)) as string[], al2.ToArray()));
          done = true;
        }

        if (!done && info.Text == ItemInfo.TextFieldsCaption)
        {
          ArrayList al = new ArrayList();
          foreach (FieldInfo fieldInfo in _report.FieldArray)
            if (fieldInfo.Display)
              al.Add(fieldInfo.Name);

          if (al.Count > 0)
            printItems.Add(new PrintItem(PrintItem.ItemTypes.ColumnCaption, al.ToArray(typeof(string)) as string[], al.ToArray(typeof(string)) as string[]));
          done = true;
        }

        if (!done && info.Text == ItemInfo.TextStatistic)
        {
          ArrayList avg = new ArrayList();
          ArrayList dev = new ArrayList();
          ArrayList pdev = new ArrayList();

          // Forces "." as the decimal separator whatever the current culture; the digit format
          // comes from the current device's FormatStatistic.
          NumberFormatInfo nfi = new NumberFormatInfo();
          nfi.NumberDecimalSeparator = ".";
          string format = Devices.Current.GetConfig().FormatStatistic;

          foreach (FieldInfo fieldInfo in _report.Fields)
            if (fieldInfo.Display)
            {
              if (fieldInfo.Statistic)
              {
                // ArrayList.ToArray(typeof(double)) requires every collected Value to be a boxed
                // double.
                double[] fieldStat = (statItems[fieldInfo.Name] as ArrayList).ToArray(typeof(double)) as double[];
                double a = App.CalculateAverage(fieldStat);
                double d = App.CalculateDeviation(fieldStat);
                // A NaN deviation leaves that column blank in all three statistic rows.
                if (!double.IsNaN(d))
                {
                  avg.Add(a.ToString(format, nfi));
                  dev.Add(d.ToString(format, nfi));
                  // The relative deviation is deviation as a percent of the average; d = 0.5 and a
                  // = 2.0 give 25 before formatting, then " %" is appended.
                  pdev.Add((d * 100.0 / a).ToString(format, nfi) + " %");
                }
                else
                {
                  avg.Add(string.Empty);
                  dev.Add(string.Empty);
                  pdev.Add(string.Empty);
                }
                (statItems[fieldInfo.Name] as ArrayList).Clear();
              }
              else
              {
                avg.Add(string.Empty);
                dev.Add(string.Empty);
                pdev.Add(string.Empty);
              }
            }

          // The three rows are always emitted together in this order, and PreText relies on that
          // order.
          if (avg.Count > 0)
          {
            printItems.Add(new PrintItem(PrintItem.ItemTypes.StatisticAverage, avg.ToArray(typeof(string)) as string[], avg.ToArray(typeof(string)) as string[]));
            printItems.Add(new PrintItem(PrintItem.ItemTypes.StatisticDeviation, dev.ToArray(typeof(string)) as string[], dev.ToArray(typeof(string)) as string[]));
            printItems.Add(new PrintItem(PrintItem.ItemTypes.StatisticRelativeDeviation, pdev.ToArray(typeof(string)) as string[], pdev.ToArray(typeof(string)) as string[]));
          }
          done = true;
        }

        // Any other item becomes a one-cell Text row, including the empty separator added by
        // auto-fill.
        if (!done)
          printItems.Add(new PrintItem(PrintItem.ItemTypes.Text, new string[] { info.Text }, null));
      }

      return printItems.ToArray(typeof(PrintItem)) as PrintItem[];
    }

    // Inserts new item
    private void InsertItem(ItemInfo item)
    {
      // Inserts after the current selection, or at the top when nothing is selected (-1 + 1 = 0).
      // FillItems then selects the new item, so repeated inserts land in sequence.
      int index = listBoxItems.SelectedIndex + 1;
      _report.Items.Insert(index, item);
      _report.UpdateItems();
      FillItems(index);
    }

    // Update fields window
    private void FillFields(int index)
    {
      // Item texts depend on which fields are displayed and their order, so the item list is
      // rebuilt as well.
      listBoxFields.BeginUpdate();
      listBoxFields.Items.Clear();
      foreach (FieldInfo info in _report.FieldArray)
        listBoxFields.Items.Add(info);
      listBoxFields.SelectedIndex = index;
      listBoxFields.EndUpdate();
      FillItems(listBoxItems.SelectedIndex);
    }

    // Update items window
    private void FillItems(int index)
    {
      // The index is clamped to the last entry: with 5 items, index 5 becomes 4. If the list is
      // empty, the selection is left alone.
      listBoxItems.BeginUpdate();
      listBoxItems.Items.Clear();
      foreach (ItemInfo info in _report.ItemArray)
        listBoxItems.Items.Add(info);
      if (listBoxItems.Items.Count > 0)
      {
        while (index >= listBoxItems.Items.Count) index--;
        listBoxItems.SelectedIndex = index;
      }
      listBoxItems.EndUpdate();
    }

    // Prepare text export
    private string PreText()
    {
      PrintItem[] printItems = GetItemsToPrint();

      int[] lens = null;
      foreach (PrintItem info in printItems)
        if (info.ItemType == PrintItem.ItemTypes.Item || info.ItemType == PrintItem.ItemTypes.ColumnCaption)
        {
          if (lens == null)
          {
            lens = new int[info.Items.Length];
            for (int i = 0; i < info.Items.Length; i++) lens[i] = 0;
          }
          // With cells "12.5" and "3" in a column, its width is 5, and PadLeft right-aligns them
          // as " 12.5" and "    3".
          for (int i = 0; i < info.Items.Length; i++)
            if (lens[i] < info.Items[i].Length + 1)
              lens[i] = info.Items[i].Length + 1;
        }

      string result = string.Empty;
      string[] aTmp = null;
      string[] dTmp = null;
      string nl = "\r\n";

      for (int i = 0; i < printItems.Length; i++)
      {
        switch (printItems[i].ItemType)
        {
          case PrintItem.ItemTypes.Text:
            result += printItems[i].Items[0] + nl;
            break;
          case PrintItem.ItemTypes.Item:
          case PrintItem.ItemTypes.ColumnCaption:
            for (int j = 0; j < printItems[i].Items.Length; j++)
              result += printItems[i].Items[j].PadLeft(lens[j]);
            result += nl;
            break;
          // The average and deviation rows are held until the relative-deviation row arrives, then
          // all three are written together.
          case PrintItem.ItemTypes.StatisticAverage:
            aTmp = printItems[i].Items;
            break;
          case PrintItem.ItemTypes.StatisticDeviation:
            dTmp = printItems[i].Items;
            break;
          case PrintItem.ItemTypes.StatisticRelativeDeviation:
            // al lists the displayed field names in column order, so column j's statistics are
            // labelled with its field name.
            ArrayList al = new ArrayList();
            foreach (FieldInfo info in _report.Fields)
              if (info.Display)
                al.Add(info.Name);
            // One localized average line and one deviation line are written per column with a
            // non-empty average; blank statistic columns are skipped.
            for (int j = 0; j < aTmp.Length; j++)
              if (aTmp[j].Length != 0)
                result += nl
                  + string.Format(Lngo.Txt("ChildReport.Statistic.Export.Average"), al[j], aTmp[j]) + nl
                  + string.Format(Lngo.Txt("ChildReport.Statistic.Export.Deviation"), dTmp[j], printItems[i].Items[j]) + nl;
            result += nl;
            break;
        }
      }
      return result;
    }

    // Prepare Excel export
    private object[][] PreExcel()
    {
      PrintItem[] printItems = GetItemsToPrint();

      object[][] result = new object[printItems.Length][];
      for (int i = 0; i < printItems.Length; i++)
        result[i] = printItems[i].Values;

      return result;
    }

    // Mouse over help
    private void hutton_HelpEvent(object sender, string id)
    {
      string txt = Lngo.Txt(id);
      FormMain.Status = txt;
      toolTip.SetToolTip(sender as Control, txt);
    }

    // Splitter moved
    private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
    {
      _state.Splitter = splitter.SplitPosition;
    }

    // Auto check changed
    private void checkBoxAuto_CheckedChanged(object sender, EventArgs e)
    {
      _state.AutoFill = checkBoxAuto.Checked;
    }

    // Fields drop
    private void ChildReport_DragDrop(object sender, DragEventArgs e)
    {
      DateTime[] ids = (DateTime[])e.Data.GetData(typeof(DateTime[]));
      if (_state.AutoFill)
      {
        ItemInfo iis = new ItemInfo();
        if (listBoxItems.Items.Count > 0)
        {
          iis.Text = "";
          InsertItem(iis);
        }

        iis = new ItemInfo();
        iis.Text = ItemInfo.TextFieldsCaption;
        InsertItem(iis);
      }

      Array.Sort(ids);
      // Because InsertItem moves the selection to each new item, the records keep their sorted
      // order.
      foreach (DateTime id in ids)
        InsertItem(Devices.Current.GetReportItem(id));

      if (_state.AutoFill)
      {
        ItemInfo iis = new ItemInfo();
        iis.Text = ItemInfo.TextStatistic;
        InsertItem(iis);
      }
    }

    // Start drop
    private void ChildReport_DragEnter(object sender, DragEventArgs e)
    {
      // Only DateTime[] payloads are accepted, as a Link; other drags keep the effect they arrived
      // with.
      if (e.Data.GetDataPresent(typeof(DateTime[])))
        e.Effect = DragDropEffects.Link;
    }

    // Default fields
    private void huttonFieldsDefault_Click(object sender, EventArgs e)
    {
      // Replaces the field list with the device's defaults and selects the first field; the
      // constructor runs this too.
      _report.Fields.Clear();
      _report.Fields.AddRange(Devices.Current.GetReportFields());
      FillFields(0);
    }

    // Clear items
    private void huttonItemsClear_Click(object sender, EventArgs e)
    {
      _report.Items.Clear();
      FillItems(0);
    }

    // Delete items
    private void huttonItemsDelete_Click(object sender, EventArgs e)
    {
      // Removes the selected item, then FillItems keeps the selection at the same position,
      // clamped to the new last entry.
      int index = listBoxItems.SelectedIndex;
      if (index > -1)
      {
        _report.Items.Remove(listBoxItems.Items[index]);
        FillItems(index);
      }
    }

    // Double click field list
    private void listBoxFields_DoubleClick(object sender, EventArgs e)
    {
      // Flips whether the selected field is displayed and rebuilds both lists with the selection
      // kept.
      int index = listBoxFields.SelectedIndex;
      FieldInfo info = (listBoxFields.Items[index] as FieldInfo);
      info.Display = !info.Display;
      FillFields(index);
    }

    private void listBoxFields_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Space)
        listBoxFields_DoubleClick(null, null);
    }

    // Add item
    private void huttonItemsAdd_Click(object sender, EventArgs e)
    {
      // Opens the menu at the button's top-right corner, converting that point to screen and then
      // to form client coordinates.
      contextMenuAddItems.Show(this, PointToClient(huttonItemsAdd.PointToScreen(new Point(huttonItemsAdd.Width, 0))));
      FormMain.Status = string.Empty;
    }

    // Menu item add item select
    private void menuItemAddItems_Select(object sender, EventArgs e)
    {
      FormMain.Status = string.Format(Lngo.Txt("ChildReport.Menu.AddItems.Select"), (sender as MenuItem).Text);
    }

    // Add items captions
    private void menuItemAddItemsCaptions_Click(object sender, EventArgs e)
    {
      ItemInfo iis = new ItemInfo();
      iis.Text = ItemInfo.TextFieldsCaption;
      InsertItem(iis);
    }

    // Add items statistic
    private void menuItemAddItemsStatistic_Click(object sender, EventArgs e)
    {
      ItemInfo iis = new ItemInfo();
      iis.Text = ItemInfo.TextStatistic;
      InsertItem(iis);
    }

    // Add items text
    private void menuItemAddItemsText_Click(object sender, EventArgs e)
    {
      // Only an OK result inserts the entered text as a free-text item.
      using (FormReportAdd frma = new FormReportAdd())
      if (frma.ShowDialog() == DialogResult.OK)
      {
        ItemInfo iis = new ItemInfo();
        iis.Text = frma.NewText;
        InsertItem(iis);
      }
    }

    private void listBoxItems_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        // The current selection is the drag source; capture keeps the later MouseUp coming to this
        // list box.
        _indexDrag = listBoxItems.SelectedIndex;
        if (_indexDrag != -1)
        {
          listBoxItems.Cursor = Cursors.HSplit;
          _doDrag = true;
          listBoxItems.Capture = true;
        }
      }
    }

    private void listBoxItems_MouseUp(object sender, MouseEventArgs e)
    {
      if ((e.Button == MouseButtons.Left) && _doDrag)
      {
        listBoxItems.Cursor = Cursors.Default;
        _doDrag = false;
        listBoxItems.Capture = false;
        int index = listBoxItems.SelectedIndex;

        // The selection at release is the target. A move of A from [A,B,C] to index 2 removes it
        // to give [B,C], then inserts it at 2 to give [B,C,A]. With Ctrl held, the same ItemInfo
        // object is inserted again, so both entries share it.
        if (index != _indexDrag)
        {
          if (_control)
            _report.Items.Insert(index, _report.Items[_indexDrag]);
          else
          {
            object o = _report.Items[_indexDrag];
            _report.Items.Remove(o);
            _report.Items.Insert(index, o);
          }
          FillItems(index);
        }
      }
    }

    private void huttonReportGenerate_Click(object sender, EventArgs e)
    {
      contextMenuGenerate.Show(this, PointToClient(huttonReportGenerate.PointToScreen(new Point(huttonReportGenerate.Width, 0))));
      FormMain.Status = string.Empty;
    }

    private void menuItemGenerate_Select(object sender, EventArgs e)
    {
      FormMain.Status = string.Format(Lngo.Txt("ChildReport.Menu.Generate.Select"), (sender as MenuItem).Text);
    }

    /// <summary>
    /// The custom report loads its properties from report.cfg in the profile folder and falls back
    /// to defaults if that returns null. The standard report always starts from defaults.
    /// </summary>
    private void menuItemGenerate_Click(object sender, EventArgs e)
    {
      FormPreview fp = new FormPreview();
      if (sender == menuItemGenerateCustomReport)
      {
        _properties = (Properties)App.Deserialize(Path.Combine(Profile.Instance.FullPath, "report.cfg"), typeof(Properties));
        if (_properties == null)
          _properties = new Properties();
      }
      else
        _properties = new Properties();

      FormPreview.Assign(printDocument, _properties);
      fp.ShowDialog();
      fp.Dispose();

      // Only custom properties are saved back, including any fonts that PrintPage filled in during
      // the preview.
      if (sender == menuItemGenerateCustomReport)
        App.Serialize(Path.Combine(Profile.Instance.FullPath, "report.cfg"), _properties);
    }

    private void huttonReportExport_Click(object sender, EventArgs e)
    {
      contextMenuReportExport.Show(this, PointToClient(huttonReportExport.PointToScreen(new Point(huttonReportExport.Width, 0))));
      FormMain.Status = string.Empty;
    }

    private void menuItemReportExport_Select(object sender, EventArgs e)
    {
      FormMain.Status = string.Format(Lngo.Txt("ChildReport.Menu.ReportExport.Select"), (sender as MenuItem).Text);
    }

    /// <summary>
    /// Takes a fresh row snapshot and resets paging, so every print or preview run starts at the
    /// first row on page 1.
    /// </summary>
    private void printDocument_BeginPrint(object sender, PrintEventArgs e)
    {
      _printItems = GetItemsToPrint();

      _page = 1;
      _itemPrint = 0;
    }

    /// <summary>
    /// Limits the printer page range to the pages just produced; _page is 0 after an empty report.
    /// </summary>
    private void printDocument_EndPrint(object sender, PrintEventArgs e)
    {
      printDocument.PrinterSettings.FromPage = 1;
      printDocument.PrinterSettings.ToPage = _page;
      printDocument.PrinterSettings.MinimumPage = 1;
      printDocument.PrinterSettings.MaximumPage = _page;
    }

    /// <summary>
    /// Field reordering works like item reordering, but it always moves and never copies.
    /// </summary>
    private void listBoxFields_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        _indexDrag = listBoxFields.SelectedIndex;
        if (_indexDrag != -1)
        {
          listBoxFields.Cursor = Cursors.HSplit;
          _doDrag = true;
          listBoxFields.Capture = true;
        }
      }
    }

    private void listBoxFields_MouseUp(object sender, MouseEventArgs e)
    {
      if ((e.Button == MouseButtons.Left) && _doDrag)
      {
        listBoxFields.Cursor = Cursors.Default;
        _doDrag = false;
        listBoxFields.Capture = false;
        int index = listBoxFields.SelectedIndex;
        if (index != _indexDrag)
        {
          object o = _report.Fields[_indexDrag];
          _report.Fields.Remove(o);
          _report.Fields.Insert(index, o);
          FillFields(index);
        }
      }
    }

    /// <summary>
    /// Draws one page, starting at _itemPrint. Default fonts derive from the main form's font
    /// divided by 1.2, so a 12pt form font gives 10pt text and a 5pt logo.
    /// </summary>
    private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
    {
      int y = e.MarginBounds.Top;
      int width = e.MarginBounds.Right - e.MarginBounds.Left;
      Font font = new Font(FormMain.Instance.Font.FontFamily, FormMain.Instance.Font.Size / 1.2f);

      if (_properties.FontLogo == null)
        _properties.FontLogo = new ReportFont(new Font(font.FontFamily, font.Size / 2.0f));
      if (_properties.FontText == null)
        _properties.FontText = new ReportFont(new Font(font, FontStyle.Italic));
      if (_properties.FontCaptions == null)
        _properties.FontCaptions = new ReportFont(new Font(font, FontStyle.Bold));
      if (_properties.FontItems == null)
        _properties.FontItems = new ReportFont(new Font(font, FontStyle.Regular));
      if (_properties.FontStatistic == null)
        _properties.FontStatistic = new ReportFont(new Font(font, FontStyle.Regular));
      font.Dispose();

      // With no rows, nothing is drawn and _page becomes 0, which EndPrint then uses as the page
      // range.
      if (_printItems.Length == 0)
      {
        _page = 0;
        return;
      }

      if (_properties.DrawLogo == "syrerio")
      {
        DateTime dt = DateTime.Now;
        string sdt = string.Format("{0:d2}.{1:d2}.{2:d4} {3:d2}:{4:d2}", dt.Day, dt.Month, dt.Year, dt.Hour, dt.Minute);
        e.Graphics.DrawString(string.Format(Lngo.Txt("ChildReport.Copyright"), sdt, _page),
            _properties.FontLogo.font, Brushes.Black, e.MarginBounds.Left, y);
        y += Font.Height;
      }
      else if (_properties.DrawLogo.Trim() != "")
      {
        try
        {
          using (Image img = Image.FromFile(_properties.DrawLogo))
          {
            e.Graphics.DrawImage(img, e.MarginBounds.Left, y);
            y += img.Height;
          }
        }
        catch (Exception ex)
        {
          App.DumpError(ex, "ChildReport.PrintPage");
        }
      }

      // The page-break test runs before each row is drawn, so a row that starts above the bottom
      // margin is drawn in full.
      for (int i = _itemPrint; i < _printItems.Length; i++)
      {
        PrintItem printItem = _printItems[i];
        int x = e.MarginBounds.Left;
        StringFormat format = new StringFormat();
        SizeF size;
        int height = 0;

        if (y >= e.MarginBounds.Bottom)
        {
          _itemPrint = i;
          _page++;
          e.HasMorePages = true;
          return;
        }

        switch (printItem.ItemType)
        {
          case PrintItem.ItemTypes.Text:
            size = e.Graphics.MeasureString(printItem.Items[0], _properties.FontText.font, width, format);
            e.Graphics.DrawString(printItem.Items[0], _properties.FontText.font,
                Brushes.Black, new RectangleF(x, y, size.Width, size.Height), format);
            y += (int)size.Height;
            break;

          case PrintItem.ItemTypes.ColumnCaption:
          case PrintItem.ItemTypes.Item:
          case PrintItem.ItemTypes.StatisticAverage:
          case PrintItem.ItemTypes.StatisticDeviation:
          case PrintItem.ItemTypes.StatisticRelativeDeviation:
            // Caption and statistic rows choose their font. The average row adds a gray rule, and
            // the average and deviation rows draw their label at the left of the first column.
            switch (printItem.ItemType)
            {
              case PrintItem.ItemTypes.ColumnCaption:
                font = _properties.FontCaptions.font;
                break;
              case PrintItem.ItemTypes.Item:
                font = _properties.FontItems.font;
                break;
              case PrintItem.ItemTypes.StatisticAverage:
                font = _properties.FontStatistic.font;
                e.Graphics.DrawLine(Pens.Gray, e.MarginBounds.Left, y, e.MarginBounds.Right, y);
                y += 2;
                format.Alignment = StringAlignment.Near;
                e.Graphics.DrawString(Lngo.Txt("ChildReport.Average"), font,
                    Brushes.Black, new RectangleF(e.MarginBounds.Left, y, width / printItem.Items.Length, height), format);
                break;
              case PrintItem.ItemTypes.StatisticDeviation:
                font = _properties.FontStatistic.font;
                format.Alignment = StringAlignment.Near;
                e.Graphics.DrawString(Lngo.Txt("ChildReport.Deviation"), font,
                    Brushes.Black, new RectangleF(e.MarginBounds.Left, y, width / printItem.Items.Length, height), format);
                break;
              case PrintItem.ItemTypes.StatisticRelativeDeviation:
                font = _properties.FontStatistic.font;
                break;
            }

            // Captions are centred; values and statistics are right-aligned within their column.
            if (printItem.ItemType == PrintItem.ItemTypes.ColumnCaption)
              format.Alignment = StringAlignment.Center;
            if (printItem.ItemType == PrintItem.ItemTypes.Item ||
                printItem.ItemType == PrintItem.ItemTypes.StatisticAverage ||
                printItem.ItemType == PrintItem.ItemTypes.StatisticDeviation ||
                printItem.ItemType == PrintItem.ItemTypes.StatisticRelativeDeviation)
              format.Alignment = StringAlignment.Far;

            format.LineAlignment = StringAlignment.Center;

            // All columns have equal width, for example 600 wide with 4 columns gives 150 each.
            // The row height is the tallest cell as measured.
            foreach (string item in printItem.Items)
            {
              size = e.Graphics.MeasureString(item, font, width / printItem.Items.Length, format);
              if (height < size.Height) height = (int)size.Height;
            }
            foreach (string item in printItem.Items)
            {
              e.Graphics.DrawString(item, font, Brushes.Black,
                  new RectangleF(x, y, width / printItem.Items.Length, height), format);
              x += width / printItem.Items.Length;
            }
            y += height;

            if (printItem.ItemType == PrintItem.ItemTypes.ColumnCaption)
            {
              e.Graphics.DrawLine(Pens.Black, e.MarginBounds.Left, y, e.MarginBounds.Right, y);
              y += 2;
            }

            // The relative-deviation row closes a statistic block, so 16 more units of space
            // follow it.
            if (printItem.ItemType == PrintItem.ItemTypes.StatisticRelativeDeviation)
              y += 16;
            break;
        }
      }
    }

    private void listBoxItems_KeyDown(object sender, KeyEventArgs e)
    {
      // KeyDown and KeyUp both keep _control in step with the Ctrl modifier.
      _control = e.Control;
    }

    private void listBoxItems_KeyUp(object sender, KeyEventArgs e)
    {
      _control = e.Control;
    }

    private void menuItemReportExportNotepad_Click(object sender, EventArgs e)
    {
      // The text targets receive the padded text from PreText; the spreadsheet targets below
      // receive PreExcel's rows of values.
      Export.Notepad(PreText());
    }

    private void menuItemReportExportMicrosoftOfficeWord_Click(object sender, EventArgs e)
    {
      Export.MicrosoftOfficeWord(PreText());
    }

    private void menuItemReportExportMicrosoftOfficeExcel_Click(object sender, EventArgs e)
    {
      Export.MicrosoftOfficeExcel(PreExcel(), false);
    }

    private void menuItemReportExportOpenOfficeWord_Click(object sender, EventArgs e)
    {
      Export.OpenOfficeWord(PreText());
    }

    private void menuItemReportExportOpenOfficeExcel_Click(object sender, EventArgs e)
    {
      Export.OpenOfficeExcel(PreExcel(), false);
    }
  }
}
