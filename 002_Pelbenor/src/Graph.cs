/*
 * Plots arrays of samples as line charts inside a PictureBox and lets the user pan and zoom them
 * with the mouse. The view is kept as a world-space origin (_zero, the value at the left and
 * bottom edges) and a visible span (_zoom, the world width and height of the box). Every drawing
 * and mouse step converts through the Mouse2Pos and Pos2Mouse methods, which read those two
 * fields. Callers pass data to Load and set grids, names and colors through properties whose
 * setters invalidate, so OnPaint redraws through PaintGraph. Drags and the wheel change _zero and
 * _zoom, and ZoomAtPoint keeps the point under the cursor fixed while zooming.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Pelbenor
{
    //도 그 려 라
    [DesignerCategory("Code")]
    public class Graph : PictureBox
    {
        /// <summary>
        /// True while the mouse pointer is over the control; OnPaint then draws a black border
        /// instead of a gray one.
        /// </summary>
        private bool _focus = false;
        /// <summary>
        /// Data rows; sample j of each row sits at world X = j / 2. Rows 0-3 are drawn last with
        /// thick pens, rows from 4 on are drawn first with thin pens.
        /// </summary>
        private double[][] _graph = null;
        /// <summary>
        /// Red rows drawn between the thin and the thick _graph rows; row 0 gets a 3 px pen, the
        /// rest 1 px.
        /// </summary>
        private double[][] _extra = null;

        /// <summary>
        /// World positions of thin black marker lines; zero means no marker, since the axis already
        /// lies there.
        /// </summary>
        private double _limitX = 0;
        private double _limitY = 0;

        /// <summary>
        /// Last mouse position seen, in client pixels; panning and right-drag zooming compare each
        /// move against it.
        /// </summary>
        private Point _mouse = new Point(0);
        /// <summary>
        /// Upper and lower bounds for _zoom, enforced by the ZoomX/ZoomY setters and ZoomLimits.
        /// </summary>
        private PointF _maxZoom = new PointF(1000000, 1000000);
        private PointF _minZoom = new PointF(0.0001f, 1);
        /// <summary>
        /// World coordinates shown at the left edge (X) and the bottom edge (Y).
        /// </summary>
        private PointF _zero = new PointF(0, 0);
        /// <summary>
        /// World width and height of the visible area; with a 600 px wide box and an X span of 60,
        /// one X unit takes 10 px.
        /// </summary>
        private PointF _zoom = new PointF(60, 10);
        private string _nameX = "";
        private string _nameY = "";
        /// <summary>
        /// Candidate grid steps, tried in order; the first whose on-screen spacing exceeds 30 px
        /// (20 px for Y) is used, so listing them small to large picks the finest readable step.
        /// </summary>
        private double[] _gridX = null;
        private double[] _gridY = null;

        /// <summary>
        /// Colors 1-4 paint data rows by row index modulo 4; Color5 is the background and the fill
        /// of the axis-name boxes.
        /// </summary>
        private Color _color1 = Color.Red;
        private Color _color2 = Color.Green;
        private Color _color3 = Color.Blue;
        private Color _color4 = Color.Violet;
        private Color _color5 = Color.White;

        public Graph()
        {
            // ResizeRedraw repaints the whole plot when the size changes, and double buffering
            // with AllPaintingInWmPaint avoids flicker from the full repaint.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            if (!App.IsDesigner) Cursor = Res.GetCursor("Cursors.dot.cur");
        }

        /// <summary>
        /// Replaces the zoom bounds and pulls the current span into them before redrawing.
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

        [Browsable(false)]
        public double ZeroX 
        {
            get
            {
                return _zero.X;
            }
            set
            {
                // Stored as float, so very large or finely placed origins lose precision.
                _zero.X = (float)value;
                Invalidate();
            }
        }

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
                Invalidate();
            }
        }

        [Browsable(false)]
        public double ZoomX
        {
            get
            {
                return _zoom.X;
            }
            set
            {
                // Clamped to the zoom bounds; ZoomAtPoint relies on this so repeated zoom steps
                // stop at the limits.
                _zoom.X = (float)value;
                if (_zoom.X > _maxZoom.X) _zoom.X = _maxZoom.X;
                if (_zoom.X < _minZoom.X) _zoom.X = _minZoom.X;
                Invalidate();
            }
        }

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

        [Browsable(false)]
        public Color Color1
        {
            get
            {
                return _color1;
            }
            set
            {
                _color1 = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        public Color Color2
        {
            get
            {
                return _color2;
            }
            set
            {
                _color2 = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        public Color Color3
        {
            get
            {
                return _color3;
            }
            set
            {
                _color3 = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        public Color Color4
        {
            get
            {
                return _color4;
            }
            set
            {
                _color4 = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        public Color Color5
        {
            get
            {
                return _color5;
            }
            set
            {
                _color5 = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Maps a pixel column to world X over a given width; zero 5, span 60, width 600, x 300
        /// gives 5 + 300 * 60 / 600 = 35. The overloads with an explicit size let PaintGraph map
        /// onto any rectangle.
        /// </summary>
        private double Mouse2PosX(int x, int width)
        {
            return _zero.X + x * _zoom.X / width;
        }

        public double Mouse2PosX(int x)
        {
            return Mouse2PosX(x, ClientSize.Width);
        }

        private double Mouse2PosY(int y, int height)
        {
            // Pixel rows grow downward, so height - y flips the axis: y = height gives _zero.Y, y
            // = 0 gives _zero.Y plus the span.
            return _zero.Y + (height - y) * _zoom.Y / height;
        }

        public double Mouse2PosY(int y)
        {
            return Mouse2PosY(y, ClientSize.Height);
        }

        private int Pos2MouseX(double x, int width)
        {
            // Inverse of Mouse2PosX; the int cast truncates toward zero, and values far outside
            // the view give pixels far outside the box.
            return (int)((x - _zero.X) * width / _zoom.X);
        }

        public int Pos2MouseX(double x)
        {
            return Pos2MouseX(x, ClientSize.Width);
        }

        private int Pos2MouseY(double y, int height)
        {
            // Inverse of Mouse2PosY with the same flip.
            return height - (int)((y - _zero.Y) * height / _zoom.Y);
        }

        public int Pos2MouseY(double y)
        {
            return Pos2MouseY(y, ClientSize.Height);
        }

        public void Load(double[][] data, double limitX, double limitY, double[][] extra = null)
        {
            // Keeps the array references, so later changes to their contents show at the next
            // repaint.
            _graph = data;
            _extra = extra;
            _limitX = limitX;
            _limitY = limitY;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graph = e.Graphics;
            // One pixel smaller than the client area so the border drawn with DrawRectangle stays
            // inside the control.
            Rectangle client = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            using (SolidBrush p = new SolidBrush(_color5))
            {
                graph.FillRectangle(p, client);
            }
            // In the designer only the background is painted.
            if (DesignMode) return;
            PaintGraph(graph, client, false);
            using (Pen p = new Pen(_focus ? Brushes.Black : Brushes.Gray))
            {
                // Solid while the control has keyboard focus, dashed otherwise.
                p.DashStyle = Focused ? DashStyle.Solid : DashStyle.Dash;
                graph.DrawRectangle(p, client);
            }
        }

        /// <summary>
        /// Draws in layers (grid, axes, limit lines, thin rows, extra rows, thick rows, numbers,
        /// axis names), so later layers cover earlier ones. With export set, the grid uses a solid
        /// gray pen and the name boxes are filled white.
        /// </summary>
        public void PaintGraph(Graphics graph, Rectangle client, bool export)
        {
            Pen gp = new Pen(Brushes.LightGray);
            gp.DashStyle = DashStyle.Dot;
            if (export) { gp.Dispose(); gp = new Pen(Brushes.Gray); }
            double gridx = 0;
            double gridxv = 0;

            if (_gridX != null)
            {
                for (int i = 0; i < _gridX.Length; i++)
                {
                    if (Pos2MouseX(_gridX[i], client.Width) - Pos2MouseX(0, client.Width) > 30)
                    {
                        gridx = _gridX[i];
                        // Starts at a multiple of the step; truncation toward zero gives 2 for a
                        // left edge of 2.5 with step 1 (just off-screen, harmless) and -2 for -2.5
                        // (the first multiple on screen).
                        gridxv = (int)(Mouse2PosX(0, client.Width) / _gridX[i]) * _gridX[i];
                        break;
                    }
                }
            }

            if (gridx != 0)
            {
                for (double v = gridxv; ; v += gridx)
                {
                    int x = Pos2MouseX(v, client.Width) + client.Left;
                    // Stops at the first line past the right edge.
                    if (x > client.Right) break;
                    graph.DrawLine(gp, x, client.Top, x, client.Bottom);
                }
            }

            double gridy = 0;
            double gridyv = 0;

            if (_gridY != null)
            {
                for (int i = 0; i < _gridY.Length; i++)
                {
                    // Uses the top edge (pixel row 0) as the start and steps downward, with a 20
                    // px spacing threshold.
                    if (Pos2MouseY(0, client.Height) - Pos2MouseY(_gridY[i], client.Height) > 20)
                    {
                        gridy = _gridY[i];
                        gridyv = (int)(Mouse2PosY(0, client.Height) / _gridY[i]) * _gridY[i];
                        break;
                    }
                }
            }

            if (gridy != 0)
            {
                for (double v = gridyv; ; v -= gridy)
                {
                    int y = Pos2MouseY(v, client.Height) + client.Top;
                    if (y > client.Bottom) break;
                    graph.DrawLine(gp, client.Left, y, client.Right, y);
                }
            }

            // Thick axes at world zero, drawn only when that position falls inside the rectangle.
            int x2 = Pos2MouseX(0, client.Width) + client.Left;
            int y2 = Pos2MouseY(0, client.Height) + client.Top;
            using (Pen p = new Pen(Brushes.Black, 2.0f))
            {
                if (x2 <= client.Right && x2 >= client.Left)
                    graph.DrawLine(p, x2, client.Top, x2, client.Bottom);
                if (y2 <= client.Bottom && y2 >= client.Top)
                    graph.DrawLine(p, client.Left, y2, client.Right, y2);
            }

            if (_limitX != 0)
            {
                x2 = Pos2MouseX(_limitX, client.Width) + client.Left;
                graph.DrawLine(Pens.Black, x2, client.Top, x2, client.Bottom);
            }

            if (_limitY != 0)
            {
                y2 = Pos2MouseY(_limitY, client.Height) + client.Top;
                graph.DrawLine(Pens.Black, client.Left, y2, client.Right, y2);
            }

            // Two samples per X unit, so the first visible sample index is the left-edge X times
            // 2; a left edge of 12.3 gives 24. Negative values clamp to 0.
            int startIndex = (int)(Mouse2PosX(0, client.Width) * 2);
            if (startIndex < 0) startIndex = 0;
            // Holds the previous point; the first point of each row only sets it, so no segment
            // joins the end of one row to the start of the next.
            Point last = new Point(0);
            Pen[] pen = { new Pen(_color1), new Pen(_color2), new Pen(_color3), new Pen(_color4) };
            if (_graph != null && _graph.Length > 4)
            {
                // Rows from index 4 use thin pens, color chosen by i % 4.
                for (int i = 4; i < _graph.Length; i++)
                {
                    if (_graph[i] == null) continue;
                    for (int j = startIndex; j < _graph[i].Length; j++)
                    {
                        x2 = Pos2MouseX(j / 2.0, client.Width) + client.Left;
                        y2 = Pos2MouseY(_graph[i][j], client.Height) + client.Top;
                        if (j != startIndex) graph.DrawLine(pen[i % 4], last.X, last.Y, x2, y2);
                        last.X = x2;
                        last.Y = y2;
                        // Breaks after drawing to the first point beyond the right edge, so the
                        // line still reaches the edge.
                        if (x2 > client.Right) break;
                    }
                }
            }

            if (_extra != null)
            {
                using (Pen pen2 = new Pen(Brushes.Red, 3.0f))
                {
                    for (int i = 0; i < _extra.Length; i++)
                    {
                        if (_extra[i] == null) continue;
                        for (int j = startIndex; j < _extra[i].Length; j++)
                        {
                            x2 = Pos2MouseX(j / 2.0, client.Width) + client.Left;
                            y2 = Pos2MouseY(_extra[i][j], client.Height) + client.Top;
                            if (j != startIndex) graph.DrawLine(i == 0 ? pen2 : Pens.Red, last.X, last.Y, x2, y2);
                            last.X = x2;
                            last.Y = y2;
                            if (x2 > client.Right) break;
                        }
                    }
                }
            }

            pen[0].Dispose();
            pen[1].Dispose();
            pen[2].Dispose();
            pen[3].Dispose();

            //펜 다시 설정
            pen = new Pen[] { new Pen(_color1, 3), new Pen(_color2, 3), new Pen(_color3, 3), new Pen(_color4, 3) };

            // Rows 0-3 are read whenever _graph is non-null, so loaded data needs at least four
            // rows; null rows are skipped.
            if (_graph != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (_graph[i] == null) continue;
                    for (int j = startIndex; j < _graph[i].Length; j++)
                    {
                        x2 = Pos2MouseX(j / 2.0, client.Width) + client.Left;
                        y2 = Pos2MouseY(_graph[i][j], client.Height) + client.Top;
                        if (j != startIndex) graph.DrawLine(pen[i], last.X, last.Y, x2, y2);
                        last.X = x2;
                        last.Y = y2;
                        if (x2 > client.Right) break;
                    }
                }
            }

            gp.Dispose();

            pen[0].Dispose();
            pen[1].Dispose();
            pen[2].Dispose();
            pen[3].Dispose();

            //축방향으로 숫자 추가하기

            if (gridx != 0)
            {
                for (double v = gridxv; ; v += gridx)
                {
                    int x = Pos2MouseX(v, client.Width) + client.Left;
                    if (x > client.Right) break;
                    // Numbers run along the bottom at each vertical grid line; they use the
                    // parent's font, so the control must have a parent when painted.
                    graph.DrawString(((float)v).ToString(), Parent.Font, Brushes.Black, x, client.Top + client.Height - Parent.Font.Height);
                }
            }

            if (gridy != 0)
            {
                for (double v = gridyv; ; v -= gridy)
                {
                    int y = Pos2MouseY(v, client.Height) + client.Top;
                    if (y > client.Bottom) break;
                    // Y numbers sit at the left edge, with up to six decimals.
                    graph.DrawString(((float)v).ToString("0.######"), Parent.Font, Brushes.Black, client.Left, y);
                }
            }

            //축 표시글자

            Font nameFont = new Font(Parent.Font, FontStyle.Bold);

            SizeF sz = graph.MeasureString(_nameX, nameFont);
            // The X name box sits at the bottom-right with a 5 px margin and 2 px padding around
            // the measured text.
            Rectangle rect = new Rectangle(client.Left + client.Width - (int)sz.Width - 5, client.Top + client.Height - (int)sz.Height - 5,
                (int)sz.Width + 4, (int)sz.Height + 4);

            if (!export)
            {
                using (SolidBrush p = new SolidBrush(_color5))
                {
                    graph.FillRectangle(p, rect);
                }
            }
            else graph.FillRectangle(Brushes.White, rect);

            graph.DrawRectangle(Pens.Black, rect);
            graph.DrawString(_nameX, nameFont, Brushes.Black, rect.Left + 2, rect.Top + 2);

            sz = graph.MeasureString(_nameY, nameFont);
            // The Y name box sits at the top-left corner.
            rect = new Rectangle(client.Left + 1, client.Top + 1, (int)sz.Width + 4, (int)sz.Height + 4);

            if (!export)
            {
                using (SolidBrush p = new SolidBrush(_color5))
                {
                    graph.FillRectangle(p, rect);
                }
            }
            else graph.FillRectangle(Brushes.White, rect);
            
            graph.DrawRectangle(Pens.Black, rect);
            graph.DrawString(_nameY, nameFont, Brushes.Black, rect.Left + 2, rect.Top + 2);
            nameFont.Dispose();
        }

        /// <summary>
        /// A left drag pans by shifting the origin by the world distance between the previous and
        /// current cursor, so the grabbed point follows the cursor. A right drag zooms one 1.3 step
        /// per axis for each move event, whatever the distance; moving left or down widens the
        /// span.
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
            // Updated on every move, so the next comparison uses only this event's delta.
            _mouse.X = e.X;
            _mouse.Y = e.Y;
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus switches the border to solid.
            Focus();
            if (e.Button == MouseButtons.Left)
            {
                Capture = true;
                // Recording the press position keeps the first drag move from jumping by the
                // distance moved since the last event.
                _mouse.X = e.X;
                _mouse.Y = e.Y;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Capture = false;
            base.OnMouseUp(e);
        }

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

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Shift with the wheel zooms X, otherwise Y; turning the wheel forward (positive
            // Delta) narrows the span, zooming in.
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
        /// Notes the world point under the cursor, changes the span, then shifts the origin so that
        /// point maps back to the same pixel. With width 600, zero 0, span 60 and x 300: x1 = 30;
        /// span becomes 46.15, the pixel now maps to 23.08, so zero becomes 6.92 and the pixel maps
        /// to 30 again.
        /// </summary>
        void ZoomAtPoint(int x, int y, ZoomAtStyle style)
        {
            double x1 = Mouse2PosX(x);
            double y1 = Mouse2PosY(y);

            switch (style)
            {
                case ZoomAtStyle.Xdec: ZoomX /= 1.3f; break;
                case ZoomAtStyle.Xinc: ZoomX *= 1.3f; break;
                case ZoomAtStyle.Ydec: ZoomY /= 1.3f; break;
                case ZoomAtStyle.Yinc: ZoomY *= 1.3f; break;
            }

            // The ZoomX/ZoomY setter has already invalidated, and the repaint runs after this
            // returns, so the shifted origin is drawn.
            _zero.X -= (float)(Mouse2PosX(x) - x1);
            _zero.Y -= (float)(Mouse2PosY(y) - y1);
        }

        private enum ZoomAtStyle : int { Xinc, Xdec, Yinc, Ydec };
    }
}
