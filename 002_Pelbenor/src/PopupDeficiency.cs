/*
 * Edits one deficiency counter. The constructor loads the name, description and loader flag from
 * the profile element at the given index, and shows the device configuration's stored value
 * converted back to a count. EditDeficiency validates the count, writes the profile and the device
 * configuration, raises both change notifications and hides.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
	public class PopupDeficiency : XPopup
	{
		int _index;

		private XTableLayoutPanel xTableLayoutPanel;
		private XLabel xLabelName;
		private XTextBox xTextBoxName;
		private XLabel xLabelValue;
		private XTextBox xTextBoxValue;
		private XButton xButtonOk;
		private XLabel xLabelDescription;
		private XTextBox xTextBoxDescription;
		private XCheckBox xCheckBoxLoader;

		private IContainer components = null;

		public PopupDeficiency(int index = 0)
		{
			InitializeComponent();

			// For language support
			Lng.ParentAdd(this, components);
			// Without App.IsLng the fields stay empty and _index remains 0.
			if (!App.IsLng)
				return;
			_index = index;

			// Fill with data
			xTextBoxName.Text = Profile.Instance.Deficiency.Elements[index].Name;
			xTextBoxDescription.Text = Profile.Instance.Deficiency.Elements[index].Description;
			// The device stores 100 divided by the count. A stored 2 shows 100 / 2 = 50, and a
			// stored 0 gives Infinity and shows 0. A stored 3 shows 33, because the cast truncates
			// 33.3.
			double value = 100d / Devices.Current.GetConfig().Deficiency[index];
			if (double.IsNaN(value) || double.IsInfinity(value))
				value = 0;
			xTextBoxValue.SetDouble((int)value);
			xCheckBoxLoader.Checked = Profile.Instance.Deficiency.Elements[index].Loader;

			// Set size
			if (Profile.Instance.PopupDeficiencyW != 0)
				Size = new Size
				(
					Profile.Instance.PopupDeficiencyW,
					Profile.Instance.PopupDeficiencyH
				);

			// OK
			xButtonOk.Image = Res.GetImage("Buttons.Ok.ico");
		}

		/// <summary>
		/// Change name and value
		/// </summary>
		void EditDeficiency()
		{
			// Bad value
			if (
				!xTextBoxValue.IsDoubleOk ||
				xTextBoxValue.GetDouble < 0 ||
				double.IsNaN(xTextBoxValue.GetDouble) ||
				double.IsInfinity(xTextBoxValue.GetDouble)
			)
			{
				// A negative, non-numeric, NaN or infinite count blinks the label, focuses the box
				// and leaves everything unchanged.
				xLabelValue.Blink(-1);
				xTextBoxValue.Focus();
				return;
			}

			// Save to profile
			Profile.Instance.Deficiency.Elements[_index].Name = xTextBoxName.Text;
			Profile.Instance.Deficiency.Elements[_index].Description = xTextBoxDescription.Text;
			Profile.Instance.Deficiency.Elements[_index].Value = 100d;

			// Save to device
			Devices.Current.GetConfig().Deficiency[_index] = xTextBoxValue.GetDouble == 0 ?
				0d : 100d / xTextBoxValue.GetDouble;

			// Save
			Profile.Instance.Deficiency.Elements[_index].Loader = xCheckBoxLoader.Checked;
			// An entered count of 50 was stored above as 100 / 50 = 2, and a count of 0 as 0,
			// which the constructor shows again as 0. Both change notifications are raised before
			// the popup hides.
			Profile.OnChanged(true);
			ConfigBase.OnChanged();
			Hide();
		}

		private void PopupDeficiency_SizeChanged(object sender, EventArgs e)
		{
			Profile.Instance.PopupDeficiencyW = Width;
			Profile.Instance.PopupDeficiencyH = Height;
		}

		private void xButtonOk_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanel);
			EditDeficiency();
		}

		private void xTextBoxValue_TextChanged(object sender, EventArgs e)
		{
			xLabelValue.Blink(0);
		}

		/// <summary>
		/// Closed
		/// </summary>
		void PopupDeficiency_Closed(object sender, EventArgs e)
		{
			Lng.ParentDelete(this);
		}

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.xTableLayoutPanel = new XTableLayoutPanel();
			this.xCheckBoxLoader = new XCheckBox();
			this.xLabelName = new XLabel();
			this.xTextBoxName = new XTextBox();
			this.xLabelValue = new XLabel();
			this.xTextBoxValue = new XTextBox();
			this.xLabelDescription = new XLabel();
			this.xTextBoxDescription = new XTextBox();
			this.xButtonOk = new XButton();
			this.xTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// xTableLayoutPanel
			// 
			this.xTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
			this.xTableLayoutPanel.ColumnCount = 2;
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.Controls.Add(this.xCheckBoxLoader, 0, 3);
			this.xTableLayoutPanel.Controls.Add(this.xLabelName, 0, 0);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxName, 1, 0);
			this.xTableLayoutPanel.Controls.Add(this.xLabelValue, 0, 2);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxValue, 1, 2);
			this.xTableLayoutPanel.Controls.Add(this.xLabelDescription, 0, 1);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxDescription, 1, 1);
			this.xTableLayoutPanel.Controls.Add(this.xButtonOk, 0, 5);
			this.xTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
			this.xTableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
			this.xTableLayoutPanel.Name = "xTableLayoutPanel";
			this.xTableLayoutPanel.RowCount = 6;
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.xTableLayoutPanel.Size = new System.Drawing.Size(215, 154);
			this.xTableLayoutPanel.TabIndex = 0;
			// 
			// xCheckBoxLoader
			// 
			this.xCheckBoxLoader.AutoSize = true;
			this.xTableLayoutPanel.SetColumnSpan(this.xCheckBoxLoader, 2);
			this.xCheckBoxLoader.Location = new System.Drawing.Point(0, 66);
			this.xCheckBoxLoader.Margin = new System.Windows.Forms.Padding(0);
			this.xCheckBoxLoader.Name = "xCheckBoxLoader";
			this.xCheckBoxLoader.Size = new System.Drawing.Size(59, 17);
			this.xCheckBoxLoader.TabIndex = 3;
			this.xCheckBoxLoader.Text = "Loader";
			this.xCheckBoxLoader.Tooltip = "Suspend loader operation.";
			this.xCheckBoxLoader.UseVisualStyleBackColor = true;
			// 
			// xLabelName
			// 
			this.xLabelName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.xLabelName.Location = new System.Drawing.Point(0, 3);
			this.xLabelName.Margin = new System.Windows.Forms.Padding(0);
			this.xLabelName.Name = "xLabelName";
			this.xLabelName.Size = new System.Drawing.Size(34, 14);
			this.xLabelName.TabIndex = 0;
			this.xLabelName.Text = "Name";
			this.xLabelName.Tooltip = "Enter counter name (short)";
			// 
			// xTextBoxName
			// 
			this.xTextBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxName.Location = new System.Drawing.Point(64, 0);
			this.xTextBoxName.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xTextBoxName.Name = "xTextBoxName";
			this.xTextBoxName.Size = new System.Drawing.Size(151, 20);
			this.xTextBoxName.TabIndex = 0;
			// 
			// xLabelValue
			// 
			this.xLabelValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.xLabelValue.Location = new System.Drawing.Point(0, 47);
			this.xLabelValue.Margin = new System.Windows.Forms.Padding(0);
			this.xLabelValue.Name = "xLabelValue";
			this.xLabelValue.Size = new System.Drawing.Size(44, 14);
			this.xLabelValue.TabIndex = 0;
			this.xLabelValue.Text = "Number";
			this.xLabelValue.Tooltip = "Specify number of analyses until warning will be given";
			// 
			// xTextBoxValue
			// 
			this.xTextBoxValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxValue.Location = new System.Drawing.Point(64, 46);
			this.xTextBoxValue.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.xTextBoxValue.Name = "xTextBoxValue";
			this.xTextBoxValue.Size = new System.Drawing.Size(151, 20);
			this.xTextBoxValue.TabIndex = 2;
			this.xTextBoxValue.TextChanged += new System.EventHandler(this.xTextBoxValue_TextChanged);
			// 
			// xLabelDescription
			// 
			this.xLabelDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.xLabelDescription.Location = new System.Drawing.Point(0, 24);
			this.xLabelDescription.Margin = new System.Windows.Forms.Padding(0);
			this.xLabelDescription.Name = "xLabelDescription";
			this.xLabelDescription.Size = new System.Drawing.Size(61, 14);
			this.xLabelDescription.TabIndex = 0;
			this.xLabelDescription.Text = "Description";
			this.xLabelDescription.Tooltip = "Enter counter description (long)";
			// 
			// xTextBoxDescription
			// 
			this.xTextBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxDescription.Location = new System.Drawing.Point(64, 23);
			this.xTextBoxDescription.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.xTextBoxDescription.Name = "xTextBoxDescription";
			this.xTextBoxDescription.Size = new System.Drawing.Size(151, 20);
			this.xTextBoxDescription.TabIndex = 1;
			// 
			// xButtonOk
			// 
			this.xButtonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.xTableLayoutPanel.SetColumnSpan(this.xButtonOk, 2);
			this.xButtonOk.Location = new System.Drawing.Point(0, 131);
			this.xButtonOk.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonOk.Name = "xButtonOk";
			this.xButtonOk.Size = new System.Drawing.Size(75, 23);
			this.xButtonOk.TabIndex = 4;
			this.xButtonOk.Text = "Ok";
			this.xButtonOk.Tooltip = "Save and reset";
			this.xButtonOk.UseVisualStyleBackColor = true;
			this.xButtonOk.Click += new System.EventHandler(this.xButtonOk_Click);
			// 
			// PopupDeficiency
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.xTableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(200, 128);
			this.Name = "PopupDeficiency";
			this.Size = new System.Drawing.Size(228, 160);
			this.Closed += new System.EventHandler(this.PopupDeficiency_Closed);
			this.SizeChanged += new System.EventHandler(this.PopupDeficiency_SizeChanged);
			this.xTableLayoutPanel.ResumeLayout(false);
			this.xTableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
