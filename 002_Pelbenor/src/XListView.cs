using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Pelbenor
{
	/// <summary>
	/// Extends ListView.
	/// This list view with flat border.
	/// </summary>
	[DesignerCategory("Code")]
	public class XListView : ListView
	{
		private bool _columnAutosize = true;
		private bool _headerSizing = false;

		private const int WM_VSCROLL = 0x0115;
		private const int WM_MOUSEWHEEL = 0x020A;
		private const int WM_KEYDOWN = 0x0100;

		private const int LVM_FIRST = 0x1000;
		private const int LVM_SETITEMSTATE = LVM_FIRST + 43;

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessageLVItem(IntPtr hWnd, int msg, int wParam, ref LVITEM lvi);

		/// <summary>
		/// Field order and types must match the native LVITEM layout, because the struct is passed
		/// by reference straight to SendMessage.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct LVITEM
		{
			public int mask;
			public int iItem;
			public int iSubItem;
			public int state;
			public int stateMask;
			[MarshalAs(UnmanagedType.LPTStr)]
			public string pszText;
			public int cchTextMax;
			public int iImage;
			public IntPtr lParam;
			public int iIndent;
			public int iGroupId;
			public int cColumns;
			public IntPtr puColumns;
		};

		[DllImport("uxtheme.dll", ExactSpelling=true, CharSet=CharSet.Unicode)]
		internal static extern int SetWindowTheme(IntPtr hWnd, string appName, string partList);

		/// <summary>
		/// Select all items
		/// </summary>
		public void SelectAll()
		{
			LVITEM lvItem = new LVITEM();
			lvItem.stateMask = 2;  // selection state mask
			lvItem.state = 2; //selected
			// An item index of -1 applies the state to every item in one message.
			SendMessageLVItem(this.Handle, LVM_SETITEMSTATE, -1, ref lvItem);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Needs the native handle, so it runs after base creation; applies the Explorer visual
			// style to the list. Without uxtheme (not Windows) the list keeps its plain look.
			try { SetWindowTheme(this.Handle, "explorer", null); }
			catch (DllNotFoundException) { }
		}

		/// <summary>
		/// Redeclared only to change the designer default; get and set pass straight to the base.
		/// </summary>
		[DefaultValue(BorderStyle.FixedSingle)]
		public new BorderStyle BorderStyle
		{
			get
			{
				return base.BorderStyle;
			}
			set
			{
				base.BorderStyle = value;
			}
		}

		[DefaultValue(true)]
		public new bool FullRowSelect
		{
			get
			{
				return base.FullRowSelect;
			}
			set
			{
				base.FullRowSelect = value;
			}
		}

		[DefaultValue(View.Details)]
		public new View View
		{
			get
			{
				return base.View;
			}
			set
			{
				base.View = value;
			}
		}

		[DefaultValue(ColumnHeaderStyle.Nonclickable)]
		public new ColumnHeaderStyle HeaderStyle
		{
			get
			{
				return base.HeaderStyle;
			}
			set
			{
				base.HeaderStyle = value;
			}
		}

		[DefaultValue(false)]
		public new bool HideSelection
		{
			get
			{
				return base.HideSelection;
			}
			set
			{
				base.HideSelection = value;
			}
		}

		[Description("Enable column autosizing")]
		[DefaultValue(true)]
		public bool ColumnAutosize
		{
			get
			{
				return this._columnAutosize;
			}
			set
			{
				this._columnAutosize = value;
				// Resizes once on every assignment, including when autosizing is turned off.
				SizeContent();
			}
		}

		[Description("Enable header sizing")]
		[DefaultValue(false)]
		public bool HeaderSizing
		{
			get
			{
				return this._headerSizing;
			}
			set
			{
				this._headerSizing = value;
			}
		}

		public XListView()
			: base()
		{
			this.SetStyle(ControlStyles.EnableNotifyMessage | ControlStyles.OptimizedDoubleBuffer, true);
			// These values match the DefaultValue attributes on the redeclared properties, so the
			// designer does not write them out.
			this.BorderStyle = BorderStyle.FixedSingle;
			this.FullRowSelect = true;
			this.View = View.Details;
			this.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.HideSelection = false;
		}

		/// <summary>
		/// Size content
		/// </summary>
		public void SizeContent()
		{
			this.BeginUpdate();
			this.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
			this.EndUpdate();
		}

		protected override void OnNotifyMessage(Message m)
		{
			if (m.Msg == 0x14) return;
			base.OnNotifyMessage(m);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// select all
			if (e.KeyCode == Keys.A && e.Control) SelectAll();
			base.OnKeyDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Dragging with the left button held selects each item passed over.
			if (Control.MouseButtons == MouseButtons.Left)
			{
				ListViewItem item = this.HitTest(e.Location).Item;
				if (item != null) item.Selected = true;
			}
			base.OnMouseMove(e);
		}

		protected override void WndProc(ref Message m)
		{
			// The base handler runs first so the scroll or key move has already taken effect
			// before the columns are resized.
			base.WndProc(ref m);
			switch (m.Msg)
			{
				case WM_MOUSEWHEEL:
				case WM_VSCROLL:
					if (this._columnAutosize) SizeContent();
					break;
				case WM_KEYDOWN:
					switch ((int)m.WParam)
					{
						case 33: //Page Up
						case 34: //Page Down
						case 35: //End
						case 36: //Home
						case 38: //Up
						case 40: //Down
							if (this._columnAutosize) SizeContent();
							break;
					}
					break;
			}
		}

		protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
		{
			// Unless HeaderSizing is on, dragging a column border is cancelled and the width held
			// at its current value; virtual mode lists are never held back here.
			if (!_headerSizing && !this.VirtualMode)
			{
				e.Cancel = true;
				e.NewWidth = this.Columns[e.ColumnIndex].Width;
				base.OnColumnWidthChanging(e);
			}
		}
	}
}
