/*
 * Implements the analysis child window: a sample ID with optional auto-numbering, weight or
 * surface entry, an application picker, and buttons that start or stop an analysis and run
 * furnace, gas and leakage actions. Static members work through the single instance saved by the
 * constructor, so they must not be called before that constructor has run. The static flag set
 * _items decides which inputs and buttons are shown; ShowItems changes it and RedrawAnalysis uses
 * it to switch between the idle and running layouts. Events from Analysis, Furnace, Balance,
 * LimsImport and ConfigBase update the controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor {
public partial class ChildAnalysis: FormChild {
	/// <summary>
	/// Raised from the alternative-furnace checkbox when its state changes, unless the application
	/// is in offline mode.
	/// </summary>
	public static event Action FurnaceAlternative;
	/// <summary>
	/// Bits up to Leakage pick controls; the device entries below are fixed combinations of them.
	/// Several device names share one value, so a value alone does not tell which device it came
	/// from. No device entry includes Surface or AlternativeFurnace; those bits are only set
	/// through ShowItems.
	/// </summary>
	[Flags]
	public enum Item {
		None = 0,
		// Items
		Weight = 1,
		Surface = 2,
		Purge = 4,
		AlternativeFurnace = 8,
		// Buttons
		Furnace = 16,
		Gas = 32,
		AlternativeGas = 64,
		Leakage = 128,
		// Devices
		CHS500 = Weight,
		CHS501 = Weight,
		CHS502 = Weight,
		CS2000 = Weight,
		CS2001 = Weight,
		CS2002 = Weight | Purge | Furnace | Leakage,
		CS500 = Weight,
		CS501 = Weight | Gas | AlternativeGas,
		CS502 = Weight | Gas | AlternativeGas,
		CS800 = Weight | Purge | Furnace,
		CS801 = Weight | Purge | Furnace,
		CS802 = Weight | Purge | Furnace | Leakage,
		CS900 = Weight | Furnace,
		CS902 = Weight | Furnace,
		CW800 = Weight,
		CW801 = Weight | AlternativeGas,
		CW802 = Weight | AlternativeGas,
		H500 = Weight | Gas,
		H501 = Weight | Gas,
		H502 = Weight | Gas,
		OH900 = Weight | Furnace | Gas,
		OH901 = Weight | Furnace | Gas,
		ON900 = Weight | Furnace | Gas,
		ON901 = Weight | Furnace | Gas,
		ONH2000 = Weight | Furnace | Gas,
		ONH2001 = Weight | Furnace | Gas,
		SC500 = Gas,
		SC800 = Gas,
		SC802 = Gas,
	}
	static       ChildAnalysis _instance;
	static       Item          _items;
	static       Image         _imageLIMSEmpty;
	static       Image         _imageLIMSGreen;
	// Id
	public static string GetId {
		get {
			string id = _instance.xComboBoxId.Text;
			if (_instance.xCheckBoxAutoNumber.Checked) {
				int num = (int)_instance.xTextBoxNumber.GetDouble;
				id = string.Format(Devices.Current.GetConfig().FormatIdAutoNumber, id, num);
				_instance.xTextBoxNumber.SetDouble(num + 1);
			}
			return id;
		}
	}
	// Weight
	public static double GetWeight {
		get {
			double weight = double.NaN;
			if ((_items & Item.Weight) != 0)
				weight = _instance.xTextBoxWeight.GetDouble;
			if ((_items & Item.Surface) != 0)
				weight = _instance.xTextBoxSurface.GetDouble;
			return weight;
		}
	}

	public ChildAnalysis() {
		InitializeComponent();
		Text = "Analysis";
		Lng.ParentAdd(this, components);
		// Everything below runs only when App.IsLng is true; otherwise _instance is never set and
		// the static members have no form to use.
		if (!App.IsLng) return;
		_instance              = this;
		ToolbarIcon            = Res.GetIcon   ("Childs.Analysis.ico");
		xButtonBalance.Image   = Res.GetImage  ("Buttons.Balance.ico");
		xButtonTare.Image      = Res.GetImage  ("Buttons.Tare.ico");
		xButtonSurface.Image   = Res.GetImage  ("Buttons.Cylinder.ico");
		xButtonAnalysisStart.Image = Res.GetImage  ("Buttons.Analysis.ico");
		xButtonAnalysisStop.Image  = Res.GetImage  ("Buttons.Stop.ico");
		xButtonAnalysisAbort.Image = Res.GetImage  ("Buttons.Abort.ico");
		xButtonFurnace.Image   = Res.GetImage  ("Buttons.Updown.ico");
		xButtonGas.Image       = Res.GetImage  ("Buttons.RightUp.ico");
		xButtonAlternativeGas.Image = Res.GetImage  ("Buttons.RightDown.ico");
		xButtonLeakage.Image   = Res.GetImage  ("Buttons.Tube.ico");
		_imageLIMSEmpty        = Res.GetImage  ("Buttons.CircleEmpty.ico");
		_imageLIMSGreen        = Res.GetImage  ("Buttons.CircleGreen.ico");
		pictureBoxRun.Image    = Res.GetImage  ("Images.Elements.gif");
		pictureBoxProgress.Image = Res.GetImage("Images.Dots.gif");
		xTextBoxNumber.SetDouble(1);
		xTextBoxWeight.SetDouble();
		xTextBoxSurface.SetDouble();
		Pelbenor.Layout.RegisterWindow(this);
		// Setting Checked here raises the CheckedChanged handlers. This also applies the
		// number-box visibility and can raise FurnaceAlternative during construction.
		xTextBoxNumber.Visible = xLabelNumber.Visible = xCheckBoxAutoNumber.Checked = Profile.Instance.ChildAnalysisAutoNumber;
		xCheckBoxPrepurge.Checked = Profile.Instance.ChildAnalysisPrepurge;
		xCheckBoxPostwaiting.Checked = Profile.Instance.ChildAnalysisPostwaiting;
		xCheckBoxAlternativeFurnace.Checked = Profile.Instance.ChildAnalysisAlternativeFurnace;
		FormMain.FKeyPressed += FormMain_FKeyPressed;
		Analysis.Started     += Analysis_Started;
		Analysis.Finished    += Analysis_Finished;
		Furnace.Finished     += Furnace_Finished;
		Balance.StatusUpdated += Balance_StatusUpdated;
		LimsImport.Event     += LimsImport_Event;
		ConfigBase.Changed   += ConfigBase_Changed;
		History(null);
		RedrawAnalysis(false);
	}
	public static void ClearWeight() {
		_instance.xTextBoxWeight.SetDouble();
		_instance.xTextBoxSurface.SetDouble();
	}
	public static void SetId(string id = null) {
		if (id == null)
			 _instance.History(null);
		else _instance.xComboBoxId.Text = id;
	}
	/// <summary>
	/// Can be called from any thread. Off the UI thread the update is queued with BeginInvoke, so
	/// it has not taken effect yet when this method returns.
	/// </summary>
	public static void ShowItems(Item show, Item hide = Item.None) {
		if (_instance.InvokeRequired)
			_instance.BeginInvoke(new MethodInvoker(() => { _instance.ShowItemsInvoked(show, hide); }));
		else
			 _instance.ShowItemsInvoked(show, hide);
	}
	void ShowItemsInvoked(Item show, Item hide) {
		_items |= show;
		// XOR followed by AND clears exactly the hide bits. Example: _items = Weight|Purge (5) and
		// hide = Purge (4) give 5 ^ 4 = 1 and 5 & 1 = 1, leaving only Weight. A hide bit that was
		// not set stays cleared. Show is applied first, so a bit passed in both show and hide ends
		// up cleared.
		_items &= _items ^ hide;
		xTextBoxWeight.Visible = xLabelWeight.Visible   = (_items & Item.Weight) != 0;
		xButtonBalance.Visible = (_items & Item.Weight) != 0 && Profile.Instance.BalanceSettings.CanRequest;
		xButtonTare.Visible    = (_items & Item.Weight) != 0 && Profile.Instance.BalanceSettings.CanTare;
		xTextBoxSurface.Visible = xButtonSurface.Visible = xLabelSurface.Visible = (_items & Item.Surface) != 0;
		xCheckBoxPrepurge.Visible = xCheckBoxPostwaiting.Visible = (_items & Item.Purge) != 0;
		xCheckBoxAlternativeFurnace.Visible = (_items & Item.AlternativeFurnace) != 0;
		// While an analysis runs, the bottom buttons stay as RedrawAnalysis set them and only the
		// progress image follows the Surface bit.
		if (Analysis.IsRunning) {
			pictureBoxProgress.Visible = (_items & Item.Surface) == 0;
		} else {
			xButtonFurnace.Visible      = !App.IsOfflineMode && (_items & Item.Furnace) != 0;
			xButtonGas.Visible          = !App.IsOfflineMode && (_items & Item.Gas) != 0;
			xButtonAlternativeGas.Visible = !App.IsOfflineMode && (_items & Item.AlternativeGas) != 0;
			xButtonLeakage.Visible      = !App.IsOfflineMode && (_items & Item.Leakage) != 0;
		}
	}
	/// <summary>
	/// Always queued with BeginInvoke, even on the UI thread, so the window handle must already
	/// exist.
	/// </summary>
	public static void FurnaceEnable(bool enable) {
		_instance.BeginInvoke(new MethodInvoker(() => { _instance.xButtonFurnace.Visible = enable; }));
	}
	/// <summary>
	/// With start true, this shows the running layout: the options panel is locked, the animations
	/// are shown, and Start is swapped for Stop and Abort. With start false, it restores the idle
	/// buttons that are allowed by _items and offline mode.
	/// </summary>
	void RedrawAnalysis(bool start) {
		xTableLayoutPanelOptions.Enabled = !start;
		pictureBoxRun.Visible      =  start;
		pictureBoxProgress.Visible = (_items & Item.Surface) == 0 & start;
		xButtonAnalysisStart.Visible = !start && !App.IsOfflineMode;
		xButtonAnalysisStop.Visible  =  start;
		xButtonAnalysisAbort.Visible =  start;
		xButtonFurnace.Visible         = !start && !App.IsOfflineMode && (_items & Item.Furnace) != 0;
		xButtonGas.Visible             = !start && !App.IsOfflineMode && (_items & Item.Gas) != 0;
		xButtonAlternativeGas.Visible  = !start && !App.IsOfflineMode && (_items & Item.AlternativeGas) != 0;
		xButtonLeakage.Visible         = !start && !App.IsOfflineMode && (_items & Item.Leakage) != 0;
	}
	/// <summary>
	/// A non-blank entry is added only when PopupAnalysisIdAutoAdd is on. It is moved to the front
	/// without duplicates, so [A, B, C] plus B becomes [B, A, C]. The combo list is reloaded from
	/// the profile on every call, including calls with null.
	/// </summary>
	void History(string add = null) {
		if (add != null && add.Trim().Length > 0 &&
			Profile.Instance.PopupAnalysisIdAutoAdd) {
			var strings = new System.Collections.ArrayList();
			if (Profile.Instance.ChildAnalysisId != null)
				strings = new System.Collections.ArrayList(Profile.Instance.ChildAnalysisId);
			if(strings.Contains(add)) strings.Remove(add);
			strings.Insert(0, add);
			Profile.Instance.ChildAnalysisId = (string[])strings.ToArray(typeof(string));
		}
		xComboBoxId.BeginUpdate();
		xComboBoxId.Items.Clear();
		if (Profile.Instance.ChildAnalysisId != null) xComboBoxId.Items.AddRange(Profile.Instance.ChildAnalysisId);
		xComboBoxId.EndUpdate();
	}
	void FormMain_FKeyPressed(int fkey) {
		if (fkey == 2) xButtonFurnace.PerformClick();
		if (fkey == 3) {
			xComboBoxId.SelectAll();
			xComboBoxId.Focus();
			Activate();
		}
		// Both buttons share F4; PerformClick does nothing on a hidden or disabled button, so only
		// the one currently shown acts.
		if (fkey == 4) {
			xButtonBalance.PerformClick();
			xButtonSurface.PerformClick();
		}
		if (fkey == 5) xButtonAnalysisStart.PerformClick();
		if (fkey == 6) xButtonTare.PerformClick();
	}
	void Analysis_Started() {
		RedrawAnalysis(true);
	}
	void Analysis_Finished() {
		RedrawAnalysis(false);
	}
	/// <summary>
	/// A furnace toggle hides Stop and Abort; if an analysis is still running they are restored
	/// here rather than redrawing the whole layout.
	/// </summary>
	void Furnace_Finished() {
		if(!Analysis.IsRunning)
			RedrawAnalysis(false);
		else xButtonAnalysisStop.Visible = xButtonAnalysisAbort.Visible = true;
	}
	/// <summary>
	/// Re-enables the balance buttons that the Balance and Tare clicks disabled while waiting for
	/// the device.
	/// </summary>
	void Balance_StatusUpdated() {
		xTextBoxWeight.Text  = Balance.BalanceWeight;
		xButtonBalance.Enabled = xButtonTare.Enabled = true;
	}
	/// <summary>
	/// A green icon means the import reported an ID or a weight that has not been viewed yet. It is
	/// not set while the LIMS form is open, and it is reset to empty when the button is clicked.
	/// </summary>
	void LimsImport_Event(LimsImport.EventType type, string message) {
		switch (type) {
			case LimsImport.EventType.ConfigEmpty:
				xButtonLIMS.Visible = false;
				break;
			case LimsImport.EventType.ConfigError:
				xButtonLIMS.Visible = true;
				xButtonLIMS.Enabled = false;
				xButtonLIMS.Image = _imageLIMSEmpty;
				break;
			case LimsImport.EventType.ConfigExists:
				xButtonLIMS.Visible = true;
				xButtonLIMS.Enabled = true;
				xButtonLIMS.Image = _imageLIMSEmpty;
				break;
			case LimsImport.EventType.Id:
			case LimsImport.EventType.Weight:
				if(!FormLIMS.IsShown)
					xButtonLIMS.Image = _imageLIMSGreen;
				break;
		}
	}
	void ConfigBase_Changed() {
		xComboBoxApplication.Text = Devices.Current.GetConfig().Name;
	}
	void xButtonBalance_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsTop);
		xButtonBalance.Enabled = xButtonTare.Enabled = false;
		// Passing false asks for a weight reading; the Tare handler passes true.
		Profile.Instance.BalanceSettings.Communicate(false);
	}
	void xButtonTare_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsTop);
		xButtonBalance.Enabled = xButtonTare.Enabled = false;
		Profile.Instance.BalanceSettings.Communicate(true);
	}
	void xButtonLIMS_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsTop);
		xButtonLIMS.Image = _imageLIMSEmpty;
		// An imported weight goes into whichever of the weight or surface boxes the current items
		// show, or into both if both bits are set.
		if (FormLIMS.ShowForm() == DialogResult.OK) {
			if (FormLIMS.GetItem.IdOk)
				xComboBoxId.Text = FormLIMS.GetItem.Id;
			if (FormLIMS.GetItem.WeightOk) {
				if ((_items & Item.Weight) != 0)
					xTextBoxWeight.Text = FormLIMS.GetItem.Weight;
				if ((_items & Item.Surface) != 0)
					xTextBoxSurface.Text = FormLIMS.GetItem.Weight;
			}
		}
	}
	/// <summary>
	/// Validates input before starting. The weight must reach the config's BalanceMinimumWeight.
	/// The surface must reach MinimumSurface, which needs the config to implement
	/// Common.ISurfaceSpecial or the cast throws.
	/// </summary>
	void xButtonAnalysisStart_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsBottom);
		double weight = double.NaN;
		if ((_items & Item.Weight) != 0) {
			weight = xTextBoxWeight.GetDouble;
			if (weight < Devices.Current.GetConfig().BalanceMinimumWeight) {
				xTextBoxWeight.Focus();
				PopupError.Show(Msg.Child.Analysis.Weight, xTextBoxWeight, 0, xTextBoxWeight.Height);
				return;
			}
		}
		if ((_items & Item.Surface) != 0) {
			weight = xTextBoxSurface.GetDouble;
			if (weight < ((Common.ISurfaceSpecial)Devices.Current.GetConfig()).MinimumSurface) {
				xTextBoxSurface.Focus();
				PopupError.Show(Msg.Child.Analysis.Surface, xTextBoxSurface, 0, xTextBoxSurface.Height);
				return;
			}
		}
		// Holding Shift while clicking skips the deficiency check and starts anyway.
		if (!Deficiency.IsOk && Control.ModifierKeys != Keys.Shift) {
			PopupError.Show(Msg.Child.Analysis.Deficiency + "\n" +
				Msg.Child.Analysis.DeficiencyError + "\n" + Deficiency.GetErrors(false), xButtonAnalysisStart, 0, xButtonAnalysisStart.Height);
			return;
		}
		// History stores the ID text before GetId appends and increments the number. The weight
		// box is cleared only after its value has been read into weight.
		History(xComboBoxId.Text);
		xTextBoxWeight.SetDouble();
		Analysis.Start(GetId, weight);
	}
	void xButtonAnalysisStop_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsBottom);
		Analysis.Stop(false);
	}
	void xButtonAnalysisAbort_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsBottom);
		Analysis.Stop(true);
	}
	void xButtonFurnace_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsBottom);
		// Uses the running layout during furnace movement, but hides Stop and Abort because no
		// analysis is under way; Furnace_Finished puts things back.
		if(!Analysis.IsRunning) RedrawAnalysis(true);
		xButtonAnalysisStop.Visible = xButtonAnalysisAbort.Visible = false;
		Furnace.Toggle();
	}
	void xButtonGas_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsBottom);
		if (!Deficiency.IsOk && Control.ModifierKeys != Keys.Shift) {
			PopupError.Show(Msg.Child.Analysis.Deficiency + "\n" +
				Msg.Child.Analysis.DeficiencyError + "\n" + Deficiency.GetErrors(false), xButtonGas, 0, xButtonGas.Height);
			return;
		}
			// Passes -1 in place of a sample weight; the alternative gas handler passes -2.
			Analysis.Start(Msg.Child.Analysis.GasCalibrationID, -1);
	}
	void xButtonAlternativeGas_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsBottom);
		if (!Deficiency.IsOk && Control.ModifierKeys != Keys.Shift) {
			PopupError.Show(Msg.Child.Analysis.Deficiency + "\n\n" +
				Msg.Child.Analysis.DeficiencyError + "\n" + Deficiency.GetErrors(false), xButtonAlternativeGas, 0, xButtonAlternativeGas.Height);
			return;
		}
			Analysis.Start(Msg.Child.Analysis.AlternativeGasCalibrationID, -2);
	}
	void xButtonLeakage_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsBottom);
		Analysis.Leakage();
	}
	/// <summary>
	/// Return moves focus along the entry chain: ID, number (if shown), surface or weight,
	/// application, and back to ID. F4 without Shift is marked handled so the combo box's own F4
	/// drop-down does not open.
	/// </summary>
	void xComboBoxId_KeyDown(object sender, KeyEventArgs e) {
		if (e.KeyCode == Keys.F3) xComboBoxId.DroppedDown = true;
		if (e.KeyCode == Keys.F4 && !e.Shift)
			e.Handled = true;
		if (e.KeyCode == Keys.Return) {
			e.SuppressKeyPress = true;
			if(xTextBoxNumber.Visible)
				xTextBoxNumber.Focus();
			else {
				if (xTextBoxSurface.Visible) xTextBoxSurface.Focus();
				else xTextBoxWeight.Focus();
			}
		}
	}
	void xButtonSurface_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelButtonsTop);
		var frm = new PopupSurface();
		frm.Show(xTextBoxSurface, 0, xTextBoxSurface.Height);
	}
	void xTextBoxNumber_KeyDown(object sender, KeyEventArgs e) {
		if (e.KeyCode == Keys.Return) {
			e.SuppressKeyPress = true;
			if (xTextBoxSurface.Visible) xTextBoxSurface.Focus();
			else xTextBoxWeight.Focus();
		}
	}
	void xTextBoxWeight_KeyDown(object sender, KeyEventArgs e) {
		if (e.KeyCode == Keys.Return) {
			e.SuppressKeyPress = true;
			xComboBoxApplication.Focus();
		}
	}
	void xTextBoxSurface_KeyDown(object sender, KeyEventArgs e) {
		if (e.KeyCode == Keys.Return) {
			e.SuppressKeyPress = true;
			xComboBoxApplication.Focus();
		}
	}
	/// <summary>
	/// Switching DropDownStyle to Simple and back closes the native list so that a custom popup
	/// appears instead. The text is saved and restored around this in case the switch resets it.
	/// The one-millisecond timer delays the popup until this event has finished.
	/// </summary>
	void xComboBoxId_DropDown(object sender, EventArgs e) {
		string text = xComboBoxId.Text;
		xComboBoxId.DropDownStyle = ComboBoxStyle.Simple;
		xComboBoxId.DropDownStyle = ComboBoxStyle.DropDown;
		var time = new Timer();
		time.Interval = 1;
		time.Tick += timerId_Tick;
		time.Start();
		xComboBoxId.Text = text;
	}
	/// <summary>
	/// The timer is stopped on its first tick, so each drop-down opens exactly one popup.
	/// </summary>
	void timerId_Tick(object sender, EventArgs e) {
		(sender as Timer).Stop();
		var frm = new PopupAnalysisId();
		frm.Show(xComboBoxId, 0, xComboBoxId.Height);
		frm.SelectId(xComboBoxId.Text);
	}
	/// <summary>
	/// Click saves the setting only on user interaction; visibility is handled in CheckedChanged,
	/// which also runs when the constructor sets Checked.
	/// </summary>
	void xCheckBoxAutoNumber_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelOptions);
		Profile.Instance.ChildAnalysisAutoNumber = xCheckBoxAutoNumber.Checked;
	}
	void xCheckBoxAutoNumber_CheckedChanged(object sender, EventArgs e) {
		xLabelNumber.Visible = xTextBoxNumber.Visible = xCheckBoxAutoNumber.Checked;
	}
	void xCheckBoxPrepurge_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelOptions);
		Profile.Instance.ChildAnalysisPrepurge = xCheckBoxPrepurge.Checked;
	}
	void xCheckBoxPostwaiting_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelOptions);
		Profile.Instance.ChildAnalysisPostwaiting = xCheckBoxPostwaiting.Checked;
	}
	void xCheckBoxAlternativeFurnace_Click(object sender, EventArgs e) {
		Animate.Fancy(sender, xTableLayoutPanelOptions);
	}
	/// <summary>
	/// Saved on every state change, including the one made from the profile in the constructor.
	/// </summary>
	void xCheckBoxAlternativeFurnace_CheckedChanged(object sender, EventArgs e) {
		Profile.Instance.ChildAnalysisAlternativeFurnace = xCheckBoxAlternativeFurnace.Checked;
		if (FurnaceAlternative != null && !App.IsOfflineMode) FurnaceAlternative();
	}
	/// <summary>
	/// Blocks typed input so the text cannot be edited. Arrow and page keys open the drop-down,
	/// which then shows the application popup. F4 without Shift is handled and ignored.
	/// </summary>
	void xComboBoxApplication_KeyDown(object sender, KeyEventArgs e) {
		if (e.KeyCode == Keys.F4 && !e.Shift) {
			e.Handled = true;
			return;
		}
		if(e.KeyCode == Keys.Return) xComboBoxId.Focus();
		if(e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Prior || e.KeyCode == Keys.Next)
			xComboBoxApplication.DroppedDown = true;
		else e.SuppressKeyPress = e.KeyCode != Keys.F4;
	}
	void xComboBoxApplication_DropDown(object sender, EventArgs e) {
		xComboBoxApplication.DropDownStyle = ComboBoxStyle.Simple;
		xComboBoxApplication.DropDownStyle = ComboBoxStyle.DropDown;
		var time = new Timer();
		time.Interval = 1;
		time.Tick += timerApplication_Tick;
		time.Start();
	}
	void timerApplication_Tick(object sender, EventArgs e) {
		(sender as Timer).Stop();
		var frm = new PopupApplication(PopupApplication.Mode.Select);
		frm.Show(xComboBoxApplication, 0, xComboBoxId.Height);
	}
}}
