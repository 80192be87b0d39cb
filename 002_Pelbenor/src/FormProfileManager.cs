/*
 * Shows the profiles found by Profile.Enumerate in a list, lets the user pick one, and reports the
 * outcome through DialogResult: OK once a profile is loaded and locked, Retry when the window must
 * be rebuilt (after a language change or Reload), and Cancel otherwise. ReloadInfo fills the list
 * on load, on refresh and after a new profile is created. The list's selection decides whether
 * Select and the Current submenu are enabled. The window's position, size, column widths and hider
 * state live in a FormState taken from ConfigGlobal; the Move, Resize, IsReducedChanged and
 * Closing handlers write into it. The Options menu acts on the selected profile through
 * Profile.Instance, which huttonOptions_Click loads before showing the menu.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

namespace Pelbenor
{
  /// <summary>
  /// Менеджер профилей
  /// </summary>
  public class FormProfileManager : Form
  {
    private ListView listView;
    private StatusBar statusBar;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ColumnHeader columnHeader3;
    private ColumnHeader columnHeader4;
    private ImageList imageList;
    private Panel panel1;
    private Hutton huttonSelect;
    private Hutton huttonExit;
    private GroupBox groupBoxPowerUser;
    private Hutton huttonLanguage;
    private GroupBox groupBoxUser;
    private Hutton huttonPassword;
    private Hider hider;
    private System.ComponentModel.IContainer components;
    private GroupBox groupBox2;
    private GroupBox groupBox1;
    private ToolTip toolTip;
    private Hutton huttonHelp;
    private Hutton huttonOptions;
    private ContextMenu contextMenuOptions;
    private MenuItem menuItemNewProfile;
    private MenuItem menuItemChangePassword;
    private MenuItem menuItemCurrent;
    private MenuItem menuItem2;
    private MenuItem menuItemDefault;
    private MenuItem menuItemSimple;
    private MenuItem menuItemBackup;
    private MenuItem menuItemClear;
    private MenuItem menuItemBrowse;
    private MenuItem menuItem1;
    private MenuItem menuItemRefresh;
    private MenuItem menuItemStandards;

    /// <summary>
    /// Set by the constructor to the newest window, so the static Reload acts on that window.
    /// </summary>
    private static FormProfileManager _instance;

    /// <summary>
    /// Serialized under the XML type name FormProfileManagerState; the field values are the
    /// defaults when nothing is stored. Height 1 is raised to MinimumSize.Height by the
    /// constructor, and the four Columns widths match the four column headers.
    /// </summary>
    [XmlType("FormProfileManagerState")]
    public class FormState
    {
      public int Left = 100;
      public int Top = 100;
      public int Width = 600;
      public int Height = 1;
      public bool Reduced = false;
      public bool Maximized = false;
      public int[] Columns = new int[] { 60, 80, 110, 200 };
    }

    /// <summary>
    /// Taken from ConfigGlobal in the constructor; this form only writes into it and never saves it
    /// itself.
    /// </summary>
    private FormState _state;

    /// <summary>
    /// Освобождение ресурсов
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if(disposing)
        if(components != null)
          components.Dispose();
      base.Dispose(disposing);
    }

    #region Windows
    /// <summary>
    /// Initialize the form, must only be called once.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormProfileManager));
      this.listView = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.statusBar = new System.Windows.Forms.StatusBar();
      this.panel1 = new System.Windows.Forms.Panel();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.contextMenuOptions = new System.Windows.Forms.ContextMenu();
      this.menuItemNewProfile = new System.Windows.Forms.MenuItem();
      this.menuItemChangePassword = new System.Windows.Forms.MenuItem();
      this.menuItemStandards = new System.Windows.Forms.MenuItem();
      this.menuItemBrowse = new System.Windows.Forms.MenuItem();
      this.menuItemRefresh = new System.Windows.Forms.MenuItem();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuItemCurrent = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.menuItemDefault = new System.Windows.Forms.MenuItem();
      this.menuItemSimple = new System.Windows.Forms.MenuItem();
      this.menuItemBackup = new System.Windows.Forms.MenuItem();
      this.menuItemClear = new System.Windows.Forms.MenuItem();
      this.hider = new Hider();
      this.groupBoxUser = new System.Windows.Forms.GroupBox();
      this.huttonPassword = new Hutton();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.huttonLanguage = new Hutton();
      this.groupBoxPowerUser = new System.Windows.Forms.GroupBox();
      this.huttonOptions = new Hutton();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.huttonExit = new Hutton();
      this.huttonSelect = new Hutton();
      this.huttonHelp = new Hutton();
      this.panel1.SuspendLayout();
      this.hider.SuspendLayout();
      this.groupBoxUser.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.groupBoxPowerUser.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // listView
      // 
      resources.ApplyResources(this.listView, "listView");
      this.listView.AutoArrange = false;
      this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
      this.listView.FullRowSelect = true;
      this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.listView.HideSelection = false;
      this.listView.MultiSelect = false;
      this.listView.Name = "listView";
      this.listView.SmallImageList = this.imageList;
      this.listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.listView.UseCompatibleStateImageBehavior = false;
      this.listView.View = System.Windows.Forms.View.Details;
      this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
      this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
      this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
      // 
      // columnHeader1
      // 
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      // 
      // columnHeader2
      // 
      resources.ApplyResources(this.columnHeader2, "columnHeader2");
      // 
      // columnHeader3
      // 
      resources.ApplyResources(this.columnHeader3, "columnHeader3");
      // 
      // columnHeader4
      // 
      resources.ApplyResources(this.columnHeader4, "columnHeader4");
      // 
      // imageList
      // 
      this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
      resources.ApplyResources(this.imageList, "imageList");
      this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
      // 
      // statusBar
      // 
      resources.ApplyResources(this.statusBar, "statusBar");
      this.statusBar.Name = "statusBar";
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.listView);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // contextMenuOptions
      // 
      this.contextMenuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemNewProfile,
            this.menuItemChangePassword,
            this.menuItemStandards,
            this.menuItemBrowse,
            this.menuItemRefresh,
            this.menuItem1,
            this.menuItemCurrent});
      // 
      // menuItemNewProfile
      // 
      this.menuItemNewProfile.Index = 0;
      resources.ApplyResources(this.menuItemNewProfile, "menuItemNewProfile");
      this.menuItemNewProfile.Click += new System.EventHandler(this.menuItemNewProfile_Click);
      // 
      // menuItemChangePassword
      // 
      this.menuItemChangePassword.Index = 1;
      resources.ApplyResources(this.menuItemChangePassword, "menuItemChangePassword");
      this.menuItemChangePassword.Click += new System.EventHandler(this.menuItemChangePassword_Click);
      // 
      // menuItemStandards
      // 
      resources.ApplyResources(this.menuItemStandards, "menuItemStandards");
      this.menuItemStandards.Index = 2;
      this.menuItemStandards.Click += new System.EventHandler(this.menuItemStandards_Click);
      // 
      // menuItemBrowse
      // 
      this.menuItemBrowse.Index = 3;
      resources.ApplyResources(this.menuItemBrowse, "menuItemBrowse");
      this.menuItemBrowse.Click += new System.EventHandler(this.menuItemBrowse_Click);
      // 
      // menuItemRefresh
      // 
      this.menuItemRefresh.Index = 4;
      resources.ApplyResources(this.menuItemRefresh, "menuItemRefresh");
      this.menuItemRefresh.Click += new System.EventHandler(this.menuItemRefresh_Click);
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 5;
      resources.ApplyResources(this.menuItem1, "menuItem1");
      // 
      // menuItemCurrent
      // 
      resources.ApplyResources(this.menuItemCurrent, "menuItemCurrent");
      this.menuItemCurrent.Index = 6;
      this.menuItemCurrent.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItemBackup,
            this.menuItemClear});
      // 
      // menuItem2
      // 
      this.menuItem2.Index = 0;
      this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemDefault,
            this.menuItemSimple});
      resources.ApplyResources(this.menuItem2, "menuItem2");
      // 
      // menuItemDefault
      // 
      this.menuItemDefault.Index = 0;
      resources.ApplyResources(this.menuItemDefault, "menuItemDefault");
      this.menuItemDefault.Click += new System.EventHandler(this.menuItemDefault_Click);
      // 
      // menuItemSimple
      // 
      this.menuItemSimple.Index = 1;
      resources.ApplyResources(this.menuItemSimple, "menuItemSimple");
      this.menuItemSimple.Click += new System.EventHandler(this.menuItemSimple_Click);
      // 
      // menuItemBackup
      // 
      this.menuItemBackup.Index = 1;
      resources.ApplyResources(this.menuItemBackup, "menuItemBackup");
      this.menuItemBackup.Click += new System.EventHandler(this.menuItemBackup_Click);
      // 
      // menuItemClear
      // 
      this.menuItemClear.Index = 2;
      resources.ApplyResources(this.menuItemClear, "menuItemClear");
      this.menuItemClear.Click += new System.EventHandler(this.menuItemClear_Click);
      // 
      // hider
      // 
      this.hider.Controls.Add(this.groupBoxUser);
      this.hider.Controls.Add(this.groupBox2);
      this.hider.Controls.Add(this.groupBoxPowerUser);
      this.hider.Controls.Add(this.groupBox1);
      resources.ApplyResources(this.hider, "hider");
      this.hider.IsReduced = false;
      this.hider.Name = "hider";
      this.hider.IsReducedChanged += new System.EventHandler(this.hider_IsReducedChanged);
      // 
      // groupBoxUser
      // 
      this.groupBoxUser.Controls.Add(this.huttonPassword);
      this.groupBoxUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.groupBoxUser, "groupBoxUser");
      this.groupBoxUser.Name = "groupBoxUser";
      this.groupBoxUser.TabStop = false;
      // 
      // huttonPassword
      // 
      this.huttonPassword.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.huttonPassword, "huttonPassword");
      this.huttonPassword.Name = "huttonPassword";
      this.huttonPassword.Click += new System.EventHandler(this.huttonPassword_Click);
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.huttonLanguage);
      this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // huttonLanguage
      // 
      this.huttonLanguage.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.huttonLanguage, "huttonLanguage");
      this.huttonLanguage.Name = "huttonLanguage";
      this.huttonLanguage.Click += new System.EventHandler(this.huttonLanguage_Click);
      // 
      // groupBoxPowerUser
      // 
      this.groupBoxPowerUser.Controls.Add(this.huttonOptions);
      this.groupBoxPowerUser.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.groupBoxPowerUser, "groupBoxPowerUser");
      this.groupBoxPowerUser.Name = "groupBoxPowerUser";
      this.groupBoxPowerUser.TabStop = false;
      // 
      // huttonOptions
      // 
      this.huttonOptions.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.huttonOptions, "huttonOptions");
      this.huttonOptions.Name = "huttonOptions";
      this.huttonOptions.Click += new System.EventHandler(this.huttonOptions_Click);
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.huttonExit);
      this.groupBox1.Controls.Add(this.huttonSelect);
      this.groupBox1.Controls.Add(this.huttonHelp);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // huttonExit
      // 
      this.huttonExit.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.huttonExit, "huttonExit");
      this.huttonExit.Name = "huttonExit";
      this.huttonExit.Click += new System.EventHandler(this.huttonExit_Click);
      // 
      // huttonSelect
      // 
      this.huttonSelect.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.huttonSelect, "huttonSelect");
      this.huttonSelect.Name = "huttonSelect";
      this.huttonSelect.Click += new System.EventHandler(this.huttonSelect_Click);
      // 
      // huttonHelp
      // 
      this.huttonHelp.Cursor = System.Windows.Forms.Cursors.Hand;
      resources.ApplyResources(this.huttonHelp, "huttonHelp");
      this.huttonHelp.Name = "huttonHelp";
      this.huttonHelp.Click += new System.EventHandler(this.huttonHelp_Click);
      // 
      // FormProfileManager
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.hider);
      this.Controls.Add(this.statusBar);
      this.Name = "FormProfileManager";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.FormProfileManager_Closing);
      this.Load += new System.EventHandler(this.FormProfileManager_Load);
      this.Move += new System.EventHandler(this.FormProfileManager_Move);
      this.Resize += new System.EventHandler(this.FormProfileManager_Resize);
      this.panel1.ResumeLayout(false);
      this.hider.ResumeLayout(false);
      this.groupBoxUser.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.groupBoxPowerUser.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Конструктор
    /// </summary>
    public FormProfileManager()
    {
      _instance = this;
      InitializeComponent();
      hider.Init();
      // Starts as Cancel, so closing by Exit or the close box reports Cancel unless SelectProfile
      // or a language choice changes it first.
      DialogResult = DialogResult.Cancel;
      Text = string.Format("{0} ({1}) {2}", Text, App.Version, App.ParameterUser);
      this.Icon = App.Icon;
      // Картинки
      imageList.Images.Add(Res.GetImage("Images.Last.png"));
      // Состояние окна
      _state = ConfigGlobal.Instance.FormProfileManagerState;
      this.Location = new Point(_state.Left, _state.Top);
      // Stored sizes are clamped to the minimum size, e.g. a stored Height of 1 with a minimum
      // height of 300 gives 300.
      this.Size = new Size(Math.Max(_state.Width, MinimumSize.Width), Math.Max(_state.Height, MinimumSize.Height));
      // Maximized is applied after Location and Size, so those stay the normal bounds the window
      // returns to.
      if(_state.Maximized)
        this.WindowState = FormWindowState.Maximized;
      hider.IsReduced = _state.Reduced;
      // Widths are applied by position: stored width i goes to column i.
      for(int i=0; i<_state.Columns.Length; i++)
        listView.Columns[i].Width = _state.Columns[i];
      // Users above CommonUser see the power-user group in place of the user group, moved up to
      // its Top so no gap is left.
      if(App.UserLevel > (int)UserType.CommonUser)
      {
        groupBoxPowerUser.Visible = true;
        groupBoxPowerUser.Top = groupBoxUser.Top;
        groupBoxUser.Visible = false;
      }
    }

    /// <summary>
    /// Перезагрузка окна
    /// </summary>
    public static void Reload()
    {
      // Retry tells the caller to recreate the window rather than treat it as a cancel.
      _instance.DialogResult = DialogResult.Retry;
      _instance.Close();
    }

    /// <summary>
    /// Перезагрузка списка
    /// </summary>
    void ReloadInfo()
    {
      listView.BeginUpdate();
      listView.Items.Clear();
      DateTime lastTime = DateTime.MinValue;
      ListViewItem lastItem = null;
      // Only profiles that load are listed; each one's device name and path are read from
      // Profile.Instance right after its own Load.
      foreach(string profileName in Profile.Enumerate())
      {
        if(Profile.Load(profileName))
        {
          ListViewItem item = listView.Items.Add(profileName);
          DateTime lastUsed = Profile.LastAccess(profileName);
          // The comparison is strict, so on equal times the first profile keeps the mark, and a
          // profile whose LastAccess is DateTime.MinValue is never marked.
          if(lastTime < lastUsed)
          {
            lastTime = lastUsed;
            lastItem = item;
          }
          item.SubItems.Add(Profile.Instance.DeviceFullName);
          item.SubItems.Add(lastUsed.ToString());
          item.SubItems.Add(Profile.Instance.FullPath);
        }
        else
          FormMessage.Show(Msg.App.ProfileError + "\n\n" + profileName, MessageBoxButtons.OK);
      }
      // Отметили последний использованный
      if(lastItem != null)
      {
        // Image 0 is the Last.png image added in the constructor.
        lastItem.ImageIndex = 0;
        lastItem.Selected = true;
        lastItem.Focused = true;
        lastItem.EnsureVisible();
      }
      else
      {
        // Because the list sorts in ascending order, this falls back to the alphabetically first
        // profile.
        if(listView.Items.Count > 0)
        {
          listView.Items[0].Selected = true;
          listView.Items[0].Focused = true;
        }
      }
      listView.EndUpdate();
      // Clearing the list need not raise a selection change, so a list left empty, as after the
      // last profile folder is deleted and the list refreshed, disables Select and the submenu here.
      listView_SelectedIndexChanged(listView, EventArgs.Empty);
    }

    /// <summary>
    /// Выбор профиля
    /// </summary>
    private void SelectProfile()
    {
      // With nothing selected the call does nothing and DialogResult stays as it was.
      if(listView.SelectedItems.Count > 0)
      {
        // If the load or the lock fails, the window stays open. If both succeed, OK is returned.
        if(!Profile.Load(listView.SelectedItems[0].Text))
          FormMessage.Show(Msg.App.ProfileError + "\n\n" + listView.SelectedItems[0].Text, MessageBoxButtons.OK);
        else if(!Profile.Lock())
          MessageBox.Show(
            Lngo.Txt("FormProfileManager.Message.Lock.Text"), 
            Lngo.Txt("FormProfileManager.Message.Lock.Caption"), 
            MessageBoxButtons.OK, MessageBoxIcon.Warning);
        else
          DialogResult = DialogResult.OK;
      }
    }

    #region События

    private void hutton_HelpEvent(object sender, string id)
    {
      // The text for the given id goes to both the status bar and the sender's tooltip.
      string helpMesage = Lngo.Txt(id);
      statusBar.Text = helpMesage;
      toolTip.SetToolTip(sender as Control, helpMesage);
    }

    private void FormProfileManager_Move(object sender, System.EventArgs e)
    {
      // Only normal-state bounds are kept, so the bounds of a maximized or minimized window never
      // replace the restore bounds.
      if(this.WindowState == FormWindowState.Normal)
      {
        _state.Left = this.Left;
        _state.Top  = this.Top;
      }
    }

    private void FormProfileManager_Resize(object sender, System.EventArgs e)
    {
      if(this.WindowState == FormWindowState.Normal)
      {
        _state.Width  = this.Width;
        _state.Height = this.Height;
      }
    }

    private void hider_IsReducedChanged(object sender, System.EventArgs e)
    {
      _state.Reduced = hider.IsReduced;
    }

    #endregion

    private void FormProfileManager_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The array is rebuilt from the live columns; Maximized is recorded only here, because Move
      // and Resize skip non-normal states.
      _state.Columns = new int[listView.Columns.Count];
      for(int i=0; i<_state.Columns.Length; i++)
        _state.Columns[i] = listView.Columns[i].Width;
      _state.Maximized = WindowState == FormWindowState.Maximized;
    }

    private void huttonExit_Click(object sender, System.EventArgs e)
    {
      Close();
    }

    private void huttonPassword_Click(object sender, System.EventArgs e)
    {
      PopupPassword popup = new PopupPassword();
      popup.Show(huttonPassword, huttonPassword.Width, 0);
    }

    private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Both controls act on the selected item, so each is enabled only while one exists.
      huttonSelect.Enabled = listView.SelectedItems.Count > 0;
      menuItemCurrent.Enabled = listView.SelectedItems.Count > 0;
    }

    private void listView_DoubleClick(object sender, System.EventArgs e)
    {
      SelectProfile();
    }

    private void huttonSelect_Click(object sender, System.EventArgs e)
    {
      SelectProfile();
    }

    private void listView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if(e.KeyCode == Keys.Return)
        SelectProfile();
    }

    private void huttonLanguage_Click(object sender, System.EventArgs e)
    {
      ContextMenu cm = new ContextMenu();
      // Each subfolder of the executable's folder is cut to its last name, e.g. "…\App\de" becomes
      // "de" by dropping the parent path and its separator.
      ArrayList langs = new ArrayList(Directory.GetDirectories(Path.GetDirectoryName(Application.ExecutablePath)));
      for(int i=0; i<langs.Count; i++)
        langs[i] = ((string)langs[i]).Substring(Path.GetDirectoryName((string)langs[i]).Length+1);
      // An empty name is put first and kept only if Lngo.CultureName accepts it, like every folder
      // name.
      langs.Insert(0, "");
      foreach(string lang in (string[])langs.ToArray(typeof(string)))
      {
        // Only culture folders name languages; others (x86, x64 of the native libraries) are skipped.
        if(Lngo.CultureName(lang) == null) continue;
        // The label reads "name [code]"; menuItem_Click reads the code back from between the
        // brackets, so the brackets must stay in this format.
        MenuItem mi = new MenuItem(string.Format("{0} [{1}]", Lngo.Txt("FormProfileManager.Menu.id" + lang), lang));
        mi.Click += new EventHandler(menuItem_Click);
        if(lang == Lngo.Culture)
          mi.Checked = true;
        cm.MenuItems.Add(mi);
      }
      // The menu opens at the button's top-right corner, converted from the button's coordinates
      // to the form's.
      cm.Show(this, this.PointToClient(huttonLanguage.PointToScreen(new Point(huttonLanguage.Width, 0))));
    }

    private void menuItem_Click(object sender, System.EventArgs e)
    {
      MenuItem mi = (MenuItem)sender;
      string s = mi.Text;
      // For a label "Deutsch [de]", a is the index just after '[' and b the index of ']', so the
      // Substring gives "de".
      int a = s.IndexOf('[')+1;
      int b = s.IndexOf(']');
      // The code is stored in ConfigGlobal, applied to both Lngo and Lng, and Retry makes the
      // caller rebuild the window in the new language.
      string lang = ConfigGlobal.Instance.Language = s.Substring(a, b-a);
      Lngo.Culture = lang;
      Lng.Locale = lang;
      DialogResult = DialogResult.Retry;
      Close();
    }

    private void FormProfileManager_Load(object sender, System.EventArgs e)
    {
      ReloadInfo();
      // Auto-loading happens only when ReloadInfo left an item selected; PerformClick goes through
      // SelectProfile, so a failed load or lock still leaves the window open.
      if(App.ParameterAutoLoadLastProfile && huttonSelect.Enabled)
        huttonSelect.PerformClick();
    }

    private void huttonHelp_Click(object sender, System.EventArgs e)
    {
      Help.DisplayTopic(this);
    }

    private void huttonOptions_Click(object sender, System.EventArgs e)
    {
      // menuItemCurrent is enabled only while an item is selected, so SelectedItems[0] exists
      // here; loading it makes it the Profile.Instance used by the Default, Simple and Backup
      // items.
      if(menuItemCurrent.Enabled)
      {
        Profile.Load(listView.SelectedItems[0].Text);
        menuItemDefault.Checked = !Profile.Instance.SimpleRights;
        menuItemSimple.Checked = Profile.Instance.SimpleRights;
      }
      contextMenuOptions.Show(this, this.PointToClient(huttonOptions.PointToScreen(new Point(huttonOptions.Width, 0))));
    }

    private void menuItemNewProfile_Click(object sender, System.EventArgs e)
    {
      // The list is refreshed only when the new-profile dialog returns OK.
      using(FormProfileNew form = new FormProfileNew())
      if(form.ShowDialog() == DialogResult.OK)
        ReloadInfo();
    }

    private void menuItemChangePassword_Click(object sender, System.EventArgs e)
    {
      PopupPasswordNew popup = new PopupPasswordNew();
      popup.Show(huttonOptions, huttonOptions.Width, 0);
    }

    private void menuItemDefault_Click(object sender, System.EventArgs e)
    {
      // Clicking the item that is already checked does nothing; otherwise the flag is switched and
      // the profile saved.
      if(!menuItemDefault.Checked)
      {
        Profile.Instance.SimpleRights = false;
        Profile.Instance.Save();
      }
    }

    private void menuItemSimple_Click(object sender, System.EventArgs e)
    {
      if(!menuItemSimple.Checked)
      {
        Profile.Instance.SimpleRights = true;
        Profile.Instance.Save();
      }
    }

    private void menuItemBackup_Click(object sender, System.EventArgs e)
    {
      try
      {
        SaveFileDialog sfd = new SaveFileDialog();
        sfd.InitialDirectory = Path.GetTempPath();
        sfd.Filter = "Zip-files (*.zip)|*.zip|All files (*.*)|*.*";
        // The suggested name is the profile name plus today's short date, with any slashes or
        // backslashes in the date turned into dots.
        sfd.FileName = Profile.Instance.Name + " " + DateTime.Now.ToShortDateString().Replace('\\', '.').Replace('/', '.');
        sfd.DefaultExt = "zip";
        if(sfd.ShowDialog() == DialogResult.OK)
        {
          ICSharpCode.SharpZipLib.Zip.ZipOutputStream os = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(sfd.OpenFile());
          // 9 is the highest SharpZipLib compression level.
          os.SetLevel(9);
          ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
          // The results lie in a folder of the profile's folder, so subfolders are included.
          foreach(string fn in Directory.GetFiles(Profile.Instance.FullPath, "*", SearchOption.AllDirectories))
          {
            FileStream fs = File.OpenRead(fn);
            byte[] buf = new byte[fs.Length];
            fs.Read(buf, 0, buf.Length);
            fs.Close();
            // The entry path is the file's path relative to the profile folder under a top folder
            // named after the profile, e.g. FullPath\sub\a.xml in profile "P" becomes
            // "P/sub/a.xml".
            ICSharpCode.SharpZipLib.Zip.ZipEntry ze = new ICSharpCode.SharpZipLib.Zip.ZipEntry(Profile.Instance.Name + "/" + fn.Substring(Profile.Instance.FullPath.Length + 1).Replace('\\', '/'));
            ze.DateTime = DateTime.Now;
            // Size and CRC are set from the full buffer before PutNextEntry, and every entry is
            // stamped with the current time.
            ze.Size = buf.Length;
            crc.Reset();
            crc.Update(buf);
            ze.Crc = crc.Value;
            os.PutNextEntry(ze);
            os.Write(buf, 0, buf.Length);
          }
          os.Finish();
          os.Close();
        }
      }
      catch(Exception ex)
      {
        // Any failure in the dialog, in reading files or in writing the archive is passed to
        // App.DumpError with the tag "ZIP".
        App.DumpError(ex, "ZIP");
      }
    }

    private void menuItemClear_Click(object sender, System.EventArgs e)
    {
      // The default button is the second one (Cancel), so pressing Enter does not clear;
      // DataBase.Clear runs only on OK.
      if(MessageBox.Show(Lngo.Txt("FormProfileManager.Message.Clear.Text"), 
        Lngo.Txt("FormProfileManager.Message.Clear.Caption"), 
        MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
        DataBase.Clear();
    }

    private void menuItemBrowse_Click(object sender, System.EventArgs e)
    {
      // Without a file browser for the folder (Linux may have no handler) the failure is only logged.
      try
      {
        // Opens the profiles folder with the system's default handler for it.
        System.Diagnostics.Process.Start(App.PathProfiles);
      }
      catch(Exception ex)
      {
        App.DumpError(ex, "Browse");
      }
    }

    private void menuItemRefresh_Click(object sender, System.EventArgs e)
    {
      ReloadInfo();
    }

    private void menuItemStandards_Click(object sender, System.EventArgs e)
    {
      // The standards dialog is modal and disposed when it closes.
      using(FormStandards form = new FormStandards())
        form.ShowDialog();
    }

  }
}
