/*
 * Shows and edits calibration factors for up to four channels of the current device. The
 * constructor shows only the rows whose channel exists, keeps each present factor in _factors and
 * fills the unit lists. Apply converts checked entries to each channel's unit and passes them to
 * Devices.Current.DoCalibration, while Reset sets checked factors to 1. Both record
 * CalibrationModified, redraw through UpdateFactors and raise ConfigBase.OnChanged. On close, any
 * factor outside 0.5 to 2 is put back to its value from opening.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Pelbenor {
	public partial class FormCalibration : Form {
		/// <summary>
		/// Accepted factor range, inclusive at both ends. UpdateFactors bolds values outside it and
		/// the Closed handler reverts them.
		/// </summary>
		private const double _max = 2d;
		private const double _min = 0.5;

		[XmlType("FormCalibrationState")]
		public class FormState {
			public int Left = 100, Top = 100, UnitIndex = 0;
		}
		/// <summary>
		/// FormState is a class, so Move and Closed write straight into the object held by
		/// Profile.Instance.
		/// </summary>
		private FormState _state = null;
		private DateTime[] _ids = null;
		/// <summary>
		/// Factors as loaded when the form opened, indexed by channel. Entries for absent channels
		/// stay 0 and are never read, because the Closed loop also checks IsChannel.
		/// </summary>
		private double[] _factors = new double[4];

		public FormCalibration(DateTime[] ids) {
			InitializeComponent();
			this.Icon = App.Icon;

			_state = Profile.Instance.FormCalibrationState;
			this.Location = new System.Drawing.Point(_state.Left, _state.Top);

			_ids = ids;


			// The four blocks do the same for channel indexes 0 to 3. DataSource is set before
			// SelectedIndex because an index is valid only once the items exist.
			if (Channel.Instance.IsChannel(0)) {
				checkBoxChannel1.Visible = true;
				checkBoxChannel1.Text = Channel.Instance.ChannelName(0);
				textBoxChannel1.Visible = true;
				textBoxFactor1.Visible = true;
				_factors[0] = Devices.Current.GetConfig().Factors[0].Calibration;

				comboBox1.Visible = true;
				comboBox1.DataSource = Units.GetElementsList(0);
				comboBox1.SelectedIndex = Units.GetElementsIndex(0);
				textBoxDate1.Visible = true;
			}

			if (Channel.Instance.IsChannel(1)) {
				checkBoxChannel2.Visible = true;
				checkBoxChannel2.Text = Channel.Instance.ChannelName(1);
				textBoxChannel2.Visible = true;
				textBoxFactor2.Visible = true;
				_factors[1] = Devices.Current.GetConfig().Factors[1].Calibration;

				comboBox2.Visible = true;
				comboBox2.DataSource = Units.GetElementsList(1);
				comboBox2.SelectedIndex = Units.GetElementsIndex(1);
				textBoxDate2.Visible = true;
			}

			if (Channel.Instance.IsChannel(2)) {
				checkBoxChannel3.Visible = true;
				checkBoxChannel3.Text = Channel.Instance.ChannelName(2);
				textBoxChannel3.Visible = true;
				textBoxFactor3.Visible = true;
				_factors[2] = Devices.Current.GetConfig().Factors[2].Calibration;

				comboBox3.Visible = true;
				comboBox3.DataSource = Units.GetElementsList(2);
				comboBox3.SelectedIndex = Units.GetElementsIndex(2);
				textBoxDate3.Visible = true;
			}

			if (Channel.Instance.IsChannel(3)) {
				checkBoxChannel4.Visible = true;
				checkBoxChannel4.Text = Channel.Instance.ChannelName(3);
				textBoxChannel4.Visible = true;
				textBoxFactor4.Visible = true;
				_factors[3] = Devices.Current.GetConfig().Factors[3].Calibration;

				comboBox4.Visible = true;
				comboBox4.DataSource = Units.GetElementsList(3);
				comboBox4.SelectedIndex = Units.GetElementsIndex(3);
				textBoxDate4.Visible = true;
			}

			UpdateFactors();

			if (App.UserLevel > (int)UserType.CommonUser) groupBoxPowerUser.Visible = true;

			comboBoxUnits.DataSource = Units.GetCommonList();
			// The saved index is used as it is, so it must fall inside the common list or the
			// setter throws.
			comboBoxUnits.SelectedIndex = _state.UnitIndex;

		}



		/// <summary>
		/// Every Hutton on the form raises this handler. The id is looked up through Lngo.Txt, and
		/// the text goes both to the status bar and to the sender's tooltip.
		/// </summary>
		private void hutton_HelpEvent(object sender, string id) {
			string tip = Lngo.Txt(id);
			statusBar.Text = tip;
			this.toolTip.SetToolTip(sender as System.Windows.Forms.Control, tip);
		}


		/// <summary>
		/// Every checked channel is validated before anything is written. A parse failure or a
		/// value of zero or less lands in the catch, which focuses that box and returns, so no
		/// channel is applied. Unchecked channels stay NaN in the array sent to DoCalibration.
		/// </summary>
		private void huttonApply_Click(object sender, System.EventArgs e) {
			double[] value = new double[4] { double.NaN, double.NaN, double.NaN, double.NaN };
			bool[] apply = new bool[4] { false, false, false, false };

			if (checkBoxChannel1.Checked) {
				try {
					// Commas become dots before parsing with App.NumberFormat.
					value[0] = double.Parse(textBoxChannel1.Text.Replace(',', '.'), App.NumberFormat);
					if (value[0] <= 0) throw new Exception();
					// Converts from the common unit to the channel's unit. With an entry of 5, a
					// common factor of 1000 and a channel factor of 10, the value sent is 5 * 1000
					// / 10 = 500.
					value[0] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(0, comboBox1.SelectedIndex);
					apply[0] = true;
				} catch {
					textBoxChannel1.Focus();
					return;
				}
			}

			if (checkBoxChannel2.Checked) {
				try {
					value[1] = double.Parse(textBoxChannel2.Text.Replace(',', '.'), App.NumberFormat);
					if (value[1] <= 0) throw new Exception();
					value[1] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(1, comboBox2.SelectedIndex);
					apply[1] = true;
				} catch {
					textBoxChannel2.Focus();
					return;
				}
			}

			if (checkBoxChannel3.Checked) {
				try {
					value[2] = double.Parse(textBoxChannel3.Text.Replace(',', '.'), App.NumberFormat);
					if (value[2] <= 0) throw new Exception();
					value[2] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(2, comboBox3.SelectedIndex);
					apply[2] = true;
				} catch {
					textBoxChannel3.Focus();
					return;
				}
			}

			if (checkBoxChannel4.Checked) {
				try {
					value[3] = double.Parse(textBoxChannel4.Text.Replace(',', '.'), App.NumberFormat);
					if (value[3] <= 0) throw new Exception();
					value[3] *= Units.GetCommonListFactor(comboBoxUnits.SelectedIndex) / Units.GetElementsListFactor(3, comboBox4.SelectedIndex);
					apply[3] = true;
				} catch {
					textBoxChannel4.Focus();
					return;
				}
			}

			Devices.Current.DoCalibration(_ids, value);
			for (int i = 0; i < 4; i++) if (apply[i]) Devices.Current.GetConfig().CalibrationModified[i] = DateTime.Now.Ticks;

			UpdateFactors();

			// Each uncheck fires checkBoxChannel_CheckedChanged, which disables Apply once all
			// four are clear.
			checkBoxChannel1.Checked = false;
			checkBoxChannel2.Checked = false;
			checkBoxChannel3.Checked = false;
			checkBoxChannel4.Checked = false;
			textBoxChannel1.Text = null;
			textBoxChannel2.Text = null;
			textBoxChannel3.Text = null;
			textBoxChannel4.Text = null;
			ConfigBase.OnChanged();
		}




		private void huttonClose_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		private void FormCalibration_Move(object sender, EventArgs e) {
			_state.Left = this.Left;
			_state.Top = this.Top;
		}

		private void checkBoxChannel_CheckedChanged(object sender, EventArgs e) {
			huttonApply.Enabled = checkBoxChannel1.Checked || checkBoxChannel2.Checked || checkBoxChannel3.Checked || checkBoxChannel4.Checked;
		}

		/// <summary>
		/// Sets each checked channel's factor to 1, inside the accepted range, and records the time
		/// without calling DoCalibration. The checkboxes are cleared, but the typed values are left
		/// in place.
		/// </summary>
		private void huttonReset_Click(object sender, EventArgs e) {
			if (checkBoxChannel1.Checked) {
				Devices.Current.GetConfig().Factors[0].Calibration = 1;
				Devices.Current.GetConfig().CalibrationModified[0] = DateTime.Now.Ticks;
			}
			if (checkBoxChannel2.Checked) {
				Devices.Current.GetConfig().Factors[1].Calibration = 1;
				Devices.Current.GetConfig().CalibrationModified[1] = DateTime.Now.Ticks;
			}
			if (checkBoxChannel3.Checked) {
				Devices.Current.GetConfig().Factors[2].Calibration = 1;
				Devices.Current.GetConfig().CalibrationModified[2] = DateTime.Now.Ticks;
			}
			if (checkBoxChannel4.Checked) {
				Devices.Current.GetConfig().Factors[3].Calibration = 1;
				Devices.Current.GetConfig().CalibrationModified[3] = DateTime.Now.Ticks;
			}

			UpdateFactors();

			checkBoxChannel1.Checked = false;
			checkBoxChannel2.Checked = false;
			checkBoxChannel3.Checked = false;
			checkBoxChannel4.Checked = false;
			ConfigBase.OnChanged();
		}

		/// <summary>
		/// A present channel whose factor ended above 2 or below 0.5 gets back its value from
		/// opening. A single warning covers all such channels, and the time set by Apply or Reset
		/// stays as it is.
		/// </summary>
		private void FormCalibration_Closed(object sender, EventArgs e) {
			bool wrongFactorsApplied = false;
			for (int i = 0; i < 4; i++) { 
				if (Channel.Instance.IsChannel(i)) {
					if (Devices.Current.GetConfig().Factors[i].Calibration > _max || Devices.Current.GetConfig().Factors[i].Calibration < _min) {
						Devices.Current.GetConfig().Factors[i].Calibration = _factors[i];
						wrongFactorsApplied = true;
					}
				}
			}
			if (wrongFactorsApplied) MessageBox.Show(Lngo.Txt("FormBaseCalibration.Message.WrongCalibration.Text"), Lngo.Txt("FormBaseCalibration.Message.WrongCalibration.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			_state.UnitIndex = comboBoxUnits.SelectedIndex;
		}

		private void huttonHelp_Click(object sender, System.EventArgs e) {
			Help.DisplayTopic(this);
		}
	}
}
