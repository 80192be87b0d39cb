/*
 * Main MDI window of the application. It restores its bounds from the profile's saved state and
 * shows the current layout name in the status bar. Its tool bar holds a help button, a layout-lock
 * button and one toggle button per child window. One instance is kept in a static field, so static
 * members such as Status, AddButton, LayoutChanged and the close counter can reach it; all of them
 * need the constructor to have run first. Layout menu items and Alt+digit shortcuts select layouts
 * by menu position, function keys are sent out through a static event as one integer code, and
 * closing writes window and layout state back to the profile unless the close counter holds the
 * window open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelbenor
{
public class FormMain : System.Windows.Forms.Form
{
    /// <summary>
    /// Window bounds and maximized flag taken from the profile. The form keeps the object it got
    /// and updates its fields in place on every move and resize in the normal state.
    /// </summary>
    [System.Xml.Serialization.XmlType("FormMainState")]
    public class FormState
    {
        public int Left   = 0;
        public int Top    = 0;
        /// <summary>
        /// Width and Height start at 1, and the constructor raises each to the form's MinimumSize,
        /// so an unset state opens the window at its minimum size.
        /// </summary>
        public int Width  = 1;
        public int Height = 1;
        public bool Maximized = true;
    }

    /// <summary>
    /// The argument is the F-key number plus 100 for Shift, 1000 for Control and 10000 for Alt; for
    /// example Ctrl+Shift+F5 gives 5 + 100 + 1000 = 1105.
    /// </summary>
    public delegate void FKeyDelegate(int fkey);
    public static event FormMain.FKeyDelegate FKeyPressed = null;

    private System.Windows.Forms.StatusBar statusBar;
    private System.Windows.Forms.ToolBar toolBar;
    private System.Windows.Forms.ToolBarButton toolBarButtonHelp;
    private System.Windows.Forms.ToolBarButton toolBarButtonLayout;
    private System.Windows.Forms.ContextMenu contextMenuLayout;
    private System.Windows.Forms.ToolBarButton toolBarButton1;
    private System.Windows.Forms.Timer timerStartup;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.MenuItem menuItem11;
    private System.Windows.Forms.MenuItem menuItemRename;
    private System.Windows.Forms.MenuItem menuItem1;
    private System.Windows.Forms.MenuItem menuItem2;
    private System.Windows.Forms.MenuItem menuItem3;
    private System.Windows.Forms.MenuItem menuItem4;
    private System.Windows.Forms.MenuItem menuItem5;
    private System.Windows.Forms.MenuItem menuItem6;
    private System.Windows.Forms.MenuItem menuItem7;
    private System.Windows.Forms.MenuItem menuItem8;
    private System.Windows.Forms.MenuItem menuItem9;
    private System.Windows.Forms.MenuItem menuItem0;
    private System.Windows.Forms.ContextMenu contextMenuHelp;
    private System.Windows.Forms.MenuItem menuItemTechHelp;
    private System.Windows.Forms.StatusBarPanel statusBarPanelLayout;
    private System.Windows.Forms.StatusBarPanel statusBarPanelText;
    private System.Windows.Forms.MenuItem menuItem10;
    private System.Windows.Forms.MenuItem menuItemExport;
    private System.Windows.Forms.MenuItem menuItemImport;
    private System.Windows.Forms.ImageList imageList;
    private System.Windows.Forms.MenuItem menuItemAbout;
    
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Set by the constructor; every static member dereferences it, so calling them before a
    /// FormMain exists throws a NullReferenceException.
    /// </summary>
    private static FormMain _instance = null;
    /// <summary>
    /// Number of CloseDisable calls not yet matched by CloseEnable; while it is above zero,
    /// FormMain_FormClosing cancels every close request.
    /// </summary>
    private static int _closeCounter = 0;
    private FormState _state = null;
    private bool _closing = false;

    /// <summary>
    /// Set once the main window closes: its windows are hidden then, which changes no layout.
    /// </summary>
    public static bool IsClosing
    {
        get { return _instance._closing; }
    }

    public static string Status
    {
        set { _instance.statusBarPanelText.Text = value; }
    }

    //-------------------------------------------------------------------------

    public FormMain()
    {
        InitializeComponent();
        _instance = this;
        Text = String.Format("Pelbenor {0} - {1} ({2}) {3}", App.Version, Profile.Instance.Name, Profile.Instance.DeviceFullName, App.ParameterUser);
        BackgroundImage = Res.GetImage("Images.Background.png");
        Icon = App.Icon;
        // The help image must be added first and the layout image second, because the two buttons
        // below refer to them by index 0 and 1, and AddButton appends further icons after them.
        imageList.Images.Add(Res.GetImage("Images.TBHelp.png"));
        imageList.Images.Add(Res.GetImage("Images.TBLayout.png"));
        toolBarButtonHelp.ImageIndex   = 0;
        toolBarButtonHelp.ToolTipText = Lngo.Txt("FormMain.ToolBar.Help");
        toolBarButtonLayout.ImageIndex = 1;
        toolBarButtonLayout.ToolTipText = Lngo.Txt("FormMain.ToolBar.Layout");
        _state = Profile.Instance.FormMainState;
        Location = new System.Drawing.Point(_state.Left, _state.Top);
        // Each dimension is clamped to MinimumSize; a saved width of 1 with a minimum of 400 gives
        // 400.
        Size = new Size(Math.Max(_state.Width, MinimumSize.Width), Math.Max(_state.Height, MinimumSize.Height));
        // Bounds are set before maximizing, so restoring the window later returns to the saved
        // normal bounds.
        if(_state.Maximized) WindowState = FormWindowState.Maximized;
        Profile.Instance.BalanceSettings.Start();
        Devices.Current.Init(this, true);
        // UpdateLayoutNames also calls LayoutChanged, which fills the status bar's layout panel
        // and syncs the pushed state of any tagged buttons already present.
        UpdateLayoutNames();
        toolBar.Width = toolBarButtonLayout.Rectangle.Width; // fix .NET bug
        // Users with simple rights below PowerUser lose the tool bar and get a main menu with only
        // the help topic and the technical report; the layout panel shrinks to 1 pixel, and
        // FormMain_KeyDown applies the same test to block the Alt+digit layout shortcuts.
        if(Profile.Instance.SimpleRights && (App.UserLevel < (int)UserType.PowerUser))
        {
            toolBar.Visible = false;
            MainMenu mainMenu = new MainMenu();
            mainMenu.MenuItems.Add(Lngo.Txt("FormMain.ToolBar.Help"));
            mainMenu.MenuItems.Add(menuItemTechHelp.Text);
            mainMenu.MenuItems[0].Click += new System.EventHandler(this.FormMain_Menu0Click);
            mainMenu.MenuItems[1].Click += new System.EventHandler(this.FormMain_Menu1Click);
            Menu = mainMenu;
            statusBarPanelLayout.MinWidth = 1;
            statusBarPanelLayout.Width = 1;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if(disposing)
        {
            if(components != null) components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
        this.statusBar = new System.Windows.Forms.StatusBar();
        this.statusBarPanelLayout = new System.Windows.Forms.StatusBarPanel();
        this.statusBarPanelText = new System.Windows.Forms.StatusBarPanel();
        this.toolBar = new System.Windows.Forms.ToolBar();
        this.toolBarButtonHelp = new System.Windows.Forms.ToolBarButton();
        this.contextMenuHelp = new System.Windows.Forms.ContextMenu();
        this.menuItemTechHelp = new System.Windows.Forms.MenuItem();
        this.toolBarButtonLayout = new System.Windows.Forms.ToolBarButton();
        this.contextMenuLayout = new System.Windows.Forms.ContextMenu();
        this.menuItem1 = new System.Windows.Forms.MenuItem();
        this.menuItem2 = new System.Windows.Forms.MenuItem();
        this.menuItem3 = new System.Windows.Forms.MenuItem();
        this.menuItem4 = new System.Windows.Forms.MenuItem();
        this.menuItem5 = new System.Windows.Forms.MenuItem();
        this.menuItem6 = new System.Windows.Forms.MenuItem();
        this.menuItem7 = new System.Windows.Forms.MenuItem();
        this.menuItem8 = new System.Windows.Forms.MenuItem();
        this.menuItem9 = new System.Windows.Forms.MenuItem();
        this.menuItem0 = new System.Windows.Forms.MenuItem();
        this.menuItem11 = new System.Windows.Forms.MenuItem();
        this.menuItemRename = new System.Windows.Forms.MenuItem();
        this.menuItem10 = new System.Windows.Forms.MenuItem();
        this.menuItemExport = new System.Windows.Forms.MenuItem();
        this.menuItemImport = new System.Windows.Forms.MenuItem();
        this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
        this.imageList = new System.Windows.Forms.ImageList(this.components);
        this.timerStartup = new System.Windows.Forms.Timer(this.components);
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.menuItemAbout = new System.Windows.Forms.MenuItem();
        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelLayout)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelText)).BeginInit();
        this.SuspendLayout();
        // 
        // statusBar
        // 
        resources.ApplyResources(this.statusBar, "statusBar");
        this.statusBar.Name = "statusBar";
        this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanelLayout,
            this.statusBarPanelText});
        this.statusBar.ShowPanels = true;
        // 
        // statusBarPanelLayout
        // 
        resources.ApplyResources(this.statusBarPanelLayout, "statusBarPanelLayout");
        // 
        // statusBarPanelText
        // 
        this.statusBarPanelText.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
        resources.ApplyResources(this.statusBarPanelText, "statusBarPanelText");
        // 
        // toolBar
        // 
        resources.ApplyResources(this.toolBar, "toolBar");
        this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonHelp,
            this.toolBarButtonLayout,
            this.toolBarButton1});
        this.toolBar.ImageList = this.imageList;
        this.toolBar.Name = "toolBar";
        this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
        this.toolBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.toolBar_MouseDown);
        // 
        // toolBarButtonHelp
        // 
        this.toolBarButtonHelp.DropDownMenu = this.contextMenuHelp;
        this.toolBarButtonHelp.Name = "toolBarButtonHelp";
        this.toolBarButtonHelp.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
        // 
        // contextMenuHelp
        // 
        this.contextMenuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemTechHelp,
            this.menuItemAbout});
        // 
        // menuItemTechHelp
        // 
        this.menuItemTechHelp.Index = 0;
        resources.ApplyResources(this.menuItemTechHelp, "menuItemTechHelp");
        this.menuItemTechHelp.Click += new System.EventHandler(this.menuItemTechHelp_Click);
        this.menuItemTechHelp.Select += new System.EventHandler(this.menuItemTechHelp_Select);
        // 
        // toolBarButtonLayout
        // 
        this.toolBarButtonLayout.DropDownMenu = this.contextMenuLayout;
        this.toolBarButtonLayout.Name = "toolBarButtonLayout";
        this.toolBarButtonLayout.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
        // 
        // contextMenuLayout
        // 
        this.contextMenuLayout.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem2,
            this.menuItem3,
            this.menuItem4,
            this.menuItem5,
            this.menuItem6,
            this.menuItem7,
            this.menuItem8,
            this.menuItem9,
            this.menuItem0,
            this.menuItem11,
            this.menuItemRename,
            this.menuItem10,
            this.menuItemExport,
            this.menuItemImport});
        // 
        // menuItem1
        // 
        this.menuItem1.Index = 0;
        resources.ApplyResources(this.menuItem1, "menuItem1");
        this.menuItem1.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem1.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem2
        // 
        this.menuItem2.Index = 1;
        resources.ApplyResources(this.menuItem2, "menuItem2");
        this.menuItem2.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem2.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem3
        // 
        this.menuItem3.Index = 2;
        resources.ApplyResources(this.menuItem3, "menuItem3");
        this.menuItem3.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem3.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem4
        // 
        this.menuItem4.Index = 3;
        resources.ApplyResources(this.menuItem4, "menuItem4");
        this.menuItem4.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem4.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem5
        // 
        this.menuItem5.Index = 4;
        resources.ApplyResources(this.menuItem5, "menuItem5");
        this.menuItem5.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem5.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem6
        // 
        this.menuItem6.Index = 5;
        resources.ApplyResources(this.menuItem6, "menuItem6");
        this.menuItem6.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem6.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem7
        // 
        this.menuItem7.Index = 6;
        resources.ApplyResources(this.menuItem7, "menuItem7");
        this.menuItem7.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem7.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem8
        // 
        this.menuItem8.Index = 7;
        resources.ApplyResources(this.menuItem8, "menuItem8");
        this.menuItem8.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem8.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem9
        // 
        this.menuItem9.Index = 8;
        resources.ApplyResources(this.menuItem9, "menuItem9");
        this.menuItem9.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem9.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem0
        // 
        this.menuItem0.Index = 9;
        resources.ApplyResources(this.menuItem0, "menuItem0");
        this.menuItem0.Click += new System.EventHandler(this.menuItem_Click);
        this.menuItem0.Select += new System.EventHandler(this.menuItem_Select);
        // 
        // menuItem11
        // 
        this.menuItem11.Index = 10;
        resources.ApplyResources(this.menuItem11, "menuItem11");
        // 
        // menuItemRename
        // 
        this.menuItemRename.Index = 11;
        resources.ApplyResources(this.menuItemRename, "menuItemRename");
        this.menuItemRename.Click += new System.EventHandler(this.menuItemRename_Click);
        this.menuItemRename.Select += new System.EventHandler(this.menuItemRename_Select);
        // 
        // menuItem10
        // 
        this.menuItem10.Index = 12;
        resources.ApplyResources(this.menuItem10, "menuItem10");
        // 
        // menuItemExport
        // 
        this.menuItemExport.Index = 13;
        resources.ApplyResources(this.menuItemExport, "menuItemExport");
        this.menuItemExport.Click += new System.EventHandler(this.menuItemExport_Click);
        this.menuItemExport.Select += new System.EventHandler(this.menuItemExport_Select);
        // 
        // menuItemImport
        // 
        this.menuItemImport.Index = 14;
        resources.ApplyResources(this.menuItemImport, "menuItemImport");
        this.menuItemImport.Click += new System.EventHandler(this.menuItemImport_Click);
        this.menuItemImport.Select += new System.EventHandler(this.menuItemImport_Select);
        // 
        // toolBarButton1
        // 
        this.toolBarButton1.Name = "toolBarButton1";
        this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
        // 
        // imageList
        // 
        this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
        resources.ApplyResources(this.imageList, "imageList");
        this.imageList.TransparentColor = System.Drawing.Color.Magenta;
        // 
        // timerStartup
        // 
        this.timerStartup.Enabled = true;
        this.timerStartup.Interval = 1;
        this.timerStartup.Tick += new System.EventHandler(this.timerStartup_Tick);
        // 
        // menuItemAbout
        // 
        this.menuItemAbout.Index = 1;
        resources.ApplyResources(this.menuItemAbout, "menuItemAbout");
        this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
        this.menuItemAbout.Select += new System.EventHandler(this.menuItemAbout_Select);
        // 
        // FormMain
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        resources.ApplyResources(this, "$this");
        this.Controls.Add(this.toolBar);
        this.Controls.Add(this.statusBar);
        this.IsMdiContainer = true;
        this.KeyPreview = true;
        this.Name = "FormMain";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
        this.Load += new System.EventHandler(this.FormMain_Load);
        this.Shown += new System.EventHandler(this.FormMain_Shown);
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormMain_KeyDown);
        this.Move += new System.EventHandler(this.FormMain_Move);
        this.Resize += new System.EventHandler(this.FormMain_Resize);
        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelLayout)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelText)).EndInit();
        this.ResumeLayout(false);
    }

    //-------------------------------------------------------------------------
    private void FormMain_Menu0Click(object sender, System.EventArgs e)
    {
        Help.DisplayTopic(this);
    }

    private void FormMain_Menu1Click(object sender, System.EventArgs e)
    {
        TechReport.Preview();
    }

    //-------------------------------------------------------------------------

    private void UpdateLayoutNames()
    {
        // The ten layout items are named 1 to 9 and then 0, matching the order in
        // contextMenuLayout, so the tenth menu position shows LayoutName0.
        menuItem1.Text = Profile.Instance.LayoutName1;
        menuItem2.Text = Profile.Instance.LayoutName2;
        menuItem3.Text = Profile.Instance.LayoutName3;
        menuItem4.Text = Profile.Instance.LayoutName4;
        menuItem5.Text = Profile.Instance.LayoutName5;
        menuItem6.Text = Profile.Instance.LayoutName6;
        menuItem7.Text = Profile.Instance.LayoutName7;
        menuItem8.Text = Profile.Instance.LayoutName8;
        menuItem9.Text = Profile.Instance.LayoutName9;
        menuItem0.Text = Profile.Instance.LayoutName0;
        LayoutChanged();
    }

    /// <summary>
    /// Must be paired with CloseEnable; each unmatched call keeps the window from closing.
    /// </summary>
    public static void CloseDisable()
    {
        _closeCounter++;
    }

    public static void CloseEnable()
    {
        _closeCounter--;
    }

    /// <summary>
    /// Appends the child's icon to the tool bar's image list and points the new button at that last
    /// index. The button's Tag links back to the child, so the layout handlers can find the window.
    /// Toggle style lets Pushed mirror the child's visibility in LayoutChanged and
    /// toolBar_ButtonClick.
    /// </summary>
    public static void AddButton(FormChild child)
    {
        System.Windows.Forms.ToolBarButton button = new System.Windows.Forms.ToolBarButton();
        _instance.toolBar.ImageList.Images.Add(child.ToolbarIcon.ToBitmap());
        button.ImageIndex = _instance.toolBar.ImageList.Images.Count - 1;
        button.Tag = child;
        button.Style = ToolBarButtonStyle.ToggleButton;
        _instance.toolBar.Buttons.Add(button);
        // The tooltip first comes from the localized text keyed by the child's Name; a non-empty
        // window Text then replaces it.
        button.ToolTipText = Lngo.Txt("FormMain.ToolBar." + child.Name);
        if(!String.IsNullOrEmpty(child.Text)) button.ToolTipText = child.Text;
        child.BarButton = button;
    }

    public static FormMain Instance
    {
        get { return _instance; }
    }

    public static ToolBar GetToolBar
    {
        get { return _instance.toolBar; }
    }

    public static void LayoutChanged()
    {
        // Only buttons created by AddButton carry a Tag, so help, layout and separator buttons are
        // skipped.
        foreach(ToolBarButton button in _instance.toolBar.Buttons)
            if(button.Tag != null) button.Pushed = ((FormChild)button.Tag).Visible;
        string s = Lngo.Txt("FormMain.StatusBar.Layout");
        // Layout index 0 to 9 maps to names 1 to 9 and then 0; for example index 9 appends
        // LayoutName0. Any other value leaves just the localized prefix.
        switch(Pelbenor.Layout.Current)
        {
            case 0 : s += Profile.Instance.LayoutName1; break;
            case 1 : s += Profile.Instance.LayoutName2; break;
            case 2 : s += Profile.Instance.LayoutName3; break;
            case 3 : s += Profile.Instance.LayoutName4; break;
            case 4 : s += Profile.Instance.LayoutName5; break;
            case 5 : s += Profile.Instance.LayoutName6; break;
            case 6 : s += Profile.Instance.LayoutName7; break;
            case 7 : s += Profile.Instance.LayoutName8; break;
            case 8 : s += Profile.Instance.LayoutName9; break;
            case 9 : s += Profile.Instance.LayoutName0; break;
        }
        _instance.statusBarPanelLayout.Text = s;
    }

    private void FormMain_Move(object sender, System.EventArgs e)
    {
        // Bounds are recorded only in the normal state, so maximizing or minimizing never
        // overwrites the size to restore.
        if(WindowState == FormWindowState.Normal)
        {
            _state.Left = Left;
            _state.Top = Top;
        }
    }

    private void FormMain_Resize(object sender, System.EventArgs e)
    {
        if(WindowState == FormWindowState.Normal)
        {
            _state.Width = Width;
            _state.Height = Height;
        }
    }



    private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
    {
        if(_closeCounter > 0)
        {
            // Only a user close shows the message; closes for other reasons are cancelled
            // silently.
            if(e.CloseReason == CloseReason.UserClosing) PopupError.Show(Msg.Form.Main.Close, this, 0, 0);
            e.Cancel = true;
        }
        else // close child forms
        {
            _closing = true;
            // Mono on 64 bits reads no maximized state back from the window manager: a window covering the screen counts as maximized there.
            _state.Maximized = (WindowState == FormWindowState.Maximized) || (Type.GetType("Mono.Runtime") != null && Bounds.Contains(Screen.FromControl(this).WorkingArea));
            // The layout in use is saved before Current is reset to 0, so FormMain_Load can
            // restore it at the next start.
            Profile.Instance.LayoutNumber = Pelbenor.Layout.Current;
            Pelbenor.Layout.Current = 0;
            // Every MDI child is cast to FormChild here; a child of another type would throw an
            // InvalidCastException.
            foreach(FormChild f in this.MdiChildren) f.OnCloseChild();
        }
    }

    private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
    {
        // Dispatch relies on the order set in InitializeComponent: position 0 is help, 1 is the
        // layout-lock button, and 2 is the separator, which carries no Tag and so does nothing in
        // the default branch.
        switch(toolBar.Buttons.IndexOf(e.Button))
        {
        case 0: // help
            Help.DisplayTopic(this);
            break;
        case 1: // lock
            // The lock state is flipped in the profile, the button shows it, and every tagged
            // child window gets the same IsFixed value.
            Profile.Instance.LayoutLock = !Profile.Instance.LayoutLock;
            e.Button.Pushed = Profile.Instance.LayoutLock;
            foreach(ToolBarButton button in _instance.toolBar.Buttons)
                if(button.Tag != null) ((FormChild)button.Tag).IsFixed = Profile.Instance.LayoutLock;
            break;
        default:
            // Drawing is suspended around the visibility change, and the child is shown or hidden
            // to match the toggle state the click has just set.
            Pelbenor.Layout.SuspendDrawing(Instance);
            if(e.Button.Tag != null) ((FormChild)e.Button.Tag).Visible = e.Button.Pushed;
            Pelbenor.Layout.ResumeDrawing(Instance);
            break;
        }
    }

    private void menuItem_Click(object sender, System.EventArgs e)
    {
        // The layout number is the item's position in the menu, so menuItem0 at position 9 selects
        // layout 9. Only the ten layout items are wired to this handler.
        int index = this.contextMenuLayout.MenuItems.IndexOf(sender as MenuItem);
        Pelbenor.Layout.Current = index;
    }
    
    private void menuItem_Select(object sender, System.EventArgs e)
    {
        int index = this.contextMenuLayout.MenuItems.IndexOf(sender as MenuItem);
        // The item's current text, which may be a renamed layout name, is put into the localized
        // status message.
        Status = String.Format(Lngo.Txt("FormMain.ToolBar.Menu.Select"), contextMenuLayout.MenuItems[index].Text);
    }
    
    private void timerStartup_Tick(object sender, System.EventArgs e)
    {
        // The 1 ms timer disables itself first, so the refresh runs once, after the message loop
        // has started.
        timerStartup.Enabled = false;
        LayoutChanged();
    }

    protected override bool ProcessKeyPreview(ref Message m)
    {
        // Mono's combo box previews a key and then hands it to its inner text box, which
        // previews it again: F5 in the id box started two analyses. Windows previews it once.
        Control control = Control.FromHandle(m.HWnd);
        // Returning false skips the preview for a text box inside a combo box, so the key reaches
        // the form only once.
        if(control is TextBox && control.Parent is ComboBox)
            return false;
        return base.ProcessKeyPreview(ref m);
    }

    private void FormMain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
        // Keys other than F1 to F12 leave key at 0, and the event is not raised.
        if(FKeyPressed != null)
        {
            int key = 0;
            switch(e.KeyCode)
            {
                case Keys.F1  : key = 1; break;
                case Keys.F2  : key = 2; break;
                case Keys.F3  : key = 3; break;
                case Keys.F4  : key = 4; break;
                case Keys.F5  : key = 5; break;
                case Keys.F6  : key = 6; break;
                case Keys.F7  : key = 7; break;
                case Keys.F8  : key = 8; break;
                case Keys.F9  : key = 9; break;
                case Keys.F10 : key = 10; break;
                case Keys.F11 : key = 11; break;
                case Keys.F12 : key = 12; break;
            }
            if(key != 0)
            {
                key += e.Shift   ? 100   : 0;
                key += e.Control ? 1000  : 0;
                key += e.Alt     ? 10000 : 0;
                FKeyPressed(key);
            }
        }
        // Alt+1 to Alt+9 and Alt+0 click the matching layout item, and so go through
        // menuItem_Click. This runs after the F-key handling, so both parts see the same key.
        if((!Profile.Instance.SimpleRights || (App.UserLevel >= (int)UserType.PowerUser)) && e.Alt)
        {
            switch(e.KeyCode)
            {
            case System.Windows.Forms.Keys.D1 : menuItem1.PerformClick(); break;
            case System.Windows.Forms.Keys.D2 : menuItem2.PerformClick(); break;
            case System.Windows.Forms.Keys.D3 : menuItem3.PerformClick(); break;
            case System.Windows.Forms.Keys.D4 : menuItem4.PerformClick(); break;
            case System.Windows.Forms.Keys.D5 : menuItem5.PerformClick(); break;
            case System.Windows.Forms.Keys.D6 : menuItem6.PerformClick(); break;
            case System.Windows.Forms.Keys.D7 : menuItem7.PerformClick(); break;
            case System.Windows.Forms.Keys.D8 : menuItem8.PerformClick(); break;
            case System.Windows.Forms.Keys.D9 : menuItem9.PerformClick(); break;
            case System.Windows.Forms.Keys.D0 : menuItem0.PerformClick(); break;
            }
        }
    }

    private void FormMain_Load(object sender, System.EventArgs e)
    {
        // Restores the layout saved by FormMain_FormClosing.
        Pelbenor.Layout.Current = Profile.Instance.LayoutNumber;
    }

    private void menuItemRename_Select(object sender, System.EventArgs e)
    {
        Status = Lngo.Txt("FormMain.ToolBar.Menu.Rename");
    }

    private void menuItemRename_Click(object sender, System.EventArgs e)
    {
        // The dialog is disposed on return, and the menu and status texts are reloaded only when
        // it ends with OK.
        using(FormMenuRename form = new FormMenuRename())
        if(form.ShowDialog() == DialogResult.OK) UpdateLayoutNames();
    }

    private void menuItemTechHelp_Click(object sender, System.EventArgs e)
    {
        TechReport.Preview();
    }

    private void menuItemTechHelp_Select(object sender, System.EventArgs e)
    {
        Status = Lngo.Txt("FormMain.ToolBar.Menu.TechHelp");
    }

    private void menuItemExport_Select(object sender, System.EventArgs e)
    {
        Status = Lngo.Txt("FormMain.ToolBar.Menu.Export");
    }

    private void menuItemImport_Select(object sender, System.EventArgs e)
    {
        Status = Lngo.Txt("FormMain.ToolBar.Menu.Import");
    }

    private void menuItemExport_Click(object sender, System.EventArgs e)
    {
        SaveFileDialog dlg = new SaveFileDialog();
        // The start folder is "Library" next to the executable's parent folder; an executable in
        // C:\App\bin gives C:\App\Library.
        dlg.InitialDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(
                               System.IO.Path.GetDirectoryName(Application.ExecutablePath)), "Library");
        dlg.Filter = "Layouts (*.layout)|*.layout|All files (*.*)|*.*";
        dlg.FileName = "Layouts";
        if(dlg.ShowDialog() == DialogResult.OK)
        {
            Pelbenor.Layout.Export(dlg.FileName);
        }
    }

    private void menuItemImport_Click(object sender, System.EventArgs e)
    {
        OpenFileDialog dlg = new OpenFileDialog();
        dlg.InitialDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(
                               System.IO.Path.GetDirectoryName(Application.ExecutablePath)), "Library");
        dlg.Filter = "Layouts (*.layout)|*.layout|All files (*.*)|*.*";
        dlg.FileName = "Layouts";
        if(dlg.ShowDialog() == DialogResult.OK)
        {
            // After the import, the menu texts and status panel are reloaded from the profile.
            Pelbenor.Layout.Import(dlg.FileName);
            UpdateLayoutNames();
        }
    }

    private void FormMain_Shown(object sender, System.EventArgs e)
    {
        // Applies the saved lock state after the window is shown, when child windows added through
        // AddButton have their buttons.
        toolBarButtonLayout.Pushed = Profile.Instance.LayoutLock;
        foreach(ToolBarButton button in _instance.toolBar.Buttons)
            if(button.Tag != null) ((FormChild)button.Tag).IsFixed = Profile.Instance.LayoutLock;
        ConfigBase.OnChanged();
        ConfigBase.Enumerate(false);
    }

    private void toolBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // Right click with Control held calls FormAlarm.AlarmDeviceOff and skips the menu handling
        // below.
        if(e.Button == MouseButtons.Right && (ModifierKeys & Keys.Control) != 0) FormAlarm.AlarmDeviceOff();
        // Mono sizes a vertical tool bar without the drop-down arrows, so a right click opens a button's menu there.
        else if(e.Button == MouseButtons.Right && Type.GetType("Mono.Runtime") != null)
            foreach(ToolBarButton button in toolBar.Buttons)
                if(button.DropDownMenu != null && button.Rectangle.Contains(e.Location)) ((ContextMenu)button.DropDownMenu).Show(toolBar, e.Location);
    }

    private void menuItemAbout_Click(object sender, System.EventArgs e)
    {
        MessageBox.Show(this, System.Text.Encoding.UTF8.GetString(Convert.FromBase64String("")),
            "About",MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void menuItemAbout_Select(object sender, System.EventArgs e)
    {
        Status = "About";
    }

}
}
