/*
 * Popup that computes a surface value and writes it into the XTextBox held in _parent. A rectangle
 * gives A times B, a cylinder gives D times H times π, and the balance row gives a balance reading
 * times a factor F. Entered values, the popup size and which calculation ran last are kept in
 * Profile.Instance, and the constructor reads them back when the next popup opens. Rectangle and
 * cylinder results are applied at once on click; the balance path starts a request and applies the
 * result later, when Balance.StatusUpdated fires. Enter in each input moves to the next input or
 * clicks that row's button.
 */
using System;
using System.Windows.Forms;
namespace Pelbenor
{
	public class PopupSurface : XPopup
	{
		public PopupSurface()
		{
			//
			// Init
			//
			InitializeComponent();
			Lng.ParentAdd(this, components);
			// When App.IsLng is false the constructor stops here, so no saved size, images,
			// balance hookup or stored values are applied.
			if (!App.IsLng)
				return;

			//
			// Visuals
			//
			if (Profile.Instance.PopupSurfaceW != 0)
				this.Size = new System.Drawing.Size(Profile.Instance.PopupSurfaceW, Profile.Instance.PopupSurfaceH);
			xButtonRectangle.Image = Res.GetImage("Buttons.Rectangle.ico");
			xButtonCylinder.Image = Res.GetImage("Buttons.Cylinder.ico");
			// The balance row is shown only when balance settings can work; if they can work but
			// cannot request, the button is visible but disabled while the event subscription
			// still stays in place.
			if (Profile.Instance.BalanceSettings.CanWork)
			{
				xButtonBalance.Image = Res.GetImage("Buttons.Balance.ico");
				Balance.StatusUpdated += Balance_StatusUpdated;
				if (!Profile.Instance.BalanceSettings.CanRequest)
					xButtonBalance.Enabled = false;
			}
			else
				xButtonBalance.Visible = xTextBoxF.Visible = xLabelF.Visible = false;
			// Fields start with the values saved by the last successful calculation.
			xTextBoxA.SetDouble(Profile.Instance.PopupSurfaceValueA);
			xTextBoxB.SetDouble(Profile.Instance.PopupSurfaceValueB);
			xTextBoxD.SetDouble(Profile.Instance.PopupSurfaceValueD);
			xTextBoxH.SetDouble(Profile.Instance.PopupSurfaceValueH);
			xTextBoxF.SetDouble(Profile.Instance.PopupSurfaceValueF);
		}

		void PopupSurface_SizeChanged(object sender, EventArgs e)
		{
			// Each resize is saved for the constructor to restore; a saved width of 0 keeps the
			// designer size.
			Profile.Instance.PopupSurfaceW = this.Width;
			Profile.Instance.PopupSurfaceH = this.Height;
		}

		void xButtonSquare_Click(object sender, EventArgs e)
		{
			// Inputs are checked in order, and the first invalid one gets focus with an error
			// beep; nothing is saved and the popup stays open.
			if (!xTextBoxA.IsDoubleOk)
			{
				Beep.Error();
				xTextBoxA.Focus();
			}
			else if (!xTextBoxB.IsDoubleOk)
			{
				Beep.Error();
				xTextBoxB.Focus();
			}
			else
			{
				// For example, A = 2 and B = 3 write 6 into the parent box.
				Profile.Instance.PopupSurfaceValueA = xTextBoxA.GetDouble;
				Profile.Instance.PopupSurfaceValueB = xTextBoxB.GetDouble;
				Profile.Instance.PopupSurfaceFocus = false;
				(_parent as XTextBox).SetDouble(Profile.Instance.PopupSurfaceValueA * Profile.Instance.PopupSurfaceValueB);
				Hide();
			}
		}

		void xButtonCylinder_Click(object sender, EventArgs e)
		{
			if (!xTextBoxD.IsDoubleOk)
			{
				Beep.Error();
				xTextBoxD.Focus();
			}
			else if (!xTextBoxH.IsDoubleOk)
			{
				Beep.Error();
				xTextBoxH.Focus();
			}
			else
			{
				Profile.Instance.PopupSurfaceValueD = xTextBoxD.GetDouble;
				Profile.Instance.PopupSurfaceValueH = xTextBoxH.GetDouble;
				// For example, D = 2 and H = 3 write 6π, about 18.85; the true flag makes the next
				// popup focus D.
				Profile.Instance.PopupSurfaceFocus = true;
				(_parent as XTextBox).SetDouble(Profile.Instance.PopupSurfaceValueD * Profile.Instance.PopupSurfaceValueH * Math.PI);
				Hide();
			}
		}

		void xButtonBalance_Click(object sender, EventArgs e)
		{
			if (!xTextBoxF.IsDoubleOk)
			{
				Beep.Error();
				xTextBoxF.Focus();
			}
			else
			{
				// The button is disabled once clicked; the result is applied later by
				// Balance_StatusUpdated, not here.
				xButtonBalance.Enabled = false;
				if (Profile.Instance.BalanceSettings.CanRequest)
					Profile.Instance.BalanceSettings.Communicate(false);
			}
		}

		/// <summary>
		/// Unsubscribing first lets this run at most once per popup. A NaN BalanceValue copies the
		/// BalanceWeight text into the parent box as is; otherwise F times the value is written, so
		/// F = 0.5 and 40 give 20.
		/// </summary>
		void Balance_StatusUpdated()
		{
			//
			// Prevent double processing
			//
			Balance.StatusUpdated -= Balance_StatusUpdated;

			//
			// Apply balance
			//
			Profile.Instance.PopupSurfaceValueF = xTextBoxF.GetDouble;
			if (Double.IsNaN(Balance.BalanceValue))
				(_parent as XTextBox).Text = Balance.BalanceWeight;
			else
				(_parent as XTextBox).SetDouble(Profile.Instance.PopupSurfaceValueF * Balance.BalanceValue);
			Hide();
		}

		void xTextBoxA_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// SuppressKeyPress keeps the Enter key from reaching the text box itself.
				e.SuppressKeyPress = true;
				xTextBoxB.Focus();
			}
		}

		void xTextBoxB_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.SuppressKeyPress = true;
				xButtonRectangle.PerformClick();
			}
		}

		void xTextBoxD_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.SuppressKeyPress = true;
				xTextBoxH.Focus();
			}
		}

		void xTextBoxH_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.SuppressKeyPress = true;
				xButtonCylinder.PerformClick();
			}
		}

		void xTextBoxF_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.SuppressKeyPress = true;
				xButtonBalance.PerformClick();
			}
		}

		void timerFocus_Tick(object sender, EventArgs e)
		{
			// The timer is enabled with a 1 ms interval during construction, so stopping it on the
			// first tick makes this run once, after the constructor has returned.
			timerFocus.Stop();

			//
			// Focus
			//
			if (Profile.Instance.PopupSurfaceFocus)
				xTextBoxD.Focus();
		}

		void PopupSurface_Closed(object sender, EventArgs e)
		{
			Lng.ParentDelete(this);
			// This also covers a popup closed before a balance reading arrived; removing a handler
			// that is not attached does nothing.
			Balance.StatusUpdated -= Balance_StatusUpdated;
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			// components owns timerFocus, so disposing it also disposes the timer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.xTableLayoutPanel = new Pelbenor.XTableLayoutPanel();
			this.xLabelA = new Pelbenor.XLabel();
			this.xTextBoxA = new Pelbenor.XTextBox();
			this.xLabelB = new Pelbenor.XLabel();
			this.xTextBoxB = new Pelbenor.XTextBox();
			this.xButtonRectangle = new Pelbenor.XButton();
			this.xTextBoxD = new Pelbenor.XTextBox();
			this.xTextBoxH = new Pelbenor.XTextBox();
			this.xLabelD = new Pelbenor.XLabel();
			this.xLabelH = new Pelbenor.XLabel();
			this.xButtonCylinder = new Pelbenor.XButton();
			this.timerFocus = new System.Windows.Forms.Timer(this.components);
			this.xLabelF = new Pelbenor.XLabel();
			this.xTextBoxF = new Pelbenor.XTextBox();
			this.xButtonBalance = new Pelbenor.XButton();
			this.xTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// xTableLayoutPanel
			// 
			this.xTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.xTableLayoutPanel.ColumnCount = 5;
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.xTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanel.Controls.Add(this.xLabelA, 0, 0);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxA, 1, 0);
			this.xTableLayoutPanel.Controls.Add(this.xLabelB, 2, 0);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxB, 3, 0);
			this.xTableLayoutPanel.Controls.Add(this.xButtonRectangle, 4, 0);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxD, 1, 1);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxH, 3, 1);
			this.xTableLayoutPanel.Controls.Add(this.xLabelD, 0, 1);
			this.xTableLayoutPanel.Controls.Add(this.xLabelH, 2, 1);
			this.xTableLayoutPanel.Controls.Add(this.xButtonCylinder, 4, 1);
			this.xTableLayoutPanel.Controls.Add(this.xLabelF, 0, 2);
			this.xTableLayoutPanel.Controls.Add(this.xTextBoxF, 1, 2);
			this.xTableLayoutPanel.Controls.Add(this.xButtonBalance, 4, 2);
			this.xTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
			this.xTableLayoutPanel.Name = "xTableLayoutPanel";
			this.xTableLayoutPanel.RowCount = 4;
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanel.Size = new System.Drawing.Size(333, 120);
			this.xTableLayoutPanel.TabIndex = 0;
			// 
			// xLabelA
			// 
			this.xLabelA.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelA.Location = new System.Drawing.Point(3, 6);
			this.xLabelA.Name = "xLabelA";
			this.xLabelA.Size = new System.Drawing.Size(12, 14);
			this.xLabelA.TabIndex = 1;
			this.xLabelA.Text = "A";
			this.xLabelA.Tooltip = "Width of the rectangle";
			// 
			// xTextBoxA
			// 
			this.xTextBoxA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxA.Location = new System.Drawing.Point(18, 4);
			this.xTextBoxA.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.xTextBoxA.Name = "xTextBoxA";
			this.xTextBoxA.Size = new System.Drawing.Size(111, 20);
			this.xTextBoxA.TabIndex = 0;
			this.xTextBoxA.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxA_KeyDown);
			// 
			// xLabelB
			// 
			this.xLabelB.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelB.Location = new System.Drawing.Point(132, 6);
			this.xLabelB.Name = "xLabelB";
			this.xLabelB.Size = new System.Drawing.Size(12, 14);
			this.xLabelB.TabIndex = 1;
			this.xLabelB.Text = "B";
			this.xLabelB.Tooltip = "Length of the rectangle";
			// 
			// xTextBoxB
			// 
			this.xTextBoxB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxB.Location = new System.Drawing.Point(147, 4);
			this.xTextBoxB.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.xTextBoxB.Name = "xTextBoxB";
			this.xTextBoxB.Size = new System.Drawing.Size(111, 20);
			this.xTextBoxB.TabIndex = 1;
			this.xTextBoxB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxB_KeyDown);
			// 
			// xButtonRectangle
			// 
			this.xButtonRectangle.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xButtonRectangle.Location = new System.Drawing.Point(258, 3);
			this.xButtonRectangle.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.xButtonRectangle.Name = "xButtonRectangle";
			this.xButtonRectangle.Size = new System.Drawing.Size(75, 23);
			this.xButtonRectangle.TabIndex = 2;
			this.xButtonRectangle.Text = "Rectangle";
			this.xButtonRectangle.Tooltip = "Calculate surface of the rectangle";
			this.xButtonRectangle.UseVisualStyleBackColor = true;
			this.xButtonRectangle.Click += new System.EventHandler(this.xButtonSquare_Click);
			// 
			// xTextBoxD
			// 
			this.xTextBoxD.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxD.Location = new System.Drawing.Point(18, 27);
			this.xTextBoxD.Margin = new System.Windows.Forms.Padding(0);
			this.xTextBoxD.Name = "xTextBoxD";
			this.xTextBoxD.Size = new System.Drawing.Size(111, 20);
			this.xTextBoxD.TabIndex = 3;
			this.xTextBoxD.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxD_KeyDown);
			// 
			// xTextBoxH
			// 
			this.xTextBoxH.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTextBoxH.Location = new System.Drawing.Point(147, 27);
			this.xTextBoxH.Margin = new System.Windows.Forms.Padding(0);
			this.xTextBoxH.Name = "xTextBoxH";
			this.xTextBoxH.Size = new System.Drawing.Size(111, 20);
			this.xTextBoxH.TabIndex = 4;
			this.xTextBoxH.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxH_KeyDown);
			// 
			// xLabelD
			// 
			this.xLabelD.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelD.Location = new System.Drawing.Point(3, 30);
			this.xLabelD.Name = "xLabelD";
			this.xLabelD.Size = new System.Drawing.Size(12, 14);
			this.xLabelD.TabIndex = 1;
			this.xLabelD.Text = "D";
			this.xLabelD.Tooltip = "Diameter of the cylinder";
			// 
			// xLabelH
			// 
			this.xLabelH.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelH.Location = new System.Drawing.Point(132, 30);
			this.xLabelH.Name = "xLabelH";
			this.xLabelH.Size = new System.Drawing.Size(12, 14);
			this.xLabelH.TabIndex = 1;
			this.xLabelH.Text = "H";
			this.xLabelH.Tooltip = "Height of the cylinder";
			// 
			// xButtonCylinder
			// 
			this.xButtonCylinder.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xButtonCylinder.Location = new System.Drawing.Point(258, 26);
			this.xButtonCylinder.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonCylinder.Name = "xButtonCylinder";
			this.xButtonCylinder.Size = new System.Drawing.Size(75, 23);
			this.xButtonCylinder.TabIndex = 5;
			this.xButtonCylinder.Text = "Cylinder";
			this.xButtonCylinder.Tooltip = "Calculate surface of the cylinder";
			this.xButtonCylinder.UseVisualStyleBackColor = true;
			this.xButtonCylinder.Click += new System.EventHandler(this.xButtonCylinder_Click);
			// 
			// timerFocus
			// 
			this.timerFocus.Enabled = true;
			this.timerFocus.Interval = 1;
			this.timerFocus.Tick += new System.EventHandler(this.timerFocus_Tick);
			// 
			// xLabelF
			// 
			this.xLabelF.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelF.Location = new System.Drawing.Point(3, 53);
			this.xLabelF.Name = "xLabelF";
			this.xLabelF.Size = new System.Drawing.Size(11, 14);
			this.xLabelF.TabIndex = 1;
			this.xLabelF.Text = "F";
			this.xLabelF.Tooltip = "Factor";
			// 
			// xTextBoxF
			// 
			this.xTextBoxF.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTableLayoutPanel.SetColumnSpan(this.xTextBoxF, 3);
			this.xTextBoxF.Location = new System.Drawing.Point(18, 50);
			this.xTextBoxF.Margin = new System.Windows.Forms.Padding(0);
			this.xTextBoxF.Name = "xTextBoxF";
			this.xTextBoxF.Size = new System.Drawing.Size(240, 20);
			this.xTextBoxF.TabIndex = 3;
			this.xTextBoxF.KeyDown += new System.Windows.Forms.KeyEventHandler(this.xTextBoxF_KeyDown);
			// 
			// xButtonBalance
			// 
			this.xButtonBalance.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xButtonBalance.Location = new System.Drawing.Point(258, 49);
			this.xButtonBalance.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonBalance.Name = "xButtonBalance";
			this.xButtonBalance.Size = new System.Drawing.Size(75, 23);
			this.xButtonBalance.TabIndex = 5;
			this.xButtonBalance.Text = "Balance";
			this.xButtonBalance.Tooltip = "Calculate surface as weight multiplied by the factor";
			this.xButtonBalance.UseVisualStyleBackColor = true;
			this.xButtonBalance.Click += new System.EventHandler(this.xButtonBalance_Click);
			// 
			// PopupSurface
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.xTableLayoutPanel);
			this.MinimumSize = new System.Drawing.Size(300, 60);
			this.Name = "PopupSurface";
			this.Size = new System.Drawing.Size(343, 120);
			this.Closed += new System.EventHandler(this.PopupSurface_Closed);
			this.SizeChanged += new System.EventHandler(this.PopupSurface_SizeChanged);
			this.xTableLayoutPanel.ResumeLayout(false);
			this.xTableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion 

		private XTableLayoutPanel xTableLayoutPanel;
		private XLabel xLabelA;
		private XTextBox xTextBoxA;
		private XLabel xLabelB;
		private XTextBox xTextBoxB;
		private XButton xButtonRectangle;
		private XTextBox xTextBoxD;
		private XTextBox xTextBoxH;
		private XLabel xLabelD;
		private XLabel xLabelH;
		private XButton xButtonCylinder;
		private System.Windows.Forms.Timer timerFocus;
		private XLabel xLabelF;
		private XTextBox xTextBoxF;
		private XButton xButtonBalance;
	}
}
