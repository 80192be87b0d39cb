/*
 * Each read and each command goes to Com when Devices.IsOldCom is set and to PelbenorCom
 * otherwise, and this check is repeated at every call. The constructor builds the output boxes,
 * hides the controls the board lacks and subscribes to the board's events. Board_StatusUpdated
 * then redraws the boxes and the read-outs from the board's latest values. Clicks only send
 * commands and wait for the board to report back. PwmTest is set by every hand-sent PWM and
 * cleared only by the Zero button.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Board test window: shows inputs, outputs, ADC, DAC and internal voltages of the board
	/// (Com on the old board, PelbenorCom on the new one) and lets a service user switch single
	/// outputs, set the DAC and the heater PWM by hand, store the power-on outputs in the EEPROM
	/// and calibrate the PWM readings.
	/// </summary>
	public class ChildComTest : FormChild
	{
		/// <summary>
		/// Switches the com*.csv and unicom*.csv logs of Com and PelbenorCom in the profile folder.
		/// </summary>
		public static bool IsLog = false;

		/// <summary>
		/// True while the heater PWM is set by hand here; the models then leave the PWM and the
		/// outputs tied to it alone until Zero ends the test.
		/// </summary>
		public static bool PwmTest = false;

		private CheckBox[] _outputs;

		public ChildComTest()
		{
			InitializeComponent();
			// There is one box per output bit, 24 in all; Tag holds the bit index that checkbox
			// click turns into a mask. AutoCheck is off, so a click does not tick the box; Checked
			// is set only by Board_StatusUpdated.
			_outputs = new CheckBox[24];
			for (int i = 0; i < _outputs.Length; i++)
			{
				_outputs[i] = new CheckBox();
				_outputs[i].AutoCheck = false;
				_outputs[i].AutoSize = true;
				_outputs[i].Name = "checkBoxOutput" + i;
				_outputs[i].Tag = i;
				_outputs[i].Text = i.ToString();
				_outputs[i].Click += new EventHandler(this.checkBoxOutput_Click);
				flowLayoutPanelOutputs.Controls.Add(_outputs[i]);
			}
			foreach (XTextBox box in new XTextBox[] { xTextBoxDac0, xTextBoxDac1, xTextBoxDac2, xTextBoxDac3, xTextBoxPwmI, xTextBoxPwmU, xTextBoxPwmP, xTextBoxCalibrateI, xTextBoxCalibrateU, xTextBoxCalibrateP })
				box.SetDouble();
			xTextBoxPwmMax.SetInt(255);
			xTextBoxEEPROMAddress.SetInt();
			xTextBoxEEPROMValue.SetInt();

			Lng.ParentAdd(this, components);
			// When App.IsLng is false the constructor stops here, so the window gets no icon, no
			// layout registration and no board events.
			if (!App.IsLng) return;

			ToolbarIcon = Res.GetIcon("Childs.ComTest.ico");
			Pelbenor.Layout.RegisterWindow(this);

			checkBoxLog.Checked = IsLog;
			// The old board has 16 outputs, no PWM and no EEPROM access beyond the power-on
			// outputs; the new board cannot clear an error.
			for (int i = 16; i < _outputs.Length; i++) _outputs[i].Visible = !Devices.IsOldCom && PelbenorCom.IsVersion2;
			groupBoxPwm.Visible = groupBoxCalibrate.Visible = !Devices.IsOldCom;
			huttonEEPROMRead.Visible = huttonEEPROMWrite.Visible = xTextBoxEEPROMAddress.Visible = xTextBoxEEPROMValue.Visible = !Devices.IsOldCom;
			huttonClearError.Visible = Devices.IsOldCom;

			// On the new board, the status and internal-ADC events both run the same full redraw,
			// and EEPROM reads fill the hex dump.
			if (Devices.IsOldCom) Com.ComEvent += Board_StatusUpdated;
			else
			{
				PelbenorCom.StatusUpdated += Board_StatusUpdated;
				PelbenorCom.AdcIntUpdated += Board_StatusUpdated;
				PelbenorCom.EEPROMUpdated += PelbenorCom_EEPROMUpdated;
			}
		}

		/// <summary>
		/// This is the output bitmask the active board last reported, not the state the boxes show.
		/// </summary>
		private uint Outputs
		{
			get { return Devices.IsOldCom ? Com.DigitalOutputs : PelbenorCom.DigitalOutputs; }
		}

		/// <summary>
		/// Converts a value in A, V or W into the squared raw value the board takes; the board's
		/// readings go the other way with the factors of the profile.
		/// </summary>
		private static int PwmRaw(XTextBox box, double factor)
		{
			// Example: 2 A with a factor of 0.1 gives 4 / 0.01 = 400. The cast truncates toward
			// zero. An invalid box sends 0, which leaves that quantity free;
			// huttonPowerCalibrate_Click undoes the squaring with Math.Sqrt.
			return box.IsDoubleOk ? (int)(Math.Pow(box.GetDouble, 2) / Math.Pow(factor, 2)) : 0;
		}

		/// <summary>
		/// Sends a PWM by hand; a limit of 0 leaves that quantity free.
		/// </summary>
		private void SendPwm(bool i, bool u, bool p)
		{
			// This is set before the command goes out, so the models leave the PWM alone from this
			// moment on.
			PwmTest = true;
			PelbenorCom.SendPwm(
				i ? PwmRaw(xTextBoxPwmI, Profile.Instance.HeaterPwmIFactor) : 0,
				u ? PwmRaw(xTextBoxPwmU, Profile.Instance.HeaterPwmUFactor) : 0,
				p ? PwmRaw(xTextBoxPwmP, Profile.Instance.HeaterPwmPFactor) : 0,
				xTextBoxPwmMax.GetInt);
		}

		private void Board_StatusUpdated()
		{
			// The board events keep arriving while the window is hidden; skipping them avoids
			// rebuilding text nobody sees.
			if (!Visible) return;
			uint outputs = Outputs;
			// Bit i of the mask ticks box i, so 0x05 ticks boxes 0 and 2. Boxes 16 to 23 are
			// updated even while hidden.
			for (int i = 0; i < _outputs.Length; i++) _outputs[i].Checked = (outputs & (1u << i)) != 0;

			StringBuilder s = new StringBuilder();
			double[] adc = Devices.IsOldCom ? Com.Adc : PelbenorCom.Adc;
			double[] dac = Devices.IsOldCom ? Com.Dac : PelbenorCom.Dac;
			double[] internals = Devices.IsOldCom ? Com.AdcInternal : PelbenorCom.AdcInternal;
			s.AppendLine("Counter " + (Devices.IsOldCom ? Com.Counter : PelbenorCom.Counter));
			// The inputs are cast to ushort, so only their low 16 bits are shown.
			s.AppendLine("Inputs " + App.BitString((ushort)(Devices.IsOldCom ? Com.DigitalInputs : PelbenorCom.DigitalInputs)));
			for (int i = 0; i < adc.Length; i++) s.AppendLine(string.Format(App.NumberFormat, "ADC{0} {1:F4}", i, adc[i]));
			for (int i = 0; i < dac.Length; i++) s.AppendLine(string.Format(App.NumberFormat, "DAC{0} {1:F3}", i, dac[i]));
			for (int i = 0; i < internals.Length; i++) s.AppendLine(string.Format(App.NumberFormat, "TP{0} {1:F3}", i, internals[i]));
			// PWM, set points and thermocouple values exist only on the new board.
			if (!Devices.IsOldCom)
			{
				s.AppendLine(string.Format(App.NumberFormat, "PWM {0}/{1} zero {2}", PelbenorCom.PwmNow, PelbenorCom.PwmMax, PelbenorCom.PwmZero));
				s.AppendLine(string.Format(App.NumberFormat, "I {0} ({1:F2}) / {2} ({3:F2})", PelbenorCom.PwmINow, PelbenorCom.PwmINowA, PelbenorCom.PwmISet, PelbenorCom.PwmISetA));
				s.AppendLine(string.Format(App.NumberFormat, "U {0} ({1:F2}) / {2} ({3:F2})", PelbenorCom.PwmUNow, PelbenorCom.PwmUNowV, PelbenorCom.PwmUSet, PelbenorCom.PwmUSetV));
				s.AppendLine(string.Format(App.NumberFormat, "P {0} ({1:F2}) / {2} ({3:F2})", PelbenorCom.PwmPNow, PelbenorCom.PwmPNowW, PelbenorCom.PwmPSet, PelbenorCom.PwmPSetW));
				s.AppendLine(string.Format(App.NumberFormat, "TRef {0:F1} TCouple {1:F1}", PelbenorCom.TRef, PelbenorCom.TCouple));
			}
			textBoxValues.Text = s.ToString();
		}

		private void PelbenorCom_EEPROMUpdated()
		{
			StringBuilder s = new StringBuilder();
			byte[] eeprom = PelbenorCom.EEPROM;
			// Each line holds 16 bytes after a three-digit hex address, so the third line starts
			// "020:". The k check keeps a short last line from reading past the array.
			for (int i = 0; i < eeprom.Length; i += 16)
			{
				s.Append(i.ToString("X3") + ":");
				for (int k = i; k < i + 16 && k < eeprom.Length; k++) s.Append(" " + eeprom[k].ToString("X2"));
				s.AppendLine();
			}
			textBoxEEPROM.Text = s.ToString();
		}

		#region Events

		private void hutton_HelpEvent(object sender, string id)
		{
			string s = Lngo.Txt(id);
			FormMain.Status = s;
			toolTip.SetToolTip(sender as Control, s);
		}

		/// <summary>
		/// The box follows the board's echo of the outputs, so a click only sends the change.
		/// </summary>
		private void checkBoxOutput_Click(object sender, EventArgs e)
		{
			// Example: Tag 5 gives the mask 0x20. If that bit is clear, the first mask switches it
			// on; otherwise the second switches it off.
			uint bit = 1u << (int)(sender as CheckBox).Tag;
			bool on = (Outputs & bit) == 0;
			if (Devices.IsOldCom) Com.SendDigitalOutputs(on ? bit : 0, on ? 0 : bit);
			else PelbenorCom.SetOut(on ? bit : 0, on ? 0 : bit);
		}

		private void checkBoxLog_CheckedChanged(object sender, EventArgs e)
		{
			IsLog = checkBoxLog.Checked;
		}

		private void huttonClearError_Click(object sender, EventArgs e)
		{
			Com.SendClearError();
		}

		private void huttonGetTp_Click(object sender, EventArgs e)
		{
			if (Devices.IsOldCom) Com.SendGetTp();
			else PelbenorCom.SendAdcInternal();
		}

		private void huttonDac_Click(object sender, EventArgs e)
		{
			// All four DAC values go out together, even if only one box was edited.
			double[] dac = new double[] { xTextBoxDac0.GetDouble, xTextBoxDac1.GetDouble, xTextBoxDac2.GetDouble, xTextBoxDac3.GetDouble };
			if (Devices.IsOldCom) Com.SendSetDac(dac);
			else PelbenorCom.SendSetDac(dac);
		}

		/// <summary>
		/// Stores the present outputs as the board's power-on outputs.
		/// </summary>
		private void huttonEEPROMOutputsSet_Click(object sender, EventArgs e)
		{
			uint outputs = Outputs;
			// The old board takes the full mask; a version 1 new board takes only the low 16 bits.
			if (Devices.IsOldCom) Com.SendEepromDigitalOutputs(outputs);
			else if (!PelbenorCom.IsVersion2) PelbenorCom.SendStoreOutputs((ushort)outputs);
			else
			{
				// Version 2 boards keep the 24 power-on outputs in EEPROM bytes 0 to 2.
				PelbenorCom.StoreEEPROM(0, (byte)outputs);
				// Example: outputs 0x012345 are stored as 0x45, 0x23 and 0x01.
				PelbenorCom.StoreEEPROM(1, (byte)(outputs >> 8));
				PelbenorCom.StoreEEPROM(2, (byte)(outputs >> 16));
				// The read-back refreshes the dump so the stored bytes can be checked.
				PelbenorCom.ReadEEPROM();
			}
		}

		private void huttonEEPROMRead_Click(object sender, EventArgs e)
		{
			PelbenorCom.ReadEEPROM();
		}

		private void huttonEEPROMWrite_Click(object sender, EventArgs e)
		{
			// Addresses are checked against the EEPROM array from the last read, so while it is
			// empty every address fails. A bad field gets the focus and nothing is sent.
			if (!xTextBoxEEPROMAddress.IsIntOk || xTextBoxEEPROMAddress.GetInt < 0 || xTextBoxEEPROMAddress.GetInt >= PelbenorCom.EEPROM.Length)
			{
				xTextBoxEEPROMAddress.Focus();
				return;
			}
			if (!xTextBoxEEPROMValue.IsIntOk || xTextBoxEEPROMValue.GetInt < 0 || xTextBoxEEPROMValue.GetInt > 255)
			{
				xTextBoxEEPROMValue.Focus();
				return;
			}
			PelbenorCom.StoreEEPROM(xTextBoxEEPROMAddress.GetInt, (byte)xTextBoxEEPROMValue.GetInt);
			// Reading back after the write shows whether the byte took.
			PelbenorCom.ReadEEPROM();
		}

		private void huttonPwmI_Click(object sender, EventArgs e)
		{
			// The I, U and P buttons each send a single limit and leave the other two at 0, which
			// means free.
			SendPwm(true, false, false);
		}

		private void huttonPwmU_Click(object sender, EventArgs e)
		{
			SendPwm(false, true, false);
		}

		private void huttonPwmP_Click(object sender, EventArgs e)
		{
			SendPwm(false, false, true);
		}

		private void huttonPwmSet_Click(object sender, EventArgs e)
		{
			SendPwm(true, true, true);
		}

		private void huttonPwmZero_Click(object sender, EventArgs e)
		{
			// This sends zero limits and a zero maximum, then hands the PWM back to the models.
			PelbenorCom.SendPwm(0, 0, 0, 0);
			PwmTest = false;
		}

		/// <summary>
		/// Takes the current, voltage and power measured at the heater while the PWM runs and sets
		/// the factors so that the board's readings show the same. Empty fields leave their factor.
		/// </summary>
		private void huttonPowerCalibrate_Click(object sender, EventArgs e)
		{
			// Example: a measured 2 A at a raw reading of 400 gives 2 / sqrt(400) = 0.1. A raw
			// value of 0 skips the division and keeps the factor.
			if (xTextBoxCalibrateI.IsDoubleOk && PelbenorCom.PwmINow > 0) Profile.Instance.HeaterPwmIFactor = xTextBoxCalibrateI.GetDouble / Math.Sqrt(PelbenorCom.PwmINow);
			if (xTextBoxCalibrateU.IsDoubleOk && PelbenorCom.PwmUNow > 0) Profile.Instance.HeaterPwmUFactor = xTextBoxCalibrateU.GetDouble / Math.Sqrt(PelbenorCom.PwmUNow);
			if (xTextBoxCalibrateP.IsDoubleOk && PelbenorCom.PwmPNow > 0) Profile.Instance.HeaterPwmPFactor = xTextBoxCalibrateP.GetDouble / Math.Sqrt(PelbenorCom.PwmPNow);
		}

		#endregion

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private FlowLayoutPanel flowLayoutPanel;
		private GroupBox groupBoxOutputs;
		private FlowLayoutPanel flowLayoutPanelOutputs;
		private GroupBox groupBoxBoard;
		private FlowLayoutPanel flowLayoutPanelBoard;
		private CheckBox checkBoxLog;
		private Hutton huttonClearError;
		private Hutton huttonGetTp;
		private Hutton huttonEEPROMOutputsSet;
		private Hutton huttonEEPROMRead;
		private Hutton huttonEEPROMWrite;
		private XTextBox xTextBoxEEPROMAddress;
		private XTextBox xTextBoxEEPROMValue;
		private GroupBox groupBoxDac;
		private FlowLayoutPanel flowLayoutPanelDac;
		private XTextBox xTextBoxDac0;
		private XTextBox xTextBoxDac1;
		private XTextBox xTextBoxDac2;
		private XTextBox xTextBoxDac3;
		private Hutton huttonDac;
		private GroupBox groupBoxPwm;
		private TableLayoutPanel tableLayoutPanelPwm;
		private Label labelPwmI;
		private Label labelPwmU;
		private Label labelPwmP;
		private Label labelPwmMax;
		private XTextBox xTextBoxPwmI;
		private XTextBox xTextBoxPwmU;
		private XTextBox xTextBoxPwmP;
		private XTextBox xTextBoxPwmMax;
		private Hutton huttonPwmI;
		private Hutton huttonPwmU;
		private Hutton huttonPwmP;
		private Hutton huttonPwmSet;
		private Hutton huttonPwmZero;
		private GroupBox groupBoxCalibrate;
		private TableLayoutPanel tableLayoutPanelCalibrate;
		private Label labelCalibrateI;
		private Label labelCalibrateU;
		private Label labelCalibrateP;
		private XTextBox xTextBoxCalibrateI;
		private XTextBox xTextBoxCalibrateU;
		private XTextBox xTextBoxCalibrateP;
		private Hutton huttonPowerCalibrate;
		private TextBox textBoxValues;
		private TextBox textBoxEEPROM;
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
		/// The Setup helpers set the properties the designer would otherwise repeat for every
		/// control.
		/// </summary>
		private void SetupButton(Hutton button, string name, string text, EventHandler click)
		{
			button.Name = name;
			button.Text = text;
			button.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			button.Click += click;
		}

		private void SetupBox(XTextBox box, string name)
		{
			box.Name = name;
			box.Width = 60;
		}

		private void SetupLabel(Label label, string name, string text)
		{
			label.Anchor = AnchorStyles.Left;
			label.AutoSize = true;
			label.Name = name;
			label.Text = text;
		}

		/// <summary>
		/// The content panel sits at (6, 18) inside the group; both shrink to fit their controls.
		/// </summary>
		private void SetupGroup(GroupBox group, Panel content, string name, string text)
		{
			content.AutoSize = true;
			content.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			group.AutoSize = true;
			group.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			group.Controls.Add(content);
			group.Name = name;
			group.Text = text;
			content.Location = new Point(6, 18);
		}

		/// <summary>
		/// The Fill panel is added before the right and bottom read-outs, so those dock first and
		/// the groups get the space that is left.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.flowLayoutPanel = new FlowLayoutPanel();
			this.groupBoxOutputs = new GroupBox();
			this.flowLayoutPanelOutputs = new FlowLayoutPanel();
			this.groupBoxBoard = new GroupBox();
			this.flowLayoutPanelBoard = new FlowLayoutPanel();
			this.checkBoxLog = new CheckBox();
			this.huttonClearError = new Hutton();
			this.huttonGetTp = new Hutton();
			this.huttonEEPROMOutputsSet = new Hutton();
			this.huttonEEPROMRead = new Hutton();
			this.huttonEEPROMWrite = new Hutton();
			this.xTextBoxEEPROMAddress = new XTextBox();
			this.xTextBoxEEPROMValue = new XTextBox();
			this.groupBoxDac = new GroupBox();
			this.flowLayoutPanelDac = new FlowLayoutPanel();
			this.xTextBoxDac0 = new XTextBox();
			this.xTextBoxDac1 = new XTextBox();
			this.xTextBoxDac2 = new XTextBox();
			this.xTextBoxDac3 = new XTextBox();
			this.huttonDac = new Hutton();
			this.groupBoxPwm = new GroupBox();
			this.tableLayoutPanelPwm = new TableLayoutPanel();
			this.labelPwmI = new Label();
			this.labelPwmU = new Label();
			this.labelPwmP = new Label();
			this.labelPwmMax = new Label();
			this.xTextBoxPwmI = new XTextBox();
			this.xTextBoxPwmU = new XTextBox();
			this.xTextBoxPwmP = new XTextBox();
			this.xTextBoxPwmMax = new XTextBox();
			this.huttonPwmI = new Hutton();
			this.huttonPwmU = new Hutton();
			this.huttonPwmP = new Hutton();
			this.huttonPwmSet = new Hutton();
			this.huttonPwmZero = new Hutton();
			this.groupBoxCalibrate = new GroupBox();
			this.tableLayoutPanelCalibrate = new TableLayoutPanel();
			this.labelCalibrateI = new Label();
			this.labelCalibrateU = new Label();
			this.labelCalibrateP = new Label();
			this.xTextBoxCalibrateI = new XTextBox();
			this.xTextBoxCalibrateU = new XTextBox();
			this.xTextBoxCalibrateP = new XTextBox();
			this.huttonPowerCalibrate = new Hutton();
			this.textBoxValues = new TextBox();
			this.textBoxEEPROM = new TextBox();
			this.toolTip = new ToolTip(this.components);
			this.SuspendLayout();
			// 
			// flowLayoutPanel: the groups, beside the read-outs
			// 
			this.flowLayoutPanel.AutoScroll = true;
			this.flowLayoutPanel.Controls.Add(this.groupBoxOutputs);
			this.flowLayoutPanel.Controls.Add(this.groupBoxBoard);
			this.flowLayoutPanel.Controls.Add(this.groupBoxDac);
			this.flowLayoutPanel.Controls.Add(this.groupBoxPwm);
			this.flowLayoutPanel.Controls.Add(this.groupBoxCalibrate);
			this.flowLayoutPanel.Dock = DockStyle.Fill;
			this.flowLayoutPanel.FlowDirection = FlowDirection.TopDown;
			this.flowLayoutPanel.Name = "flowLayoutPanel";
			this.flowLayoutPanel.WrapContents = false;
			// 
			// groupBoxOutputs: the bit boxes are added by the constructor
			// 
			this.SetupGroup(this.groupBoxOutputs, this.flowLayoutPanelOutputs, "groupBoxOutputs", "Outputs");
			this.flowLayoutPanelOutputs.AutoSize = false;
			this.flowLayoutPanelOutputs.Size = new Size(430, 72);
			this.flowLayoutPanelOutputs.Name = "flowLayoutPanelOutputs";
			// 
			// groupBoxBoard
			// 
			this.SetupGroup(this.groupBoxBoard, this.flowLayoutPanelBoard, "groupBoxBoard", "Board");
			this.flowLayoutPanelBoard.AutoSize = false;
			this.flowLayoutPanelBoard.Size = new Size(430, 64);
			this.flowLayoutPanelBoard.Name = "flowLayoutPanelBoard";
			this.flowLayoutPanelBoard.Controls.Add(this.checkBoxLog);
			this.flowLayoutPanelBoard.Controls.Add(this.huttonClearError);
			this.flowLayoutPanelBoard.Controls.Add(this.huttonGetTp);
			this.flowLayoutPanelBoard.Controls.Add(this.huttonEEPROMOutputsSet);
			this.flowLayoutPanelBoard.Controls.Add(this.huttonEEPROMRead);
			this.flowLayoutPanelBoard.Controls.Add(this.xTextBoxEEPROMAddress);
			this.flowLayoutPanelBoard.Controls.Add(this.xTextBoxEEPROMValue);
			this.flowLayoutPanelBoard.Controls.Add(this.huttonEEPROMWrite);
			this.checkBoxLog.AutoSize = true;
			this.checkBoxLog.Name = "checkBoxLog";
			this.checkBoxLog.Text = "Log";
			this.checkBoxLog.CheckedChanged += new EventHandler(this.checkBoxLog_CheckedChanged);
			this.SetupButton(this.huttonClearError, "huttonClearError", "Clear error", new EventHandler(this.huttonClearError_Click));
			this.SetupButton(this.huttonGetTp, "huttonGetTp", "Get TP", new EventHandler(this.huttonGetTp_Click));
			this.SetupButton(this.huttonEEPROMOutputsSet, "huttonEEPROMOutputsSet", "Store outputs", new EventHandler(this.huttonEEPROMOutputsSet_Click));
			this.huttonEEPROMOutputsSet.Width = 100;
			this.SetupButton(this.huttonEEPROMRead, "huttonEEPROMRead", "Read EEPROM", new EventHandler(this.huttonEEPROMRead_Click));
			this.huttonEEPROMRead.Width = 100;
			this.SetupBox(this.xTextBoxEEPROMAddress, "xTextBoxEEPROMAddress");
			this.SetupBox(this.xTextBoxEEPROMValue, "xTextBoxEEPROMValue");
			this.SetupButton(this.huttonEEPROMWrite, "huttonEEPROMWrite", "Write", new EventHandler(this.huttonEEPROMWrite_Click));
			// 
			// groupBoxDac
			// 
			this.SetupGroup(this.groupBoxDac, this.flowLayoutPanelDac, "groupBoxDac", "DAC (V)");
			this.flowLayoutPanelDac.Name = "flowLayoutPanelDac";
			this.flowLayoutPanelDac.Controls.Add(this.xTextBoxDac0);
			this.flowLayoutPanelDac.Controls.Add(this.xTextBoxDac1);
			this.flowLayoutPanelDac.Controls.Add(this.xTextBoxDac2);
			this.flowLayoutPanelDac.Controls.Add(this.xTextBoxDac3);
			this.flowLayoutPanelDac.Controls.Add(this.huttonDac);
			this.SetupBox(this.xTextBoxDac0, "xTextBoxDac0");
			this.SetupBox(this.xTextBoxDac1, "xTextBoxDac1");
			this.SetupBox(this.xTextBoxDac2, "xTextBoxDac2");
			this.SetupBox(this.xTextBoxDac3, "xTextBoxDac3");
			this.SetupButton(this.huttonDac, "huttonDac", "Set", new EventHandler(this.huttonDac_Click));
			// 
			// groupBoxPwm
			// 
			this.SetupGroup(this.groupBoxPwm, this.tableLayoutPanelPwm, "groupBoxPwm", "PWM");
			this.tableLayoutPanelPwm.ColumnCount = 3;
			this.tableLayoutPanelPwm.Name = "tableLayoutPanelPwm";
			this.tableLayoutPanelPwm.Controls.Add(this.labelPwmI, 0, 0);
			this.tableLayoutPanelPwm.Controls.Add(this.xTextBoxPwmI, 1, 0);
			this.tableLayoutPanelPwm.Controls.Add(this.huttonPwmI, 2, 0);
			this.tableLayoutPanelPwm.Controls.Add(this.labelPwmU, 0, 1);
			this.tableLayoutPanelPwm.Controls.Add(this.xTextBoxPwmU, 1, 1);
			this.tableLayoutPanelPwm.Controls.Add(this.huttonPwmU, 2, 1);
			this.tableLayoutPanelPwm.Controls.Add(this.labelPwmP, 0, 2);
			this.tableLayoutPanelPwm.Controls.Add(this.xTextBoxPwmP, 1, 2);
			this.tableLayoutPanelPwm.Controls.Add(this.huttonPwmP, 2, 2);
			this.tableLayoutPanelPwm.Controls.Add(this.labelPwmMax, 0, 3);
			this.tableLayoutPanelPwm.Controls.Add(this.xTextBoxPwmMax, 1, 3);
			this.tableLayoutPanelPwm.Controls.Add(this.huttonPwmSet, 0, 4);
			this.tableLayoutPanelPwm.Controls.Add(this.huttonPwmZero, 1, 4);
			this.SetupLabel(this.labelPwmI, "labelPwmI", "I (A)");
			this.SetupLabel(this.labelPwmU, "labelPwmU", "U (V)");
			this.SetupLabel(this.labelPwmP, "labelPwmP", "P (W)");
			this.SetupLabel(this.labelPwmMax, "labelPwmMax", "Max (0..255)");
			this.SetupBox(this.xTextBoxPwmI, "xTextBoxPwmI");
			this.SetupBox(this.xTextBoxPwmU, "xTextBoxPwmU");
			this.SetupBox(this.xTextBoxPwmP, "xTextBoxPwmP");
			this.SetupBox(this.xTextBoxPwmMax, "xTextBoxPwmMax");
			this.SetupButton(this.huttonPwmI, "huttonPwmI", "I", new EventHandler(this.huttonPwmI_Click));
			this.SetupButton(this.huttonPwmU, "huttonPwmU", "U", new EventHandler(this.huttonPwmU_Click));
			this.SetupButton(this.huttonPwmP, "huttonPwmP", "P", new EventHandler(this.huttonPwmP_Click));
			this.SetupButton(this.huttonPwmSet, "huttonPwmSet", "Set", new EventHandler(this.huttonPwmSet_Click));
			this.SetupButton(this.huttonPwmZero, "huttonPwmZero", "Zero", new EventHandler(this.huttonPwmZero_Click));
			// 
			// groupBoxCalibrate
			// 
			this.SetupGroup(this.groupBoxCalibrate, this.tableLayoutPanelCalibrate, "groupBoxCalibrate", "Power calibration (measured)");
			this.tableLayoutPanelCalibrate.ColumnCount = 2;
			this.tableLayoutPanelCalibrate.Name = "tableLayoutPanelCalibrate";
			this.tableLayoutPanelCalibrate.Controls.Add(this.labelCalibrateI, 0, 0);
			this.tableLayoutPanelCalibrate.Controls.Add(this.xTextBoxCalibrateI, 1, 0);
			this.tableLayoutPanelCalibrate.Controls.Add(this.labelCalibrateU, 0, 1);
			this.tableLayoutPanelCalibrate.Controls.Add(this.xTextBoxCalibrateU, 1, 1);
			this.tableLayoutPanelCalibrate.Controls.Add(this.labelCalibrateP, 0, 2);
			this.tableLayoutPanelCalibrate.Controls.Add(this.xTextBoxCalibrateP, 1, 2);
			this.tableLayoutPanelCalibrate.Controls.Add(this.huttonPowerCalibrate, 0, 3);
			this.SetupLabel(this.labelCalibrateI, "labelCalibrateI", "I (A)");
			this.SetupLabel(this.labelCalibrateU, "labelCalibrateU", "U (V)");
			this.SetupLabel(this.labelCalibrateP, "labelCalibrateP", "P (W)");
			this.SetupBox(this.xTextBoxCalibrateI, "xTextBoxCalibrateI");
			this.SetupBox(this.xTextBoxCalibrateU, "xTextBoxCalibrateU");
			this.SetupBox(this.xTextBoxCalibrateP, "xTextBoxCalibrateP");
			this.SetupButton(this.huttonPowerCalibrate, "huttonPowerCalibrate", "Calibrate", new EventHandler(this.huttonPowerCalibrate_Click));
			// 
			// textBoxValues: board read-outs, refreshed on every status
			// 
			this.textBoxValues.Dock = DockStyle.Right;
			this.textBoxValues.Font = new Font(FontFamily.GenericMonospace, 8F);
			this.textBoxValues.Multiline = true;
			this.textBoxValues.Name = "textBoxValues";
			this.textBoxValues.ReadOnly = true;
			this.textBoxValues.ScrollBars = ScrollBars.Vertical;
			this.textBoxValues.Width = 230;
			// 
			// textBoxEEPROM: dump of the last EEPROM read
			// 
			this.textBoxEEPROM.Dock = DockStyle.Bottom;
			this.textBoxEEPROM.Font = new Font(FontFamily.GenericMonospace, 8F);
			this.textBoxEEPROM.Height = 90;
			this.textBoxEEPROM.Multiline = true;
			this.textBoxEEPROM.Name = "textBoxEEPROM";
			this.textBoxEEPROM.ReadOnly = true;
			this.textBoxEEPROM.ScrollBars = ScrollBars.Vertical;
			// 
			// toolTip
			// 
			this.toolTip.Tag = "ToolTip";
			// 
			// ChildComTest
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(700, 520);
			this.Controls.Add(this.flowLayoutPanel);
			this.Controls.Add(this.textBoxValues);
			this.Controls.Add(this.textBoxEEPROM);
			this.Name = "ChildComTest";
			((Form)this).Text = "COM test";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
