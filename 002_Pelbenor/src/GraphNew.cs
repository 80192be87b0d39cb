/*
 * Draws a plot of several polylines over an optional dotted grid, with bold axes through world
 * zero, tick labels and axis names. Two shared fields define the view: _zero is the world value at
 * the left and bottom edges, and _zoom is the world span across the client width and height. Every
 * converter, the painter and the mouse handlers read or change these two fields, then call
 * Invalidate so OnPaint redraws. Setup supplies grid steps, colors and names, ZoomToContent fits
 * the view to the data, left-drag pans, and right-drag or the wheel zooms around the pointer.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Pelbenor
{
	[System.ComponentModel.DesignerCategory("Code")]
	public class GraphNew : PictureBox
	{
		/// <summary>
		/// Each inner array is one series drawn as a connected line in the color with the same
		/// index; null series are skipped. Setting this does not rescale the view.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public PointF[][] Points
		{
			get { return _points; }
			set { _points = value; Invalidate(); }
		}

		/// <summary>
		/// Set to false while a right-drag zooms, and back to true on any move with neither the
		/// left nor the right button held.
		/// </summary>
		public bool ShowContextMenu
		{
			get { return _showContextMenu; }
		}

		/// <summary>
		/// When true, X values are read as seconds and shown as hh:mm:ss, and X grid lines need 60
		/// instead of 30 pixels of spacing to leave room for the wider labels.
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		public bool XTime
		{
			get { return _xTime; }
			set { _xTime = value; Invalidate(); }
		}

		protected PointF[][] _points = null;
		private bool _showContextMenu = true;
		private bool _xTime = false;
		private string _nameX = "";
		private string _nameY = "";

		private System.Drawing.Color[] _colors = null;

		private System.Drawing.PointF _zoom = new System.Drawing.PointF(600, 1100);
		private System.Drawing.PointF _zero = new System.Drawing.PointF(-30, -50);
		/// <summary>
		/// Span used by ZoomToContent when the data has no extent on an axis.
		/// </summary>
		private System.Drawing.PointF _defaultZoom = new System.Drawing.PointF(1000, 600);
		/// <summary>
		/// Candidate grid steps. OnPaint takes the first one that is wide enough on screen, so they
		/// are expected in ascending order.
		/// </summary>
		double[] _gridX = null;
		double[] _gridY = null;

		/// <summary>
		/// True while the pointer is over the control. This is separate from keyboard focus.
		/// </summary>
		bool _focus = false;
		/// <summary>
		/// Last pointer position in client pixels, used as the reference for drag deltas and for
		/// GetMousePosition.
		/// </summary>
		protected System.Drawing.Point _mouse = new System.Drawing.Point(0);

		private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

		public GraphNew()
		{
			// The pixel mapping depends on ClientSize, so a resize must repaint everything.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			this.BackColor = System.Drawing.Color.White;

			if(!App.IsDesigner) Cursor = Res.GetCursor("Cursors.dot.cur");
		}

		/// <summary>
		/// zoomX and zoomY only become the default span. The current view stays as it is until
		/// ZoomToContent runs.
		/// </summary>
		public void Setup(double zoomX, double zoomY, double[] gridX, double[] gridY, System.Drawing.Color[] colors, string nameX, string nameY)
		{
			_defaultZoom = new PointF((float)zoomX, (float)zoomY);

			_gridX = gridX;
			_gridY = gridY;
			_colors = colors;
			_nameX = nameX;
			_nameY = nameY;

			Invalidate();
		}

		public string GetMousePosition()
		{
			if(_xTime)
			{
				// Seconds split into hours, minutes and seconds. For example, 3725 shows as
				// 01:02:05.
				int t = (int)Mouse2PosX(_mouse.X);
				return string.Format("{0:00}:{1:00}:{2:00} / {3:0.#}", t / 3600, t % 3600 / 60, t % 60, Mouse2PosY(_mouse.Y));
			}
			else
				return string.Format("{0:0.#} / {1:0.#}", Mouse2PosX(_mouse.X), Mouse2PosY(_mouse.Y));
		}

		public void ZoomToContent()
		{
			// The extremes start inverted, so the first point replaces them. With no points the
			// differences stay negative and the default branch runs.
			float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
			if(_points!=null)
				for(int i = 0; i < _points.Length; i++)
					if(_points[i]!=null)
						for(int j = 0; j < _points[i].Length; j++)
						{
							if(minX > _points[i][j].X) minX = _points[i][j].X;
							if(maxX < _points[i][j].X) maxX = _points[i][j].X;
							if(minY > _points[i][j].Y) minY = _points[i][j].Y;
							if(maxY < _points[i][j].Y) maxY = _points[i][j].Y;
						}
			
			// Both extents must be positive, so a single point or a flat line falls back to the
			// default. For example, X from 0 to 100 gives _zoom.X 110 and _zero.X -5, which leaves
			// a 5-unit margin on each side.
			if(maxX - minX > 0 && maxY - minY > 0)
			{
				_zoom.X = (maxX - minX) * 1.1f;
				_zoom.Y = (maxY - minY) * 1.1f;
				_zero.X = minX - (maxX - minX) * 0.05f;
				_zero.Y = minY - (maxY - minY) * 0.05f;
			}
			else
			{
				_zoom = _defaultZoom;
				_zero.X = -_defaultZoom.X * 0.05f;
				_zero.Y = -_defaultZoom.Y * 0.05f;
			}
			Invalidate();
		}

		/// <summary>
		/// Linear pixel-to-world map. With width 500, _zoom.X 1000 and _zero.X -50, pixel 250 maps
		/// to 450.
		/// </summary>
		protected double Mouse2PosX(int x)
		{
			return _zero.X + x * _zoom.X / ClientSize.Width;
		}

		protected double Mouse2PosY(int y)
		{
			// Pixel Y grows downward, so it is flipped. Pixel Height maps to _zero.Y.
			return _zero.Y + (ClientSize.Height - y) * _zoom.Y / ClientSize.Height;
		}

		/// <summary>
		/// Inverse maps, truncated to whole pixels.
		/// </summary>
		protected int Pos2MouseX(double x)
		{
			return (int)((x - _zero.X) *  ClientSize.Width / _zoom.X);
		}

		protected int Pos2MouseY(double y)
		{
			return ClientSize.Height - (int)((y - _zero.Y) * ClientSize.Height / _zoom.Y);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (SolidBrush brush = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(brush, ClientRectangle);

			// Any exception while drawing leaves what was already drawn and adds a red cross over
			// the control.
			try
			{
				double dx = 0, sx = 0, dy = 0, sy = 0;

				using(var p = new Pen(Brushes.LightGray, 1))
				{
					p.DashStyle = DashStyle.Dot;
					if(_gridX != null)
					{
						for(int i = 0; i < _gridX.Length; i++)
						{
							// Takes the first step whose on-screen width exceeds the threshold.
							// With width 600, _zoom.X 1100 and _zero.X -30, a step of 100 measures
							// 70 - 16 = 54 px and is accepted.
							if(Pos2MouseX(_gridX[i]) - Pos2MouseX(0) > (_xTime ? 60 : 30))
							{
								dx = _gridX[i];
								// The first line is the step multiple at the left edge, truncated
								// toward zero. For example, edge 230 with step 100 gives 200, and
								// edge -130 gives -100.
								sx = (int)(Mouse2PosX(0) / _gridX[i]) * _gridX[i];
								break;
							}
						}
					}
					if(dx != 0)
					{
						// Draws rightward until a line lands past the right edge. This ends only
						// because the steps are positive.
						for(double x = sx; ; x += dx)
						{
							int xx = Pos2MouseX(x);
							if(xx > ClientSize.Width) break;
							e.Graphics.DrawLine(p, xx, 0, xx, ClientSize.Height);
						}
					}

					if(_gridY != null)
					{
						for(int i = 0; i < _gridY.Length; i++)
						{
							if(Pos2MouseY(0) - Pos2MouseY(_gridY[i]) > 20)
							{
								dy = _gridY[i];
								// Mouse2PosY(0) is the world value at the top edge, and lines are
								// then drawn downward from it.
								sy = (int)(Mouse2PosY(0) / _gridY[i]) * _gridY[i];
								break;
							}
						}
					}
					if(dy != 0)
					{
						for(double y = sy; ; y -= dy)
						{
							int yy = Pos2MouseY(y);
							if(yy > ClientSize.Height) break;
							e.Graphics.DrawLine(p, 0, yy, ClientSize.Width, yy);
						}
					}
				}

				using(var p = new Pen(Brushes.Black, 2))
				{
					// The axes pass through world zero and fall outside the view when zero is not
					// visible.
					e.Graphics.DrawLine(p, Pos2MouseX(0), 0, Pos2MouseX(0), ClientSize.Height);
					e.Graphics.DrawLine(p, 0, Pos2MouseY(0), ClientSize.Width, Pos2MouseY(0));
				}

				if(_points != null)
				{
					for(int i = 0; i < _points.Length; i++)
						if(_points[i] != null)
						{
							using(var p = new Pen(_colors!=null && i < _colors.Length ? _colors[i] : Color.Gray, 2))
							{
								// A series with fewer than two points draws nothing.
								for(int j = 1; j < _points[i].Length; j++)
									e.Graphics.DrawLine(p, Pos2MouseX(_points[i][j - 1].X), Pos2MouseY(_points[i][j - 1].Y), Pos2MouseX(_points[i][j].X), Pos2MouseY(_points[i][j].Y));
							}
						}
				}

				// The border is black while the pointer is over the control, and solid while the
				// control has keyboard focus.
				using(var p = new Pen(_focus?Brushes.Black:Brushes.Gray, 1))
				{
					p.DashStyle = Focused ? DashStyle.Solid : DashStyle.Dash;
					e.Graphics.DrawRectangle(p, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
				}

				// Labels are drawn after the lines so they stay on top. They reuse sx and dx, so
				// each label sits on its grid line.
				if(dx != 0)
				{
					for(double x = sx; ; x += dx)
					{
						int xx = Pos2MouseX(x);
						if(xx > ClientSize.Width) break;
						if(_xTime)
							e.Graphics.DrawString(string.Format("{0:00}:{1:00}:{2:00}", (int)x / 3600, (int)x % 3600 / 60, (int)x % 60), Parent.Font, Brushes.Black, xx, ClientSize.Height - Parent.Font.Height);
						else
							e.Graphics.DrawString(((float)x).ToString("0.######"), Parent.Font, Brushes.Black, xx, ClientSize.Height - Parent.Font.Height);
					}
				}
				if(dy != 0)
				{
					for(double y = sy; ; y -= dy)
					{
						int yy = Pos2MouseY(y);
						if(yy > ClientSize.Height) break;
						// Y labels sit at the left edge, with their top on the grid line.
						e.Graphics.DrawString(((float)y).ToString("0.######"), Parent.Font, Brushes.Black, 0, yy);
					}
				}

				// Axis names show only while the pointer is over the control: X at the bottom
				// right and Y at the top left, each in a boxed background.
				if(_focus)
				{
					using(var f = new Font(Parent.Font, FontStyle.Bold))
					{
						var s = e.Graphics.MeasureString(_nameX, f);
						Rectangle r = new Rectangle(ClientSize.Width - (int)s.Width - 3, ClientSize.Height - (int)s.Height - 3, (int)s.Width + 2, (int)s.Height + 2);
						e.Graphics.FillRectangle(System.Drawing.Brushes.White, r);
						e.Graphics.DrawRectangle(System.Drawing.Pens.Black, r);
						e.Graphics.DrawString(_nameX, f, Brushes.Black, ClientSize.Width - (int)s.Width - 2, ClientSize.Height - (int)s.Height - 2);

						s = e.Graphics.MeasureString(_nameY, f);
						r = new Rectangle(0, 0, (int)s.Width + 2, (int)s.Height + 2);
						e.Graphics.FillRectangle(System.Drawing.Brushes.White, r);
						e.Graphics.DrawRectangle(System.Drawing.Pens.Black, r);
						e.Graphics.DrawString(_nameY, f, Brushes.Black, 0, 0);
					}
				}
			}
			catch
			{
				e.Graphics.DrawLine(Pens.Red, 0, 0, ClientSize.Width, ClientSize.Height);
				e.Graphics.DrawLine(Pens.Red, ClientSize.Width, 0, 0, ClientSize.Height);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				// The view shifts by the world distance the pointer moved, so the point under the
				// cursor follows it.
				_zero.X += (float)(Mouse2PosX(_mouse.X) - Mouse2PosX(e.X));
				_zero.Y += (float)(Mouse2PosY(_mouse.Y) - Mouse2PosY(e.Y));
				Invalidate();
			}
			else if(e.Button == MouseButtons.Right)
			{
				// Each move event is one 1.3 step regardless of distance. Moving left or down
				// widens a span and moving right or up narrows it. A diagonal move changes both
				// axes.
				if(_mouse.X > e.X)
				{
					ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xinc);
					_showContextMenu = false;
				}
				if(_mouse.X < e.X)
				{
					ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xdec);
					_showContextMenu = false;
				}
				if(_mouse.Y < e.Y)
				{
					ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Yinc);
					_showContextMenu = false;
				}
				if(_mouse.Y > e.Y)
				{
					ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Ydec);
					_showContextMenu = false;
				}
			}
			else _showContextMenu = true;

			// Updated on every move, so the next delta is measured from this event.
			_mouse.X = e.X;
			_mouse.Y = e.Y;
			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A left press captures the mouse so a drag continues outside the control.
			Focus();
			if(e.Button == MouseButtons.Left)
			{
				Capture = true;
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
			// Shift with the wheel zooms X, and the plain wheel zooms Y. Wheel up narrows the
			// span, which zooms in.
			if((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
			{
				if(e.Delta>0)
					ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xdec);
				else
					ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Xinc);
			}
			else
			{
				if(e.Delta>0)
					ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Ydec);
				else
					ZoomAtPoint(e.X, e.Y, ZoomAtStyle.Yinc);
			}

			base.OnMouseWheel(e);
		}

		private enum ZoomAtStyle { Xinc, Xdec, Yinc, Ydec }
		/// <summary>
		/// Records the world point under the pointer, scales the span by 1.3, then shifts _zero by
		/// how far that point moved on screen, so the point stays under the cursor.
		/// </summary>
		private void ZoomAtPoint(int x, int y, ZoomAtStyle style)
		{
			double intX = Mouse2PosX(x);
			double intY = Mouse2PosY(y);

			switch(style)
			{
				case ZoomAtStyle.Xdec: _zoom.X /= 1.3f; break;
				case ZoomAtStyle.Xinc: _zoom.X *= 1.3f; break;
				case ZoomAtStyle.Ydec: _zoom.Y /= 1.3f; break;
				case ZoomAtStyle.Yinc: _zoom.Y *= 1.3f; break;
			}
			_zero.X -= (float)(Mouse2PosX(x) - intX);
			_zero.Y -= (float)(Mouse2PosY(y) - intY);

			Invalidate();
		}
	}
}
