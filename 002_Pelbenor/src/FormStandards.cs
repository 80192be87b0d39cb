using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Pelbenor {
    public partial class FormStandards : XForm {
        private readonly BindingList<Standard> _standards = new BindingList<Standard>();

        private Standard _current;
        private readonly BindingList<Standard.Element> _elements = new BindingList<Standard.Element>();

        public FormStandards() {
            InitializeComponent();
            Lng.ParentAdd(this, components);

            if (!App.IsLng) return;

            // Icon
            Icon = App.Icon;

            // Buttons
            xButtonOk.Image = Res.GetImage("Buttons.Ok.ico");
            xButtonCancel.Image = Res.GetImage("Buttons.Cancel.ico");

            // Size
            if (ConfigGlobal.Instance.FormStandardsW == 0)
                StartPosition = FormStartPosition.CenterScreen;
            else {
                // A saved width of 0 means no bounds were stored yet, hence centring. The stored
                // bounds are the normal-state ones, so they are applied even when maximized.
                if (ConfigGlobal.Instance.FormStandardsM) WindowState = FormWindowState.Maximized;
                Location = new Point(ConfigGlobal.Instance.FormStandardsX, ConfigGlobal.Instance.FormStandardsY);
                Size = new Size(ConfigGlobal.Instance.FormStandardsW, ConfigGlobal.Instance.FormStandardsH);
            }

            // Do it (before binding: Mono's grid fails on rows added to a bound list)
            DataBase.StandardsSelect(Filter);

            // Bind
            bindingSourceStandard.DataSource = _standards;
            bindingSourceElement.DataSource = _elements;
            bindingSourceElementName.DataSource = Enum.GetValues(typeof(Channel.Element));
            bindingSourceElementUnit.DataSource = Units.GetCommonList();

            // The element grid follows the current standard from the start and from each value typed
            // into it: Mono raises CurrentChanged neither on binding nor for the first standard added
            // to an empty list, and a new standard gets its Id only after it became the current one.
            xDataGridViewStandard.CellValueChanged += bindingSourceStandard_CurrentChanged;
            bindingSourceStandard_CurrentChanged(this, EventArgs.Empty);

            // Mono fills the bound rows once the form loads, and sizes the columns only for edits.
            Load += (sender, e) => xDataGridViewStandard.AutoResizeColumns();
        }

        private bool Filter(string id, byte[] data) {
            // Add to list
            _standards.Add(Standard.Deserialize(data));

            return true;
        }

        private void FormStandards_SizeChanged(object sender, EventArgs e) {
            // Only normal-state bounds are saved, so maximizing does not overwrite the size
            // restored on the next start.
            if (WindowState == FormWindowState.Normal) {
                ConfigGlobal.Instance.FormStandardsW = Width;
                ConfigGlobal.Instance.FormStandardsH = Height;
            }

            ConfigGlobal.Instance.FormStandardsM = (WindowState == FormWindowState.Maximized);
        }

        private void FormStandards_LocationChanged(object sender, EventArgs e) {
            if (WindowState == FormWindowState.Normal) {
                ConfigGlobal.Instance.FormStandardsX = Left;
                ConfigGlobal.Instance.FormStandardsY = Top;
            }
        }

        private void xButtonOk_Click(object sender, EventArgs e) {
            // The elements of the current standard are written back first, as on a change of standard.
            if (_current != null) _current.Elements = _elements.ToArray();

            try {
                DataBase.StandardsSave(_standards.Where(standard => !string.IsNullOrEmpty(standard.Id)).ToArray());
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex) {
                App.DumpError(ex, "Standards save");
            }
        }

        private void xButtonCancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
        }

        private void xDataGridViewElement_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
        }

        private void xDataGridViewStandard_SelectionChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Edits live in _elements, not in the standard, so they are written back to the previous
        /// standard before the list is cleared. Reversing these steps loses them.
        /// </summary>
        private void bindingSourceStandard_CurrentChanged(object sender, EventArgs e) {
            // Current
            if (_current != null) _current.Elements = _elements.ToArray();

            // Reset so that a standard which is null or has no Id leaves nothing to write back on
            // the next change.
            _current = null;

            // The list is refilled silently and the grid bound again once: Mono's grid fails on
            // rows added to a bound list one by one.
            _elements.RaiseListChangedEvents = false;
            _elements.Clear();

            // Type
            Standard standard = bindingSourceStandard.Current as Standard;

            // A null or Id-less current standard hides the element grid and gets no element list.
            if (standard == null || string.IsNullOrEmpty(standard.Id))
                xDataGridViewElement.Visible = false;
            else {
                _current = standard;

                // Fill
                if (standard.Elements != null) {
                    // Elements are copied into the bound list, and the standard's array is
                    // replaced only on the next selection change.
                    foreach (Standard.Element element in standard.Elements) _elements.Add(element);
                }

                xDataGridViewElement.Visible = true;
            }

            _elements.RaiseListChangedEvents = true;
            _elements.ResetBindings();
        }

        private void xDataGridViewElement_DataError(object sender, DataGridViewDataErrorEventArgs e) {
        }

        private void FormStandards_FormClosed(object sender, FormClosedEventArgs e) {
            // Unregister
            Lng.ParentDelete(this);
        }
    }
}
