/*
 * Builds the control tree of the baseline window and wires its events to handlers in the other
 * half of the class. Two collapsible Hider panels carry the settings and state groups, and panel1
 * carries the graph. Positions, sizes and texts come from the form's resources, and each control
 * gets a tooltip. Dispose detaches the form from the config and Com events.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
	public partial class ChildBaseLineOld : FormChild
	{
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.GroupBox groupBox2;
		private Holor holor5;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.CheckBox checkBox2;
		private Holor holor4;
		private Holor holor3;
		private Holor holor2;
		private System.Windows.Forms.CheckBox checkBox1;
		private Holor holor1;
		private System.Windows.Forms.CheckBox checkBoxAutoZoom;
		private System.Windows.Forms.GroupBox groupBox3;
		private Graph graph;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBoxPowerUser;
		private Hutton huttonReset;
		private Hutton huttonRun;
		private Hider hider1;
		private Hider hider2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelIn1;
		private System.Windows.Forms.Label labelIn2;
		private System.Windows.Forms.Label labelIn3;
		private System.Windows.Forms.Label labelIn4;
		private System.Windows.Forms.GroupBox groupBoxOutputs;
		private System.Windows.Forms.Label labelOut1;
		private System.Windows.Forms.Label labelOut2;
		private System.Windows.Forms.Label labelOut3;
		private System.Windows.Forms.Label labelOut4;
		private Hutton huttonTest;
		private System.Windows.Forms.Label label1;
		private Diode diodeStable;
		private Diode diodeRun;
		private System.Windows.Forms.Label label2;
		private Diode diodeFreeze;
		private System.Windows.Forms.GroupBox groupBoxTest;
		private Hutton huttonStable;
		/// <summary>
		/// The one live window; the constructor sets it, and every static member reads through it,
		/// so they need a constructed form.
		/// </summary>
		private static ChildBaseLineOld _instance;
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detaching from these static events stops them from calling into, or keeping
				// alive, a disposed form.
				ConfigBase.Changed -= ConfigBase_ConfigChanged;
				Com.ComEvent -= Com_ComEvent;
				if ( components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Layout and ISupportInitialize are suspended before any property is set and resumed only
		/// after all children are added, so the controls lay out once with final values.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildBaseLineOld));
			this.hider1 = new Hider();
			this.groupBoxPowerUser = new System.Windows.Forms.GroupBox();
			this.huttonReset = new Hutton();
			this.huttonRun = new Hutton();
			this.huttonStable = new Hutton();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.diodeStable = new Diode();
			this.diodeRun = new Diode();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.holor5 = new Holor();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.holor4 = new Holor();
			this.holor3 = new Holor();
			this.holor2 = new Holor();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.holor1 = new Holor();
			this.checkBoxAutoZoom = new System.Windows.Forms.CheckBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.graph = new Graph();
			this.hider2 = new Hider();
			this.groupBoxTest = new System.Windows.Forms.GroupBox();
			this.huttonTest = new Hutton();
			this.diodeFreeze = new Diode();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelIn1 = new System.Windows.Forms.Label();
			this.labelIn2 = new System.Windows.Forms.Label();
			this.labelIn3 = new System.Windows.Forms.Label();
			this.labelIn4 = new System.Windows.Forms.Label();
			this.groupBoxOutputs = new System.Windows.Forms.GroupBox();
			this.labelOut1 = new System.Windows.Forms.Label();
			this.labelOut2 = new System.Windows.Forms.Label();
			this.labelOut3 = new System.Windows.Forms.Label();
			this.labelOut4 = new System.Windows.Forms.Label();
			this.hider1.SuspendLayout();
			this.groupBoxPowerUser.SuspendLayout();
			this.groupBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.diodeStable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.diodeRun)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.holor5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.holor4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.holor3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.holor2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.holor1)).BeginInit();
			this.panel1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.graph)).BeginInit();
			this.hider2.SuspendLayout();
			this.groupBoxTest.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.diodeFreeze)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBoxOutputs.SuspendLayout();
			this.SuspendLayout();
			// 
			// hider1
			// 
			resources.ApplyResources(this.hider1, "hider1");
			this.hider1.Controls.Add(this.groupBoxPowerUser);
			this.hider1.Controls.Add(this.groupBox4);
			this.hider1.Controls.Add(this.groupBox2);
			this.hider1.IsReduced = false;
			this.hider1.Name = "hider1";
			this.toolTip.SetToolTip(this.hider1, resources.GetString("hider1.ToolTip"));
			this.hider1.IsReducedChanged += new System.EventHandler(this.hider1_IsReducedChanged);
			// 
			// groupBoxPowerUser
			// 
			this.groupBoxPowerUser.Controls.Add(this.huttonReset);
			this.groupBoxPowerUser.Controls.Add(this.huttonRun);
			this.groupBoxPowerUser.Controls.Add(this.huttonStable);
			this.groupBoxPowerUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBoxPowerUser, "groupBoxPowerUser");
			this.groupBoxPowerUser.Name = "groupBoxPowerUser";
			this.groupBoxPowerUser.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxPowerUser, resources.GetString("groupBoxPowerUser.ToolTip"));
			// 
			// huttonReset
			// 
			this.huttonReset.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.huttonReset, "huttonReset");
			this.huttonReset.Name = "huttonReset";
			this.toolTip.SetToolTip(this.huttonReset, resources.GetString("huttonReset.ToolTip"));
			this.huttonReset.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonReset.Click += new System.EventHandler(this.huttonReset_Click);
			// 
			// huttonRun
			// 
			this.huttonRun.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.huttonRun, "huttonRun");
			this.huttonRun.Name = "huttonRun";
			this.toolTip.SetToolTip(this.huttonRun, resources.GetString("huttonRun.ToolTip"));
			this.huttonRun.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonRun.Click += new System.EventHandler(this.huttonRun_Click);
			// 
			// huttonStable
			// 
			this.huttonStable.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.huttonStable, "huttonStable");
			this.huttonStable.Name = "huttonStable";
			this.toolTip.SetToolTip(this.huttonStable, resources.GetString("huttonStable.ToolTip"));
			this.huttonStable.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonStable.Click += new System.EventHandler(this.huttonStable_Click);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.label1);
			this.groupBox4.Controls.Add(this.diodeStable);
			this.groupBox4.Controls.Add(this.diodeRun);
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox4, resources.GetString("groupBox4.ToolTip"));
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// diodeStable
			// 
			this.diodeStable.ColorOff = System.Drawing.SystemColors.Control;
			this.diodeStable.ColorOn = System.Drawing.Color.Green;
			resources.ApplyResources(this.diodeStable, "diodeStable");
			this.diodeStable.Name = "diodeStable";
			this.diodeStable.State = false;
			this.diodeStable.TabStop = false;
			this.toolTip.SetToolTip(this.diodeStable, resources.GetString("diodeStable.ToolTip"));
			// 
			// diodeRun
			// 
			this.diodeRun.ColorOff = System.Drawing.SystemColors.Control;
			this.diodeRun.ColorOn = System.Drawing.Color.Green;
			resources.ApplyResources(this.diodeRun, "diodeRun");
			this.diodeRun.Name = "diodeRun";
			this.diodeRun.State = false;
			this.diodeRun.TabStop = false;
			this.toolTip.SetToolTip(this.diodeRun, resources.GetString("diodeRun.ToolTip"));
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.holor5);
			this.groupBox2.Controls.Add(this.checkBox4);
			this.groupBox2.Controls.Add(this.checkBox3);
			this.groupBox2.Controls.Add(this.checkBox2);
			this.groupBox2.Controls.Add(this.holor4);
			this.groupBox2.Controls.Add(this.holor3);
			this.groupBox2.Controls.Add(this.holor2);
			this.groupBox2.Controls.Add(this.checkBox1);
			this.groupBox2.Controls.Add(this.holor1);
			this.groupBox2.Controls.Add(this.checkBoxAutoZoom);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
			// 
			// holor5
			// 
			this.holor5.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.holor5, "holor5");
			this.holor5.Name = "holor5";
			this.holor5.TabStop = false;
			this.toolTip.SetToolTip(this.holor5, resources.GetString("holor5.ToolTip"));
			this.holor5.HelpEvent += new Holor.HelpDelegate(this.hutton_HelpEvent);
			this.holor5.ColorSet += new System.Action(this.holor_ColorSet);
			// 
			// checkBox4
			// 
			resources.ApplyResources(this.checkBox4, "checkBox4");
			this.checkBox4.Name = "checkBox4";
			this.toolTip.SetToolTip(this.checkBox4, resources.GetString("checkBox4.ToolTip"));
			this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
			// 
			// checkBox3
			// 
			resources.ApplyResources(this.checkBox3, "checkBox3");
			this.checkBox3.Name = "checkBox3";
			this.toolTip.SetToolTip(this.checkBox3, resources.GetString("checkBox3.ToolTip"));
			this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
			// 
			// checkBox2
			// 
			resources.ApplyResources(this.checkBox2, "checkBox2");
			this.checkBox2.Name = "checkBox2";
			this.toolTip.SetToolTip(this.checkBox2, resources.GetString("checkBox2.ToolTip"));
			this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
			// 
			// holor4
			// 
			this.holor4.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.holor4, "holor4");
			this.holor4.Name = "holor4";
			this.holor4.TabStop = false;
			this.toolTip.SetToolTip(this.holor4, resources.GetString("holor4.ToolTip"));
			this.holor4.HelpEvent += new Holor.HelpDelegate(this.hutton_HelpEvent);
			this.holor4.ColorSet += new System.Action(this.holor_ColorSet);
			// 
			// holor3
			// 
			this.holor3.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.holor3, "holor3");
			this.holor3.Name = "holor3";
			this.holor3.TabStop = false;
			this.toolTip.SetToolTip(this.holor3, resources.GetString("holor3.ToolTip"));
			this.holor3.HelpEvent += new Holor.HelpDelegate(this.hutton_HelpEvent);
			this.holor3.ColorSet += new System.Action(this.holor_ColorSet);
			// 
			// holor2
			// 
			this.holor2.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.holor2, "holor2");
			this.holor2.Name = "holor2";
			this.holor2.TabStop = false;
			this.toolTip.SetToolTip(this.holor2, resources.GetString("holor2.ToolTip"));
			this.holor2.HelpEvent += new Holor.HelpDelegate(this.hutton_HelpEvent);
			this.holor2.ColorSet += new System.Action(this.holor_ColorSet);
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.toolTip.SetToolTip(this.checkBox1, resources.GetString("checkBox1.ToolTip"));
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// holor1
			// 
			this.holor1.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.holor1, "holor1");
			this.holor1.Name = "holor1";
			this.holor1.TabStop = false;
			this.toolTip.SetToolTip(this.holor1, resources.GetString("holor1.ToolTip"));
			this.holor1.HelpEvent += new Holor.HelpDelegate(this.hutton_HelpEvent);
			this.holor1.ColorSet += new System.Action(this.holor_ColorSet);
			// 
			// checkBoxAutoZoom
			// 
			resources.ApplyResources(this.checkBoxAutoZoom, "checkBoxAutoZoom");
			this.checkBoxAutoZoom.Name = "checkBoxAutoZoom";
			this.toolTip.SetToolTip(this.checkBoxAutoZoom, resources.GetString("checkBoxAutoZoom.ToolTip"));
			this.checkBoxAutoZoom.CheckedChanged += new System.EventHandler(this.checkBoxAutoZoom_CheckedChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupBox3);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.graph);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
			// 
			// graph
			// 
			this.graph.Color1 = System.Drawing.Color.Red;
			this.graph.Color2 = System.Drawing.Color.Green;
			this.graph.Color3 = System.Drawing.Color.Blue;
			this.graph.Color4 = System.Drawing.Color.Violet;
			this.graph.Color5 = System.Drawing.Color.White;
			this.graph.GridX = null;
			this.graph.GridY = null;
			resources.ApplyResources(this.graph, "graph");
			this.graph.Name = "graph";
			this.graph.NameX = "";
			this.graph.NameY = "";
			this.graph.TabStop = false;
			this.toolTip.SetToolTip(this.graph, resources.GetString("graph.ToolTip"));
			this.graph.ZeroX = 0;
			this.graph.ZeroY = 0;
			this.graph.ZoomX = 60;
			this.graph.ZoomY = 10;
			this.graph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.graph_MouseMove);
			// 
			// hider2
			// 
			this.hider2.Controls.Add(this.groupBoxTest);
			this.hider2.Controls.Add(this.groupBox1);
			this.hider2.Controls.Add(this.groupBoxOutputs);
			this.hider2.IsReduced = false;
			resources.ApplyResources(this.hider2, "hider2");
			this.hider2.Name = "hider2";
			this.toolTip.SetToolTip(this.hider2, resources.GetString("hider2.ToolTip"));
			this.hider2.IsReducedChanged += new System.EventHandler(this.hider2_IsReducedChanged);
			// 
			// groupBoxTest
			// 
			this.groupBoxTest.Controls.Add(this.huttonTest);
			this.groupBoxTest.Controls.Add(this.diodeFreeze);
			this.groupBoxTest.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBoxTest, "groupBoxTest");
			this.groupBoxTest.Name = "groupBoxTest";
			this.groupBoxTest.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxTest, resources.GetString("groupBoxTest.ToolTip"));
			// 
			// huttonTest
			// 
			this.huttonTest.Cursor = System.Windows.Forms.Cursors.Hand;
			resources.ApplyResources(this.huttonTest, "huttonTest");
			this.huttonTest.Name = "huttonTest";
			this.toolTip.SetToolTip(this.huttonTest, resources.GetString("huttonTest.ToolTip"));
			this.huttonTest.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonTest.Click += new System.EventHandler(this.huttonTest_Click);
			// 
			// diodeFreeze
			// 
			this.diodeFreeze.ColorOff = System.Drawing.SystemColors.Control;
			this.diodeFreeze.ColorOn = System.Drawing.Color.Green;
			resources.ApplyResources(this.diodeFreeze, "diodeFreeze");
			this.diodeFreeze.Name = "diodeFreeze";
			this.diodeFreeze.State = false;
			this.diodeFreeze.TabStop = false;
			this.toolTip.SetToolTip(this.diodeFreeze, resources.GetString("diodeFreeze.ToolTip"));
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labelIn1);
			this.groupBox1.Controls.Add(this.labelIn2);
			this.groupBox1.Controls.Add(this.labelIn3);
			this.groupBox1.Controls.Add(this.labelIn4);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// labelIn1
			// 
			this.labelIn1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelIn1, "labelIn1");
			this.labelIn1.Name = "labelIn1";
			this.toolTip.SetToolTip(this.labelIn1, resources.GetString("labelIn1.ToolTip"));
			// 
			// labelIn2
			// 
			this.labelIn2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelIn2, "labelIn2");
			this.labelIn2.Name = "labelIn2";
			this.toolTip.SetToolTip(this.labelIn2, resources.GetString("labelIn2.ToolTip"));
			// 
			// labelIn3
			// 
			this.labelIn3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelIn3, "labelIn3");
			this.labelIn3.Name = "labelIn3";
			this.toolTip.SetToolTip(this.labelIn3, resources.GetString("labelIn3.ToolTip"));
			// 
			// labelIn4
			// 
			this.labelIn4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelIn4, "labelIn4");
			this.labelIn4.Name = "labelIn4";
			this.toolTip.SetToolTip(this.labelIn4, resources.GetString("labelIn4.ToolTip"));
			// 
			// groupBoxOutputs
			// 
			this.groupBoxOutputs.Controls.Add(this.labelOut1);
			this.groupBoxOutputs.Controls.Add(this.labelOut2);
			this.groupBoxOutputs.Controls.Add(this.labelOut3);
			this.groupBoxOutputs.Controls.Add(this.labelOut4);
			this.groupBoxOutputs.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBoxOutputs, "groupBoxOutputs");
			this.groupBoxOutputs.Name = "groupBoxOutputs";
			this.groupBoxOutputs.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxOutputs, resources.GetString("groupBoxOutputs.ToolTip"));
			// 
			// labelOut1
			// 
			this.labelOut1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelOut1, "labelOut1");
			this.labelOut1.Name = "labelOut1";
			this.toolTip.SetToolTip(this.labelOut1, resources.GetString("labelOut1.ToolTip"));
			// 
			// labelOut2
			// 
			this.labelOut2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelOut2, "labelOut2");
			this.labelOut2.Name = "labelOut2";
			this.toolTip.SetToolTip(this.labelOut2, resources.GetString("labelOut2.ToolTip"));
			// 
			// labelOut3
			// 
			this.labelOut3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelOut3, "labelOut3");
			this.labelOut3.Name = "labelOut3";
			this.toolTip.SetToolTip(this.labelOut3, resources.GetString("labelOut3.ToolTip"));
			// 
			// labelOut4
			// 
			this.labelOut4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelOut4, "labelOut4");
			this.labelOut4.Name = "labelOut4";
			this.toolTip.SetToolTip(this.labelOut4, resources.GetString("labelOut4.ToolTip"));
			// 
			// ChildBaseLineOld
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.hider1);
			this.Controls.Add(this.hider2);
			this.Name = "ChildBaseLineOld";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.hider1.ResumeLayout(false);
			this.groupBoxPowerUser.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.diodeStable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.diodeRun)).EndInit();
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.holor5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.holor4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.holor3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.holor2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.holor1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.graph)).EndInit();
			this.hider2.ResumeLayout(false);
			this.groupBoxTest.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.diodeFreeze)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBoxOutputs.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
