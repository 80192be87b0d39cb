/*
 * A WinForms child window that shows the heater regulator's state and plots temperature, PWM and
 * current over time. The constructor subscribes to two status events: the unsafe one only runs
 * Heater.Regulate, while the other refreshes labels, tooltips and the gauge and, while recording
 * is enabled, appends one point to each series and redraws. The three point lists are shared by
 * that handler, GraphDraw and the Clear menu item. The autozoom choice is kept in a FormState
 * object taken from the profile.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static Pelbenor.Common;
using System.Xml.Serialization;

namespace Pelbenor
{
	public class ChildHeater : FormChild
	{
		/// <summary>
		/// Set in the constructor, so it refers to the most recently constructed window.
		/// </summary>
		static ChildHeater _instance;
		/// <summary>
		/// Replaced in the constructor by the profile's state object, and the autozoom handler
		/// writes Zoom into whichever object is held here.
		/// </summary>
		FormState _state = new FormState();

		/// <summary>
		/// Parallel series, one point per recorded status update, with x set to the point's index
		/// divided by 2; the seventh point (index 6) lands at x = 3.
		/// </summary>
		ArrayList _graphT = new ArrayList();
		ArrayList _graphPWM = new ArrayList();
		ArrayList _graphI = new ArrayList();

		System.ComponentModel.IContainer components = null;
		private GroupBox groupBoxHeater;
		private Sensor sensorTemperature;
		private Label labelTemperatureSetpoint;
		private GroupBox groupBoxTemperature;
		private Label labelTemperature;
		private GroupBox groupBoxPowerUser;
		private GroupBox groupBoxGraph;
		private GraphNew graph;
		private ToolTip toolTip;
    private Label labelTcouple;
    private Label labelTref;
    private Label label5;
    private Label labelSlope;
    private Label label9;
    private Timer timerDisabled;
    private Label label2;
    private Label labelPWM;
    private Label labelTCType;
    private ContextMenuStrip contextMenuStripGraph;
    private ToolStripMenuItem enabledToolStripMenuItem;
    private ToolStripMenuItem autozoomToolStripMenuItem;
    private ToolStripMenuItem clearToolStripMenuItem;
    private Label labelHeaterP;
    private Label label4;
    private Label labelHeaterD;
    private Label labelHeaterI;
    private Label label7;
    private Label label3;
    private Label labelHeaterCD;
    private Label labelHeaterCI;
    private Label labelHeaterCP;
    private Label label6;
    private Label labelCPWM;
    private Label labelHeaterCE;
    private Label labelHeaterE;
    private Label label1;
    private GroupBox groupBoxInfo;
    private Label label14;
    private Label label13;
    private Label label10;
    private Label label12;
    private Label label11;
    private Label label8;
    private XCheckBox xCheckBoxMaxthermoAutotune;

		//-----------------------------------
		public ChildHeater()
		{
			InitializeComponent();
			
			_instance = this;
			ToolbarIcon = Res.GetIcon("Childs.Heater.ico");
			Pelbenor.Layout.RegisterWindow(this);
			// Read after InitializeComponent so the menu item below can reflect the stored Zoom
			// value.
			_state = Profile.Instance.ChildHeaterState;

			autozoomToolStripMenuItem.Checked = _state.Zoom;

			PelbenorCom.StatusUpdated += PelbenorCom_StatusUpdated;
			PelbenorCom.StatusUpdatedUnsafe += PelbenorCom_StatusUpdatedUnsafe;
			ConfigBase.Changed += ConfigBase_ConfigChanged;

			// Below PowerUser level the info, graph and detail boxes and the gauge are hidden,
			// leaving only the setpoint and temperature labels inside groupBoxHeater.
			if (App.UserLevel < (int)UserType.PowerUser)
			{
				groupBoxInfo.Visible
					= groupBoxGraph.Visible
					= groupBoxPowerUser.Visible = false;
				sensorTemperature.Visible = false;

				groupBoxHeater.AutoSize = true;
			}

			labelTCType.Text = Devices.TCTypeText;
      // The C-prefixed current values are shown only when the current device config implements
      // IHeaterCurrent.
      labelHeaterCD.Visible = labelHeaterCI.Visible = labelHeaterCP.Visible = labelCPWM.Visible = labelHeaterCE.Visible = Devices.Current.GetConfig() is IHeaterCurrent;
			// The three colours match the series order used in GraphDraw: temperature, PWM, then
			// current.
			graph.Setup(620.0f, 1100.0f,
				new double[] { 1.0f, 10.0f, 60.0f, 600.0f, 3600.0f },	// x scale
				new double[] { 1.0f, 10.0f, 100.0f, 1000.0f },	// y scale
				new Color[] { Color.Black, Color.Red, Color.Green }, // colors
				Lngo.Txt("ChildHeater.ortX"),
        Lngo.Txt("ChildHeater.ortY"));


			// Draws the initially empty series, subject to the same enabled check as later draws.
			GraphDraw();
		}

		private void ConfigBase_ConfigChanged()
		{
			// Any configuration change resets the heater state.
			Heater.Reset();
		}

		/// <summary>
		/// With force set, the series are pushed to the graph even while recording is disabled, so
		/// Clear can show the emptied lists; zooming happens whenever Zoom is on, whether or not
		/// points were pushed.
		/// </summary>
		private void GraphDraw(bool force = false)
		{
			if(enabledToolStripMenuItem.Checked || force)
				graph.Points = new PointF[][]{
					(PointF[])_graphT.ToArray(typeof(PointF)),
					(PointF[])_graphPWM.ToArray(typeof(PointF)),
					(PointF[])_graphI.ToArray(typeof(PointF)),
				};
		
			if(_state.Zoom)
				graph.ZoomToContent();
		}

		/// <summary>
		/// Runs regulation only and touches no controls; display work stays in
		/// PelbenorCom_StatusUpdated.
		/// </summary>
		void PelbenorCom_StatusUpdatedUnsafe()
		{
			Heater.Regulate();
		}

		void PelbenorCom_StatusUpdated()
		{
      // A negative instantaneous temperature is shown as "-"; otherwise the averaged value is
      // shown with no decimals.
      if (Heater.Temperature < 0) labelTemperature.Text = "-"; else labelTemperature.Text = Heater.AverageTemperature.ToString("F0", App.NumberFormat);

			if (Profile.Instance.IsMaxthermo)
			{
				labelTemperatureSetpoint.Text = Maxthermo.Instance.Setpoint.ToString();

				labelHeaterP.Text = "{0:0.####}".F(Maxthermo.Instance.PID_P);
				labelHeaterI.Text = "{0:0.####}".F(Maxthermo.Instance.PID_I);
				labelHeaterD.Text = "{0:0.####}".F(Maxthermo.Instance.PID_D);

				xCheckBoxMaxthermoAutotune.Visible = true;
				xCheckBoxMaxthermoAutotune.Checked = Maxthermo.Instance.AutoTune;
			}
			else
			{
				labelTemperatureSetpoint.Text = Heater.Setpoint.ToString();

				labelHeaterP.Text = (Heater.IsPx ? "*" : "") + Heater.P.ToString("0.0", App.NumberFormat);
				labelHeaterI.Text = (Heater.IsFrozenI ? "*" : "") + Heater.I.ToString("0.0", App.NumberFormat);
				labelHeaterD.Text = Heater.D.ToString("0.0", App.NumberFormat);

				xCheckBoxMaxthermoAutotune.Visible = false;
			}

			toolTip.SetToolTip(labelTemperatureSetpoint, Heater.Info);

			// The gauge spans setpoint ±5; a setpoint of 800 gives a range of 795 to 805.
			sensorTemperature.Init(Heater.Setpoint - 5, Heater.Setpoint + 5, Heater.Temperature);

			labelTref.Text = PelbenorCom.TRef.ToString("F1", App.NumberFormat);
			// The voltage shown depends on IsVersion2, which selects either a named ADC index or a
			// fixed one.
			toolTip.SetToolTip(labelTref, (PelbenorCom.IsVersion2 ? PelbenorCom.Adc[PelbenorCom.AdcTref].ToString("F3", App.NumberFormat) : PelbenorCom.Adc[8].ToString("F3", App.NumberFormat)) + Msg.Units.Volt);

			labelTcouple.Text = PelbenorCom.TCouple.ToString("F1", App.NumberFormat);
			toolTip.SetToolTip(labelTcouple,
				PelbenorCom.TCoupleOriginal.ToString("F1", App.NumberFormat) + " / "
				+ (PelbenorCom.IsVersion2 ? PelbenorCom.Adc[PelbenorCom.AdcFurnaceTemperature].ToString("F3", App.NumberFormat) : PelbenorCom.Adc[7].ToString("F3", App.NumberFormat)) + Msg.Units.Volt
				);
			labelSlope.Text = Heater.Slope.ToString("F1", App.NumberFormat);


			// A leading "*" marks that the heater is currently heating.
			labelPWM.Text = (Heater.IsHeating ? "*" : "") + Heater.Pwm.ToString("0.0", App.NumberFormat);
			labelHeaterE.Text = Heater.E.ToString("0.0", App.NumberFormat);



			labelCPWM.Text = Heater.CPwm.ToString("0.0", App.NumberFormat);
			labelHeaterCP.Text = Heater.CP.ToString("0.0", App.NumberFormat);
			labelHeaterCI.Text = Heater.CI.ToString("0.0", App.NumberFormat);
			labelHeaterCD.Text = Heater.CD.ToString("0.0", App.NumberFormat);
			labelHeaterCE.Text = Heater.CE.ToString("0.0", App.NumberFormat);


			if (enabledToolStripMenuItem.Checked)
			{
				_graphT.Add(new PointF(_graphT.Count / 2.0f, (float)Heater.Temperature));

				// NaN PWM and current readings are plotted as 0, while temperature is plotted as
				// is.
				_graphPWM.Add(new PointF(_graphPWM.Count / 2.0f,
					(float)(double.IsNaN(PelbenorCom.PwmNow) ? 0 : PelbenorCom.PwmNow)));

				_graphI.Add(new PointF(_graphI.Count / 2.0f,
					(float)(double.IsNaN(PelbenorCom.PwmINowA) ? 0 : PelbenorCom.PwmINowA)));

				GraphDraw();
			}

		}

		private void checkBoxGraphEnabled_CheckedChanged(object sender, EventArgs e)
		{
			GraphDraw();
		}

		private void graph_MouseMove(object sender, MouseEventArgs e)
		{
			var s = graph.GetMousePosition();
			// The tooltip is reassigned only when its text changes.
			if (toolTip.GetToolTip(graph) != s)
				toolTip.SetToolTip(graph, s);
		}

		private void sensor_MouseMove(object sender, MouseEventArgs e)
		{
			var j = (sender as Sensor).Mouse2X(e.X).ToString("F2", App.NumberFormat);
			if (j != toolTip.GetToolTip(sender as Control))
				toolTip.SetToolTip(sender as Control,
					j);
		}

		private void timerDisabled_Tick(object sender, EventArgs e)
		{
			// Each 500 ms tick toggles the title colour between red and normal while PWM testing
			// is active, which makes it blink, and restores the normal colour once testing stops.
			if (ChildComTest.PwmTest)
				groupBoxTemperature.ForeColor = ((groupBoxTemperature.ForeColor == Color.Red) ? SystemColors.ControlText : Color.Red);
			else if (groupBoxTemperature.ForeColor == Color.Red)
				groupBoxTemperature.ForeColor = (SystemColors.ControlText);
		}

		/// <summary>
		/// Fixes the XML type name used when this state is serialized.
		/// </summary>
		[XmlType("ChildHeater")]
		public class FormState
		{
			public bool Zoom = true;
		}


		private void autozoomToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			_state.Zoom = autozoomToolStripMenuItem.Checked;
			GraphDraw();
		}

		private void clearToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_graphT.Clear();
			_graphPWM.Clear();
			_graphI.Clear();
			GraphDraw(true);
		}

		private void contextMenuStripGraph_Opening(object sender, CancelEventArgs e)
		{
			// The context menu opens only when the graph allows it.
			e.Cancel = !graph.ShowContextMenu;
		}

    private void xCheckBoxMaxthermoAutotune_Click(object sender, EventArgs e)
    {
			// AutoCheck is off, so a click does not toggle the box; it asks Maxthermo for the
			// opposite of the current state, and the box is updated from
			// Maxthermo.Instance.AutoTune on the next status update.
			Maxthermo.Instance.SetAutotune(!xCheckBoxMaxthermoAutotune.Checked);
    }

		//---------------------------------
		protected override void Dispose(bool disposing)
		{
			// Only the config-change handler is detached here, before the components are disposed.
			if (disposing)
				ConfigBase.Changed -= ConfigBase_ConfigChanged;
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout from resources, wires the mouse, menu and click handlers, and starts
		/// timerDisabled at a 500 ms interval.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildHeater));
			this.groupBoxHeater = new System.Windows.Forms.GroupBox();
			this.groupBoxInfo = new System.Windows.Forms.GroupBox();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBoxTemperature = new System.Windows.Forms.GroupBox();
			this.labelTemperatureSetpoint = new System.Windows.Forms.Label();
			this.labelTemperature = new System.Windows.Forms.Label();
			this.sensorTemperature = new Pelbenor.Sensor();
			this.groupBoxPowerUser = new System.Windows.Forms.GroupBox();
			this.labelHeaterCE = new System.Windows.Forms.Label();
			this.labelHeaterCD = new System.Windows.Forms.Label();
			this.labelHeaterE = new System.Windows.Forms.Label();
			this.labelHeaterD = new System.Windows.Forms.Label();
			this.labelHeaterCI = new System.Windows.Forms.Label();
			this.labelTCType = new System.Windows.Forms.Label();
			this.labelSlope = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labelHeaterCP = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.labelHeaterI = new System.Windows.Forms.Label();
			this.labelTcouple = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.labelHeaterP = new System.Windows.Forms.Label();
			this.labelTref = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.labelCPWM = new System.Windows.Forms.Label();
			this.labelPWM = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.xCheckBoxMaxthermoAutotune = new Pelbenor.XCheckBox();
			this.groupBoxGraph = new System.Windows.Forms.GroupBox();
			this.graph = new Pelbenor.GraphNew();
			this.contextMenuStripGraph = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.enabledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.autozoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.timerDisabled = new System.Windows.Forms.Timer(this.components);
			this.groupBoxHeater.SuspendLayout();
			this.groupBoxInfo.SuspendLayout();
			this.groupBoxTemperature.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sensorTemperature)).BeginInit();
			this.groupBoxPowerUser.SuspendLayout();
			this.groupBoxGraph.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.graph)).BeginInit();
			this.contextMenuStripGraph.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxHeater
			// 
			resources.ApplyResources(this.groupBoxHeater, "groupBoxHeater");
			this.groupBoxHeater.Controls.Add(this.groupBoxInfo);
			this.groupBoxHeater.Controls.Add(this.groupBoxTemperature);
			this.groupBoxHeater.Controls.Add(this.groupBoxPowerUser);
			this.groupBoxHeater.Name = "groupBoxHeater";
			this.groupBoxHeater.TabStop = false;
			// 
			// groupBoxInfo
			// 
			this.groupBoxInfo.Controls.Add(this.label14);
			this.groupBoxInfo.Controls.Add(this.label13);
			this.groupBoxInfo.Controls.Add(this.label10);
			this.groupBoxInfo.Controls.Add(this.label12);
			this.groupBoxInfo.Controls.Add(this.label11);
			this.groupBoxInfo.Controls.Add(this.label8);
			resources.ApplyResources(this.groupBoxInfo, "groupBoxInfo");
			this.groupBoxInfo.Name = "groupBoxInfo";
			this.groupBoxInfo.TabStop = false;
			// 
			// label14
			// 
			this.label14.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// label13
			// 
			this.label13.ForeColor = System.Drawing.Color.Green;
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// label10
			// 
			this.label10.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label12
			// 
			this.label12.ForeColor = System.Drawing.Color.Red;
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// label11
			// 
			this.label11.ForeColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label8
			// 
			this.label8.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// groupBoxTemperature
			// 
			this.groupBoxTemperature.Controls.Add(this.labelTemperatureSetpoint);
			this.groupBoxTemperature.Controls.Add(this.labelTemperature);
			this.groupBoxTemperature.Controls.Add(this.sensorTemperature);
			resources.ApplyResources(this.groupBoxTemperature, "groupBoxTemperature");
			this.groupBoxTemperature.Name = "groupBoxTemperature";
			this.groupBoxTemperature.TabStop = false;
			// 
			// labelTemperatureSetpoint
			// 
			this.labelTemperatureSetpoint.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelTemperatureSetpoint, "labelTemperatureSetpoint");
			this.labelTemperatureSetpoint.Name = "labelTemperatureSetpoint";
			// 
			// labelTemperature
			// 
			this.labelTemperature.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelTemperature, "labelTemperature");
			this.labelTemperature.Name = "labelTemperature";
			// 
			// sensorTemperature
			// 
			resources.ApplyResources(this.sensorTemperature, "sensorTemperature");
			this.sensorTemperature.Name = "sensorTemperature";
			this.sensorTemperature.TabStop = false;
			this.sensorTemperature.MouseMove += new System.Windows.Forms.MouseEventHandler(this.sensor_MouseMove);
			// 
			// groupBoxPowerUser
			// 
			this.groupBoxPowerUser.Controls.Add(this.labelHeaterCE);
			this.groupBoxPowerUser.Controls.Add(this.labelHeaterCD);
			this.groupBoxPowerUser.Controls.Add(this.labelHeaterE);
			this.groupBoxPowerUser.Controls.Add(this.labelHeaterD);
			this.groupBoxPowerUser.Controls.Add(this.labelHeaterCI);
			this.groupBoxPowerUser.Controls.Add(this.labelTCType);
			this.groupBoxPowerUser.Controls.Add(this.labelSlope);
			this.groupBoxPowerUser.Controls.Add(this.label1);
			this.groupBoxPowerUser.Controls.Add(this.labelHeaterCP);
			this.groupBoxPowerUser.Controls.Add(this.label7);
			this.groupBoxPowerUser.Controls.Add(this.labelHeaterI);
			this.groupBoxPowerUser.Controls.Add(this.labelTcouple);
			this.groupBoxPowerUser.Controls.Add(this.label3);
			this.groupBoxPowerUser.Controls.Add(this.labelHeaterP);
			this.groupBoxPowerUser.Controls.Add(this.labelTref);
			this.groupBoxPowerUser.Controls.Add(this.label4);
			this.groupBoxPowerUser.Controls.Add(this.label6);
			this.groupBoxPowerUser.Controls.Add(this.labelCPWM);
			this.groupBoxPowerUser.Controls.Add(this.labelPWM);
			this.groupBoxPowerUser.Controls.Add(this.label9);
			this.groupBoxPowerUser.Controls.Add(this.label2);
			this.groupBoxPowerUser.Controls.Add(this.label5);
			this.groupBoxPowerUser.Controls.Add(this.xCheckBoxMaxthermoAutotune);
			resources.ApplyResources(this.groupBoxPowerUser, "groupBoxPowerUser");
			this.groupBoxPowerUser.Name = "groupBoxPowerUser";
			this.groupBoxPowerUser.TabStop = false;
			// 
			// labelHeaterCE
			// 
			this.labelHeaterCE.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelHeaterCE, "labelHeaterCE");
			this.labelHeaterCE.Name = "labelHeaterCE";
			// 
			// labelHeaterCD
			// 
			this.labelHeaterCD.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelHeaterCD, "labelHeaterCD");
			this.labelHeaterCD.Name = "labelHeaterCD";
			// 
			// labelHeaterE
			// 
			this.labelHeaterE.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelHeaterE, "labelHeaterE");
			this.labelHeaterE.Name = "labelHeaterE";
			// 
			// labelHeaterD
			// 
			this.labelHeaterD.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelHeaterD, "labelHeaterD");
			this.labelHeaterD.Name = "labelHeaterD";
			// 
			// labelHeaterCI
			// 
			this.labelHeaterCI.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelHeaterCI, "labelHeaterCI");
			this.labelHeaterCI.Name = "labelHeaterCI";
			// 
			// labelTCType
			// 
			this.labelTCType.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.labelTCType, "labelTCType");
			this.labelTCType.Name = "labelTCType";
			// 
			// labelSlope
			// 
			this.labelSlope.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelSlope, "labelSlope");
			this.labelSlope.Name = "labelSlope";
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// labelHeaterCP
			// 
			this.labelHeaterCP.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelHeaterCP, "labelHeaterCP");
			this.labelHeaterCP.Name = "labelHeaterCP";
			// 
			// label7
			// 
			this.label7.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// labelHeaterI
			// 
			this.labelHeaterI.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelHeaterI, "labelHeaterI");
			this.labelHeaterI.Name = "labelHeaterI";
			// 
			// labelTcouple
			// 
			this.labelTcouple.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelTcouple, "labelTcouple");
			this.labelTcouple.Name = "labelTcouple";
			// 
			// label3
			// 
			this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// labelHeaterP
			// 
			this.labelHeaterP.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelHeaterP, "labelHeaterP");
			this.labelHeaterP.Name = "labelHeaterP";
			// 
			// labelTref
			// 
			this.labelTref.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelTref, "labelTref");
			this.labelTref.Name = "labelTref";
			// 
			// label4
			// 
			this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label6
			// 
			this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// labelCPWM
			// 
			this.labelCPWM.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelCPWM, "labelCPWM");
			this.labelCPWM.Name = "labelCPWM";
			// 
			// labelPWM
			// 
			this.labelPWM.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelPWM, "labelPWM");
			this.labelPWM.Name = "labelPWM";
			// 
			// label9
			// 
			this.label9.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label5
			// 
			this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// xCheckBoxMaxthermoAutotune
			// 
			this.xCheckBoxMaxthermoAutotune.AutoCheck = false;
			resources.ApplyResources(this.xCheckBoxMaxthermoAutotune, "xCheckBoxMaxthermoAutotune");
			this.xCheckBoxMaxthermoAutotune.Name = "xCheckBoxMaxthermoAutotune";
			this.xCheckBoxMaxthermoAutotune.Tooltip = "Maxthermo auto-tune";
			this.xCheckBoxMaxthermoAutotune.UseVisualStyleBackColor = true;
			this.xCheckBoxMaxthermoAutotune.Click += new System.EventHandler(this.xCheckBoxMaxthermoAutotune_Click);
			// 
			// groupBoxGraph
			// 
			resources.ApplyResources(this.groupBoxGraph, "groupBoxGraph");
			this.groupBoxGraph.Controls.Add(this.graph);
			this.groupBoxGraph.Name = "groupBoxGraph";
			this.groupBoxGraph.TabStop = false;
			// 
			// graph
			// 
			resources.ApplyResources(this.graph, "graph");
			this.graph.BackColor = System.Drawing.Color.White;
			this.graph.ContextMenuStrip = this.contextMenuStripGraph;
			this.graph.Name = "graph";
			this.graph.Points = null;
			this.graph.TabStop = false;
			this.graph.XTime = true;
			this.graph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.graph_MouseMove);
			// 
			// contextMenuStripGraph
			// 
			this.contextMenuStripGraph.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enabledToolStripMenuItem,
            this.autozoomToolStripMenuItem,
            this.clearToolStripMenuItem});
			this.contextMenuStripGraph.Name = "contextMenuStripGraph";
			resources.ApplyResources(this.contextMenuStripGraph, "contextMenuStripGraph");
			this.contextMenuStripGraph.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripGraph_Opening);
			// 
			// enabledToolStripMenuItem
			// 
			this.enabledToolStripMenuItem.CheckOnClick = true;
			this.enabledToolStripMenuItem.Name = "enabledToolStripMenuItem";
			resources.ApplyResources(this.enabledToolStripMenuItem, "enabledToolStripMenuItem");
			// 
			// autozoomToolStripMenuItem
			// 
			this.autozoomToolStripMenuItem.CheckOnClick = true;
			this.autozoomToolStripMenuItem.Name = "autozoomToolStripMenuItem";
			resources.ApplyResources(this.autozoomToolStripMenuItem, "autozoomToolStripMenuItem");
			this.autozoomToolStripMenuItem.CheckedChanged += new System.EventHandler(this.autozoomToolStripMenuItem_CheckedChanged);
			// 
			// clearToolStripMenuItem
			// 
			this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
			resources.ApplyResources(this.clearToolStripMenuItem, "clearToolStripMenuItem");
			this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
			// 
			// timerDisabled
			// 
			this.timerDisabled.Enabled = true;
			this.timerDisabled.Interval = 500;
			this.timerDisabled.Tick += new System.EventHandler(this.timerDisabled_Tick);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxGraph);
			this.Controls.Add(this.groupBoxHeater);
			this.Name = "ChildHeater";
			this.groupBoxHeater.ResumeLayout(false);
			this.groupBoxInfo.ResumeLayout(false);
			this.groupBoxTemperature.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sensorTemperature)).EndInit();
			this.groupBoxPowerUser.ResumeLayout(false);
			this.groupBoxPowerUser.PerformLayout();
			this.groupBoxGraph.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.graph)).EndInit();
			this.contextMenuStripGraph.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
