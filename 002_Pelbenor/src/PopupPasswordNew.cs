/*
 * Collects a new password twice and, when both entries match and are not empty, hands it to
 * Crypto.ChangePassword. Return in the first box moves focus to the confirm box, and Return there
 * or the Ok button runs the check. Invalid input beeps, selects and focuses the first box and
 * blinks the labels involved; each edit in either box stops that blinking. The popup closes
 * whether the change succeeds or fails, and a failure also shows a message. A timer tracks the
 * input language and Caps Lock.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Pelbenor
{
	public class PopupPasswordNew : XPopup
	{
		#region Init

		public PopupPasswordNew()
		{
			InitializeComponent();

			Lng.ParentAdd(this, components);

			if(!App.IsLng) return;

			if(ConfigGlobal.Instance.PopupPasswordNewW != 0) Size = new System.Drawing.Size(ConfigGlobal.Instance.PopupPasswordNewW, ConfigGlobal.Instance.PopupPasswordNewH);

			xButtonOk.Image = Res.GetImage("Buttons.Ok.ico");
			pictureBoxLock.Image = Res.GetImage("Images.Lock.png");

			// Set here because the timer's first tick comes only after its interval; without this
			// the label would start in its designer state.
			xLabelCapsLock.Visible = Control.IsKeyLocked(Keys.Capital);
			xLabelCapsLock.Blink(-1);
		}

		#endregion

		#region Methods

		private void NewPassword()
		{
			// Checked first, so two empty boxes blink only the new-password label, while a
			// non-empty entry with an empty confirmation falls through to the mismatch branch.
			if(xTextBoxNewPassword.Text.Length == 0)
			{
				// Пустое значение не правильно. Выделяем поле, сигналим.
				Beep.Error();
				xTextBoxNewPassword.SelectAll();
				xTextBoxNewPassword.Focus();
				xLabelNewPassword.Blink(-1);
			}

			else if(xTextBoxNewPassword.Text != xTextBoxConfirm.Text)
			{
				// Не совпали. Сигналим.
				Beep.Error();
				xTextBoxNewPassword.SelectAll();
				xTextBoxNewPassword.Focus();
				xLabelNewPassword.Blink(-1);
				xLabelConfirm.Blink(-1);
			}

			else
			{
				// Меняем пароль.
				if(!Crypto.ChangePassword(xTextBoxNewPassword.Text)) FormMessage.Show(Msg.Popup.PasswordNew.Error, MessageBoxButtons.OK);
				Hide();
			}
		}

		#endregion

		#region Events

		private void PopupPasswordNew_SizeChanged(object sender, EventArgs e)
		{
			ConfigGlobal.Instance.PopupPasswordNewW = Width;
			ConfigGlobal.Instance.PopupPasswordNewH = Height;
		}

		private void xButtonOk_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanel);
			NewPassword();
		}

		private void xTextBox_TextChanged(object sender, EventArgs e)
		{
			xLabelNewPassword.Blink(0);
			xLabelConfirm.Blink(0);
		}

		private void xTextBoxNewPassword_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
			{
				e.SuppressKeyPress = true;
				xTextBoxConfirm.Focus();
			}
		}

		private void xTextBoxConfirm_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
			{
				e.SuppressKeyPress = true;
				NewPassword();
			}
		}

		private void timerCapsLock_Tick(object sender, EventArgs e)
		{
			string l = System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture.Name.Split('-')[0].ToUpper();
			if(xLabelLng.Text != l) xLabelLng.Text = l;
			// Visible is assigned only when it differs from the current key state.
			if(System.Windows.Forms.Control.IsKeyLocked(Keys.Capital) && !xLabelCapsLock.Visible) xLabelCapsLock.Visible = true;
			if(!System.Windows.Forms.Control.IsKeyLocked(Keys.Capital) && xLabelCapsLock.Visible) xLabelCapsLock.Visible = false;
		}

		private void PopupPasswordNew_Closed(object sender, EventArgs e)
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
			this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
			this.xLabelNewPassword = new Pelbenor.XLabel();
			this.xButtonOk = new Pelbenor.XButton();
			this.xLabelConfirm = new Pelbenor.XLabel();
			this.xTextBoxNewPassword = new Pelbenor.XTextBox();
			this.xTextBoxConfirm = new Pelbenor.XTextBox();
			this.pictureBoxLock = new System.Windows.Forms.PictureBox();
			this.timerCapsLock = new System.Windows.Forms.Timer(this.components);
			this.xLabelCapsLock = new Pelbenor.XLabel();
			this.xLabelLng = new Pelbenor.XLabel();
			this.xTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLock)).BeginInit();
			this.SuspendLayout();
			// 
			// xTableLayoutPanel
			// 
			this.xTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			            | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.xTableLayoutPanel.ColumnCount = 2;
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.Controls.Add(this.xLabelNewPassword, 0, 0);
			this.xTableLayoutPanel.Controls.Add(this.xButtonOk, 0, 4);
			this.xTableLayoutPanel.Controls.Add(this.xLabelConfirm, 0, 1);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxNewPassword, 1, 0);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxConfirm, 1, 1);
			this.xTableLayoutPanel.Controls.Add(this.pictureBoxLock, 0, 3);
			this.xTableLayoutPanel.Controls.Add(this.xLabelCapsLock, 1, 2);
			this.xTableLayoutPanel.Controls.Add(this.xLabelLng, 0, 2);
			this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
			this.xTableLayoutPanel.Name = "xTableLayoutPanel";
			this.xTableLayoutPanel.RowCount = 5;
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.Size = new System.Drawing.Size(245, 235);
			this.xTableLayoutPanel.TabIndex = 0;
			// 
			// xLabelNewPassword
			// 
			this.xLabelNewPassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelNewPassword.Location = new System.Drawing.Point(3, 4);
			this.xLabelNewPassword.Name = "xLabelNewPassword";
			this.xLabelNewPassword.Size = new System.Drawing.Size(81, 14);
			this.xLabelNewPassword.TabIndex = 0;
			this.xLabelNewPassword.Text = "New password:";
			this.xLabelNewPassword.Tooltip = "Enter new password";
			// 
			// xButtonOk
			// 
			this.xTableLayoutPanel.SetColumnSpan(this.xButtonOk, 2);
			this.xButtonOk.Location = new System.Drawing.Point(3, 209);
			this.xButtonOk.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.xButtonOk.Name = "xButtonOk";
			this.xButtonOk.Size = new System.Drawing.Size(75, 23);
			this.xButtonOk.TabIndex = 2;
			this.xButtonOk.Text = "Ok";
			this.xButtonOk.Tooltip = "Save new password";
			this.xButtonOk.UseVisualStyleBackColor = true;
			this.xButtonOk.Click += new System.EventHandler(this.xButtonOk_Click);
			// 
			// xLabelConfirm
			// 
			this.xLabelConfirm.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelConfirm.Location = new System.Drawing.Point(3, 26);
			this.xLabelConfirm.Name = "xLabelConfirm";
			this.xLabelConfirm.Size = new System.Drawing.Size(44, 14);
			this.xLabelConfirm.TabIndex = 0;
			this.xLabelConfirm.Text = "Confirm";
			this.xLabelConfirm.Tooltip = "Enter new password again";
			// 
			// xTextBoxNewPassword
			// 
			this.xTextBoxNewPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxNewPassword.Location = new System.Drawing.Point(87, 3);
			this.xTextBoxNewPassword.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
			this.xTextBoxNewPassword.Name = "xTextBoxNewPassword";
			this.xTextBoxNewPassword.Size = new System.Drawing.Size(155, 20);
			this.xTextBoxNewPassword.TabIndex = 0;
			this.xTextBoxNewPassword.UseSystemPasswordChar = true;
			this.xTextBoxNewPassword.TextChanged += new System.EventHandler(this.xTextBox_TextChanged);
			this.xTextBoxNewPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxNewPassword_KeyDown);
			// 
			// xTextBoxConfirm
			// 
			this.xTextBoxConfirm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxConfirm.Location = new System.Drawing.Point(87, 23);
			this.xTextBoxConfirm.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.xTextBoxConfirm.Name = "xTextBoxConfirm";
			this.xTextBoxConfirm.Size = new System.Drawing.Size(155, 20);
			this.xTextBoxConfirm.TabIndex = 1;
			this.xTextBoxConfirm.UseSystemPasswordChar = true;
			this.xTextBoxConfirm.TextChanged += new System.EventHandler(this.xTextBox_TextChanged);
			this.xTextBoxConfirm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxConfirm_KeyDown);
			// 
			// pictureBoxLock
			// 
			this.xTableLayoutPanel.SetColumnSpan(this.pictureBoxLock, 2);
			this.pictureBoxLock.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxLock.Location = new System.Drawing.Point(3, 60);
			this.pictureBoxLock.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.pictureBoxLock.Name = "pictureBoxLock";
			this.pictureBoxLock.Size = new System.Drawing.Size(242, 146);
			this.pictureBoxLock.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBoxLock.TabIndex = 3;
			this.pictureBoxLock.TabStop = false;
			// 
			// xLabelCapsLock
			// 
			this.xLabelCapsLock.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.xLabelCapsLock.Location = new System.Drawing.Point(184, 43);
			this.xLabelCapsLock.Name = "xLabelCapsLock";
			this.xLabelCapsLock.Size = new System.Drawing.Size(58, 14);
			this.xLabelCapsLock.TabIndex = 4;
			this.xLabelCapsLock.Text = "Caps Lock";
			this.xLabelCapsLock.Tooltip = "Caps Lock is ON";
			// 
			// xLabelLng
			// 
			this.xLabelLng.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.xLabelLng.Location = new System.Drawing.Point(74, 43);
			this.xLabelLng.Name = "xLabelLng";
			this.xLabelLng.Size = new System.Drawing.Size(10, 14);
			this.xLabelLng.TabIndex = 4;
			this.xLabelLng.Text = "#";
			this.xLabelLng.Tooltip = "Input language";
			// 
			// timerCapsLock
			// 
			this.timerCapsLock.Enabled = true;
			this.timerCapsLock.Tick += new System.EventHandler(this.timerCapsLock_Tick);
			// 
			// PopupPasswordNew
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.xTableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(170, 100);
			this.Name = "PopupPasswordNew";
			this.Size = new System.Drawing.Size(255, 235);
			this.Closed += new System.EventHandler(this.PopupPasswordNew_Closed);
			this.SizeChanged += new System.EventHandler(this.PopupPasswordNew_SizeChanged);
			this.xTableLayoutPanel.ResumeLayout(false);
			this.xTableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLock)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#region Members

		private Pelbenor.XTableLayoutPanel xTableLayoutPanel;
		private Pelbenor.XLabel xLabelNewPassword;
		private Pelbenor.XLabel xLabelConfirm;
		private Pelbenor.XTextBox xTextBoxNewPassword;
		private Pelbenor.XTextBox xTextBoxConfirm;
		private Pelbenor.XButton xButtonOk;
		private System.Windows.Forms.PictureBox pictureBoxLock;
		private System.Windows.Forms.Timer timerCapsLock;
		private Pelbenor.XLabel xLabelCapsLock;
		private Pelbenor.XLabel xLabelLng;

		#endregion

	}
}
