/*
 * Shows a short-lived error popup with a warning icon and message text. It is created through the
 * static Show, which beeps before displaying it. While it is open, timerError swaps the border pen
 * between red and gray every 500 ms, and a click on its content or any key press hides it.
 * Hovering over the icon for 500 ms shows the full message as a tooltip. Each resize writes the
 * size to ConfigGlobal, and the next constructor restores it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
	public class PopupError : XPopup
	{
		bool _red = false;

		public PopupError()
		{
			InitializeComponent();

			Lng.ParentAdd(this, components);

			if(!App.IsLng) return;

			// A zero width means no size has been saved yet, so the designer size of 300 by 80 is
			// kept.
			if(ConfigGlobal.Instance.PopupErrorW != 0) Size = new Size(ConfigGlobal.Instance.PopupErrorW, ConfigGlobal.Instance.PopupErrorH);

			pictureBox.Image = Res.GetImage("Images.Warning.png");
		}

		public static PopupError Show(string error, Control parent, int x, int y)
		{
			Beep.Error();

			// UI
			PopupError p = new PopupError();
			p.xLabel.Text = error;
			p.Show(parent, x, y);

			return p;
		}

		#region Events

		private void xLabel_Click(object sender, EventArgs e)
		{
			Hide();
		}

		private void pictureBox_Click(object sender, EventArgs e)
		{
			Hide();
		}

		private void xTableLayoutPanel_Click(object sender, EventArgs e)
		{
			Hide();
		}

		private void PopupError_KeyDown(object sender, KeyEventArgs e)
		{
			Hide();
		}

		private void PopupError_SizeChanged(object sender, EventArgs e)
		{
			ConfigGlobal.Instance.PopupErrorW = Width;
			ConfigGlobal.Instance.PopupErrorH = Height;
		}

		private void timerError_Tick(object sender, EventArgs e)
		{
			// Toggles _red and picks the pen from its new value, so ticks alternate red, gray,
			// red; Invalidate forces the repaint that shows the change.
			_border = (_red = !_red) ? Pens.Red : Pens.Gray;
			Invalidate();
		}

		private void pictureBox_MouseEnter(object sender, EventArgs e)
		{
			timerTip.Start();
		}

		private void pictureBox_MouseLeave(object sender, EventArgs e)
		{
			timerTip.Stop();
			toolTip.Hide(this);
		}

		private void timerTip_Tick(object sender, EventArgs e)
		{
			timerTip.Stop();
			// Placed at y = Height, just below the popup, so the whole message text can be read
			// even when the fixed-size label cannot fit it.
			toolTip.Show(xLabel.Text, this, 0, Height);
		}

		private void PopupError_Closed(object sender, EventArgs e)
		{
			Lng.ParentDelete(this);
		}

		#endregion

		#region Designer

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The timers and the tooltip were created with components as their container, so disposing
		/// it releases them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timerError = new System.Windows.Forms.Timer(this.components);
			this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.xLabel = new Pelbenor.XLabel();
			this.timerTip = new System.Windows.Forms.Timer(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.xTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// timerError
			// 
			this.timerError.Enabled = true;
			this.timerError.Interval = 500;
			this.timerError.Tick += new System.EventHandler(this.timerError_Tick);
			// 
			// xTableLayoutPanel
			// 
			this.xTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.xTableLayoutPanel.ColumnCount = 2;
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.Controls.Add(this.pictureBox, 0, 0);
			this.xTableLayoutPanel.Controls.Add(this.xLabel, 1, 0);
			this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
			this.xTableLayoutPanel.Name = "xTableLayoutPanel";
			this.xTableLayoutPanel.RowCount = 1;
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.Size = new System.Drawing.Size(290, 80);
			this.xTableLayoutPanel.TabIndex = 2;
			this.xTableLayoutPanel.Click += new System.EventHandler(this.xTableLayoutPanel_Click);
			// 
			// pictureBox
			// 
			this.pictureBox.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox.Location = new System.Drawing.Point(3, 3);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(40, 40);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox.TabIndex = 1;
			this.pictureBox.TabStop = false;
			this.pictureBox.Click += new System.EventHandler(this.pictureBox_Click);
			this.pictureBox.MouseEnter += new System.EventHandler(this.pictureBox_MouseEnter);
			this.pictureBox.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
			// 
			// xLabel
			// 
			this.xLabel.AutoSize = false;
			this.xLabel.BackColor = System.Drawing.Color.Transparent;
			this.xLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xLabel.Location = new System.Drawing.Point(46, 3);
			this.xLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
			this.xLabel.Name = "xLabel";
			this.xLabel.Size = new System.Drawing.Size(241, 77);
			this.xLabel.TabIndex = 0;
			this.xLabel.Text = "#";
			this.xLabel.Click += new System.EventHandler(this.xLabel_Click);
			// 
			// timerTip
			// 
			this.timerTip.Interval = 500;
			this.timerTip.Tick += new System.EventHandler(this.timerTip_Tick);
			// 
			// toolTip
			// 
			this.toolTip.Tag = "ToolTip";
			this.toolTip.UseAnimation = false;
			this.toolTip.UseFading = false;
			// 
			// PopupError
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.xTableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(56, 46);
			this.Name = "PopupError";
			this.Size = new System.Drawing.Size(300, 80);
			this.Closed += new System.EventHandler(this.PopupError_Closed);
			this.SizeChanged += new System.EventHandler(this.PopupError_SizeChanged);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PopupError_KeyDown);
			this.xTableLayoutPanel.ResumeLayout(false);
			this.xTableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);

		}

		private Pelbenor.XLabel xLabel;
		private System.Windows.Forms.PictureBox pictureBox;
		private Pelbenor.XTableLayoutPanel xTableLayoutPanel;
		private System.Windows.Forms.Timer timerError;
		private System.Windows.Forms.Timer timerTip;
		private System.Windows.Forms.ToolTip toolTip;

		#endregion

	}
}
