using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// An editor that opens a window on the setting.
	/// </summary>
	public abstract class EditorDialog : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}

	/// <summary>
	/// Opens FormHeaterPID on the PID table. The table is replaced only when the form ends with OK.
	/// </summary>
	public class EditorHeaterPID : EditorDialog
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (FormHeaterPID form = new FormHeaterPID(value as HeaterPID[]))

			if (form.ShowDialog() == DialogResult.OK)
				return form.Items;

			return value;
		}
	}

	/// <summary>
	/// Opens FormHeaterFractions on the fraction program. The program is replaced only when the
	/// form ends with OK.
	/// </summary>
	public class EditorHeaterFractions : EditorDialog
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (FormHeaterFractions form = new FormHeaterFractions())
			{
			form.Items = value as HeaterFraction[];
			form.Refill();

			if (form.ShowDialog() == DialogResult.OK)
				return form.Items;
			}

			return value;
		}
	}

	/// <summary>
	/// Opens FormBalance on the balance settings of the profile.
	/// </summary>
	public class EditorBalance : EditorDialog
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (FormBalance form = new FormBalance(value as Balance))

			if (form.ShowDialog() == DialogResult.OK)
				return form.Settings;

			return value;
		}
	}

	/// <summary>
	/// Opens FormGraphPosition on the printed graph's rectangle. The bounds exist once a page has
	/// been laid out; before that there is nothing to edit.
	/// </summary>
	public class EditorGraphPosition : EditorDialog
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			GraphPosition position = value as GraphPosition;

			if (position == null)
				return value;

			using (FormGraphPosition form = new FormGraphPosition(position.Bounds, position.Limits))

			if (form.ShowDialog() == DialogResult.OK)
			{
				GraphPosition result = new GraphPosition();
				result.Bounds = form.GraphPosition;
				result.Limits = position.Limits;
				return result;
			}

			return value;
		}
	}

	/// <summary>
	/// A font dialog over a ReportFont.
	/// </summary>
	public class EditorReportFont : EditorDialog
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			FontDialog dialog = new FontDialog();

			if (value is ReportFont)
				dialog.Font = ((ReportFont)value).font;

			if (dialog.ShowDialog() == DialogResult.OK)
				return new ReportFont(dialog.Font);

			return value;
		}
	}

	/// <summary>
	/// Picks a file for a path setting.
	/// </summary>
	public class EditorOpenFile : EditorDialog
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = Msg.App.AllFiles + " (*.*)|*.*";
			dialog.FileName = value as string;

			if (dialog.ShowDialog() == DialogResult.OK)
				return dialog.FileName;

			return value;
		}
	}
}
