/*
 * Edits the balance's serial port, line settings, packet length and request and tare commands, and
 * lets a request be tried before they are kept. Settings builds a new Balance from the fields on
 * each read, so Test, the enabling of Test and OK all use what the fields show at that moment. A
 * test reply returns through the static Balance.StatusUpdated event, joined in the constructor and
 * left in FormClosed. On OK the result goes to the profile when the form was opened without
 * arguments; otherwise the caller reads Settings.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Edits the balance's port, line settings and commands. Test sends the request command with
	/// the settings as they stand in the dialog, through Balance's own request, and shows the
	/// reply.
	/// </summary>
	public class FormBalance : Form
	{
		/// <summary>
		/// True when the dialog edits the profile's settings itself (start-up window).
		/// </summary>
		private bool _profile = false;

		/// <summary>
		/// Edits the profile's balance settings and stores them on OK.
		/// </summary>
		public FormBalance() : this(Profile.Instance.BalanceSettings)
		{
			// Set after the chained constructor has filled the fields; huttonOk_Click uses it to
			// decide whether OK writes to Profile.Instance.
			_profile = true;
		}

		public FormBalance(Balance settings)
		{
			InitializeComponent();
			// The empty first entry lets the port be cleared from the list; Settings trims the
			// text, so a port of only blanks is stored empty too.
			comboBoxPort.Items.Add("");
			for (int i = 1; i <= 20; i++) comboBoxPort.Items.Add("COM" + i);
			comboBoxBaudRate.Items.AddRange(new object[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 });
			// The byte sizes are boxed as byte so the (byte) unboxing cast in Settings works; a
			// boxed int would throw InvalidCastException there.
			comboBoxByteSize.Items.AddRange(new object[] { (byte)5, (byte)6, (byte)7, (byte)8 });
			comboBoxParity.Items.AddRange(new object[] { Parity.None, Parity.Odd, Parity.Even, Parity.Mark, Parity.Space });
			comboBoxStopBits.Items.AddRange(new object[] { StopBits.One, StopBits.OnePointFive, StopBits.Two });
			comboBoxFlowControl.Items.AddRange(new object[] { Balance.FlowControlEnum.None, Balance.FlowControlEnum.Hardware });

			comboBoxPort.Text = settings.ComPort;
			comboBoxBaudRate.Text = settings.BaudRate.ToString();
			comboBoxByteSize.SelectedItem = settings.ByteSize;
			comboBoxParity.SelectedItem = settings.Parity;
			comboBoxStopBits.SelectedItem = settings.StopBits;
			comboBoxFlowControl.SelectedItem = settings.FlowControl;
			xTextBoxPacketLength.SetInt(settings.PacketLength);
			textBoxRequest.Text = settings.CommandRequest;
			textBoxTare.Text = settings.CommandTare;

			Lng.ParentAdd(this, components);
			// When App.IsLng is false the constructor ends after registering the form, so no icon
			// is set and StatusUpdated is not joined; the unsubscribe in FormClosed is then a
			// no-op.
			if (!App.IsLng) return;

			Icon = App.Icon;
			// Before the main window exists nobody passes balance replies to the UI thread, so the
			// dialog does it for its test.
			if (FormMain.Instance == null) Balance.SetInvoke(this);
			Balance.StatusUpdated += Balance_StatusUpdated;
		}

		/// <summary>
		/// New settings taken from the fields. Fields that do not hold a valid value keep the
		/// defaults of Balance.
		/// </summary>
		public Balance Settings
		{
			get
			{
				Balance settings = new Balance();
				int baudRate;
				settings.ComPort = comboBoxPort.Text.Trim();
				// For example, a baud rate text of "96OO" fails TryParse and keeps the default,
				// and a packet length of 0 or less is ignored the same way.
				if (int.TryParse(comboBoxBaudRate.Text, out baudRate)) settings.BaudRate = baudRate;
				if (comboBoxByteSize.SelectedItem != null) settings.ByteSize = (byte)comboBoxByteSize.SelectedItem;
				if (comboBoxParity.SelectedItem != null) settings.Parity = (Parity)comboBoxParity.SelectedItem;
				if (comboBoxStopBits.SelectedItem != null) settings.StopBits = (StopBits)comboBoxStopBits.SelectedItem;
				if (comboBoxFlowControl.SelectedItem != null) settings.FlowControl = (Balance.FlowControlEnum)comboBoxFlowControl.SelectedItem;
				if (xTextBoxPacketLength.IsIntOk && xTextBoxPacketLength.GetInt > 0) settings.PacketLength = xTextBoxPacketLength.GetInt;
				settings.CommandRequest = textBoxRequest.Text;
				settings.CommandTare = textBoxTare.Text;
				return settings;
			}
		}

		#region Events

		private void Balance_StatusUpdated()
		{
			labelWeight.Text = Balance.BalanceWeight;
			// Runs when the balance reports: the reply is shown, and Test comes back on only if
			// the fields still allow a request.
			buttonTest.Enabled = Settings.CanRequest;
		}

		private void buttonTest_Click(object sender, EventArgs e)
		{
			// Test stays off until StatusUpdated arrives, so the button cannot send a second
			// request while one is pending; Communicate runs on a Balance built from the fields,
			// not on stored settings.
			buttonTest.Enabled = false;
			labelWeight.Text = "...";
			Settings.Communicate(false);
		}

		private void settings_Changed(object sender, EventArgs e)
		{
			// Wired only to the port and request texts, so only changes there re-evaluate
			// CanRequest.
			buttonTest.Enabled = Settings.CanRequest;
		}

		private void huttonOk_Click(object sender, EventArgs e)
		{
			if (_profile) Profile.Instance.BalanceSettings = Settings;
			DialogResult = DialogResult.OK;
		}

		private void huttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void hutton_HelpEvent(object sender, string id)
		{
			string s = Lngo.Txt(id);
			statusBar.Text = s;
			toolTip.SetToolTip(sender as Control, s);
		}

		private void FormBalance_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Leaving matters because the event is static: a closed form left subscribed would
			// stay reachable and keep getting updates.
			Balance.StatusUpdated -= Balance_StatusUpdated;
			Lng.ParentDelete(this);
		}

		#endregion

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private TableLayoutPanel tableLayoutPanel;
		private Label labelPort;
		private Label labelBaudRate;
		private Label labelByteSize;
		private Label labelParity;
		private Label labelStopBits;
		private Label labelFlowControl;
		private Label labelPacketLength;
		private Label labelRequest;
		private Label labelTare;
		private ComboBox comboBoxPort;
		private ComboBox comboBoxBaudRate;
		private ComboBox comboBoxByteSize;
		private ComboBox comboBoxParity;
		private ComboBox comboBoxStopBits;
		private ComboBox comboBoxFlowControl;
		private XTextBox xTextBoxPacketLength;
		private TextBox textBoxRequest;
		private TextBox textBoxTare;
		private Button buttonTest;
		private Label labelWeight;
		private FlowLayoutPanel panelButtons;
		private Hutton huttonOk;
		private Hutton huttonCancel;
		private StatusBar statusBar;
		private ToolTip toolTip;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Adds one caption and its field in the next row of the table.
		/// </summary>
		private void AddField(Label label, string name, string text, Control field, int row)
		{
			label.Anchor = AnchorStyles.Left;
			label.AutoSize = true;
			label.Name = "label" + name;
			label.Text = text;
			field.Dock = DockStyle.Fill;
			field.TabIndex = row;
			this.tableLayoutPanel.Controls.Add(label, 0, row);
			this.tableLayoutPanel.Controls.Add(field, 1, row);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tableLayoutPanel = new TableLayoutPanel();
			this.labelPort = new Label();
			this.labelBaudRate = new Label();
			this.labelByteSize = new Label();
			this.labelParity = new Label();
			this.labelStopBits = new Label();
			this.labelFlowControl = new Label();
			this.labelPacketLength = new Label();
			this.labelRequest = new Label();
			this.labelTare = new Label();
			this.comboBoxPort = new ComboBox();
			this.comboBoxBaudRate = new ComboBox();
			this.comboBoxByteSize = new ComboBox();
			this.comboBoxParity = new ComboBox();
			this.comboBoxStopBits = new ComboBox();
			this.comboBoxFlowControl = new ComboBox();
			this.xTextBoxPacketLength = new XTextBox();
			this.textBoxRequest = new TextBox();
			this.textBoxTare = new TextBox();
			this.buttonTest = new Button();
			this.labelWeight = new Label();
			this.panelButtons = new FlowLayoutPanel();
			this.huttonOk = new Hutton();
			this.huttonCancel = new Hutton();
			this.statusBar = new StatusBar();
			this.toolTip = new ToolTip(this.components);
			this.tableLayoutPanel.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.Padding = new Padding(6);
			this.tableLayoutPanel.RowCount = 10;
			this.tableLayoutPanel.TabIndex = 0;
			this.AddField(this.labelPort, "Port", "Port (empty: no balance)", this.comboBoxPort, 0);
			this.AddField(this.labelBaudRate, "BaudRate", "Baud rate", this.comboBoxBaudRate, 1);
			this.AddField(this.labelByteSize, "ByteSize", "Data bits", this.comboBoxByteSize, 2);
			this.AddField(this.labelParity, "Parity", "Parity", this.comboBoxParity, 3);
			this.AddField(this.labelStopBits, "StopBits", "Stop bits", this.comboBoxStopBits, 4);
			this.AddField(this.labelFlowControl, "FlowControl", "Flow control", this.comboBoxFlowControl, 5);
			this.AddField(this.labelPacketLength, "PacketLength", "Packet length", this.xTextBoxPacketLength, 6);
			this.AddField(this.labelRequest, "Request", "Request command (# listens)", this.textBoxRequest, 7);
			this.AddField(this.labelTare, "Tare", "Tare command", this.textBoxTare, 8);
			this.tableLayoutPanel.Controls.Add(this.buttonTest, 0, 9);
			this.tableLayoutPanel.Controls.Add(this.labelWeight, 1, 9);
			// 
			// comboBoxPort
			// 
			this.comboBoxPort.Name = "comboBoxPort";
			this.comboBoxPort.TextChanged += new EventHandler(this.settings_Changed);
			// 
			// comboBoxBaudRate
			// 
			this.comboBoxBaudRate.Name = "comboBoxBaudRate";
			// 
			// comboBoxByteSize
			// 
			this.comboBoxByteSize.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxByteSize.Name = "comboBoxByteSize";
			// 
			// comboBoxParity
			// 
			this.comboBoxParity.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxParity.Name = "comboBoxParity";
			// 
			// comboBoxStopBits
			// 
			this.comboBoxStopBits.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxStopBits.Name = "comboBoxStopBits";
			// 
			// comboBoxFlowControl
			// 
			this.comboBoxFlowControl.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxFlowControl.Name = "comboBoxFlowControl";
			// 
			// xTextBoxPacketLength
			// 
			this.xTextBoxPacketLength.Name = "xTextBoxPacketLength";
			// 
			// textBoxRequest
			// 
			this.textBoxRequest.Name = "textBoxRequest";
			this.textBoxRequest.TextChanged += new EventHandler(this.settings_Changed);
			// 
			// textBoxTare
			// 
			this.textBoxTare.Name = "textBoxTare";
			// 
			// buttonTest
			// 
			this.buttonTest.AutoSize = true;
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.TabIndex = 9;
			this.buttonTest.Text = "Test";
			this.buttonTest.Click += new EventHandler(this.buttonTest_Click);
			// 
			// labelWeight
			// 
			this.labelWeight.Anchor = AnchorStyles.Left;
			this.labelWeight.AutoSize = true;
			this.labelWeight.Name = "labelWeight";
			// 
			// panelButtons
			// 
			this.panelButtons.AutoSize = true;
			this.panelButtons.Controls.Add(this.huttonCancel);
			this.panelButtons.Controls.Add(this.huttonOk);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.FlowDirection = FlowDirection.RightToLeft;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Padding = new Padding(3);
			this.panelButtons.TabIndex = 1;
			// 
			// huttonOk
			// 
			this.huttonOk.Name = "huttonOk";
			this.huttonOk.TabIndex = 0;
			this.huttonOk.Text = "OK";
			this.huttonOk.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonOk.Click += new EventHandler(this.huttonOk_Click);
			// 
			// huttonCancel
			// 
			this.huttonCancel.Name = "huttonCancel";
			this.huttonCancel.TabIndex = 1;
			this.huttonCancel.Text = "Cancel";
			this.huttonCancel.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonCancel.Click += new EventHandler(this.huttonCancel_Click);
			// 
			// statusBar
			// 
			this.statusBar.Name = "statusBar";
			this.statusBar.SizingGrip = false;
			// 
			// toolTip
			// 
			this.toolTip.Tag = "ToolTip";
			// 
			// FormBalance
			// 
			this.AcceptButton = this.huttonOk;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this.huttonCancel;
			this.ClientSize = new Size(360, 340);
			this.Controls.Add(this.tableLayoutPanel);
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.statusBar);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBalance";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Balance";
			this.FormClosed += new FormClosedEventHandler(this.FormBalance_FormClosed);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
