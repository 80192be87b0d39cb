/*
 * Shows the analysis ids stored in Profile.Instance.ChildAnalysisId in a popup list, and passes
 * the picked id to ChildAnalysis.SetId before hiding. SelectId rebuilds the list from the profile,
 * applies the Sort option and reselects an id, either the one passed in or the current selection.
 * The checkboxes and the popup size are written straight back to the profile, and the constructor
 * reads them again the next time the popup is built.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Pelbenor
{
    public class PopupAnalysisId : XPopup
    {
        private XTableLayoutPanel xTableLayoutPanel;
        private XTableLayoutPanel xTableLayoutPanelButtons;
        private XButton xButtonClear;
        private XButton xButtonStandards;
        private XListView xListView;
        private ColumnHeader columnHeaderId;
        private ColumnHeader columnHeaderDescription;
        private XTableLayoutPanel xTableLayoutPanelOptions;
        private XCheckBox xCheckBoxAutoAdd;
        private XCheckBox xCheckBoxSort;
        private ImageList imageList;
        private IContainer components = null;
        private ColumnHeader columnHeaderBlank;

        public PopupAnalysisId()
        {
            InitializeComponent();

            // Language
            Lng.ParentAdd(this, components);

            #region Design
            // When this returns early, the saved size, the button images, the list icon and the
            // option states below are all skipped.
            if (!App.IsLng) return; // Signal to allow designer to work
            // Width is the stored value that decides whether any saved size is restored; height is
            // read from a separate profile field that the SizeChanged handler keeps in step.
            if (Profile.Instance.PopupAnalysisdW != 0) Size = new System.Drawing.Size(Profile.Instance.PopupAnalysisdW, Profile.Instance.PopupAnalysisIdH);
            xButtonClear.Image = Res.GetImage("Buttons.Cancel.ico");
            xButtonStandards.Image = Res.GetImage("Buttons.Standard.ico");

            // Images
            xListView.SmallImageList.Images.Add(Res.GetIcon("Buttons.Standard.ico"));

            // Options
            xCheckBoxAutoAdd.Checked = Profile.Instance.PopupAnalysisIdAutoAdd;
            xCheckBoxSort.Checked = Profile.Instance.PopupAnalysisIdSort;
            #endregion
        }

        public void SelectId(string id = null)
        {
            xListView.BeginUpdate();
            
            // With no id passed the current selection is kept, so a refresh from the Sort option
            // keeps whatever the user had picked.
            string preserve = id;
            if (id == null && xListView.SelectedItems.Count > 0) preserve = xListView.SelectedItems[0].Text;
            
            xListView.Items.Clear();

            // Sorting is set before the items are added, so each new item is placed in order as it
            // is inserted.
            if (Profile.Instance.PopupAnalysisIdSort) xListView.Sorting = SortOrder.Ascending;
            else xListView.Sorting = SortOrder.None;
            if (Profile.Instance.ChildAnalysisId != null)
            {
                for (int i = 0; i < Profile.Instance.ChildAnalysisId.Length; i++)
                {
                    ListViewItem item = xListView.Items.Add(Profile.Instance.ChildAnalysisId[i]);
                    // An id is matched by exact text. If preserve is null (no id passed and
                    // nothing selected), no item ends up selected.
                    if (item.Text == preserve) item.Selected = true;
                }
            }

            xListView.SizeContent();
            if (xListView.SelectedItems.Count > 0)
            {
                xListView.SelectedItems[0].EnsureVisible();
                // Focus is moved along with the selection so keyboard navigation starts from the
                // reselected id.
                xListView.SelectedItems[0].Focused = true;
            }
            xListView.EndUpdate();
        }
        private void ReturnId()
        {
            // With nothing selected, Enter or a double-click does nothing and the popup stays
            // open.
            if (xListView.SelectedItems.Count > 0)
            {
                ChildAnalysis.SetId(xListView.SelectedItems[0].Text);
                Hide();
            }
        }

        // Resize
        private void PopupAnalysisId_SizeChanged(object sender, EventArgs e)
        {
            // The size is written on every change, so the profile always holds the latest size for
            // the constructor to restore.
            Profile.Instance.PopupAnalysisdW = Width;
            Profile.Instance.PopupAnalysisIdH = Height;
        }

        // Clear list
        private void xButtonClear_Click(object sender, EventArgs e)
        {
            Animate.Fancy(sender, xTableLayoutPanelButtons);

            // The clear only happens when Shift is the sole modifier held; Shift+Ctrl, for
            // example, shows the message instead.
            if (ModifierKeys != Keys.Shift)
            {
                // Stay is raised only while the message popup is created and hooked, then lowered
                // again.
                Stay = true;
                PopupError error = PopupError.Show(Msg.Popup.AnalysisId.Clear, xButtonClear, 0, xButtonClear.Height);
                error.Closed += PopupChildClosedDefaultEvent;
                Stay = false;
            }

            // Clear
            else
            {
                // Setting the list to null makes the next SelectId add no items, and SetId(null)
                // clears the current id.
                Profile.Instance.ChildAnalysisId = null;
                ChildAnalysis.SetId(null);
                Hide();
            }
        }

        // Standards
        private void xButtonStandards_Click(object sender, EventArgs e)
        {
            Animate.Fancy(sender, xTableLayoutPanelButtons);

            // Show window
            FormStandards formStandards = new FormStandards();
            formStandards.ShowDialog();
        }

        // Control selection
        private void xListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) ReturnId();
        }
        private void xListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ReturnId();
        }

        // Auto-add
        private void xCheckBoxAutoAdd_Click(object sender, EventArgs e)
        {
            Animate.Fancy(sender, xTableLayoutPanelOptions);

            Profile.Instance.PopupAnalysisIdAutoAdd = xCheckBoxAutoAdd.Checked;
        }

        // Sort
        private void xCheckBoxSort_Click(object sender, EventArgs e)
        {
            Animate.Fancy(sender, xTableLayoutPanelOptions);

            Profile.Instance.PopupAnalysisIdSort = xCheckBoxSort.Checked;
            // A call with no argument keeps the current selection while the list is rebuilt under
            // the new sort order.
            SelectId();
        }

        // List resize
        private void PopupAnalysisId_MouseUp(object sender, MouseEventArgs e)
        {
            // The list content is resized again whenever the mouse is released over the popup.
            xListView.SizeContent();
        }
        // Language handling
        private void PopupAnalysisId_Closed(object sender, EventArgs e)
        {
            // This undoes the Lng.ParentAdd registration made in the constructor.
            Lng.ParentDelete(this);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns imageList, so disposing it also releases the list's icons.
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
            components = new System.ComponentModel.Container();
            imageList = new ImageList(components);
            xTableLayoutPanel = new XTableLayoutPanel();
            xTableLayoutPanelButtons = new XTableLayoutPanel();
            xButtonClear = new XButton();
            xButtonStandards = new XButton();
            xListView = new XListView();
            columnHeaderId = new ColumnHeader();
            columnHeaderDescription = new ColumnHeader();
            xTableLayoutPanelOptions = new XTableLayoutPanel();
            xCheckBoxAutoAdd = new XCheckBox();
            xCheckBoxSort = new XCheckBox();
            columnHeaderBlank = new ColumnHeader();
            xTableLayoutPanel.SuspendLayout();
            xTableLayoutPanelButtons.SuspendLayout();
            xTableLayoutPanelOptions.SuspendLayout();
            SuspendLayout();
            // 
            // imageList
            // 
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new System.Drawing.Size(14, 14);
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // xTableLayoutPanel
            // 
            xTableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            xTableLayoutPanel.ColumnCount = 2;
            xTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            xTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            xTableLayoutPanel.Controls.Add(xTableLayoutPanelButtons, 0, 1);
            xTableLayoutPanel.Controls.Add(xListView, 0, 0);
            xTableLayoutPanel.Controls.Add(xTableLayoutPanelOptions, 1, 0);
            xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            xTableLayoutPanel.Margin = new Padding(0, 0, 10, 0);
            xTableLayoutPanel.Name = "xTableLayoutPanel";
            xTableLayoutPanel.RowCount = 2;
            xTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            xTableLayoutPanel.RowStyles.Add(new RowStyle());
            xTableLayoutPanel.Size = new System.Drawing.Size(390, 300);
            xTableLayoutPanel.TabIndex = 0;
            // 
            // xTableLayoutPanelButtons
            // 
            xTableLayoutPanelButtons.AutoSize = true;
            xTableLayoutPanelButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            xTableLayoutPanelButtons.ColumnCount = 3;
            xTableLayoutPanel.SetColumnSpan(xTableLayoutPanelButtons, 2);
            xTableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle());
            xTableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle());
            xTableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            xTableLayoutPanelButtons.Controls.Add(xButtonClear, 0, 0);
            xTableLayoutPanelButtons.Controls.Add(xButtonStandards, 1, 0);
            xTableLayoutPanelButtons.Location = new System.Drawing.Point(3, 274);
            xTableLayoutPanelButtons.Margin = new Padding(3, 3, 0, 3);
            xTableLayoutPanelButtons.Name = "xTableLayoutPanelButtons";
            xTableLayoutPanelButtons.RowCount = 1;
            xTableLayoutPanelButtons.RowStyles.Add(new RowStyle());
            xTableLayoutPanelButtons.Size = new System.Drawing.Size(170, 23);
            xTableLayoutPanelButtons.TabIndex = 1;
            // 
            // xButtonClear
            // 
            xButtonClear.Location = new System.Drawing.Point(0, 0);
            xButtonClear.Margin = new Padding(0);
            xButtonClear.Name = "xButtonClear";
            xButtonClear.Size = new System.Drawing.Size(75, 23);
            xButtonClear.TabIndex = 0;
            xButtonClear.Text = "Clear";
            xButtonClear.Tooltip = "Clear auto-add id list";
            xButtonClear.UseVisualStyleBackColor = true;
            xButtonClear.Click += xButtonClear_Click;
            // 
            // xButtonStandards
            // 
            xButtonStandards.Enabled = false;
            xButtonStandards.Location = new System.Drawing.Point(75, 0);
            xButtonStandards.Margin = new Padding(0);
            xButtonStandards.Name = "xButtonStandards";
            xButtonStandards.Size = new System.Drawing.Size(75, 23);
            xButtonStandards.TabIndex = 1;
            xButtonStandards.Text = "Standards";
            xButtonStandards.Tooltip = "Display window to edit standards";
            xButtonStandards.UseVisualStyleBackColor = true;
            xButtonStandards.Click += xButtonStandards_Click;
            // 
            // xListView
            // 
            xListView.Columns.AddRange(new ColumnHeader[] { columnHeaderId, columnHeaderDescription, columnHeaderBlank });
            xListView.Dock = DockStyle.Fill;
            xListView.Location = new System.Drawing.Point(3, 3);
            xListView.Margin = new Padding(3, 3, 0, 0);
            xListView.Name = "xListView";
            xListView.Size = new System.Drawing.Size(312, 268);
            xListView.SmallImageList = imageList;
            xListView.TabIndex = 0;
            xListView.UseCompatibleStateImageBehavior = false;
            xListView.KeyDown += xListView_KeyDown;
            xListView.MouseDoubleClick += xListView_MouseDoubleClick;
            // 
            // columnHeaderId
            // 
            columnHeaderId.Tag = "Id";
            columnHeaderId.Text = "Id";
            // 
            // columnHeaderDescription
            // 
            columnHeaderDescription.Tag = "Description";
            columnHeaderDescription.Text = "Description";
            columnHeaderDescription.Width = 113;
            // 
            // xTableLayoutPanelOptions
            // 
            xTableLayoutPanelOptions.AutoSize = true;
            xTableLayoutPanelOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            xTableLayoutPanelOptions.ColumnCount = 1;
            xTableLayoutPanelOptions.ColumnStyles.Add(new ColumnStyle());
            xTableLayoutPanelOptions.Controls.Add(xCheckBoxAutoAdd, 0, 1);
            xTableLayoutPanelOptions.Controls.Add(xCheckBoxSort, 0, 0);
            xTableLayoutPanelOptions.Location = new System.Drawing.Point(318, 3);
            xTableLayoutPanelOptions.Name = "xTableLayoutPanelOptions";
            xTableLayoutPanelOptions.RowCount = 3;
            xTableLayoutPanelOptions.RowStyles.Add(new RowStyle());
            xTableLayoutPanelOptions.RowStyles.Add(new RowStyle());
            xTableLayoutPanelOptions.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            xTableLayoutPanelOptions.Size = new System.Drawing.Size(69, 54);
            xTableLayoutPanelOptions.TabIndex = 2;
            // 
            // xCheckBoxAutoAdd
            // 
            xCheckBoxAutoAdd.AutoSize = true;
            xCheckBoxAutoAdd.Location = new System.Drawing.Point(0, 17);
            xCheckBoxAutoAdd.Margin = new Padding(0);
            xCheckBoxAutoAdd.Name = "xCheckBoxAutoAdd";
            xCheckBoxAutoAdd.Size = new System.Drawing.Size(69, 17);
            xCheckBoxAutoAdd.TabIndex = 0;
            xCheckBoxAutoAdd.Text = "Auto-add";
            xCheckBoxAutoAdd.Tooltip = "Add new id automatically to the list when analysis starts";
            xCheckBoxAutoAdd.UseVisualStyleBackColor = true;
            xCheckBoxAutoAdd.Click += xCheckBoxAutoAdd_Click;
            // 
            // xCheckBoxSort
            // 
            xCheckBoxSort.AutoSize = true;
            xCheckBoxSort.Location = new System.Drawing.Point(0, 0);
            xCheckBoxSort.Margin = new Padding(0);
            xCheckBoxSort.Name = "xCheckBoxSort";
            xCheckBoxSort.Size = new System.Drawing.Size(45, 17);
            xCheckBoxSort.TabIndex = 1;
            xCheckBoxSort.Text = "Sort";
            xCheckBoxSort.Tooltip = "Sort items in the list alphabetically";
            xCheckBoxSort.UseVisualStyleBackColor = true;
            xCheckBoxSort.Click += xCheckBoxSort_Click;
            // 
            // columnHeaderBlank
            // 
            columnHeaderBlank.Tag = "#";
            columnHeaderBlank.Text = "";
            // 
            // PopupAnalysisId
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(xTableLayoutPanel);
            MinimumSize = new System.Drawing.Size(200, 200);
            Name = "PopupAnalysisId";
            Size = new System.Drawing.Size(400, 300);
            Closed += PopupAnalysisId_Closed;
            SizeChanged += PopupAnalysisId_SizeChanged;
            MouseUp += PopupAnalysisId_MouseUp;
            xTableLayoutPanel.ResumeLayout(false);
            xTableLayoutPanel.PerformLayout();
            xTableLayoutPanelButtons.ResumeLayout(false);
            xTableLayoutPanelButtons.PerformLayout();
            xTableLayoutPanelOptions.ResumeLayout(false);
            xTableLayoutPanelOptions.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
