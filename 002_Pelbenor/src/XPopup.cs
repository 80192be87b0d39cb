using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Linq;

namespace Pelbenor
{
	/// <summary>
	/// A popup user control to the parent control.
	/// </summary>
	public class XPopup : UserControl
	{
		protected Control _parent;
		private int _x, _y;

		private ToolStripDropDown _popup;
		private ToolStripControlHost _host;

		[DefaultValue(typeof(Size), "20, 20")]
		public new System.Drawing.Size MinimumSize { get { return base.MinimumSize; } set { base.MinimumSize = value; } }

		[Description("True if popup is sizeable, false if not.")]
		[DefaultValue(true)]
		public bool Sizeable { get { return this._sizeable; } set { this._sizeable = value; this.Invalidate(); } }
		private bool _sizeable = true;

		[Description("True if popup have to stay on screen until Hide() is called, false if not.")]
		[DefaultValue(false)]
		public bool Stay { get { return this._stay; } set { this._stay = value; } }
		private bool _stay = false;

		/// <summary>
		/// Defaults to the shared Pens.Gray, which must never be disposed.
		/// </summary>
		protected Pen _border = Pens.Gray;
		private bool _animation = true;
		private bool _noclose = false;
		private bool _sizing = false;
		private Point _point = new Point();
		private Size _size = new Size();

		[Description("Event rised when popup is opened.")]
		public event EventHandler Opened;

		[Description("Event rised when popup is closed.")]
		public event EventHandler Closed;

		public XPopup()
			: base()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			MinimumSize = new Size(20, 20);
			_popup = new ToolStripDropDown();
			_popup.Padding = _popup.Margin = Padding.Empty;
			_popup.AutoSize = false;
			_popup.Closing += new ToolStripDropDownClosingEventHandler(_popup_Closing);
			// A closed popup is not shown again, so it is disposed (not on the hide in Show nor on the
			// reopen after a child's close, where _animation is false). Left to Mono's finalizers at exit,
			// its host item disposed it there beside its finalized buffer, which failed the exit.
			_popup.Closed += (s, e) => { if (_animation) BeginInvoke(new MethodInvoker(_popup.Dispose)); };
			_host = new ToolStripControlHost(this);
			_host.Padding = _host.Margin = Padding.Empty;
			_host.AutoSize = false;
			// Windows sizes the host item with the control. Mono's item keeps the control's first
			// size and would centre the scaled or resized control in it, cutting off its top.
			_host.ControlAlign = ContentAlignment.TopLeft;
			_popup.Items.Add(_host);
		}

		/// <summary>
		/// Error set to true makes any call to the parameterless Show a compile error; a parent and
		/// position are required.
		/// </summary>
		[Obsolete("This overload shouldn't be used", true)]
		public new void Show() { throw new NotImplementedException("This overload shouldn't be used!"); }

		/// <summary>
		/// Show popup control
		/// </summary>
		/// <param name="parent">Parent control</param>
		/// <param name="x">X-position</param>
		/// <param name="y">y-position</param>
		public void Show(Control parent, int x, int y)
		{
			_parent = parent;
			_x = x;
			_y = y;

			Point point = parent.PointToScreen(new Point(x, y));
			Rectangle rect = Screen.FromPoint(point).WorkingArea;
			// Room left to the right of and below the anchor point, minus a 10 px margin; for a
			// working area starting at 0 with width 1920 and point.X 1500, width is 410. It is
			// never below MinimumSize, so near an edge the popup can still reach past the screen.
			int width = rect.Width + rect.X - point.X - 10;
			int height = rect.Height + rect.Y - point.Y - 10;
			if (width < MinimumSize.Width) width = MinimumSize.Width;
			if (height < MinimumSize.Height) height = MinimumSize.Height;
			MaximumSize = new Size(width, height);

			// first show
			this._popup.Show(parent, x, y);

			// reset animation state
			this._animation = false;
			// The first Show places the drop-down at the anchor; hiding with _animation false
			// keeps the Closing handler from animating or raising Closed.
			this._popup.Hide();
			this._animation = true;

			// resize popup control
			this._popup.ClientSize = this.Size;

			// animate popup control
			Animate.Do(this._popup, Animate.Effect.Slide, 100, 90);

			// focus popup control
			this.Focus();

			if (Opened != null) Opened(this, new EventArgs());
		}

		/// <summary>
		/// Hide popup control
		/// </summary>
		public new void Hide()
		{
			this._animation = true;
			this._popup.Close();
		}

		/// <summary>
		/// Meant for a child popup's Closed event: closes this popup too when the mouse is outside
		/// it, otherwise closes and reopens it at the stored position without animation or a Closed
		/// event.
		/// </summary>
		public void PopupChildClosedDefaultEvent(object sender, EventArgs e)
		{
			if (!this.ClientRectangle.Contains(PointToClient(MousePosition))) Hide();
			else
			{
				this._animation = false;
				this._noclose = true;
				this._popup.Close();
				this._popup.Show(this._parent, this._x, this._y);
				this._animation = true;
				this._noclose = false;
			}
		}

		private void _popup_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			// Set while the popup is closed and reopened in place, so nothing here runs.
			if (this._noclose == true) return;
			// With Stay set, only Close() (as called by Hide) may close the popup; outside clicks,
			// keyboard and focus changes are cancelled.
			if (_stay == true && e.CloseReason != ToolStripDropDownCloseReason.CloseCalled)
			{
				e.Cancel = true;
				return;
			}
			// Mono closes the drop-down on Enter in a text box (item clicked) and on a focus move
			// inside the popup (application focus changed).
			if ((e.CloseReason == ToolStripDropDownCloseReason.ItemClicked || e.CloseReason == ToolStripDropDownCloseReason.AppFocusChange) && ContainsFocus)
			{
				e.Cancel = true;
				return;
			}
			if (_animation)
			{
				// hide parent popup control
				Animate.Do(this._popup, Animate.Effect.Slide, 100, 90);

				// send closed event
				if (Closed != null) Closed(this, new EventArgs());

				// focus
				this._parent.Focus();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// One pixel less in each direction because DrawRectangle covers the right and bottom
			// edge too.
			Rectangle rect = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
			e.Graphics.DrawRectangle(this._border, rect);
			if (this._sizeable) e.Graphics.DrawLines(System.Drawing.Pens.Gray, new Point[] { 
				new Point(Width - 4, Height - 4), new Point(Width - 10, Height - 4), new Point(Width - 4, Height - 10), new Point(Width - 4, Height - 4) });
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A 10 px corner zone matching the grip drawn in OnPaint; capturing the mouse keeps
			// moves arriving when the cursor leaves the control.
			Rectangle rect = new Rectangle(this.Width - 10, this.Height - 10, 10, 10);
			if (this._sizeable && e.Button == MouseButtons.Left && rect.Contains(PointToClient(MousePosition)))
			{
				this._point.X = e.X;
				this._point.Y = e.Y;
				this._size = this._popup.ClientSize;
				Capture = true;
				this._sizing = true;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this._sizing)
			{
				Capture = false;
				this._sizing = false;
				
				// redraw child control to get correct drawing
				Visible = false;
				Visible = true;
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this._sizing)
			{
				// Start size plus mouse travel: a 200x150 popup dragged from (195,145) to
				// (255,165) becomes 260x170. A MaximumSize of 0 means no upper limit.
				Size size = new Size(this._size.Width + e.X - this._point.X, this._size.Height + e.Y - this._point.Y);
				if (size.Width < this.MinimumSize.Width) size.Width = this.MinimumSize.Width;
				if (size.Height < this.MinimumSize.Height) size.Height = this.MinimumSize.Height;
				if (this.MaximumSize.Width > 0 && size.Width > this.MaximumSize.Width) size.Width = this.MaximumSize.Width;
				if (this.MaximumSize.Height > 0 && size.Height > this.MaximumSize.Height) size.Height = this.MaximumSize.Height;
				// Drop-down and hosted control are sized together so the host fills it.
				this._popup.ClientSize = this.Size = size;
			}
			base.OnMouseMove(e);
		}
	}
}
