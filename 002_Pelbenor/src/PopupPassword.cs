/*
 * Asks for a password, passes it to Crypto and turns the resulting Crypto.UserLevel into
 * App.UserLevel. Return in the box or the Ok button runs the check. A recognised level hides the
 * popup and reloads FormProfileManager. Any other level sets App.UserLevel to 0 and keeps the
 * popup open with the field focused. A timer polls the input language and Caps Lock state for the
 * labels.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Pelbenor
{
	public class PopupPassword : XPopup
	{
		public PopupPassword()
		{
			InitializeComponent();

			Lng.ParentAdd(this, components);

			if(!App.IsLng) return;

			if(ConfigGlobal.Instance.PopupPasswordW != 0) Size = new System.Drawing.Size(ConfigGlobal.Instance.PopupPasswordW, ConfigGlobal.Instance.PopupPasswordH);

			xButtonOk.Image = Res.GetImage("Buttons.Ok.ico");

			pictureBoxLock.Image = Res.GetImage("Images.Lock.png");
			xLabelCapsLock.Blink(-1);
		}

		#region Password

		private void CheckPassword()
		{
			Crypto.UserPassword(xTextBoxPassword.Text);
			// Only 10, 20 and 30 are accepted; for example, Crypto.UserLevel 20 becomes
			// App.UserLevel 12.
			switch(Crypto.UserLevel)
			{
				case 10: App.UserLevel = 6; break;
				case 20: App.UserLevel = 12; break;
				case 30: App.UserLevel = 13; break;
				default:
					// Overwrites any earlier level, so a higher level does not survive a wrong
					// password.
					App.UserLevel = 0;
					Beep.Error();
					xLabelPassword.Blink(-1);
					xTextBoxPassword.Focus();
					return;
			}

			Hide();
			FormProfileManager.Reload();
		}

		#endregion

		#region Events

		private void PopupPassword_SizeChanged(object sender, EventArgs e)
		{
			ConfigGlobal.Instance.PopupPasswordW = Width;
			ConfigGlobal.Instance.PopupPasswordH = Height;
		}

		private void xButtonOk_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanel);
			CheckPassword();
		}

		private void xTextBoxPassword_TextChanged(object sender, EventArgs e)
		{
			xLabelPassword.Blink(0);
		}

		private void xTextBoxPassword_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
			{
				// Stops the Return keystroke from going on to the text box after the check.
				e.SuppressKeyPress = true;
				CheckPassword();
			}
		}

		private void timerCapsLock_Tick(object sender, EventArgs e)
		{
			// Keeps only the language part of the culture name, so "en-US" gives "EN"; the label
			// is written only when the value changes.
			string l = System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture.Name.Split('-')[0].ToUpper();
			if(xLabelLng.Text != l) xLabelLng.Text = l;
			xLabelCapsLock.Visible = Control.IsKeyLocked(Keys.Capital);
		}

		private void PopupPassword_Closed(object sender, EventArgs e)
		{
			Lng.ParentDelete(this);
		}

		#endregion

		#region Designer

		private System.ComponentModel.IContainer components = null;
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
			this.xTextBoxPassword = new Pelbenor.XTextBox();
			this.xLabelPassword = new Pelbenor.XLabel();
			this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
			this.xButtonOk = new Pelbenor.XButton();
			this.pictureBoxLock = new System.Windows.Forms.PictureBox();
			this.timerCapsLock = new System.Windows.Forms.Timer(this.components);
			this.xLabelCapsLock = new Pelbenor.XLabel();
			this.xLabelLng = new Pelbenor.XLabel();
			this.xTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLock)).BeginInit();
			this.SuspendLayout();
			// 
			// xTextBoxPassword
			// 
			this.xTextBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxPassword.Location = new System.Drawing.Point(60, 3);
			this.xTextBoxPassword.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
			this.xTextBoxPassword.Name = "xTextBoxPassword";
			this.xTextBoxPassword.Size = new System.Drawing.Size(127, 20);
			this.xTextBoxPassword.TabIndex = 0;
			this.xTextBoxPassword.UseSystemPasswordChar = true;
			this.xTextBoxPassword.TextChanged += new System.EventHandler(this.xTextBoxPassword_TextChanged);
			this.xTextBoxPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxPassword_KeyDown);
			// 
			// xLabelPassword
			// 
			this.xLabelPassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelPassword.Location = new System.Drawing.Point(3, 4);
			this.xLabelPassword.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xLabelPassword.Name = "xLabelPassword";
			this.xLabelPassword.Size = new System.Drawing.Size(57, 14);
			this.xLabelPassword.TabIndex = 1;
			this.xLabelPassword.Text = "Password:";
			this.xLabelPassword.Tooltip = "Enter password";
			// 
			// xTableLayoutPanel
			// 
			this.xTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.xTableLayoutPanel.ColumnCount = 2;
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.Controls.Add(this.xButtonOk, 0, 3);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxPassword, 1, 0);
			this.xTableLayoutPanel.Controls.Add(this.xLabelPassword, 0, 0);
			this.xTableLayoutPanel.Controls.Add(this.pictureBoxLock, 0, 2);
			this.xTableLayoutPanel.Controls.Add(this.xLabelCapsLock, 1, 1);
			this.xTableLayoutPanel.Controls.Add(this.xLabelLng, 0, 1);
			this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
			this.xTableLayoutPanel.Name = "xTableLayoutPanel";
			this.xTableLayoutPanel.RowCount = 4;
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.Size = new System.Drawing.Size(190, 160);
			this.xTableLayoutPanel.TabIndex = 0;
			// 
			// xButtonOk
			// 
			this.xTableLayoutPanel.SetColumnSpan(this.xButtonOk, 2);
			this.xButtonOk.Location = new System.Drawing.Point(3, 134);
			this.xButtonOk.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.xButtonOk.Name = "xButtonOk";
			this.xButtonOk.Size = new System.Drawing.Size(75, 23);
			this.xButtonOk.TabIndex = 1;
			this.xButtonOk.Text = "Ok";
			this.xButtonOk.Tooltip = "Ok";
			this.xButtonOk.UseVisualStyleBackColor = true;
			this.xButtonOk.Click += new System.EventHandler(this.xButtonOk_Click);
			// 
			// pictureBoxLock
			// 
			this.xTableLayoutPanel.SetColumnSpan(this.pictureBoxLock, 2);
			this.pictureBoxLock.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxLock.Location = new System.Drawing.Point(3, 43);
			this.pictureBoxLock.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.pictureBoxLock.Name = "pictureBoxLock";
			this.pictureBoxLock.Size = new System.Drawing.Size(187, 91);
			this.pictureBoxLock.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBoxLock.TabIndex = 3;
			this.pictureBoxLock.TabStop = false;
			// 
			// timerCapsLock
			// 
			this.timerCapsLock.Enabled = true;
			this.timerCapsLock.Tick += new System.EventHandler(this.timerCapsLock_Tick);
			// 
			// xLabelCapsLock
			// 
			this.xLabelCapsLock.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.xLabelCapsLock.Location = new System.Drawing.Point(129, 26);
			this.xLabelCapsLock.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.xLabelCapsLock.Name = "xLabelCapsLock";
			this.xLabelCapsLock.Size = new System.Drawing.Size(58, 14);
			this.xLabelCapsLock.TabIndex = 4;
			this.xLabelCapsLock.Text = "Caps Lock";
			this.xLabelCapsLock.Tooltip = "Caps Lock is ON";
			// 
			// xLabelLng
			// 
			this.xLabelLng.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.xLabelLng.Location = new System.Drawing.Point(50, 26);
			this.xLabelLng.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.xLabelLng.Name = "xLabelLng";
			this.xLabelLng.Size = new System.Drawing.Size(10, 14);
			this.xLabelLng.TabIndex = 5;
			this.xLabelLng.Text = "#";
			this.xLabelLng.Tooltip = "Input language";
			// 
			// PopupPassword
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.xTableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(170, 80);
			this.Name = "PopupPassword";
			this.Size = new System.Drawing.Size(200, 160);
			this.Closed += new System.EventHandler(this.PopupPassword_Closed);
			this.SizeChanged += new System.EventHandler(this.PopupPassword_SizeChanged);
			this.xTableLayoutPanel.ResumeLayout(false);
			this.xTableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLock)).EndInit();
			this.ResumeLayout(false);

		}

		private XTextBox xTextBoxPassword;
		private Pelbenor.XLabel xLabelPassword;
		private Pelbenor.XTableLayoutPanel xTableLayoutPanel;
		private Pelbenor.XButton xButtonOk;
		private System.Windows.Forms.PictureBox pictureBoxLock;
		private System.Windows.Forms.Timer timerCapsLock;
		private Pelbenor.XLabel xLabelCapsLock;
		private Pelbenor.XLabel xLabelLng;

		#endregion

	}
}
