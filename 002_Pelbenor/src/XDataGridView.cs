using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
    // Элемент таблицы
	[DesignerCategory("Code")]
	public class XDataGridView : DataGridView
	{
        /// <summary>
        /// Mono's grid sizes an AllCells column before the new-row line has a cell for every
        /// column, and throws: columns are added unsized and take their size modes once all of a
        /// range is in.
        /// </summary>
        private class ColumnCollection : DataGridViewColumnCollection
        {
            public ColumnCollection(DataGridView grid) : base(grid) { }

            public override int Add(DataGridViewColumn column)
            {
                AddRange(column);
                return column.Index;
            }

            public override void AddRange(params DataGridViewColumn[] columns)
            {
                DataGridViewAutoSizeColumnMode[] modes = Array.ConvertAll(columns, c => c.AutoSizeMode);
                foreach (DataGridViewColumn c in columns)
                {
                    c.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    base.Add(c);
                }
                for (int i = 0; i < columns.Length; i++) columns[i].AutoSizeMode = modes[i];
            }
        }

        protected override DataGridViewColumnCollection CreateColumnsInstance()
        {
            return new ColumnCollection(this);
        }

        /// <summary>
        /// These redeclarations only set designer defaults that match the constructor, so the
        /// designer does not serialise them.
        /// </summary>
        [DefaultValue(typeof(Color), "White")]
        public new Color BackgroundColor
        {
            get { return base.BackgroundColor; }
            set { base.BackgroundColor = value; }
        }

        [DefaultValue(false)]
        public new bool RowHeadersVisible
        {
            get { return base.RowHeadersVisible; }
            set { base.RowHeadersVisible = value; }
        }

        [DefaultValue(false)]
        public new Boolean AllowUserToDeleteRows
        {
            get { return base.AllowUserToDeleteRows; }
            set { base.AllowUserToDeleteRows = value; }
        }

        [DefaultValue(false)]
        public new Boolean AllowUserToResizeColumns
        {
            get { return base.AllowUserToResizeColumns; }
            set { base.AllowUserToResizeColumns = value; }
        }

        [DefaultValue(false)]
        public new Boolean AllowUserToResizeRows
        {
            get { return base.AllowUserToResizeRows; }
            set { base.AllowUserToResizeRows = value; }
        }

        [DefaultValue(false)]
        public new Boolean AllowUserToAddRows
        {
            get { return base.AllowUserToAddRows; }
            set { base.AllowUserToAddRows = value; }
        }

        [DefaultValue(DataGridViewColumnHeadersHeightSizeMode.AutoSize)]
        public new DataGridViewColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode
        {
            get { return base.ColumnHeadersHeightSizeMode; }
            set { base.ColumnHeadersHeightSizeMode = value; }
        }

        [DefaultValue(DataGridViewAutoSizeColumnsMode.AllCells)]
        public new DataGridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            get { return base.AutoSizeColumnsMode; }
            set { base.AutoSizeColumnsMode = value; }
        }

        [DefaultValue(DataGridViewAutoSizeRowsMode.AllCells)]
        public new DataGridViewAutoSizeRowsMode AutoSizeRowsMode
        {
            get { return base.AutoSizeRowsMode; }
            set { base.AutoSizeRowsMode = value; }
        }

        [DefaultValue(DataGridViewSelectionMode.CellSelect)]
        public new DataGridViewSelectionMode SelectionMode
        {
            get { return base.SelectionMode; }
            set { base.SelectionMode = value; }
        }

        [DefaultValue(true)]
        public new Boolean StandardTab
        {
            get { return base.StandardTab; }
            set { base.StandardTab = value; }
        }

        // Конструктор
        public XDataGridView()
        {
            BackgroundColor = Color.White;
            RowHeadersVisible = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeColumns = false;
            AllowUserToResizeRows = false;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            StandardTab = true;
        }

        /// <summary>
        /// Mono's grid swaps its new-row line for an item added to the bound list as soon as the
        /// line is entered; moving its current cell off the removed line cancels that item or adds
        /// another, and a value typed there ends in an index error. Under Mono the line of a grid
        /// bound through a BindingSource stays a line until editing begins in it (OnCellBeginEdit
        /// adds its item then), so a line left untouched adds nothing.
        /// </summary>
        protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
        {
            if (!_mono || !(DataSource is BindingSource))
                base.OnUserAddedRow(e);
            else
                // The list's position, set to the line, stops at the last item and takes the
                // current cell there.
                CurrentCell = this[CurrentCell.ColumnIndex, e.Row.Index];
        }

        // Only Mono's grid needs the new-row line and Escape handled here; Windows' grid does both.
        private static readonly bool _mono = Type.GetType("Mono.Runtime") != null;

        // The item that OnCellBeginEdit added for the line, until the current cell leaves its row
        private object _added;

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            if (CurrentRow == null || CurrentRow.DataBoundItem != _added) _added = null;
            base.OnCurrentCellChanged(e);
        }

        /// <summary>
        /// Under Mono, Escape that ends an edit leaves the keys nowhere, and it keeps the line's item:
        /// here the edit ends with the focus on the grid, and the item is removed, as Windows cancels
        /// a new row's item.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape && _mono && (_added != null || IsCurrentCellInEditMode))
            {
                CancelEdit();
                EndEdit();
                Focus();
                if (_added != null) ((BindingSource)DataSource).Remove(_added);
                _added = null;
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            BindingSource source = DataSource as BindingSource;
            if (_mono && source != null && e.RowIndex == NewRowIndex)
            {
                // Mono's grid fails on rows added to a bound list: the item is added while the
                // grid is unbound, and its row is edited in place of the line.
                DataSource = null;
                object added = source.AddNew();
                source.EndEdit();
                DataSource = source;
                CurrentCell = this[e.ColumnIndex, e.RowIndex];
                _added = added;
                e.Cancel = true;
                BeginEdit(true);
                return;
            }

            base.OnCellBeginEdit(e);
        }

        /// <summary>
        /// Return starts editing the current cell instead of moving down a row. A missing or
        /// read-only cell beeps.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Клавиша Return переводит в режим редактирования текущей ячейки
            if (e.KeyCode == Keys.Return)
            {
                if (CurrentCell != null && !CurrentCell.ReadOnly)
                    BeginEdit(true);
                else
                    Beep.Error();

                e.Handled = true;
            }

            // Клавиша Delete удаляет выделенную строку
            if (e.KeyCode == Keys.Delete)
            {
                // Если что-то выделено
                if (SelectedCells.Count > 0)
                {
                    // The grid is hidden while rows are removed one by one, then shown and
                    // refocused afterwards.
                    Visible = false;

                    // По всем выделенным ячейкам
                    foreach (DataGridViewCell cell in SelectedCells)
                        // Если строка еще существует и она не для новых данных
                        if (Rows.Contains(cell.OwningRow) && !cell.OwningRow.IsNewRow)
                        {
                            // Генерируем событие
                            DataGridViewRowCancelEventArgs rce = new DataGridViewRowCancelEventArgs(cell.OwningRow);
                            // Raises the same deleting/deleted events as a built-in delete, so
                            // handlers can cancel per row. This path removes rows even though
                            // AllowUserToDeleteRows defaults to false.
                            OnUserDeletingRow(rce);

                            // Если разрешено
                            if (!rce.Cancel)
                            {
                                // A bound row's item goes from the list, which Mono's grid does
                                // not do when the row is removed.
                                if (cell.OwningRow.DataBoundItem != null && DataSource is BindingSource)
                                    ((BindingSource)DataSource).Remove(cell.OwningRow.DataBoundItem);
                                else
                                    Rows.Remove(cell.OwningRow);
                                OnUserDeletedRow(new DataGridViewRowEventArgs(cell.OwningRow));
                            }
                        }

                    Visible = true;
                    Focus();
                }
                else
                    Beep.Error();

                e.Handled = true;
            }

            base.OnKeyDown(e);
        }
    }
}
