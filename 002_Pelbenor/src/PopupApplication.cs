/*
 * Lists the saved applications and, depending on the Mode given to the constructor, lets the user
 * select one, save the current device configuration under a name, or delete saved files. Fill
 * rebuilds the list from ConfigBase and marks the current configuration. The select, save and
 * delete handlers check the selection and the Shift key, report problems through PopupError, then
 * act through ConfigBase and refill the list. A ConfigBase.Changed handler hides the popup; it is
 * attached on open and removed on close and on dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Pelbenor
{
	public class PopupApplication : XPopup
	{
		public enum Mode
		{
			Select,
			Save,
			Delete,
		}

		/// <summary>
		/// While false, ConfigBase_Changed leaves the popup open. xButtonSave_Click clears it only
		/// around its own ConfigBase.OnChanged call, so a save does not hide the popup.
		/// </summary>
		bool _close = true;
		Mode _mode = Mode.Select;

		private XTableLayoutPanel xTableLayoutPanel;
		private XListView xListView;
		private XLabel xLabelName;
		private XLabel xLabelDescription;
		private XTextBox xTextBoxName;
		private XTextBox xTextBoxDescription;
		private XTableLayoutPanel xTableLayoutPanelButtons;
		private XButton xButtonSave;
		private XButton xButtonDelete;
		private XButton xButtonSelect;
		private ColumnHeader columnHeaderName;
		private ColumnHeader columnHeaderDescription;
		private ImageList imageList;
		private ColumnHeader columnHeaderBlank;

		private IContainer components = null;

		public PopupApplication(Mode mode = Mode.Select)
		{
			InitializeComponent();

			// For language support
			Lng.ParentAdd(this, components);
			// Without App.IsLng the constructor stops here, with no stored size, Changed handler,
			// icon or mode setup, so all three buttons stay hidden.
			if (!App.IsLng)
				return;

			// Set size
			if (Profile.Instance.PopupApplicationW != 0)
				Size = new Size
				(
					Profile.Instance.PopupApplicationW,
					Profile.Instance.PopupApplicationH
				);

			// Event
			ConfigBase.Changed += new Action(ConfigBase_Changed);

			// Add icon
			xListView.SmallImageList.Images.Add(Res.GetIcon("Buttons.Document.ico"));

			// Configure
			_mode = mode;
			// Each mode shows only its own button. Save also shows the name and description
			// fields, and only Delete allows several items to be selected.
			switch (mode)
			{
				case Mode.Select:
					xButtonSelect.Image = Res.GetImage("Buttons.Ok.ico");
					xButtonSelect.Visible = true;
					break;
				case Mode.Save:
					xButtonSave.Image = Res.GetImage("Buttons.Save.ico");
					xButtonSave.Visible = xLabelName.Visible = xLabelDescription.Visible = xTextBoxName.Visible = xTextBoxDescription.Visible = true;
					break;
				case Mode.Delete:
					xButtonDelete.Image = Res.GetImage("Buttons.Cancel.ico");
					xButtonDelete.Visible = true;
					xListView.MultiSelect = true;
					break;
			}
		}

		/// <summary>
		/// Rebuilds the list from ConfigBase.Enumerate(true). The item whose name equals the
		/// current device configuration's name is selected, made bold and given image index 0, the
		/// icon added in the constructor; ReturnApplication uses that index to recognise it.
		/// </summary>
		void Fill()
		{
			string name = Devices.Current.GetConfig().Name;

			xListView.BeginUpdate();
			xListView.Items.Clear();
			xListView.Sorting = SortOrder.Ascending;
			foreach (string item in ConfigBase.Enumerate(true))
			{
				ListViewItem listViewItem = xListView.Items.Add(item);
				listViewItem.SubItems.Add(ConfigBase.GetDescription(item));
				if (name == item)
				{
					listViewItem.Selected = true;
					listViewItem.Font = new Font(listViewItem.Font, FontStyle.Bold);
					listViewItem.ImageIndex = 0;
				}
			}
			// Brings the current configuration into view and focuses it, so Return acts on it at
			// once.
			if (xListView.SelectedItems.Count > 0)
			{
				xListView.SelectedItems[0].EnsureVisible();
				xListView.SelectedItems[0].Focused = true;
			}
			xListView.EndUpdate();
			xListView.SizeContent();
		}

		/// <summary>
		/// Runs only in Select mode, from a double click, Return or the Select button. It refuses
		/// an empty selection, and it refuses the current configuration unless Shift alone is held,
		/// since Shift plus Ctrl is not equal to Keys.Shift. Otherwise it selects the named
		/// configuration and hides.
		/// </summary>
		void ReturnApplication()
		{
			// Select
			if (_mode != Mode.Select)
				return;

			// No select
			if (xListView.SelectedItems.Count == 0)
			{
				Stay = true;
				PopupError.Show(Msg.Popup.Application.NoSelect, xButtonSelect, 0, xButtonSelect.Height).Closed +=
					new EventHandler(PopupChildClosedDefaultEvent);
				Stay = false;
				return;
			}
			// Default file
			if (xListView.SelectedItems[0].ImageIndex == 0 && ModifierKeys != Keys.Shift)
			{
				Stay = true;
				PopupError.Show(Msg.Popup.Application.Select, xButtonSelect, 0, xButtonSelect.Height).Closed +=
					new EventHandler(PopupChildClosedDefaultEvent);
				Stay = false;
				return;
			}

			// Select
			ConfigBase.Select(xListView.SelectedItems[0].Text);

			// Close
			Hide();
		}

		#region Events

		/// <summary>
		/// Application changed
		/// </summary>
		void ConfigBase_Changed()
		{
			if (_close)
				Hide();
		}

		/// <summary>
		/// Opened
		/// </summary>
		void PopupApplication_Opened(object sender, EventArgs e)
		{
			// Removing before adding keeps exactly one subscription, whether or not the
			// constructor or an earlier open already attached it.
			if (App.IsLng)
			{
				ConfigBase.Changed -= new Action(ConfigBase_Changed);
				ConfigBase.Changed += new Action(ConfigBase_Changed);
			}
			Fill();
		}

		/// <summary>
		/// Save size
		/// </summary>
		void PopupApplication_SizeChanged(object sender, EventArgs e)
		{
			Profile.Instance.PopupApplicationW = Width;
			Profile.Instance.PopupApplicationH = Height;
		}

		/// <summary>
		/// Double click
		/// </summary>
		void xListView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ReturnApplication();
		}

		/// <summary>
		/// Key down
		/// </summary>
		void xListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
				ReturnApplication();
		}

		/// <summary>
		/// Resize content
		/// </summary>
		void PopupApplication_MouseUp(object sender, MouseEventArgs e)
		{
			xListView.SizeContent();
		}

		/// <summary>
		/// Delete application
		/// </summary>
		void xButtonDelete_Click(object sender, EventArgs e)
		{
			// Deletion needs a selection and Shift alone held. The file of every selected item is
			// then deleted, the configurations are enumerated again, and Fill rebuilds the list.
			Animate.Fancy(sender, xTableLayoutPanelButtons);

			// No selected
			if (xListView.SelectedItems.Count == 0)
			{
				Stay = true;
				PopupError.Show(Msg.Popup.Application.NoSelect, xButtonDelete, 0, xButtonDelete.Height).Closed +=
					new EventHandler(PopupChildClosedDefaultEvent);
				Stay = false;
				return;
			}

			// No delete
			if (ModifierKeys != Keys.Shift)
			{
				Stay = true;
				PopupError.Show(Msg.Popup.Application.Delete, xButtonDelete, 0, xButtonDelete.Height).Closed +=
					new EventHandler(PopupChildClosedDefaultEvent);
				Stay = false;
				return;
			}

			// Delete all
			foreach (ListViewItem item in xListView.SelectedItems)
				File.Delete(ConfigBase.GetFile(item.Text));

			// Fill
			ConfigBase.Enumerate(false);
			Fill();
		}

		/// <summary>
		/// Select changed
		/// </summary>
		void xListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (xListView.SelectedItems.Count == 0)
				xTextBoxName.Text = xTextBoxDescription.Text = "";

			else
			{
				// Copies the selection into the name and description boxes, so in Save mode
				// picking an item prepares an overwrite of it.
				xTextBoxName.Text = xListView.SelectedItems[0].Text;
				xTextBoxDescription.Text = ConfigBase.GetDescription(xListView.SelectedItems[0].Text);
			}
		}

		/// <summary>
		/// Click save
		/// </summary>
		void xButtonSave_Click(object sender, EventArgs e)
		{
			// The target starts as a new file name and becomes the existing item's file only when
			// the typed name equals a listed name and Shift alone is held. For example, typing a
			// listed name without Shift shows the Add error and saves nothing.
			Animate.Fancy(sender, xTableLayoutPanelButtons);

			// New file name
			string file = ConfigBase.GetNewFileName();

			// Empty text
			if (xTextBoxName.Text == "")
			{
				Stay = true;
				PopupError.Show(Msg.Popup.Application.Empty, xButtonSave, 0, xButtonSave.Height).Closed +=
					new EventHandler(PopupChildClosedDefaultEvent);
				Stay = false;
				return;
			}

			// File exists
			foreach (ListViewItem item in xListView.Items)
				if (item.Text == xTextBoxName.Text)
					if (ModifierKeys != Keys.Shift)
					{
						// Message box
						Stay = true;
						PopupError.Show(Msg.Popup.Application.Add, xButtonSave, 0, xButtonSave.Height).Closed +=
							new EventHandler(PopupChildClosedDefaultEvent);
						Stay = false;
						return;
					}
					else
						// Save
						file = ConfigBase.GetFile(xTextBoxName.Text);

			// Check and save
			ConfigBase.CheckAndSave(xTextBoxName.Text);

			// Save
			ConfigBase cb = Devices.Current.GetConfig();
			// The current device configuration is renamed before serializing, so Fill's comparison
			// against GetConfig().Name uses the new name.
			cb.Name = xTextBoxName.Text;
			cb.Description = xTextBoxDescription.Text;
			cb.Serialize(file);

			// Fill
			ConfigBase.Enumerate(false);
			_close = false;
			ConfigBase.OnChanged();
			_close = true;
			Fill();
		}

		/// <summary>
		/// Click select
		/// </summary>
		void xButtonSelect_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			ReturnApplication();
		}

		/// <summary>
		/// Closed
		/// </summary>
		void PopupApplication_Closed(object sender, EventArgs e)
		{
			Lng.ParentDelete(this);
			ConfigBase.Changed -= new Action(ConfigBase_Changed);
		}

		#endregion

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				ConfigBase.Changed -= new Action(ConfigBase_Changed);
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The buttons and the name and description controls all start hidden, and the constructor
		/// shows those the mode needs.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			this.imageList = new ImageList(this.components);
			this.xTableLayoutPanel = new XTableLayoutPanel();
			this.xTextBoxName = new XTextBox();
			this.xTableLayoutPanelButtons = new XTableLayoutPanel();
			this.xButtonDelete = new XButton();
			this.xButtonSave = new XButton();
			this.xButtonSelect = new XButton();
			this.xLabelName = new XLabel();
			this.xListView = new XListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderBlank = new System.Windows.Forms.ColumnHeader();
			this.xLabelDescription = new XLabel();
			this.xTextBoxDescription = new XTextBox();
			this.xTableLayoutPanel.SuspendLayout();
			this.xTableLayoutPanelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(14, 14);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// xTableLayoutPanel
			// 
			this.xTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.xTableLayoutPanel.ColumnCount = 2;
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxName, 1, 1);
			this.xTableLayoutPanel.Controls.Add(this.xTableLayoutPanelButtons, 0, 3);
			this.xTableLayoutPanel.Controls.Add(this.xLabelName, 0, 1);
			this.xTableLayoutPanel.Controls.Add(this.xListView, 0, 0);
			this.xTableLayoutPanel.Controls.Add(this.xLabelDescription, 0, 2);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxDescription, 1, 2);
			this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
			this.xTableLayoutPanel.Name = "xTableLayoutPanel";
			this.xTableLayoutPanel.RowCount = 4;
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.Size = new System.Drawing.Size(349, 233);
			this.xTableLayoutPanel.TabIndex = 0;
			// 
			// xTextBoxName
			// 
			this.xTextBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxName.Location = new System.Drawing.Point(67, 164);
			this.xTextBoxName.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.xTextBoxName.Name = "xTextBoxName";
			this.xTextBoxName.Size = new System.Drawing.Size(282, 20);
			this.xTextBoxName.TabIndex = 1;
			this.xTextBoxName.Visible = false;
			// 
			// xTableLayoutPanelButtons
			// 
			this.xTableLayoutPanelButtons.AutoSize = true;
			this.xTableLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelButtons.ColumnCount = 4;
			this.xTableLayoutPanel.SetColumnSpan(this.xTableLayoutPanelButtons, 2);
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonDelete, 2, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonSave, 1, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonSelect, 0, 0);
			this.xTableLayoutPanelButtons.Location = new System.Drawing.Point(3, 207);
			this.xTableLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.xTableLayoutPanelButtons.Name = "xTableLayoutPanelButtons";
			this.xTableLayoutPanelButtons.RowCount = 1;
			this.xTableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelButtons.Size = new System.Drawing.Size(245, 23);
			this.xTableLayoutPanelButtons.TabIndex = 3;
			// 
			// xButtonDelete
			// 
			this.xButtonDelete.Location = new System.Drawing.Point(150, 0);
			this.xButtonDelete.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonDelete.Name = "xButtonDelete";
			this.xButtonDelete.Size = new System.Drawing.Size(75, 23);
			this.xButtonDelete.TabIndex = 2;
			this.xButtonDelete.Text = "Delete";
			this.xButtonDelete.Tooltip = "Delete selected applications";
			this.xButtonDelete.UseVisualStyleBackColor = true;
			this.xButtonDelete.Visible = false;
			this.xButtonDelete.Click += new System.EventHandler(this.xButtonDelete_Click);
			// 
			// xButtonSave
			// 
			this.xButtonSave.Location = new System.Drawing.Point(75, 0);
			this.xButtonSave.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonSave.Name = "xButtonSave";
			this.xButtonSave.Size = new System.Drawing.Size(75, 23);
			this.xButtonSave.TabIndex = 1;
			this.xButtonSave.Text = "Save";
			this.xButtonSave.Tooltip = "Add application (existing application with same name will be overwritten)";
			this.xButtonSave.UseVisualStyleBackColor = true;
			this.xButtonSave.Visible = false;
			this.xButtonSave.Click += new System.EventHandler(this.xButtonSave_Click);
			// 
			// xButtonSelect
			// 
			this.xButtonSelect.Location = new System.Drawing.Point(0, 0);
			this.xButtonSelect.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonSelect.Name = "xButtonSelect";
			this.xButtonSelect.Size = new System.Drawing.Size(75, 23);
			this.xButtonSelect.TabIndex = 0;
			this.xButtonSelect.Text = "Select";
			this.xButtonSelect.Tooltip = "Select application";
			this.xButtonSelect.UseVisualStyleBackColor = true;
			this.xButtonSelect.Visible = false;
			this.xButtonSelect.Click += new System.EventHandler(this.xButtonSelect_Click);
			// 
			// xLabelName
			// 
			this.xLabelName.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelName.Location = new System.Drawing.Point(16, 167);
			this.xLabelName.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.xLabelName.Name = "xLabelName";
			this.xLabelName.Size = new System.Drawing.Size(34, 14);
			this.xLabelName.TabIndex = 0;
			this.xLabelName.Text = "Name";
			this.xLabelName.Tooltip = "Application name (short)";
			this.xLabelName.Visible = false;
			// 
			// xListView
			// 
			this.xListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderDescription,
            this.columnHeaderBlank});
			this.xTableLayoutPanel.SetColumnSpan(this.xListView, 2);
			this.xListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xListView.Location = new System.Drawing.Point(3, 3);
			this.xListView.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.xListView.Name = "xListView";
			this.xListView.Size = new System.Drawing.Size(346, 158);
			this.xListView.SmallImageList = this.imageList;
			this.xListView.TabIndex = 0;
			this.xListView.UseCompatibleStateImageBehavior = false;
			this.xListView.SelectedIndexChanged += new System.EventHandler(this.xListView_SelectedIndexChanged);
			this.xListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xListView_KeyDown);
			this.xListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.xListView_MouseDoubleClick);
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Tag = "Name";
			this.columnHeaderName.Text = "Name";
			// 
			// columnHeaderDescription
			// 
			this.columnHeaderDescription.Tag = "Description";
			this.columnHeaderDescription.Text = "Description";
			this.columnHeaderDescription.Width = 72;
			// 
			// columnHeaderBlank
			// 
			this.columnHeaderBlank.Tag = "#";
			this.columnHeaderBlank.Text = "";
			// 
			// xLabelDescription
			// 
			this.xLabelDescription.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelDescription.Location = new System.Drawing.Point(3, 187);
			this.xLabelDescription.Name = "xLabelDescription";
			this.xLabelDescription.Size = new System.Drawing.Size(61, 14);
			this.xLabelDescription.TabIndex = 0;
			this.xLabelDescription.Text = "Description";
			this.xLabelDescription.Tooltip = "Application description (long)";
			this.xLabelDescription.Visible = false;
			// 
			// xTextBoxDescription
			// 
			this.xTextBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxDescription.Location = new System.Drawing.Point(67, 184);
			this.xTextBoxDescription.Margin = new System.Windows.Forms.Padding(0);
			this.xTextBoxDescription.Name = "xTextBoxDescription";
			this.xTextBoxDescription.Size = new System.Drawing.Size(282, 20);
			this.xTextBoxDescription.TabIndex = 2;
			this.xTextBoxDescription.Visible = false;
			// 
			// PopupApplication
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.xTableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(260, 150);
			this.Name = "PopupApplication";
			this.Size = new System.Drawing.Size(359, 233);
			this.Opened += new System.EventHandler(this.PopupApplication_Opened);
			this.Closed += new System.EventHandler(this.PopupApplication_Closed);
			this.SizeChanged += new System.EventHandler(this.PopupApplication_SizeChanged);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PopupApplication_MouseUp);
			this.xTableLayoutPanel.ResumeLayout(false);
			this.xTableLayoutPanel.PerformLayout();
			this.xTableLayoutPanelButtons.ResumeLayout(false);
			this.xTableLayoutPanelButtons.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
