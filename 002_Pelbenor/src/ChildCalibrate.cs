/*
 * Calibrates one measuring channel: the user drags stored measurements, identified by date/time,
 * onto the window, types known standard values into the grid, and the window fits new calibration
 * and blank factors. Dropped rows carry their BLOB in a hidden column, and Redraw recomputes area,
 * result and error for every row from the current config factors and the selected unit factor. It
 * also sums the values for a Pearson correlation and draws the points and lines in the graph.
 * Calculate hands per-row arrays to CalculateCalibrate, and a 250 ms timer redraws until it
 * reports finished. Apply writes the fitted factors into the device config, while _channel and
 * _unitIndex hold which channel and unit the whole window works with.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
	public class ChildCalibrate : FormChild
	{
		#region Properties

		/// <summary>
		/// Read from the current device config on every access, so a changed format takes effect at
		/// the next Redraw or cell repaint without caching.
		/// </summary>
		string _format {
			get {
				return Devices.Current.GetConfig().FormatCalibrate;
			}
		}

		#endregion Properties


		#region Members

		/// <summary>
		/// Index 0..3 of the selected channel; it indexes Factors, _unitIndex and the per-channel
		/// data arrays, and stays 0 until a channel button is clicked.
		/// </summary>
		int _channel = 0;
		RadioButton radioButtonChannel4;
		RadioButton radioButtonChannel3;
		RadioButton radioButtonChannel2;
		RadioButton radioButtonChannel1;
		XTableLayoutPanel xTableLayoutPanelChannels;
		XTableLayoutPanel xTableLayoutPanelUnits;
		XComboBox xComboBoxUnitsElement;
		XComboBox xComboBoxUnits;
		XTableLayoutPanel xTableLayoutPanelValues;
		XLabel xLabelCalibration;
		XLabel xLabelBlank;
		XLabel xLabelNow;
		XLabel xLabelNew;
		XTableLayoutPanel xTableLayoutPanelButtons;
		XButton xButtonCalculate;
		XButton xButtonApply;
		XTextBox xTextBoxCalibrationNow;
		XTextBox xTextBoxBlankNow;
		XTextBox xTextBoxCalibrationNew;
		XTextBox xTextBoxBlankNew;
		XDataGridView xDataGridView;
		XButton xButtonClear;
		XButton xButtonStop;
		XBusy xBusy;
		Timer timerProgress;
		/// <summary>
		/// Unit combo index remembered separately for each of the four channels, so switching
		/// channels restores that channel's last unit choice.
		/// </summary>
		int[] _unitIndex = new int[4];
		XLabel xLabelUnits;
		XLabel xLabelCorrelation;
		XTextBox xTextBoxCorrelationNow;
		XTextBox xTextBoxCorrelationNew;
		XGraph xGraph;
		XButton xButtonPdf;
		XLabel xLabelBase;
		XTextBox xTextBoxBaseNow;
		XTextBox xTextBoxBaseNew;
		XTableLayoutPanel xTableLayoutPanelGraph;
		System.ComponentModel.IContainer components = null;
		DataGridViewTextBoxColumn ColumnDate;
		DataGridViewTextBoxColumn ColumnID;
		DataGridViewTextBoxColumn ColumnWeight;
		DataGridViewTextBoxColumn ColumnArea;
		DataGridViewTextBoxColumn ColumnResult;
		DataGridViewTextBoxColumn ColumnError;
		DataGridViewTextBoxColumn ColumnNewResult;
		DataGridViewTextBoxColumn ColumnNewError;
		DataGridViewTextBoxColumn ColumnStandard;
		DataGridViewTextBoxColumn ColumnFactor;
		DataGridViewTextBoxColumn ColumnBlob;
		XLabel xLabelProgress;
		#endregion Members


		#region Functions

		public ChildCalibrate()
		{
			// Everything after Lng.ParentAdd runs only when App.IsLng is true; otherwise no icons,
			// no channel buttons, no graph tips and no ConfigBase.Changed subscription are set up.
			InitializeComponent();
			Lng.ParentAdd(this, components);
			
			if (App.IsLng)
			{
				ToolbarIcon = Res.GetIcon("Childs.Calibrate.ico");
				xButtonCalculate.Image = Res.GetImage("Buttons.Play.ico");
				xButtonStop.Image = Res.GetImage("Buttons.Stop.ico");
				xButtonApply.Image = Res.GetImage("Buttons.Ok.ico");
				xButtonClear.Image = Res.GetImage("Buttons.Cancel.ico");
				xButtonPdf.Image = Res.GetImage("Buttons.Report.ico");

				Pelbenor.Layout.RegisterWindow(this);

				// The designer hides all four channel buttons; only channels that Channel.Instance
				// reports are shown, and none is checked here.
				if (Channel.Instance.IsChannel(0)) { radioButtonChannel1.Visible = true; radioButtonChannel1.Text = Channel.Instance.ChannelName(0); }
				if (Channel.Instance.IsChannel(1)) { radioButtonChannel2.Visible = true; radioButtonChannel2.Text = Channel.Instance.ChannelName(1); }
				if (Channel.Instance.IsChannel(2)) { radioButtonChannel3.Visible = true; radioButtonChannel3.Text = Channel.Instance.ChannelName(2); }
				if (Channel.Instance.IsChannel(3)) { radioButtonChannel4.Visible = true; radioButtonChannel4.Text = Channel.Instance.ChannelName(3); }

				// Detached again in Dispose so the config event stops calling into this window
				// once it is gone.
				ConfigBase.Changed += new Action(ConfigBase_ConfigChanged);

				xGraph.NameX = Msg.Child.Calibrate.Graph.X;
				xGraph.NameY = Msg.Child.Calibrate.Graph.Y;
				// Tip colours match the figures Redraw adds: red for measured points, blue for the
				// line from current factors, green for the line from newly calculated factors.
				xGraph.Tips = new XGraph.Tip[]
				{
					new XGraph.Tip(Msg.Child.Calibrate.Graph.Tip.Points, Color.Red),
					new XGraph.Tip(Msg.Child.Calibrate.Graph.Tip.Now, Color.Blue),
					new XGraph.Tip(Msg.Child.Calibrate.Graph.Tip.New, Color.Green),
				};

				// Start in idle mode; Apply shows only if CalculateCalibrate already holds a valid
				// result.
				CalculationAppearance(false);
			}

		}

		//-----------------------------------------------------------------


		void ConfigBase_ConfigChanged()	
		{
			// Refills everything that depends on _channel or the config; channel clicks and unit
			// changes call it too, and it ends in Clear because the shown "now" factors may have
			// changed.
			xComboBoxUnitsElement.DataSource = Units.GetElementsList(_channel);
			xComboBoxUnitsElement.SelectedIndex = Units.GetElementsIndex(_channel);

			xComboBoxUnits.DataSource = Units.GetCommonList();
			// A stored index beyond the list falls back to 0, e.g. a remembered index 3 with only
			// two units listed selects the first unit.
			xComboBoxUnits.SelectedIndex = (_unitIndex[_channel] < xComboBoxUnits.Items.Count) ? _unitIndex[_channel] : 0;

			xTextBoxBaseNow.SetDouble(Devices.Current.GetConfig().Factors[_channel].BaseCalibration, _format);
			xTextBoxCalibrationNow.SetDouble(Devices.Current.GetConfig().Factors[_channel].Calibration, _format);
			xTextBoxBlankNow.SetDouble(Devices.Current.GetConfig().Factors[_channel].Blank, _format);

			Clear();
		}

		//-----------------------------------------------------------------

		void CalculationAppearance(bool start)
		{
			// Running and idle are exclusive: Calculate and Stop swap visibility, and channel,
			// units and grid are disabled while running so the inputs behind the running
			// calculation cannot change.
			xButtonCalculate.Visible = !start;
			xButtonStop.Visible = start;
			xButtonApply.Visible = !start && CalculateCalibrate.IsValid;
			xButtonClear.Visible = !start;
			timerProgress.Enabled = start;
			xBusy.Running = start;
			xLabelProgress.Visible = start;

			xTableLayoutPanelChannels.Enabled = !start;
			xComboBoxUnits.Enabled = !start;
			xDataGridView.Enabled = !start;
		}

		//-----------------------------------------------------------------

		void Clear()
		{
			// Clear is used whenever the grid or factors change; it hides Apply, stops the
			// calculation with Stop(true) and lets Redraw refill every derived cell and box.
			xButtonApply.Visible = false;
			CalculateCalibrate.Stop(true);

			Redraw();
		}

		//-----------------------------------------------------------------

		void Redraw()
		{
			// Progress is refreshed here, so each timer tick that calls Redraw updates the
			// percentage label.
			xLabelProgress.Text = Extension.F("{0:0.0}%", CalculateCalibrate.Progress);

			// Running sums for the Pearson correlation between Standard (x) and current Result
			// (y), counted only over rows whose Standard and Factor both parse.
			double s1 = 0, s2 = 0, s11 = 0, s22 = 0, s12 = 0, cnt = 0;

			System.Collections.ArrayList figures = new System.Collections.ArrayList();

			for (int i = 0; i < xDataGridView.Rows.Count; i++)
			{
				// A row without a BLOB ends the whole redraw at once, leaving correlation, new
				// factor boxes and graph as they were.
				BLOBBase blob = (BLOBBase)xDataGridView[ColumnBlob.Name, i].Value; if (blob == null) return;
				double[][] data = Common.DecodeForCalculation(blob.Data);
				// Moisture comes only from devices implementing IMoisture, else 0; the area is
				// scaled by 100/(100-Moisture), so 20 moisture multiplies the area by 1.25.
				double Moisture = (Devices.Current is Common.IMoisture)
					? ((Common.IMoisture)Devices.Current).GetMoisture((DateTime)xDataGridView[ColumnDate.Name, i].Value)
					: 0;
				double Weight = (double)xDataGridView[ColumnWeight.Name, i].Value;

				double Area = Factor.CalculateResult(data[_channel],
					Devices.Current.GetConfig().Factors[_channel].Linearity, 1, 1, 1, null, 0, 100) * 100 / (100 - Moisture);

				// Calculate later reads areas back from this column, so it relies on a Redraw
				// having run since the row was added.
				xDataGridView[ColumnArea.Name, i].Value = Area;

				// Result uses the channel's current calibration, base calibration and blank with
				// the row's weight and pressure, then is multiplied by the unit factor to show it
				// in the chosen units.
				double Result = Factor.CalculateResult(Area, Weight, blob.Pressure,
					Devices.Current.GetConfig().Factors[_channel].Calibration,
					Devices.Current.GetConfig().Factors[_channel].BaseCalibration,
					Devices.Current.GetConfig().Factors[_channel].Blank, null) * Units.GetFactor(
					_channel, xComboBoxUnitsElement.SelectedIndex, xComboBoxUnits.SelectedIndex)
					;

				xDataGridView[ColumnResult.Name, i].Value = Result;

				double Standard = double.NaN, FactorValue = double.NaN;

				// Commas are turned into dots before parsing with App.NumberFormat; a row with an
				// empty or unparsable Standard or Factor is skipped from the correlation, graph
				// and error columns.
				if (xDataGridView[ColumnStandard.Name, i].Value != null
					&& xDataGridView[ColumnFactor.Name, i].Value != null
					&& double.TryParse(xDataGridView[ColumnStandard.Name, i].Value.ToString().Replace(',', '.'),
						System.Globalization.NumberStyles.Float, App.NumberFormat, out Standard)
					&& double.TryParse(xDataGridView[ColumnFactor.Name, i].Value.ToString().Replace(',', '.'),
						System.Globalization.NumberStyles.Float, App.NumberFormat, out FactorValue))
				{
					//
					// Pearson correrlation coefficient
					//
					cnt++;
					s1 += Standard;
					s2 += Result;
					s11 += Standard * Standard;
					s22 += Result * Result;
					s12 += Standard * Result;

					// Figure
					bool sel = false;
					// Rows that have any selected cell are drawn as circles and the rest as
					// crosses; SelectionChanged calls Redraw so the highlight follows the
					// selection.
					foreach (DataGridViewCell c in xDataGridView.SelectedCells)
						if (c.RowIndex == i) { sel = true; break; }

					// Each point is plotted with x = Area and y = Standard × Weight.
					figures.Add(new XGraph.FigurePoint(Area, Standard * Weight, Color.Red,
						(sel) ? XGraph.FigurePoint.Shape.Circle : XGraph.FigurePoint.Shape.Cross));

					//
					// error
					//
					xDataGridView[ColumnError.Name, i].Value = Result - Standard;

					//
					// controll
					//
					if (CalculateCalibrate.IsValid)
					{
						// Same formula as Result but with the calculated calibration and blank;
						// the base calibration stays the config's, as in the non-administrator
						// Apply.
						double NewResult = Factor.CalculateResult(Area, Weight, blob.Pressure,
							CalculateCalibrate.Calibration,
							Devices.Current.GetConfig().Factors[_channel].BaseCalibration,
							CalculateCalibrate.Blank, null) * Units.GetFactor(
							_channel, xComboBoxUnitsElement.SelectedIndex, xComboBoxUnits.SelectedIndex)
							;

						xDataGridView[ColumnNewResult.Name, i].Value = NewResult;
						xDataGridView[ColumnNewError.Name, i].Value = NewResult - Standard;
					}
					else // no values
					{
						xDataGridView[ColumnNewResult.Name, i].Value = null;
						xDataGridView[ColumnNewError.Name, i].Value = null;
					}
				}
				else //no standard error
				{
					xDataGridView[ColumnError.Name, i].Value = null;
					xDataGridView[ColumnNewResult.Name, i].Value = null;
					xDataGridView[ColumnNewError.Name, i].Value = null;
				}
			}
			//
			// Correlation
			//
			if (cnt > 0)
			{
				// r = (nΣxy − ΣxΣy) / √((nΣx² − (Σx)²)(nΣy² − (Σy)²)); e.g. rows (1,2) and (2,4)
				// give (20−18)/√(1·4) = 1. With a single row both factors are 0 and the value is
				// 0/0, NaN.
				double Pearson = (cnt * s12 - s1 * s2) / Math.Sqrt((cnt * s11 - s1 * s1) * (cnt * s22 - s2 * s2));
				xTextBoxCorrelationNow.SetDouble(Pearson, _format);
			}
			else
				xTextBoxCorrelationNow.Text = "";

			if (CalculateCalibrate.IsValid)
				xTextBoxCorrelationNew.SetDouble(CalculateCalibrate.Pearson, _format);
			else
				xTextBoxCorrelationNew.Text = "";

			//
			// calibrations correction
			//
			if (CalculateCalibrate.IsValid)
			{
				// Mirrors Apply: below Administrator the base stays and the new calibration is
				// shown; an administrator folds the calibration into the base and sees calibration
				// 1, e.g. base 2 and fitted 1.1 show base 2.2 and calibration 1.
				if (App.UserLevel < (int)UserType.Administrator)
				{
					xTextBoxBaseNew.SetDouble(Devices.Current.GetConfig().Factors[_channel].BaseCalibration, _format);
					xTextBoxCalibrationNew.SetDouble(CalculateCalibrate.Calibration, _format);
				}
				else
				{
					xTextBoxBaseNew.SetDouble(Devices.Current.GetConfig().Factors[_channel].BaseCalibration * CalculateCalibrate.Calibration, _format);
					xTextBoxCalibrationNew.SetDouble(1, _format);
				}
			}
			else
			{
				xTextBoxBaseNew.Text = "";
				xTextBoxCalibrationNew.Text = "";
			}

			//
			// blank
			//
			if (CalculateCalibrate.IsValid)
				xTextBoxBlankNew.SetDouble(CalculateCalibrate.Blank, _format);
			else
				xTextBoxBlankNew.Text = "";

			//
			// Graph
			//
			double a = Devices.Current.GetConfig().Factors[_channel].Calibration
				* Devices.Current.GetConfig().Factors[_channel].BaseCalibration
				* Units.GetFactor(_channel, xComboBoxUnitsElement.SelectedIndex, xComboBoxUnits.SelectedIndex);
			// The line is y = a·x + b with b = −blank·a, i.e. y = a·(x − blank); a = calibration ×
			// base × unit factor, e.g. 1 × 2 × 1 with blank 0.5 crosses zero at x = 0.5.
			double b = -Devices.Current.GetConfig().Factors[_channel].Blank * a;

			figures.Add(new XGraph.FigureLine(a, b, Color.Blue, 2));

			if (CalculateCalibrate.IsValid)
			{
				// Same construction as the blue line but with the calculated calibration and
				// blank, drawn green.
				a = CalculateCalibrate.Calibration
					* Devices.Current.GetConfig().Factors[_channel].BaseCalibration
					* Units.GetFactor(_channel, xComboBoxUnitsElement.SelectedIndex, xComboBoxUnits.SelectedIndex);
				b = -CalculateCalibrate.Blank * a;

				figures.Add(new XGraph.FigureLine(a, b, Color.Green, 2, false));
			}

			// The list mixes points and lines, so it is converted to the common XGraph.Figure
			// array before the graph is invalidated to repaint.
			xGraph.Figures = (XGraph.Figure[])figures.ToArray(typeof(XGraph.Figure));
			xGraph.Invalidate();
		}

		void xComboBoxUnits_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// The choice is stored for the current channel before the refresh, which reads it back
			// from _unitIndex.
			_unitIndex[_channel] = xComboBoxUnits.SelectedIndex;
			ConfigBase_ConfigChanged();
		}

		void ChildCalibrate_CloseChild(object sender, EventArgs e)
		{
			// Closing the window stops any running calculation.
			CalculateCalibrate.Stop(false);
		}

		void ChildCalibrate_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only drags carrying a DateTime[] get an effect; any other payload leaves the
			// default, so no drop occurs.
			if (e.Data.GetDataPresent(typeof(DateTime[])))
				e.Effect = DragDropEffects.Link;
		}

		void ChildCalibrate_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			DateTime[] X = (DateTime[])e.Data.GetData(typeof(DateTime[]));

			foreach (DateTime x in X)
			{
				// found stays true only when no existing row already has this date, so dropping
				// the same measurement twice adds it once.
				bool found = true;
				for (int i = 0; i < xDataGridView.Rows.Count; i++)
					if ((DateTime)xDataGridView[ColumnDate.Name, i].Value == x) found = false;

				if (found)
				{
					// The BLOB is fetched by its date; ID and weight are copied into visible
					// columns, Standard starts empty and Factor at "1", so new rows are left out
					// of the correlation until a standard is typed.
					BLOBBase b = Devices.Current.GetBLOB(x);

					int i = xDataGridView.Rows.Add();

					xDataGridView[ColumnDate.Name, i].Value = x;
					xDataGridView[ColumnBlob.Name, i].Value = b;
					xDataGridView[ColumnID.Name, i].Value = b.FieldID;
					xDataGridView[ColumnWeight.Name, i].Value = b.FieldWeight;
					xDataGridView[ColumnStandard.Name, i].Value = "";
					xDataGridView[ColumnFactor.Name, i].Value = "1";
				}
			}

			// Redraw fills Area and Result for the new rows before the grid is sorted ascending by
			// the first column, the date.
			Redraw();
			xDataGridView.Sort(this.xDataGridView.Columns[0], System.ComponentModel.ListSortDirection.Ascending);
		}

		void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Null cells, such as errors of rows without a standard, are left unformatted and show
			// empty.
			if (e.Value == null) return;

			// Each column test is independent; date and weight use their own formatters, and every
			// computed double column uses _format with App.NumberFormat.
			if (xDataGridView.Columns[e.ColumnIndex] == ColumnDate)
			{
				e.Value = FormatId.Format(e.Value); e.FormattingApplied = true;
			}

			if (xDataGridView.Columns[e.ColumnIndex] == ColumnWeight)
			{
				e.Value = FormatWeight.Format(e.Value); e.FormattingApplied = true;
			}

			if (xDataGridView.Columns[e.ColumnIndex] == ColumnResult)
			{
				e.Value = ((double)e.Value).ToString(_format, App.NumberFormat); e.FormattingApplied = true;
			}

			if (xDataGridView.Columns[e.ColumnIndex] == ColumnNewResult)
			{
				e.Value = ((double)e.Value).ToString(_format, App.NumberFormat); e.FormattingApplied = true;
			}

			if (xDataGridView.Columns[e.ColumnIndex] == ColumnArea)
			{
				e.Value = ((double)e.Value).ToString(_format, App.NumberFormat); e.FormattingApplied = true;
			}

			if (xDataGridView.Columns[e.ColumnIndex] == ColumnError)
			{
				e.Value = ((double)e.Value).ToString(_format, App.NumberFormat); e.FormattingApplied = true;
			}

			if (xDataGridView.Columns[e.ColumnIndex] == ColumnNewError)
			{
				e.Value = ((double)e.Value).ToString(_format, App.NumberFormat); e.FormattingApplied = true;
			}
		}

		void xButtonCalculate_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			// With an empty grid nothing starts; otherwise every row must yield a standard and
			// factor, and the first unparsable one returns silently without starting, so rows with
			// an empty Standard block the calculation.
			if (xDataGridView.Rows.Count == 0) return;

			double[] area = new double[xDataGridView.Rows.Count];
			double[] standard = new double[xDataGridView.Rows.Count];
			double[] factor = new double[xDataGridView.Rows.Count];
			double[] weight = new double[xDataGridView.Rows.Count];
			double[] pressure = new double[xDataGridView.Rows.Count];

			for (int i = 0; i < xDataGridView.Rows.Count; i++)
			{
				//
				// Area
				//
				area[i] = (double)xDataGridView[ColumnArea.Name, i].Value;

				//
				// Standard
				//
				double value = double.NaN;
				if (!double.TryParse(xDataGridView[ColumnStandard.Name, i].Value.ToString().Replace(',', '.'),
					System.Globalization.NumberStyles.Float, App.NumberFormat, out value)) return;
				// Standards are divided by the unit factor so the fit works in the same base units
				// as Factor.CalculateResult, e.g. a standard 5 with unit factor 1000 becomes
				// 0.005.
				standard[i] = value / Units.GetFactor(
					_channel, xComboBoxUnitsElement.SelectedIndex, xComboBoxUnits.SelectedIndex);

				//
				// Factor
				//
				value = double.NaN;
				if (!double.TryParse(xDataGridView[ColumnFactor.Name, i].Value.ToString().Replace(',', '.'),
					System.Globalization.NumberStyles.Float, App.NumberFormat, out value)) return;
				factor[i] = value;

				//
				// Weight
				//
				weight[i] = (double)xDataGridView[ColumnWeight.Name, i].Value;

				//
				// Pressure
				//
				pressure[i] = (xDataGridView[ColumnBlob.Name, i].Value as BLOBBase).Pressure;
			}

			//
			// Start calculation
			//
			CalculateCalibrate.Start(area, standard, factor, weight, pressure,
				Devices.Current.GetConfig().Factors[_channel].BaseCalibration,
				// Convert values to pure
				Units.GetFactor(_channel, xComboBoxUnitsElement.SelectedIndex, xComboBoxUnits.SelectedIndex));

			// Switch to running mode, which enables the timer that polls CalculateCalibrate and
			// redraws.
			CalculationAppearance(true);
			xButtonStop.Focus();
		}

		void xButtonStop_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			// Stop(false) here as on close; the controls return to idle only in timerProgress_Tick
			// once CalculateCalibrate reports IsFinished.
			CalculateCalibrate.Stop(false);
		}

		void xButtonApply_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			// Writes the fitted factors into the config only after OK; the calibration and base
			// split follows the user level exactly as Redraw previewed it.
			if (FormMessage.Show(Msg.Child.Calibrate.Apply, MessageBoxButtons.OKCancel) == DialogResult.OK)
			{
				if (App.UserLevel < (int)UserType.Administrator)
					Devices.Current.GetConfig().Factors[_channel].Calibration = CalculateCalibrate.Calibration;
				else
				{
					Devices.Current.GetConfig().Factors[_channel].Calibration = 1;
					Devices.Current.GetConfig().Factors[_channel].BaseCalibration *=
						CalculateCalibrate.Calibration;
				}

				// The blank is replaced at every user level, then ConfigBase.OnChanged is called
				// to notify config listeners.
				Devices.Current.GetConfig().Factors[_channel].Blank = CalculateCalibrate.Blank;
				ConfigBase.OnChanged();
			}
		}

		void xButtonClear_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			// An empty grid is cleared without asking; otherwise the confirmation must return OK.
			if (xDataGridView.Rows.Count == 0 || FormMessage.Show(Msg.Child.Calibrate.Clear, MessageBoxButtons.OKCancel) == DialogResult.OK)
			{
				xDataGridView.Rows.Clear();
				Clear();
			}
		}

		void xDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Empty text is always accepted, which is why Redraw and Calculate must cope with
			// blank Standard or Factor cells.
			if (e.FormattedValue.ToString() == "") return;

			double value;

			// Only Standard and Factor are checked; they parse with NumberStyles.Number, which
			// unlike the Float style used later rejects exponent forms such as 1e3.
			if ((xDataGridView.Columns[e.ColumnIndex] == ColumnStandard || xDataGridView.Columns[e.ColumnIndex] == ColumnFactor)
				&& !double.TryParse(e.FormattedValue.ToString().Replace(',','.'),
				System.Globalization.NumberStyles.Number, App.NumberFormat, out value))
			{
				// Cancelling keeps the cell in edit mode, and the red text marks the rejected
				// input.
				e.Cancel = true;
				Beep.Error();

				xDataGridView.EditingControl.ForeColor = Color.Red;
			}
		}
		void timerProgress_Tick(object sender, EventArgs e)
		{
			// Runs every 250 ms while calculating; once CalculateCalibrate is finished the idle
			// layout returns, and Apply appears if the result is valid.
			Redraw();
			if (CalculateCalibrate.IsFinished)
			{
				CalculationAppearance(false);
				xButtonCalculate.Focus();
			}
		}

		void xDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Any edited Standard or Factor invalidates a calculated result, so Clear discards it
			// and recomputes the rows.
			Clear();
		}

		void xDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			Redraw();
		}

		void xButtonPdf_Click(object sender, EventArgs e)
		{
			Animate.Fancy(sender, xTableLayoutPanelButtons);
			if (xDataGridView.Rows.Count > 0)
			{
				System.Collections.ArrayList array = new System.Collections.ArrayList(xDataGridView.Rows.Count);

				//
				// Names
				//
				array.Add(new string[] {
					ColumnDate.HeaderText,
					ColumnID.HeaderText,
					ColumnWeight.HeaderText,
					ColumnArea.HeaderText,
					ColumnResult.HeaderText,
					ColumnError.HeaderText,
					ColumnStandard.HeaderText,
					ColumnFactor.HeaderText
				});

				for (int i = 0; i < xDataGridView.Rows.Count; i++)
				{
					System.Collections.ArrayList values = new System.Collections.ArrayList();

					values.Add( FormatId.Format(xDataGridView[ColumnDate.Name, i].Value));
					values.Add( xDataGridView[ColumnID.Name, i].Value.ToString());
					values.Add( FormatWeight.Format(xDataGridView[ColumnWeight.Name, i].Value));
					values.Add( ((double)xDataGridView[ColumnArea.Name, i].Value).ToString(Devices.Current.GetConfig().FormatPDFValue, App.NumberFormat));
					values.Add(((double)xDataGridView[ColumnResult.Name, i].Value).ToString(Devices.Current.GetConfig().FormatPDFValue, App.NumberFormat));
					
					object value = xDataGridView[ColumnError.Name, i].Value;
					values.Add( (value == null) ? "" : ((double)value).ToString(Devices.Current.GetConfig().FormatPDFValue, App.NumberFormat));

					value = xDataGridView[ColumnStandard.Name, i].Value;
					values.Add((value == null) ? "" : value.ToString());

					value = xDataGridView[ColumnFactor.Name, i].Value;
					values.Add((value == null) ? "" : value.ToString());

					array.Add((string[])values.ToArray(typeof(string)));
				}

				string name = Msg.Child.Calibrate.Pdf.Channel + " " + Channel.Instance.ChannelName(_channel);
				name += " (" + (_channel + 1).ToString() + ")";
				name += ", " + Msg.Child.Calibrate.Pdf.Units + " " + xComboBoxUnits.Text + " " + xComboBoxUnitsElement.Text;
				if (App.UserLevel >= (int)UserType.Administrator) name += ", " + Msg.Child.Calibrate.Pdf.Administrator; 
				if (xTextBoxCorrelationNow.Text != "") name += ", " + xLabelCorrelation.Text + " " + xTextBoxCorrelationNow.Text;

				Pdf.Calibration((string[][])array.ToArray(typeof(string[])), xGraph, name);
			}
			else Pdf.Calibration(null, null, null);
		}

		void radioButtonChannel_Click(object sender, EventArgs e)
		{
			// Radio buttons in one container allow only one checked, so exactly one of these
			// assignments takes effect.
			if (radioButtonChannel1.Checked) _channel = 0;
			if (radioButtonChannel2.Checked) _channel = 1;
			if (radioButtonChannel3.Checked) _channel = 2;
			if (radioButtonChannel4.Checked) _channel = 3;

			ConfigBase_ConfigChanged();
		}

		void radioButtonChannel_MouseClick(object sender, MouseEventArgs e)
		{
			// Only an animation; the channel change itself happens in radioButtonChannel_Click.
			Animate.Fancy(sender, xTableLayoutPanelChannels);
		}

		void xDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
		{
			// Removing a row changes the fit data, so any calculated result is discarded.
			Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaching the handler added in the constructor before disposing components keeps
				// ConfigBase.Changed from reaching a disposed form.
				ConfigBase.Changed -= new Action(ConfigBase_ConfigChanged);
			}
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion Funtions


		#region Designer
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildCalibrate));
			this.timerProgress = new System.Windows.Forms.Timer(this.components);
			this.xTableLayoutPanelGraph = new Pelbenor.XTableLayoutPanel();
			this.xDataGridView = new Pelbenor.XDataGridView();
			this.ColumnDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnWeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnArea = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnError = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnNewResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnNewError = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnStandard = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnFactor = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnBlob = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.xTableLayoutPanelButtons = new Pelbenor.XTableLayoutPanel();
			this.xButtonCalculate = new Pelbenor.XButton();
			this.xButtonClear = new Pelbenor.XButton();
			this.xButtonApply = new Pelbenor.XButton();
			this.xButtonStop = new Pelbenor.XButton();
			this.xBusy = new Pelbenor.XBusy();
			this.xButtonPdf = new Pelbenor.XButton();
			this.xTableLayoutPanelUnits = new Pelbenor.XTableLayoutPanel();
			this.xComboBoxUnitsElement = new Pelbenor.XComboBox();
			this.xComboBoxUnits = new Pelbenor.XComboBox();
			this.xLabelUnits = new Pelbenor.XLabel();
			this.xTableLayoutPanelChannels = new Pelbenor.XTableLayoutPanel();
			this.radioButtonChannel1 = new System.Windows.Forms.RadioButton();
			this.radioButtonChannel4 = new System.Windows.Forms.RadioButton();
			this.radioButtonChannel2 = new System.Windows.Forms.RadioButton();
			this.radioButtonChannel3 = new System.Windows.Forms.RadioButton();
			this.xGraph = new Pelbenor.XGraph();
			this.xTableLayoutPanelValues = new Pelbenor.XTableLayoutPanel();
			this.xLabelCalibration = new Pelbenor.XLabel();
			this.xLabelBlank = new Pelbenor.XLabel();
			this.xTextBoxCalibrationNow = new Pelbenor.XTextBox();
			this.xLabelNow = new Pelbenor.XLabel();
			this.xTextBoxBlankNow = new Pelbenor.XTextBox();
			this.xTextBoxCalibrationNew = new Pelbenor.XTextBox();
			this.xTextBoxBlankNew = new Pelbenor.XTextBox();
			this.xLabelNew = new Pelbenor.XLabel();
			this.xLabelCorrelation = new Pelbenor.XLabel();
			this.xTextBoxCorrelationNow = new Pelbenor.XTextBox();
			this.xTextBoxCorrelationNew = new Pelbenor.XTextBox();
			this.xLabelBase = new Pelbenor.XLabel();
			this.xTextBoxBaseNow = new Pelbenor.XTextBox();
			this.xTextBoxBaseNew = new Pelbenor.XTextBox();
			this.xLabelProgress = new Pelbenor.XLabel();
			this.xTableLayoutPanelGraph.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.xDataGridView)).BeginInit();
			this.xTableLayoutPanelButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.xBusy)).BeginInit();
			this.xTableLayoutPanelUnits.SuspendLayout();
			this.xTableLayoutPanelChannels.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.xGraph)).BeginInit();
			this.xTableLayoutPanelValues.SuspendLayout();
			this.SuspendLayout();
			// 
			// timerProgress
			// 
			this.timerProgress.Interval = 250;
			this.timerProgress.Tick += new System.EventHandler(this.timerProgress_Tick);
			// 
			// xTableLayoutPanelGraph
			// 
			this.xTableLayoutPanelGraph.ColumnCount = 2;
			this.xTableLayoutPanelGraph.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelGraph.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanelGraph.Controls.Add(this.xDataGridView, 0, 5);
			this.xTableLayoutPanelGraph.Controls.Add(this.xTableLayoutPanelButtons, 0, 4);
			this.xTableLayoutPanelGraph.Controls.Add(this.xTableLayoutPanelUnits, 0, 1);
			this.xTableLayoutPanelGraph.Controls.Add(this.xTableLayoutPanelChannels, 0, 0);
			this.xTableLayoutPanelGraph.Controls.Add(this.xGraph, 1, 0);
			this.xTableLayoutPanelGraph.Controls.Add(this.xTableLayoutPanelValues, 0, 2);
			this.xTableLayoutPanelGraph.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xTableLayoutPanelGraph.Location = new System.Drawing.Point(0, 0);
			this.xTableLayoutPanelGraph.Name = "xTableLayoutPanelGraph";
			this.xTableLayoutPanelGraph.RowCount = 6;
			this.xTableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.xTableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 80F));
			this.xTableLayoutPanelGraph.Size = new System.Drawing.Size(743, 485);
			this.xTableLayoutPanelGraph.TabIndex = 0;
			// 
			// xDataGridView
			// 
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.xDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.xDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnDate,
            this.ColumnID,
            this.ColumnWeight,
            this.ColumnArea,
            this.ColumnResult,
            this.ColumnError,
            this.ColumnNewResult,
            this.ColumnNewError,
            this.ColumnStandard,
            this.ColumnFactor,
            this.ColumnBlob});
			this.xTableLayoutPanelGraph.SetColumnSpan(this.xDataGridView, 2);
			this.xDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xDataGridView.Location = new System.Drawing.Point(3, 281);
			this.xDataGridView.Name = "xDataGridView";
			this.xDataGridView.Size = new System.Drawing.Size(737, 201);
			this.xDataGridView.TabIndex = 4;
			this.xDataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.xDataGridView_CellEndEdit);
			this.xDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
			this.xDataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.xDataGridView_CellValidating);
			this.xDataGridView.SelectionChanged += new System.EventHandler(this.xDataGridView_SelectionChanged);
			this.xDataGridView.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.xDataGridView_UserDeletedRow);
			// 
			// ColumnDate
			// 
			this.ColumnDate.HeaderText = "Date/time";
			this.ColumnDate.Name = "ColumnDate";
			this.ColumnDate.ReadOnly = true;
			this.ColumnDate.Width = 79;
			// 
			// ColumnID
			// 
			this.ColumnID.HeaderText = "ID";
			this.ColumnID.Name = "ColumnID";
			this.ColumnID.ReadOnly = true;
			this.ColumnID.Width = 43;
			// 
			// ColumnWeight
			// 
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.ColumnWeight.DefaultCellStyle = dataGridViewCellStyle2;
			this.ColumnWeight.HeaderText = "Weight (mg)";
			this.ColumnWeight.Name = "ColumnWeight";
			this.ColumnWeight.ReadOnly = true;
			this.ColumnWeight.Width = 89;
			// 
			// ColumnArea
			// 
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.ColumnArea.DefaultCellStyle = dataGridViewCellStyle3;
			this.ColumnArea.HeaderText = "Area";
			this.ColumnArea.Name = "ColumnArea";
			this.ColumnArea.ReadOnly = true;
			this.ColumnArea.Width = 54;
			// 
			// ColumnResult
			// 
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.ColumnResult.DefaultCellStyle = dataGridViewCellStyle4;
			this.ColumnResult.HeaderText = "Result";
			this.ColumnResult.Name = "ColumnResult";
			this.ColumnResult.ReadOnly = true;
			this.ColumnResult.Width = 62;
			// 
			// ColumnError
			// 
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.ColumnError.DefaultCellStyle = dataGridViewCellStyle5;
			this.ColumnError.HeaderText = "Error";
			this.ColumnError.Name = "ColumnError";
			this.ColumnError.ReadOnly = true;
			this.ColumnError.Width = 54;
			// 
			// ColumnNewResult
			// 
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.ColumnNewResult.DefaultCellStyle = dataGridViewCellStyle6;
			this.ColumnNewResult.HeaderText = "New result";
			this.ColumnNewResult.Name = "ColumnNewResult";
			this.ColumnNewResult.ReadOnly = true;
			this.ColumnNewResult.Width = 82;
			// 
			// ColumnNewError
			// 
			dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.ColumnNewError.DefaultCellStyle = dataGridViewCellStyle7;
			this.ColumnNewError.HeaderText = "New error";
			this.ColumnNewError.Name = "ColumnNewError";
			this.ColumnNewError.ReadOnly = true;
			this.ColumnNewError.Width = 78;
			// 
			// ColumnStandard
			// 
			dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			dataGridViewCellStyle8.BackColor = System.Drawing.Color.Gainsboro;
			this.ColumnStandard.DefaultCellStyle = dataGridViewCellStyle8;
			this.ColumnStandard.HeaderText = "Standard";
			this.ColumnStandard.Name = "ColumnStandard";
			this.ColumnStandard.Width = 75;
			// 
			// ColumnFactor
			// 
			dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			dataGridViewCellStyle9.BackColor = System.Drawing.Color.Gainsboro;
			this.ColumnFactor.DefaultCellStyle = dataGridViewCellStyle9;
			this.ColumnFactor.HeaderText = "Factor";
			this.ColumnFactor.Name = "ColumnFactor";
			this.ColumnFactor.Width = 62;
			// 
			// ColumnBlob
			// 
			this.ColumnBlob.HeaderText = "#Blob";
			this.ColumnBlob.Name = "ColumnBlob";
			this.ColumnBlob.ReadOnly = true;
			this.ColumnBlob.Visible = false;
			this.ColumnBlob.Width = 60;
			// 
			// xTableLayoutPanelButtons
			// 
			this.xTableLayoutPanelButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.xTableLayoutPanelButtons.AutoSize = true;
			this.xTableLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelButtons.ColumnCount = 8;
			this.xTableLayoutPanelGraph.SetColumnSpan(this.xTableLayoutPanelButtons, 2);
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonCalculate, 0, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonClear, 3, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonApply, 2, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonStop, 1, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xBusy, 5, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xButtonPdf, 4, 0);
			this.xTableLayoutPanelButtons.Controls.Add(this.xLabelProgress, 6, 0);
			this.xTableLayoutPanelButtons.Location = new System.Drawing.Point(3, 255);
			this.xTableLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.xTableLayoutPanelButtons.Name = "xTableLayoutPanelButtons";
			this.xTableLayoutPanelButtons.RowCount = 1;
			this.xTableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelButtons.Size = new System.Drawing.Size(740, 23);
			this.xTableLayoutPanelButtons.TabIndex = 3;
			// 
			// xButtonCalculate
			// 
			this.xButtonCalculate.Location = new System.Drawing.Point(0, 0);
			this.xButtonCalculate.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonCalculate.Name = "xButtonCalculate";
			this.xButtonCalculate.Size = new System.Drawing.Size(75, 23);
			this.xButtonCalculate.TabIndex = 0;
			this.xButtonCalculate.Text = "Calculate";
			this.xButtonCalculate.Tooltip = "Find new calibration and blank factors";
			this.xButtonCalculate.UseVisualStyleBackColor = true;
			this.xButtonCalculate.Click += new System.EventHandler(this.xButtonCalculate_Click);
			// 
			// xButtonClear
			// 
			this.xButtonClear.Location = new System.Drawing.Point(225, 0);
			this.xButtonClear.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonClear.Name = "xButtonClear";
			this.xButtonClear.Size = new System.Drawing.Size(75, 23);
			this.xButtonClear.TabIndex = 3;
			this.xButtonClear.Text = "Clear";
			this.xButtonClear.Tooltip = "Clear window content";
			this.xButtonClear.UseVisualStyleBackColor = true;
			this.xButtonClear.Click += new System.EventHandler(this.xButtonClear_Click);
			// 
			// xButtonApply
			// 
			this.xButtonApply.Location = new System.Drawing.Point(150, 0);
			this.xButtonApply.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonApply.Name = "xButtonApply";
			this.xButtonApply.Size = new System.Drawing.Size(75, 23);
			this.xButtonApply.TabIndex = 2;
			this.xButtonApply.Text = "Apply";
			this.xButtonApply.Tooltip = "Apply newly found factors";
			this.xButtonApply.UseVisualStyleBackColor = true;
			this.xButtonApply.Click += new System.EventHandler(this.xButtonApply_Click);
			// 
			// xButtonStop
			// 
			this.xButtonStop.Location = new System.Drawing.Point(75, 0);
			this.xButtonStop.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonStop.Name = "xButtonStop";
			this.xButtonStop.Size = new System.Drawing.Size(75, 23);
			this.xButtonStop.TabIndex = 1;
			this.xButtonStop.Text = "Stop";
			this.xButtonStop.Tooltip = "Stop calculation";
			this.xButtonStop.UseVisualStyleBackColor = true;
			this.xButtonStop.Click += new System.EventHandler(this.xButtonStop_Click);
			// 
			// xBusy
			// 
			this.xBusy.Location = new System.Drawing.Point(378, 0);
			this.xBusy.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xBusy.Name = "xBusy";
			this.xBusy.Running = false;
			this.xBusy.Size = new System.Drawing.Size(20, 20);
			this.xBusy.TabIndex = 4;
			this.xBusy.TabStop = false;
			// 
			// xButtonPdf
			// 
			this.xButtonPdf.Location = new System.Drawing.Point(300, 0);
			this.xButtonPdf.Margin = new System.Windows.Forms.Padding(0);
			this.xButtonPdf.Name = "xButtonPdf";
			this.xButtonPdf.Size = new System.Drawing.Size(75, 23);
			this.xButtonPdf.TabIndex = 4;
			this.xButtonPdf.Text = "Pdf";
			this.xButtonPdf.Tooltip = "Create pdf-file";
			this.xButtonPdf.UseVisualStyleBackColor = true;
			this.xButtonPdf.Click += new System.EventHandler(this.xButtonPdf_Click);
			// 
			// xTableLayoutPanelUnits
			// 
			this.xTableLayoutPanelUnits.AutoSize = true;
			this.xTableLayoutPanelUnits.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelUnits.ColumnCount = 3;
			this.xTableLayoutPanelUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelUnits.Controls.Add(this.xComboBoxUnitsElement, 1, 0);
			this.xTableLayoutPanelUnits.Controls.Add(this.xComboBoxUnits, 2, 0);
			this.xTableLayoutPanelUnits.Controls.Add(this.xLabelUnits, 0, 0);
			this.xTableLayoutPanelUnits.Location = new System.Drawing.Point(3, 74);
			this.xTableLayoutPanelUnits.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.xTableLayoutPanelUnits.Name = "xTableLayoutPanelUnits";
			this.xTableLayoutPanelUnits.RowCount = 1;
			this.xTableLayoutPanelUnits.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelUnits.Size = new System.Drawing.Size(70, 21);
			this.xTableLayoutPanelUnits.TabIndex = 1;
			// 
			// xComboBoxUnitsElement
			// 
			this.xComboBoxUnitsElement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.xComboBoxUnitsElement.Enabled = false;
			this.xComboBoxUnitsElement.FormattingEnabled = true;
			this.xComboBoxUnitsElement.Location = new System.Drawing.Point(36, 0);
			this.xComboBoxUnitsElement.Margin = new System.Windows.Forms.Padding(0);
			this.xComboBoxUnitsElement.Name = "xComboBoxUnitsElement";
			this.xComboBoxUnitsElement.Size = new System.Drawing.Size(17, 21);
			this.xComboBoxUnitsElement.TabIndex = 0;
			// 
			// xComboBoxUnits
			// 
			this.xComboBoxUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.xComboBoxUnits.FormattingEnabled = true;
			this.xComboBoxUnits.Location = new System.Drawing.Point(53, 0);
			this.xComboBoxUnits.Margin = new System.Windows.Forms.Padding(0);
			this.xComboBoxUnits.Name = "xComboBoxUnits";
			this.xComboBoxUnits.Size = new System.Drawing.Size(17, 21);
			this.xComboBoxUnits.TabIndex = 1;
			this.xComboBoxUnits.SelectionChangeCommitted += new System.EventHandler(this.xComboBoxUnits_SelectionChangeCommitted);
			// 
			// xLabelUnits
			// 
			this.xLabelUnits.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelUnits.AutoSize = false;
			this.xLabelUnits.Location = new System.Drawing.Point(3, 3);
			this.xLabelUnits.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xLabelUnits.Name = "xLabelUnits";
			this.xLabelUnits.Size = new System.Drawing.Size(33, 14);
			this.xLabelUnits.TabIndex = 6;
			this.xLabelUnits.Text = "Units:";
			this.xLabelUnits.Tooltip = "Units to operate with";
			// 
			// xTableLayoutPanelChannels
			// 
			this.xTableLayoutPanelChannels.AutoSize = true;
			this.xTableLayoutPanelChannels.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelChannels.ColumnCount = 1;
			this.xTableLayoutPanelChannels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelChannels.Controls.Add(this.radioButtonChannel1, 0, 0);
			this.xTableLayoutPanelChannels.Controls.Add(this.radioButtonChannel4, 0, 3);
			this.xTableLayoutPanelChannels.Controls.Add(this.radioButtonChannel2, 0, 1);
			this.xTableLayoutPanelChannels.Controls.Add(this.radioButtonChannel3, 0, 2);
			this.xTableLayoutPanelChannels.Location = new System.Drawing.Point(3, 3);
			this.xTableLayoutPanelChannels.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.xTableLayoutPanelChannels.Name = "xTableLayoutPanelChannels";
			this.xTableLayoutPanelChannels.RowCount = 4;
			this.xTableLayoutPanelChannels.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelChannels.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelChannels.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelChannels.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelChannels.Size = new System.Drawing.Size(41, 68);
			this.xTableLayoutPanelChannels.TabIndex = 0;
			// 
			// radioButtonChannel1
			// 
			this.radioButtonChannel1.AutoSize = true;
			this.radioButtonChannel1.Location = new System.Drawing.Point(3, 0);
			this.radioButtonChannel1.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.radioButtonChannel1.Name = "radioButtonChannel1";
			this.radioButtonChannel1.Size = new System.Drawing.Size(38, 17);
			this.radioButtonChannel1.TabIndex = 0;
			this.radioButtonChannel1.TabStop = true;
			this.radioButtonChannel1.Text = "#1";
			this.radioButtonChannel1.UseVisualStyleBackColor = true;
			this.radioButtonChannel1.Visible = false;
			this.radioButtonChannel1.Click += new System.EventHandler(this.radioButtonChannel_Click);
			this.radioButtonChannel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonChannel_MouseClick);
			// 
			// radioButtonChannel4
			// 
			this.radioButtonChannel4.AutoSize = true;
			this.radioButtonChannel4.Location = new System.Drawing.Point(3, 51);
			this.radioButtonChannel4.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.radioButtonChannel4.Name = "radioButtonChannel4";
			this.radioButtonChannel4.Size = new System.Drawing.Size(38, 17);
			this.radioButtonChannel4.TabIndex = 3;
			this.radioButtonChannel4.TabStop = true;
			this.radioButtonChannel4.Text = "#4";
			this.radioButtonChannel4.UseVisualStyleBackColor = true;
			this.radioButtonChannel4.Visible = false;
			this.radioButtonChannel4.Click += new System.EventHandler(this.radioButtonChannel_Click);
			this.radioButtonChannel4.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonChannel_MouseClick);
			// 
			// radioButtonChannel2
			// 
			this.radioButtonChannel2.AutoSize = true;
			this.radioButtonChannel2.Location = new System.Drawing.Point(3, 17);
			this.radioButtonChannel2.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.radioButtonChannel2.Name = "radioButtonChannel2";
			this.radioButtonChannel2.Size = new System.Drawing.Size(38, 17);
			this.radioButtonChannel2.TabIndex = 1;
			this.radioButtonChannel2.TabStop = true;
			this.radioButtonChannel2.Text = "#2";
			this.radioButtonChannel2.UseVisualStyleBackColor = true;
			this.radioButtonChannel2.Visible = false;
			this.radioButtonChannel2.Click += new System.EventHandler(this.radioButtonChannel_Click);
			this.radioButtonChannel2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonChannel_MouseClick);
			// 
			// radioButtonChannel3
			// 
			this.radioButtonChannel3.AutoSize = true;
			this.radioButtonChannel3.Location = new System.Drawing.Point(3, 34);
			this.radioButtonChannel3.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.radioButtonChannel3.Name = "radioButtonChannel3";
			this.radioButtonChannel3.Size = new System.Drawing.Size(38, 17);
			this.radioButtonChannel3.TabIndex = 2;
			this.radioButtonChannel3.TabStop = true;
			this.radioButtonChannel3.Text = "#3";
			this.radioButtonChannel3.UseVisualStyleBackColor = true;
			this.radioButtonChannel3.Visible = false;
			this.radioButtonChannel3.Click += new System.EventHandler(this.radioButtonChannel_Click);
			this.radioButtonChannel3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.radioButtonChannel_MouseClick);
			// 
			// xGraph
			// 
			this.xGraph.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xGraph.Figures = null;
			this.xGraph.GridX = null;
			this.xGraph.GridY = null;
			this.xGraph.Location = new System.Drawing.Point(201, 3);
			this.xGraph.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.xGraph.Name = "xGraph";
			this.xTableLayoutPanelGraph.SetRowSpan(this.xGraph, 4);
			this.xGraph.Size = new System.Drawing.Size(539, 249);
			this.xGraph.TabIndex = 9;
			this.xGraph.TabStop = false;
			this.xGraph.Tips = null;
			this.xGraph.Zoom = ((System.Drawing.PointF)(resources.GetObject("xGraph.Zoom")));
			// 
			// xTableLayoutPanelValues
			// 
			this.xTableLayoutPanelValues.AutoSize = true;
			this.xTableLayoutPanelValues.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.xTableLayoutPanelValues.ColumnCount = 3;
			this.xTableLayoutPanelValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.xTableLayoutPanelValues.Controls.Add(this.xLabelCalibration, 0, 2);
			this.xTableLayoutPanelValues.Controls.Add(this.xLabelBlank, 0, 3);
			this.xTableLayoutPanelValues.Controls.Add(this.xTextBoxCalibrationNow, 1, 2);
			this.xTableLayoutPanelValues.Controls.Add(this.xLabelNow, 1, 0);
			this.xTableLayoutPanelValues.Controls.Add(this.xTextBoxBlankNow, 1, 3);
			this.xTableLayoutPanelValues.Controls.Add(this.xTextBoxCalibrationNew, 2, 2);
			this.xTableLayoutPanelValues.Controls.Add(this.xTextBoxBlankNew, 2, 3);
			this.xTableLayoutPanelValues.Controls.Add(this.xLabelNew, 2, 0);
			this.xTableLayoutPanelValues.Controls.Add(this.xLabelCorrelation, 0, 5);
			this.xTableLayoutPanelValues.Controls.Add(this.xTextBoxCorrelationNow, 1, 5);
			this.xTableLayoutPanelValues.Controls.Add(this.xTextBoxCorrelationNew, 2, 5);
			this.xTableLayoutPanelValues.Controls.Add(this.xLabelBase, 0, 1);
			this.xTableLayoutPanelValues.Controls.Add(this.xTextBoxBaseNow, 1, 1);
			this.xTableLayoutPanelValues.Controls.Add(this.xTextBoxBaseNew, 2, 1);
			this.xTableLayoutPanelValues.Location = new System.Drawing.Point(3, 98);
			this.xTableLayoutPanelValues.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
			this.xTableLayoutPanelValues.Name = "xTableLayoutPanelValues";
			this.xTableLayoutPanelValues.RowCount = 6;
			this.xTableLayoutPanelValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelValues.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1F));
			this.xTableLayoutPanelValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.xTableLayoutPanelValues.Size = new System.Drawing.Size(195, 103);
			this.xTableLayoutPanelValues.TabIndex = 2;
			// 
			// xLabelCalibration
			// 
			this.xLabelCalibration.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.xLabelCalibration.Location = new System.Drawing.Point(3, 40);
			this.xLabelCalibration.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xLabelCalibration.Name = "xLabelCalibration";
			this.xLabelCalibration.Size = new System.Drawing.Size(59, 14);
			this.xLabelCalibration.TabIndex = 6;
			this.xLabelCalibration.Text = "Calibration";
			this.xLabelCalibration.Tooltip = "Calibration";
			// 
			// xLabelBlank
			// 
			this.xLabelBlank.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelBlank.Location = new System.Drawing.Point(16, 62);
			this.xLabelBlank.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xLabelBlank.Name = "xLabelBlank";
			this.xLabelBlank.Size = new System.Drawing.Size(33, 14);
			this.xLabelBlank.TabIndex = 6;
			this.xLabelBlank.Text = "Blank";
			this.xLabelBlank.Tooltip = "Blank value";
			// 
			// xTextBoxCalibrationNow
			// 
			this.xTextBoxCalibrationNow.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xTextBoxCalibrationNow.BackColor = System.Drawing.Color.White;
			this.xTextBoxCalibrationNow.Location = new System.Drawing.Point(64, 37);
			this.xTextBoxCalibrationNow.Margin = new System.Windows.Forms.Padding(1);
			this.xTextBoxCalibrationNow.Name = "xTextBoxCalibrationNow";
			this.xTextBoxCalibrationNow.ReadOnly = true;
			this.xTextBoxCalibrationNow.Size = new System.Drawing.Size(64, 20);
			this.xTextBoxCalibrationNow.TabIndex = 2;
			this.xTextBoxCalibrationNow.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// xLabelNow
			// 
			this.xLabelNow.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelNow.Location = new System.Drawing.Point(84, 0);
			this.xLabelNow.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xLabelNow.Name = "xLabelNow";
			this.xLabelNow.Size = new System.Drawing.Size(27, 14);
			this.xLabelNow.TabIndex = 6;
			this.xLabelNow.Text = "Now";
			this.xLabelNow.Tooltip = "Current factors (current application)";
			// 
			// xTextBoxBlankNow
			// 
			this.xTextBoxBlankNow.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xTextBoxBlankNow.BackColor = System.Drawing.Color.White;
			this.xTextBoxBlankNow.Location = new System.Drawing.Point(64, 59);
			this.xTextBoxBlankNow.Margin = new System.Windows.Forms.Padding(1);
			this.xTextBoxBlankNow.Name = "xTextBoxBlankNow";
			this.xTextBoxBlankNow.ReadOnly = true;
			this.xTextBoxBlankNow.Size = new System.Drawing.Size(64, 20);
			this.xTextBoxBlankNow.TabIndex = 4;
			this.xTextBoxBlankNow.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// xTextBoxCalibrationNew
			// 
			this.xTextBoxCalibrationNew.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xTextBoxCalibrationNew.BackColor = System.Drawing.Color.White;
			this.xTextBoxCalibrationNew.Location = new System.Drawing.Point(130, 37);
			this.xTextBoxCalibrationNew.Margin = new System.Windows.Forms.Padding(1);
			this.xTextBoxCalibrationNew.Name = "xTextBoxCalibrationNew";
			this.xTextBoxCalibrationNew.ReadOnly = true;
			this.xTextBoxCalibrationNew.Size = new System.Drawing.Size(64, 20);
			this.xTextBoxCalibrationNew.TabIndex = 3;
			this.xTextBoxCalibrationNew.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// xTextBoxBlankNew
			// 
			this.xTextBoxBlankNew.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xTextBoxBlankNew.BackColor = System.Drawing.Color.White;
			this.xTextBoxBlankNew.Location = new System.Drawing.Point(130, 59);
			this.xTextBoxBlankNew.Margin = new System.Windows.Forms.Padding(1);
			this.xTextBoxBlankNew.Name = "xTextBoxBlankNew";
			this.xTextBoxBlankNew.ReadOnly = true;
			this.xTextBoxBlankNew.Size = new System.Drawing.Size(64, 20);
			this.xTextBoxBlankNew.TabIndex = 5;
			this.xTextBoxBlankNew.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// xLabelNew
			// 
			this.xLabelNew.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelNew.Location = new System.Drawing.Point(150, 0);
			this.xLabelNew.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xLabelNew.Name = "xLabelNew";
			this.xLabelNew.Size = new System.Drawing.Size(27, 14);
			this.xLabelNew.TabIndex = 6;
			this.xLabelNew.Text = "New";
			this.xLabelNew.Tooltip = "Calculated factors (to Apply)";
			// 
			// xLabelCorrelation
			// 
			this.xLabelCorrelation.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelCorrelation.Location = new System.Drawing.Point(3, 85);
			this.xLabelCorrelation.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xLabelCorrelation.Name = "xLabelCorrelation";
			this.xLabelCorrelation.Size = new System.Drawing.Size(60, 14);
			this.xLabelCorrelation.TabIndex = 6;
			this.xLabelCorrelation.Text = "Correlation";
			this.xLabelCorrelation.Tooltip = "Correlation (1 - best, 0 - worst)";
			// 
			// xTextBoxCorrelationNow
			// 
			this.xTextBoxCorrelationNow.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xTextBoxCorrelationNow.BackColor = System.Drawing.Color.White;
			this.xTextBoxCorrelationNow.Location = new System.Drawing.Point(64, 82);
			this.xTextBoxCorrelationNow.Margin = new System.Windows.Forms.Padding(1);
			this.xTextBoxCorrelationNow.Name = "xTextBoxCorrelationNow";
			this.xTextBoxCorrelationNow.ReadOnly = true;
			this.xTextBoxCorrelationNow.Size = new System.Drawing.Size(64, 20);
			this.xTextBoxCorrelationNow.TabIndex = 6;
			this.xTextBoxCorrelationNow.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// xTextBoxCorrelationNew
			// 
			this.xTextBoxCorrelationNew.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xTextBoxCorrelationNew.BackColor = System.Drawing.Color.White;
			this.xTextBoxCorrelationNew.Location = new System.Drawing.Point(130, 82);
			this.xTextBoxCorrelationNew.Margin = new System.Windows.Forms.Padding(1);
			this.xTextBoxCorrelationNew.Name = "xTextBoxCorrelationNew";
			this.xTextBoxCorrelationNew.ReadOnly = true;
			this.xTextBoxCorrelationNew.Size = new System.Drawing.Size(64, 20);
			this.xTextBoxCorrelationNew.TabIndex = 7;
			this.xTextBoxCorrelationNew.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// xLabelBase
			// 
			this.xLabelBase.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelBase.Location = new System.Drawing.Point(18, 18);
			this.xLabelBase.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xLabelBase.Name = "xLabelBase";
			this.xLabelBase.Size = new System.Drawing.Size(30, 14);
			this.xLabelBase.TabIndex = 6;
			this.xLabelBase.Text = "Base";
			this.xLabelBase.Tooltip = "Base calibration";
			// 
			// xTextBoxBaseNow
			// 
			this.xTextBoxBaseNow.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xTextBoxBaseNow.BackColor = System.Drawing.Color.White;
			this.xTextBoxBaseNow.Location = new System.Drawing.Point(64, 15);
			this.xTextBoxBaseNow.Margin = new System.Windows.Forms.Padding(1);
			this.xTextBoxBaseNow.Name = "xTextBoxBaseNow";
			this.xTextBoxBaseNow.ReadOnly = true;
			this.xTextBoxBaseNow.Size = new System.Drawing.Size(64, 20);
			this.xTextBoxBaseNow.TabIndex = 0;
			this.xTextBoxBaseNow.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// xTextBoxBaseNew
			// 
			this.xTextBoxBaseNew.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xTextBoxBaseNew.BackColor = System.Drawing.Color.White;
			this.xTextBoxBaseNew.Location = new System.Drawing.Point(130, 15);
			this.xTextBoxBaseNew.Margin = new System.Windows.Forms.Padding(1);
			this.xTextBoxBaseNew.Name = "xTextBoxBaseNew";
			this.xTextBoxBaseNew.ReadOnly = true;
			this.xTextBoxBaseNew.Size = new System.Drawing.Size(64, 20);
			this.xTextBoxBaseNew.TabIndex = 1;
			this.xTextBoxBaseNew.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// xLabelProgress
			// 
			this.xLabelProgress.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.xLabelProgress.Location = new System.Drawing.Point(401, 4);
			this.xLabelProgress.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.xLabelProgress.Name = "xLabelProgress";
			this.xLabelProgress.Size = new System.Drawing.Size(10, 14);
			this.xLabelProgress.TabIndex = 6;
			this.xLabelProgress.Text = "#";
			// 
			// ChildCalibrate
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(743, 485);
			this.Controls.Add(this.xTableLayoutPanelGraph);
			this.MinimumSize = new System.Drawing.Size(480, 330);
			this.Name = "ChildCalibrate";
			this.Text = "Calibrate";
			this.CloseChild += new System.EventHandler(this.ChildCalibrate_CloseChild);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ChildCalibrate_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ChildCalibrate_DragEnter);
			this.xTableLayoutPanelGraph.ResumeLayout(false);
			this.xTableLayoutPanelGraph.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.xDataGridView)).EndInit();
			this.xTableLayoutPanelButtons.ResumeLayout(false);
			this.xTableLayoutPanelButtons.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.xBusy)).EndInit();
			this.xTableLayoutPanelUnits.ResumeLayout(false);
			this.xTableLayoutPanelChannels.ResumeLayout(false);
			this.xTableLayoutPanelChannels.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.xGraph)).EndInit();
			this.xTableLayoutPanelValues.ResumeLayout(false);
			this.xTableLayoutPanelValues.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion Designer
	}

}
