/*
 * Shows a borderless modal message box with a picture, a wrapped label and a set of buttons chosen
 * from a MessageBoxButtons value. Show builds the form, runs it with ShowDialog and returns the
 * DialogResult that a button click or Escape sets, then disposes the form. While the dialog is
 * open, timerStart fires once to beep, center the form and slide it in. timerBorder repaints the
 * border in alternating pens. The constructor registers the form with Lng and FormClosed removes
 * it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Pelbenor
{
	public class FormMessage : XForm
	{
		#region Field section ---------------------------------------------------------------

		private XTableLayoutPanel xTableLayoutPanelMessage;
		private PictureBox pictureBox;
		private XLabel xLabel;
		private XTableLayoutPanel xTableLayoutPanelButtons;
		private XButton xButtonOk;
		private XButton xButtonYes;
		private XButton xButtonNo;
		private XButton xButtonCancel;
		bool _red = false;
		System.Windows.Forms.Timer timerStart;
		System.Windows.Forms.Timer timerBorder;
		private System.ComponentModel.IContainer components = null;

		#endregion ------------------------------------------------------------------- Field section

		#region Constructor section ------------------------------------------------------------

		public FormMessage() : base()
		{
			InitializeComponent();
			Lng.ParentAdd(this, components);
			// When App.IsLng is false the images are not loaded and timerStart never starts, so
			// there is no beep, centering or slide; timerBorder still runs because the designer
			// enables it.
			if (!App.IsLng) return;
			pictureBox.Image = Res.GetImage("Images.Warning.png");
			xButtonOk.Image = Res.GetImage("Buttons.Ok.ico");
			xButtonYes.Image = Res.GetImage("Buttons.ThumbUp.ico");
			xButtonNo.Image = Res.GetImage("Buttons.ThumbDown.ico");
			xButtonCancel.Image = Res.GetImage("Buttons.Cancel.ico");
			timerStart.Start();
		}

		#endregion --------------------------------------------------------- Constructor section

		#region Method section ------------------------------------------------------------------

		public static DialogResult Show(string message, MessageBoxButtons buttons)
		{
			FormMessage form = new FormMessage();
			form.xLabel.Text = message;
			Rectangle rect = Screen.GetWorkingArea(form);
			// Limits the label to a third of the working area width, e.g. 1920 pixels gives 640.
			form.xLabel.AutoResize(rect.Width / 3);
			switch (buttons)
			{
				case MessageBoxButtons.OK:
					form.xButtonOk.Visible = true;
					form.xButtonCancel.Visible =
					form.xButtonNo.Visible =
					form.xButtonYes.Visible = false;
					break;
				case MessageBoxButtons.OKCancel:
					form.xButtonOk.Visible = 
					form.xButtonCancel.Visible = true;
					form.xButtonYes.Visible =
					form.xButtonNo.Visible = false;
					break;
				case MessageBoxButtons.YesNo:
					form.xButtonYes.Visible =
					form.xButtonNo.Visible = true;
					form.xButtonOk.Visible =
					form.xButtonCancel.Visible = false;
					break;
				case MessageBoxButtons.YesNoCancel:
					form.xButtonYes.Visible =
					form.xButtonNo.Visible =
					form.xButtonCancel.Visible = true;
					form.xButtonOk.Visible = false;
					break;
				// Both of these values show only Cancel.
				case MessageBoxButtons.AbortRetryIgnore:
				case MessageBoxButtons.RetryCancel:
					form.xButtonCancel.Visible = true;
					form.xButtonOk.Visible =
					form.xButtonYes.Visible =
					form.xButtonNo.Visible = false;
					break;
			}
			// With AutoSize and GrowAndShrink, an empty size lets the form shrink to fit its
			// visible content.
			form.Size = Size.Empty;
			try
			{
				// An owner is passed only when a parent form exists and no cross-thread invoke is
				// required.
				if (App.ParentForm == null || App.ParentForm.InvokeRequired) return form.ShowDialog(); else return form.ShowDialog(App.ParentForm);
			}
			finally
			{
				// ShowDialog does not dispose the form, so this releases it and its timers.
				form.Dispose();
			}
		}

		#endregion --------------------------------------------------------------- Method section

		#region Event section -------------------------------------------------------------------

		/// <summary>
		/// Each button runs the animation, then sets DialogResult, which closes the modal dialog
		/// with that result.
		/// </summary>
		private void xButtonOk_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			DialogResult = DialogResult.OK;
		}

		private void xButtonYes_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			DialogResult = DialogResult.Yes;
		}

		private void xButtonNo_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			DialogResult = DialogResult.No;
		}

		private void xButtonCancel_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			DialogResult = DialogResult.Cancel;
		}

		private void timerStart_Tick(object sender, EventArgs e)
		{
			// Interval is 1, so this runs as soon as the dialog's message loop starts; stopping
			// the timer keeps it to one run.
			Visible = false;
			timerStart.Stop();
			Beep.Warning();
			Rectangle rect = Screen.GetWorkingArea(this);
			// Centers in the working area, e.g. X 0 and width 1920 with a 400 wide form gives x =
			// 760.
			int x = rect.X + (rect.Width - Size.Width) / 2;
			int y = rect.Y + (rect.Height - Size.Height) / 2;
			Location = new Point(x, y);
			Animate.Do(this, Animate.Effect.Slide, 100, 90);
		}

		private void timerBorder_Tick(object sender, EventArgs e)
		{
			// Every 500 ms the flag flips and picks the red or gray pen; Invalidate forces the
			// repaint.
			_border = (_red = !_red) ? Pens.Red : Pens.Gray;
			Invalidate();
		}

		private void FormMessage_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview lets the form see Escape even when a button has focus.
			if (e.KeyCode == Keys.Escape) DialogResult = DialogResult.Cancel;
		}

		private void FormMessage_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Undoes the Lng.ParentAdd made in the constructor.
			Lng.ParentDelete(this);
		}

		#endregion ------------------------------------------------------------- Event section

		#region Clean up ------------------------------------------------------------------------

		protected override void Dispose(bool disposing)
		{
			// components owns both timers, so disposing it stops them.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion --------------------------------------------------------------------- Clean up

		#region Windows.Form section ------------------------------------------------------------

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.xTableLayoutPanelMessage = new Pelbenor.XTableLayoutPanel();
			this.xTableLayoutPanelButtons = new Pelbenor.XTableLayoutPanel();
			this.xButtonOk = new Pelbenor.XButton();
			this.xButtonYes = new Pelbenor.XButton();
			this.xButtonNo = new Pelbenor.XButton();
			this.xButtonCancel = new Pelbenor.XButton();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.xLabel = new Pelbenor.XLabel();
			this.timerStart = new System.Windows.Forms.Timer(this.components);
			this.timerBorder = new System.Windows.Forms.Timer(this.components);
			this.xTableLayoutPanelMessage.SuspendLayout();
			this.xTableLayoutPanelButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// xTableLayoutPanelMessage
			// 
			this.xTableLayoutPanelMessage.AutoSize = true;
			this.xTableLayoutPanelMessage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelMessage.ColumnCount = 2;
			this.xTableLayoutPanelMessage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelMessage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelMessage.Controls.Add(this.xTableLayoutPanelButtons, 0, 1);
			this.xTableLayoutPanelMessage.Controls.Add(this.pictureBox, 0, 0);
			this.xTableLayoutPanelMessage.Controls.Add(this.xLabel, 1, 0);
			this.xTableLayoutPanelMessage.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanelMessage.Margin = new System.Windows.Forms.Padding(0);
			this.xTableLayoutPanelMessage.Name = "xTableLayoutPanelMessage";
			this.xTableLayoutPanelMessage.RowCount = 2;
			this.xTableLayoutPanelMessage.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelMessage.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelMessage.Size = new System.Drawing.Size(306, 72);
			this.xTableLayoutPanelMessage.TabIndex = 0;
			// 
			// xTableLayoutPanelButtons
			// 
			this.xTableLayoutPanelButtons.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.xTableLayoutPanelButtons.AutoSize = true;
			this.xTableLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelButtons.ColumnCount = 4;
			this.xTableLayoutPanelMessage.SetColumnSpan(this.xTableLayoutPanelButtons, 2);
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonOk, 0, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonYes, 1, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonNo, 2, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonCancel, 3, 0);
			this.xTableLayoutPanelButtons.Location = new System.Drawing.Point(3, 46);
			this.xTableLayoutPanelButtons.Name = "xTableLayoutPanelButtons";
			this.xTableLayoutPanelButtons.RowCount = 1;
			this.xTableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelButtons.Size = new System.Drawing.Size(300, 23);
			this.xTableLayoutPanelButtons.TabIndex = 1;
			// 
			// xButtonOk
			// 
			this.xButtonOk.Location = new System.Drawing.Point(0, 0);
			this.xButtonOk.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonOk.Name = "xButtonOk";
			this.xButtonOk.Size = new System.Drawing.Size(75, 23);
			this.xButtonOk.TabIndex = 0;
			this.xButtonOk.Text = "Ok";
			this.xButtonOk.Tooltip = "Ok";
			this.xButtonOk.UseVisualStyleBackColor = true;
			this.xButtonOk.Click += new System.EventHandler(this.xButtonOk_Click);
			// 
			// xButtonYes
			// 
			this.xButtonYes.Location = new System.Drawing.Point(75, 0);
			this.xButtonYes.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonYes.Name = "xButtonYes";
			this.xButtonYes.Size = new System.Drawing.Size(75, 23);
			this.xButtonYes.TabIndex = 1;
			this.xButtonYes.Text = "Yes";
			this.xButtonYes.Tooltip = "Yes";
			this.xButtonYes.UseVisualStyleBackColor = true;
			this.xButtonYes.Click += new System.EventHandler(this.xButtonYes_Click);
			// 
			// xButtonNo
			// 
			this.xButtonNo.Location = new System.Drawing.Point(150, 0);
			this.xButtonNo.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonNo.Name = "xButtonNo";
			this.xButtonNo.Size = new System.Drawing.Size(75, 23);
			this.xButtonNo.TabIndex = 2;
			this.xButtonNo.Text = "No";
			this.xButtonNo.Tooltip = "No";
			this.xButtonNo.UseVisualStyleBackColor = true;
			this.xButtonNo.Click += new System.EventHandler(this.xButtonNo_Click);
			// 
			// xButtonCancel
			// 
			this.xButtonCancel.Location = new System.Drawing.Point(225, 0);
			this.xButtonCancel.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonCancel.Name = "xButtonCancel";
			this.xButtonCancel.Size = new System.Drawing.Size(75, 23);
			this.xButtonCancel.TabIndex = 3;
			this.xButtonCancel.Text = "Cancel";
			this.xButtonCancel.Tooltip = "Cancel";
			this.xButtonCancel.UseVisualStyleBackColor = true;
			this.xButtonCancel.Click += new System.EventHandler(this.xButtonCancel_Click);
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(3, 3);
			this.pictureBox.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(40, 40);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// xLabel
			// 
			this.xLabel.AutoSize = false;
			this.xLabel.Location = new System.Drawing.Point(46, 3);
			this.xLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.xLabel.Name = "xLabel";
			this.xLabel.Size = new System.Drawing.Size(31, 23);
			this.xLabel.TabIndex = 1;
			this.xLabel.Text = "#";
			// 
			// timerStart
			// 
			this.timerStart.Interval = 1;
			this.timerStart.Tick += new System.EventHandler(this.timerStart_Tick);
			// 
			// timerBorder
			// 
			this.timerBorder.Enabled = true;
			this.timerBorder.Interval = 500;
			this.timerBorder.Tick += new System.EventHandler(this.timerBorder_Tick);
			// 
			// FormMessage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(443, 211);
			this.ControlBox = false;
			this.Controls.Add(this.xTableLayoutPanelMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MinimumSize = new System.Drawing.Size(0, 0);
			this.Name = "FormMessage";
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMessage_FormClosed);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormMessage_KeyDown);
			this.xTableLayoutPanelMessage.ResumeLayout(false);
			this.xTableLayoutPanelMessage.PerformLayout();
			this.xTableLayoutPanelButtons.ResumeLayout(false);
			this.xTableLayoutPanelButtons.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion ------------------------------------------------------- Windows.Form section
	}
}
