/*
 * Shows the current device configuration and the profile in two property grids, plus five
 * deficiency bars on a third tab. The constructor subscribes to the static ConfigBase.Changed and
 * Profile.Changed events. Each handler rebuilds its grid around a fresh ConfigWrapper, and
 * ConfigBase_ConfigChanged also refills the name label and the deficiency rows. The static ShowAll
 * flag comes either from the user level or from the checkbox. Toggling the checkbox reruns both
 * handlers so the grids are rebuilt. Dispose removes both event subscriptions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
    public class ChildConfig : FormChild
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set only when the constructor gets past the App.IsLng check, so it refers to the most
        /// recent such window.
        /// </summary>
        static ChildConfig _instance;
        /// <summary>
        /// Static, so the value is shared by every ChildConfig and outlives any single window.
        /// </summary>
        static bool _showAll = false;
        public static bool ShowAll { get { return _showAll; } }

        private XTabControl xTabControl;
        private TabPage tabPageConfig;
        private TabPage tabPageProfile;
        private XTableLayoutPanel xTableLayoutPanel;
        private XButton xButtonSaveAll;
        private XPropertyGrid xPropertyGridConfig;
        private XPropertyGrid xPropertyGridProfile;
        private XCheckBox xCheckBoxShowAll;
        private TabPage tabPageDeficiency;
        private XTableLayoutPanel xTableLayoutPanelDeficiency;
        private XLabel xLabelDeficiency1;
        private XLabel xLabelDeficiency2;
        private XLabel xLabelDeficiency3;
        private XLabel xLabelDeficiency4;
        private XLabel xLabelDeficiency5;
        private XProgressBar xProgressBarDeficiency1;
        private XProgressBar xProgressBarDeficiency2;
        private XProgressBar xProgressBarDeficiency3;
        private XProgressBar xProgressBarDeficiency4;
        private XProgressBar xProgressBarDeficiency5;
        private XTableLayoutPanel xTableLayoutPanelConfig;
        private XButton xButtonConfigSave;
        private XButton xButtonConfigDelete;
        private XLabel xLabelConfigName;

        public ChildConfig()
        {
            InitializeComponent();
            Lng.ParentAdd(this, components);

            // When App.IsLng is false, the rest of the constructor is skipped: no icons, Tags or
            // event subscriptions, so the grids are never filled by events.
            if (!App.IsLng)
                return;

            _instance = this;

            // Power users get show-all forced on, and the checkbox is hidden so they cannot switch
            // it off.
            if (App.UserLevel >= (int)UserType.PowerUser)
            {
                _showAll = true;
                xCheckBoxShowAll.Visible = false;
            }

            ToolbarIcon = Res.GetIcon("Childs.Config.ico");

            // Each Tag holds the zero-based deficiency index that xProgressBarDeficiency_Click
            // passes to PopupDeficiency; for example, the second bar carries 1.
            xProgressBarDeficiency1.Tag = 0;
            xProgressBarDeficiency2.Tag = 1;
            xProgressBarDeficiency3.Tag = 2;
            xProgressBarDeficiency4.Tag = 3;
            xProgressBarDeficiency5.Tag = 4;

            xButtonSaveAll.Image = Res.GetImage("Buttons.Save.ico");
            xButtonConfigSave.Image = Res.GetImage("Buttons.Save.ico");
            xButtonConfigDelete.Image = Res.GetImage("Buttons.Cancel.ico");

            Pelbenor.Layout.RegisterWindow(this);

            // Neither handler runs here, so the grids and deficiency rows stay empty until an
            // event fires or the checkbox is toggled.
            ConfigBase.Changed += ConfigBase_ConfigChanged;
            Profile.Changed += Profile_Changed;
        }

        void Profile_Changed()
        {
            // Once the handle exists, the grid update is posted to the UI thread with BeginInvoke.
            // Before that, BeginInvoke would throw, so the grid is assigned directly.
            if (IsHandleCreated)
                BeginInvoke(new Action(() =>
                {
                    xPropertyGridProfile.SelectedObject = new ConfigWrapper(Profile.Instance);
                }));
            else
                xPropertyGridProfile.SelectedObject = new ConfigWrapper(Profile.Instance);
        }


        void ConfigBase_ConfigChanged()
        {
            // Config is read again from Devices.Current on every call rather than cached, so a
            // device switch is picked up on the next event.
            xLabelConfigName.Text = Devices.Current.GetConfig().Name;
            xLabelConfigName.Tooltip = Devices.Current.GetConfig().Description;

            if (IsHandleCreated)
                BeginInvoke(new Action(() =>
                {
                    xPropertyGridConfig.SelectedObject = new ConfigWrapper(Devices.Current.GetConfig());
                }));
            else
                xPropertyGridConfig.SelectedObject = new ConfigWrapper(Devices.Current.GetConfig());


            // Indices 0 to 4 map to rows 1 to 5, the same values stored in the bar Tags.
            xLabelDeficiency1.Text = Deficiency.GetName(0);
            xLabelDeficiency2.Text = Deficiency.GetName(1);
            xLabelDeficiency3.Text = Deficiency.GetName(2);
            xLabelDeficiency4.Text = Deficiency.GetName(3);
            xLabelDeficiency5.Text = Deficiency.GetName(4);

            xLabelDeficiency1.Tooltip = xProgressBarDeficiency1.Tooltip = Deficiency.GetDescription(0);
            xLabelDeficiency2.Tooltip = xProgressBarDeficiency2.Tooltip = Deficiency.GetDescription(1);
            xLabelDeficiency3.Tooltip = xProgressBarDeficiency3.Tooltip = Deficiency.GetDescription(2);
            xLabelDeficiency4.Tooltip = xProgressBarDeficiency4.Tooltip = Deficiency.GetDescription(3);
            xLabelDeficiency5.Tooltip = xProgressBarDeficiency5.Tooltip = Deficiency.GetDescription(4);

            xProgressBarDeficiency1.Value = Deficiency.GetValue(0);
            xProgressBarDeficiency2.Value = Deficiency.GetValue(1);
            xProgressBarDeficiency3.Value = Deficiency.GetValue(2);
            xProgressBarDeficiency4.Value = Deficiency.GetValue(3);
            xProgressBarDeficiency5.Value = Deficiency.GetValue(4);

            xProgressBarDeficiency1.Maximum = Deficiency.GetMaximum(0);
            xProgressBarDeficiency2.Maximum = Deficiency.GetMaximum(1);
            xProgressBarDeficiency3.Maximum = Deficiency.GetMaximum(2);
            xProgressBarDeficiency4.Maximum = Deficiency.GetMaximum(3);
            xProgressBarDeficiency5.Maximum = Deficiency.GetMaximum(4);
        }

        /// <summary>
        /// A new ConfigWrapper is built by each handler after the flag changes, so the grids
        /// reflect the new setting.
        /// </summary>
        private void xCheckBoxShowAll_CheckedChanged(object sender, EventArgs e)
        {
            Animate.Fancy(sender, xTableLayoutPanel);
            _showAll = xCheckBoxShowAll.Checked;
            ConfigBase_ConfigChanged();
            Profile_Changed();
        }

        private void xProgressBarDeficiency_Click(object sender, EventArgs e)
        {
            // The sender is the clicked bar, and its Tag supplies the deficiency index.
            var s = sender as System.Windows.Forms.Control;
            var popup = new PopupDeficiency((int)s.Tag);
            // A y offset equal to the control's height places the popup directly below the bar.
            popup.Show(s, 0, s.Height);
        }

        private void xButtonSaveAll_Click(object sender, EventArgs e)
        {
            Animate.Fancy(sender, xTableLayoutPanel);
            // Steps run in this order: deinit the current device, save the profile, then run
            // ConfigBase.CheckAndSave with a null argument.
            Devices.Current.Deinit();
            Profile.Instance.Save();
            ConfigBase.CheckAndSave(null);
        }

        private void xButtonConfigSave_Click(object sender, EventArgs e)
        {
            Animate.Fancy(sender, xTableLayoutPanelConfig);
            // Save and Delete open the same popup type, differing only in the mode and the button
            // they hang below.
            var popup = new PopupApplication(PopupApplication.Mode.Save);
            popup.Show(xButtonConfigSave, 0, xButtonConfigSave.Height);
        }

        private void xButtonConfigDelete_Click(object sender, EventArgs e)
        {
            Animate.Fancy(sender, xTableLayoutPanelConfig);
            var popup = new PopupApplication(PopupApplication.Mode.Delete);
            popup.Show(xButtonConfigDelete, 0, xButtonConfigDelete.Height);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Because both events are static, they would otherwise keep this disposed form
            // reachable and keep calling handlers that touch disposed controls.
            if (disposing)
            {
                ConfigBase.Changed -= ConfigBase_ConfigChanged;
                Profile.Changed -= Profile_Changed;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
            this.xCheckBoxShowAll = new Pelbenor.XCheckBox();
            this.xTabControl = new Pelbenor.XTabControl();
            this.tabPageConfig = new System.Windows.Forms.TabPage();
            this.xTableLayoutPanelConfig = new Pelbenor.XTableLayoutPanel();
            this.xPropertyGridConfig = new Pelbenor.XPropertyGrid();
            this.xButtonConfigSave = new Pelbenor.XButton();
            this.xButtonConfigDelete = new Pelbenor.XButton();
            this.xLabelConfigName = new Pelbenor.XLabel();
            this.tabPageProfile = new System.Windows.Forms.TabPage();
            this.xPropertyGridProfile = new Pelbenor.XPropertyGrid();
            this.tabPageDeficiency = new System.Windows.Forms.TabPage();
            this.xTableLayoutPanelDeficiency = new Pelbenor.XTableLayoutPanel();
            this.xLabelDeficiency1 = new Pelbenor.XLabel();
            this.xLabelDeficiency2 = new Pelbenor.XLabel();
            this.xLabelDeficiency3 = new Pelbenor.XLabel();
            this.xLabelDeficiency4 = new Pelbenor.XLabel();
            this.xLabelDeficiency5 = new Pelbenor.XLabel();
            this.xProgressBarDeficiency1 = new Pelbenor.XProgressBar();
            this.xProgressBarDeficiency2 = new Pelbenor.XProgressBar();
            this.xProgressBarDeficiency3 = new Pelbenor.XProgressBar();
            this.xProgressBarDeficiency4 = new Pelbenor.XProgressBar();
            this.xProgressBarDeficiency5 = new Pelbenor.XProgressBar();
            this.xButtonSaveAll = new Pelbenor.XButton();
            this.xTableLayoutPanel.SuspendLayout();
            this.xTabControl.SuspendLayout();
            this.tabPageConfig.SuspendLayout();
            this.xTableLayoutPanelConfig.SuspendLayout();
            this.tabPageProfile.SuspendLayout();
            this.tabPageDeficiency.SuspendLayout();
            this.xTableLayoutPanelDeficiency.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency5)).BeginInit();
            this.SuspendLayout();
            // 
            // xTableLayoutPanel
            // 
            this.xTableLayoutPanel.ColumnCount = 2;
            this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.xTableLayoutPanel.Controls.Add(this.xCheckBoxShowAll, 1, 1);
            this.xTableLayoutPanel.Controls.Add(this.xTabControl, 0, 0);
            this.xTableLayoutPanel.Controls.Add(this.xButtonSaveAll, 0, 1);
            this.xTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.xTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.xTableLayoutPanel.Name = "xTableLayoutPanel";
            this.xTableLayoutPanel.RowCount = 2;
            this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanel.Size = new System.Drawing.Size(504, 551);
            this.xTableLayoutPanel.TabIndex = 1;
            // 
            // xCheckBoxShowAll
            // 
            this.xCheckBoxShowAll.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.xCheckBoxShowAll.AutoSize = true;
            this.xCheckBoxShowAll.Location = new System.Drawing.Point(81, 529);
            this.xCheckBoxShowAll.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.xCheckBoxShowAll.Name = "xCheckBoxShowAll";
            this.xCheckBoxShowAll.Size = new System.Drawing.Size(66, 17);
            this.xCheckBoxShowAll.TabIndex = 2;
            this.xCheckBoxShowAll.Text = "Show all";
            this.xCheckBoxShowAll.Tooltip = "Show all settings, including those for an admin only (as readonly for an operator" +
    ")";
            this.xCheckBoxShowAll.UseVisualStyleBackColor = true;
            this.xCheckBoxShowAll.CheckedChanged += new System.EventHandler(this.xCheckBoxShowAll_CheckedChanged);
            // 
            // xTabControl
            // 
            this.xTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xTableLayoutPanel.SetColumnSpan(this.xTabControl, 2);
            this.xTabControl.Controls.Add(this.tabPageConfig);
            this.xTabControl.Controls.Add(this.tabPageProfile);
            this.xTabControl.Controls.Add(this.tabPageDeficiency);
            this.xTabControl.Location = new System.Drawing.Point(3, 3);
            this.xTabControl.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.xTabControl.Name = "xTabControl";
            this.xTabControl.SelectedIndex = 0;
            this.xTabControl.Size = new System.Drawing.Size(498, 522);
            this.xTabControl.TabIndex = 0;
            // 
            // tabPageConfig
            // 
            this.tabPageConfig.BackColor = System.Drawing.Color.Transparent;
            this.tabPageConfig.Controls.Add(this.xTableLayoutPanelConfig);
            this.tabPageConfig.Location = new System.Drawing.Point(4, 22);
            this.tabPageConfig.Name = "tabPageConfig";
            this.tabPageConfig.Size = new System.Drawing.Size(490, 496);
            this.tabPageConfig.TabIndex = 0;
            this.tabPageConfig.Text = "Configuration";
            // 
            // xTableLayoutPanelConfig
            // 
            this.xTableLayoutPanelConfig.ColumnCount = 3;
            this.xTableLayoutPanelConfig.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.xTableLayoutPanelConfig.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.xTableLayoutPanelConfig.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.xTableLayoutPanelConfig.Controls.Add(this.xPropertyGridConfig, 0, 1);
            this.xTableLayoutPanelConfig.Controls.Add(this.xButtonConfigSave, 0, 2);
            this.xTableLayoutPanelConfig.Controls.Add(this.xButtonConfigDelete, 1, 2);
            this.xTableLayoutPanelConfig.Controls.Add(this.xLabelConfigName, 0, 0);
            this.xTableLayoutPanelConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xTableLayoutPanelConfig.Location = new System.Drawing.Point(0, 0);
            this.xTableLayoutPanelConfig.Name = "xTableLayoutPanelConfig";
            this.xTableLayoutPanelConfig.RowCount = 3;
            this.xTableLayoutPanelConfig.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanelConfig.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.xTableLayoutPanelConfig.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanelConfig.Size = new System.Drawing.Size(490, 496);
            this.xTableLayoutPanelConfig.TabIndex = 1;
            // 
            // xPropertyGridConfig
            // 
            this.xTableLayoutPanelConfig.SetColumnSpan(this.xPropertyGridConfig, 3);
            this.xPropertyGridConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xPropertyGridConfig.Location = new System.Drawing.Point(0, 14);
            this.xPropertyGridConfig.Margin = new System.Windows.Forms.Padding(0);
            this.xPropertyGridConfig.Name = "xPropertyGridConfig";
            this.xPropertyGridConfig.Size = new System.Drawing.Size(490, 456);
            this.xPropertyGridConfig.TabIndex = 0;
            // 
            // xButtonConfigSave
            // 
            this.xButtonConfigSave.Location = new System.Drawing.Point(0, 473);
            this.xButtonConfigSave.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.xButtonConfigSave.Name = "xButtonConfigSave";
            this.xButtonConfigSave.Size = new System.Drawing.Size(75, 23);
            this.xButtonConfigSave.TabIndex = 1;
            this.xButtonConfigSave.Text = "Save";
            this.xButtonConfigSave.Tooltip = "Save application";
            this.xButtonConfigSave.UseVisualStyleBackColor = true;
            this.xButtonConfigSave.Click += new System.EventHandler(this.xButtonConfigSave_Click);
            // 
            // xButtonConfigDelete
            // 
            this.xButtonConfigDelete.Location = new System.Drawing.Point(78, 473);
            this.xButtonConfigDelete.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
            this.xButtonConfigDelete.Name = "xButtonConfigDelete";
            this.xButtonConfigDelete.Size = new System.Drawing.Size(75, 23);
            this.xButtonConfigDelete.TabIndex = 2;
            this.xButtonConfigDelete.Text = "Delete";
            this.xButtonConfigDelete.Tooltip = "Delete application";
            this.xButtonConfigDelete.UseVisualStyleBackColor = true;
            this.xButtonConfigDelete.Click += new System.EventHandler(this.xButtonConfigDelete_Click);
            // 
            // xLabelConfigName
            // 
            this.xTableLayoutPanelConfig.SetColumnSpan(this.xLabelConfigName, 3);
            this.xLabelConfigName.Location = new System.Drawing.Point(3, 0);
            this.xLabelConfigName.Name = "xLabelConfigName";
            this.xLabelConfigName.Size = new System.Drawing.Size(10, 14);
            this.xLabelConfigName.TabIndex = 3;
            this.xLabelConfigName.Text = "#";
            // 
            // tabPageProfile
            // 
            this.tabPageProfile.BackColor = System.Drawing.Color.Transparent;
            this.tabPageProfile.Controls.Add(this.xPropertyGridProfile);
            this.tabPageProfile.Location = new System.Drawing.Point(4, 22);
            this.tabPageProfile.Name = "tabPageProfile";
            this.tabPageProfile.Size = new System.Drawing.Size(490, 496);
            this.tabPageProfile.TabIndex = 1;
            this.tabPageProfile.Text = "Profile";
            // 
            // xPropertyGridProfile
            // 
            this.xPropertyGridProfile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xPropertyGridProfile.Location = new System.Drawing.Point(0, 0);
            this.xPropertyGridProfile.Name = "xPropertyGridProfile";
            this.xPropertyGridProfile.Size = new System.Drawing.Size(490, 496);
            this.xPropertyGridProfile.TabIndex = 0;
            // 
            // tabPageDeficiency
            // 
            this.tabPageDeficiency.BackColor = System.Drawing.Color.Transparent;
            this.tabPageDeficiency.Controls.Add(this.xTableLayoutPanelDeficiency);
            this.tabPageDeficiency.Location = new System.Drawing.Point(4, 22);
            this.tabPageDeficiency.Name = "tabPageDeficiency";
            this.tabPageDeficiency.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDeficiency.Size = new System.Drawing.Size(490, 496);
            this.tabPageDeficiency.TabIndex = 2;
            this.tabPageDeficiency.Text = "Deficiency";
            // 
            // xTableLayoutPanelDeficiency
            // 
            this.xTableLayoutPanelDeficiency.ColumnCount = 2;
            this.xTableLayoutPanelDeficiency.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.xTableLayoutPanelDeficiency.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.xTableLayoutPanelDeficiency.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xLabelDeficiency1, 0, 0);
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xLabelDeficiency2, 0, 1);
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xLabelDeficiency3, 0, 2);
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xLabelDeficiency4, 0, 3);
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xLabelDeficiency5, 0, 4);
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xProgressBarDeficiency1, 1, 0);
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xProgressBarDeficiency2, 1, 1);
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xProgressBarDeficiency3, 1, 2);
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xProgressBarDeficiency4, 1, 3);
            this.xTableLayoutPanelDeficiency.Controls.Add(this.xProgressBarDeficiency5, 1, 4);
            this.xTableLayoutPanelDeficiency.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xTableLayoutPanelDeficiency.Location = new System.Drawing.Point(3, 3);
            this.xTableLayoutPanelDeficiency.Name = "xTableLayoutPanelDeficiency";
            this.xTableLayoutPanelDeficiency.RowCount = 6;
            this.xTableLayoutPanelDeficiency.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanelDeficiency.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanelDeficiency.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanelDeficiency.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanelDeficiency.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.xTableLayoutPanelDeficiency.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.xTableLayoutPanelDeficiency.Size = new System.Drawing.Size(484, 490);
            this.xTableLayoutPanelDeficiency.TabIndex = 0;
            // 
            // xLabelDeficiency1
            // 
            this.xLabelDeficiency1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.xLabelDeficiency1.Location = new System.Drawing.Point(0, 6);
            this.xLabelDeficiency1.Margin = new System.Windows.Forms.Padding(0);
            this.xLabelDeficiency1.Name = "xLabelDeficiency1";
            this.xLabelDeficiency1.Size = new System.Drawing.Size(10, 14);
            this.xLabelDeficiency1.TabIndex = 1;
            this.xLabelDeficiency1.Text = "#";
            // 
            // xLabelDeficiency2
            // 
            this.xLabelDeficiency2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.xLabelDeficiency2.Location = new System.Drawing.Point(0, 32);
            this.xLabelDeficiency2.Margin = new System.Windows.Forms.Padding(0);
            this.xLabelDeficiency2.Name = "xLabelDeficiency2";
            this.xLabelDeficiency2.Size = new System.Drawing.Size(10, 14);
            this.xLabelDeficiency2.TabIndex = 1;
            this.xLabelDeficiency2.Text = "#";
            // 
            // xLabelDeficiency3
            // 
            this.xLabelDeficiency3.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.xLabelDeficiency3.Location = new System.Drawing.Point(0, 58);
            this.xLabelDeficiency3.Margin = new System.Windows.Forms.Padding(0);
            this.xLabelDeficiency3.Name = "xLabelDeficiency3";
            this.xLabelDeficiency3.Size = new System.Drawing.Size(10, 14);
            this.xLabelDeficiency3.TabIndex = 1;
            this.xLabelDeficiency3.Text = "#";
            // 
            // xLabelDeficiency4
            // 
            this.xLabelDeficiency4.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.xLabelDeficiency4.Location = new System.Drawing.Point(0, 84);
            this.xLabelDeficiency4.Margin = new System.Windows.Forms.Padding(0);
            this.xLabelDeficiency4.Name = "xLabelDeficiency4";
            this.xLabelDeficiency4.Size = new System.Drawing.Size(10, 14);
            this.xLabelDeficiency4.TabIndex = 1;
            this.xLabelDeficiency4.Text = "#";
            // 
            // xLabelDeficiency5
            // 
            this.xLabelDeficiency5.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.xLabelDeficiency5.Location = new System.Drawing.Point(0, 110);
            this.xLabelDeficiency5.Margin = new System.Windows.Forms.Padding(0);
            this.xLabelDeficiency5.Name = "xLabelDeficiency5";
            this.xLabelDeficiency5.Size = new System.Drawing.Size(10, 14);
            this.xLabelDeficiency5.TabIndex = 1;
            this.xLabelDeficiency5.Text = "#";
            // 
            // xProgressBarDeficiency1
            // 
            this.xProgressBarDeficiency1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.xProgressBarDeficiency1.Location = new System.Drawing.Point(13, 3);
            this.xProgressBarDeficiency1.Name = "xProgressBarDeficiency1";
            this.xProgressBarDeficiency1.Size = new System.Drawing.Size(468, 20);
            this.xProgressBarDeficiency1.TabIndex = 4;
            this.xProgressBarDeficiency1.TabStop = false;
            this.xProgressBarDeficiency1.Click += new System.EventHandler(this.xProgressBarDeficiency_Click);
            // 
            // xProgressBarDeficiency2
            // 
            this.xProgressBarDeficiency2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.xProgressBarDeficiency2.Location = new System.Drawing.Point(13, 29);
            this.xProgressBarDeficiency2.Name = "xProgressBarDeficiency2";
            this.xProgressBarDeficiency2.Size = new System.Drawing.Size(468, 20);
            this.xProgressBarDeficiency2.TabIndex = 4;
            this.xProgressBarDeficiency2.TabStop = false;
            this.xProgressBarDeficiency2.Click += new System.EventHandler(this.xProgressBarDeficiency_Click);
            // 
            // xProgressBarDeficiency3
            // 
            this.xProgressBarDeficiency3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.xProgressBarDeficiency3.Location = new System.Drawing.Point(13, 55);
            this.xProgressBarDeficiency3.Name = "xProgressBarDeficiency3";
            this.xProgressBarDeficiency3.Size = new System.Drawing.Size(468, 20);
            this.xProgressBarDeficiency3.TabIndex = 4;
            this.xProgressBarDeficiency3.TabStop = false;
            this.xProgressBarDeficiency3.Click += new System.EventHandler(this.xProgressBarDeficiency_Click);
            // 
            // xProgressBarDeficiency4
            // 
            this.xProgressBarDeficiency4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.xProgressBarDeficiency4.Location = new System.Drawing.Point(13, 81);
            this.xProgressBarDeficiency4.Name = "xProgressBarDeficiency4";
            this.xProgressBarDeficiency4.Size = new System.Drawing.Size(468, 20);
            this.xProgressBarDeficiency4.TabIndex = 4;
            this.xProgressBarDeficiency4.TabStop = false;
            this.xProgressBarDeficiency4.Click += new System.EventHandler(this.xProgressBarDeficiency_Click);
            // 
            // xProgressBarDeficiency5
            // 
            this.xProgressBarDeficiency5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.xProgressBarDeficiency5.Location = new System.Drawing.Point(13, 107);
            this.xProgressBarDeficiency5.Name = "xProgressBarDeficiency5";
            this.xProgressBarDeficiency5.Size = new System.Drawing.Size(468, 20);
            this.xProgressBarDeficiency5.TabIndex = 4;
            this.xProgressBarDeficiency5.TabStop = false;
            this.xProgressBarDeficiency5.Click += new System.EventHandler(this.xProgressBarDeficiency_Click);
            // 
            // xButtonSaveAll
            // 
            this.xButtonSaveAll.Location = new System.Drawing.Point(3, 525);
            this.xButtonSaveAll.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.xButtonSaveAll.Name = "xButtonSaveAll";
            this.xButtonSaveAll.Size = new System.Drawing.Size(75, 23);
            this.xButtonSaveAll.TabIndex = 1;
            this.xButtonSaveAll.Text = "Save all";
            this.xButtonSaveAll.Tooltip = "Save configuration and profile changes now";
            this.xButtonSaveAll.UseVisualStyleBackColor = true;
            this.xButtonSaveAll.Click += new System.EventHandler(this.xButtonSaveAll_Click);
            // 
            // ChildConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(504, 551);
            this.Controls.Add(this.xTableLayoutPanel);
            this.Name = "ChildConfig";
            this.Text = "Configuration";
            this.xTableLayoutPanel.ResumeLayout(false);
            this.xTableLayoutPanel.PerformLayout();
            this.xTabControl.ResumeLayout(false);
            this.tabPageConfig.ResumeLayout(false);
            this.xTableLayoutPanelConfig.ResumeLayout(false);
            this.xTableLayoutPanelConfig.PerformLayout();
            this.tabPageProfile.ResumeLayout(false);
            this.tabPageDeficiency.ResumeLayout(false);
            this.xTableLayoutPanelDeficiency.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xProgressBarDeficiency5)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
