/*
 * Builds a multipoint calibration table for one of up to four channels. Samples dragged onto the
 * form are collected with a nominal value each. GetAuto groups them by that value and averages
 * their channel results into (result, standart) items, and the Calculate button merges those items
 * into the channel's MPCalibration array in the device config. Manual points are added or deleted
 * directly in that array. Every change raises ConfigBase.OnChanged, and the form's handler,
 * ReloadFactors, rebuilds the manual table, the graph and the unit combos from the config.
 * FormState holds the splitter position, colours, column widths and per-channel unit choices, and
 * its object comes from the profile.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Data;
using MultiCalibrationItem = Pelbenor.Factor.MultiCalibrationItem;

namespace Pelbenor
{
    /// <summary>
    /// Форма многоточечной калибровки
    /// </summary>
    public class ChildMPCalibration : FormChild
    {
        #region Components
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.RadioButton radioButton4;
        private System.Windows.Forms.TabPage tabPageAuto;
        private System.Windows.Forms.TabPage tabPageManual;
        private System.Windows.Forms.TabControl tabControl;
        private Pelbenor.Hutton huttonManualAdd;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private Pelbenor.Hutton huttonAutoCalculate;
        private System.Windows.Forms.Splitter splitter;
        private Pelbenor.Hutton huttonManualDel;
        private Pelbenor.PGraph pGraph;
        private System.Windows.Forms.GroupBox groupBoxGraph;
        private System.Windows.Forms.GroupBox groupBox2;
        private Pelbenor.Holor holor1;
        private Pelbenor.Holor holor2;
        private Pelbenor.Hutton huttonAutoRedraw;
        private System.Windows.Forms.GroupBox groupBox3;
        private Pelbenor.Holor holor3;
        private Pelbenor.Hutton huttonZoomGraph;
        private Pelbenor.Hutton huttonZoomContent;
        private Pelbenor.DataGridLayout dataGridAuto;
        private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
        private Pelbenor.DataGridLayout dataGridManual;
        private System.Windows.Forms.DataGridTableStyle dataGridTableStyle2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.ComboBox comboBoxUnits;
        private System.Windows.Forms.ComboBox comboBoxElement;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.TextBox textBoxR2;
        #endregion
        #region Fields
        /// <summary>
        /// Owns the tooltip component; disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Replaced in the constructor by Profile.Instance.ChildMPCalibrationState; every later
        /// write to _state goes to that object.
        /// </summary>
        private FormState _state = new FormState();
        /// <summary>
        /// One row per dropped sample, keyed by its DateTime id, holding its description and an
        /// editable nominal value that GetAuto groups by.
        /// </summary>
        private DataTable _tableAuto = new DataTable();
        /// <summary>
        /// Rebuilt by ReloadFactors from the selected channel's MPCalibration array, so AddItem can
        /// look up an existing standard with Rows.Find.
        /// </summary>
        private DataTable _tableManual = new DataTable();
        /// <summary>
        /// Selected channel index, 0 to 3, set from the radio buttons; it indexes Factors and picks
        /// the UnitIndex field.
        /// </summary>
        private int _channel = 0;
        /// <summary>
        /// While true, comboBoxUnits changes are not stored. ReloadFactors raises it around
        /// rebinding the combo, and it starts true so nothing is stored before the first reload.
        /// </summary>
        private bool _disableUnit = true;
        #endregion

        /// <summary>
        /// These column names are shared by the DataTables, the grid column styles and the Select
        /// filter strings.
        /// </summary>
        private const string FieldNameSample = "sample";
        private const string FieldNameValue = "value";
        private const string FieldNameResult = "result";
        private const string FieldNameStandart = "standart";

        #region Designer
        /// <summary>
        /// Removes the handler added to the static ConfigBase.Changed event in the constructor.
        /// Without this, a config change after disposal would still call ReloadFactors on this
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same target and method compares equal, so this removes
                // the subscription.
                ConfigBase.Changed -= new Action(ConfigBase_ConfigChanged);
                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Wires every Hutton and Holor HelpEvent to hutton_HelpEvent, and all four radio buttons
        /// to one CheckedChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildMPCalibration));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageAuto = new System.Windows.Forms.TabPage();
            this.huttonAutoRedraw = new Pelbenor.Hutton();
            this.huttonAutoCalculate = new Pelbenor.Hutton();
            this.dataGridAuto = new Pelbenor.DataGridLayout();
            this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.textBoxR2 = new System.Windows.Forms.TextBox();
            this.tabPageManual = new System.Windows.Forms.TabPage();
            this.dataGridManual = new Pelbenor.DataGridLayout();
            this.dataGridTableStyle2 = new System.Windows.Forms.DataGridTableStyle();
            this.huttonManualDel = new Pelbenor.Hutton();
            this.huttonManualAdd = new Pelbenor.Hutton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.comboBoxUnits = new System.Windows.Forms.ComboBox();
            this.comboBoxElement = new System.Windows.Forms.ComboBox();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.huttonZoomGraph = new Pelbenor.Hutton();
            this.huttonZoomContent = new Pelbenor.Hutton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.holor2 = new Pelbenor.Holor();
            this.holor1 = new Pelbenor.Holor();
            this.holor3 = new Pelbenor.Holor();
            this.groupBoxGraph = new System.Windows.Forms.GroupBox();
            this.pGraph = new Pelbenor.PGraph();
            this.groupBox1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageAuto.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridAuto)).BeginInit();
            this.groupBox5.SuspendLayout();
            this.tabPageManual.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridManual)).BeginInit();
            this.panel1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.holor2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor3)).BeginInit();
            this.groupBoxGraph.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pGraph)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioButton3);
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton4);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // radioButton3
            // 
            resources.ApplyResources(this.radioButton3, "radioButton3");
            this.radioButton3.Name = "radioButton3";
            this.toolTip.SetToolTip(this.radioButton3, resources.GetString("radioButton3.ToolTip"));
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Checked = true;
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.toolTip.SetToolTip(this.radioButton1, resources.GetString("radioButton1.ToolTip"));
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.toolTip.SetToolTip(this.radioButton2, resources.GetString("radioButton2.ToolTip"));
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton4
            // 
            resources.ApplyResources(this.radioButton4, "radioButton4");
            this.radioButton4.Name = "radioButton4";
            this.toolTip.SetToolTip(this.radioButton4, resources.GetString("radioButton4.ToolTip"));
            this.radioButton4.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPageAuto);
            this.tabControl.Controls.Add(this.tabPageManual);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.toolTip.SetToolTip(this.tabControl, resources.GetString("tabControl.ToolTip"));
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            this.tabControl.Click += new System.EventHandler(this.tabControl_Click);
            // 
            // tabPageAuto
            // 
            resources.ApplyResources(this.tabPageAuto, "tabPageAuto");
            this.tabPageAuto.Controls.Add(this.huttonAutoRedraw);
            this.tabPageAuto.Controls.Add(this.huttonAutoCalculate);
            this.tabPageAuto.Controls.Add(this.dataGridAuto);
            this.tabPageAuto.Controls.Add(this.groupBox5);
            this.tabPageAuto.Name = "tabPageAuto";
            this.toolTip.SetToolTip(this.tabPageAuto, resources.GetString("tabPageAuto.ToolTip"));
            // 
            // huttonAutoRedraw
            // 
            resources.ApplyResources(this.huttonAutoRedraw, "huttonAutoRedraw");
            this.huttonAutoRedraw.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonAutoRedraw.Name = "huttonAutoRedraw";
            this.toolTip.SetToolTip(this.huttonAutoRedraw, resources.GetString("huttonAutoRedraw.ToolTip"));
            this.huttonAutoRedraw.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonAutoRedraw.Click += new System.EventHandler(this.huttonAutoRedraw_Click);
            // 
            // huttonAutoCalculate
            // 
            resources.ApplyResources(this.huttonAutoCalculate, "huttonAutoCalculate");
            this.huttonAutoCalculate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonAutoCalculate.Name = "huttonAutoCalculate";
            this.toolTip.SetToolTip(this.huttonAutoCalculate, resources.GetString("huttonAutoCalculate.ToolTip"));
            this.huttonAutoCalculate.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonAutoCalculate.Click += new System.EventHandler(this.huttonAutoCalculate_Click);
            // 
            // dataGridAuto
            // 
            resources.ApplyResources(this.dataGridAuto, "dataGridAuto");
            this.dataGridAuto.AllowNavigation = false;
            this.dataGridAuto.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridAuto.CaptionVisible = false;
            this.dataGridAuto.DataMember = "";
            this.dataGridAuto.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridAuto.Name = "dataGridAuto";
            this.dataGridAuto.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.dataGridTableStyle1});
            this.toolTip.SetToolTip(this.dataGridAuto, resources.GetString("dataGridAuto.ToolTip"));
            // 
            // dataGridTableStyle1
            // 
            this.dataGridTableStyle1.AllowSorting = false;
            this.dataGridTableStyle1.DataGrid = this.dataGridAuto;
            resources.ApplyResources(this.dataGridTableStyle1, "dataGridTableStyle1");
            this.dataGridTableStyle1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.textBoxR2);
            this.groupBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox5, resources.GetString("groupBox5.ToolTip"));
            // 
            // textBoxR2
            // 
            resources.ApplyResources(this.textBoxR2, "textBoxR2");
            this.textBoxR2.Name = "textBoxR2";
            this.textBoxR2.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxR2, resources.GetString("textBoxR2.ToolTip"));
            // 
            // tabPageManual
            // 
            resources.ApplyResources(this.tabPageManual, "tabPageManual");
            this.tabPageManual.Controls.Add(this.dataGridManual);
            this.tabPageManual.Controls.Add(this.huttonManualDel);
            this.tabPageManual.Controls.Add(this.huttonManualAdd);
            this.tabPageManual.Name = "tabPageManual";
            this.toolTip.SetToolTip(this.tabPageManual, resources.GetString("tabPageManual.ToolTip"));
            // 
            // dataGridManual
            // 
            resources.ApplyResources(this.dataGridManual, "dataGridManual");
            this.dataGridManual.AllowNavigation = false;
            this.dataGridManual.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridManual.CaptionVisible = false;
            this.dataGridManual.DataMember = "";
            this.dataGridManual.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridManual.Name = "dataGridManual";
            this.dataGridManual.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.dataGridTableStyle2});
            this.toolTip.SetToolTip(this.dataGridManual, resources.GetString("dataGridManual.ToolTip"));
            // 
            // dataGridTableStyle2
            // 
            this.dataGridTableStyle2.AllowSorting = false;
            this.dataGridTableStyle2.DataGrid = this.dataGridManual;
            resources.ApplyResources(this.dataGridTableStyle2, "dataGridTableStyle2");
            this.dataGridTableStyle2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // huttonManualDel
            // 
            resources.ApplyResources(this.huttonManualDel, "huttonManualDel");
            this.huttonManualDel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonManualDel.Name = "huttonManualDel";
            this.toolTip.SetToolTip(this.huttonManualDel, resources.GetString("huttonManualDel.ToolTip"));
            this.huttonManualDel.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonManualDel.Click += new System.EventHandler(this.huttonManualDel_Click);
            // 
            // huttonManualAdd
            // 
            resources.ApplyResources(this.huttonManualAdd, "huttonManualAdd");
            this.huttonManualAdd.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonManualAdd.Name = "huttonManualAdd";
            this.toolTip.SetToolTip(this.huttonManualAdd, resources.GetString("huttonManualAdd.ToolTip"));
            this.huttonManualAdd.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonManualAdd.Click += new System.EventHandler(this.huttonManualAdd_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.tabControl);
            this.panel1.Controls.Add(this.groupBox4);
            this.panel1.Name = "panel1";
            this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.comboBoxUnits);
            this.groupBox4.Controls.Add(this.comboBoxElement);
            this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox4, resources.GetString("groupBox4.ToolTip"));
            // 
            // comboBoxUnits
            // 
            resources.ApplyResources(this.comboBoxUnits, "comboBoxUnits");
            this.comboBoxUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUnits.Name = "comboBoxUnits";
            this.toolTip.SetToolTip(this.comboBoxUnits, resources.GetString("comboBoxUnits.ToolTip"));
            this.comboBoxUnits.SelectedIndexChanged += new System.EventHandler(this.comboBoxUnits_SelectedIndexChanged);
            // 
            // comboBoxElement
            // 
            resources.ApplyResources(this.comboBoxElement, "comboBoxElement");
            this.comboBoxElement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxElement.Name = "comboBoxElement";
            this.toolTip.SetToolTip(this.comboBoxElement, resources.GetString("comboBoxElement.ToolTip"));
            // 
            // splitter
            // 
            resources.ApplyResources(this.splitter, "splitter");
            this.splitter.Name = "splitter";
            this.splitter.TabStop = false;
            this.toolTip.SetToolTip(this.splitter, resources.GetString("splitter.ToolTip"));
            this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.panel2);
            this.panel3.Controls.Add(this.groupBox2);
            this.panel3.Controls.Add(this.groupBoxGraph);
            this.panel3.Name = "panel3";
            this.toolTip.SetToolTip(this.panel3, resources.GetString("panel3.ToolTip"));
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.groupBox3);
            this.panel2.Name = "panel2";
            this.toolTip.SetToolTip(this.panel2, resources.GetString("panel2.ToolTip"));
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.huttonZoomGraph);
            this.groupBox3.Controls.Add(this.huttonZoomContent);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
            // 
            // huttonZoomGraph
            // 
            resources.ApplyResources(this.huttonZoomGraph, "huttonZoomGraph");
            this.huttonZoomGraph.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonZoomGraph.Name = "huttonZoomGraph";
            this.toolTip.SetToolTip(this.huttonZoomGraph, resources.GetString("huttonZoomGraph.ToolTip"));
            this.huttonZoomGraph.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonZoomGraph.Click += new System.EventHandler(this.huttonZoomGraph_Click);
            // 
            // huttonZoomContent
            // 
            resources.ApplyResources(this.huttonZoomContent, "huttonZoomContent");
            this.huttonZoomContent.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonZoomContent.Name = "huttonZoomContent";
            this.toolTip.SetToolTip(this.huttonZoomContent, resources.GetString("huttonZoomContent.ToolTip"));
            this.huttonZoomContent.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonZoomContent.Click += new System.EventHandler(this.huttonZoomContent_Click);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.holor2);
            this.groupBox2.Controls.Add(this.holor1);
            this.groupBox2.Controls.Add(this.holor3);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
            // 
            // holor2
            // 
            resources.ApplyResources(this.holor2, "holor2");
            this.holor2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.holor2.Name = "holor2";
            this.holor2.TabStop = false;
            this.toolTip.SetToolTip(this.holor2, resources.GetString("holor2.ToolTip"));
            this.holor2.HelpEvent += new Pelbenor.Holor.HelpDelegate(this.hutton_HelpEvent);
            this.holor2.BackColorChanged += new System.EventHandler(this.holor2_BackColorChanged);
            // 
            // holor1
            // 
            resources.ApplyResources(this.holor1, "holor1");
            this.holor1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.holor1.Name = "holor1";
            this.holor1.TabStop = false;
            this.toolTip.SetToolTip(this.holor1, resources.GetString("holor1.ToolTip"));
            this.holor1.HelpEvent += new Pelbenor.Holor.HelpDelegate(this.hutton_HelpEvent);
            this.holor1.BackColorChanged += new System.EventHandler(this.holor1_BackColorChanged);
            // 
            // holor3
            // 
            resources.ApplyResources(this.holor3, "holor3");
            this.holor3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.holor3.Name = "holor3";
            this.holor3.TabStop = false;
            this.toolTip.SetToolTip(this.holor3, resources.GetString("holor3.ToolTip"));
            this.holor3.HelpEvent += new Pelbenor.Holor.HelpDelegate(this.hutton_HelpEvent);
            this.holor3.BackColorChanged += new System.EventHandler(this.holor3_BackColorChanged);
            // 
            // groupBoxGraph
            // 
            resources.ApplyResources(this.groupBoxGraph, "groupBoxGraph");
            this.groupBoxGraph.Controls.Add(this.pGraph);
            this.groupBoxGraph.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxGraph.Name = "groupBoxGraph";
            this.groupBoxGraph.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxGraph, resources.GetString("groupBoxGraph.ToolTip"));
            // 
            // pGraph
            // 
            resources.ApplyResources(this.pGraph, "pGraph");
            this.pGraph.ColorBackground = System.Drawing.Color.White;
            this.pGraph.Colors = null;
            this.pGraph.GridX = null;
            this.pGraph.GridY = null;
            this.pGraph.Name = "pGraph";
            this.pGraph.NameX = "";
            this.pGraph.NameY = "";
            this.pGraph.TabStop = false;
            this.toolTip.SetToolTip(this.pGraph, resources.GetString("pGraph.ToolTip"));
            this.pGraph.ZeroX = 0;
            this.pGraph.ZeroY = 0;
            this.pGraph.ZoomX = 60;
            this.pGraph.ZoomY = 10;
            this.pGraph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pGraph_MouseMove);
            // 
            // ChildMPCalibration
            // 
            resources.ApplyResources(this, "$this");
            this.AllowDrop = true;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.panel1);
            this.Name = "ChildMPCalibration";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.VisibleChanged += new System.EventHandler(this.ChildMPCalibration_VisibleChanged);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ChildMPCalibration_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ChildMPCalibration_DragEnter);
            this.groupBox1.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPageAuto.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridAuto)).EndInit();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.tabPageManual.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridManual)).EndInit();
            this.panel1.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.holor2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor3)).EndInit();
            this.groupBoxGraph.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pGraph)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #region Constructor
        /// <summary>
        /// Конструктор
        /// </summary>
        public ChildMPCalibration()
        {
            InitializeComponent();
            ToolbarIcon = Pelbenor.Res.GetIcon("Childs.MPCalibration.ico");
            Pelbenor.Layout.RegisterWindow(this);

            // Applies the default view first: origin -5 and span 110 on both axes.
            huttonZoomGraph_Click(null, null);
            // Grid lines are placed at decades, from 0.01 to 100.
            pGraph.GridX = new double[] { 0.01, 0.10, 1.00, 10.00, 100.00 };
            pGraph.GridY = new double[] { 0.01, 0.10, 1.00, 10.00, 100.00 };
            pGraph.ZoomLimits(1000, 1000, 0.1, 0.1);
            // Loads no series, so the graph is empty until GraphRedraw runs.
            pGraph.Load(null, 100, 100);
            pGraph.NameX = Lngo.Txt("ChildMPCalibration.ortX");
            pGraph.NameY = Lngo.Txt("ChildMPCalibration.ortY");

            // Radio buttons are made visible and named only for channels that Channel reports.
            // radioButton1 starts checked, so _channel begins at 0.
            if (Pelbenor.Channel.Instance.IsChannel(0))
            {
                radioButton1.Visible = true;
                radioButton1.Text = Pelbenor.Channel.Instance.ChannelName(0);
            }
            if (Pelbenor.Channel.Instance.IsChannel(1))
            {
                radioButton2.Visible = true;
                radioButton2.Text = Pelbenor.Channel.Instance.ChannelName(1);
            }
            if (Pelbenor.Channel.Instance.IsChannel(2))
            {
                radioButton3.Visible = true;
                radioButton3.Text = Pelbenor.Channel.Instance.ChannelName(2);
            }
            if (Pelbenor.Channel.Instance.IsChannel(3))
            {
                radioButton4.Visible = true;
                radioButton4.Text = Pelbenor.Channel.Instance.ChannelName(3);
            }

            DataColumn col;

            //Таблица автоматического калибровки
            col = _tableAuto.Columns.Add("id", typeof(DateTime));
            // The id is the primary key, so ChildMPCalibration_DragDrop can use Rows.Find to skip
            // a sample that was already dropped.
            _tableAuto.PrimaryKey = new DataColumn[] { col };
            // Only the value column stays editable in the auto grid.
            col.ReadOnly = true;
            col = _tableAuto.Columns.Add(FieldNameSample, typeof(string));
            col.ReadOnly = true;
            // Holds the nominal value. A dropped row gets 1.0, and GetAuto scales this value into
            // the standard.
            col = _tableAuto.Columns.Add(FieldNameValue, typeof(double));

            //Таблица ручной калибровки
            _tableManual.Columns.Add(FieldNameResult, typeof(double));
            // The standard is the key, so two manual points with the same standard cannot both be
            // in the table.
            col = _tableManual.Columns.Add(FieldNameStandart, typeof(double));
            _tableManual.PrimaryKey = new DataColumn[] { col };

            // Rows enter the auto table only by drag and drop, never from the grid.
            _tableAuto.DefaultView.AllowNew = false;
            _tableAuto.DefaultView.Sort = string.Format("{0} ASC", "id");
            dataGridAuto.DataSource = _tableAuto;

            // The manual grid is read-only; it changes only through the Add and Delete buttons,
            // which edit the config.
            _tableManual.DefaultView.AllowNew = false;
            _tableManual.DefaultView.AllowEdit = false;
            _tableManual.DefaultView.AllowDelete = false;
            _tableManual.DefaultView.Sort = string.Format("{0} ASC", FieldNameStandart);
            dataGridManual.DataSource = _tableManual;

            DataGridTextBoxColumn columnStyle;

            // Each column style is looked up by its column name to set a localized header and
            // format. "G" shows both date and time.
            columnStyle = dataGridAuto.TableStyles[0].GridColumnStyles["id"] as DataGridTextBoxColumn;
            columnStyle.HeaderText = Lngo.Txt("ChildMPCalibration.ColumnNames.Id");
            columnStyle.Format = "G";

            columnStyle = dataGridAuto.TableStyles[0].GridColumnStyles[FieldNameSample] as DataGridTextBoxColumn;
            columnStyle.HeaderText = Lngo.Txt("ChildMPCalibration.ColumnNames.Sample");

            columnStyle = dataGridAuto.TableStyles[0].GridColumnStyles[FieldNameValue] as DataGridTextBoxColumn;
            columnStyle.HeaderText = Lngo.Txt("ChildMPCalibration.ColumnNames.Value");
            // Shown when the value is DBNull; GetAuto skips such rows.
            columnStyle.NullText = "...";
            columnStyle.FormatInfo = App.NumberFormat;

            columnStyle = dataGridManual.TableStyles[0].GridColumnStyles[FieldNameResult] as DataGridTextBoxColumn;
            columnStyle.HeaderText = Lngo.Txt("ChildMPCalibration.ColumnNames.Result");
            columnStyle.FormatInfo = App.NumberFormat;

            columnStyle = dataGridManual.TableStyles[0].GridColumnStyles[FieldNameStandart] as DataGridTextBoxColumn;
            columnStyle.HeaderText = Lngo.Txt("ChildMPCalibration.ColumnNames.Standart");
            columnStyle.FormatInfo = App.NumberFormat;

            // Paired with the removal in Dispose.
            ConfigBase.Changed += new Action(ConfigBase_ConfigChanged);

            // Every restore step below reads from this profile state.
            _state = Profile.Instance.ChildMPCalibrationState;

            splitter.SplitPosition = _state.Splitter;
            // Each colour change raises its holor handler, which updates pGraph and writes the
            // colour back to _state. holor3 is set last, so when its colour changes, the Colors
            // pair its handler builds holds both loaded colours.
            holor1.BackColor = Color.FromArgb(_state.Color1);
            holor2.BackColor = Color.FromArgb(_state.Color2);
            holor3.BackColor = Color.FromArgb(_state.Color3);

            if (_state.ColumnsAuto != null)
            {
                // A width is restored only for columns present in both the saved array and the
                // grid. For example, two saved widths for three columns set only the first two
                // columns.
                for (int i = 0; i < _state.ColumnsAuto.Length && i < dataGridAuto.TableStyles[0].GridColumnStyles.Count; i++)
                    dataGridAuto.TableStyles[0].GridColumnStyles[i].Width = _state.ColumnsAuto[i];
            }
            if (_state.ColumnsManual != null)
            {
                for (int i = 0; i < _state.ColumnsManual.Length && i < dataGridManual.TableStyles[0].GridColumnStyles.Count; i++)
                    dataGridManual.TableStyles[0].GridColumnStyles[i].Width = _state.ColumnsManual[i];
            }
        }
        #endregion
        #region ChildsForm
        /// <summary>
        /// Captures the current column widths each time the form is shown or hidden, so _state
        /// holds the widths from the last visibility change.
        /// </summary>
        private void ChildMPCalibration_VisibleChanged(object sender, System.EventArgs e)
        {
            _state.ColumnsAuto = new int[dataGridAuto.TableStyles[0].GridColumnStyles.Count];
            for (int i = 0; i < _state.ColumnsAuto.Length; i++)
                _state.ColumnsAuto[i] = dataGridAuto.TableStyles[0].GridColumnStyles[i].Width;

            _state.ColumnsManual = new int[dataGridManual.TableStyles[0].GridColumnStyles.Count];
            for (int i = 0; i < _state.ColumnsManual.Length; i++)
                _state.ColumnsManual[i] = dataGridManual.TableStyles[0].GridColumnStyles[i].Width;
        }
        private void ChildMPCalibration_DragDrop(object sender, DragEventArgs e)
        {
            // The payload is an array of sample ids; DragEnter accepts nothing else.
            DateTime[] ids = (DateTime[])e.Data.GetData(typeof(DateTime[]));
            // Mono's grid given its first row while bound draws no rows and takes no current row
            // from then on, so the table is filled unbound.
            dataGridAuto.DataSource = null;
            foreach (DateTime id in ids)
            {
                // An id already in the table is skipped. A new row starts with the value 1.0.
                if (_tableAuto.Rows.Find(id) == null)
                {
                    DataRow row = _tableAuto.NewRow();
                    row["id"] = id;
                    row[FieldNameSample] = Devices.Current.GetSampleDescription(id);
                    row[FieldNameValue] = 1.0;
                    _tableAuto.Rows.Add(row);
                }
            }
            dataGridAuto.DataSource = _tableAuto;
            // If the manual tab was open, the tab change triggers GraphRedraw. If the auto tab was
            // already open, the graph is not redrawn.
            tabControl.SelectedTab = tabPageAuto;
        }
        private void ChildMPCalibration_DragEnter(object sender, DragEventArgs e)
        {
            // For any other payload the effect stays None, so no drop occurs.
            if (e.Data.GetDataPresent(typeof(DateTime[])))
                e.Effect = DragDropEffects.Link;
        }
        #endregion
        #region Event
        /// <summary>
        /// Runs on every config change, including those raised by this form's own add, delete and
        /// calculate actions.
        /// </summary>
        private void ConfigBase_ConfigChanged()
        {
            ReloadFactors();
        }
        private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            _state.Splitter = splitter.SplitPosition;
        }
        /// <summary>
        /// The localized text for the id goes to the main status bar and to the sender's tooltip.
        /// </summary>
        private void hutton_HelpEvent(object sender, string id)
        {
            string status = Lngo.Txt(id);
            FormMain.Status = status;
            toolTip.SetToolTip(sender as System.Windows.Forms.Control, status);
        }
        /// <summary>
        /// Fires for each button whose state changes, so one switch can reload more than once. If
        /// several buttons read as checked, the last test wins.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked) _channel = 0;
            if (radioButton2.Checked) _channel = 1;
            if (radioButton3.Checked) _channel = 2;
            if (radioButton4.Checked) _channel = 3;
            ReloadFactors();
        }
        /// <summary>
        /// The dialog is created once, and the using statement covers the whole loop. It reopens
        /// while AddItem rejects the point (a duplicate standard or a value outside 0 to 1000). The
        /// loop ends on a successful add or when the dialog returns Cancel.
        /// </summary>
        private void huttonManualAdd_Click(object sender, EventArgs e)
        {
            using (FormMPCalibrationAdd dialog = new FormMPCalibrationAdd())
            do
            {
                if (dialog.ShowDialog() == DialogResult.OK && AddItem(dialog.GetResult, dialog.GetStandart))
                    return;
            } while (dialog.DialogResult != DialogResult.Cancel);
        }
        private void huttonManualDel_Click(object sender, EventArgs e)
        {
            // Counts the rows the manual grid's currency manager sees; with none there is nothing
            // to delete.
            int count = BindingContext[_tableManual].Count;
            if (count == 0)
                return;

            ArrayList list = new ArrayList();
            // Column 1 is the standard. The current row's standard is always added to the selected
            // ones, so at least one point is deleted.
            object selectedStandart = dataGridManual[dataGridManual.CurrentRowIndex, 1];

            for (int i = 0; i < count; i++)
            {
                if (dataGridManual.IsSelected(i))
                    list.Add(dataGridManual[i, 1]);
            }
            if(list.Contains(selectedStandart) == false)
                list.Add(selectedStandart);

            // The confirmation message shows how many standards will be removed.
            if (MessageBox.Show(string.Format(Lngo.Txt("ChildMPCalibration.Message.Delete.Text"), list.Count), Lngo.Txt("ChildMPCalibration.Message.Delete.Caption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;

            ArrayList newList = new ArrayList();
            // Keeps config items whose standard is not in the list. Boxed doubles compare by
            // value, so a match must be exact; the table's values come from these same items.
            foreach (MultiCalibrationItem item in Devices.Current.GetConfig().Factors[_channel].MPCalibration)
            {
                if (list.Contains(item.Standart) == false)
                    newList.Add(item);
            }

            Devices.Current.GetConfig().Factors[_channel].MPCalibration = (MultiCalibrationItem[])newList.ToArray(typeof(MultiCalibrationItem));
            // The change handler refills the manual table and graph from the new array.
            ConfigBase.OnChanged();
        }
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            GraphRedraw();
        }
        private void pGraph_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Converts the cursor's pixel position to graph coordinates, shown with three
            // decimals.
            string status = string.Format("{0}   {1}", pGraph.Mouse2PosX(e.X).ToString("F3", App.NumberFormat), pGraph.Mouse2PosY(e.Y).ToString("F3", App.NumberFormat));
            // Sets the tooltip only when its text differs from the current one.
            if ((string)toolTip.GetToolTip(sender as System.Windows.Forms.Control) != status)
                toolTip.SetToolTip(sender as System.Windows.Forms.Control, status);
            FormMain.Status = status;
        }
        private void holor1_BackColorChanged(object sender, EventArgs e)
        {
            // holor1 sets the graph background; holor2 and holor3 together set the two series
            // colours.
            pGraph.ColorBackground = holor1.BackColor;
            _state.Color1 = holor1.BackColor.ToArgb();
        }
        private void holor2_BackColorChanged(object sender, EventArgs e)
        {
            pGraph.Colors = new Color[] { holor2.BackColor, holor3.BackColor };
            _state.Color2 = holor2.BackColor.ToArgb();
        }
        private void holor3_BackColorChanged(object sender, EventArgs e)
        {
            pGraph.Colors = new Color[] { holor2.BackColor, holor3.BackColor };
            _state.Color3 = holor3.BackColor.ToArgb();
        }
        /// <summary>
        /// Builds new points from the auto table and merges them into the channel's calibration
        /// array. If the auto table is empty, GetAuto returns null and nothing changes.
        /// </summary>
        private void huttonAutoCalculate_Click(object sender, EventArgs e)
        {
            MultiCalibrationItem[] items = GetAuto();
            if (items != null)
            {
                ArrayList list = new ArrayList();

                foreach (MultiCalibrationItem item in items)
                {
                    // The averaged result is passed through the channel's current calibration
                    // table, with flag true, before it is stored.
                    double result = Pelbenor.Factor.MPCalibrationApply(item.Result, Devices.Current.GetConfig().Factors[_channel].MPCalibration, true);
                    double standart = item.Standart;

                    // Both values are converted with ApplyCorrection using flag true, the opposite
                    // flag to the one GetAuto uses.
                    result = Units.ApplyCorrection(Channel.Instance.ChannelElement(_channel), result, true);
                    standart = Units.ApplyCorrection(Channel.Instance.ChannelElement(_channel), standart, true);

                    list.Add(new MultiCalibrationItem(result, standart));
                }

                if (Devices.Current.GetConfig().Factors[_channel].MPCalibration != null)
                {
                    foreach (MultiCalibrationItem item in Devices.Current.GetConfig().Factors[_channel].MPCalibration)
                    {
                        // An existing item is kept only when no new item's converted standard
                        // equals its standard exactly. For example, an old point at 5.0 is dropped
                        // when a new group also converts to 5.0.
                        bool flag = false;
                        foreach (MultiCalibrationItem item2 in items)
                            if (item.Standart == Units.ApplyCorrection(Channel.Instance.ChannelElement(_channel), item2.Standart, true))
                            {
                                flag = true;
                                break;
                            }
                        if (flag == false)
                            list.Add(item);
                    }
                }

                // Sorted by MultiCalibrationItem's own comparison, as AddItem does.
                list.Sort();
                Devices.Current.GetConfig().Factors[_channel].MPCalibration = (MultiCalibrationItem[])list.ToArray(typeof(MultiCalibrationItem));
                ConfigBase.OnChanged();
            }
        }
        private void huttonAutoRedraw_Click(object sender, EventArgs e)
        {
            GraphRedraw();
        }
        private void huttonZoomGraph_Click(object sender, EventArgs e)
        {
            // A fixed view: origin -5 and span 110 on both axes.
            pGraph.ZeroX = -5;
            pGraph.ZeroY = -5;
            pGraph.ZoomX = 110;
            pGraph.ZoomY = 110;
        }
        /// <summary>
        /// Fits the view to the data of the open tab with a 5% margin. For example, X from 2 to 12
        /// gives a span of 10, a zero of 1.5 and a zoom of 11, which shows 1.5 to 12.5.
        /// </summary>
        private void huttonZoomContent_Click(object sender, EventArgs e)
        {
            // These defaults equal the fixed view and remain when there is no data.
            double zeroX = 0 - 5;
            double zeroY = 0 - 5;
            double zoomX = 100 + 10;
            double zoomY = 100 + 10;
            // These start as sentinels, so the first point sets both minimum and maximum.
            double minX = Double.MaxValue;
            double minY = Double.MaxValue;
            double maxX = Double.MinValue;
            double maxY = Double.MinValue;

            if (tabControl.SelectedTab == tabPageAuto)
            {
                var values = GetAuto();
                if (values != null)
                {
                    if (values.Length > 0)
                        foreach (var item in values)
                        {
                            // Auto points are converted with flag false, the same way GraphRedraw
                            // plots them.
                            double resultCor = Units.ApplyCorrection(Pelbenor.Channel.Instance.ChannelElement(_channel), item.Result, false);
                            double standartCor = Units.ApplyCorrection(Pelbenor.Channel.Instance.ChannelElement(_channel), item.Standart, false);

                            if (resultCor > maxX) maxX = resultCor;
                            if (resultCor < minX) minX = resultCor;
                            if (standartCor > maxY) maxY = standartCor;
                            if (standartCor < minY) minY = standartCor;
                        }

                    // With a single point the range is stretched to the origin so the span is not
                    // zero. For example, one point at (4, 6) gives X from 0 to 4 and Y from 0 to
                    // 6.
                    if (values.Length == 1)
                    {
                        minX = 0;
                        minY = 0;
                    }
                }
            }
            else
            {
                if (_tableManual.Rows.Count > 0)
                {
                    foreach (var item in _tableManual.Rows)
                    {
                        // Manual rows are used as stored, with no correction.
                        double resultCor = (double)((DataRow)item)[FieldNameResult];
                        double standartCor = (double)((DataRow)item)[FieldNameStandart];

                        if (resultCor > maxX) maxX = resultCor;
                        if (resultCor < minX) minX = resultCor;
                        if (standartCor > maxY) maxY = standartCor;
                        if (standartCor < minY) minY = standartCor;
                    }
                }

                if (_tableManual.Rows.Count == 1)
                {
                    minX = 0;
                    minY = 0;
                }
            }

            //Уменьшение неопределенности
            if (minY > minX)
                minY = minX;
            // Together with the previous check, this widens the Y range to cover the X range.
            if (maxY < maxX)
                maxY = maxX;

            // Sentinels that are still untouched mean there is no data, so the defaults stay.
            if (minX != Double.MaxValue && maxX != Double.MinValue)
            {
                zeroX = minX - ((maxX - minX) * 0.05);
                zoomX = (maxX - minX) * 1.1;
            }
            if (minY != Double.MaxValue && maxY != Double.MinValue)
            {
                zeroY = minY - ((maxY - minY) * 0.05);
                zoomY = (maxY - minY) * 1.1;
            }

            pGraph.ZeroX = zeroX;
            pGraph.ZeroY = zeroY;
            pGraph.ZoomX = zoomX;
            pGraph.ZoomY = zoomY;
        }
        private void tabControl_Click(object sender, EventArgs e)
        {
            // Repaints both grids when the tab strip is clicked.
            dataGridAuto.Refresh();
            dataGridManual.Refresh();
        }
        private void comboBoxUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while ReloadFactors rebinds the combo, so the stored index is not
            // overwritten by the rebinding.
            if (_disableUnit)
                return;

            // Stores the selection for the current channel; ReloadFactors restores it when that
            // channel is chosen again.
            switch (_channel)
            {
                case 0: _state.UnitIndex1 = comboBoxUnits.SelectedIndex; break;
                case 1: _state.UnitIndex2 = comboBoxUnits.SelectedIndex; break;
                case 2: _state.UnitIndex3 = comboBoxUnits.SelectedIndex; break;
                case 3: _state.UnitIndex4 = comboBoxUnits.SelectedIndex; break;
            }
        }
        #endregion
        #region Routine
        private void ReloadFactors()
        {
            // Reads the selected channel's calibration array; it may be null, which leaves the
            // table empty.
            MultiCalibrationItem[] items = Devices.Current.GetConfig().Factors[_channel].MPCalibration;
            // Refilled unbound, as the dropped samples are.
            dataGridManual.DataSource = null;
            _tableManual.Rows.Clear();
            if (items != null)
            {
                foreach (var item in items)
                {
                    DataRow row = _tableManual.NewRow();
                    row[FieldNameResult] = item.Result;
                    row[FieldNameStandart] = item.Standart;
                    _tableManual.Rows.Add(row);
                }
            }
            dataGridManual.DataSource = _tableManual;
            // The graph is redrawn from the rebuilt table before the combos are rebound.
            GraphRedraw();

            // The element list and its selection come from Units for this channel; no handler here
            // reacts to this combo.
            comboBoxElement.DataSource = Pelbenor.Units.GetElementsList(_channel);
            comboBoxElement.SelectedIndex = Pelbenor.Units.GetElementsIndex(_channel);

            _disableUnit = true;
            comboBoxUnits.DataSource = Pelbenor.Units.GetCommonList();
            switch (_channel)
            {
                // A stored index is used only if it fits the current list; otherwise the first
                // unit is chosen. For example, a stored 5 with three units gives 0.
                case 0: comboBoxUnits.SelectedIndex = _state.UnitIndex1 < comboBoxUnits.Items.Count ? _state.UnitIndex1 : 0; break;
                case 1: comboBoxUnits.SelectedIndex = _state.UnitIndex2 < comboBoxUnits.Items.Count ? _state.UnitIndex2 : 0; break;
                case 2: comboBoxUnits.SelectedIndex = _state.UnitIndex3 < comboBoxUnits.Items.Count ? _state.UnitIndex3 : 0; break;
                case 3: comboBoxUnits.SelectedIndex = _state.UnitIndex4 < comboBoxUnits.Items.Count ? _state.UnitIndex4 : 0; break;
            }
            _disableUnit = false;
        }
        /// <summary>
        /// Returns null when no samples were dropped. Otherwise it returns one item per distinct
        /// non-null value, sorted, possibly empty. Each item's result is the mean of its samples'
        /// channel results converted with flag false, and its standard is the value times the unit
        /// factor.
        /// </summary>
        private MultiCalibrationItem[] GetAuto()
        {
            if (_tableAuto.Rows.Count > 0)
            {
                ArrayList valueArray = new ArrayList();
                // Keeps distinct values only; boxed doubles compare by value, so 1.0, 1.0 and 2.5
                // give [1.0, 2.5].
                foreach (DataRow dataRow in _tableAuto.Rows)
                    if (dataRow[FieldNameValue] != DBNull.Value && valueArray.Contains(dataRow[FieldNameValue]) == false)
                        valueArray.Add(dataRow[FieldNameValue]);

                ArrayList list = new ArrayList();
                foreach (double value in (double[])valueArray.ToArray(typeof(double)))
                {
                    // Picks the rows with this value through a DataTable expression, with the
                    // number formatted by App.NumberFormat.
                    DataRow[] rows = _tableAuto.Select(string.Format("{0} = {1}", FieldNameValue, value.ToString(App.NumberFormat)));
                    double[] results = new double[rows.Length];

                    for (int i = 0; i < rows.Length; i++)
                        results[i] = Devices.Current.GetResultForChannelById((DateTime)rows[i]["id"], _channel);

                    double result = Units.ApplyCorrection(Channel.Instance.ChannelElement(_channel), App.CalculateAverage(results), false);
                    // Scales by the selected unit's factor. For example, a value of 2.5 with a
                    // factor of 0.001 gives a standard of 0.0025.
                    double standart = value * Units.GetCommonListFactor(comboBoxUnits.SelectedIndex);

                    // Drops a group whose result is NaN or outside the open range -1000 to 1000.
                    if (!double.IsNaN(result) && result > -1000 && result < +1000)
                        list.Add(new MultiCalibrationItem(result, standart));
                }
                list.Sort();
                return (MultiCalibrationItem[])list.ToArray(typeof(MultiCalibrationItem));
            }
            else
                return null;
        }
        /// <summary>
        /// Clears the R2 box, then draws the open tab. points[0] is the reference diagonal from
        /// (0,0) to (1000,1000). points[1] is the data, bracketed by (0,0) and (1000,1000) anchor
        /// points built with the two-argument constructor.
        /// </summary>
        private void GraphRedraw()
        {
            textBoxR2.Text = null;

            if (tabControl.SelectedTab == tabPageAuto)
            {
                groupBoxGraph.Text = Lngo.Txt("ChildMPCalibration.Graph.Auto");

                MultiCalibrationItem[] values = GetAuto();

                PGraph.PGraphPoint[][] points = new PGraph.PGraphPoint[2][];
                points[0] = new PGraph.PGraphPoint[] {	new PGraph.PGraphPoint(0, 0, false),
															new PGraph.PGraphPoint(1000, 1000, false)};
                if (values != null)
                {
                    Array.Sort(values);
                    ArrayList arrayList = new ArrayList();
                    arrayList.Add(new PGraph.PGraphPoint(0, 0));
                    foreach (var value in values)
                    {
                        double resultCor = Units.ApplyCorrection(Pelbenor.Channel.Instance.ChannelElement(_channel), value.Result, false);
                        double standartCor = Units.ApplyCorrection(Pelbenor.Channel.Instance.ChannelElement(_channel), value.Standart, false);


                        // Filters on the raw result, between 0 and 1000 exclusive, but plots the
                        // corrected coordinates.
                        if (value.Result < 1000.0 && value.Result > 0)
                            arrayList.Add(new PGraph.PGraphPoint(resultCor, standartCor, true));
                    }
                    arrayList.Add(new PGraph.PGraphPoint(1000, 1000));
                    points[1] = (PGraph.PGraphPoint[])arrayList.ToArray(typeof(PGraph.PGraphPoint));



                    // Sums for the sample correlation coefficient of Result against Standart over
                    // all items, plotted or not. For example, (1,2) and (2,4) give (2*10 - 3*6) /
                    // sqrt((2*5 - 9)(2*20 - 36)) = 2/2 = 1. One item or none gives 0/0, shown as
                    // NaN.
                    double r1 = 0, r2 = 0, r3 = 0, r4 = 0, r5 = 0;
                    int x1 = values.Length;
                    foreach (var value in values)
                    {
                        r1 += value.Result * value.Standart;
                        r2 += value.Result;
                        r3 += value.Standart;
                        r4 += value.Result * value.Result;
                        r5 += value.Standart * value.Standart;
                    }
                    var r = ((x1 * r1 - r2 * r3) / (Math.Sqrt((x1 * r4 - r2 * r2) * (x1 * r5 - r3 * r3))));
                    textBoxR2.Text = r.ToString();
                }
                pGraph.Load(points, 100, 100);
            }
            else
            {
                groupBoxGraph.Text = Lngo.Txt("ChildMPCalibration.Graph.Manual");

                // Manual points are sorted by result and plotted as stored, with no range filter.
                DataRow[] rows = _tableManual.Select(null, string.Format("{0} ASC", FieldNameResult));

                PGraph.PGraphPoint[][] points = new PGraph.PGraphPoint[2][];
                points[0] = new PGraph.PGraphPoint[] {	new PGraph.PGraphPoint(0, 0, false),
														  new PGraph.PGraphPoint(1000, 1000, false)};

                // Two slots more than the rows, for the anchors at index 0 and at the last index.
                points[1] = new PGraph.PGraphPoint[2 + rows.Length];

                points[1][0] = new PGraph.PGraphPoint(0, 0);
                points[1][1 + rows.Length] = new PGraph.PGraphPoint(1000, 1000);
                for (int i = 0; i < rows.Length; i++)
                    points[1][i + 1] = new PGraph.PGraphPoint((double)rows[i][FieldNameResult], (double)rows[i][FieldNameStandart], true);

                pGraph.Load(points, 100, 100);
            }
        }
        /// <summary>
        /// Returns false, changing nothing, when the standard is already in the manual table or
        /// either value is outside the open range 0 to 1000. Otherwise it appends the point, sorts
        /// the array, stores it and raises OnChanged, which rebuilds the table.
        /// </summary>
        private bool AddItem(double result, double standart)
        {
            if (_tableManual.Rows.Find(standart) == null && result > 0 && standart > 0 && result < 1000 && standart < 1000)
            {
                ArrayList list = new ArrayList();
                if (Devices.Current.GetConfig().Factors[_channel].MPCalibration != null)
                    list.AddRange(Devices.Current.GetConfig().Factors[_channel].MPCalibration);

                list.Add(new MultiCalibrationItem(result, standart));

                MultiCalibrationItem[] items = (MultiCalibrationItem[])list.ToArray(typeof(MultiCalibrationItem));
                Array.Sort(items);

                Devices.Current.GetConfig().Factors[_channel].MPCalibration = items;

                ConfigBase.OnChanged();
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Fields keep these defaults until the profile supplies values.
        /// </summary>
        [System.Xml.Serialization.XmlType("ChildMPCalibrationState")]
        public class FormState
        {
            public int Splitter = 1;
            public int Color1 = Color.Silver.ToArgb();
            public int Color2 = Color.Gray.ToArgb();
            public int Color3 = Color.Black.ToArgb();

            /// <summary>
            /// A null array leaves the designer's column widths in place.
            /// </summary>
            public int[] ColumnsAuto = null;
            public int[] ColumnsManual = null;

            /// <summary>
            /// One stored unit index per channel, chosen by _channel in the switch statements.
            /// </summary>
            public int UnitIndex1 = 0;
            public int UnitIndex2 = 0;
            public int UnitIndex3 = 0;
            public int UnitIndex4 = 0;
        }
    }
}
