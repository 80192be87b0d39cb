/*
 * Keeps a list of sample records, each holding an identifier, a weight or both, which LimsImport
 * events add to and remove from, and lets the user pick one of them in a modal dialog. A single
 * static instance is created by Init, and it subscribes to LimsImport in its constructor, so the
 * list keeps filling while the dialog is hidden. ShowForm shows that instance, and the chosen
 * record is left in GetItem. On closing, the window geometry and the delete option go into
 * Profile, and the list is written to ids.xml in the profile folder, from which the next instance
 * reloads it.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;

namespace Pelbenor
{
    public partial class FormLIMS : Form
    {
        // состояние экранной формы
        [XmlType("FormLIMSState")]
        public class FormState
        {
            public int Left = 100;
            public int Top = 100;
            /// <summary>
            /// A width and height of 1 are raised to MinimumSize by the constructor, so the first
            /// showing uses the form's minimum size.
            /// </summary>
            public int Width = 1;
            public int Height = 1;
            public bool Delete = false;
        }

        // элемент списка
        [XmlType("Item")]
        public class Item
        {
            public string Id;
            public string Weight;
            public bool IdOk = false;
            public bool WeightOk = false;
            /// <summary>
            /// XML serialization needs this public parameterless constructor.
            /// </summary>
            public Item() { }
            public Item(string id)
            {
                Id = id;
                IdOk = true;
            }
            public Item(string id, string weight)
            {
                Id = id;
                IdOk = true;
                Weight = weight;
                WeightOk = true;
            }
            /// <summary>
            /// Weight-only record with IdOk left false; the first argument only selects this
            /// overload over Item(string, string).
            /// </summary>
            public Item(bool id, string weight)
            {
                Weight = weight;
                WeightOk = true;
            }
            /// <summary>
            /// Builds the list text: id "A12" with weight "3.5" shows as A12(3.5), and a
            /// weight-only record shows as (3.5).
            /// </summary>
            public override string ToString()
            {
                string text = "";
                if (IdOk) text += Id;
                if (WeightOk) text += "(" + Weight + ")";
                return text;
            }
        }

        public FormLIMS()
        {
            // создание формы
            InitializeComponent();
            _instance = this;
            this.Icon = App.Icon;
            // состояние экранной формы
            Location = new Point(Profile.Instance.FormLIMSState.Left, Profile.Instance.FormLIMSState.Top);
            // Math.Max keeps a saved size from ever being smaller than the form's minimum.
            Size = new Size(Math.Max(Profile.Instance.FormLIMSState.Width, MinimumSize.Width), Math.Max(Profile.Instance.FormLIMSState.Height, MinimumSize.Height));
            // кнопки
            checkBoxDelete.Checked = Profile.Instance.FormLIMSState.Delete;
            // данные
            Deserialize();
            // подписка
            LimsImport.Event += new LimsImport.EventDelegate(LimsImport_Event);
        }

        // разбор событий подсистемы LimsImport
        private void LimsImport_Event(LimsImport.EventType type, string message)
        {
            switch (type)
            {
                case LimsImport.EventType.Connected:
                    diodeStatus.State = true;
                    labelStatus.Text = Lngo.Txt("FormLIMS.Connected") + " " + message;
                    break;
                case LimsImport.EventType.Disconnected:
                    diodeStatus.State = false;
                    labelStatus.Text = "";
                    break;
                // When weights are expected, the id is held back in _lastid to be paired with the
                // next weight; otherwise it becomes an id-only record and is selected at once.
                case LimsImport.EventType.Id:
                    if (LimsImport.IsWeight) _lastid = message;
                    else
                        listBoxId.SelectedIndex = listBoxId.Items.Add(new Item(message));
                    break;
                // Removes only the first record with this id. If it was the selected one, the same
                // index is reselected, or the one before it when the last record was removed: with
                // three records and index 2 removed, index 1 is selected, and removing the only
                // record gives -1, which clears the selection.
                case LimsImport.EventType.IdCancel:
                    for (int i = 0; i < listBoxId.Items.Count; i++)
                    {
                        Item item = (Item)listBoxId.Items[i];
                        if (item.IdOk && item.Id == message)
                        {
                            int index = listBoxId.SelectedIndex;
                            listBoxId.Items.RemoveAt(i);
                            if (i == index) listBoxId.SelectedIndex = (index < listBoxId.Items.Count) ? index : index - 1;
                            break;
                        }
                    }
                    break;
                case LimsImport.EventType.Weight:
                    // _lastid is not cleared after pairing, so a second weight without a new id is
                    // paired with the same id again.
                    if (LimsImport.IsId)
                        listBoxId.SelectedIndex = listBoxId.Items.Add(new Item(_lastid, message));
                    else
                        listBoxId.SelectedIndex = listBoxId.Items.Add(new Item(false, message));
                    break;
            }
        }

        // последний номер
        private static string _lastid;
        // результат
        private static Item _item;

        // установить экземпляр
        public static void Init()
        {
            _instance = new FormLIMS();
        }

        public static Item GetItem
        {
            get { return _item; }
        }

        public static bool IsShown
        {
            get { return _shown; }
        }

        // показать форму
        public static DialogResult ShowForm()
        {
            // _shown is set before the modal call and reset in FormLIMS_FormClosing, so IsShown is
            // true only while the dialog is open.
            _shown = true;
            return _instance.ShowDialog();
        }

        // сериализация
        private void Serialize()
        {
            // Copies the items into a typed Item[] so Deserialize can read the file back as
            // typeof(Item[]).
            ArrayList al = new ArrayList(listBoxId.Items.Count);
            for (int i = 0; i < listBoxId.Items.Count; i++) al.Add((Item)listBoxId.Items[i]);
            App.Serialize(Path.Combine(Profile.Instance.FullPath, "ids.xml"), al.ToArray(typeof(Item)));
        }

        // десериализация
        private void Deserialize()
        {
            string path = Path.Combine(Profile.Instance.FullPath, "ids.xml");
            if (File.Exists(path))
            {
                Item[] items = (Item[])App.Deserialize(path, typeof(Item[]));
                for (int i = 0; i < items.Length; i++) listBoxId.Items.Add(items[i]);
                // Selects the first loaded record, or none when the file held no records.
                listBoxId.SelectedIndex = listBoxId.Items.Count > 0 ? 0 : -1;
            }
        }

        // подсказка
        private void hutton_HelpEvent(object sender, string id)
        {
            string strTip = Lngo.Txt(id);
            toolStripStatusLabel.Text = strTip;
            toolTip.SetToolTip(sender as Control, strTip);
        }

        private void FormLIMS_Move(object sender, EventArgs e)
        {
            Profile.Instance.FormLIMSState.Left = this.Left;
            Profile.Instance.FormLIMSState.Top = this.Top;
        }

        private void FormLIMS_Resize(object sender, EventArgs e)
        {
            Profile.Instance.FormLIMSState.Width = this.Width;
            Profile.Instance.FormLIMSState.Height = this.Height;
        }

        private void huttonSelect_Click(object sender, EventArgs e)
        {
            if (listBoxId.SelectedIndex != -1)
            {
                // The record is kept in _item before the optional removal, so GetItem still
                // returns it after it leaves the list. Without a selection the button does nothing
                // and the dialog stays open.
                _item = (Item)listBoxId.SelectedItem;
                if (checkBoxDelete.Checked) listBoxId.Items.RemoveAt(listBoxId.SelectedIndex);
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void huttonDelete_Click(object sender, EventArgs e)
        {
            if (listBoxId.SelectedIndex != -1 && MessageBox.Show(Lngo.Txt("FormLIMS.Message.Delete.Text"),
                Lngo.Txt("FormLIMS.Message.Delete.Caption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                // Reselects the same position, or the previous one when the last record was
                // removed; the result is -1 when the list becomes empty.
                int index = listBoxId.SelectedIndex;
                listBoxId.Items.RemoveAt(index);
                listBoxId.SelectedIndex = (index < listBoxId.Items.Count) ? index : index - 1;
            }
        }

        private void huttonClear_Click(object sender, EventArgs e)
        {
            if (listBoxId.Items.Count > 0 && MessageBox.Show(Lngo.Txt("FormLIMS.Message.Clear.Text"),
                Lngo.Txt("FormLIMS.Message.Clear.Caption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                listBoxId.Items.Clear();
            }
        }

        /// <summary>
        /// Close on a form shown by ShowDialog hides it without disposing it, so the same instance
        /// is shown again next time with its list intact. The list is saved here on every closing.
        /// </summary>
        private void FormLIMS_FormClosing(object sender, FormClosingEventArgs e)
        {
            Profile.Instance.FormLIMSState.Delete = checkBoxDelete.Checked;
            Serialize();
            _shown = false;
        }

        private static FormLIMS _instance = null;
        private static bool _shown = false;
} }
