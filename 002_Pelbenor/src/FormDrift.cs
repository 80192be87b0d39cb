/*
 * Plots stored measurement results for one chosen channel, either by result order or by elapsed
 * days, against a horizontal standard value and a band of plus or minus a percentage around it.
 * Window bounds, colours, panel state and axis mode are read from Profile.Instance.FormDriftState
 * at construction and written back into that same object as the user changes them. The constructor
 * loads every result for every channel into memory once. Edits to the standard and deviation boxes
 * restart one-second timers, and only their ticks call Redraw. Channel, element, zoom and
 * axis-mode changes call Redraw directly.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor
{
    /// <summary>
    /// Homogenity of results (drift).
    /// </summary>
    public class FormDrift : Form
    {
        /// <summary>
        /// State of Form.
        /// </summary>
        [XmlType("FormDriftState")]
        public class FormState
        {
            /// <summary>
            /// Width and Height start at 1 so that the constructor's clamp to MinimumSize supplies
            /// the first real size.
            /// </summary>
            public int Left = 100;
            public int Top = 100;
            public int Width = 1;
            public int Height = 1;
            public bool Maximized = false;
            /// <summary>
            /// Colours are kept as ARGB integers because XmlSerializer cannot write Color; Color1
            /// is the graph background and Color2 the data line.
            /// </summary>
            public int Color1 = Color.Silver.ToArgb();
            public int Color2 = Color.Red.ToArgb();
            public bool Reduced = true;
            public bool Time = false;
            public FormState()
            {
            }
        }

        private PGraph pGraph;
        private Holor holor1;
        private GroupBox groupBox1;
        private RadioButton radioButton3;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private RadioButton radioButton4;
        private GroupBox groupBox4;
        private ComboBox comboBoxElement;
        private GroupBox groupBox3;
        private Label label1;
        private Label label2;
        private Holor holor2;
        private StatusBar statusBar;
        private ToolTip toolTip;
        private Hutton huttonZoom;
        private TextBox textBoxStandard;
        private TextBox textBoxDeviation;
        private Timer timerStandard;
        private Timer timerDeviation;
        private GroupBox groupBox5;
        private Hider hider;
        private Panel panel1;
        private GroupBox groupBoxPoints;
        private ListBox listBoxPoints;
        private GroupBox groupBoxGraph;
        private Hutton huttonClose;
        private Hutton huttonHelp;
        private CheckBox checkBoxTime;
        /// <summary>
        /// Shared with the profile rather than copied, so every assignment to it is a persisted
        /// setting.
        /// </summary>
        private FormState _state = null;
        private int _channel = 0;
        /// <summary>
        /// One array per channel slot, each aligned index for index with _id; slots beyond
        /// Channel.Instance.Count stay null.
        /// </summary>
        private double[][] _val = new double[4][];
        /// <summary>
        /// Last accepted standard and deviation; Redraw writes them back into the text boxes when
        /// the typed text is rejected.
        /// </summary>
        private double _standard = 0;
        private double _deviation = 1;
        /// <summary>
        /// Midnight of the first plotted result in time mode; pGraph_MouseMove adds the cursor's X
        /// days to it.
        /// </summary>
        private DateTime _date;
        private DateTime[] _id;
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            // components owns the tool tip and both timers.
            if (disposing) if (components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDrift));
            this.pGraph = new Pelbenor.PGraph();
            this.groupBoxGraph = new System.Windows.Forms.GroupBox();
            this.holor1 = new Pelbenor.Holor();
            this.holor2 = new Pelbenor.Holor();
            this.huttonZoom = new Pelbenor.Hutton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.comboBoxElement = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.textBoxStandard = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxDeviation = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.huttonClose = new Pelbenor.Hutton();
            this.huttonHelp = new Pelbenor.Hutton();
            this.hider = new Pelbenor.Hider();
            this.groupBoxPoints = new System.Windows.Forms.GroupBox();
            this.listBoxPoints = new System.Windows.Forms.ListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkBoxTime = new System.Windows.Forms.CheckBox();
            this.timerStandard = new System.Windows.Forms.Timer(this.components);
            this.timerDeviation = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pGraph)).BeginInit();
            this.groupBoxGraph.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.holor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor2)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.hider.SuspendLayout();
            this.groupBoxPoints.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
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
            // groupBoxGraph
            // 
            resources.ApplyResources(this.groupBoxGraph, "groupBoxGraph");
            this.groupBoxGraph.Controls.Add(this.pGraph);
            this.groupBoxGraph.Controls.Add(this.holor1);
            this.groupBoxGraph.Controls.Add(this.holor2);
            this.groupBoxGraph.Controls.Add(this.huttonZoom);
            this.groupBoxGraph.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxGraph.Name = "groupBoxGraph";
            this.groupBoxGraph.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxGraph, resources.GetString("groupBoxGraph.ToolTip"));
            // 
            // holor1
            // 
            resources.ApplyResources(this.holor1, "holor1");
            this.holor1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.holor1.Name = "holor1";
            this.holor1.TabStop = false;
            this.toolTip.SetToolTip(this.holor1, resources.GetString("holor1.ToolTip"));
            this.holor1.HelpEvent += new Pelbenor.Holor.HelpDelegate(this.hutton_HelpEvent);
            this.holor1.BackColorChanged += new EventHandler(holor1_BackColorChanged);
            // 
            // holor2
            // 
            resources.ApplyResources(this.holor2, "holor2");
            this.holor2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.holor2.Name = "holor2";
            this.holor2.TabStop = false;
            this.toolTip.SetToolTip(this.holor2, resources.GetString("holor2.ToolTip"));
            this.holor2.HelpEvent += new Pelbenor.Holor.HelpDelegate(this.hutton_HelpEvent);
            this.holor2.BackColorChanged += new EventHandler(holor2_BackColorChanged);
            // 
            // huttonZoom
            // 
            resources.ApplyResources(this.huttonZoom, "huttonZoom");
            this.huttonZoom.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonZoom.Name = "huttonZoom";
            this.toolTip.SetToolTip(this.huttonZoom, resources.GetString("huttonZoom.ToolTip"));
            this.huttonZoom.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonZoom.Click += new EventHandler(huttonZoom_Click);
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
            this.radioButton3.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Checked = true;
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.toolTip.SetToolTip(this.radioButton1, resources.GetString("radioButton1.ToolTip"));
            this.radioButton1.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.toolTip.SetToolTip(this.radioButton2, resources.GetString("radioButton2.ToolTip"));
            this.radioButton2.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
            // 
            // radioButton4
            // 
            resources.ApplyResources(this.radioButton4, "radioButton4");
            this.radioButton4.Name = "radioButton4";
            this.toolTip.SetToolTip(this.radioButton4, resources.GetString("radioButton4.ToolTip"));
            this.radioButton4.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.comboBoxElement);
            this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox4, resources.GetString("groupBox4.ToolTip"));
            // 
            // comboBoxElement
            // 
            resources.ApplyResources(this.comboBoxElement, "comboBoxElement");
            this.comboBoxElement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxElement.Name = "comboBoxElement";
            this.toolTip.SetToolTip(this.comboBoxElement, resources.GetString("comboBoxElement.ToolTip"));
            this.comboBoxElement.SelectedIndexChanged += new EventHandler(comboBoxElement_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.textBoxStandard);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.textBoxDeviation);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
            // 
            // textBoxStandard
            // 
            resources.ApplyResources(this.textBoxStandard, "textBoxStandard");
            this.textBoxStandard.Name = "textBoxStandard";
            this.toolTip.SetToolTip(this.textBoxStandard, resources.GetString("textBoxStandard.ToolTip"));
            this.textBoxStandard.TextChanged += new EventHandler(textBoxStandard_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // textBoxDeviation
            // 
            resources.ApplyResources(this.textBoxDeviation, "textBoxDeviation");
            this.textBoxDeviation.Name = "textBoxDeviation";
            this.toolTip.SetToolTip(this.textBoxDeviation, resources.GetString("textBoxDeviation.ToolTip"));
            this.textBoxDeviation.TextChanged += new EventHandler(textBoxDeviation_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // statusBar
            // 
            resources.ApplyResources(this.statusBar, "statusBar");
            this.statusBar.Name = "statusBar";
            this.toolTip.SetToolTip(this.statusBar, resources.GetString("statusBar.ToolTip"));
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.huttonClose);
            this.groupBox5.Controls.Add(this.huttonHelp);
            this.groupBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox5, resources.GetString("groupBox5.ToolTip"));
            // 
            // huttonClose
            // 
            resources.ApplyResources(this.huttonClose, "huttonClose");
            this.huttonClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonClose.Name = "huttonClose";
            this.toolTip.SetToolTip(this.huttonClose, resources.GetString("huttonClose.ToolTip"));
            this.huttonClose.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonClose.Click += new EventHandler(huttonClose_Click);
            // 
            // huttonHelp
            // 
            resources.ApplyResources(this.huttonHelp, "huttonHelp");
            this.huttonHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonHelp.Name = "huttonHelp";
            this.toolTip.SetToolTip(this.huttonHelp, resources.GetString("huttonHelp.ToolTip"));
            this.huttonHelp.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonHelp.Click += new EventHandler(huttonHelp_Click);
            // 
            // hider
            // 
            resources.ApplyResources(this.hider, "hider");
            this.hider.Controls.Add(this.groupBoxPoints);
            this.hider.IsReduced = false;
            this.hider.Name = "hider";
            this.toolTip.SetToolTip(this.hider, resources.GetString("hider.ToolTip"));
            this.hider.IsReducedChanged += new EventHandler(hider_IsReducedChanged);
            // 
            // groupBoxPoints
            // 
            resources.ApplyResources(this.groupBoxPoints, "groupBoxPoints");
            this.groupBoxPoints.Controls.Add(this.listBoxPoints);
            this.groupBoxPoints.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxPoints.Name = "groupBoxPoints";
            this.groupBoxPoints.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxPoints, resources.GetString("groupBoxPoints.ToolTip"));
            // 
            // listBoxPoints
            // 
            resources.ApplyResources(this.listBoxPoints, "listBoxPoints");
            this.listBoxPoints.Name = "listBoxPoints";
            this.toolTip.SetToolTip(this.listBoxPoints, resources.GetString("listBoxPoints.ToolTip"));
            this.listBoxPoints.DoubleClick += new EventHandler(listBoxPoints_DoubleClick);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.checkBoxTime);
            this.panel1.Controls.Add(this.groupBoxGraph);
            this.panel1.Controls.Add(this.groupBox3);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.groupBox5);
            this.panel1.Controls.Add(this.groupBox4);
            this.panel1.Name = "panel1";
            this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
            // 
            // checkBoxTime
            // 
            resources.ApplyResources(this.checkBoxTime, "checkBoxTime");
            this.checkBoxTime.Name = "checkBoxTime";
            this.toolTip.SetToolTip(this.checkBoxTime, resources.GetString("checkBoxTime.ToolTip"));
            this.checkBoxTime.CheckedChanged += new EventHandler(checkBoxTime_CheckedChanged);
            // 
            // timerStandard
            // 
            this.timerStandard.Interval = 1000;
            this.timerStandard.Tick += new EventHandler(timerStandard_Tick);
            // 
            // timerDeviation
            // 
            this.timerDeviation.Interval = 1000;
            this.timerDeviation.Tick += new EventHandler(timerDeviation_Tick);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.hider);
            this.Controls.Add(this.statusBar);
            this.MinimizeBox = false;
            this.Name = "FormDrift";
            this.ShowInTaskbar = false;
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Closing += new CancelEventHandler(FormDrift_Closing);
            this.Move += new EventHandler(FormDrift_Move);
            this.Resize += new EventHandler(FormDrift_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pGraph)).EndInit();
            this.groupBoxGraph.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.holor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor2)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.hider.ResumeLayout(false);
            this.groupBoxPoints.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Redraw graph.
        /// </summary>
        /// <param name="zoom">Zoom is required.</param>
        private void Redraw(bool zoom)
        {
            // Set axis label.
            if (_state.Time) pGraph.NameX = Lngo.Txt("FormDrift.ortXtime");
            else pGraph.NameX = Lngo.Txt("FormDrift.ortX");
            // Fixed value.
            try
            {
                // A comma is turned into a dot so either decimal separator parses under
                // App.NumberFormat.
                double v = Double.Parse(textBoxStandard.Text.Replace(',', '.'), App.NumberFormat);
                // Throwing reuses the catch path, so a value outside 0 up to but not including
                // 1000 is treated like unparsable text.
                if (Double.IsNaN(v) || v < 0.0 || v >= 1000) throw new Exception();
                _standard = v;
            }
            catch
            {
                // Resetting the text fires TextChanged again, so a corrected value is redrawn
                // after the next timer tick; this call draws nothing.
                textBoxStandard.Text = _standard.ToString("F3", App.NumberFormat);
                return;
            }

            // Uncentainty.
            try
            {
                double v = Double.Parse(textBoxDeviation.Text.Replace(',', '.'), App.NumberFormat);
                // The deviation is a percentage, accepted from 1 up to but not including 50.
                if (Double.IsNaN(v) || v < 1.0 || v >= 50) throw new Exception();
                _deviation = v;
            }
            catch
            {
                textBoxDeviation.Text = _deviation.ToString("F3", App.NumberFormat);
                return;
            }

            // Get results.
            ArrayList p = new ArrayList();
            // max and min start at opposite extremes, so the first plotted value sets both.
            double max = Double.MinValue;
            double min = Double.MaxValue;
            // Despite the name, this ends as the largest X plotted; it is the right end of the
            // three reference lines and the X span when zooming.
            double min1 = Double.MinValue;
            bool bInit = false;
            listBoxPoints.BeginUpdate();
            listBoxPoints.Items.Clear();
            for (int i = 0; i < _id.Length; i++)
            {
                // NaN and values of 1000 or more are skipped for both the list and the graph.
                double d = _val[_channel][i];
                if (!Double.IsNaN(d) && d < 1000)
                {
                    // The value is converted to the selected element's units before it is listed,
                    // so list entries and the standard are in the same units.
                    d *= Units.GetElementsListFactor(_channel, comboBoxElement.SelectedIndex);
                    listBoxPoints.Items.Add(d.ToString("F3", App.NumberFormat));
                    if (d > max) max = d;
                    if (d < min) min = d;
                    if (!_state.Time)
                    {
                        // Points are numbered 1..n over plotted values only, so skipped results
                        // leave no gaps.
                        double x = p.Count + 1;
                        if (min1 < x) min1 = x;
                        p.Add(new PGraph.PGraphPoint(x, d, true));
                    }
                    else
                    {
                        if (!bInit)
                        {
                            bInit = true;
                            // _id is sorted ascending, so this is the date of the earliest plotted
                            // result.
                            _date = _id[i].Date;
                        }
                        // Ticks are 100 ns, so dividing by 1e7 gives seconds and the rest gives
                        // days; a result at 18:00 on that first day gives x = 0.75.
                        double x = (_id[i].Ticks - _date.Ticks) / 1.0E7 / 60.0 / 60.0 / 24.0;
                        if (min1 < x) min1 = x;
                        p.Add(new PGraph.PGraphPoint(x, d, true));
                    }
                }
            }
            listBoxPoints.EndUpdate();

            // With nothing to plot the graph is emptied and the zoom is left as it was.
            if (p.Count == 0) pGraph.Load(null, 0, 0);
            else
            {
                // For standard 10 and deviation 2 the band runs from 9.8 to 10.2.
                double lower = _standard - _deviation * _standard / 100.0;
                double higer = _standard + _deviation * _standard / 100.0;
                // The Y range is widened to include the band, so the limits stay on screen after
                // zooming.
                if (min > lower) min = lower;
                if (max < higer) max = higer;

                // Index order matches the colour order set in holor2_BackColorChanged: standard,
                // lower, upper, then data.
                PGraph.PGraphPoint[][] pp = new PGraph.PGraphPoint[4][];
                pp[3] = (PGraph.PGraphPoint[])p.ToArray(typeof(PGraph.PGraphPoint));

                pp[0] = new PGraph.PGraphPoint[2];
                pp[0][0] = new PGraph.PGraphPoint(0, _standard, false);
                pp[0][1] = new PGraph.PGraphPoint(min1, _standard, false);

                pp[1] = new PGraph.PGraphPoint[2];
                pp[1][0] = new PGraph.PGraphPoint(0, lower, false);
                pp[1][1] = new PGraph.PGraphPoint(min1, lower, false);

                pp[2] = new PGraph.PGraphPoint[2];
                pp[2][0] = new PGraph.PGraphPoint(0, higer, false);
                pp[2][1] = new PGraph.PGraphPoint(min1, higer, false);

                pGraph.Load(pp, min1, 0);

                if (zoom)
                {
                    // Adds a 5% margin on each side; with min1 = 20 the view runs from -1 to 21.
                    pGraph.ZeroX = -min1 * 0.05;
                    pGraph.ZoomX = min1 * 1.1;
                    pGraph.ZeroY = min - (max - min) * 0.05;
                    pGraph.ZoomY = (max - min) * 1.1;
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ids">The list of identifier results.</param>
        public FormDrift(DateTime[] ids)
        {
            //
            // Windows Form Designer support
            //
            InitializeComponent();

            //
            // Additional constructor code
            //
            hider.Init();
            Icon = App.Icon;

            _state = Profile.Instance.FormDriftState;
            Location = new Point(_state.Left, _state.Top);
            // The saved size is never allowed below the form's minimum.
            Size = new Size(Math.Max(_state.Width, MinimumSize.Width), Math.Max(_state.Height, MinimumSize.Height));
            if (_state.Maximized) WindowState = FormWindowState.Maximized;
            holor1.BackColor = Color.FromArgb(_state.Color1);
            holor2.BackColor = Color.FromArgb(_state.Color2);
            hider.IsReduced = _state.Reduced;

            pGraph.GridY = new double[] { 0.001, 0.01, 0.1, 1, 10, 100 };
            pGraph.GridX = new double[] { 1, 10, 100, 1000 };
            pGraph.ZoomLimits(36600, 500, 0.001, 0.001);
            pGraph.NameY = Lngo.Txt("FormDrift.ortY");

            // Get results.
            ArrayList p_id = new ArrayList(ids);
            // DateTime values sort chronologically, so _id is in time order.
            p_id.Sort();
            _id = (DateTime[])p_id.ToArray(typeof(DateTime));

            // Only buttons for existing channels are made visible and given names.
            RadioButton[] rb = new RadioButton[4] { radioButton1, radioButton2, radioButton3, radioButton4 };
            for (int ch = 0; ch < Channel.Instance.Count; ch++)
            {
                rb[ch].Visible = true;
                rb[ch].Text = Channel.Instance.ChannelName(ch);
                _val[ch] = new double[ids.Length];
                for (int i = 0; i < ids.Length; i++)
                {
                    // Each value comes from the current device's results row keyed by that
                    // timestamp.
                    _val[ch][i] = (double)Devices.Current.Results.Rows.Find(_id[i])[Extension.AddIndex("channel", ch)];
                }
            }
            comboBoxElement.DataSource = Units.GetElementsList(_channel);
            comboBoxElement.SelectedIndex = Units.GetElementsIndex(_channel);
            // The initial standard is channel 0's value for ids[0], the first id as passed in
            // rather than the earliest, scaled to the selected element.
            textBoxStandard.Text = ((double)Devices.Current.Results.Rows.Find(ids[0])[Extension.AddIndex("channel", 0)]
                * Units.GetElementsListFactor(_channel, comboBoxElement.SelectedIndex)).ToString("F3", App.NumberFormat);
            // A deviation of 1 percent.
            textBoxDeviation.Text = "1";
            // This fires CheckedChanged, and so Redraw(true), only when the saved mode differs
            // from the box's current state.
            checkBoxTime.Checked = _state.Time;
        }

        //==============
        //Form and Menus
        //==============

        /// <summary>
        /// Position of form is being changed.
        /// </summary>
        private void FormDrift_Move(object sender, EventArgs e)
        {
            // Bounds are recorded only in the normal state, so a maximized size never replaces the
            // restored one.
            if (WindowState == FormWindowState.Normal)
            {
                _state.Left = Left;
                _state.Top = Top;
            }
        }

        /// <summary>
        /// Size of form is being changed.
        /// </summary>
        private void FormDrift_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
            {
                _state.Width = Width;
                _state.Height = Height;
            }
            // Keeps the points list the same height as the graph.
            groupBoxPoints.Height = groupBoxGraph.Height;
        }

        /// <summary>
        /// Form is being closed.
        /// </summary>
        private void FormDrift_Closing(object sender, CancelEventArgs e)
        {
            _state.Maximized = (WindowState == FormWindowState.Maximized);
        }

        private void hutton_HelpEvent(object sender, String id)
        {
            // The id is looked up as a text key; the result is shown in the status bar and used as
            // the sender's tool tip.
            String str = Lngo.Txt(id);
            statusBar.Text = str;
            toolTip.SetToolTip(sender as Control, str);
        }

        // Checked RadioButton.
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires for both the button losing the check and the one gaining it, so
            // this can run twice; the second run sees the same checked button.
            if (radioButton1.Checked) _channel = 0;
            if (radioButton2.Checked) _channel = 1;
            if (radioButton3.Checked) _channel = 2;
            if (radioButton4.Checked) _channel = 3;
            // The element list depends on the channel and is reset before Redraw so the unit
            // factor matches.
            comboBoxElement.DataSource = Units.GetElementsList(_channel);
            comboBoxElement.SelectedIndex = Units.GetElementsIndex(_channel);
            Redraw(false);
        }

        /// <summary>
        /// Button Hutton Zoom is being clicked.
        /// </summary>
        private void huttonZoom_Click(object sender, EventArgs e)
        {
            Redraw(true);
        }

        /// <summary>
        /// Background color is being changed.
        /// </summary>
        private void holor1_BackColorChanged(object sender, EventArgs e)
        {
            pGraph.ColorBackground = holor1.BackColor;
            _state.Color1 = holor1.BackColor.ToArgb();
        }

        /// <summary>
        /// Line color is being changed. Only line color is being changed.
        /// </summary>
        private void holor2_BackColorChanged(object sender, EventArgs e)
        {
            // Colours follow the series order built in Redraw; only the data series takes the
            // user's colour.
            pGraph.Colors = new Color[] { Color.Black, Color.DarkGray, Color.DarkGray, holor2.BackColor };
            _state.Color2 = holor2.BackColor.ToArgb();
        }

        /// <summary>
        /// The mouse was moved over graph.
        /// </summary>
        private void pGraph_MouseMove(object sender, MouseEventArgs e)
        {
            String str = "?";
            if (!_state.Time)
            {
                // In order mode X is shown as a whole result number.
                str = string.Format
                    (
                        "{0}   {1}",
                        (int)pGraph.Mouse2PosX(e.X),
                        (pGraph.Mouse2PosY(e.Y)).ToString("F3", App.NumberFormat)
                    );
            }
            else
            {
                // Adding days far outside the graph can exceed DateTime's range; the text then
                // stays "?".
                try
                {
                    str = string.Concat
                        (
                            _date.AddDays(pGraph.Mouse2PosX(e.X)).ToString(),
                            "   ",
                            (pGraph.Mouse2PosY(e.Y)).ToString("F3", App.NumberFormat)
                        );
                }
                catch {; }
            }
            // The tool tip is replaced only when its text differs, not on every mouse movement.
            if (str != toolTip.GetToolTip(sender as Control)) toolTip.SetToolTip(sender as Control, str);
            statusBar.Text = str;
        }

        /// <summary>
        /// HAS CHANGED: TEXT -> STANDARD VALUE.
        /// </summary>
        private void timerStandard_Tick(object sender, EventArgs e)
        {
            // The timer is one-shot: it stops itself, clears the pending colour and redraws.
            timerStandard.Enabled = false;
            textBoxStandard.ForeColor = SystemColors.WindowText;
            Redraw(false);
        }

        /// <summary>
        /// HAS CHANGED: TEXT -> DEVIATION.
        /// </summary>
        private void timerDeviation_Tick(object sender, EventArgs e)
        {
            timerDeviation.Enabled = false;
            textBoxDeviation.ForeColor = SystemColors.WindowText;
            Redraw(false);
        }

        /// <summary>
        /// TEXT IN STANDARD VALUE HAS CHANGED.
        /// </summary>
        private void textBoxStandard_TextChanged(object sender, EventArgs e)
        {
            // Disabling then enabling restarts the one-second countdown, so redrawing waits until
            // typing pauses; green marks an edit not yet applied.
            timerStandard.Enabled = false;
            timerStandard.Enabled = true;
            textBoxStandard.ForeColor = Color.Green;
        }

        /// <summary>
        /// TEXT IN DEVIATION HAS CHANGED.
        /// </summary>
        private void textBoxDeviation_TextChanged(object sender, EventArgs e)
        {
            timerDeviation.Enabled = false;
            timerDeviation.Enabled = true;
            textBoxDeviation.ForeColor = Color.Green;
        }

        /// <summary>
        /// Selected element.
        /// </summary>
        private void comboBoxElement_SelectedIndexChanged(object sender, EventArgs e)
        {
            Redraw(false);
        }

        private void hider_IsReducedChanged(object sender, EventArgs e)
        {
            _state.Reduced = hider.IsReduced;
        }

        private void huttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void huttonHelp_Click(object sender, EventArgs e)
        {
            Help.DisplayTopic(this);
        }

        private void listBoxPoints_DoubleClick(object sender, EventArgs e)
        {
            if (listBoxPoints.SelectedIndex > -1)
            {
                // The copied text goes through the same delayed path as typing.
                textBoxStandard.Text = listBoxPoints.Items[listBoxPoints.SelectedIndex].ToString();
            }
        }

        private void checkBoxTime_CheckedChanged(object sender, EventArgs e)
        {
            _state.Time = checkBoxTime.Checked;
            // The X axis changes units, so the view is re-zoomed to fit.
            Redraw(true);
        }
    }
}
