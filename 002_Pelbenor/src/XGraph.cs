/*
 * Plots figures, grid lines, axis values and a legend inside a picture box by mapping a world
 * rectangle onto the client area. That mapping rests on two shared fields: the world point at the
 * bottom-left corner and the world span shown across the control. Screen paints and GetImage
 * exports both run Draw, but screen paints first refit the view to the figures' combined bounds
 * unless the user has panned or zoomed. Mouse handlers change the shared view fields and
 * invalidate: a left drag pans, a right drag or the wheel zooms about the pointer, and a middle or
 * two-button click restores the fitted view. Each figure supplies Measure for fitting and Draw for
 * rendering, and converts its coordinates through the owner's mapping methods.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace Pelbenor
{
	[DesignerCategory("Code")]
	public class XGraph : PictureBox
	{
		/// <summary>
		/// Re-declared so the designer treats white, the colour the constructor sets, as the
		/// default.
		/// </summary>
		[DefaultValue(typeof(Color), "White")] public new Color BackColor { get { return base.BackColor; } set { base.BackColor = value; } }
		/// <summary>
		/// Figures are measured for auto-fit and drawn in array order, so later entries paint over
		/// earlier ones.
		/// </summary>
		[Browsable(false)] public Figure[] Figures { get { return _figure; } set { _figure = value; } } private Figure[] _figure;
		/// <summary>
		/// Legend rows, shown at the bottom-left only while the pointer is over the control.
		/// </summary>
		[Browsable(false)] public Tip[] Tips { get { return _tip; } set { _tip = value; } } private Tip[] _tip;
		/// <summary>
		/// Candidate grid steps in world units. Draw takes the first entry whose spacing exceeds 40
		/// pixels (20 for Y), so an ascending list yields the finest readable grid. Null falls back
		/// to the decade or time list, and if no entry qualifies, that axis gets no grid lines or
		/// values.
		/// </summary>
		[Browsable(false)] public double[] GridX { get { return _gridX; } set { _gridX = value; } } private double[] _gridX = null;//default auto
		[Browsable(false)] public double[] GridY { get { return _gridY; } set { _gridY = value; } } private double[] _gridY = null;
		[Browsable(false)][DefaultValue("")] public string NameX { get { return _nameX; } set { _nameX = value; } } private string _nameX = "";
		[Browsable(false)][DefaultValue("")] public string NameY { get { return _nameY; } set { _nameY = value; } } private string _nameY = "";
		/// <summary>
		/// World span shown across the client width and height. While auto-fit is active, the next
		/// screen paint overwrites a value set here.
		/// </summary>
		[Browsable(false)] public PointF Zoom { get { return _zoom; } set { _zoom = value; } } private PointF _zoom = new PointF(110, 110);
		/// <summary>
		/// When set, X values and the X part of the cursor readout are shown as
		/// hours:minutes:seconds of a value in seconds.
		/// </summary>
		[Browsable(false)][DefaultValue(false)] public bool TimeX { get { return _timeX; } set { _timeX = value; } } private bool _timeX = false;
		[Browsable(false)][DefaultValue(false)] public bool TimeY { get { return _timeY; } set { _timeY = value; } } private bool _timeY = false;
		//--------------------------------
		private PointF _zero = new PointF(-30, -50);
		/// <summary>
		/// Used when the figures give no area; with the 5% margin the default view runs from -5.5
		/// to 104.5 on both axes.
		/// </summary>
		private PointF _zoomDefault = new PointF(110, 110);
		/// <summary>
		/// Decade steps from a millionth to a million, the default grid candidates for plain axes.
		/// </summary>
		private double[] _gridDefault = new double[] { 1e-6, 1e-5, 1e-4, 1e-3, 1e-2, 1e-1, 1e+0, 1e+1, 1e+2, 1e+3, 1e+4, 1e+5, 1e+6 };
		/// <summary>
		/// Time steps in seconds: one second, ten seconds, a minute, ten minutes, an hour and ten
		/// hours.
		/// </summary>
		private double[] _gridTimeDefault = new double[] { 1, 10, 60, 600, 3600, 36000 };
		/// <summary>
		/// Tracks mouse hover, not keyboard focus; it gates the axis names on screen, the cursor
		/// readout, the legend and the black border.
		/// </summary>
		private bool _focus = false;
		/// <summary>
		/// Last pointer position in client pixels, so each move can work out the drag or zoom
		/// direction from the previous one.
		/// </summary>
		protected Point _mouse = new Point(0);
		/// <summary>
		/// Set by any pan or pointer zoom to stop screen paints from refitting the view, and
		/// cleared by ZoomToContent; the border is dashed while it is set.
		/// </summary>
		private bool _nozoom = false;
		//--------------------------------
		public XGraph()
		{
			// Double-buffered user painting avoids flicker, and ResizeRedraw repaints on resize,
			// which also refits the view.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			//----
			BackColor = Color.White;
			if(!App.IsDesigner) Cursor = Res.GetCursor("Cursors.dot.cur");
		}
		/// <summary>
		/// Renders into a new bitmap that the caller must dispose. A non-zero scale skips auto-fit
		/// so the current view is kept, multiplies grid thresholds, fonts and pen widths, always
		/// shows axis names, and omits figures built with export false.
		/// </summary>
		public Image GetImage(int width, int height, float scale = 1)
		{
			Bitmap bitmap = new Bitmap(width, height);
			using(Graphics graph = Graphics.FromImage(bitmap))
			{
				Draw(graph, bitmap.Size, scale);
				using(Pen pen = new Pen(Color.Gray, scale))
				{
					graph.DrawRectangle(pen, 0, 0, width - 1, height - 1);
				}
			}
			return bitmap;
		}
		//--------------------------------
		protected double Mouse2PosX(int x, int width) { return _zero.X + x * _zoom.X / width; }
		/// <summary>
		/// Pixel rows grow downward while world y grows upward, so the row is measured from the
		/// bottom: with height 200, _zero.Y -5 and _zoom.Y 110, row 200 maps to -5 and row 0 maps
		/// to 105.
		/// </summary>
		protected double Mouse2PosY(int y, int height) { return _zero.Y + (height - y) * _zoom.Y / height; }
		/// <summary>
		/// The int cast truncates toward zero, so world points less than a pixel apart can land on
		/// the same pixel.
		/// </summary>
		protected int Pos2MouseX(double x, int width) { return (int)((x - _zero.X) * width / _zoom.X); }
		protected int Pos2MouseY(double y, int height) { return height - (int)((y - _zero.Y) * height / _zoom.Y); }
		/// <summary>
		/// Draw does not clear the surface, so the background is filled first; the border turns
		/// black while hovered and dashed once auto-fit is off.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			using(SolidBrush brush = new SolidBrush(BackColor)) e.Graphics.FillRectangle(brush, ClientRectangle);
			Draw(e.Graphics, ClientSize);
			using(Pen pen = new Pen(_focus ? Color.Black : Color.Gray))
			{
				if(_nozoom) pen.DashStyle = DashStyle.Dash;
				e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
			}
		}
		//--------------------------------
		private void Draw(Graphics graph, Size client, float scale = 0)
		{
			// All drawing runs in one try; any exception keeps what was already drawn and adds a
			// red cross over the area.
			try
			{
				//---- view to content
				if(scale == 0 && !_nozoom) ZoomToContent(false);
				//---- grid
				double dGridX = 0, firstGridX = 0, dGridY = 0, firstGridY = 0;
				using(Pen pen = new Pen(Brushes.AliceBlue, 1))
				{
					double[] grid = _gridX;
					if(grid == null) grid = _timeX ? _gridTimeDefault : _gridDefault;
					// Example: width 440, _zoom.X 110 and _zero.X -5.5 give 4 pixels per unit;
					// step 10 spans 62 - 22 = 40 pixels, which is not more than 40, so step 100 is
					// chosen.
					for(int i = 0; i < grid.Length; i++) if(Pos2MouseX(grid[i], client.Width) - Pos2MouseX(0, client.Width) > (scale == 0 ? 40 : 40 * scale))
					{
						dGridX = grid[i];
						// Truncating the left edge's value to a step multiple starts at or just
						// right of a negative edge, or just left of a positive one, so no visible
						// line is skipped.
						firstGridX = (int)(Mouse2PosX(0, client.Width) / grid[i]) * grid[i];
						break;
					}
					if(dGridX != 0)
					{
						for(double value = firstGridX; true; value += dGridX)
						{
							int pos = Pos2MouseX(value, client.Width);
							if(pos > client.Width) break;
							graph.DrawLine(pen, pos, 0, pos, client.Height);
						}
					}
					//----
					grid = _gridY;
					if(grid == null) grid = _timeY ? _gridTimeDefault : _gridDefault;
					for(int i = 0; i < grid.Length; i++) if(Pos2MouseY(0, client.Height) - Pos2MouseY(grid[i], client.Height) > (scale == 0 ? 20 : 20 * scale))
					{
						dGridY = grid[i];
						// Starts from the value at the top row; the loop below walks down in
						// value, which is down on screen, until it passes the bottom.
						firstGridY = (int)(Mouse2PosY(0, client.Height) / grid[i]) * grid[i];
						break;
					}
					if(dGridY != 0)
					{
						for(double value = firstGridY; true; value -= dGridY)
						{
							int pos = Pos2MouseY(value, client.Height);
							if(pos > client.Height) break;
							graph.DrawLine(pen, 0, pos, client.Width, pos);
						}
					}
				}
				//---- axis
				using(Pen pen = new Pen(Brushes.Black, 2))
				{
					// Axes sit at world zero; auto-fit always includes the origin, but after
					// panning they can lie outside the control.
					graph.DrawLine(pen, Pos2MouseX(0, client.Width), 0, Pos2MouseX(0, client.Width), client.Height);
					graph.DrawLine(pen, 0, Pos2MouseY(0, client.Height), client.Width, Pos2MouseY(0, client.Height));
				}
				//---- figures
				if(_figure != null)
				{
					// Figures draw after the grid and axes but before the value labels, so labels
					// stay on top.
					for(int i = 0; i < _figure.Length; i++) _figure[i].Draw(this, graph, client, scale);
				}
				//---- values
				using(Font font = new Font(Parent.Font.FontFamily, scale == 0 ? Parent.Font.Size : Parent.Font.Size * scale))
				{
					// Labels repeat the grid-line stepping so each value sits beside its line: X
					// values along the bottom row, Y values at the left edge.
					if(dGridX != 0)
					{
						for(double value = firstGridX; true; value += dGridX)
						{
							int pos = Pos2MouseX(value, client.Width);
							if(pos > client.Width) break;
							string name = value.ToString("0.######");
							// Splits the absolute value into hours, minutes and seconds and puts
							// the sign in front: 3725 gives 01:02:05 and -90 gives -00:01:30.
							if(_timeX) name = string.Format("{0}{1:00}:{2:00}:{3:00}", value < 0 ? "-" : "", (int)Math.Abs(value / 3600), (int)Math.Abs((value % 3600) / 60), (int)Math.Abs(value % 60));
							graph.DrawString(name, font, Brushes.Black, pos, client.Height - font.Height);
						}
					}
					//----
					if(dGridY != 0)
					{
						for(double value = firstGridY; true; value -= dGridY)
						{
							int pos = Pos2MouseY(value, client.Height);
							if(pos > client.Height) break;
							string name = value.ToString("0.######");
							if(_timeY) name = string.Format("{0}{1:00}:{2:00}:{3:00}", value < 0 ? "-" : "", (int)Math.Abs(value / 3600), (int)Math.Abs((value % 3600) / 60), (int)Math.Abs(value % 60));
							graph.DrawString(name, font, Brushes.Black, 0, pos);
						}
					}
				}
				using(Font font = new Font(Parent.Font.FontFamily, scale == 0 ? Parent.Font.Size : Parent.Font.Size * scale, FontStyle.Bold))
				{
					// Axis names appear while hovered and in every export, X in a box at the
					// bottom-right and Y at the top-left.
					if(_focus || scale != 0)
					{
						SizeF size;
						Rectangle box;
						//---- names
						size = graph.MeasureString(_nameX, font);
						// The box is 2 pixels wider than the text and inset 3 pixels from the
						// right edge and 1 from the bottom, so its outline stays inside the
						// control.
						box = new Rectangle(client.Width - (int)size.Width - 3, client.Height - (int)size.Height - 1, (int)size.Width + 2, (int)size.Height);
						graph.FillRectangle(Brushes.White, box);
						graph.DrawRectangle(Pens.Black, box);
						graph.DrawString(_nameX, font, Brushes.Black, box.X, box.Y);
						//----
						size = graph.MeasureString(_nameY, font);
						box = new Rectangle(0, 0, (int)size.Width + 2, (int)size.Height);
						graph.FillRectangle(Brushes.White, box);
						graph.DrawRectangle(Pens.Black, box);
						graph.DrawString(_nameY, font, Brushes.Black, box.X, box.Y);
					}
					if(_focus)
					{
						//---- cursor position
						double mouseX = Mouse2PosX(PointToClient(MousePosition).X, client.Width);
						double mouseY = Mouse2PosY(PointToClient(MousePosition).Y, client.Height);
						// Decimals grow as the visible span shrinks, one per threshold passed
						// below 10, 1, 0.1, 0.01 and 0.001: a span of 5 gives "0.0" and 0.05 gives
						// "0.000". Y uses thresholds 3 to 0.0003 instead.
						string label = mouseX.ToString("0." + (_zoom.X < 10 ? "0" : "") + (_zoom.X < 1 ? "0" : "") + (_zoom.X < 0.1 ? "0" : "") + (_zoom.X < 0.01 ? "0" : "") + (_zoom.X < 0.001 ? "0" : ""));
						if(_timeX) label = string.Format("{0}{1:00}:{2:00}:{3:00}", mouseX < 0 ? "-" : "", (int)Math.Abs(mouseX / 3600), (int)Math.Abs((mouseX % 3600) / 60), (int)Math.Abs(mouseX % 60));
						label += " x ";
						if(_timeY) label += string.Format("{0}{1:00}:{2:00}:{3:00}", mouseY < 0 ? "-" : "", (int)Math.Abs(mouseY / 3600), (int)Math.Abs((mouseY % 3600) / 60), (int)Math.Abs(mouseY % 60));
						else label += mouseY.ToString("0." + (_zoom.Y < 3 ? "0" : "") + (_zoom.Y < 0.3 ? "0" : "") + (_zoom.Y < 0.03 ? "0" : "") + (_zoom.Y < 0.003 ? "0" : "") + (_zoom.Y < 0.0003 ? "0" : ""));
						SizeF size = graph.MeasureString(label, font);
						// The readout box sits at the top-right as "x x y".
						Rectangle box = new Rectangle(client.Width - (int)size.Width - 3, 0, (int)size.Width + 2, (int)size.Height);
						graph.FillRectangle(Brushes.White, box);
						graph.DrawRectangle(Pens.Black, box);
						graph.DrawString(label, font, Brushes.Black, box.X, box.Y);
					}
				}
				//---- help
				if(_tip != null && _focus)
				{
					// The first pass finds the widest row and the total height so the box fits;
					// the second pass draws the rows.
					SizeF size = SizeF.Empty;
					for(int i = 0; i < _tip.Length; i++)
					{
						SizeF temp = graph.MeasureString(_tip[i].Text, Parent.Font);
						if(size.Width < temp.Width) size.Width = temp.Width;
						size.Height += temp.Height;
					}
					// The 12 extra pixels leave room for a colour swatch before each row's text,
					// which starts 10 pixels in.
					Rectangle box = new Rectangle(0, client.Height - (int)size.Height - 1, (int)size.Width + 12, (int)size.Height);
					graph.FillRectangle(Brushes.White, box);
					graph.DrawRectangle(Pens.Black, box);
					for(int i = 0, deltaH = 0; i < _tip.Length; i++)
					{
						SizeF temp = graph.MeasureString(_tip[i].Text, Parent.Font);
						graph.DrawString(_tip[i].Text, Parent.Font, Brushes.Black, box.X + 10, box.Y + deltaH);
						using(Pen pen = new Pen(_tip[i].Color, 3))
						{
							// The swatch is 3 pixels thick, runs from 2 to 10 pixels across and is
							// centred on its row.
							graph.DrawLine(pen, box.X + 2, box.Y + deltaH + (int)temp.Height / 2, box.X + 10, box.Y + deltaH + (int)temp.Height / 2);
						}
						deltaH += (int)temp.Height;
					}
				}
			}
			catch
			{
				graph.DrawLine(Pens.Red, 0, 0, client.Width, client.Height);
				graph.DrawLine(Pens.Red, client.Width, 0, 0, client.Height);
			}
		}
		//--------------------------------
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// A left drag adds the world distance between the previous and current pointer
			// positions to _zero, so the grabbed point stays under the pointer; auto-fit is turned
			// off so the next paint keeps the pan.
			if(e.Button == MouseButtons.Left)
			{
				_nozoom = true;
				_zero.X += (float)(Mouse2PosX(_mouse.X, ClientSize.Width) - Mouse2PosX(e.X, ClientSize.Width));
				_zero.Y += (float)(Mouse2PosY(_mouse.Y, ClientSize.Height) - Mouse2PosY(e.Y, ClientSize.Height));
				Invalidate();
			}
			else
			{
				if(e.Button == MouseButtons.Right)
				{
					// A right drag zooms about the pointer: moving left or down widens the span,
					// moving right or up narrows it, with one 1.3 step per axis per move event.
					if(_mouse.X > e.X) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xinc);
					if(_mouse.X < e.X) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xdec);
					if(_mouse.Y < e.Y) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Yinc);
					if(_mouse.Y > e.Y) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Ydec);
				}
				// Plain moves also repaint so the cursor readout follows the pointer.
				Invalidate();
			}
			// Stored after handling so the next move compares against this position.
			_mouse.X = e.X;
			_mouse.Y = e.Y;
			base.OnMouseMove(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.Focus();//trick mean focusable control
			if(e.Button == MouseButtons.Left)
			{
				// Capture keeps move events coming while dragging outside the control; a right
				// press releases it.
				this.Capture = true;
				_mouse.X = e.X;
				_mouse.Y = e.Y;
			}
			if(e.Button == MouseButtons.Right) this.Capture = false;
			base.OnMouseDown(e);
		}
		protected override void OnMouseClick(MouseEventArgs e)
		{
			// A middle click, or a click of one button while the other is held, refits the view
			// and turns auto-fit back on.
			if(e.Button == MouseButtons.Middle || e.Button == MouseButtons.Left && Control.MouseButtons == MouseButtons.Right || e.Button == MouseButtons.Right && Control.MouseButtons == MouseButtons.Left) ZoomToContent(true);
			base.OnMouseClick(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			this.Capture = false;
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
			// Shift with the wheel zooms X, the plain wheel zooms Y; a positive delta narrows the
			// span about the pointer.
			if((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
			{
				if(e.Delta > 0) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xdec);
				else ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xinc);
			}
			else
			{
				if(e.Delta > 0) ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Ydec);
				else ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Yinc);
			}
			base.OnMouseWheel(e);
		}
		//--------------------------------
		private void ZoomAtPoint(int x, int y, ZoomAtStyle style)
		{
			// Keeps the world point under the pointer fixed. Example: width 440, _zero.X 0,
			// _zoom.X 110; pixel 220 reads 55, Xdec makes the span about 84.6, the pixel then
			// reads about 42.3, so _zero.X becomes about 12.7 and the pixel reads 55 again.
			_nozoom = true;
			double mouseX = Mouse2PosX(x, ClientSize.Width);
			double mouseY = Mouse2PosY(y, ClientSize.Height);
			switch(style)
			{
				case ZoomAtStyle.Xdec: _zoom.X /= 1.3f; break;
				case ZoomAtStyle.Xinc: _zoom.X *= 1.3f; break;
				case ZoomAtStyle.Ydec: _zoom.Y /= 1.3f; break;
				case ZoomAtStyle.Yinc: _zoom.Y *= 1.3f; break;
			}
			_zero.X -= (float)(Mouse2PosX(x, ClientSize.Width) - mouseX);
			_zero.Y -= (float)(Mouse2PosY(y, ClientSize.Height) - mouseY);
			Invalidate();
		}
		private enum ZoomAtStyle { Xinc, Xdec, Yinc, Ydec };
		private void ZoomToContent(bool invalidate)
		{
			// Bounds start at zero, so the origin is always inside the fitted view.
			float minX = 0;
			float maxX = 0;
			float minY = 0;
			float maxY = 0;
			_nozoom = false;
			if(_figure != null)
			{
				for(int i = 0; i < _figure.Length; i++)
				{
					RectangleF rect = _figure[i].Measure();
					if(minX > rect.X) minX = rect.X;
					if(maxX < rect.Right) maxX = rect.Right;
					if(minY > rect.Y) minY = rect.Y;
					if(maxY < rect.Bottom) maxY = rect.Bottom;
				}
			}
			// A fit needs extent on both axes, or both fall back to the default. Example: figures
			// over x 0..100 and y 0..50 give a span of 110 by 55 and _zero (-5, -2.5), a 5% margin
			// on each side.
			if(maxX - minX > 0 && maxY - minY > 0)
			{
				_zoom.X = (maxX - minX) * 1.1f;
				_zoom.Y = (maxY - minY) * 1.1f;
				_zero.X = minX - (maxX - minX) * 0.05f;
				_zero.Y = minY - (maxY - minY) * 0.05f;
			}
			else
			{
				_zoom = _zoomDefault;
				_zero.X = -_zoomDefault.X * 0.05f;
				_zero.Y = -_zoomDefault.Y * 0.05f;
			}
			if(invalidate) Invalidate();
		}
		//================================
		public abstract class Figure
		{
			/// <summary>
			/// Returns the world bounding box used by auto-fit; a zero-size rectangle at the origin
			/// adds nothing, because the origin is already included.
			/// </summary>
			public abstract RectangleF Measure();
			/// <summary>
			/// Scale is 0 for screen paints and the export factor otherwise; coordinates go through
			/// the owner's mapping methods.
			/// </summary>
			public abstract void Draw(XGraph owner, Graphics graphics, Size client, float scale);
		}
		//================================
		public class FigureSpline : Figure
		{
			private PointF[] _points;
			private Color _color;
			private int _width;
			private bool _export = false;
			public FigureSpline(PointF[] points, Color color, int width = 1, bool export = true)
			{
				_points = points;
				_color = color;
				_width = width;
				_export = export;
			}
			/// <summary>
			/// A null or empty point list leaves min at float.MaxValue and max at float.MinValue,
			/// giving Right and Bottom of negative infinity, which moves none of ZoomToContent's
			/// bounds.
			/// </summary>
			public override RectangleF Measure()
			{
				float minX = float.MaxValue;
				float maxX = float.MinValue;
				float minY = float.MaxValue;
				float maxY = float.MinValue;
				if(_points != null)
				{
					for(int i = 0; i < _points.Length; i++)
					{
						if(minX > _points[i].X) minX = _points[i].X;
						if(maxX < _points[i].X) maxX = _points[i].X;
						if(minY > _points[i].Y) minY = _points[i].Y;
						if(maxY < _points[i].Y) maxY = _points[i].Y;
					}
				}
				return new RectangleF(minX, minY, maxX - minX, maxY - minY);
			}
			public override void Draw(XGraph owner, Graphics graphics, Size client, float scale)
			{
				// In exports, figures built with export false draw nothing.
				if(scale != 0 && !_export) return;
				if(_points != null)
				{
					using(Pen pen = new Pen(_color, scale == 0 ? _width : _width * scale))
					{
						// Joins consecutive points with straight segments, so fewer than two
						// points draw nothing.
						for(int i = 1; i < _points.Length; i++) graphics.DrawLine(pen, owner.Pos2MouseX(_points[i - 1].X, client.Width), owner.Pos2MouseY(_points[i - 1].Y, client.Height), owner.Pos2MouseX(_points[i].X, client.Width), owner.Pos2MouseY(_points[i].Y, client.Height));
					}
				}
			}
		}
		//================================
		public class FigureLine : Figure
		{
			/// <summary>
			/// Slope and intercept of y = k * x + b.
			/// </summary>
			private double _k, _b;
			private Color _color;
			private int _width;
			private bool _export = false;
			public FigureLine(double k, double b, Color color, int width = 1, bool export = true)
			{
				_k = k;
				_b = b;
				_color = color;
				_width = width;
				_export = export;
			}
			public override RectangleF Measure()
			{
				// A zero-size rectangle at the origin, so auto-fit ignores the line.
				return new RectangleF(0, 0, 0, 0);
			}
			public override void Draw(XGraph owner, Graphics graphics, Size client, float scale)
			{
				if(scale != 0 && !_export) return;
				var zero = owner._zero;
				var zoom = owner._zoom;
				using(Pen pen = new Pen(_color, scale == 0 ? _width : _width * scale))
				{
					// Runs from the left to the right edge of the visible world range, so the line
					// spans the full width at any pan or zoom.
					graphics.DrawLine(pen, owner.Pos2MouseX(zero.X, client.Width), owner.Pos2MouseY(zero.X * (float)_k + (float)_b, client.Height), owner.Pos2MouseX(zero.X + zoom.X, client.Width), owner.Pos2MouseY((zero.X + zoom.X) * (float)_k + (float)_b, client.Height));
				}
			}
		}
		//================================
		public class FigurePoint : Figure
		{
			private double _x, _y;
			private Color _color;
			private Shape _shape;
			/// <summary>
			/// Radius in pixels, multiplied by the scale on export.
			/// </summary>
			private int _radius;
			private int _width;
			private bool _export = false;
			public FigurePoint(double x, double y, Color color, Shape shape = Shape.SolidCircle, int radius = 2, int width = 1, bool export = true)
			{
				_x = x;
				_y = y;
				_color = color;
				_shape = shape;
				_radius = radius;
				_width = width;
				_export = export;
			}
			public override RectangleF Measure()
			{
				// A zero-size rectangle at the point, so auto-fit includes it.
				return new RectangleF((float)_x, (float)_y, 0, 0);
			}
			public override void Draw(XGraph owner, Graphics graphics, Size client, float scale)
			{
				if(scale != 0 && !_export) return;
				int x = owner.Pos2MouseX(_x, client.Width);
				int y = owner.Pos2MouseY(_y, client.Height);
				int r = scale == 0 ? _radius : (int)(_radius * scale);
				// Exports always draw a solid circle, whatever shape was chosen.
				switch(scale == 0 ? _shape : Shape.SolidCircle)
				{
					case Shape.Circle:
						using(Pen pen = new Pen(_color, _width))
						{
							graphics.DrawEllipse(pen, x - r, y - r, r * 2, r * 2);
						}
						break;
					case Shape.SolidCircle:
						using(Brush brush = new SolidBrush(_color))
						{
							graphics.FillEllipse(brush, x - r, y - r, r * 2, r * 2);
						}
						break;
					case Shape.Cross:
						using(Pen pen = new Pen(_color, _width))
						{
							graphics.DrawLine(pen, x - r, y - r, x + r, y + r);
							graphics.DrawLine(pen, x - r, y + r, x + r, y - r);
						}
						break;
				}
			}
			public enum Shape { Circle, SolidCircle, Cross };
		}
		//================================
		public struct Tip
		{
			/// <summary>
			/// Legend row text; Color is its swatch colour.
			/// </summary>
			public string Text;
			public Color Color;
			public Tip(string text, Color color)
			{
				this.Text = text;
				this.Color = color;
			}
		}
	}
}
