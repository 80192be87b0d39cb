namespace Pelbenor
{
    public class FormFractions : System.Windows.Forms.Form
    {
        public class Properties : ConfigRoot, IPrintProperties
        {
            #region Properties

            [System.ComponentModel.Category("UI")]
            [System.ComponentModel.Editor(typeof(EditorGraphPosition), typeof(System.Drawing.Design.UITypeEditor))]
            public GraphPosition GraphBounds
            {
                get { return _graphBounds; }
                set { _graphBounds = value; OnChanged(); }
            }

            [System.ComponentModel.Category("UI")]
            [System.ComponentModel.TypeConverter(typeof(ConverterBoolOnOff))]
            public bool DrawLogo
            {
                get { return _drawLogo; }
                set { _drawLogo = value; OnChanged(); }
            }

            [System.ComponentModel.Category("Fonts")]
            [System.ComponentModel.Editor(typeof(EditorReportFont), typeof(System.Drawing.Design.UITypeEditor))]
            public ReportFont FontText
            {
                get { return _fontText; }
                set { _fontText = value; OnChanged(); }
            }

            [System.ComponentModel.Category("Fonts")]
            [System.ComponentModel.Editor(typeof(EditorReportFont), typeof(System.Drawing.Design.UITypeEditor))]
            public ReportFont FontLogo
            {
                get { return _fontLogo; }
                set { _fontLogo = value; OnChanged(); }
            }

            #endregion

            #region Members

            private GraphPosition _graphBounds = null;
            private bool _drawLogo = true;
            private ReportFont _fontText = null;
            private ReportFont _fontLogo = null;

            #endregion

            #region IPrintProperties

            public void OnChanged() 
            { 
                FormPreview.Reassign();
            }

            #endregion

        
            #region Methods
        
            public void BoundsReset() { _graphBounds = null; }

            #endregion

        }

        #region FormState

        [System.Xml.Serialization.XmlType("FormFractionsState")]
        public class FormState
        {
            public int Left = 100;
            public int Top = 100;
            public int Width = 1;
            public int Height = 1;
            public bool Maximized = false;
            public int Color1 = System.Drawing.Color.Silver.ToArgb();
            public int Color2 = System.Drawing.Color.Green.ToArgb();
            public bool Power = false;
            public bool Substract = false;
        }
        #endregion

        #region Members
        private FormState _state = null;

        private BLOBBase _blob;
        private System.DateTime _id;
        private System.DateTime[] _ids;

        private int _channel = 0;
        private bool _modeAdd = true;
        private int[] _points = new int[0];
        private double[] _results = new double[0];
        private bool _dragOn = false;
        private int _dragX = 0;
        private Properties _properties = new Properties();
        private System.Drawing.Printing.PrintDocument _print = new System.Drawing.Printing.PrintDocument();
        #endregion
        
        #region Constructor

        public FormFractions(System.DateTime id, System.DateTime[] ids)
        {
            InitializeComponent();

            _print.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(_print_PrintPage);
            _print.PrinterSettings.FromPage = 1;
            _print.PrinterSettings.ToPage = 1;
            _print.PrinterSettings.MinimumPage = 1;
            _print.PrinterSettings.MaximumPage = 1;

            Icon = App.Icon;

            _id = id;
            _blob = Devices.Current.GetBLOB(id);
            _ids = ids;

            flowLayoutPanelIds.Visible = _ids != null && _ids.Length > 1;
            labelId.Text = Devices.Current.GetSampleDescription(id);

            _state = Profile.Instance.FormFractionsState;

            Location = new System.Drawing.Point(_state.Left, _state.Top);
            Size = new System.Drawing.Size(System.Math.Max(_state.Width, MinimumSize.Width), System.Math.Max(_state.Height, MinimumSize.Height));
            if (_state.Maximized) WindowState = System.Windows.Forms.FormWindowState.Maximized;

            holor1.BackColor = System.Drawing.Color.FromArgb(_state.Color1);
            holor2.BackColor = System.Drawing.Color.FromArgb(_state.Color2);

            pGraph.GridX = new double[] { 10.00, 30.00, 60.0, 300.00 };
            pGraph.GridY = new double[] { 0.001, 0.01, 0.1, 0.5, 1.00, 10.00, 100.00 };
            pGraph.ZoomLimits(3000.00, 1000.00, 1.00, 0.001);
            pGraph.NameX = Lngo.Txt("FormFractions.ortX");
            pGraph.NameY = Lngo.Txt("FormFractions.ortY");

            if (Channel.Instance.IsChannel(0)) { radioButton1.Visible = true; radioButton1.Text = Channel.Instance.ChannelName(0); }
            if (Channel.Instance.IsChannel(1)) { radioButton2.Visible = true; radioButton2.Text = Channel.Instance.ChannelName(1); }
            if (Channel.Instance.IsChannel(2)) { radioButton3.Visible = true; radioButton3.Text = Channel.Instance.ChannelName(2); }
            if (Channel.Instance.IsChannel(3)) { radioButton4.Visible = true; radioButton4.Text = Channel.Instance.ChannelName(3); }

            comboBoxElement.DataSource = Units.GetElementsList(_channel);
            comboBoxElement.SelectedIndex = Units.GetElementsIndex(_channel);

            checkBoxPower.Visible = ChildPower.IsAvailable;
            checkBoxPower.Checked = _state.Power;

            checkBoxSubstract.Checked = _state.Substract;

            Redraw(true);
        }

        #endregion
        
        #region Methods

        private void Redraw(bool zoom)
        {
            PGraph.PGraphPoint[][] data = new PGraph.PGraphPoint[_points.Length + 4][];
            if (_blob.Data[_channel] != null)
            {
                data[0] = new PGraph.PGraphPoint[2];
                data[0][0] = new PGraph.PGraphPoint(0.00, _blob.Averages[_channel], false);
                data[0][1] = new PGraph.PGraphPoint(_blob.TimeMax * 2, _blob.Averages[_channel], false);
                // Массив данных
                data[1] = new PGraph.PGraphPoint[_blob.Data[_channel].Length];
                for (int p = 0; p < _blob.Data[_channel].Length; p++) data[1][p] = new PGraph.PGraphPoint(p / 2.00, _blob.Data[_channel][p], false);
                // Температура
                if (Devices.Current is CW801 || Devices.Current is CW802)
                {
                    int[] t = null;
                    if (Devices.Current is CW801) t = ((CW801.BLOB)(object)_blob).Temperature;
                    if (Devices.Current is CW802) t = ((CW802.BLOB)(object)_blob).Temperature;
                    double x = 0.00;
                    if (t != null) data[2] = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(t, o => new PGraph.PGraphPoint(x += 0.50, o / 100.00)));
                }
                // Поправка
                if (_state.Substract)
                {
                    data[3] = new PGraph.PGraphPoint[_points.Length + 1];
                    data[3][0] = new PGraph.PGraphPoint(0.00, 0.00, false);
                    for (int p = 0; p < _points.Length; p++) data[3][p + 1] = new PGraph.PGraphPoint(_points[p] / 2.0, _blob.Data[_channel].Length > _points[p] ? _blob.Data[_channel][_points[p]] : 0.00, false);
                }
            }
            // Точки разделения
            for (int n = 0; n < _points.Length; n++)
            {
                data[n + 4] = new PGraph.PGraphPoint[2];
                data[n + 4][0] = new PGraph.PGraphPoint(_points[n] / 2.00, 0.00, false);
                data[n + 4][1] = new PGraph.PGraphPoint(_points[n] / 2.00, 10.00, false);
            }
            // Дочерняя энергия
            if (ChildPower.IsAvailable && checkBoxPower.Checked)
            {
                PGraph.PGraphPoint[][] d = ChildPower.GetPoints();
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                foreach (PGraph.PGraphPoint[] i in data) list.Add(i);
                foreach (PGraph.PGraphPoint[] i in d) 
                { 
                    for (int n = ChildPower.NegativeOffset, p = 0; p < i.Length; p++) i[p].X -= n;
                    list.Add(i);
                }
                data = (PGraph.PGraphPoint[][])list.ToArray(typeof(PGraph.PGraphPoint[]));
                pGraph.Colors = new System.Drawing.Color[data.Length];
                for (int i = 0; i < pGraph.Colors.Length; i++) pGraph.Colors[i] = System.Drawing.Color.Black;
                pGraph.Colors[1] = System.Drawing.Color.FromArgb(_state.Color2); 
                pGraph.Colors[2] = System.Drawing.Color.Red;
                pGraph.Colors[pGraph.Colors.Length - 4] = System.Drawing.Color.FromArgb(Profile.Instance.ChildPowerState.Color1);
                pGraph.Colors[pGraph.Colors.Length - 3] = System.Drawing.Color.FromArgb(Profile.Instance.ChildPowerState.Color2);
                pGraph.Colors[pGraph.Colors.Length - 2] = System.Drawing.Color.FromArgb(Profile.Instance.ChildPowerState.Color3);
                pGraph.Colors[pGraph.Colors.Length - 1] = System.Drawing.Color.FromArgb(Profile.Instance.ChildPowerState.Color4);
            }
            // График
            pGraph.Load(data, _blob.TimeMax, 10.00);
            if (zoom)
            {
                pGraph.ZeroX = -_blob.TimeMax * 0.05;
                pGraph.ZoomX = _blob.TimeMax * 1.10;
                pGraph.ZeroY = -0.50;
                pGraph.ZoomY = 11.00;
            }
            // Результаты
            listBoxResults.BeginUpdate();
            listBoxResults.Items.Clear();

            double[][] data1 = Common.DecodeForCalculation(_blob.Data);
            double[] data2 = new double[data1[_channel] != null ? data1[_channel].Length : 0];

            if (_state.Substract && data1[_channel] != null)
            {
                double b = 0;
                int xa = 0;
                double k = 0;
                for (int j = 0, i = 0; i < data1[_channel].Length; i++)
                {
                    if (i >= xa)
                    {
                        if (j >= _points.Length) break;
                        b = data1[_channel][i];
                        xa = _points[j];
                        k = ((xa >= data1[_channel].Length ? 0.0 : data1[_channel][xa]) - b) / (xa - i);
                        j++;
                    }
                    data2[i] = b;
                    b += k;
                }
            }

            double factor = Factor.CalculateResult(data1[_channel], _blob.Factors[_channel].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);

            double elementsListFactor = Units.GetElementsListFactor(_channel, comboBoxElement.SelectedIndex);
            double range = _blob.Results[_channel] * elementsListFactor;

            int zz = 0;
            System.Collections.ArrayList list2 = new System.Collections.ArrayList();
            _results = new double[_points.Length + 1];
            for (int iii = 0; iii < _points.Length; iii++)
            {
                list2.Clear();
                while (zz <= _points[iii])
                {
                    if (data1[_channel] != null && zz < data1[_channel].Length) list2.Add(data1[_channel][zz] - (_state.Substract ? data2[zz] : 0.00));
                    zz++;
                }
                zz--;
                double result = Factor.CalculateResult((double[])list2.ToArray(typeof(double)), _blob.Factors[_channel].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
                result /= (factor / range);
                _results[iii] = result;
                // Учитываем особенности SurfacePet
                listBoxResults.Items.Add(Devices.Current.GetConfig() is Common.ISurfaceSpecial ? FormatX.Format(result) : FormatResult.Format(result));
            }
            list2.Clear();
            if (data1[_channel] != null) while (zz < data1[_channel].Length) list2.Add(data1[_channel][zz++] - (_state.Substract ? data2[zz - 1] : 0.00));
            double result2 = Factor.CalculateResult((double[])list2.ToArray(typeof(double)), _blob.Factors[_channel].Linearity, 1.0, 1.0, 1.0, null, 0.0, 100.0);
            result2 /= (factor / range);
            _results[_points.Length] = result2;
            // Учитываем особенности SurfacePet
            listBoxResults.Items.Add(Devices.Current.GetConfig() is Common.ISurfaceSpecial ? FormatX.Format(result2) : FormatResult.Format(result2));

            listBoxResults.SelectedIndex = 0;

            listBoxResults.EndUpdate();
        }

        #endregion
        
        #region Clean up
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        private void hutton_HelpEvent(object sender, string id)
        {
            string text = Lngo.Txt(id);
            statusBar.Text = text;
            toolTip.SetToolTip(sender as System.Windows.Forms.Control, text);
        }

        #region Windows Form Designer generated code
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFractions));
            this.pGraph = new Pelbenor.PGraph();
            this.huttonClose = new Pelbenor.Hutton();
            this.holor1 = new Pelbenor.Holor();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.pictureBoxFractions = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanelIds = new System.Windows.Forms.FlowLayoutPanel();
            this.huttonPrevious = new Pelbenor.Hutton();
            this.huttonNext = new Pelbenor.Hutton();
            this.labelId = new System.Windows.Forms.Label();
            this.holor2 = new Pelbenor.Holor();
            this.huttonZoom = new Pelbenor.Hutton();
            this.huttonPrint = new Pelbenor.Hutton();
            this.huttonExcel = new Pelbenor.Hutton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.huttonHelp = new Pelbenor.Hutton();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.comboBoxElement = new System.Windows.Forms.ComboBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.checkBoxSubstract = new System.Windows.Forms.CheckBox();
            this.listBoxResults = new System.Windows.Forms.ListBox();
            this.huttonDel = new Pelbenor.Hutton();
            this.huttonClear = new Pelbenor.Hutton();
            this.huttonAdd = new Pelbenor.Hutton();
            this.huttonEdit = new Pelbenor.Hutton();
            this.huttonAuto = new Pelbenor.Hutton();
            this.checkBoxPower = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pGraph)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFractions)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanelIds.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.holor2)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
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
            this.pGraph.ZeroX = 0D;
            this.pGraph.ZeroY = 0D;
            this.pGraph.ZoomX = 60D;
            this.pGraph.ZoomY = 10D;
            this.pGraph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pGraph_MouseMove);
            // 
            // huttonClose
            // 
            resources.ApplyResources(this.huttonClose, "huttonClose");
            this.huttonClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonClose.Name = "huttonClose";
            this.toolTip.SetToolTip(this.huttonClose, resources.GetString("huttonClose.ToolTip"));
            this.huttonClose.Click += new System.EventHandler(this.huttonClose_Click);
            // 
            // holor1
            // 
            resources.ApplyResources(this.holor1, "holor1");
            this.holor1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.holor1.Name = "holor1";
            this.holor1.TabStop = false;
            this.toolTip.SetToolTip(this.holor1, resources.GetString("holor1.ToolTip"));
            this.holor1.BackColorChanged += new System.EventHandler(this.holor1_BackColorChanged);
            // 
            // statusBar
            // 
            resources.ApplyResources(this.statusBar, "statusBar");
            this.statusBar.Name = "statusBar";
            this.toolTip.SetToolTip(this.statusBar, resources.GetString("statusBar.ToolTip"));
            // 
            // pictureBoxFractions
            // 
            resources.ApplyResources(this.pictureBoxFractions, "pictureBoxFractions");
            this.pictureBoxFractions.BackColor = System.Drawing.Color.White;
            this.pictureBoxFractions.Name = "pictureBoxFractions";
            this.pictureBoxFractions.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBoxFractions, resources.GetString("pictureBoxFractions.ToolTip"));
            this.pictureBoxFractions.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxFractions_Paint);
            this.pictureBoxFractions.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxFractions_MouseDown);
            this.pictureBoxFractions.MouseEnter += new System.EventHandler(this.pictureBoxFractions_MouseEnter);
            this.pictureBoxFractions.MouseLeave += new System.EventHandler(this.pictureBoxFractions_MouseLeave);
            this.pictureBoxFractions.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxFractions_MouseMove);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.flowLayoutPanelIds);
            this.groupBox1.Controls.Add(this.pGraph);
            this.groupBox1.Controls.Add(this.pictureBoxFractions);
            this.groupBox1.Controls.Add(this.holor1);
            this.groupBox1.Controls.Add(this.holor2);
            this.groupBox1.Controls.Add(this.huttonZoom);
            this.groupBox1.Controls.Add(this.huttonPrint);
            this.groupBox1.Controls.Add(this.huttonExcel);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // flowLayoutPanelIds
            // 
            resources.ApplyResources(this.flowLayoutPanelIds, "flowLayoutPanelIds");
            this.flowLayoutPanelIds.Controls.Add(this.huttonPrevious);
            this.flowLayoutPanelIds.Controls.Add(this.huttonNext);
            this.flowLayoutPanelIds.Controls.Add(this.labelId);
            this.flowLayoutPanelIds.Name = "flowLayoutPanelIds";
            this.toolTip.SetToolTip(this.flowLayoutPanelIds, resources.GetString("flowLayoutPanelIds.ToolTip"));
            // 
            // huttonPrevious
            // 
            resources.ApplyResources(this.huttonPrevious, "huttonPrevious");
            this.huttonPrevious.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonPrevious.Name = "huttonPrevious";
            this.toolTip.SetToolTip(this.huttonPrevious, resources.GetString("huttonPrevious.ToolTip"));
            this.huttonPrevious.Click += new System.EventHandler(this.huttonPrevious_Click);
            // 
            // huttonNext
            // 
            resources.ApplyResources(this.huttonNext, "huttonNext");
            this.huttonNext.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonNext.Name = "huttonNext";
            this.toolTip.SetToolTip(this.huttonNext, resources.GetString("huttonNext.ToolTip"));
            this.huttonNext.Click += new System.EventHandler(this.huttonNext_Click);
            // 
            // labelId
            // 
            resources.ApplyResources(this.labelId, "labelId");
            this.labelId.Name = "labelId";
            this.toolTip.SetToolTip(this.labelId, resources.GetString("labelId.ToolTip"));
            // 
            // holor2
            // 
            resources.ApplyResources(this.holor2, "holor2");
            this.holor2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.holor2.Name = "holor2";
            this.holor2.TabStop = false;
            this.toolTip.SetToolTip(this.holor2, resources.GetString("holor2.ToolTip"));
            this.holor2.BackColorChanged += new System.EventHandler(this.holor2_BackColorChanged);
            // 
            // huttonZoom
            // 
            resources.ApplyResources(this.huttonZoom, "huttonZoom");
            this.huttonZoom.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonZoom.Name = "huttonZoom";
            this.toolTip.SetToolTip(this.huttonZoom, resources.GetString("huttonZoom.ToolTip"));
            this.huttonZoom.Click += new System.EventHandler(this.huttonZoom_Click);
            // 
            // huttonPrint
            // 
            resources.ApplyResources(this.huttonPrint, "huttonPrint");
            this.huttonPrint.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonPrint.Name = "huttonPrint";
            this.toolTip.SetToolTip(this.huttonPrint, resources.GetString("huttonPrint.ToolTip"));
            this.huttonPrint.Click += new System.EventHandler(this.huttonPrint_Click);
            // 
            // huttonExcel
            // 
            resources.ApplyResources(this.huttonExcel, "huttonExcel");
            this.huttonExcel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonExcel.Name = "huttonExcel";
            this.toolTip.SetToolTip(this.huttonExcel, resources.GetString("huttonExcel.ToolTip"));
            this.huttonExcel.Click += new System.EventHandler(this.huttonExcel_Click);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radioButton3);
            this.groupBox2.Controls.Add(this.radioButton1);
            this.groupBox2.Controls.Add(this.radioButton2);
            this.groupBox2.Controls.Add(this.radioButton4);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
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
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.huttonClose);
            this.groupBox3.Controls.Add(this.huttonHelp);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
            // 
            // huttonHelp
            // 
            resources.ApplyResources(this.huttonHelp, "huttonHelp");
            this.huttonHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonHelp.Name = "huttonHelp";
            this.toolTip.SetToolTip(this.huttonHelp, resources.GetString("huttonHelp.ToolTip"));
            this.huttonHelp.Click += new System.EventHandler(this.huttonHelp_Click);
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.comboBoxElement);
            this.groupBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox5, resources.GetString("groupBox5.ToolTip"));
            // 
            // comboBoxElement
            // 
            resources.ApplyResources(this.comboBoxElement, "comboBoxElement");
            this.comboBoxElement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxElement.Name = "comboBoxElement";
            this.toolTip.SetToolTip(this.comboBoxElement, resources.GetString("comboBoxElement.ToolTip"));
            this.comboBoxElement.SelectedIndexChanged += new System.EventHandler(this.comboBoxElement_SelectedIndexChanged);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.checkBoxSubstract);
            this.groupBox4.Controls.Add(this.listBoxResults);
            this.groupBox4.Controls.Add(this.huttonDel);
            this.groupBox4.Controls.Add(this.huttonClear);
            this.groupBox4.Controls.Add(this.huttonAdd);
            this.groupBox4.Controls.Add(this.huttonEdit);
            this.groupBox4.Controls.Add(this.huttonAuto);
            this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox4, resources.GetString("groupBox4.ToolTip"));
            // 
            // checkBoxSubstract
            // 
            resources.ApplyResources(this.checkBoxSubstract, "checkBoxSubstract");
            this.checkBoxSubstract.Name = "checkBoxSubstract";
            this.toolTip.SetToolTip(this.checkBoxSubstract, resources.GetString("checkBoxSubstract.ToolTip"));
            this.checkBoxSubstract.CheckedChanged += new System.EventHandler(this.checkBoxSubstract_CheckedChanged);
            // 
            // listBoxResults
            // 
            resources.ApplyResources(this.listBoxResults, "listBoxResults");
            this.listBoxResults.Name = "listBoxResults";
            this.toolTip.SetToolTip(this.listBoxResults, resources.GetString("listBoxResults.ToolTip"));
            // 
            // huttonDel
            // 
            resources.ApplyResources(this.huttonDel, "huttonDel");
            this.huttonDel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonDel.Name = "huttonDel";
            this.toolTip.SetToolTip(this.huttonDel, resources.GetString("huttonDel.ToolTip"));
            this.huttonDel.Click += new System.EventHandler(this.huttonDel_Click);
            // 
            // huttonClear
            // 
            resources.ApplyResources(this.huttonClear, "huttonClear");
            this.huttonClear.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonClear.Name = "huttonClear";
            this.toolTip.SetToolTip(this.huttonClear, resources.GetString("huttonClear.ToolTip"));
            this.huttonClear.Click += new System.EventHandler(this.huttonClear_Click);
            // 
            // huttonAdd
            // 
            resources.ApplyResources(this.huttonAdd, "huttonAdd");
            this.huttonAdd.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonAdd.Name = "huttonAdd";
            this.toolTip.SetToolTip(this.huttonAdd, resources.GetString("huttonAdd.ToolTip"));
            this.huttonAdd.Click += new System.EventHandler(this.huttonAdd_Click);
            // 
            // huttonEdit
            // 
            resources.ApplyResources(this.huttonEdit, "huttonEdit");
            this.huttonEdit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonEdit.Name = "huttonEdit";
            this.toolTip.SetToolTip(this.huttonEdit, resources.GetString("huttonEdit.ToolTip"));
            this.huttonEdit.Click += new System.EventHandler(this.huttonEdit_Click);
            // 
            // huttonAuto
            // 
            resources.ApplyResources(this.huttonAuto, "huttonAuto");
            this.huttonAuto.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonAuto.Name = "huttonAuto";
            this.toolTip.SetToolTip(this.huttonAuto, resources.GetString("huttonAuto.ToolTip"));
            this.huttonAuto.Click += new System.EventHandler(this.huttonAuto_Click);
            // 
            // checkBoxPower
            // 
            resources.ApplyResources(this.checkBoxPower, "checkBoxPower");
            this.checkBoxPower.Name = "checkBoxPower";
            this.toolTip.SetToolTip(this.checkBoxPower, resources.GetString("checkBoxPower.ToolTip"));
            this.checkBoxPower.CheckedChanged += new System.EventHandler(this.checkBoxPower_CheckedChanged);
            // 
            // FormFractions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.checkBoxPower);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusBar);
            this.MinimizeBox = false;
            this.Name = "FormFractions";
            this.ShowInTaskbar = false;
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FormFractions_Closing);
            this.Move += new System.EventHandler(this.FormFractions_Move);
            this.Resize += new System.EventHandler(this.FormFractions_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pGraph)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.holor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFractions)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.flowLayoutPanelIds.ResumeLayout(false);
            this.flowLayoutPanelIds.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.holor2)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private PGraph pGraph;
        private Hutton huttonClose;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.PictureBox pictureBoxFractions;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton4;
        private System.Windows.Forms.GroupBox groupBox3;
        private Hutton huttonHelp;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.ComboBox comboBoxElement;
        private Holor holor2;
        private Hutton huttonZoom;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.ListBox listBoxResults;
        private Hutton huttonDel;
        private Hutton huttonClear;
        private Hutton huttonAdd;
        private Hutton huttonEdit;
        private Hutton huttonAuto;
        private Hutton huttonPrint;
        private Hutton huttonExcel;
        private System.Windows.Forms.CheckBox checkBoxPower;
        private System.Windows.Forms.CheckBox checkBoxSubstract;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelIds;
        private Hutton huttonPrevious;
        private Hutton huttonNext;
        private System.Windows.Forms.Label labelId;
        private Holor holor1;

        private void FormFractions_Move(object sender, System.EventArgs e)
        {
            if (WindowState == System.Windows.Forms.FormWindowState.Normal)
            {
                _state.Left = Left;
                _state.Top = Top;
            }
        }

        private void FormFractions_Resize(object sender, System.EventArgs e)
        {
            if (WindowState == System.Windows.Forms.FormWindowState.Normal)
            {
                _state.Width = Width;
                _state.Height = Height;
            }
        }

        private void FormFractions_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _state.Maximized = WindowState == System.Windows.Forms.FormWindowState.Maximized;
        }

        private void pGraph_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            string t = string.Format("{0}   {1}", pGraph.Mouse2PosX(e.X).ToString("F3", App.NumberFormat), pGraph.Mouse2PosY(e.Y).ToString("F3", App.NumberFormat));
            if (t != toolTip.GetToolTip(sender as System.Windows.Forms.Control)) toolTip.SetToolTip(sender as System.Windows.Forms.Control, t);
            statusBar.Text = t;
        }

        private void pictureBoxFractions_MouseEnter(object sender, System.EventArgs e)
        {
            _dragOn = true;
        }

        private void pictureBoxFractions_MouseLeave(object sender, System.EventArgs e)
        {
            _dragOn = false;
            statusBar.Text = null;
            pictureBoxFractions.Invalidate();
        }

        private void pictureBoxFractions_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            statusBar.Text = string.Format("{0}", ((int)(pGraph.Mouse2PosX(e.X) * 2) / 2.0).ToString("F1", App.NumberFormat));
            _dragX = e.X;
            pictureBoxFractions.Invalidate();
        }

        private void pictureBoxFractions_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            System.Drawing.Graphics g = e.Graphics;
            System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, pictureBoxFractions.ClientRectangle.Width - 1, pictureBoxFractions.ClientRectangle.Height - 1);

            System.Drawing.Pen m = _dragOn ? System.Drawing.Pens.Black : System.Drawing.Pens.DarkGray;
            if (!_modeAdd) m = _dragOn ? System.Drawing.Pens.DarkRed : System.Drawing.Pens.Red;
            g.DrawRectangle(m, r);
            if (_dragOn) g.DrawLine(m, _dragX, 0, _dragX, pictureBoxFractions.ClientRectangle.Height);
        }

        private void pictureBoxFractions_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList(_points);
            int d = (int)(pGraph.Mouse2PosX(e.X) * 2);
            if (d <= _blob.TimeMax * 2 && d >= 1 && list.IndexOf(d) == -1)
            {
                if (_modeAdd)
                {
                    list.Add(d);
                    _properties.BoundsReset();
                }
                else
                {
                    int i = 0, xx = _blob.TimeMax * 2;
                    for (int n = 0; n < list.Count; n++) if (xx > System.Math.Abs(d - (int)list[n]))
                        {
                            i = (int)list[n];
                            xx = System.Math.Abs(d - i);
                        }
                    if (i != 0)
                    {
                        list.Remove(i);
                        list.Add(d);
                    }
                }
                list.Sort();
                _points = (int[])list.ToArray(typeof(int));
                Redraw(false);
            }
        }

        private void checkBoxPower_CheckedChanged(object sender, System.EventArgs e)
        {
            _state.Power = checkBoxPower.Checked;
            Redraw(true);
        }

        private void checkBoxSubstract_CheckedChanged(object sender, System.EventArgs e)
        {
            _state.Substract = checkBoxSubstract.Checked;
            Redraw(false);
        }

        private void comboBoxElement_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Redraw(false);
        }

        private void radioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            if (radioButton1.Checked) _channel = 0;
            if (radioButton2.Checked) _channel = 1;
            if (radioButton3.Checked) _channel = 2;
            if (radioButton4.Checked) _channel = 3;

            comboBoxElement.DataSource = Units.GetElementsList(_channel);
            comboBoxElement.SelectedIndex = Units.GetElementsIndex(_channel);

            Redraw(false);
        }

        private void holor1_BackColorChanged(object sender, System.EventArgs e)
        {
            pGraph.ColorBackground = holor1.BackColor;
            pictureBoxFractions.BackColor = holor1.BackColor;
            _state.Color1 = holor1.BackColor.ToArgb();
        }

        private void holor2_BackColorChanged(object sender, System.EventArgs e)
        {
            pGraph.Colors = new System.Drawing.Color[3];
            pGraph.Colors[0] = System.Drawing.Color.Black;
            pGraph.Colors[1] = holor2.BackColor;
            pGraph.Colors[2] = System.Drawing.Color.Red;
            _state.Color2 = holor2.BackColor.ToArgb();
            Redraw(false);
        }

        private void huttonAdd_Click(object sender, System.EventArgs e)
        {
            _modeAdd = true;
            pictureBoxFractions.Invalidate();
        }

        private void huttonAuto_Click(object sender, System.EventArgs e)
        {
            double dif = 0.05;
            if (_points.Length == 0 || System.Windows.Forms.MessageBox.Show(Lngo.Txt("FormFractions.Message.Auto.Text"), Lngo.Txt("FormFractions.Message.Auto.Caption"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
            {
                double[] data = _blob.Data[_channel];
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                for (int i = 0; data != null && i < data.Length; )
                {
                    double min, max;
                    for (min = max = data[i]; max - min < dif && i < data.Length; )
                    {
                        if (data[i] > max) max = min = data[i];
                        if (data[i] < min) min = data[i];
                        i++;
                    }
                    if (max - min < dif) break;
                    max = min;
                    int p = i;
                    for (; max - min < dif && i < data.Length; )
                    {
                        if (data[i] < min) { max = min = data[i]; p = i; }
                        if (data[i] > max) max = data[i];
                        i++;
                    }
                    if (max - min >= dif) list.Add(p);
                }
                _points = (int[])list.ToArray(typeof(int));
                Redraw(false);
                _properties.BoundsReset();
            }
        }

        private void huttonClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void huttonClear_Click(object sender, System.EventArgs e)
        {
            if (_points.Length != 0 && System.Windows.Forms.MessageBox.Show(Lngo.Txt("FormFractions.Message.Clear.Text"), Lngo.Txt("FormFractions.Message.Clear.Caption"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
            {
                _points = new int[0];
                Redraw(false);
                _properties.BoundsReset();
            }
        }

        private void huttonDel_Click(object sender, System.EventArgs e)
        {
            if (listBoxResults.SelectedIndex < _points.Length && System.Windows.Forms.MessageBox.Show(Lngo.Txt("FormFractions.Message.Delete.Text"), Lngo.Txt("FormFractions.Message.Delete.Caption"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
            {
                System.Collections.ArrayList list = new System.Collections.ArrayList(_points);
                list.RemoveAt(listBoxResults.SelectedIndex);
                _points = (int[])list.ToArray(typeof(int));
                Redraw(false);
                _properties.BoundsReset();
            }
        }

        private void huttonEdit_Click(object sender, System.EventArgs e)
        {
            _modeAdd = false;
            pictureBoxFractions.Invalidate();
        }

        private void huttonExcel_Click(object sender, System.EventArgs e)
        {
            System.Collections.Generic.List<System.Collections.Generic.List<object>> ss = new System.Collections.Generic.List<System.Collections.Generic.List<object>>();

            System.Collections.Generic.List<object> stack1 = new System.Collections.Generic.List<object>();
            ss.Add(stack1);
            stack1.Add("Fraction " + comboBoxElement.Text);
            for (int p = 0; p < _results.Length; p++) stack1.Add(p + 1);

            System.Collections.Generic.List<object> stack2 = new System.Collections.Generic.List<object>();
            ss.Add(stack2);
            stack2.Add(string.Format("Value [{0}]", comboBoxElement.Text));
            foreach (double i in _results) stack2.Add(i);

            System.Collections.Generic.List<object> stack3 = new System.Collections.Generic.List<object>();
            ss.Add(stack3);
            stack3.Add("Time [s]");
            foreach (int i in _points) stack3.Add(i / 2);
            stack3.Add(_blob.Ticks / 2);

            if (Devices.Current is CW801 || Devices.Current is CW802)
            {
                System.Collections.Generic.List<object> stack31 = new System.Collections.Generic.List<object>();
                ss.Add(stack31);
                stack31.Add("Temperature [°C]");
                int[] t = null;
                if (Devices.Current is CW801) t = ((CW801.BLOB)(object)_blob).Temperature;
                if (Devices.Current is CW802) t = ((CW802.BLOB)(object)_blob).Temperature;
                if (t != null)
                { 
                    foreach (int i in _points) stack31.Add(t[i]);
                    stack31.Add(System.Linq.Enumerable.Last(t));
                }
            }

            for (int p = 0, n = 0; p <= _points.Length; p++, n--)
            {
                System.Collections.Generic.List<object> stack5 = new System.Collections.Generic.List<object>();
                ss.Add(stack5);
                stack5.Add(string.Format("Data (Fraction {0})", p + 1));
                while (p < _points.Length && n <= _points[p] || p == _points.Length && n < (_blob.Data[_channel]?.Length).GetValueOrDefault())
                {
                    if (_blob.Data[_channel] != null && n < _blob.Data[_channel].Length) stack5.Add(_blob.Data[_channel][n]);
                    n++;
                }
            }

            Export.MicrosoftOfficeExcel(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(ss, o => o.ToArray())), true);
        }

        private void huttonHelp_Click(object sender, System.EventArgs e)
        {
            Help.DisplayTopic(this);
        }

        private void huttonNext_Click(object sender, System.EventArgs e)
        {
            for (int n = 0; n < _ids.Length; n++) if (_ids[n] == _id)
                {
                    _id = _ids[n == _ids.Length - 1 ? 0 : n + 1];
                    _blob = Devices.Current.GetBLOB(_id);
                    labelId.Text = Devices.Current.GetSampleDescription(_id);
                    Redraw(true);
                    break;
                }
        }

        private void huttonPrevious_Click(object sender, System.EventArgs e)
        {
            for (int n = 0; n < _ids.Length; n++) if (_ids[n] == _id)
                {
                    _id = _ids[n == 0 ? _ids.Length - 1 : n - 1];
                    _blob = Devices.Current.GetBLOB(_id);
                    labelId.Text = Devices.Current.GetSampleDescription(_id);
                    Redraw(true);
                    break;
                }
        }

        private void huttonPrint_Click(object sender, System.EventArgs e)
        {
            using (FormPreview form = new FormPreview())
            {
                FormPreview.Assign(_print, _properties);
                form.ShowDialog();
            }
        }

        private void huttonZoom_Click(object sender, System.EventArgs e)
        {
            Redraw(true);
        }

        private void _print_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            System.Drawing.Font font = new System.Drawing.Font(Font.FontFamily, Font.Size);
            if (_properties.FontLogo == null) _properties.FontLogo = new ReportFont(new System.Drawing.Font(font.FontFamily, font.Size / 2));
            if (_properties.FontText == null) _properties.FontText = new ReportFont(font);
            if (_properties.GraphBounds == null)
            {
                _properties.GraphBounds = new GraphPosition();
                _properties.GraphBounds.Bounds = new System.Drawing.Rectangle(e.MarginBounds.Left, e.MarginBounds.Top, e.MarginBounds.Width, e.MarginBounds.Height - listBoxResults.Items.Count * font.Height * 3 / 2 + font.Height);
                _properties.GraphBounds.Limits = e.PageBounds.Size;
            }
            if (_properties.DrawLogo)
            {
                System.DateTime d = System.DateTime.Now;
                string ds = string.Format("{0:d2}.{1:d2}.{2:d4} {3:d2}:{4:d2}", d.Day, d.Month, d.Year, d.Hour, d.Minute);
                e.Graphics.DrawString(string.Format(Lngo.Txt("ChildReport.Copyright"), ds, 1), _properties.FontLogo.font, System.Drawing.Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top - _properties.FontLogo.font.Height);
            }
            System.Drawing.Region rgn = e.Graphics.Clip;
            e.Graphics.Clip = new System.Drawing.Region(_properties.GraphBounds.Bounds);
            pGraph.PaintGraph(e.Graphics, _properties.GraphBounds.Bounds, true);
            e.Graphics.Clip = rgn;
            int y = _properties.GraphBounds.Bounds.Top + _properties.GraphBounds.Bounds.Height + font.Height;
            string s = FormatId.Format(_id) + " " + Devices.Current.GetSampleDescription(_id) + " [" + _channel.ToString() + " - " + comboBoxElement.Text + "]";
            e.Graphics.DrawString(s, _properties.FontText.font, System.Drawing.Brushes.Black, e.MarginBounds.Left, y);
            for (int n = 0; n < listBoxResults.Items.Count; n++)
            {
                y += _properties.FontText.font.Height * 3 / 2;
                e.Graphics.DrawString((n + 1).ToString() + ":  " + listBoxResults.Items[n].ToString(), _properties.FontText.font, System.Drawing.Brushes.Black, e.MarginBounds.Left, y);
            }
            if (_properties.FontText.font != font) font.Dispose();
        }
    }
}
