#region *** Using ***
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
#endregion

namespace Pelbenor
{
	/// <summary>
	/// The Hider control, when installed on a form and initialized, will display a small button
	/// The button can be used to hide, or unhide the control
	/// </summary>
	[DesignerCategory("Code")]
	public class Hider : Panel
	{
		#region *** Private members ***

		#region ** Properties **

		private Panel _panel = new Panel();

		private Int32 _width;
		private Button _button;

		private Boolean _isReduced = false;

		#endregion

		#endregion

		#region *** Public members ***

		#region ** Properties **

		/// <summary>
		/// Read/write boolean property IsReduced which hides/unhides the control
		/// </summary>
		public Boolean IsReduced
		{
			get { return _isReduced; }
			// Toggles only on a real change, so assigning the current value raises no event.
			// Reducing needs Init first, since _button is read.
			set { if(_isReduced != value) ToggleState(); }
		}

		[Category("Property Changed"), Description("Event fired when the value of property IsReduced is changed")]
		public event EventHandler IsReducedChanged = null;

		public Panel GetContainer
		{
			get { return _panel; }
		}

		#endregion

		#region ** Constructor / de-constructor **

		#region * Hider() *

		/// <summary>
		/// Constructor of Hider
		/// </summary>
		public Hider()
		{
		}

		#endregion

		#endregion

		#endregion

		#region *** Private ***

		private void ButtonMove()
		{
			if(_button != null)
				_button.Top = ClientRectangle.Height / 2 - _button.Height / 2;
		}

		#endregion

		#region *** Protected ***

		public void Init()
		{
			_panel.Dock = DockStyle.Fill;

			// Moves every child present at call time into the inner panel. Call once, after the
			// children are added.
			while(Controls.Count > 0)
			{
				Control c = Controls[0];
				Controls.Remove(c);
				_panel.Controls.Add(c);
			}

			_button = new Button();
			_button.Width = 5;
			_button.Height = 20;
			_button.Cursor = Cursors.Hand;
			_button.FlatStyle = FlatStyle.System;
			_button.Text = string.Empty;
			_button.Click += new EventHandler(_button_Click);
			_button.MouseEnter += new EventHandler(_button_MouseEnter);
			_button.MouseLeave+=new EventHandler(_button_MouseLeave);

			// The button is added before the fill panel so it lies above it in z-order and stays
			// visible.
			Controls.Clear();
			Controls.Add(_button);
			Controls.Add(_panel);

			ButtonMove();
		}

		private void ToggleState()
		{
			_isReduced = !_isReduced;

			if(_isReduced)
			{
				// Remembers the full width so restoring returns to it. The reduced width equals
				// the 5 px button.
				_width = Size.Width;
				Width = _button.Width;
				// Disabled so collapsed content takes no input.
				_panel.Enabled = false;
			}
			else
			{
				Width = _width;
				_panel.Enabled = true;
			}

			if(IsReducedChanged != null)
				IsReducedChanged(this, new EventArgs());
		}


		protected override void OnSizeChanged(EventArgs e)
		{
			if(!DesignMode) ButtonMove();
			base.OnSizeChanged(e);
		}

		#endregion

		#region *** Eventhandling ***

		/// <summary>
		/// Calls the ToggleState method
		/// </summary>
		private void _button_Click(Object sender, EventArgs e)
		{
			ToggleState();
		}
		// Mono recreates the panel's window on a BorderStyle change and puts it above the button,
		// which could then no longer be clicked; the panel is sent back behind it. The leave this
		// raises with the pointer still on the button is ignored, or the border would toggle
		// on and on.
		private void _button_MouseEnter(object sender, EventArgs e)
		{
			_panel.BorderStyle = BorderStyle.Fixed3D;
			_panel.SendToBack();
		}

		private void _button_MouseLeave(object sender, EventArgs e)
		{
			if(_button.ClientRectangle.Contains(_button.PointToClient(Cursor.Position)))
				return;
			_panel.BorderStyle = BorderStyle.None;
			_panel.SendToBack();
		}

		#endregion
	}
}
