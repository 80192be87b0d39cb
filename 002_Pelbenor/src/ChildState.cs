using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Device state: carrier gas flow, valve or pump, atmospheric and gas pressure, IR cell
	/// temperature and the board's supply voltages. The static values are worked out from the
	/// board's readings on every status, on the serial thread, so the analysis threads and the
	/// automation link read them without the window; IsFlowOk gates every analysis.
	/// </summary>
	/// <remarks>
	/// Sources. Old board (Com): supplies and atmospheric pressure from the TP packet, -10 V and
	/// -15 V from ADC 14 and 15, flow from ADC 7, valve or pump from ADC 8 and the IR temperature
	/// voltage from ADC 4 (the CS2000 uses the newer inputs 9, 11, 10 and 13 instead), the TC cell
	/// temperature voltage from ADC 5. New board (PelbenorCom): the channel map of PelbenorCom,
	/// flow 26, valve voltage 27, pump flow 28, gas pressure 25, IR temperature 10; supplies and
	/// atmospheric pressure from the internal ADC answer, on version 2 boards from channels 16 to
	/// 20, and -10 V and -15 V from ADC 14 and 15.
	/// </remarks>
	public class ChildState : FormChild
	{
		/// <summary>
		/// What a model shows. The single values come first; a model's entry combines them.
		/// ShowItems adds and removes them, so models can add values for their cells.
		/// </summary>
		[Flags]
		public enum Item
		{
			None = 0,
			// Values
			Flow = 1,
			Supply = 2,
			Pressure = 4,
			PressureSensor = 8,
			IRT = 16,
			IRTV = 32,
			TCTV = 64,
			Pump = 128,
			Valve = 256,
			/// <summary>
			/// The old board's newer inputs for flow, valve, pump and IR temperature.
			/// </summary>
			NewInputs = 512,
			// Models
			CHS500 = Flow | Supply | Pressure | IRTV | Valve,
			CHS501 = Flow | Supply | Pressure | IRT | Valve,
			CHS502 = Flow | Supply | Pressure | IRT | Valve,
			CS2000 = Flow | Supply | Pressure | IRTV | Valve | NewInputs,
			CS2001 = Flow | Supply | Pressure | IRT | Valve,
			CS2002 = Flow | Supply | Pressure | PressureSensor | IRT | Valve,
			H500 = Flow | Supply | Pressure | Valve,
			H501 = Flow | Supply | Pressure | Valve,
			H502 = Flow | Supply | Pressure | Valve,
			OH901 = Flow | Supply | Pressure | IRT | Valve,
		}

		/// <summary>
		/// The flow sensor may differ this much, as a part of NormalFlow, from NormalFlow.
		/// </summary>
		private const double _flowTolerance = 0.1;

		/// <summary>
		/// The carrier flow is within range: the pump's flow within DevicePumpValveMin..Max for a
		/// pump, otherwise the flow sensor within NormalFlow ± 10 %. False until the first status.
		/// </summary>
		public static bool IsFlowOk = false;
		/// <summary>
		/// kPa; 100 until the board reports it.
		/// </summary>
		public static double AtmosphericPressure = 100;
		/// <summary>
		/// Gas pressure in bar.
		/// </summary>
		public static double PressureSensor = double.NaN;
		public static double Tpp24 = double.NaN;
		public static double Tpp15 = double.NaN;
		public static double Tpp10 = double.NaN;
		public static double Tpp5 = double.NaN;
		public static double Tpm10 = double.NaN;
		public static double Tpm15 = double.NaN;
		/// <summary>
		/// IR cell temperature in °C (new board) and its sensor voltage.
		/// </summary>
		public static double IRT = double.NaN;
		public static double IRTV = double.NaN;
		/// <summary>
		/// Pump flow sensor voltage and the flow in l/h worked out with DevicePumpValveK and B.
		/// </summary>
		public static double PumpFlowV = double.NaN;
		public static double PumpFlowLH = double.NaN;
		/// <summary>
		/// Valve voltage worked out with DevicePumpValveK and B, OK within DevicePumpValveMin..Max.
		/// </summary>
		public static double ValveVoltage = double.NaN;
		public static bool IsValveVoltageOk = true;

		private static ChildState _instance = null;
		private static Item _items = Item.None;
		private static double _flowV = double.NaN;
		private static double _tctv = double.NaN;
		private static double _tpp12 = double.NaN;
		private static double _tpm12 = double.NaN;

		public ChildState()
		{
			InitializeComponent();
			Lng.ParentAdd(this, components);
			if (!App.IsLng) return;

			_instance = this;
			ToolbarIcon = Res.GetIcon("Childs.State.ico");
			Pelbenor.Layout.RegisterWindow(this);
			if (Devices.IsOldCom)
			{
				Com.ComEventUnsafe += Com_ComEventUnsafe;
				Com.ComEvent += Redraw;
			}
			else
			{
				PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
				PelbenorCom.AdcIntUpdated += PelbenorCom_AdcIntUpdated;
				PelbenorCom.StatusUpdated += Redraw;
			}
			VisibleChanged += ChildState_VisibleChanged;
			ShowItemsInvoked();
		}

		public static void ShowItems(Item show, Item hide = Item.None)
		{
			_items |= show;
			_items &= ~hide;
			if (_instance.InvokeRequired) _instance.BeginInvoke(new MethodInvoker(_instance.ShowItemsInvoked));
			else _instance.ShowItemsInvoked();
		}

		#region Values

		private static bool IsShown(Item item)
		{
			return (_items & item) != 0;
		}

		/// <summary>
		/// The board's pressure sensor gives (0.1518 + V / V5) / 0.010591 kPa for V volts with
		/// V5 volts supply, as the internal ADC answer works it out.
		/// </summary>
		private static double Pressure(double volts, double supply)
		{
			return (0.1518 + volts / supply) / 0.010591;
		}

		/// <summary>
		/// Works out flow, valve, pump and the OK flags from the sensor voltages.
		/// </summary>
		private static void Calculate(double flowV, double valveV, double pumpV)
		{
			Common.IDevice device = (Common.IDevice)Devices.Current.GetConfig();
			double normalFlow = Devices.Current.GetConfig().NormalFlow;
			_flowV = flowV;
			PumpFlowV = pumpV;
			PumpFlowLH = device.DevicePumpValveK * pumpV + device.DevicePumpValveB;
			ValveVoltage = device.DevicePumpValveK * valveV + device.DevicePumpValveB;
			IsValveVoltageOk = !IsShown(Item.Valve) || (ValveVoltage >= device.DevicePumpValveMin && ValveVoltage <= device.DevicePumpValveMax);
			if (IsShown(Item.Pump)) IsFlowOk = PumpFlowLH >= device.DevicePumpValveMin && PumpFlowLH <= device.DevicePumpValveMax;
			else IsFlowOk = Math.Abs(flowV - normalFlow) <= normalFlow * _flowTolerance;
		}

		/// <summary>
		/// Runs on the serial thread for every packet of the old board. The board sends its
		/// supplies only on request, so they are asked for on every 20th status while no analysis
		/// runs, as the models of the new board do.
		/// </summary>
		private static void Com_ComEventUnsafe()
		{
			if (Com.PacketType == 2)
			{
				Tpp24 = Com.AdcInternal[Com.IAdcTpp24];
				Tpp15 = Com.AdcInternal[Com.IAdcTpp15];
				Tpp10 = Com.AdcInternal[Com.IAdcTpp10];
				Tpp5 = Com.AdcInternal[Com.IAdcTpp5];
				AtmosphericPressure = Com.AdcInternal[Com.IAdcPressure];
				return;
			}
			bool cs2000 = IsShown(Item.NewInputs);
			Tpm10 = Com.Adc[Com.AdcTpm10];
			Tpm15 = Com.Adc[Com.AdcTpm15];
			IRTV = Com.Adc[cs2000 ? Com.AdcIRTVNew : Com.AdcIRTV];
			_tctv = Com.Adc[Com.AdcTCTV];
			Calculate(Com.Adc[cs2000 ? Com.AdcFlowNew : Com.AdcFlow],
				Com.Adc[cs2000 ? Com.AdcValveNew : Com.AdcValvePump],
				Com.Adc[cs2000 ? Com.AdcPumpNew : Com.AdcValvePump]);
			if (!Analysis.IsRunning && Com.Counter % 20 == 0) Com.SendGetTp();
		}

		/// <summary>
		/// Runs on the serial thread for every status of the new board.
		/// </summary>
		private static void PelbenorCom_StatusUpdatedUnsafe()
		{
			double[] adc = PelbenorCom.Adc;
			if (PelbenorCom.IsVersion2)
			{
				Tpp24 = adc[PelbenorCom.AdcTpp24];
				Tpp5 = adc[PelbenorCom.AdcTpp5];
				_tpp12 = adc[PelbenorCom.AdcTpp12];
				_tpm12 = adc[PelbenorCom.AdcTpm12];
				AtmosphericPressure = Pressure(adc[PelbenorCom.AdcAtmosphericPressure], adc[PelbenorCom.AdcTpp5]);
				// Version 2 boards have no -10 V and -15 V supplies.
				Tpm10 = Tpm15 = double.NaN;
			}
			else
			{
				// The 3.x board sends the old board's sixteen channels, the supplies at 14 and 15 and
				// the sensors where the old board's newer models have them; 16-31 never come.
				Tpm10 = adc[14];
				Tpm15 = adc[15];
				IRTV = adc[Com.AdcIRTVNew];
				IRT = IRTV * 100 - 273;
				Calculate(adc[Com.AdcFlowNew], adc[Com.AdcValveNew], adc[Com.AdcPumpNew]);
				return;
			}
			// A gauge sensor of 10 V for 1 bar.
			PressureSensor = adc[PelbenorCom.AdcPressureSensor] / 10;
			IRTV = adc[PelbenorCom.AdcIRTemperature];
			// The IR cell's sensor gives 10 mV per kelvin, like the board's reference sensor.
			IRT = IRTV * 100 - 273;
			Calculate(adc[PelbenorCom.AdcValveFlow], adc[PelbenorCom.AdcValveV], adc[PelbenorCom.AdcPumpFlow]);
		}

		/// <summary>
		/// The internal ADC answer of the new board, on the UI thread.
		/// </summary>
		private static void PelbenorCom_AdcIntUpdated()
		{
			Tpp24 = PelbenorCom.AdcInternal[PelbenorCom.IAdcTpp24];
			Tpp15 = PelbenorCom.AdcInternal[PelbenorCom.IAdcTpp15];
			Tpp10 = PelbenorCom.AdcInternal[PelbenorCom.IAdcTpp10];
			Tpp5 = PelbenorCom.AdcInternal[PelbenorCom.IAdcTpp5];
			AtmosphericPressure = PelbenorCom.AdcInternal[PelbenorCom.IAdcPressure];
		}

		#endregion

		#region Window

		private void ShowItemsInvoked()
		{
			bool version2 = !Devices.IsOldCom && PelbenorCom.IsVersion2;
			ShowRow(labelFlow, labelFlowValue, IsShown(Item.Flow) && !IsShown(Item.Pump));
			ShowRow(labelPump, labelPumpValue, IsShown(Item.Pump));
			ShowRow(labelValve, labelValveValue, IsShown(Item.Valve));
			ShowRow(labelPressure, labelPressureValue, IsShown(Item.Pressure));
			ShowRow(labelPressureSensor, labelPressureSensorValue, IsShown(Item.PressureSensor));
			ShowRow(labelIRT, labelIRTValue, IsShown(Item.IRT));
			ShowRow(labelIRTV, labelIRTVValue, IsShown(Item.IRTV));
			ShowRow(labelTCTV, labelTCTVValue, IsShown(Item.TCTV));
			ShowRow(labelTpp24, labelTpp24Value, IsShown(Item.Supply));
			ShowRow(labelTpp15, labelTpp15Value, IsShown(Item.Supply) && !version2);
			ShowRow(labelTpp12, labelTpp12Value, IsShown(Item.Supply) && version2);
			ShowRow(labelTpp10, labelTpp10Value, IsShown(Item.Supply) && !version2);
			ShowRow(labelTpp5, labelTpp5Value, IsShown(Item.Supply));
			ShowRow(labelTpm10, labelTpm10Value, IsShown(Item.Supply) && !version2);
			ShowRow(labelTpm12, labelTpm12Value, IsShown(Item.Supply) && version2);
			ShowRow(labelTpm15, labelTpm15Value, IsShown(Item.Supply) && !version2);
			Redraw();
		}

		private static void ShowRow(Label caption, Label value, bool visible)
		{
			caption.Visible = value.Visible = visible;
		}

		private static void ShowValue(Label label, string text, bool ok)
		{
			label.Text = text;
			label.ForeColor = ok ? SystemColors.ControlText : Color.Red;
		}

		private static string Format(double value, string format, string unit)
		{
			return value.ToString(format, App.NumberFormat) + unit;
		}

		/// <summary>
		/// Shows the values with the ranges the automation link reports as well.
		/// </summary>
		private void Redraw()
		{
			if (!Visible) return;
			Common.IDevice device = (Common.IDevice)Devices.Current.GetConfig();
			double flowLH = _flowV / Devices.Current.GetConfig().NormalFlow * device.DeviceNormalFlow;
			ShowValue(labelFlowValue, Format(flowLH, "F0", " l/h") + " (" + Format(_flowV, "F3", Msg.Units.Volt) + ")", IsFlowOk);
			ShowValue(labelPumpValue, Format(PumpFlowLH, "F0", " l/h") + " (" + Format(PumpFlowV, "F3", Msg.Units.Volt) + ")", IsFlowOk);
			ShowValue(labelValveValue, Format(ValveVoltage, "F1", Msg.Units.Volt), IsValveVoltageOk);
			ShowValue(labelPressureValue, Format(AtmosphericPressure, "F1", " kPa"), AtmosphericPressure > 90.0 && AtmosphericPressure < 110.0);
			ShowValue(labelPressureSensorValue, Format(PressureSensor, "F3", " " + Msg.Units.Bar), true);
			ShowValue(labelIRTValue, Format(IRT, "F1", " " + Msg.Units.Grad) + " (" + Format(IRTV, "F3", Msg.Units.Volt) + ")", IRT > device.DeviceIRTMin && IRT < device.DeviceIRTMax);
			ShowValue(labelIRTVValue, Format(IRTV, "F3", Msg.Units.Volt), IRTV > 3.25 && IRTV < 7.25);
			ShowValue(labelTCTVValue, Format(_tctv, "F3", Msg.Units.Volt), true);
			ShowValue(labelTpp24Value, Format(Tpp24, "F2", Msg.Units.Volt), Tpp24 > 23.0 && Tpp24 < 25.0);
			ShowValue(labelTpp15Value, Format(Tpp15, "F2", Msg.Units.Volt), Tpp15 > 14.0 && Tpp15 < 16.0);
			ShowValue(labelTpp12Value, Format(_tpp12, "F2", Msg.Units.Volt), true);
			ShowValue(labelTpp10Value, Format(Tpp10, "F2", Msg.Units.Volt), Tpp10 > 9.0 && Tpp10 < 11.0);
			ShowValue(labelTpp5Value, Format(Tpp5, "F2", Msg.Units.Volt), Tpp5 > 4.5 && Tpp5 < 5.5);
			ShowValue(labelTpm10Value, Format(Tpm10, "F2", Msg.Units.Volt), Tpm10 > -11.0 && Tpm10 < -9.0);
			ShowValue(labelTpm12Value, Format(_tpm12, "F2", Msg.Units.Volt), true);
			ShowValue(labelTpm15Value, Format(Tpm15, "F2", Msg.Units.Volt), Tpm15 > -16.0 && Tpm15 < -14.0);
		}

		private void ChildState_VisibleChanged(object sender, EventArgs e)
		{
			Redraw();
		}

		#endregion

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private TableLayoutPanel tableLayoutPanel;
		private Label labelFlow;
		private Label labelFlowValue;
		private Label labelPump;
		private Label labelPumpValue;
		private Label labelValve;
		private Label labelValveValue;
		private Label labelPressure;
		private Label labelPressureValue;
		private Label labelPressureSensor;
		private Label labelPressureSensorValue;
		private Label labelIRT;
		private Label labelIRTValue;
		private Label labelIRTV;
		private Label labelIRTVValue;
		private Label labelTCTV;
		private Label labelTCTVValue;
		private Label labelTpp24;
		private Label labelTpp24Value;
		private Label labelTpp15;
		private Label labelTpp15Value;
		private Label labelTpp12;
		private Label labelTpp12Value;
		private Label labelTpp10;
		private Label labelTpp10Value;
		private Label labelTpp5;
		private Label labelTpp5Value;
		private Label labelTpm10;
		private Label labelTpm10Value;
		private Label labelTpm12;
		private Label labelTpm12Value;
		private Label labelTpm15;
		private Label labelTpm15Value;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Adds a caption and its value in the next row.
		/// </summary>
		private void AddRow(Label caption, Label value, string name, string text)
		{
			caption.Anchor = AnchorStyles.Left;
			caption.AutoSize = true;
			caption.Name = "label" + name;
			caption.Text = text;
			value.Anchor = AnchorStyles.Left;
			value.AutoSize = true;
			value.Name = "label" + name + "Value";
			int row = this.tableLayoutPanel.RowCount++;
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.Controls.Add(caption, 0, row);
			this.tableLayoutPanel.Controls.Add(value, 1, row);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tableLayoutPanel = new TableLayoutPanel();
			this.labelFlow = new Label();
			this.labelFlowValue = new Label();
			this.labelPump = new Label();
			this.labelPumpValue = new Label();
			this.labelValve = new Label();
			this.labelValveValue = new Label();
			this.labelPressure = new Label();
			this.labelPressureValue = new Label();
			this.labelPressureSensor = new Label();
			this.labelPressureSensorValue = new Label();
			this.labelIRT = new Label();
			this.labelIRTValue = new Label();
			this.labelIRTV = new Label();
			this.labelIRTVValue = new Label();
			this.labelTCTV = new Label();
			this.labelTCTVValue = new Label();
			this.labelTpp24 = new Label();
			this.labelTpp24Value = new Label();
			this.labelTpp15 = new Label();
			this.labelTpp15Value = new Label();
			this.labelTpp12 = new Label();
			this.labelTpp12Value = new Label();
			this.labelTpp10 = new Label();
			this.labelTpp10Value = new Label();
			this.labelTpp5 = new Label();
			this.labelTpp5Value = new Label();
			this.labelTpm10 = new Label();
			this.labelTpm10Value = new Label();
			this.labelTpm12 = new Label();
			this.labelTpm12Value = new Label();
			this.labelTpm15 = new Label();
			this.labelTpm15Value = new Label();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoScroll = true;
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.Padding = new Padding(3);
			this.tableLayoutPanel.RowCount = 0;
			this.AddRow(this.labelFlow, this.labelFlowValue, "Flow", "Flow");
			this.AddRow(this.labelPump, this.labelPumpValue, "Pump", "Pump flow");
			this.AddRow(this.labelValve, this.labelValveValue, "Valve", "Valve voltage");
			this.AddRow(this.labelPressure, this.labelPressureValue, "Pressure", "Atmospheric pressure");
			this.AddRow(this.labelPressureSensor, this.labelPressureSensorValue, "PressureSensor", "Gas pressure");
			this.AddRow(this.labelIRT, this.labelIRTValue, "IRT", "IR temperature");
			this.AddRow(this.labelIRTV, this.labelIRTVValue, "IRTV", "IR temperature (V)");
			this.AddRow(this.labelTCTV, this.labelTCTVValue, "TCTV", "TC temperature (V)");
			this.AddRow(this.labelTpp24, this.labelTpp24Value, "Tpp24", "+24 V");
			this.AddRow(this.labelTpp15, this.labelTpp15Value, "Tpp15", "+15 V");
			this.AddRow(this.labelTpp12, this.labelTpp12Value, "Tpp12", "+12 V");
			this.AddRow(this.labelTpp10, this.labelTpp10Value, "Tpp10", "+10 V");
			this.AddRow(this.labelTpp5, this.labelTpp5Value, "Tpp5", "+5 V");
			this.AddRow(this.labelTpm10, this.labelTpm10Value, "Tpm10", "-10 V");
			this.AddRow(this.labelTpm12, this.labelTpm12Value, "Tpm12", "-12 V");
			this.AddRow(this.labelTpm15, this.labelTpm15Value, "Tpm15", "-15 V");
			// 
			// ChildState
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(260, 320);
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "ChildState";
			((Form)this).Text = "Device state";
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
