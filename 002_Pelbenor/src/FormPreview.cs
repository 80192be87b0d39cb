using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Print preview of the document handed over with Assign, with its print properties beside it.
	/// Every change of a property calls Reassign, which renders the pages again. The pages are shown
	/// one, two or four at a time, fitted to the window or zoomed.
	/// </summary>
	public class FormPreview : Form
	{
		private static PrintDocument _document = null;
		private static IPrintProperties _properties = null;
		private static FormPreview _instance = null;

		private FormState _state = new FormState();
		private PreviewPageInfo[] _pages = new PreviewPageInfo[0];
		private int _page = 0;
		/// <summary>
		/// Pixels per hundredth of an inch; 0 fits the shown pages into the window.
		/// </summary>
		private double _zoom = 0;
		private bool _rendering = false;

		/// <summary>
		/// Sets the document and properties the next or the open preview shows.
		/// </summary>
		public static void Assign(PrintDocument document, IPrintProperties properties)
		{
			_document = document;
			_properties = properties;
			if (_instance != null) _instance.Reload();
		}

		/// <summary>
		/// Renders the open preview again. The print handlers themselves fill in missing fonts and
		/// bounds while a page is drawn; those changes are already in the pages being rendered.
		/// </summary>
		public static void Reassign()
		{
			if (_instance != null && !_instance._rendering) _instance.Render();
		}

		public FormPreview()
		{
			InitializeComponent();
			Lng.ParentAdd(this, components);
			if (!App.IsLng) return;

			Icon = App.Icon;
			_state = Profile.Instance.FormPreviewState;
			if (_state.Width > 0)
			{
				StartPosition = FormStartPosition.Manual;
				Location = new Point(_state.Left, _state.Top);
				Size = new Size(_state.Width, _state.Height);
			}
			if (_state.Maximized) WindowState = FormWindowState.Maximized;
			if (_state.Splitter > 0) propertyGrid.Width = _state.Splitter;
		}

		private void Reload()
		{
			propertyGrid.SelectedObject = _properties == null ? null : new ConfigWrapper(_properties);
			Render();
		}

		/// <summary>
		/// Prints the document into page images. Without a printer there are no pages, and the
		/// reason is shown in the status bar.
		/// </summary>
		private void Render()
		{
			_pages = new PreviewPageInfo[0];
			statusBar.Text = "";
			if (_document != null)
			{
				_rendering = true;
				PrintController original = _document.PrintController;
				try
				{
					PreviewPrintController controller = new PreviewPrintController();
					_document.PrintController = controller;
					_document.Print();
					_pages = controller.GetPreviewPageInfo();
				}
				catch (InvalidPrinterException ex)
				{
					statusBar.Text = ex.Message;
				}
				catch (Exception ex)
				{
					statusBar.Text = ex.Message;
					App.DumpError(ex, "FormPreview.Render");
				}
				finally
				{
					_document.PrintController = original;
					_rendering = false;
				}
			}
			ShowPage(_page);
		}

		/// <summary>
		/// Moves to a page, kept inside the document, and redraws.
		/// </summary>
		private void ShowPage(int page)
		{
			_page = Math.Max(0, Math.Min(page, _pages.Length - 1));
			labelPage.Text = string.Format("{0} / {1}", _pages.Length == 0 ? 0 : _page + 1, _pages.Length);
			Relayout();
		}

		private int Columns
		{
			get { return _state.Pages == 1 ? 1 : 2; }
		}

		private int Rows
		{
			get { return _state.Pages == 4 ? 2 : 1; }
		}

		/// <summary>
		/// Size of the largest page in hundredths of an inch.
		/// </summary>
		private Size PageSize
		{
			get
			{
				Size size = new Size(850, 1100);
				if (_pages.Length > 0) size = Size.Empty;
				foreach (PreviewPageInfo info in _pages)
					size = new Size(Math.Max(size.Width, info.PhysicalSize.Width), Math.Max(size.Height, info.PhysicalSize.Height));
				return size;
			}
		}

		private const int _gap = 10;

		private double PageScale
		{
			get
			{
				if (_zoom > 0) return _zoom;
				Size page = PageSize;
				double x = (double)(panelPages.ClientSize.Width - _gap * (Columns + 1)) / Columns / page.Width;
				double y = (double)(panelPages.ClientSize.Height - _gap * (Rows + 1)) / Rows / page.Height;
				return Math.Max(0.01, Math.Min(x, y));
			}
		}

		/// <summary>
		/// Fitted pages fill the panel; zoomed pages get their full size and the panel scrolls.
		/// </summary>
		private void Relayout()
		{
			if (_zoom > 0)
			{
				Size page = PageSize;
				pictureBoxPages.Dock = DockStyle.None;
				pictureBoxPages.Size = new Size((int)(page.Width * _zoom * Columns) + _gap * (Columns + 1), (int)(page.Height * _zoom * Rows) + _gap * (Rows + 1));
			}
			else pictureBoxPages.Dock = DockStyle.Fill;
			pictureBoxPages.Invalidate();
		}

		private void Zoom(double factor)
		{
			_zoom = PageScale * factor;
			// Zooming out below the fitted size goes back to fitting.
			if (factor < 1)
			{
				double zoom = _zoom;
				_zoom = 0;
				if (zoom > PageScale) _zoom = zoom;
			}
			Relayout();
		}

		#region Events

		private void FormPreview_Load(object sender, EventArgs e)
		{
			_instance = this;
			Reload();
		}

		private void FormPreview_FormClosed(object sender, FormClosedEventArgs e)
		{
			_instance = null;
			Lng.ParentDelete(this);
		}

		private void FormPreview_Move(object sender, EventArgs e)
		{
			if (WindowState != FormWindowState.Normal) return;
			_state.Left = Left;
			_state.Top = Top;
		}

		private void FormPreview_Resize(object sender, EventArgs e)
		{
			_state.Maximized = WindowState == FormWindowState.Maximized;
			if (WindowState != FormWindowState.Normal) return;
			_state.Width = Width;
			_state.Height = Height;
		}

		private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			_state.Splitter = propertyGrid.Width;
		}

		private void pictureBoxPages_Paint(object sender, PaintEventArgs e)
		{
			double scale = PageScale;
			Size page = PageSize;
			int width = (int)(page.Width * scale);
			int height = (int)(page.Height * scale);
			for (int row = 0; row < Rows; row++)
				for (int column = 0; column < Columns; column++)
				{
					int index = _page + row * Columns + column;
					if (index >= _pages.Length) return;
					Size size = _pages[index].PhysicalSize;
					Rectangle r = new Rectangle(_gap + column * (width + _gap), _gap + row * (height + _gap), (int)(size.Width * scale), (int)(size.Height * scale));
					e.Graphics.FillRectangle(Brushes.White, r);
					e.Graphics.DrawImage(_pages[index].Image, r);
					e.Graphics.DrawRectangle(Pens.Black, r);
				}
		}

		private void pictureBoxPages_Resize(object sender, EventArgs e)
		{
			pictureBoxPages.Invalidate();
		}

		private void hutton_HelpEvent(object sender, string id)
		{
			string s = Lngo.Txt(id);
			statusBar.Text = s;
			toolTip.SetToolTip(sender as Control, s);
		}

		private void huttonPageFirst_Click(object sender, EventArgs e)
		{
			ShowPage(0);
		}

		private void huttonPageBefore_Click(object sender, EventArgs e)
		{
			ShowPage(_page - _state.Pages);
		}

		private void huttonPageAfter_Click(object sender, EventArgs e)
		{
			ShowPage(_page + _state.Pages);
		}

		private void huttonPageLast_Click(object sender, EventArgs e)
		{
			ShowPage(_pages.Length - 1);
		}

		private void huttonView_Click(object sender, EventArgs e)
		{
			_state.Pages = sender == huttonView1 ? 1 : sender == huttonView2 ? 2 : 4;
			ShowPage(_page);
		}

		private void huttonViewRotate_Click(object sender, EventArgs e)
		{
			if (_document == null) return;
			try
			{
				_document.DefaultPageSettings.Landscape = !_document.DefaultPageSettings.Landscape;
			}
			catch (InvalidPrinterException ex)
			{
				statusBar.Text = ex.Message;
				return;
			}
			Render();
		}

		private void huttonZoomIn_Click(object sender, EventArgs e)
		{
			Zoom(1.25);
		}

		private void huttonZoomOut_Click(object sender, EventArgs e)
		{
			Zoom(0.8);
		}

		private void huttonPrint_Click(object sender, EventArgs e)
		{
			if (_document == null) return;
			PrintDialog dialog = new PrintDialog();
			dialog.Document = _document;
			dialog.UseEXDialog = true;
			try
			{
				if (dialog.ShowDialog() == DialogResult.OK) _document.Print();
			}
			catch (Exception ex)
			{
				statusBar.Text = ex.Message;
				App.DumpError(ex, "FormPreview.Print");
			}
		}

		private void huttonHelp_Click(object sender, EventArgs e)
		{
			Help.DisplayTopic(this);
		}

		#endregion

		[System.Xml.Serialization.XmlType("FormPreviewState")]
		public class FormState
		{
			public int Left = 0;
			public int Top = 0;
			public int Width = 0;
			public int Height = 0;
			public bool Maximized = false;
			public int Splitter = 0;
			/// <summary>
			/// Pages shown at a time: 1, 2 or 4.
			/// </summary>
			public int Pages = 1;
		}

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private FlowLayoutPanel panelButtons;
		private Hutton huttonPageFirst;
		private Hutton huttonPageBefore;
		private Label labelPage;
		private Hutton huttonPageAfter;
		private Hutton huttonPageLast;
		private Hutton huttonView1;
		private Hutton huttonView2;
		private Hutton huttonView4;
		private Hutton huttonViewRotate;
		private Hutton huttonZoomIn;
		private Hutton huttonZoomOut;
		private Hutton huttonPrint;
		private Hutton huttonHelp;
		private Panel panelPages;
		private PictureBox pictureBoxPages;
		private Splitter splitter;
		private XPropertyGrid propertyGrid;
		private StatusBar statusBar;
		private ToolTip toolTip;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets up one button of the tool row.
		/// </summary>
		private void AddButton(Hutton button, string name, string text, int width, EventHandler click)
		{
			button.Name = name;
			button.TabIndex = this.panelButtons.Controls.Count;
			button.Text = text;
			button.Width = width;
			button.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			button.Click += click;
			this.panelButtons.Controls.Add(button);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panelButtons = new FlowLayoutPanel();
			this.huttonPageFirst = new Hutton();
			this.huttonPageBefore = new Hutton();
			this.labelPage = new Label();
			this.huttonPageAfter = new Hutton();
			this.huttonPageLast = new Hutton();
			this.huttonView1 = new Hutton();
			this.huttonView2 = new Hutton();
			this.huttonView4 = new Hutton();
			this.huttonViewRotate = new Hutton();
			this.huttonZoomIn = new Hutton();
			this.huttonZoomOut = new Hutton();
			this.huttonPrint = new Hutton();
			this.huttonHelp = new Hutton();
			this.panelPages = new Panel();
			this.pictureBoxPages = new PictureBox();
			this.splitter = new Splitter();
			this.propertyGrid = new XPropertyGrid();
			this.statusBar = new StatusBar();
			this.toolTip = new ToolTip(this.components);
			this.panelButtons.SuspendLayout();
			this.panelPages.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPages)).BeginInit();
			this.SuspendLayout();
			// 
			// panelButtons
			// 
			this.panelButtons.AutoSize = true;
			this.panelButtons.Dock = DockStyle.Top;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.TabIndex = 0;
			this.AddButton(this.huttonPageFirst, "huttonPageFirst", "|<", 32, new EventHandler(this.huttonPageFirst_Click));
			this.AddButton(this.huttonPageBefore, "huttonPageBefore", "<", 32, new EventHandler(this.huttonPageBefore_Click));
			// 
			// labelPage
			// 
			this.labelPage.Anchor = AnchorStyles.Left;
			this.labelPage.AutoSize = true;
			this.labelPage.Name = "labelPage";
			this.labelPage.Text = "0 / 0";
			this.panelButtons.Controls.Add(this.labelPage);
			this.AddButton(this.huttonPageAfter, "huttonPageAfter", ">", 32, new EventHandler(this.huttonPageAfter_Click));
			this.AddButton(this.huttonPageLast, "huttonPageLast", ">|", 32, new EventHandler(this.huttonPageLast_Click));
			this.AddButton(this.huttonView1, "huttonView1", "1", 32, new EventHandler(this.huttonView_Click));
			this.AddButton(this.huttonView2, "huttonView2", "2", 32, new EventHandler(this.huttonView_Click));
			this.AddButton(this.huttonView4, "huttonView4", "4", 32, new EventHandler(this.huttonView_Click));
			this.AddButton(this.huttonViewRotate, "huttonViewRotate", "Rotate", 72, new EventHandler(this.huttonViewRotate_Click));
			this.AddButton(this.huttonZoomIn, "huttonZoomIn", "+", 32, new EventHandler(this.huttonZoomIn_Click));
			this.AddButton(this.huttonZoomOut, "huttonZoomOut", "-", 32, new EventHandler(this.huttonZoomOut_Click));
			this.AddButton(this.huttonPrint, "huttonPrint", "Print ...", 72, new EventHandler(this.huttonPrint_Click));
			this.AddButton(this.huttonHelp, "huttonHelp", "Help", 72, new EventHandler(this.huttonHelp_Click));
			// 
			// panelPages
			// 
			this.panelPages.AutoScroll = true;
			this.panelPages.BackColor = SystemColors.AppWorkspace;
			this.panelPages.Controls.Add(this.pictureBoxPages);
			this.panelPages.Dock = DockStyle.Fill;
			this.panelPages.Name = "panelPages";
			this.panelPages.TabIndex = 1;
			// 
			// pictureBoxPages
			// 
			this.pictureBoxPages.Dock = DockStyle.Fill;
			this.pictureBoxPages.Name = "pictureBoxPages";
			this.pictureBoxPages.TabStop = false;
			this.pictureBoxPages.Paint += new PaintEventHandler(this.pictureBoxPages_Paint);
			this.pictureBoxPages.Resize += new EventHandler(this.pictureBoxPages_Resize);
			// 
			// splitter
			// 
			this.splitter.Dock = DockStyle.Right;
			this.splitter.Name = "splitter";
			this.splitter.SplitterMoved += new SplitterEventHandler(this.splitter_SplitterMoved);
			// 
			// propertyGrid
			// 
			this.propertyGrid.Dock = DockStyle.Right;
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.TabIndex = 2;
			this.propertyGrid.ToolbarVisible = false;
			this.propertyGrid.Width = 220;
			// 
			// statusBar
			// 
			this.statusBar.Name = "statusBar";
			// 
			// toolTip
			// 
			this.toolTip.Tag = "ToolTip";
			// 
			// FormPreview
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(800, 600);
			this.Controls.Add(this.panelPages);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.statusBar);
			this.MinimizeBox = false;
			this.Name = "FormPreview";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Preview";
			this.FormClosed += new FormClosedEventHandler(this.FormPreview_FormClosed);
			this.Load += new EventHandler(this.FormPreview_Load);
			this.Move += new EventHandler(this.FormPreview_Move);
			this.Resize += new EventHandler(this.FormPreview_Resize);
			this.panelButtons.ResumeLayout(false);
			this.panelButtons.PerformLayout();
			this.panelPages.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPages)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
