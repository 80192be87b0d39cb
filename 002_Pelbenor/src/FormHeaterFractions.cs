/*
 * Edits the array of heater fractions held in the public Items field, which is the state every
 * handler shares. Refill rebuilds the list view from Items and tags each row with its fraction
 * object. Reselect then copies the selected fraction into the edit boxes, or proposes defaults
 * when nothing is selected. Add and Delete build a new list, pass it through
 * HeaterFraction.SortRenumber, store the result back in Items and refill. Import replaces Items
 * from a file and Export writes it out. Editing any box disables OK until Reselect runs again, and
 * window size, position and maximized state are saved to Profile as they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace Pelbenor
{
   /// <summary>
   /// Form for editing heater fractions
   /// </summary>
   public partial class FormHeaterFractions : XForm
   {
      #region Public fields

      /// <summary>
      /// Refill and Add treat null as an empty list. Delete and Export use the value as it is.
      /// </summary>
      public HeaterFraction[] Items;

      #endregion

      #region Constructor

      public FormHeaterFractions()
      {
         InitializeComponent();
         // Paired with Lng.ParentDelete in FormClosing.
         Lng.ParentAdd(this, components);

         if (App.IsLng)
         {
            Icon = App.Icon;
            xButtonOk.Image = Res.GetImage("Buttons.Ok.ico");
            xButtonAdd.Image = Res.GetImage("Buttons.Plus.ico");
            xButtonDelete.Image = Res.GetImage("Buttons.Minus.ico");
            xButtonImport.Image = Res.GetImage("Buttons.Import.ico");
            xButtonExport.Image = Res.GetImage("Buttons.Export.ico");

            // A saved width of 0 means no geometry has been stored yet, so the window is centered.
            if (Profile.Instance.FormHeaterFractionsW == 0) StartPosition = FormStartPosition.CenterScreen;

            else
            {
               if (Profile.Instance.FormHeaterFractionsM) WindowState = FormWindowState.Maximized;

               // These bounds are the normal-state ones, because the size and location handlers
               // save values only while the state is Normal.
               Location = new System.Drawing.Point(Profile.Instance.FormHeaterFractionsX, Profile.Instance.FormHeaterFractionsY);
               Size = new System.Drawing.Size(Profile.Instance.FormHeaterFractionsW, Profile.Instance.FormHeaterFractionsH);
            }
         }
      }

      #endregion

      #region Public methods
      /// <summary>
      /// Refills list (HeaterFraction[])
      /// </summary>
      public void Refill()
      {
         xListView.BeginUpdate();
         xListView.Items.Clear();

         if (Items != null)
         {
            foreach (HeaterFraction item in Items)
            {
               // The Tag keeps the fraction object itself, so Reselect and Delete work on the
               // stored instance rather than on the displayed text.
               var ListViewItem = xListView.Items.Add(item.Number.ToString());
               ListViewItem.SubItems.Add(item.ToString());
               ListViewItem.Tag = item;
            }
         }

         xListView.SizeContent();
         xListView.EndUpdate();
         // Clearing the list drops any selection, so after a refill the boxes return to defaults.
         Reselect();
      }
      #endregion

      #region Private methods

      /// <summary>
      /// Updates enabled property of Ok button
      /// </summary>
      private void Reselect()
      {
         if (xListView.SelectedItems.Count == 0)
         {
            // The suggested number is one step past the row count; for example, 3 rows give 40.
            xTextBoxNumber.SetInt((xListView.Items.Count + 1) * 10);
            xTextBoxName.Text = "";
            xTextBoxSetpoint.SetInt(0);
            xTextBoxDuration.SetTime(0);
            xTextBoxSpeed.SetInt(0);
            xCheckBoxAlternativeGas.Checked = false;
         }

         else
         {
            // With several rows selected, only the first one is loaded into the boxes.
            var Fraction = xListView.SelectedItems[0].Tag as HeaterFraction;
            xTextBoxNumber.SetInt(Fraction.Number);
            xTextBoxName.Text = Fraction.Name;
            xTextBoxSetpoint.SetInt(Fraction.Setpoint);
            xTextBoxDuration.SetTime(Fraction.Duration);
            xTextBoxSpeed.SetInt(Fraction.Speed);
            xCheckBoxAlternativeGas.Checked = Fraction.AlternativeGas;
         }

         // This is set after the box updates, so a TextChanged raised by them cannot leave OK
         // disabled.
         xButtonOk.Enabled = true;
      }

      #endregion

      #region Event handling

      private void FormHeaterFractions_FormClosing(object sender, FormClosingEventArgs e)
      {
         Lng.ParentDelete(this);
      }

      private void FormHeaterFractions_SizeChanged(object sender, EventArgs e)
      {
         // A maximized size is not saved, so the stored size stays the restored one.
         if (WindowState == FormWindowState.Normal)
         {
            Profile.Instance.FormHeaterFractionsW = this.Width;
            Profile.Instance.FormHeaterFractionsH = this.Height;
         }

         Profile.Instance.FormHeaterFractionsM = WindowState == FormWindowState.Maximized;
         xListView.SizeContent();
      }

      private void FormHeaterFractions_LocationChanged(object sender, EventArgs e)
      {
         if (WindowState == FormWindowState.Normal)
         {
            Profile.Instance.FormHeaterFractionsX = this.Left;
            Profile.Instance.FormHeaterFractionsY = this.Top;
         }
      }

      private void FormHeaterFractions_KeyDown(object sender, KeyEventArgs e)
      {
         // Setting DialogResult closes the modal form. KeyPreview is on in the designer, so the
         // form sees Escape even when a box has focus.
         if (e.KeyCode == Keys.Escape) DialogResult = DialogResult.Cancel;
      }

      private void xButtonOk_Click(object sender, EventArgs e)
      {
         Animate.Fancy(sender, xTableLayoutPanelButtons);
         DialogResult = DialogResult.OK;
      }

      private void xButtonAdd_Click(object sender, EventArgs e)
      {
         Animate.Fancy(sender, xTableLayoutPanelButtons);

         var Fraction = new HeaterFraction();
         Fraction.Number = xTextBoxNumber.GetInt;
         Fraction.Name = xTextBoxName.Text;
         Fraction.Setpoint = xTextBoxSetpoint.GetInt;
         Fraction.Duration = xTextBoxDuration.GetTime;
         Fraction.Speed = xTextBoxSpeed.GetInt;
         Fraction.AlternativeGas = xCheckBoxAlternativeGas.Checked;

         var Items = (this.Items ?? new HeaterFraction[0]).ToList();
         // Add works as add-or-replace: entering 20 when a fraction 20 exists removes the old one
         // first.
         Items.RemoveAll(item => item.Number == Fraction.Number);
         Items.Add(Fraction);
         // SortRenumber may change Number values, so the new row is found below by object rather
         // than by number.
         this.Items = HeaterFraction.SortRenumber(Items);
         
         // This keeps the list from redrawing between Refill and the reselection. Selecting the
         // row raises SelectedIndexChanged, so Reselect reloads the boxes from the new fraction.
         xListView.BeginUpdate();
         Refill();

         // Reselect item
         foreach (ListViewItem Item in xListView.Items) if (Item.Tag as HeaterFraction == Fraction) Item.Selected = true;

         xListView.EndUpdate();
      }

      private void xButtonDelete_Click(object sender, EventArgs e)
      {
         Animate.Fancy(sender, xTableLayoutPanelButtons);

         if (xListView.SelectedItems.Count > 0)
         {
            // Items is removed by reference through each row's Tag, then the remainder is
            // renumbered.
            var Items = this.Items.ToList();
            foreach (ListViewItem Item in xListView.SelectedItems) Items.Remove(Item.Tag as HeaterFraction);
            this.Items = HeaterFraction.SortRenumber(Items);
            Refill();
         }
      }

      private void xButtonImport_Click(object sender, EventArgs e)
      {
         Animate.Fancy(sender, xTableLayoutPanelButtons);

         var Dialog = new OpenFileDialog();
         Dialog.DefaultExt = "fractions";
         Dialog.Filter = string.Format("{0} (*.fractions)|*.fractions|{1} (*.*)|*.*",
                                       Msg.Form.HeaterFractions.File,
                                       Msg.App.AllFiles);
         Dialog.FileName = "fractions";
         Dialog.InitialDirectory = App.PathLibrary;
         Dialog.RestoreDirectory = true;

         if (Dialog.ShowDialog() == DialogResult.OK)
         {
            // The deserialized array replaces Items wholesale; nothing is merged with the existing
            // fractions.
            Items = (HeaterFraction[])App.Deserialize(Dialog.FileName, typeof(HeaterFraction[]));
            Refill();
         }
      }

      private void xButtonExport_Click(object sender, EventArgs e)
      {
         Animate.Fancy(sender, xTableLayoutPanelButtons);

         var Dialog = new SaveFileDialog();
         Dialog.DefaultExt = "fractions";
         Dialog.Filter = string.Format("{0} (*.fractions)|*.fractions|{1} (*.*)|*.*",
                                       Msg.Form.HeaterFractions.File,
                                       Msg.App.AllFiles);
         Dialog.FileName = "fractions";
         Dialog.InitialDirectory = App.PathLibrary;
         Dialog.RestoreDirectory = true;

         // Writes Items as it stands, including any renumbering from Add or Delete.
         if (Dialog.ShowDialog() == DialogResult.OK) App.Serialize(Dialog.FileName, Items);
      }

      private void xListView_SelectedIndexChanged(object sender, EventArgs e)
      {
         Reselect();
      }

      private void xCheckBoxAlternativeGas_Click(object sender, EventArgs e)
      {
         Animate.Fancy(sender, xTableLayoutPanel);
         // Like a text edit, toggling the box disables OK until Reselect runs again.
         xButtonOk.Enabled = false;
      }

      private void xTextBox_TextChanged(object sender, EventArgs e)
      {
         // Shared by the number, name, setpoint, duration and speed boxes.
         xButtonOk.Enabled = false;
      }
      #endregion
   }
}
