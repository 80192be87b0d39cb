using C = System.ComponentModel;

namespace Pelbenor
{
    [C.DesignerCategory("Code")]
    public class DbGrid : System.Windows.Forms.DataGrid
    {
        public const string FormatterName = "Formatter";

        public DbGrid()
        {
            AllowNavigation = false;
            ReadOnly = true;
            CaptionVisible = false;
            // Mono's grid sorts on a header click by its own setting, not by its table style's.
            AllowSorting = false;
            BackgroundColor = System.Drawing.SystemColors.Window;
        }

        public void AssignData(System.Data.DataView dataView)
        {
            if (dataView == null) {
                DataSource = null;
            } else {
                var ts = new System.Windows.Forms.DataGridTableStyle();
                ts.AllowSorting = false;
                ts.MappingName = dataView.Table.TableName;
                ts.RowHeaderWidth = 16;
                ts.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;

                for (int i = 0; i < dataView.Table.Columns.Count; i++) {
                    if (dataView.Table.Columns[i].ColumnMapping == System.Data.MappingType.Hidden) continue;

                    var cs = new DbAnyColumn();
                    cs.MappingName = dataView.Table.Columns[i].ColumnName;
                    cs.HeaderText = dataView.Table.Columns[i].Caption;
                    if (dataView.Table.Columns[i].DataType == typeof(double)) cs.FormatInfo = App.NumberFormat;

                    ts.GridColumnStyles.Add(cs);
                }
                TableStyles.Clear();
                TableStyles.Add(ts);
                DataSource = dataView;
            }
        }

        int _pendingRow = -1;

        /// <summary>
        /// Mono's grid refuses a current row while it has none, where an empty list gives -1, and
        /// before its handle exists, so that row is set once the handle is created.
        /// </summary>
        public new int CurrentRowIndex
        {
            get { return base.CurrentRowIndex; }
            set { if (value >= 0 && IsHandleCreated) base.CurrentRowIndex = value; else _pendingRow = value; }
        }

        /// <summary>
        /// Mono's grid keeps its selected rows over a new data source, and its next click threw for
        /// a selected row the new rows lack, so the selection is cleared while its rows still exist.
        /// </summary>
        public new object DataSource
        {
            get { return base.DataSource; }
            set { ResetSelection(); base.DataSource = value; }
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            CurrentRowIndex = _pendingRow;
        }

        protected override void OnEnter(System.EventArgs e)
        {
            // Mono's grid starts editing its current cell on entry, and throws while it has no row.
            if (CurrentRowIndex < 0 || DataSource == null || BindingContext[DataSource, DataMember].Count == 0) return;
            base.OnEnter(e);
        }

        public void ScrollToCurrent()
        {
            // Mono's grid throws when it scrolls with no row.
            if (CurrentRowIndex < 0) return;
            // Windows' grid scrolls no further than the last row at the bottom; Mono's scrolls the
            // row to the top, out of reach of the rows above while they all fit. The rows that fit
            // are counted from the top.
            GridVScrolled(this, new System.Windows.Forms.ScrollEventArgs(System.Windows.Forms.ScrollEventType.LargeDecrement, 0));
            int last = BindingContext[DataSource, DataMember].Count - VisibleRowCount;
            GridVScrolled(this, new System.Windows.Forms.ScrollEventArgs(System.Windows.Forms.ScrollEventType.LargeIncrement, System.Math.Max(0, System.Math.Min(CurrentRowIndex, last))));
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            var hit = HitTest(e.X, e.Y);
            if (hit.Type == System.Windows.Forms.DataGrid.HitTestType.RowResize) return;
            base.OnMouseDown(e);
        }

        public class DbAnyColumn : System.Windows.Forms.DataGridTextBoxColumn
        {
            protected override void Edit(System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
            {
            }

            protected override void Paint(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, bool alignToRight)
            {
                var cell = DataGridTableStyle.DataGrid.CurrentCell;
                if (rowNum == cell.RowNumber && !DataGridTableStyle.DataGrid.IsSelected(rowNum))
                    backBrush = System.Drawing.SystemBrushes.Control;

                object item = ((System.Data.DataRowView)source.List[rowNum]).Row[MappingName];
                object f = ((System.Data.DataRowView)source.List[rowNum]).DataView.Table.Columns[MappingName].ExtendedProperties[FormatterName];
                if (f != null) item = (f as System.ICustomFormatter).Format(null, item, null);

                PaintText(g, bounds, item.ToString(), backBrush, foreBrush, alignToRight);
            }
        }
    }
}
