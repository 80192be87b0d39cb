/*
 * A DataGrid that runs its layout only inside a resize and ignores presses on row-resize borders.
 */
using C = System.ComponentModel;

namespace Pelbenor
{
	[C.DesignerCategory("Code")]
	public class DataGridLayout : System.Windows.Forms.DataGrid
	{
        bool _enableOnLayout = false;

        protected override void OnLayout(System.Windows.Forms.LayoutEventArgs levent)
        {
            if (_enableOnLayout) base.OnLayout(levent);
        }

        protected override void OnResize(System.EventArgs e)
        {
            // The flag is raised only around the base resize, so layout triggered by it passes
            // while other layout requests are dropped.
            _enableOnLayout = true;
            base.OnResize(e);
            _enableOnLayout = false;
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            var hit = HitTest(e.X, e.Y);
            if (hit.Type == System.Windows.Forms.DataGrid.HitTestType.RowResize) return;
            base.OnMouseDown(e);
        }
	}
}
