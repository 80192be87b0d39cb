/*
 * A modal dialog that collects one piece of text: Return or the OK button sets DialogResult to OK
 * and closes, while Escape or Cancel closes with the Cancel result set in the constructor, and the
 * caller then reads NewText. The window's position, size and reduced state are loaded from the
 * profile's FormState object when the dialog opens and written back into that object on every
 * move, resize or hider toggle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using XmlType = System.Xml.Serialization.XmlTypeAttribute;

namespace Pelbenor
{
  public partial class FormReportAdd : Form
  {
    [XmlType("FormReportAddState")]
    public class FormState
    {
      public int Left = 100;
      public int Top = 100;
      public int Width = 300;
      /// <summary>
      /// A height of 1 is below any usable size, so the Math.Max in the constructor opens the first
      /// window at MinimumSize.Height.
      /// </summary>
      public int Height = 1;
      public bool Reduced = false;

      public FormState()
      {
      }
    }

    FormState _state = null;

    public FormReportAdd()
    {
      InitializeComponent();
      hider.Init();

      // Cancel is the default, so closing by the title bar, Escape or the Cancel button reports
      // Cancel; only huttonOk_Click switches it to OK.
      this.DialogResult = DialogResult.Cancel;
      this.Icon = App.Icon;

      _state = Profile.Instance.FormReportAddState;

      this.Location = new Point(_state.Left, _state.Top);
      this.Size = new Size(Math.Max(_state.Width, MinimumSize.Width), Math.Max(_state.Height, MinimumSize.Height));
      hider.IsReduced = _state.Reduced;
    }

    public string NewText
    {
      get { return textBoxText.Text; }
    }

    void hutton_HelpEvent(object sender, string id)
    {
      string s = Lngo.Txt(id);

      statusBar.Text = s;
      toolTip.SetToolTip(sender as Control, s);
    }

    private void FormReportAdd_Move(object sender, EventArgs e)
    {
      _state.Left = this.Left;
      _state.Top = this.Top;
    }

    private void FormReportAdd_Resize(object sender, EventArgs e)
    {
      _state.Width = this.Width;
      _state.Height = this.Height;
    }

    private void hider_IsReducedChanged(object sender, EventArgs e)
    {
      _state.Reduced = hider.IsReduced;
    }
    private void FormReportAdd_KeyDown(object sender, KeyEventArgs e)
    {
      // KeyPreview is on, so the form sees Return and Escape before the focused control does.
      if (e.KeyCode == Keys.Return)
        huttonOk_Click(null, null);

      if (e.KeyCode == Keys.Escape)
        huttonCancel_Click(null, null);
    }

    private void huttonOk_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void huttonCancel_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private void huttonHelp_Click(object sender, EventArgs e)
    {
      Help.DisplayTopic(this);
    }
  }
}
