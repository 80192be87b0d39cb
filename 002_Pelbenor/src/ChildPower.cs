/*
 * A child window that shows and edits the power settings of the current device configuration,
 * which it reads as ITCCell. Data flows two ways. UpdateFromConfig is reached through
 * ConfigBase.Changed; it copies the configuration into the radio buttons, the text boxes and the
 * _tableLevels grid, then redraws the graph from GetPoints. In the other direction, the text and
 * radio handlers write straight into the configuration object, while the add and delete buttons
 * rebuild the TCLevel array and call ConfigBase.OnChanged, which refills the form. Layout
 * preferences (colours, hider state and column widths) live in a FormState taken from the profile.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Xml.Serialization;

namespace Pelbenor
{
	using static Pelbenor.Common;

	public class ChildPower : FormChild
	{
		/// <summary>
		/// Names of the _tableLevels columns; the constructor also looks up grid column styles by
		/// these names, and a missing style makes the "as" cast yield null so setting HeaderText
		/// throws.
		/// </summary>
		private const string FieldNameNumber = "number";
		private const string FieldNameTime = "time";
		private const string FieldNamePower1 = "power1";
		private const string FieldNamePower2 = "power2";

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ToolTip toolTip;
		private PGraph pGraph;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxOutgasTime;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.TextBox textBoxOutgasPower;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.TextBox textBoxPurgeTime;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBoxStabilityTime;
		private System.Windows.Forms.Label label4;
		private Hider hider;
		private System.Windows.Forms.Panel panel4;
		private Holor holor1;
		private System.Windows.Forms.Label label5;
		private Holor holor2;
		private System.Windows.Forms.Label label6;
		private Holor holor3;
		private System.Windows.Forms.Label label7;
		private Holor holor4;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panel5;
		private Holor holor5;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox groupBox5;
		private Hutton huttonAdd;
		private Hutton huttonDelete;
		private DataGridLayout dataGrid;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
		private System.Windows.Forms.RadioButton radioButtonContinous;
		private System.Windows.Forms.RadioButton radioButtonOnOffOnAuto;
		private System.Windows.Forms.RadioButton radioButtonOnOffOnManual;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox textBoxIRDelay;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox textBoxTCDelay;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The most recently constructed window; GetPoints reads its continuous-mode radio button,
		/// so calling it before any ChildPower exists throws NullReferenceException.
		/// </summary>
		private static ChildPower _instance = null;

		/// <summary>
		/// Serialized under the XML type name ChildPowerState; colours are kept as ARGB ints,
		/// Color1 to Color4 feed graph series colours 0 to 3 and Color5 the graph background.
		/// </summary>
		[XmlType("ChildPowerState")]
		public class FormState
		{
			public bool Reduced = true;
			public int Color1 = Color.Red.ToArgb();
			public int Color2 = Color.Blue.ToArgb();
			public int Color3 = Color.DarkBlue.ToArgb();
			public int Color4 = Color.Green.ToArgb();
			public int Color5 = Color.Silver.ToArgb();
			public int Splitter = 100;
			public int[] Columns = new int[4] { 50, 50, 50, 50 };
		}
		private FormState _state = new FormState();

		/// <summary>
		/// Read-only mirror of the configuration's TCLevel array, one row per level, refilled from
		/// scratch by UpdateFromConfig.
		/// </summary>
		private DataTable _tableLevels = new DataTable();
		/// <summary>
		/// Set only around the outgas power write, so that if that write raises ConfigBase.Changed,
		/// UpdateFromConfig returns at once instead of rewriting textBoxOutgasPower.Text while its
		/// own TextChanged handler is running.
		/// </summary>
		private bool _ignoreEvents = false;

		public ChildPower()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Assigned before anything else so the static members already see this window during
			// the rest of construction.
			_instance = this;

			hider.Init();

			ToolbarIcon = Res.GetIcon("Childs.Power.ico");

			Pelbenor.Layout.RegisterWindow(this);

			// panelPGraph
			pGraph.Colors = new Color[4];
			pGraph.ZoomLimits(1000.0, 100.0, 0.1, 0.1);
			pGraph.GridX = new double[] { 1.0, 10.0, 30.0, 60.0 };
			pGraph.GridY = new double[] { 0.1, 1.0, 10.0 };
			pGraph.NameX = Lngo.Txt("ChildPower.ortX");
			pGraph.NameY = Lngo.Txt("ChildPower.ortY");

			// dataGridLayout
			_tableLevels.Columns.Add(FieldNameNumber, typeof(int));
			_tableLevels.Columns.Add(FieldNameTime, typeof(int));
			_tableLevels.Columns.Add(FieldNamePower1, typeof(double));
			_tableLevels.Columns.Add(FieldNamePower2, typeof(double));
			// The view allows no edits; rows change only when UpdateFromConfig rebuilds the table
			// from the configuration.
			_tableLevels.DefaultView.AllowNew = false;
			_tableLevels.DefaultView.AllowEdit = false;
			_tableLevels.DefaultView.AllowDelete = false;
			// Sorting by number keeps grid row i equal to level number i + 1, which
			// huttonAdd_Click and huttonDelete_Click rely on when they turn positions and
			// selections into level numbers.
			_tableLevels.DefaultView.Sort = string.Format("{0} ASC", FieldNameNumber);
			dataGrid.DataSource = _tableLevels;
			DataGridTextBoxColumn column;
			column = dataGrid.TableStyles[0].GridColumnStyles[FieldNameNumber] as DataGridTextBoxColumn;
			column.HeaderText = Lngo.Txt("ChildPower.ColumnName.Number");
			column = dataGrid.TableStyles[0].GridColumnStyles[FieldNameTime] as DataGridTextBoxColumn;
			column.HeaderText = Lngo.Txt("ChildPower.ColumnName.Time");
			column = dataGrid.TableStyles[0].GridColumnStyles[FieldNamePower1] as DataGridTextBoxColumn;
			column.HeaderText = Lngo.Txt("ChildPower.ColumnName.Power1");
			// Power columns use the same number format as the text boxes.
			column.FormatInfo = App.NumberFormat;
			column = dataGrid.TableStyles[0].GridColumnStyles[FieldNamePower2] as DataGridTextBoxColumn;
			column.HeaderText = Lngo.Txt("ChildPower.ColumnName.Power2");
			column.FormatInfo = App.NumberFormat;

			// состояние формы
			_state = Profile.Instance.ChildPowerState;
			hider.IsReduced = _state.Reduced;
			// Assigning BackColor raises the holor BackColorChanged handlers, which copy the
			// colour into pGraph.Colors and the background, so the four-slot Colors array must
			// already be allocated.
			holor1.BackColor = Color.FromArgb(_state.Color1);
			holor2.BackColor = Color.FromArgb(_state.Color2);
			holor3.BackColor = Color.FromArgb(_state.Color3);
			holor4.BackColor = Color.FromArgb(_state.Color4);
			holor5.BackColor = Color.FromArgb(_state.Color5);
			// Saved widths may be null or a different length; the loop stops at the shorter count,
			// so three saved widths against four columns set only the first three.
			if (_state.Columns != null)
			{
				for (int i = 0; i < _state.Columns.Length &&
					i < dataGrid.TableStyles[0].GridColumnStyles.Count; i++)
					dataGrid.TableStyles[0].GridColumnStyles[i].Width = _state.Columns[i];
			}
			// Mono's grid drops the first row added to an empty table while it has no handle, and
			// this window starts hidden: the handle is made before the table is first filled.
			IntPtr handle = dataGrid.Handle;
			// UpdateFromConfig is private and reached only through this static event, so the
			// controls are filled on the first ConfigBase.Changed; Dispose removes the handler so
			// the event no longer references this window.
			ConfigBase.Changed += new Action(UpdateFromConfig);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// A fresh delegate removes the earlier one because delegate equality compares target
			// and method.
			if (disposing)
				ConfigBase.Changed -= new Action(UpdateFromConfig);
			if (disposing && null != components)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildPower));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.pGraph = new Pelbenor.PGraph();
			this.hider = new Pelbenor.Hider();
			this.label5 = new System.Windows.Forms.Label();
			this.holor1 = new Pelbenor.Holor();
			this.holor2 = new Pelbenor.Holor();
			this.label6 = new System.Windows.Forms.Label();
			this.holor3 = new Pelbenor.Holor();
			this.label7 = new System.Windows.Forms.Label();
			this.holor4 = new Pelbenor.Holor();
			this.label18 = new System.Windows.Forms.Label();
			this.holor5 = new Pelbenor.Holor();
			this.label9 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.dataGrid = new Pelbenor.DataGridLayout();
			this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.huttonAdd = new Pelbenor.Hutton();
			this.huttonDelete = new Pelbenor.Hutton();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panel3 = new System.Windows.Forms.Panel();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.label12 = new System.Windows.Forms.Label();
			this.textBoxIRDelay = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.textBoxTCDelay = new System.Windows.Forms.TextBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.textBoxOutgasTime = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxOutgasPower = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioButtonContinous = new System.Windows.Forms.RadioButton();
			this.radioButtonOnOffOnAuto = new System.Windows.Forms.RadioButton();
			this.radioButtonOnOffOnManual = new System.Windows.Forms.RadioButton();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.textBoxPurgeTime = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxStabilityTime = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pGraph)).BeginInit();
			this.hider.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.holor1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.holor2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.holor3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.holor4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.holor5)).BeginInit();
			this.panel2.SuspendLayout();
			this.panel5.SuspendLayout();
			this.groupBox5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.panel3.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.panel1);
			this.groupBox1.Controls.Add(this.panel2);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.panel4);
			this.panel1.Controls.Add(this.hider);
			this.panel1.Name = "panel1";
			this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
			// 
			// panel4
			// 
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Controls.Add(this.pGraph);
			this.panel4.Name = "panel4";
			this.toolTip.SetToolTip(this.panel4, resources.GetString("panel4.ToolTip"));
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
			// hider
			// 
			resources.ApplyResources(this.hider, "hider");
			this.hider.Controls.Add(this.label5);
			this.hider.Controls.Add(this.holor1);
			this.hider.Controls.Add(this.holor2);
			this.hider.Controls.Add(this.label6);
			this.hider.Controls.Add(this.holor3);
			this.hider.Controls.Add(this.label7);
			this.hider.Controls.Add(this.holor4);
			this.hider.Controls.Add(this.label18);
			this.hider.Controls.Add(this.holor5);
			this.hider.Controls.Add(this.label9);
			this.hider.IsReduced = false;
			this.hider.Name = "hider";
			this.toolTip.SetToolTip(this.hider, resources.GetString("hider.ToolTip"));
			this.hider.IsReducedChanged += new System.EventHandler(this.hider_IsReducedChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			this.toolTip.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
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
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			this.toolTip.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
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
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			this.toolTip.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
			// 
			// holor4
			// 
			resources.ApplyResources(this.holor4, "holor4");
			this.holor4.Cursor = System.Windows.Forms.Cursors.Hand;
			this.holor4.Name = "holor4";
			this.holor4.TabStop = false;
			this.toolTip.SetToolTip(this.holor4, resources.GetString("holor4.ToolTip"));
			this.holor4.HelpEvent += new Pelbenor.Holor.HelpDelegate(this.hutton_HelpEvent);
			this.holor4.BackColorChanged += new System.EventHandler(this.holor4_BackColorChanged);
			// 
			// label18
			// 
			resources.ApplyResources(this.label18, "label18");
			this.label18.Name = "label18";
			this.toolTip.SetToolTip(this.label18, resources.GetString("label18.ToolTip"));
			// 
			// holor5
			// 
			resources.ApplyResources(this.holor5, "holor5");
			this.holor5.Cursor = System.Windows.Forms.Cursors.Hand;
			this.holor5.Name = "holor5";
			this.holor5.TabStop = false;
			this.toolTip.SetToolTip(this.holor5, resources.GetString("holor5.ToolTip"));
			this.holor5.HelpEvent += new Pelbenor.Holor.HelpDelegate(this.hutton_HelpEvent);
			this.holor5.BackColorChanged += new System.EventHandler(this.holor5_BackColorChanged);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			this.toolTip.SetToolTip(this.label9, resources.GetString("label9.ToolTip"));
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.panel5);
			this.panel2.Controls.Add(this.splitter2);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Name = "panel2";
			this.toolTip.SetToolTip(this.panel2, resources.GetString("panel2.ToolTip"));
			// 
			// panel5
			// 
			resources.ApplyResources(this.panel5, "panel5");
			this.panel5.Controls.Add(this.groupBox5);
			this.panel5.Name = "panel5";
			this.toolTip.SetToolTip(this.panel5, resources.GetString("panel5.ToolTip"));
			// 
			// groupBox5
			// 
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.dataGrid);
			this.groupBox5.Controls.Add(this.huttonAdd);
			this.groupBox5.Controls.Add(this.huttonDelete);
			this.groupBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox5, resources.GetString("groupBox5.ToolTip"));
			// 
			// dataGrid
			// 
			resources.ApplyResources(this.dataGrid, "dataGrid");
			this.dataGrid.AllowNavigation = false;
			this.dataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGrid.CaptionVisible = false;
			this.dataGrid.DataMember = "";
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.ReadOnly = true;
			this.dataGrid.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.dataGridTableStyle1});
			this.toolTip.SetToolTip(this.dataGrid, resources.GetString("dataGrid.ToolTip"));
			// 
			// dataGridTableStyle1
			// 
			this.dataGridTableStyle1.AllowSorting = false;
			this.dataGridTableStyle1.DataGrid = this.dataGrid;
			resources.ApplyResources(this.dataGridTableStyle1, "dataGridTableStyle1");
			this.dataGridTableStyle1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridTableStyle1.ReadOnly = true;
			// 
			// huttonAdd
			// 
			resources.ApplyResources(this.huttonAdd, "huttonAdd");
			this.huttonAdd.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonAdd.Name = "huttonAdd";
			this.toolTip.SetToolTip(this.huttonAdd, resources.GetString("huttonAdd.ToolTip"));
			this.huttonAdd.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonAdd.Click += new System.EventHandler(this.huttonAdd_Click);
			// 
			// huttonDelete
			// 
			resources.ApplyResources(this.huttonDelete, "huttonDelete");
			this.huttonDelete.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonDelete.Name = "huttonDelete";
			this.toolTip.SetToolTip(this.huttonDelete, resources.GetString("huttonDelete.ToolTip"));
			this.huttonDelete.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonDelete.Click += new System.EventHandler(this.huttonDelete_Click);
			// 
			// splitter2
			// 
			resources.ApplyResources(this.splitter2, "splitter2");
			this.splitter2.Name = "splitter2";
			this.splitter2.TabStop = false;
			this.toolTip.SetToolTip(this.splitter2, resources.GetString("splitter2.ToolTip"));
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.groupBox6);
			this.panel3.Controls.Add(this.groupBox3);
			this.panel3.Controls.Add(this.groupBox2);
			this.panel3.Controls.Add(this.groupBox4);
			this.panel3.Name = "panel3";
			this.toolTip.SetToolTip(this.panel3, resources.GetString("panel3.ToolTip"));
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.label12);
			this.groupBox6.Controls.Add(this.textBoxIRDelay);
			this.groupBox6.Controls.Add(this.label13);
			this.groupBox6.Controls.Add(this.textBoxTCDelay);
			this.groupBox6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox6, resources.GetString("groupBox6.ToolTip"));
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			this.toolTip.SetToolTip(this.label12, resources.GetString("label12.ToolTip"));
			// 
			// textBoxIRDelay
			// 
			resources.ApplyResources(this.textBoxIRDelay, "textBoxIRDelay");
			this.textBoxIRDelay.Name = "textBoxIRDelay";
			this.toolTip.SetToolTip(this.textBoxIRDelay, resources.GetString("textBoxIRDelay.ToolTip"));
			this.textBoxIRDelay.TextChanged += new System.EventHandler(this.textBoxIRDelay_TextChanged);
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			this.toolTip.SetToolTip(this.label13, resources.GetString("label13.ToolTip"));
			// 
			// textBoxTCDelay
			// 
			resources.ApplyResources(this.textBoxTCDelay, "textBoxTCDelay");
			this.textBoxTCDelay.Name = "textBoxTCDelay";
			this.toolTip.SetToolTip(this.textBoxTCDelay, resources.GetString("textBoxTCDelay.ToolTip"));
			this.textBoxTCDelay.TextChanged += new System.EventHandler(this.textBoxTCDelay_TextChanged);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.textBoxOutgasTime);
			this.groupBox3.Controls.Add(this.label1);
			this.groupBox3.Controls.Add(this.textBoxOutgasPower);
			this.groupBox3.Controls.Add(this.label2);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
			// 
			// textBoxOutgasTime
			// 
			resources.ApplyResources(this.textBoxOutgasTime, "textBoxOutgasTime");
			this.textBoxOutgasTime.Name = "textBoxOutgasTime";
			this.toolTip.SetToolTip(this.textBoxOutgasTime, resources.GetString("textBoxOutgasTime.ToolTip"));
			this.textBoxOutgasTime.TextChanged += new System.EventHandler(this.textBoxOutgasTime_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// textBoxOutgasPower
			// 
			resources.ApplyResources(this.textBoxOutgasPower, "textBoxOutgasPower");
			this.textBoxOutgasPower.Name = "textBoxOutgasPower";
			this.toolTip.SetToolTip(this.textBoxOutgasPower, resources.GetString("textBoxOutgasPower.ToolTip"));
			this.textBoxOutgasPower.TextChanged += new System.EventHandler(this.textBoxOutgasPower_TextChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.radioButtonContinous);
			this.groupBox2.Controls.Add(this.radioButtonOnOffOnAuto);
			this.groupBox2.Controls.Add(this.radioButtonOnOffOnManual);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
			// 
			// radioButtonContinous
			// 
			resources.ApplyResources(this.radioButtonContinous, "radioButtonContinous");
			this.radioButtonContinous.Name = "radioButtonContinous";
			this.toolTip.SetToolTip(this.radioButtonContinous, resources.GetString("radioButtonContinous.ToolTip"));
			this.radioButtonContinous.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonOnOffOnAuto
			// 
			resources.ApplyResources(this.radioButtonOnOffOnAuto, "radioButtonOnOffOnAuto");
			this.radioButtonOnOffOnAuto.Name = "radioButtonOnOffOnAuto";
			this.toolTip.SetToolTip(this.radioButtonOnOffOnAuto, resources.GetString("radioButtonOnOffOnAuto.ToolTip"));
			this.radioButtonOnOffOnAuto.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonOnOffOnManual
			// 
			resources.ApplyResources(this.radioButtonOnOffOnManual, "radioButtonOnOffOnManual");
			this.radioButtonOnOffOnManual.Name = "radioButtonOnOffOnManual";
			this.toolTip.SetToolTip(this.radioButtonOnOffOnManual, resources.GetString("radioButtonOnOffOnManual.ToolTip"));
			this.radioButtonOnOffOnManual.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.textBoxPurgeTime);
			this.groupBox4.Controls.Add(this.label3);
			this.groupBox4.Controls.Add(this.textBoxStabilityTime);
			this.groupBox4.Controls.Add(this.label4);
			this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox4, resources.GetString("groupBox4.ToolTip"));
			// 
			// textBoxPurgeTime
			// 
			resources.ApplyResources(this.textBoxPurgeTime, "textBoxPurgeTime");
			this.textBoxPurgeTime.Name = "textBoxPurgeTime";
			this.toolTip.SetToolTip(this.textBoxPurgeTime, resources.GetString("textBoxPurgeTime.ToolTip"));
			this.textBoxPurgeTime.TextChanged += new System.EventHandler(this.textBoxPurgeTime_TextChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.toolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
			// 
			// textBoxStabilityTime
			// 
			resources.ApplyResources(this.textBoxStabilityTime, "textBoxStabilityTime");
			this.textBoxStabilityTime.Name = "textBoxStabilityTime";
			this.toolTip.SetToolTip(this.textBoxStabilityTime, resources.GetString("textBoxStabilityTime.ToolTip"));
			this.textBoxStabilityTime.TextChanged += new System.EventHandler(this.textBoxStabilityTime_TextChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			this.toolTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
			// 
			// ChildPower
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupBox1);
			this.Name = "ChildPower";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.VisibleChanged += new System.EventHandler(this.ChildPower_VisibleChanged);
			this.groupBox1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pGraph)).EndInit();
			this.hider.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.holor1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.holor2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.holor3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.holor4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.holor5)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.panel3.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		public static bool IsAvailable
		{
			get { return _instance != null; }
		}
		/// <summary>
		/// Length of the outgas, purge and stability phases together, e.g. 60 + 30 + 120 = 210;
		/// this is the same sum as time100 in GetPoints.
		/// </summary>
		public static int NegativeOffset
		{
			get
			{
				ITCCell config = Devices.Current.GetConfig() as ITCCell;
				return config.TimeOutgas + config.TimePurge + config.TimeStability;
			}
		}

		/// <summary>
		/// Builds four series. Series 0 is the power profile; series 1 and 2 are the purge and
		/// stability spans on the zero line; series 3 starts at time200 and lasts TimeMax. With
		/// outgas 60 at power 5 and a single level {30, 3, 3}, series 0 is (0,0) (0,5) (60,5)
		/// (60,0) then (210,0) (210,3) (240,3) (240,0).
		/// </summary>
		public static PGraph.PGraphPoint[][] GetPoints()
		{
			ITCCell config = Devices.Current.GetConfig() as ITCCell;
			ConfigBase configBase = Devices.Current.GetConfig();
			// time200 adds the smaller of the two integration delays, e.g. IR 10 and TC 20 give
			// 210 + 10 = 220.
			int time100 = config.TimeOutgas + config.TimePurge + config.TimeStability;
			int time200 = time100 + ((config.IntegrationDelayIR < config.IntegrationDelayTC) ?
				config.IntegrationDelayIR : config.IntegrationDelayTC);
			ArrayList arrayList = new ArrayList();
			ArrayList points = new ArrayList();
			points.Add(new PGraph.PGraphPoint(0, 0));
			points.Add(new PGraph.PGraphPoint(0, config.PowerOutgas));
			points.Add(new PGraph.PGraphPoint(config.TimeOutgas, config.PowerOutgas));
			points.Add(new PGraph.PGraphPoint(config.TimeOutgas, 0));
			// Continuous mode draws level 0's Power1 across purge and stability, so it needs at
			// least one level; huttonDelete_Click never leaves TCLevel empty.
			if (_instance.radioButtonContinous.Checked)
			{
				points.Add(new PGraph.PGraphPoint(config.TimeOutgas, 0));
				points.Add(new PGraph.PGraphPoint(config.TimeOutgas, config.TCLevel[0].Power1));
				points.Add(new PGraph.PGraphPoint(time100, config.TCLevel[0].Power1));
				points.Add(new PGraph.PGraphPoint(time100, 0));
			}
			double power = 0.0;
			int currTime = time100;
			// TCLevel must be non-null here, because .Length is read without a check.
			for (int i = 0; i < config.TCLevel.Length; i++)
			{
				// Repeating the previous Power2 at the level start gives a vertical jump to
				// Power1, then a straight ramp to this level's Power2 at its end.
				points.Add(new PGraph.PGraphPoint(currTime, power));
				points.Add(new PGraph.PGraphPoint(currTime, config.TCLevel[i].Power1));
				currTime += config.TCLevel[i].Time;
				power = config.TCLevel[i].Power2;
				points.Add(new PGraph.PGraphPoint(currTime, power));
			}
			points.Add(new PGraph.PGraphPoint(currTime, 0));
			arrayList.Add((PGraph.PGraphPoint[])points.ToArray(typeof(PGraph.PGraphPoint)));
			points.Clear();
			points.Add(new PGraph.PGraphPoint(config.TimeOutgas, 0));
			points.Add(new PGraph.PGraphPoint(config.TimeOutgas + config.TimePurge, 0));
			arrayList.Add((PGraph.PGraphPoint[])points.ToArray(typeof(PGraph.PGraphPoint)));
			points.Clear();
			points.Add(new PGraph.PGraphPoint(config.TimeOutgas + config.TimePurge, 0));
			points.Add(new PGraph.PGraphPoint(time100, 0));
			arrayList.Add((PGraph.PGraphPoint[])points.ToArray(typeof(PGraph.PGraphPoint)));
			points.Clear();
			points.Add(new PGraph.PGraphPoint(time200, 0));
			points.Add(new PGraph.PGraphPoint(time200 + configBase.TimeMax, 0));
			arrayList.Add((PGraph.PGraphPoint[])points.ToArray(typeof(PGraph.PGraphPoint)));
			return (PGraph.PGraphPoint[][])arrayList.ToArray(typeof(PGraph.PGraphPoint[]));
		}
		/// <summary>
		/// Fits the view to the whole program, e.g. timeMax 1000 gives ZoomX 1100 and ZeroX -50, a
		/// 5% margin on the left; the Y range is fixed at 11 units starting at -0.5.
		/// </summary>
		private void RedrawGraph()
		{
			ITCCell config = Devices.Current.GetConfig() as ITCCell;
			ConfigBase configBase = Devices.Current.GetConfig();
			int time100 = config.TimeOutgas + config.TimePurge + config.TimeStability;
			int time200 = time100 + ((config.IntegrationDelayIR < config.IntegrationDelayTC) ? 
				config.IntegrationDelayIR : config.IntegrationDelayTC);
			int timeMax = time200 + configBase.TimeMax;
			pGraph.Load(GetPoints(), timeMax, 10.0);
			pGraph.ZoomX = timeMax * 1.1;
			pGraph.ZoomY = 11.0;
			pGraph.ZeroX = -timeMax * 0.05;
			pGraph.ZeroY = -0.5;
		}
		/// <summary>
		/// обновление состояния формы в соответствии с установками прибора
		/// </summary>
		private void UpdateFromConfig()
		{
			// Skipped while textBoxOutgasPower_TextChanged is writing to the configuration.
			if (_ignoreEvents)
				return;
			// ConfigBase
			ConfigBase configBase = Devices.Current.GetConfig();
			// A configuration that is not ITCCell gives null here, and the next line throws.
			ITCCell configITCCell = configBase as ITCCell;
			// ContinousPower
			if (configITCCell.ContinousPower)
				radioButtonContinous.Checked = true;
			else
			{
				// ContinousPower takes precedence over ManualLoad. Setting Checked fires
				// radioButton_CheckedChanged, whose comparisons find the flags already matching
				// and write nothing.
				if (configITCCell.ManualLoad)
					radioButtonOnOffOnManual.Checked = true;
				else
					radioButtonOnOffOnAuto.Checked = true;
			}
			// Each Text assignment fires that box's TextChanged handler, which parses the value
			// and writes it straight back into the configuration.
			textBoxOutgasTime.Text = configITCCell.TimeOutgas.ToString();
			textBoxOutgasPower.Text = configITCCell.PowerOutgas.ToString(App.NumberFormat);
			textBoxPurgeTime.Text = configITCCell.TimePurge.ToString();
			textBoxStabilityTime.Text = configITCCell.TimeStability.ToString();
			textBoxIRDelay.Text = configITCCell.IntegrationDelayIR.ToString();
			textBoxTCDelay.Text = configITCCell.IntegrationDelayTC.ToString();
			// dataGridLayoutLevels
			_tableLevels.Rows.Clear();
			// A null level array leaves the table empty.
			if (configITCCell.TCLevel != null)
			{
				for (int i = 0; i < configITCCell.TCLevel.Length; i++)
				{
					DataRow row = _tableLevels.NewRow();
					// Numbers are 1-based indexes into TCLevel.
					row[FieldNameNumber] = i + 1;
					row[FieldNameTime] = configITCCell.TCLevel[i].Time;
					row[FieldNamePower1] = configITCCell.TCLevel[i].Power1;
					row[FieldNamePower2] = configITCCell.TCLevel[i].Power2;
					_tableLevels.Rows.Add(row);
				}
			}
			// panelPGraph
			RedrawGraph();
		}

		/// <summary>
		/// Shared by holors and huttons; id is a text key, and the looked-up text goes both to the
		/// status bar and to the sender's tooltip.
		/// </summary>
		private void hutton_HelpEvent(object sender, string id)
		{
			string txt = Lngo.Txt(id);
			FormMain.Status = txt;
			toolTip.SetToolTip(sender as Control, txt);
		}

		/// <summary>
		/// Converts the mouse position to graph units with three decimals; the tooltip is
		/// reassigned only when the text differs.
		/// </summary>
		private void pGraph_MouseMove(object sender, MouseEventArgs e)
		{
			string txt = string.Format("{0}   {1}",
				pGraph.Mouse2PosX(e.X).ToString("F3", App.NumberFormat), 
				pGraph.Mouse2PosY(e.Y).ToString("F3", App.NumberFormat));
			if (txt != toolTip.GetToolTip(sender as Control))
				toolTip.SetToolTip(sender as Control, txt);
			FormMain.Status = txt;
		}

		private void hider_IsReducedChanged(object sender, EventArgs e)
		{
			_state.Reduced = hider.IsReduced;
		}
		/// <summary>
		/// The holor handlers store the colour for the profile and push it into the graph: holor1
		/// to holor4 set series colours 0 to 3, and holor5 sets the background.
		/// </summary>
		private void holor1_BackColorChanged(object sender, EventArgs e)
		{
			_state.Color1 = holor1.BackColor.ToArgb();
			pGraph.Colors[0] = holor1.BackColor;
			pGraph.Invalidate();
		}
		private void holor2_BackColorChanged(object sender, EventArgs e)
		{
			_state.Color2 = holor2.BackColor.ToArgb();
			pGraph.Colors[1] = holor2.BackColor;
			pGraph.Invalidate();
		}
		private void holor3_BackColorChanged(object sender, EventArgs e)
		{
			_state.Color3 = holor3.BackColor.ToArgb();
			pGraph.Colors[2] = holor3.BackColor;
			pGraph.Invalidate();
		}
		private void holor4_BackColorChanged(object sender, EventArgs e)
		{
			_state.Color4 = holor4.BackColor.ToArgb();
			pGraph.Colors[3] = holor4.BackColor;
			pGraph.Invalidate();
		}
		private void holor5_BackColorChanged(object sender, EventArgs e)
		{
			_state.Color5 = holor5.BackColor.ToArgb();
			pGraph.ColorBackground = holor5.BackColor;
			pGraph.Invalidate();
		}

		/// <summary>
		/// CheckedChanged fires for the button being cleared as well as the one being set; both
		/// calls test the current Checked states, so they apply the same mode, and the flags are
		/// written only when they differ.
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			ITCCell config = Devices.Current.GetConfig() as ITCCell;
			if (radioButtonContinous.Checked)
			{
				if (!config.ContinousPower || config.ManualLoad)
				{
					config.ContinousPower = true;
					config.ManualLoad = false;
				}
			}
			if (radioButtonOnOffOnAuto.Checked)
			{
				if (config.ContinousPower || config.ManualLoad)
				{
					config.ContinousPower = false;
					config.ManualLoad = false;
				}
			}
			if (radioButtonOnOffOnManual.Checked)
			{
				if (config.ContinousPower || !config.ManualLoad)
				{
					config.ContinousPower = false;
					config.ManualLoad = true;
				}
			}
		}

		/// <summary>
		/// Unparsable or empty text throws and turns the box red; the configuration then keeps its
		/// previous value. The same pattern is used by the purge, stability, IR and TC boxes.
		/// </summary>
		private void textBoxOutgasTime_TextChanged(object sender, EventArgs e)
		{
			try
			{
				(Devices.Current.GetConfig() as ITCCell).TimeOutgas = int.Parse(textBoxOutgasTime.Text, App.NumberFormat);
				textBoxOutgasTime.ForeColor = SystemColors.WindowText;
			}
			catch
			{
				textBoxOutgasTime.ForeColor = Color.Red;
			}
		}
		private void textBoxOutgasPower_TextChanged(object sender, EventArgs e)
		{
			// Only NaN and values above 6.0 are rejected; no lower bound is checked.
			double value = Extension.Double(textBoxOutgasPower.Text);
			if (double.IsNaN(value) || value > 6.0)
				textBoxOutgasPower.ForeColor = Color.Red;
			else
			{
				_ignoreEvents = true;
				(Devices.Current.GetConfig() as ITCCell).PowerOutgas = value;
				_ignoreEvents = false;
				textBoxOutgasPower.ForeColor = SystemColors.WindowText;
			}
		}
		
		private void textBoxPurgeTime_TextChanged(object sender, EventArgs e)
		{
			try
			{
				(Devices.Current.GetConfig() as ITCCell).TimePurge = int.Parse(textBoxPurgeTime.Text, App.NumberFormat);
				textBoxPurgeTime.ForeColor = SystemColors.WindowText;
			}
			catch
			{
				textBoxPurgeTime.ForeColor = Color.Red;
			}
		}

		private void textBoxStabilityTime_TextChanged(object sender, EventArgs e)
		{
			try
			{
				(Devices.Current.GetConfig() as ITCCell).TimeStability = int.Parse(textBoxStabilityTime.Text, App.NumberFormat);
				textBoxStabilityTime.ForeColor = SystemColors.WindowText;
			}
			catch
			{
				textBoxStabilityTime.ForeColor = Color.Red;
			}
		}

		/// <summary>
		/// Passes the 1-based number just after the current row (position + 2) and count + 1, e.g.
		/// position 0 in three rows gives 2 and 4. The returned number minus one is the insert
		/// index, and ArrayList.Insert throws if that index is outside 0..Count.
		/// </summary>
		private void huttonAdd_Click(object sender, EventArgs e)
		{
			using (FormTCLevelAdd formTCLevelAdd = new FormTCLevelAdd(
				this.BindingContext[_tableLevels].Position + 2,
				this.BindingContext[_tableLevels].Count + 1))
			if (formTCLevelAdd.ShowDialog() == DialogResult.OK)
			{
				ArrayList arrayList = new ArrayList();
				if ((Devices.Current.GetConfig() as ITCCell).TCLevel != null)
				{
					foreach (TCLevelClass tclevel in (Devices.Current.GetConfig() as ITCCell).TCLevel)
						arrayList.Add(tclevel);
				}
				arrayList.Insert(formTCLevelAdd.GetNumber - 1, new TCLevelClass(
					formTCLevelAdd.GetTime, formTCLevelAdd.GetPower1, formTCLevelAdd.GetPower2));
				(Devices.Current.GetConfig() as ITCCell).TCLevel = (TCLevelClass[])arrayList.ToArray(typeof(TCLevelClass));
				// Raising Changed refills the grid and graph through UpdateFromConfig.
				ConfigBase.OnChanged();
			}
		}

		/// <summary>
		/// Captures column widths into _state whenever visibility changes, whether the window is
		/// being shown or hidden.
		/// </summary>
		private void ChildPower_VisibleChanged(object sender, EventArgs e)
		{
			_state.Columns = new int[dataGrid.TableStyles[0].GridColumnStyles.Count];
			for (int i = 0; i < dataGrid.TableStyles[0].GridColumnStyles.Count; i++)
				_state.Columns[i] = dataGrid.TableStyles[0].GridColumnStyles[i].Width;
		}

		/// <summary>
		/// Deletes the current row plus every selected row. With three levels, current number 2 and
		/// rows 0 and 2 selected, the list is {2, 1, 3}, the prompt reports 3, and all three levels
		/// are removed.
		/// </summary>
		private void huttonDelete_Click(object sender, EventArgs e)
		{
			int len = this.BindingContext[_tableLevels].Count;
			if (len == 0)
				return;
			// Current needs a non-empty view, which the len check above guarantees.
			int cur = (int)(this.BindingContext[_tableLevels].Current as DataRowView).Row[FieldNameNumber];
			ArrayList arrayList1 = new ArrayList();
			arrayList1.Add(cur);
			for (int i = 0; i < len; i++)
				if (dataGrid.IsSelected(i) && (i + 1 != cur))
					arrayList1.Add(i + 1);
			if (MessageBox.Show(
				string.Format(Lngo.Txt("ChildPower.Message.Delete.Text"), arrayList1.Count),
				Lngo.Txt("ChildPower.Message.Delete.Caption"),
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				return;
			ArrayList arrayList2 = new ArrayList();
			// Keeps levels whose 1-based index is not listed; Contains compares the boxed ints by
			// value.
			for (int i = 0; i < (Devices.Current.GetConfig() as ITCCell).TCLevel.Length; i++)
				if (!arrayList1.Contains(i + 1))
					arrayList2.Add((Devices.Current.GetConfig() as ITCCell).TCLevel[i]);
			// An emptied list gets one level of time 30 with both powers 3, so TCLevel is never
			// left empty.
			if (arrayList2.Count == 0)
				arrayList2.Add(new TCLevelClass(30, 3, 3));
			(Devices.Current.GetConfig() as ITCCell).TCLevel =
				(TCLevelClass[])arrayList2.ToArray(typeof(TCLevelClass));
			ConfigBase.OnChanged();
		}

		private void textBoxIRDelay_TextChanged(object sender, EventArgs e)
		{
			try
			{
				(Devices.Current.GetConfig() as ITCCell).IntegrationDelayIR = int.Parse(textBoxIRDelay.Text, App.NumberFormat);
				textBoxIRDelay.ForeColor = SystemColors.WindowText;
			}
			catch
			{
				textBoxIRDelay.ForeColor = Color.Red;
			}
		}

		private void textBoxTCDelay_TextChanged(object sender, EventArgs e)
		{
			try
			{
				(Devices.Current.GetConfig() as ITCCell).IntegrationDelayTC = int.Parse(textBoxTCDelay.Text, App.NumberFormat);
				textBoxTCDelay.ForeColor = SystemColors.WindowText;
			}
			catch
			{
				textBoxTCDelay.ForeColor = Color.Red;
			}
		}
	}
}
