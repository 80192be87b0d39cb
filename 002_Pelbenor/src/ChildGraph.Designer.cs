namespace Pelbenor
{
    partial class ChildGraph
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildGraph));
            this.hider = new Pelbenor.Hider();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.huttonPrint = new Pelbenor.Hutton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxAutoZoom = new System.Windows.Forms.CheckBox();
            this.huttonGraph = new Pelbenor.Hutton();
            this.huttonAnalyse = new Pelbenor.Hutton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.holor5 = new Pelbenor.Holor();
            this.checkBoxTemperature = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.holor4 = new Pelbenor.Holor();
            this.holor3 = new Pelbenor.Holor();
            this.holor2 = new Pelbenor.Holor();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.holor1 = new Pelbenor.Holor();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.graph = new Pelbenor.Graph();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.huttonSave = new Pelbenor.Hutton();
            this.hider.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.holor5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor1)).BeginInit();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.graph)).BeginInit();
            this.SuspendLayout();
            // 
            // hider
            // 
            this.hider.Controls.Add(this.groupBox4);
            this.hider.Controls.Add(this.groupBox3);
            this.hider.Controls.Add(this.groupBox2);
            resources.ApplyResources(this.hider, "hider");
            this.hider.IsReduced = false;
            this.hider.Name = "hider";
            this.hider.IsReducedChanged += new System.EventHandler(this.hider_IsReducedChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.huttonSave);
            this.groupBox4.Controls.Add(this.huttonPrint);
            this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // huttonPrint
            // 
            this.huttonPrint.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.huttonPrint, "huttonPrint");
            this.huttonPrint.Name = "huttonPrint";
            this.huttonPrint.Click += new System.EventHandler(this.huttonPrint_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBoxAutoZoom);
            this.groupBox3.Controls.Add(this.huttonGraph);
            this.groupBox3.Controls.Add(this.huttonAnalyse);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxAutoZoom
            // 
            resources.ApplyResources(this.checkBoxAutoZoom, "checkBoxAutoZoom");
            this.checkBoxAutoZoom.Name = "checkBoxAutoZoom";
            this.checkBoxAutoZoom.CheckedChanged += new System.EventHandler(this.checkBoxAutoZoom_CheckedChanged);
            // 
            // huttonGraph
            // 
            this.huttonGraph.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.huttonGraph, "huttonGraph");
            this.huttonGraph.Name = "huttonGraph";
            this.huttonGraph.Click += new System.EventHandler(this.huttonGraph_Click);
            // 
            // huttonAnalyse
            // 
            this.huttonAnalyse.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.huttonAnalyse, "huttonAnalyse");
            this.huttonAnalyse.Name = "huttonAnalyse";
            this.huttonAnalyse.Click += new System.EventHandler(this.huttonAnalyse_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.holor5);
            this.groupBox2.Controls.Add(this.checkBoxTemperature);
            this.groupBox2.Controls.Add(this.checkBox4);
            this.groupBox2.Controls.Add(this.checkBox3);
            this.groupBox2.Controls.Add(this.checkBox2);
            this.groupBox2.Controls.Add(this.holor4);
            this.groupBox2.Controls.Add(this.holor3);
            this.groupBox2.Controls.Add(this.holor2);
            this.groupBox2.Controls.Add(this.checkBox1);
            this.groupBox2.Controls.Add(this.holor1);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // holor5
            // 
            this.holor5.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.holor5, "holor5");
            this.holor5.Name = "holor5";
            this.holor5.TabStop = false;
            this.holor5.ColorSet += new System.Action(this.holor_ColorSet);
            // 
            // checkBoxTemperature
            // 
            resources.ApplyResources(this.checkBoxTemperature, "checkBoxTemperature");
            this.checkBoxTemperature.Name = "checkBoxTemperature";
            this.checkBoxTemperature.CheckedChanged += new System.EventHandler(this.checkBoxTemperature_CheckedChanged);
            // 
            // checkBox4
            // 
            resources.ApplyResources(this.checkBox4, "checkBox4");
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            // 
            // checkBox3
            // 
            resources.ApplyResources(this.checkBox3, "checkBox3");
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // holor4
            // 
            this.holor4.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.holor4, "holor4");
            this.holor4.Name = "holor4";
            this.holor4.TabStop = false;
            this.holor4.ColorSet += new System.Action(this.holor_ColorSet);
            // 
            // holor3
            // 
            this.holor3.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.holor3, "holor3");
            this.holor3.Name = "holor3";
            this.holor3.TabStop = false;
            this.holor3.ColorSet += new System.Action(this.holor_ColorSet);
            // 
            // holor2
            // 
            this.holor2.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.holor2, "holor2");
            this.holor2.Name = "holor2";
            this.holor2.TabStop = false;
            this.holor2.ColorSet += new System.Action(this.holor_ColorSet);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // holor1
            // 
            this.holor1.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.holor1, "holor1");
            this.holor1.Name = "holor1";
            this.holor1.TabStop = false;
            this.holor1.ColorSet += new System.Action(this.holor_ColorSet);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.graph);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // graph
            // 
            resources.ApplyResources(this.graph, "graph");
            this.graph.Color1 = System.Drawing.Color.Red;
            this.graph.Color2 = System.Drawing.Color.Green;
            this.graph.Color3 = System.Drawing.Color.Blue;
            this.graph.Color4 = System.Drawing.Color.Violet;
            this.graph.Color5 = System.Drawing.Color.White;
            this.graph.GridX = null;
            this.graph.GridY = null;
            this.graph.Name = "graph";
            this.graph.NameX = "";
            this.graph.NameY = "";
            this.graph.TabStop = false;
            this.graph.ZeroX = 0D;
            this.graph.ZeroY = 0D;
            this.graph.ZoomX = 60D;
            this.graph.ZoomY = 10D;
            this.graph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.graph_MouseMove);
            // 
            // huttonSave
            // 
            this.huttonSave.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.huttonSave, "huttonSave");
            this.huttonSave.Name = "huttonSave";
            this.huttonSave.Click += new System.EventHandler(this.huttonSave_Click);
            // 
            // ChildGraph
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.hider);
            this.Name = "ChildGraph";
            this.Shown += new System.EventHandler(this.ChildGraph_Shown);
            this.hider.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.holor5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.graph)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Hider hider;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private Holor holor1;
        private System.Windows.Forms.CheckBox checkBox1;
        private Holor holor2;
        private Holor holor3;
        private Holor holor4;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.CheckBox checkBox4;
        private Hutton huttonAnalyse;
        private Hutton huttonGraph;
        private System.Windows.Forms.GroupBox groupBox3;
        private Graph graph;
        private System.Windows.Forms.CheckBox checkBoxAutoZoom;
        private Holor holor5;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.GroupBox groupBox4;
        private Hutton huttonPrint;
        private System.Windows.Forms.CheckBox checkBoxTemperature;
        private Hutton huttonSave;
    }
}
