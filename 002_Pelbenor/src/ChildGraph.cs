/*
 * Shows up to four channel series, with an optional temperature overlay, in a Graph control, and
 * lets the user choose channels, colors and zoom, print a one-page report or save the graph as a
 * PNG. Data comes in through the static LoadGraph, which stores it in _info and then either fits
 * the view (ZoomContents) or just redraws (RedrawGraph). RedrawGraph passes only the series of
 * checked channels to the graph. Check box, color and zoom choices are written into _state, taken
 * from the profile, and printing reads its layout and fonts from _properties. LoadGraph and
 * ColorSync act on the last ChildGraph constructed, so one must exist before either is called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Drawing.Imaging;

namespace Pelbenor
{
    public partial class ChildGraph : FormChild
    {
        /// <summary>
        /// User choices for this window, stored in the profile. Colors are kept as ARGB integers so
        /// the class serializes to XML as plain numbers.
        /// </summary>
        [XmlType("ChildGraphState")]
        public class FormState
        {
            public bool Reduced = true;
            public int Color1 = Color.White.ToArgb();
            public int Color2 = Color.White.ToArgb();
            public int Color3 = Color.White.ToArgb();
            public int Color4 = Color.White.ToArgb();
            public int Color5 = Color.Silver.ToArgb();
            public bool Graph1 = true;
            public bool Graph2 = true;
            public bool Graph3 = true;
            public bool Graph4 = true;
            public bool Temperature = false;
            public bool AutoZoom = true;
        }

        /// <summary>
        /// Print layout and font settings that the print preview edits. Each property setter calls
        /// OnChanged, so the preview is refreshed after every edit.
        /// </summary>
        public class Properties : ConfigRoot, IPrintProperties
        {
            #region element

            /// <summary>
            /// Stays null until the first page is printed, which then computes it from the page
            /// margins.
            /// </summary>
            GraphPosition _graphBounds = null;

            bool _drawLogo = true;

            ReportFont _fontText = null;
            ReportFont _fontLogo = null;

            #endregion

            #region property

            [Category("UI")]
            [Editor(typeof(EditorGraphPosition), typeof(UITypeEditor))]
            public GraphPosition GraphBounds { get { return _graphBounds; } set { _graphBounds = value; OnChanged(); } }

            [Category("UI")]
            [TypeConverter(typeof(ConverterBoolOnOff))]
            public bool DrawLogo { get { return _drawLogo; } set { _drawLogo = value; OnChanged(); } }

            [Category("Fonts")]
            [Editor(typeof(EditorReportFont), typeof(UITypeEditor))]
            public ReportFont FontText { get { return _fontText; } set { _fontText = value; OnChanged(); } }

            [Category("Fonts")]
            [Editor(typeof(EditorReportFont), typeof(UITypeEditor))]
            public ReportFont FontLogo { get { return _fontLogo; } set { _fontLogo = value; OnChanged(); } }

            #endregion

            #region method

            /// <summary>
            /// Only tells the preview to re-read its settings; it does not change the graph on
            /// screen.
            /// </summary>
            public void OnChanged()
            {
                FormPreview.Reassign();
            }

            /// <summary>
            /// Clears the field directly rather than through GraphBounds, so no preview refresh is
            /// triggered. The next printed page then rebuilds the bounds.
            /// </summary>
            public void BoundsReset()
            {
                _graphBounds = null;
            }

            #endregion
        }

        /// <summary>
        /// Data for the current load. Series index i belongs to channel i % 4, so Exist and Visible
        /// both have exactly four entries.
        /// </summary>
        class Info
        {
            public bool[] Exist = new bool[4];
            public bool[] Visible = new bool[4];

            /// <summary>
            /// Null until the first LoadGraph call. While it is null, RedrawGraph and ZoomContents
            /// fall back to the device limits.
            /// </summary>
            public double[][] Data = null;
            public double[][] Temperature = null;

            /// <summary>
            /// One identifier per loaded sample. The printout writes one text line for each entry.
            /// </summary>
            public DateTime[] Id = null;

            public double LimitX = 0; // milliseconds
            public double LimitY = 0; // count pulses in millisecond
        }

        #region element

        ChildGraph.Properties _properties = new ChildGraph.Properties();

        FormState _state = new FormState();
        Info _info = new Info();

        PrintDocument _print = new PrintDocument();

        #endregion

        #region constructor

        /// <summary>
        /// limitY sets the initial vertical range, and temperature decides whether the temperature
        /// check box is shown at all.
        /// </summary>
        public ChildGraph(double limitY, bool temperature = false)
        {
            InitializeComponent();
            hider.Init();

            // Static handle used by LoadGraph, ColorSync and InitColors' callers. A later instance
            // replaces this one.
            _instance = this;

            // printing
            _print.PrintPage += new PrintPageEventHandler(_print_PrintPage);
            // The report is always a single page, so the print dialog only offers page 1.
            _print.PrinterSettings.FromPage = 1;
            _print.PrinterSettings.ToPage = 1;
            _print.PrinterSettings.MinimumPage = 1;
            _print.PrinterSettings.MaximumPage = 1;

            // initialize form

            checkBoxTemperature.Visible = temperature;

            ToolbarIcon = Res.GetIcon("Childs.Graph.ico");

            Pelbenor.Layout.RegisterWindow(this);

            // initialize graph

            if (Channel.Instance.IsChannel(0))
            {
                // Controls for a channel are shown only when the device has that channel. Exist
                // then gates the color and check box setup below.
                _info.Exist[0] = true;
                holor1.Visible = true;
                checkBox1.Visible = true;
                checkBox1.Text = Channel.Instance.ChannelName(0);
            }

            if (Channel.Instance.IsChannel(1))
            {
                _info.Exist[1] = true;
                holor2.Visible = true;
                checkBox2.Visible = true;
                checkBox2.Text = Channel.Instance.ChannelName(1);
            }

            if (Channel.Instance.IsChannel(2))
            {
                _info.Exist[2] = true;
                holor3.Visible = true;
                checkBox3.Visible = true;
                checkBox3.Text = Channel.Instance.ChannelName(2);
            }

            if (Channel.Instance.IsChannel(3))
            {
                _info.Exist[3] = true;
                holor4.Visible = true;
                checkBox4.Visible = true;
                checkBox4.Text = Channel.Instance.ChannelName(3);
            }

            // Fixed grid steps the Graph control may use on each axis.
            graph.GridX = new double[] { 10, 30, 60, 300, 600, 3600, 36000 };
            graph.GridY = new double[] { 0.01, 0.1, 0.5, 1, 10, 100 };
            graph.ZoomLimits(100000, 1000, 1, 0.01);

            graph.NameX = Lngo.Txt("ChildGraph.ortX");
            graph.NameY = Lngo.Txt("ChildGraph.ortY");
            if (temperature) graph.NameY += "\nt/100, °C";

            _info.LimitX = Devices.Current.GetConfig().TimeMax;
            _info.LimitY = limitY;

            // Replaces the default FormState, so the handlers below write into the object the
            // profile returned.
            _state = Profile.Instance.ChildGraphState;

            if (_info.Exist[0])
            {
                holor1.BackColor = Color.FromArgb(_state.Color1);
                // Setting Checked raises CheckedChanged when the value differs from the current
                // one. That keeps _info.Visible and _state in step and triggers a redraw with no
                // data yet.
                checkBox1.Checked = _state.Graph1;
            }

            if (_info.Exist[1])
            {
                holor2.BackColor = Color.FromArgb(_state.Color2);
                checkBox2.Checked = _state.Graph2;
            }

            if (_info.Exist[2])
            {
                holor3.BackColor = Color.FromArgb(_state.Color3);
                checkBox3.Checked = _state.Graph3;
            }

            if (_info.Exist[3])
            {
                holor4.BackColor = Color.FromArgb(_state.Color4);
                checkBox4.Checked = _state.Graph4;
            }

            // The fifth color is applied even when no channel uses it.
            holor5.BackColor = Color.FromArgb(_state.Color5);
            checkBoxAutoZoom.Checked = _state.AutoZoom;

            checkBoxTemperature.Checked = _state.Temperature;

            // All five colors are passed to the graph, including those of channels that do not
            // exist, which keep the designer colors.
            graph.Color1 = holor1.BackColor;
            graph.Color2 = holor2.BackColor;
            graph.Color3 = holor3.BackColor;
            graph.Color4 = holor4.BackColor;
            graph.Color5 = holor5.BackColor;
        }

        #endregion

        #region form

        private void hider_IsReducedChanged(object sender, EventArgs e)
        {
            _state.Reduced = hider.IsReduced;
        }

        /// <summary>
        /// The same pattern is used for each channel: record visibility for RedrawGraph, persist it
        /// in the profile state, and redraw.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            _info.Visible[0] = checkBox1.Checked;
            _state.Graph1 = checkBox1.Checked;
            RedrawGraph();
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            _info.Visible[1] = checkBox2.Checked;
            _state.Graph2 = checkBox2.Checked;
            RedrawGraph();
        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            _info.Visible[2] = checkBox3.Checked;
            _state.Graph3 = checkBox3.Checked;
            RedrawGraph();
        }

        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            _info.Visible[3] = checkBox4.Checked;
            _state.Graph4 = checkBox4.Checked;
            RedrawGraph();
        }

        /// <summary>
        /// Only the state flag is stored. RedrawGraph and ZoomContents read it to decide whether
        /// temperature data is included.
        /// </summary>
        private void checkBoxTemperature_CheckedChanged(object sender, EventArgs e)
        {
            _state.Temperature = checkBoxTemperature.Checked;
            RedrawGraph();
        }

        /// <summary>
        /// Shows the localized text for id both in the main status bar and as the sender's tooltip.
        /// </summary>
        void hutton_HelpEvent(object sender, string id)
        {
            string s = Lngo.Txt(id);
            FormMain.Status = s;
            toolTip.SetToolTip(sender as Control, s);
        }

        /// <summary>
        /// Fits the view to the device limits instead of the data. For example, LimitX = 1000 gives
        /// ZoomX = 1100 and ZeroX = -50.
        /// </summary>
        private void huttonAnalyse_Click(object sender, EventArgs e)
        {
            graph.ZoomX = _info.LimitX * 1.1; // milliseconds + 10%
            graph.ZoomY = _info.LimitY * 1.1; // pulses per millisecond + 10%
            graph.ZeroX = -_info.LimitX * 0.05; // move back by 5%
            graph.ZeroY = -_info.LimitY * 0.05; // move down by 5%
            RedrawGraph();
            // Auto zoom is switched off so the next LoadGraph keeps this manual view.
            checkBoxAutoZoom.Checked = false;
        }

        private void huttonGraph_Click(object sender, EventArgs e)
        {
            ZoomContents();
            checkBoxAutoZoom.Checked = false;
        }

        /// <summary>
        /// Converts the cursor pixel to graph coordinates with three decimals. The tooltip is reset
        /// only when the text changes.
        /// </summary>
        private void graph_MouseMove(object sender, MouseEventArgs e)
        {
            string s = string.Format("{0}   {1}",
                graph.Mouse2PosX(e.X).ToString(@"F3", App.NumberFormat),
                graph.Mouse2PosY(e.Y).ToString(@"F3", App.NumberFormat));
            if (s != toolTip.GetToolTip(sender as Control))
                toolTip.SetToolTip(sender as Control, s);
            FormMain.Status = s;
        }

        private void checkBoxAutoZoom_CheckedChanged(object sender, EventArgs e)
        {
            _state.AutoZoom = checkBoxAutoZoom.Checked;
        }

        /// <summary>
        /// The preview is given this form's PrintDocument and settings before it opens, and it is
        /// disposed when it closes.
        /// </summary>
        private void huttonPrint_Click(object sender, EventArgs e)
        {
            using (FormPreview preview = new FormPreview())
            {
                FormPreview.Assign(_print, _properties);
                preview.ShowDialog();
            }
        }

        void _print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Builds the report from this form's font. The logo font defaults to half this size,
            // and only settings still null are filled in.
            Font fontEntire = new Font(this.Font.FontFamily, this.Font.Size);

            if (_properties.FontLogo == null)
                _properties.FontLogo = new ReportFont(new Font(fontEntire.FontFamily, fontEntire.Size / 2));

            if (_properties.FontText == null) 
                _properties.FontText = new ReportFont(fontEntire);

            int count = 0;

            DateTime dt = DateTime.Now;
            // With no sample ids loaded, the header shows only the current time and no sample
            // lines follow.
            string s = FormatId.Format(dt);
            
            if (_info.Id != null)
            {
                count = _info.Id.Length;
                dt = _info.Id[0];
                s = FormatId.Format(dt) + " " + Devices.Current.GetSampleDescription(dt);
            }

            // initialize 
            if (_properties.GraphBounds == null)
            {
                // On first print, the graph takes the margin area, shrunk by 1.5 lines per sample
                // and grown by one line. For example, a height of 1000, a font height of 20 and 3
                // samples give 1000 - 90 + 20 = 930.
                _properties.GraphBounds = new GraphPosition();

                _properties.GraphBounds.Bounds = new Rectangle
                    (
                    e.MarginBounds.Left,
                    e.MarginBounds.Top,
                    e.MarginBounds.Width,
                    e.MarginBounds.Height - count * fontEntire.Height * 3 / 2 + fontEntire.Height
                    );

                // Stores the page size along with the bounds so the bounds editor knows the page
                // limits.
                _properties.GraphBounds.Limits = e.PageBounds.Size;
            }

            // draw logo

            if (_properties.DrawLogo)
            {
                DateTime d = DateTime.Now;

                string sd = string.Format("{0:d2}.{1:d2}.{2:d4} {3:d2}:{4:d2}", d.Day, d.Month, d.Year, d.Hour, d.Minute);

                e.Graphics.DrawString(
                    string.Format(Lngo.Txt("ChildReport.Copyright"), sd, 1),
                    _properties.FontLogo.font, Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top - _properties.FontLogo.font.Height);
            }

            // draw graph

            Region r = e.Graphics.Clip;
            // Clips drawing to the graph rectangle and restores the previous clip afterwards, so
            // the text below is not cut off.
            e.Graphics.Clip = new Region(_properties.GraphBounds.Bounds);
            graph.PaintGraph(e.Graphics, _properties.GraphBounds.Bounds, true);
            e.Graphics.Clip = r;

            // text

            int top = _properties.GraphBounds.Bounds.Top + _properties.GraphBounds.Bounds.Height + fontEntire.Height;

            // The header line is drawn one line below the graph in bold. Each further sample id
            // follows 1.5 lines lower.
            using(Font fontBold = new Font(_properties.FontText.font, FontStyle.Bold))
            {
                e.Graphics.DrawString(s, fontBold, Brushes.Black, e.MarginBounds.Left, top);
            }

            for (int i = 1; i < count; i++)
            {
                top += _properties.FontText.font.Height * 3 / 2;
                s = FormatId.Format(_info.Id[i]) + " " + Devices.Current.GetSampleDescription(_info.Id[i]);
                e.Graphics.DrawString(s, _properties.FontText.font, Brushes.Black, e.MarginBounds.Left, top);
            }
            // fontEntire is disposed unless FontText holds that same Font instance.
            if (_properties.FontText.font != fontEntire) fontEntire.Dispose();
        }

        /// <summary>
        /// The first fit happens once the form is visible.
        /// </summary>
        private void ChildGraph_Shown(object sender, EventArgs e)
        {
            ZoomContents();
        }

        /// <summary>
        /// Shared by all five color pickers. It copies every picker color, not just the changed
        /// one, into state and graph, then calls ChildBaseLineOld.ColorSync.
        /// </summary>
        private void holor_ColorSet()
        {
            _state.Color1 = holor1.BackColor.ToArgb();
            _state.Color2 = holor2.BackColor.ToArgb();
            _state.Color3 = holor3.BackColor.ToArgb();
            _state.Color4 = holor4.BackColor.ToArgb();
            _state.Color5 = holor5.BackColor.ToArgb();

            graph.Color1 = holor1.BackColor;
            graph.Color2 = holor2.BackColor;
            graph.Color3 = holor3.BackColor;
            graph.Color4 = holor4.BackColor;
            graph.Color5 = holor5.BackColor;
           
            ChildBaseLineOld.ColorSync();
        }

        /// <summary>
        /// Saves the on-screen graph control at its current pixel size, not the print layout.
        /// </summary>
        private void huttonSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog save = new SaveFileDialog { FileName = "graph", Filter = "PNG|*.png", RestoreDirectory = true };

            if (save.ShowDialog() == DialogResult.OK)
            {
                using (Bitmap bmp = new Bitmap(graph.Width, graph.Height))
                {
                    graph.DrawToBitmap(bmp, new Rectangle(0, 0, graph.Width, graph.Height));
                    bmp.Save(save.FileName, ImageFormat.Png);
                }
            
            }
           
        }

        /// <summary>
        /// Builds an array four times the length of Data, keeping each visible series at its own
        /// index and leaving hidden ones null. With Data null, null is passed to Graph.Load.
        /// </summary>
        void RedrawGraph()
        {
            double [][] d = null;

            if (_info.Data != null)
            {
                #region get visible

                d = new double[_info.Data.Length * 4][];

                for (int i = 0; i < _info.Data.Length; i++)
                    if (_info.Visible[i % 4])
                        d[i] = _info.Data[i];

                #endregion
            }

            // Temperature curves are passed only while the temperature box is checked.
            graph.Load(d, _info.LimitX, _info.LimitY, _state.Temperature ? _info.Temperature : null);     
        }

        /// <summary>
        /// Fits the view to the visible data with a 10% margin. The X span uses half the longest
        /// series length (integer division), and Y spans min to max, including temperature when
        /// shown.
        /// </summary>
        void ZoomContents()
        {
            if (_info.Data != null)
            {
                #region calculate graph limit

                double min = double.MaxValue;
                double max = double.MinValue;
                int len = 0;

                for (int j = 0; j < _info.Data.Length; j++)
                    if (_info.Visible[j % 4])
                    {
                        if (_info.Data[j] != null)
                        {
                            foreach (double v in _info.Data[j])
                            {
                                if (max < v) max = v;
                                if (min > v) min = v;
                            }

                            if (len < _info.Data[j].Length) len = _info.Data[j].Length;
                        }
                    }

                // Temperature values widen the Y range but do not affect len.
                if (_info.Temperature != null && _state.Temperature)
                {
                    for (int j = 0; j < _info.Temperature.Length; j++)
                        if (_info.Temperature[j] != null)
                        {
                            foreach (double v in _info.Temperature[j])
                            {
                                if (max < v) max = v;
                                if (min > v) min = v;
                            }
                        }
                }

                #endregion

                #region set graph limit with 10% hindent

                // If all values are equal or no visible series exists, the current zoom is kept.
                // For example, len = 200, min = 2 and max = 12 give ZoomX 110, ZeroX -5, ZoomY 11
                // and ZeroY 1.5.
                if ((max - min) > 0 && len > 0)
                {
                    graph.ZoomX = (len / 2) * 1.1;
                    graph.ZoomY = (max - min) * 1.1;

                    // -len / 2 is integer division before the 0.05 factor.
                    graph.ZeroX = -len / 2 * 0.05;
                    graph.ZeroY = min - (max - min) * 0.05;
                }
                #endregion
            }
            else
            {
                graph.ZoomX = _info.LimitX * 1.1; // milliseconds + 10%
                graph.ZoomY = _info.LimitY * 1.1; // pulses per millisecond + 10%

                graph.ZeroX = -_info.LimitX * 0.05; // move back by 5%
                graph.ZeroY = -_info.LimitY * 0.05; // move down by 5%
            }

            RedrawGraph();
        }

        /// <summary>
        /// May be called from any thread. From another thread it queues the load on the UI thread
        /// and returns before the data is shown.
        /// </summary>
        public static void LoadGraph(double[][] data, DateTime [] id, double limitX, double limitY = 10, double[][] temperature = null)
        {
            if (_instance.InvokeRequired)
                _instance.BeginInvoke(new MethodInvoker(() => _instance.LoadGraphInvoked(data, id, limitX, limitY, temperature)));
            else
                _instance.LoadGraphInvoked(data, id, limitX, limitY, temperature);
        }

        void LoadGraphInvoked(double[][] data, DateTime[] id, double limitX, double limitY, double [][] temperature = null)
        {
            // With the profile's GraphDrift setting on, the data is passed through
            // Common.DecodeForCalculation before it is stored.
            _info.Data = Profile.Instance.GraphDrift ? Common.DecodeForCalculation(data) : data;
            _info.LimitX = limitX;
            _info.LimitY = limitY;
            _info.Id = id;
            _info.Temperature = temperature;

            // The page layout depends on the number of ids, so it is recomputed at the next print.
            _properties.BoundsReset();

            if (_state.AutoZoom) ZoomContents();
            else RedrawGraph();
        }

        /// <summary>
        /// Writes default channel colors into the profile state for existing channels only. A
        /// ChildGraph constructed afterwards reads them.
        /// </summary>
        public static void InitColors()
        {
            if (Channel.Instance.IsChannel(0))
                Profile.Instance.ChildGraphState.Color1 = Channel.Instance.DefaultColor(0).ToArgb();

            if (Channel.Instance.IsChannel(1))
                Profile.Instance.ChildGraphState.Color2 = Channel.Instance.DefaultColor(1).ToArgb();

            if (Channel.Instance.IsChannel(2))
                Profile.Instance.ChildGraphState.Color3 = Channel.Instance.DefaultColor(2).ToArgb();

            if (Channel.Instance.IsChannel(3))
                Profile.Instance.ChildGraphState.Color4 = Channel.Instance.DefaultColor(3).ToArgb();
        }

        /// <summary>
        /// The last ChildGraph constructed, or null before any.
        /// </summary>
        static ChildGraph _instance = null;

        #endregion

        /// <summary>
        /// Takes all five colors from the ChildBaseLineOld profile state. The chained assignments
        /// set the picker first and then the graph to the same color.
        /// </summary>
        public static void ColorSync()
        {
            _instance._state.Color1 = Profile.Instance.ChildBaseLineOldState.Color1;
            _instance._state.Color2 = Profile.Instance.ChildBaseLineOldState.Color2;
            _instance._state.Color3 = Profile.Instance.ChildBaseLineOldState.Color3;
            _instance._state.Color4 = Profile.Instance.ChildBaseLineOldState.Color4;
            _instance._state.Color5 = Profile.Instance.ChildBaseLineOldState.Color5;

            _instance.graph.Color1 = _instance.holor1.BackColor = Color.FromArgb(Profile.Instance.ChildBaseLineOldState.Color1);
            _instance.graph.Color2 = _instance.holor2.BackColor = Color.FromArgb(Profile.Instance.ChildBaseLineOldState.Color2);
            _instance.graph.Color3 = _instance.holor3.BackColor = Color.FromArgb(Profile.Instance.ChildBaseLineOldState.Color3);
            _instance.graph.Color4 = _instance.holor4.BackColor = Color.FromArgb(Profile.Instance.ChildBaseLineOldState.Color4);
            _instance.graph.Color5 = _instance.holor5.BackColor = Color.FromArgb(Profile.Instance.ChildBaseLineOldState.Color5);
        }
    }
}
