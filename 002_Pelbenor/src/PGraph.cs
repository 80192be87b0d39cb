/*
 * Plots one or more polylines of data points with a grid and lets the user pan and zoom with the
 * mouse. The view is held in two values: _zero, the data value at the left and bottom edges, and
 * _zoom, the data span across the width and height. The Mouse2Pos and Pos2Mouse pairs convert
 * between client pixels and data through these two values. Load stores the series and limit lines,
 * while setters and mouse handlers change the view and call Invalidate. OnPaint draws the
 * background and border around PaintGraph, which can also draw onto another Graphics with export
 * set. PaintGraph reads Parent.Font, so the control needs a parent whenever it draws.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelbenor
{
    /// <summary>
    /// DesignerCategory "Code" makes Visual Studio open this file in the code editor rather than
    /// the form designer.
    /// </summary>
    [DesignerCategory("Code")]
    public class PGraph : PictureBox
    {
        /// <summary>
        /// Data value shown at the left edge. The setter clamps it to _minZero.X.._maxZero.X
        /// (default -1000..1000) and repaints. The maximum is checked first, so if the minimum were
        /// above the maximum the minimum would win.
        /// </summary>
        [Browsable(false)]
        public double ZeroX
        {
            get
            {
                return _zero.X;
            }
            set
            {
                _zero.X = (float)value;
                if (_zero.X > _maxZero.X) _zero.X = _maxZero.X;
                if (_zero.X < _minZero.X) _zero.X = _minZero.X;
                Invalidate();
            }
        }
        /// <summary>
        /// Data value shown at the bottom edge, clamped and repainted like ZeroX.
        /// </summary>
        [Browsable(false)]
        public double ZeroY
        {
            get
            {
                return _zero.Y;
            }
            set
            {
                _zero.Y = (float)value;
                if (_zero.Y > _maxZero.Y) _zero.Y = _maxZero.Y;
                if (_zero.Y < _minZero.Y) _zero.Y = _minZero.Y;
                Invalidate();
            }
        }
        /// <summary>
        /// Data span across the full width, so a larger value means zoomed out. It is clamped to
        /// the ZoomLimits range (default 0.01..1000) and then repainted.
        /// </summary>
        [Browsable(false)]
        public double ZoomX
        {
            get
            {
                return _zoom.X;
            }
            set
            {
                _zoom.X = (float)value;
                if (_zoom.X > _maxZoom.X) _zoom.X = _maxZoom.X;
                if (_zoom.X < _minZoom.X) _zoom.X = _minZoom.X;
                Invalidate();
            }
        }
        /// <summary>
        /// Data span across the full height, clamped and repainted like ZoomX.
        /// </summary>
        [Browsable(false)]
        public double ZoomY
        {
            get
            {
                return _zoom.Y;
            }
            set
            {
                _zoom.Y = (float)value;
                if (_zoom.Y > _maxZoom.Y) _zoom.Y = _maxZoom.Y;
                if (_zoom.Y < _minZoom.Y) _zoom.Y = _minZoom.Y;
                Invalidate();
            }
        }
        /// <summary>
        /// Caption drawn in a framed box at the bottom-right corner.
        /// </summary>
        public string NameX
        {
            get
            {
                return _nameX;
            }
            set
            {
                _nameX = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Caption drawn in a framed box at the top-left corner.
        /// </summary>
        public string NameY
        {
            get
            {
                return _nameY;
            }
            set
            {
                _nameY = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Candidate spacings for vertical grid lines, in data units. PaintGraph takes the first
        /// one that spans more than 30 pixels, so order decides which spacing wins.
        /// </summary>
        [Browsable(false)]
        public double[] GridX
        {
            get
            {
                return _gridX;
            }
            set
            {
                _gridX = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Candidate spacings for horizontal grid lines, chosen like GridX but with a 20-pixel
        /// threshold.
        /// </summary>
        [Browsable(false)]
        public double[] GridY
        {
            get
            {
                return _gridY;
            }
            set
            {
                _gridY = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Pen color for each series, by index. Series past the end of the array are drawn black,
        /// and so is every series when the array is null.
        /// </summary>
        [Browsable(false)]
        public Color[] Colors
        {
            get
            {
                return _colors;
            }
            set
            {
                _colors = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Fill for the plot and for the caption boxes on screen; exported drawings get white
        /// caption boxes instead.
        /// </summary>
        [Browsable(false)]
        public Color ColorBackground
        {
            get
            {
                return _colorBackground;
            }
            set
            {
                _colorBackground = value;
                Invalidate();
            }
        }

        /// <summary>
        /// One vertex of a series. Consecutive points are joined by lines, and a highlighted point
        /// also gets a 6-pixel circle.
        /// </summary>
        public class PGraphPoint
        {
            public double X = 0;
            public double Y = 0;
            public bool Highlight = false;

            public PGraphPoint() { }

            public PGraphPoint(double x, double y)
            {
                X = x;
                Y = y;
            }
            public PGraphPoint(double x, double y, bool highlight)
            {
                X = x;
                Y = y;
                Highlight = highlight;
            }
        }

        /// <summary>
        /// True while the pointer is over the control; it turns the border black instead of gray.
        /// </summary>
        private bool _focus = false;
        /// <summary>
        /// Series set by Load, where each inner array is one polyline and null entries are skipped.
        /// The arrays are kept by reference, so later edits show on the next repaint.
        /// </summary>
        private PGraphPoint[][] _graph = null;
        /// <summary>
        /// Data positions of the thin limit lines; zero means no line.
        /// </summary>
        private double _limitX = 0;
        private double _limitY = 0;
        /// <summary>
        /// Last pointer position in client pixels, used as the previous point while dragging.
        /// </summary>
        private Point _mouse = new Point(0);
        private PointF _maxZoom = new PointF(1000, 1000);
        private PointF _minZoom = new PointF(0.01f, 0.01f);
        private PointF _maxZero = new PointF(1000, 1000);
        private PointF _minZero = new PointF(-1000, -1000);
        /// <summary>
        /// Data value at the left and bottom edges of the plot.
        /// </summary>
        private PointF _zero = new PointF(0, 0);
        /// <summary>
        /// Visible data span, which by default is 60 units wide and 10 units tall.
        /// </summary>
        private PointF _zoom = new PointF(60, 10);
        private string _nameX = "";
        private string _nameY = "";
        private double[] _gridX = null;
        private double[] _gridY = null;
        private Color[] _colors = null;
        private Color _colorBackground = Color.White;

        /// <summary>
        /// Double-buffered user painting with redraw on resize means the whole plot is redrawn in
        /// one pass on each size change. The cursor is loaded only when App.IsDesigner is false.
        /// </summary>
        public PGraph()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            if (!App.IsDesigner) Cursor = Res.GetCursor("Cursors.dot.cur");
        }

        /// <summary>
        /// Replaces both zoom ranges and pulls the current zoom inside them. Maxima are checked
        /// before minima, so the minimum wins if the two conflict.
        /// </summary>
        public void ZoomLimits(double maxX, double maxY, double minX, double minY)
        {
            _maxZoom = new PointF((float)maxX, (float)maxY);
            _minZoom = new PointF((float)minX, (float)minY);
            if (_zoom.X > maxX) _zoom.X = (float)maxX;
            if (_zoom.Y > maxY) _zoom.Y = (float)maxY;
            if (_zoom.X < minX) _zoom.X = (float)minX;
            if (_zoom.Y < minY) _zoom.Y = (float)minY;
            Invalidate();
        }

        /// <summary>
        /// Maps a pixel column to a data value. Example: with width 600, _zero.X 0 and _zoom.X 60,
        /// pixel 300 gives 30.
        /// </summary>
        private double Mouse2PosX(int x, int width)
        {
            return _zero.X + (x * _zoom.X / width);
        }

        public double Mouse2PosX(int x)
        {
            return Mouse2PosX(x, ClientSize.Width);
        }
        /// <summary>
        /// Pixel rows grow downward, so height - y flips them: row height maps to _zero.Y and row 0
        /// maps to _zero.Y + _zoom.Y.
        /// </summary>
        private double Mouse2PosY(int y, int height)
        {
            return _zero.Y + (height - y) * _zoom.Y / (height);
        }

        public double Mouse2PosY(int y)
        {
            return Mouse2PosY(y, ClientSize.Height);
        }

        /// <summary>
        /// Inverse of Mouse2PosX, truncated to whole pixels. Values left of _zero.X give negative
        /// columns.
        /// </summary>
        private int Pos2MouseX(double x, int width)
        {
            return (int)((x - _zero.X) * width / _zoom.X);
        }

        public int Pos2MouseX(double x)
        {
            return Pos2MouseX(x, ClientSize.Width);
        }

        /// <summary>
        /// Inverse of Mouse2PosY; larger data values give smaller row numbers, nearer the top.
        /// </summary>
        private int Pos2MouseY(double y, int height)
        {
            return height - (int)((y - _zero.Y) * (height) / _zoom.Y);
        }

        public int Pos2MouseY(double y)
        {
            return Pos2MouseY(y, ClientSize.Height);
        }
        /// <summary>
        /// Sets the series and both limit lines together, then repaints. Pass zero for a limit to
        /// hide it.
        /// </summary>
        public void Load(PGraphPoint[][] data, double limitX, double limitY)
        {
            _graph = data;
            _limitX = limitX;
            _limitY = limitY;
            Invalidate();
        }

        /// <summary>
        /// Maps over a rectangle one pixel smaller than the client so the border stays visible. In
        /// design mode only the background is drawn. The border is black while the pointer is over
        /// the control and gray otherwise; it is solid while the control has keyboard focus and
        /// dashed otherwise.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rect = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            using (var back = new SolidBrush(_colorBackground))
            {
                g.FillRectangle(back, rect);
            }
            if (DesignMode) return;
            PaintGraph(g, rect, false);
            using (var gridPen = new Pen(_focus ? Brushes.Black : Brushes.Gray, 1))
            {
                gridPen.DashStyle = Focused ? System.Drawing.Drawing2D.DashStyle.Solid : System.Drawing.Drawing2D.DashStyle.Dash;
                g.DrawRectangle(gridPen, rect);
            }
        }

        /// <summary>
        /// Draws in layers: dotted grid, axes through zero, limit lines, series, then tick labels
        /// and captions on top. Positions come from client's width and height, offset by its left
        /// and top, so the same view can be drawn into any rectangle of any Graphics.
        /// </summary>
        public void PaintGraph(Graphics graph, Rectangle client, bool export)
        {
            double stepX = 0;
            double st1X = 0;
            double stepY = 0;
            double st1Y = 0;

            using (var small_grid = new Pen(Brushes.LightGray, 1))
            {
                small_grid.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                // Picks the first grid step wider than 30 pixels. Example: width 600 and _zoom.X
                // 60 give 10 pixels per unit, so from steps 1, 2, 5, 10 the step 5 (50 pixels) is
                // chosen. st1X rounds the left-edge value toward zero to a multiple of the step,
                // so 12 becomes 10.
                if (_gridX != null) for (int n = 0; n < _gridX.Length; n++)
                    {
                        if (Pos2MouseX(_gridX[n], client.Width) - Pos2MouseX(0, client.Width) > 30)
                        {
                            stepX = _gridX[n];
                            st1X = (int)(Mouse2PosX(0, client.Width) / _gridX[n]) * _gridX[n];
                            break;
                        }
                    }
                // Lines start at st1X and step right until they pass the right edge; a start left
                // of the client falls outside it.
                if (stepX != 0)
                    for (double x = st1X; ; x += stepX)
                    {
                        int mx = Pos2MouseX(x, client.Width) + client.Left;
                        if (mx > client.Right) break;
                        graph.DrawLine(small_grid, mx, client.Top, mx, client.Bottom);
                    }
                // Makes the same choice for rows using a 20-pixel threshold. st1Y is a step
                // multiple near the top-edge value, which is Mouse2PosY of row 0.
                if (_gridY != null) for (int n = 0; n < _gridY.Length; n++)
                        if (Pos2MouseY(0, client.Height) - Pos2MouseY(_gridY[n], client.Height) > 20)
                        {
                            stepY = _gridY[n];
                            st1Y = (int)(Mouse2PosY(0, client.Height) / _gridY[n]) * _gridY[n];
                            break;
                        }
                // Rows run from the top value downward, subtracting the step until a row lies
                // below the bottom. Example: client height 400, _zoom.Y 10 and _zero.Y 0 pick step
                // 1 and draw lines at 10, 9 ... 0. The value -1 maps to row 440, past 400, which
                // ends the loop.
                if (stepY != 0)
                    for (double y = st1Y; ; y -= stepY)
                    {
                        int my = Pos2MouseY(y, client.Height) + client.Top;
                        if (my > client.Bottom) break;
                        graph.DrawLine(small_grid, client.Left, my, client.Right, my);
                    }
            }

            // Axes pass through data zero and are drawn 2 pixels wide, but only when zero lies
            // inside the client.
            int xx = Pos2MouseX(0, client.Width) + client.Left;
            int yy = Pos2MouseY(0, client.Height) + client.Top;
            using (var grid_pen = new Pen(Brushes.Black, 2))
            {
                if ((xx <= client.Right) && (xx >= client.Left)) graph.DrawLine(grid_pen, xx, client.Top, xx, client.Bottom);
                if ((yy <= client.Bottom) && (yy >= client.Top)) graph.DrawLine(grid_pen, client.Left, yy, client.Right, yy);
            }
            // A nonzero limit draws a 1-pixel black line at that data value across the whole
            // client.
            if (_limitX != 0)
            {
                xx = Pos2MouseX(_limitX, client.Width) + client.Left;
                graph.DrawLine(Pens.Black, xx, client.Top, xx, client.Bottom);
            }
            if (_limitY != 0)
            {
                yy = Pos2MouseY(_limitY, client.Height) + client.Top;
                graph.DrawLine(Pens.Black, client.Left, yy, client.Right, yy);
            }
            // Each series gets its own pen, disposed after its points. Segments join point i-1 to
            // point i, so a one-point series shows only its highlight circle, if it has one.
            if (_graph != null)
            {
                for (int n = 0; n < _graph.Length; n++)
                    if (_graph[n] != null)
                    {
                        Pen gr;
                        if ((_colors != null) && (_colors.Length > n)) gr = new Pen(_colors[n], 2);
                        else gr = new Pen(Brushes.Black, 2);
                        for (int i = 0; i < _graph[n].Length; i++)
                        {
                            if (i > 0) graph.DrawLine(gr, Pos2MouseX(_graph[n][i - 1].X, client.Width) + client.Left,
                                Pos2MouseY(_graph[n][i - 1].Y, client.Height) + client.Top,
                                Pos2MouseX(_graph[n][i].X, client.Width) + client.Left,
                                Pos2MouseY(_graph[n][i].Y, client.Height) + client.Top);
                            // The circle is 6 pixels across and offset by 3 so that it centers on
                            // the point.
                            if (_graph[n][i].Highlight) graph.DrawEllipse(gr, Pos2MouseX(_graph[n][i].X, client.Width) - 3 + client.Left, Pos2MouseY(_graph[n][i].Y, client.Height) - 3 + client.Top, 6, 6);
                        }
                        gr.Dispose();
                    }
            }
            // Labels reuse the step and start found for the grid, so each grid line gets its
            // value, formatted with up to six decimals (2.5 stays 2.5, and 3 shows as 3). X labels
            // sit along the bottom, one font height up.
            if (stepX != 0)
                for (double x = st1X; ; x += stepX)
                {
                    int mx = Pos2MouseX(x, client.Width) + client.Left;
                    if (mx > client.Right) break;
                    graph.DrawString(x.ToString("0.######"), Parent.Font, Brushes.Black, mx, client.Top + client.Height - Parent.Font.Height);
                }
            // Y labels go at the left edge, with their top at the grid line's row.
            if (stepY != 0)
                for (double y = st1Y; ; y -= stepY)
                {
                    int my = Pos2MouseY(y, client.Height) + client.Top;
                    if (my > client.Bottom) break;
                    graph.DrawString(y.ToString("0.######"), Parent.Font, Brushes.Black, client.Left, my);
                }
            // Each caption box is 4 pixels larger than the measured text, with the X name at the
            // bottom-right and the Y name at the top-left. The box is filled with the background
            // color on screen and with white when export is set.
            using (var f = new Font(Parent.Font, FontStyle.Bold))
            {
                var ms = graph.MeasureString(_nameX, f);
                var place = new Rectangle(client.Left + client.Width - (int)ms.Width - 5, client.Top + client.Height - (int)ms.Height - 5, (int)ms.Width + 4, (int)ms.Height + 4);
                if (!export)
                {
                    using (var back = new SolidBrush(_colorBackground)) graph.FillRectangle(back, place);
                }
                else graph.FillRectangle(Brushes.White,place);
                graph.DrawRectangle(Pens.Black, place);
                graph.DrawString(_nameX, f, Brushes.Black, place.Left + 2, place.Top + 2);
                ms = graph.MeasureString(_nameY, f);
                place = new Rectangle(client.Left+1, client.Top+1, (int)ms.Width + 4, (int)ms.Height + 4);
                if (!export)
                {
                    using (var back = new SolidBrush(_colorBackground)) graph.FillRectangle(back, place);
                }
                else graph.FillRectangle(Brushes.White, place);
                graph.DrawRectangle(Pens.Black, place);
                graph.DrawString(_nameY, f, Brushes.Black, place.Left + 2, place.Top + 2);
            }
        }

        /// <summary>
        /// A left drag pans: shifting _zero by the data distance between the previous and current
        /// pointer keeps the point under the cursor attached to it. A right drag applies one 1.3
        /// zoom step for each axis the pointer moved along; moving left or down zooms out, right or
        /// up zooms in. _mouse is updated on every move, so it always holds the previous position.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _zero.X += (float)(Mouse2PosX(_mouse.X) - Mouse2PosX(e.X));
                _zero.Y += (float)(Mouse2PosY(_mouse.Y) - Mouse2PosY(e.Y));
                Invalidate();
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (_mouse.X > e.X) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xinc);
                if (_mouse.X < e.X) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xdec);
                if (_mouse.Y < e.Y) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Yinc);
                if (_mouse.Y > e.Y) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Ydec);
            }
            _mouse.X = e.X;
            _mouse.Y = e.Y;
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Takes keyboard focus, which turns the border solid. A left press also captures the mouse
        /// so a drag keeps working outside the control, and records the start point.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            if (e.Button == MouseButtons.Left)
            {
                Capture = true;
                _mouse.X = e.X;
                _mouse.Y = e.Y;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Releases capture after any button.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            Capture = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Switches the border to black while the pointer is inside.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            _focus = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _focus = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Wheel up zooms in and wheel down zooms out around the pointer, on the X axis with Shift
        /// held and on the Y axis otherwise. Each event gives one step, whatever the size of Delta.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                if (e.Delta > 0) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xdec);
                else ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xinc);
            }
            else
            {
                if (e.Delta > 0) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Ydec);
                else ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Yinc);
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// The inc values widen the visible span (zoom out), and the dec values narrow it (zoom
        /// in).
        /// </summary>
        private enum ZoomAtStyle
        {
            Xinc,
            Xdec,
            Yinc,
            Ydec
        }

        /// <summary>
        /// Keeps the data point under the pointer fixed: its value is read before the zoom changes,
        /// and _zero is then shifted by however far that value moved. Example: width 600, _zero.X
        /// 0, _zoom.X 60 and x 300 read 30. Xdec makes the span about 46.15, so pixel 300 reads
        /// about 23.08; _zero.X becomes about 6.92, and pixel 300 reads 30 again. The zoom change
        /// goes through the clamping property, which invalidates, so the _zero shift lands before
        /// the deferred repaint.
        /// </summary>
        private void ZoomAtPoint(int x, int y, ZoomAtStyle style)
        {
            double ox = Mouse2PosX(x);
            double oy = Mouse2PosY(y);
            switch (style)
            {
                case ZoomAtStyle.Xdec:
                    ZoomX /= 1.3f;
                    break;
                case ZoomAtStyle.Xinc:
                    ZoomX *= 1.3f;
                    break;
                case ZoomAtStyle.Ydec:
                    ZoomY /= 1.3f;
                    break;
                case ZoomAtStyle.Yinc:
                    ZoomY *= 1.3f;
                    break;
            }
            _zero.X -= (float)(Mouse2PosX(x) - ox);
            _zero.Y -= (float)(Mouse2PosY(y) - oy);
        }
    }
}
