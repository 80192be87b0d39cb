/*
 * Implements a borderless Windows Forms window that draws its own caption bar, icon, title,
 * border, caption buttons and resize grip, and handles dragging, resizing and button clicks
 * itself. OnPaint fills two vertical gradients, then calls DrawFocus for all outlines. A left
 * press in the caption (minus the rightmost caption-height cell) or in the bottom-right grip
 * square sets _moving or _sizing, records the press point and captures the mouse. OnMouseMove then
 * moves or resizes the form until OnMouseUp clears both flags.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
	[DesignerCategory("Form")]
	public class FormBase : Form
	{
		/// <summary>
		/// _caption is the caption bar height in pixels and also the cell width each caption button
		/// is laid out in; _grip is the side of the bottom-right resize square.
		/// </summary>
		private int _caption = 20;
		private int _grip = 10;
		/// <summary>
		/// _point is the client position of the mouse at press time; _size is the form size then,
		/// used as the base for resizing.
		/// </summary>
		private Point _point = new Point();
		private Size _size = new Size();
		/// <summary>
		/// True while the mouse is over the form; outlines are then drawn black instead of gray.
		/// </summary>
		private bool _focused = false;
		private bool _sizing = false;
		private bool _moving = false;
		private bool _active = false;
		private Color _colorWindowUp = Color.White;
		private Color _colorWindowBottom = Color.LightBlue;
		private Color _colorCaptionUp = Color.White;
		private Color _colorCaptionBottom = Color.LightBlue;
		private Color _colorActiveUp = Color.White;
		private Color _colorActiveBottom = Color.LightSkyBlue;
		private bool _sizeable = true;

		[Category("Appearance"),Description("True if window is sizeable, false if not.")]
		public bool Sizeable
		{
			get { return _sizeable; }
			set { _sizeable = value; Invalidate(); }
		}

		public FormBase()
		{
			FormBorderStyle = FormBorderStyle.None;

			Text = null;
			StartPosition = FormStartPosition.Manual;
			// With _caption 20 this is 60 by 40, room for three caption button cells.
			MinimumSize = new Size(_caption * 3, _caption * 2);

			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			// ResizeRedraw repaints the whole surface on every size change, so gradients and
			// right-aligned buttons follow the new width.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override void OnActivated(EventArgs e)
		{
			_active = true; Invalidate(); base.OnActivated(e);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			_active = false; Invalidate(); base.OnDeactivate(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle windowRect = new Rectangle(0, _caption, Width, Height - _caption);
			using (LinearGradientBrush windowBrush =
				new LinearGradientBrush(windowRect, _colorWindowUp, _colorWindowBottom, LinearGradientMode.Vertical))
				e.Graphics.FillRectangle(windowBrush, windowRect);

			Rectangle captionRect = new Rectangle(0, 0, Width, _caption);
			using (LinearGradientBrush captionBrush = new LinearGradientBrush(captionRect, 
				_active ? _colorActiveUp : _colorCaptionUp,
				_active ? _colorActiveBottom : _colorCaptionBottom,
				LinearGradientMode.Vertical))
				e.Graphics.FillRectangle(captionBrush, captionRect);

			// logo
			using (Bitmap logo = this.Icon.ToBitmap())
				e.Graphics.DrawImage(logo, new Rectangle(1, 1, _caption - 4, _caption - 4));

			// text
			using (StringFormat stringFormat = new StringFormat())
			{
				stringFormat.Alignment = StringAlignment.Near;
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.Trimming = StringTrimming.EllipsisCharacter;
				stringFormat.FormatFlags = StringFormatFlags.NoWrap;
				// The text box starts after the icon cell and is Width - 2 * _caption wide, ending
				// one cell short of the right edge.
				e.Graphics.DrawString(Text, Font, Brushes.Black, 
					new RectangleF(_caption, 1, Width - _caption * 2, _caption - 4), stringFormat);

				// border
				DrawFocus(e.Graphics);
			}
		}

		/// <summary>
		/// Uses one pen chosen by _focused for every outline; called from OnPaint and directly from
		/// mouse enter and leave to restroke outlines without a full repaint.
		/// </summary>
		private void DrawFocus(Graphics graphics)
		{
			// border
			graphics.DrawRectangle(_focused ? Pens.Black : Pens.Gray, 0, 0, Width - 1, Height - 1);

			// header and buttons
			graphics.DrawLine(_focused ? Pens.Black : Pens.Gray, 0, _caption - 1, Width, _caption - 1);
			// close
			graphics.DrawRectangle(_focused ? Pens.Black : Pens.Gray,
				Width - _caption + 2, 2, _caption - 6, _caption - 6);
			// With Width 300 the close square spans x 282 to 296 and y 2 to 16; these two lines
			// draw its diagonals as an X.
			graphics.DrawLine(_focused ? Pens.Black : Pens.Gray,
				Width - _caption + 2, 2, Width - 4, _caption - 4);
			graphics.DrawLine(_focused ? Pens.Black : Pens.Gray,
				Width - 4, 2, Width - _caption + 2, _caption - 4);

			// Maximize sits one cell left of close; minimize a further cell left, at y 8 and only
			// _caption - 12 (8 pixels) tall.
			if(MaximizeBox)
				graphics.DrawRectangle(_focused ? Pens.Black : Pens.Gray,
					Width - _caption * 2 + 6, 2, _caption - 6, _caption - 6);
			if(MinimizeBox)
				graphics.DrawRectangle(_focused ? Pens.Black : Pens.Gray,
					Width - _caption * 3 + 10, 8, _caption - 6, _caption - 12);

			// grip
			if(_sizeable)
				graphics.DrawLines(_focused ? Pens.Black : Pens.Gray,
					new Point[] {
							new Point(Width-4, Height-4),
							new Point(Width-_grip, Height-4),
							new Point(Width-4, Height-_grip),
							new Point(Width-4, Height-4)});
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Rectangle moveRect = new Rectangle(0, 0, Width - _caption, _caption);
			// Tests the current cursor position converted to client coordinates rather than
			// e.Location.
			if (e.Button == MouseButtons.Left && moveRect.Contains(PointToClient(Control.MousePosition)))
			{
				_point.X = e.X; _point.Y = e.Y;
				_moving = true;
				// Capture keeps mouse events arriving when a fast drag leaves the form.
				Capture = true;
			}

			Rectangle sizeRect = new Rectangle(Width - _grip, Height - _grip, _grip, _grip);
			if (_sizeable && e.Button == MouseButtons.Left && sizeRect.Contains(PointToClient(Control.MousePosition)))
			{
				_point.X = e.X; _point.Y = e.Y;
				_size = this.Size;
				_sizing = true;
				Capture = true;
			}
 
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_moving || _sizing)
			{
				_moving = false; _sizing = false;
				Capture = false;
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// e is relative to the moved form, so the offset from the press point is the step:
			// pressed at (50,10), mouse at (60,12) moves the form 10 right and 2 down.
			if(_moving)
				this.Location = new Point(
					this.Left + e.X - _point.X,
					this.Top + e.Y - _point.Y);

			if(_sizing)
			{
				// The form does not move while sizing, so this is total drag distance: _size
				// 300x200, press (295,195), mouse (255,215) gives 260x220.
				Size requestSize = new Size(_size.Width + e.X - _point.X, _size.Height + e.Y - _point.Y);
				if (requestSize.Width < MinimumSize.Width) requestSize.Width = MinimumSize.Width;
				if (requestSize.Height < MinimumSize.Height) requestSize.Height = MinimumSize.Height;
				// A zero MaximumSize dimension means no limit, so clamping applies only when it is
				// positive.
				if (requestSize.Width > MaximumSize.Width) if (MaximumSize.Width > 0) requestSize.Width = MaximumSize.Width;
				if (requestSize.Height > MaximumSize.Height) if (MaximumSize.Height > 0) requestSize.Height = MaximumSize.Height;
				Size = requestSize;
			}
			base.OnMouseMove(e);
		}
		
		/// <summary>
		/// Hit tests reuse the rectangles DrawFocus draws.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			Rectangle rectangle; 
			// close button
			rectangle = new Rectangle(Width - _caption + 2, 2, _caption - 6, _caption - 6);
			if(rectangle.Contains(e.Location))
				Close();


			// maximize button
			rectangle = new Rectangle(Width - _caption * 2 + 6, 2, _caption - 6, _caption - 6);
			if(MaximizeBox && rectangle.Contains(e.Location))
				WindowState = WindowState == FormWindowState.Maximized ? 
					FormWindowState.Normal : FormWindowState.Maximized;
			
			// minimize button
			rectangle = new Rectangle(Width - _caption * 3 + 10, 8, _caption - 6, _caption - 12);
			if(MinimizeBox && rectangle.Contains(e.Location))
				WindowState = FormWindowState.Minimized;
		
			base.OnMouseClick(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			_focused = true;
			using(Graphics graphics = this.CreateGraphics())
				DrawFocus(graphics);
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_focused = false;
			using(Graphics graphics = this.CreateGraphics())
				DrawFocus(graphics);
			base.OnMouseLeave(e);
		}
	}
}
