/*
 * Lets the user build a row filter for the current device's results table as an ordered list of
 * tokens (opening and closing brackets, AND, OR and field conditions), then turns that list into a
 * filter expression string plus a readable caption. The constructor fills a field list from the
 * table's non-hidden columns. Picking a field shows the input group for its type (text, number or
 * date), and each Add button inserts a condition after the selected token. On OK, ParseToFilter
 * walks the list in order, checks that tokens alternate properly and brackets balance, and fills
 * Filter and FilterCaption; an error code instead shows a localized message and the dialog stays
 * open. Window position, size and splitter position are written into a profile state object as
 * they change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data;

namespace Pelbenor
{
	/// <summary>
	/// Callers read Filter and FilterCaption after the dialog closes. The constructor presets
	/// Cancel, and only an OK click whose parse succeeds sets OK.
	/// </summary>
	public class FormDataBaseFilter : System.Windows.Forms.Form
	{
		/// <summary>
		/// The status bar and the tooltip both receive the localized help text sent by
		/// hutton_HelpEvent.
		/// </summary>
		private System.Windows.Forms.StatusBar 			statusBar;
		private System.Windows.Forms.ToolTip 			toolTip;

		private System.Windows.Forms.GroupBox 			groupBox1;
		private Hutton 					huttonOk;
		private Hutton 					huttonCancel;
		private System.Windows.Forms.GroupBox 			groupBox2;
		/// <summary>
		/// Holds ItemInfo objects in expression order. The list box shows each through
		/// ItemInfo.ToString, and ParseToFilter reads them from top to bottom.
		/// </summary>
		private System.Windows.Forms.ListBox 			listBoxStack;
		private System.Windows.Forms.Panel 				panel2;
		private System.Windows.Forms.Panel 				panel3;
		private System.Windows.Forms.GroupBox 			groupBox3;
		private System.Windows.Forms.ComboBox 			comboBoxFields;
		private System.Windows.Forms.GroupBox 			groupBox5;
		private Hutton 					huttonEditEnd;
		private Hutton 					huttonEditAnd;
		private Hutton 					huttonEditOr;
		private Hutton 					huttonEditDelete;
		private Hutton 					huttonEditClear;
		private System.Windows.Forms.GroupBox 			groupBox6;
		private Hutton 					huttonEditBegin;
		private System.Windows.Forms.Splitter 			splitter;
		private System.Windows.Forms.TextBox 			textBoxString;
		private System.Windows.Forms.TextBox 			textBoxNumber;
		private System.Windows.Forms.GroupBox 			groupBoxNumber;
		private System.Windows.Forms.GroupBox 			groupBoxString;
		private System.Windows.Forms.Panel 				panel1;
		private Hutton 					huttonStringAdd;
		private Hutton 					huttonNumberAdd;
		private System.Windows.Forms.RadioButton 		radioButtonStringEqual;
		private System.Windows.Forms.RadioButton 		radioButtonStringNotEqual;
		private System.Windows.Forms.RadioButton 		radioButtonStringNotLike;
		private System.Windows.Forms.RadioButton 		radioButtonStringLike;
		private System.Windows.Forms.RadioButton 		radioButtonNumberGreaterEqual;
		private System.Windows.Forms.RadioButton 		radioButtonNumberGreater;
		private System.Windows.Forms.RadioButton 		radioButtonNumberEqual;
		private System.Windows.Forms.RadioButton 		radioButtonNumberNotEqual;
		private System.Windows.Forms.RadioButton 		radioButtonNumberLess;
		private System.Windows.Forms.RadioButton		radioButtonNumberLessEqual;
		private System.Windows.Forms.RadioButton 		radioButtonDateTo;
		private System.Windows.Forms.RadioButton 		radioButtonDateFrom;
		private System.Windows.Forms.DateTimePicker 	dateTimePicker;
		private Hutton 					huttonDateAdd;
		private System.Windows.Forms.GroupBox 			groupBoxDate;
		private Hutton huttonHelp;

		/// <summary>
		/// The XML type name is FormDataBaseFilterState, and the public int fields are what
		/// XmlSerializer writes and reads. A newly constructed state carries these defaults.
		/// </summary>
		[XmlType("FormDataBaseFilterState")]
		public class FormState
		{
			public int Left						= 100;
			public int Top						= 100;
			public int Width					= 400;
			/// <summary>
			/// A height of 1 is raised to MinimumSize.Height by the constructor's Math.Max, so a
			/// new state opens at the minimum height.
			/// </summary>
			public int Height					= 1;
			public int Splitter					= 100;
			
			/// <summary>
			/// XmlSerializer needs a public parameterless constructor to create the object when
			/// reading.
			/// </summary>
			public FormState()
			{
			}
		}

		/// <summary>
		/// The object obtained from Profile.Instance in the constructor; the move, resize and
		/// splitter handlers write into it directly, and this form has no separate save step.
		/// </summary>
		private FormState _state = null;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// One filterable column: the caption shown in the combo box and the captions, the column
		/// name used in the filter expression, and its data type, which picks the input group and
		/// the filter syntax.
		/// </summary>
		private class FieldInfo
		{
			public string						FieldCaption = null;
			public string						FieldName = null;
			public Type							FieldType = null;

			public FieldInfo(string caption, string name, Type type)
			{
				FieldCaption = caption;
				FieldName = name;
				FieldType = type;
			}		
		}

		/// <summary>
		/// One token of the expression list. Description is set only for Item tokens; the bracket
		/// and operator handlers pass null.
		/// </summary>
		private class ItemInfo
		{
			public enum ItemTypes {Begin, End, And, Or, Item, Empty}
			public enum Conditions {Equal, NotEqual, Like, NotLike, Less, LessEqual, Greater, GreaterEqual,
									From, To}

			public class ItemDescription
			{
				public FieldInfo				Field = null;
				public Conditions				Condition;
				public object					ConditionValue = null;

				public ItemDescription()
				{
				}
			}

			public ItemTypes					ItemType = ItemTypes.Empty;
			public ItemDescription				Description = null;

			public ItemInfo(ItemTypes type, ItemDescription description)
			{
				ItemType = type;
				Description = description;
			}

			/// <summary>
			/// Gives the list box text for the token: bare brackets, localized AND/OR words, or
			/// "[caption] condition value". Equal and NotEqual use localized words for text fields
			/// and = or &lt;&gt; otherwise. Example: a number field captioned Size with
			/// GreaterEqual and 10 shows "[Size] &gt;= 10".
			/// </summary>
			public override string ToString()
			{
				switch (ItemType)
				{
					case ItemTypes.Begin:
					{
						return "(";
					}
					case ItemTypes.End:
					{
						return ")";
					}
					case ItemTypes.And:
					{
						return Lngo.Txt("FormDataBaseFilter.Filter.And");
					}
					case ItemTypes.Or:
					{
						return Lngo.Txt("FormDataBaseFilter.Filter.Or");
					}
					case ItemTypes.Item:
					{
						string condition = String.Empty;

						switch (Description.Condition)
						{
							case Conditions.Equal:
							{
								if (Description.Field.FieldType == typeof(string))
									condition = Lngo.Txt("FormDataBaseFilter.Filter.Equal");
								else
									condition = "=";
								break;
							}
							case Conditions.NotEqual:
							{
								if (Description.Field.FieldType == typeof(string))
									condition = Lngo.Txt("FormDataBaseFilter.Filter.NotEqual");
								else
									condition = "<>";
								break;
							}
							case Conditions.Like:
							{
								condition = Lngo.Txt("FormDataBaseFilter.Filter.Contain");
								break;
							}
							case Conditions.NotLike:
							{
								condition = Lngo.Txt("FormDataBaseFilter.Filter.NotContain");
								break;
							}
							case Conditions.Less:
							{
								condition = "<";
								break;
							}
							case Conditions.LessEqual:
							{
								condition = "<=";
								break;
							}
							case Conditions.Greater:
							{
								condition = ">";
								break;
							}
							case Conditions.GreaterEqual:
							{
								condition = ">=";
								break;
							}
							case Conditions.From:
							{
								condition = Lngo.Txt("FormDataBaseFilter.Filter.From");
								break;
							}
							case Conditions.To:
							{
								condition = Lngo.Txt("FormDataBaseFilter.Filter.To");
								break;
							}
						}

						// ConditionValue goes through String.Format's default formatting, so a
						// double here follows the current culture rather than App.NumberFormat,
						// which the caption built by ParseToFilter uses.
						return String.Format("[{0}] {1} {2}", Description.Field.FieldCaption, condition, Description.ConditionValue);
					}
				}

				// Reached only for Empty, which none of the handlers here create.
				return string.Empty;
			}
		}

		/// <summary>
		/// FieldInfo entries in table column order, without hidden columns; the combo box holds
		/// their captions at the same indexes.
		/// </summary>
		private ArrayList						_fields = new ArrayList();
		/// <summary>
		/// True between a left mouse-down that found a selected row and the matching mouse-up.
		/// </summary>
		private bool							_doDrag = false;
		/// <summary>
		/// The row that was selected when the left button went down.
		/// </summary>
		private int								_indexDrag;
		/// <summary>
		/// ParseToFilter rebuilds this and _caption from scratch on each call. After it returns an
		/// error code, they hold the text built up to the rejected token.
		/// </summary>
		private string							_filter = null;
		private string							_caption = null;

		/// <summary>
		/// ParseToFilter overwrites the stored value on OK, and the token list is never rebuilt
		/// from it.
		/// </summary>
		public string Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				_filter = value;
			}
		}

		/// <summary>
		/// Read-only; the human-readable form of the same expression, with field captions instead
		/// of column names and localized words for the operators.
		/// </summary>
		public string FilterCaption
		{
			get
			{
				return _caption;
			}
		}

		#region | Identificadores |
		#region | huttonHelp_Click |
		private void huttonHelp_Click(object sender, System.EventArgs e)
		{
			Help.DisplayTopic(this);
		}
		#endregion
		#endregion
		#region | Constructor |
		#region | FormDataBaseFilter |
		public FormDataBaseFilter()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Preset so that closing by Cancel, Escape or the window box reports Cancel; only a
			// successful OK changes it.
			DialogResult = DialogResult.Cancel;
			Icon = App.Icon;

			// The move, resize and splitter handlers write into the object obtained here.
			_state = Profile.Instance.FormDataBaseFilterState;
			Location = new Point(_state.Left, _state.Top);
			// Each saved dimension is clamped up to the form's minimum. Example: a saved Width of
			// 400 with a minimum width of 500 opens at 500.
			Size = new Size(Math.Max(_state.Width, MinimumSize.Width), Math.Max(_state.Height, MinimumSize.Height));
			splitter.SplitPosition = _state.Splitter;

			// Fields come from the table behind the current device's results view. Columns mapped
			// as Hidden are skipped, so they cannot be filtered on.
			DataView dataView = Devices.Current.Results.DefaultView;

			foreach (DataColumn column in dataView.Table.Columns)
			{
				if (column.ColumnMapping != MappingType.Hidden)
					_fields.Add(new FieldInfo(column.Caption, column.ColumnName, column.DataType));
			}

			foreach (object field in _fields)
			{
				comboBoxFields.Items.Add((field as FieldInfo).FieldCaption);						
			}

			// Changing the selection to index 0 raises SelectedIndexChanged, which shows the input
			// group for the first field's type.
			comboBoxFields.SelectedIndex = 0;
			// The three groups share panel1 docked at the top. Only one is visible at a time, so
			// the visible one sits at the top of the panel.
			groupBoxString.Dock = DockStyle.Top;
			groupBoxNumber.Dock = DockStyle.Top;
			groupBoxDate.Dock = DockStyle.Top;
			dateTimePicker.Value = DateTime.Now;
		}
		#endregion
		#endregion
		#region | Destructor |
		#region | Dispose |
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#endregion
		#region | Eventos de la forma |
		#region | FormDataBaseFilter_Move |
		/// <summary>
		/// Position is copied into the state on every move, so the last position is kept without
		/// any save on close.
		/// </summary>
		private void FormDataBaseFilter_Move(object sender, System.EventArgs e)
		{
			_state.Left = Left;
			_state.Top = Top;
		}
		#endregion
		#region | FormDataBaseFilter_Resize |
		/// <summary>
		/// Width and Height are the outer window size, which is the same size the constructor
		/// restores.
		/// </summary>
		private void FormDataBaseFilter_Resize(object sender, System.EventArgs e)
		{
			_state.Width = Width;
			_state.Height = Height;
		}
		#endregion
		#endregion

		#region | hutton_HelpEvent |
		/// <summary>
		/// Hutton buttons raise HelpEvent with a text id. The localized text goes both to the
		/// status bar and to the sender's tooltip.
		/// </summary>
		private void hutton_HelpEvent(object sender, string id)
		{
			string text = Lngo.Txt(id);
			statusBar.Text = text;
			toolTip.SetToolTip(sender as Control, text);
		}
		#endregion
		#region | huttonOk_Click |
		/// <summary>
		/// ParseToFilter returns an empty string on success, or an error code (Begin, End, And, Or,
		/// Item, Group or Separator) that is appended to form the message's resource key. On error
		/// the dialog stays open with the rejected token selected.
		/// </summary>
		private void huttonOk_Click(object sender, System.EventArgs e)
		{
			string error = ParseToFilter();
			if (error != string.Empty)
			{
				MessageBox.Show(Lngo.Txt("FormDataBaseFilter.Error." + error),
					Lngo.Txt("FormDataBaseFilter.Error.Caption"),
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}
		#endregion
		#region | huttonCancel_Click |
		/// <summary>
		/// Closes with the Cancel result preset in the constructor.
		/// </summary>
		private void huttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion
		#region | splitter_SplitterMoved |
		private void splitter_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			// Stores the new position in the state object, which the constructor reads back on the
			// next open.
			_state.Splitter = splitter.SplitPosition;
		}
		#endregion
		#region | InsertNewItem |
		/// <summary>
		/// Inserts after the selected row and selects the new one, so repeated clicks build the
		/// list in reading order. With no selection, SelectedIndex is -1 and the item goes to index
		/// 0.
		/// </summary>
		private void InsertNewItem(ItemInfo item)
		{
			int index = listBoxStack.SelectedIndex + 1;
			listBoxStack.Items.Insert(index, item);
			listBoxStack.SelectedIndex = index;
		}
		#endregion
		#region | huttonEditClear_Click |
		/// <summary>
		/// An empty list later parses as success with an empty filter and caption, because no check
		/// in ParseToFilter fails when there are no tokens.
		/// </summary>
		private void huttonEditClear_Click(object sender, System.EventArgs e)
		{
			listBoxStack.Items.Clear();
		}
		#endregion
		#region | huttonEditDelete_Click |
		/// <summary>
		/// After removal, the selection moves to the row that took the deleted one's place, or to
		/// the new last row. Example: with 3 rows and row 2 selected, 2 rows remain, index 2 equals
		/// Count, and the selection drops to 1. With nothing selected, nothing changes.
		/// </summary>
		private void huttonEditDelete_Click(object sender, System.EventArgs e)
		{
			int index = listBoxStack.SelectedIndex;

			if (index != -1)
				listBoxStack.Items.RemoveAt(index);

			if (index >= listBoxStack.Items.Count)
				index--;

			if (index > -1)
				listBoxStack.SelectedIndex = index;
		}
		#endregion
		#region | huttonEditBegin_Click |
		/// <summary>
		/// This and the next three handlers only insert a token. ParseToFilter checks later whether
		/// it stands in a valid place.
		/// </summary>
		private void huttonEditBegin_Click(object sender, System.EventArgs e)
		{
			InsertNewItem(new ItemInfo(ItemInfo.ItemTypes.Begin, null));
		}
		#endregion
		#region | huttonEditEnd_Click |
		private void huttonEditEnd_Click(object sender, System.EventArgs e)
		{
			InsertNewItem(new ItemInfo(ItemInfo.ItemTypes.End, null));
		}
		#endregion
		#region | huttonEditAnd_Click |
		private void huttonEditAnd_Click(object sender, System.EventArgs e)
		{
			InsertNewItem(new ItemInfo(ItemInfo.ItemTypes.And, null));
		}
		#endregion
		#region | huttonEditOr_Click |
		private void huttonEditOr_Click(object sender, System.EventArgs e)
		{
			InsertNewItem(new ItemInfo(ItemInfo.ItemTypes.Or, null));
		}
		#endregion

		#region | Search |
		/// <summary>
		/// Linear lookup by caption that returns the first match, so two columns with the same
		/// caption both resolve to the first one; returns null when no caption matches.
		/// </summary>
		private FieldInfo Search(string caption)
		{
			for (int i=0; i<_fields.Count; i++)
				if ((_fields[i] as FieldInfo).FieldCaption == caption)
					return (_fields[i] as FieldInfo);

			return null;
		}
		#endregion
		#region | comboBoxFields_SelectedIndexChanged |
		/// <summary>
		/// Hides all three groups, then shows the one for the field's type: string, int or double,
		/// or DateTime. A field of any other type leaves all three hidden, so no condition can be
		/// added for it.
		/// </summary>
		private void comboBoxFields_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			FieldInfo fieldInfo = Search(comboBoxFields.Text);

			groupBoxString.Visible = false;
			groupBoxNumber.Visible = false;
			groupBoxDate.Visible = false;

			if (fieldInfo.FieldType == typeof(string))
				groupBoxString.Visible = true;

			if (fieldInfo.FieldType == typeof(int) || fieldInfo.FieldType == typeof(double))
				groupBoxNumber.Visible = true;

			if (fieldInfo.FieldType == typeof(DateTime))
				groupBoxDate.Visible = true;
		}
		#endregion
		#region | huttonStringAdd_Click |
		/// <summary>
		/// Empty or whitespace-only text only refocuses the box. The four radio buttons share one
		/// group box, so exactly one is checked, Like at start, and it sets the condition.
		/// </summary>
		private void huttonStringAdd_Click(object sender, System.EventArgs e)
		{
			string value = textBoxString.Text.Trim();

			if (value.Length == 0)
			{
				textBoxString.Focus();
				return;
			}

			ItemInfo.ItemDescription item = new ItemInfo.ItemDescription();

			if (radioButtonStringLike.Checked)
				item.Condition = ItemInfo.Conditions.Like;
			if (radioButtonStringNotLike.Checked)
				item.Condition = ItemInfo.Conditions.NotLike;
			if (radioButtonStringEqual.Checked)
				item.Condition = ItemInfo.Conditions.Equal;
			if (radioButtonStringNotEqual.Checked)
				item.Condition = ItemInfo.Conditions.NotEqual;

			// The trimmed text is stored as typed. EscapeFilterValue escapes it only when the
			// filter is built, so the list and the caption show it unescaped.
			item.ConditionValue = value;
			item.Field = Search(comboBoxFields.Text);

			InsertNewItem(new ItemInfo(ItemInfo.ItemTypes.Item, item));
		}
		#endregion
		#region | huttonNumberAdd_Click |
		/// <summary>
		/// Empty text refocuses the box. For double fields, commas are replaced by dots before
		/// parsing with App.NumberFormat, while int fields are parsed as typed. A parse failure
		/// refocuses the box and adds nothing.
		/// </summary>
		private void huttonNumberAdd_Click(object sender, System.EventArgs e)
		{
			string value = textBoxNumber.Text.Trim();

			if (value.Length == 0)
			{
				textBoxNumber.Focus();
				return;
			}

			ItemInfo.ItemDescription item = new ItemInfo.ItemDescription();
			item.Field = Search(comboBoxFields.Text);

			if (radioButtonNumberEqual.Checked)
				item.Condition = ItemInfo.Conditions.Equal;

			if (radioButtonNumberNotEqual.Checked)
				item.Condition = ItemInfo.Conditions.NotEqual;

			if (radioButtonNumberLess.Checked)
				item.Condition = ItemInfo.Conditions.Less;

			if (radioButtonNumberLessEqual.Checked)
				item.Condition = ItemInfo.Conditions.LessEqual;

			if (radioButtonNumberGreater.Checked)
				item.Condition = ItemInfo.Conditions.Greater;

			if (radioButtonNumberGreaterEqual.Checked)
				item.Condition = ItemInfo.Conditions.GreaterEqual;

			// ConditionValue holds a typed double or int, and NumberToString formats it when the
			// filter is built.
			if (item.Field.FieldType == typeof(double))
			{
				double result;

				try
				{
					result = Double.Parse(textBoxNumber.Text.Replace(',', '.'), App.NumberFormat);
					item.ConditionValue = result;
				}
				catch
				{
					textBoxNumber.Focus();
					return;
				}
			}

			if (item.Field.FieldType == typeof(int))
			{
				int result;

				try
				{
					result = int.Parse(textBoxNumber.Text, App.NumberFormat);
					item.ConditionValue = result;
				}
				catch
				{
					textBoxNumber.Focus();
					return;
				}
			}

			InsertNewItem(new ItemInfo(ItemInfo.ItemTypes.Item, item));
		}
		#endregion
		#region | huttonDateTimeAdd_Click |
		/// <summary>
		/// Needs no input check because the picker always holds a value. The condition comes from
		/// the From/To radio buttons, and From is checked at start.
		/// </summary>
		private void huttonDateTimeAdd_Click(object sender, System.EventArgs e)
		{
			ItemInfo.ItemDescription item = new ItemInfo.ItemDescription();
			item.Field = Search(comboBoxFields.Text);

			if (radioButtonDateFrom.Checked)
				item.Condition = ItemInfo.Conditions.From;

			if (radioButtonDateTo.Checked)
				item.Condition = ItemInfo.Conditions.To;

			// Stored as text in the "s" pattern. This pattern carries no time zone marker, so the
			// value is read back as local time. The filter compares the column with this quoted string.
			item.ConditionValue = dateTimePicker.Value.ToString("s");

			InsertNewItem(new ItemInfo(ItemInfo.ItemTypes.Item, item));
		}
		#endregion

		#region | ParseToFilter |
		/// <summary>
		/// One pass over the list that tracks the previous token type. A "(" or a condition may
		/// follow only nothing, "(", AND or OR, while ")", AND and OR must follow a condition or
		/// ")". Example: tokens (, [Size] &gt; 10, OR, [Name] contains ab, ) for columns Size and
		/// Name give "( [Size] &gt; 10  OR  [Name] LIKE '*ab*' )".
		/// </summary>
		private string ParseToFilter()
		{
			_filter = string.Empty;
			_caption = string.Empty;
			int groupCount = 0;
			ItemInfo.ItemTypes lastItemType = ItemInfo.ItemTypes.Empty;

			for (int index=0; index<listBoxStack.Items.Count; index++)
			{
				ItemInfo info = listBoxStack.Items[index] as ItemInfo;
				// Selecting each row as it is checked leaves the rejected row selected when an
				// error code is returned.
				listBoxStack.SelectedIndex = index;

				switch (info.ItemType)
				{
					case ItemInfo.ItemTypes.Begin:
					{
						// A condition or ")" directly before "(" would leave two operands with no
						// operator between them, so Begin is returned.
						if (lastItemType == ItemInfo.ItemTypes.Item ||
								lastItemType == ItemInfo.ItemTypes.End)
						{
							return "Begin";
						}

						_filter += "(";
						_caption += "(";
						groupCount++;
						break;
					}
					case ItemInfo.ItemTypes.End:
					{
						// ")" needs an operand before it; "()" or "AND )" returns End.
						if (lastItemType != ItemInfo.ItemTypes.Item &&
								lastItemType != ItemInfo.ItemTypes.End)
						{
							return "End";
						}

						_filter += ")";
						_caption += ")";
						// groupCount is the number of "(" minus the number of ")". A ")" with no
						// open "(" before it, or a non-zero value at the end, gives "Group".
						groupCount--;
						if (groupCount < 0)
							return "Group";
						break;
					}
					case ItemInfo.ItemTypes.And:
					{
						// AND and OR are binary, so they must follow a complete operand: a
						// condition or a closed group.
						if (lastItemType != ItemInfo.ItemTypes.Item &&
								lastItemType != ItemInfo.ItemTypes.End)
						{
							return "And";
						}

						_filter += " AND ";
						_caption += " " + Lngo.Txt("FormDataBaseFilter.Filter.And") + " ";
						break;
					}
					case ItemInfo.ItemTypes.Or:
					{
						if (lastItemType != ItemInfo.ItemTypes.Item &&
								lastItemType != ItemInfo.ItemTypes.End)
						{
							return "Or";
						}

						_filter += " OR ";
						_caption += " " + Lngo.Txt("FormDataBaseFilter.Filter.Or") + " ";
						break;
					}
					case ItemInfo.ItemTypes.Item:
					{
						// Two operands in a row with no AND or OR between them return Item.
						if (lastItemType == ItemInfo.ItemTypes.Item ||
								lastItemType == ItemInfo.ItemTypes.End)
						{
							return "Item";
						}

						_filter = _filter + " [" + info.Description.Field.FieldName + "] ";
						_caption = _caption + " [" + info.Description.Field.FieldCaption + "] ";

						// Equal and NotEqual use LIKE with no wildcards, while Like and NotLike
						// wrap the escaped value in * so it matches anywhere in the text. The
						// caption shows the raw value.
						if (info.Description.Field.FieldType == typeof(string))
						{
							switch (info.Description.Condition)
							{
								case ItemInfo.Conditions.Equal:
								{
									_filter = _filter + "LIKE '" + EscapeFilterValue(info.Description.ConditionValue) + "' ";
									_caption = _caption + Lngo.Txt("FormDataBaseFilter.Filter.Equal") + " " + info.Description.ConditionValue;
									break;
								}
								case ItemInfo.Conditions.NotEqual:
								{
									_filter = _filter + "NOT LIKE '" + EscapeFilterValue(info.Description.ConditionValue) + "' ";
									_caption = _caption + Lngo.Txt("FormDataBaseFilter.Filter.NotEqual") + " " + info.Description.ConditionValue;
									break;
								}
								case ItemInfo.Conditions.Like:
								{
									_filter = _filter + "LIKE '*" + EscapeFilterValue(info.Description.ConditionValue) + "*' ";
									_caption = _caption + Lngo.Txt("FormDataBaseFilter.Filter.Contain") + " " + info.Description.ConditionValue;
									break;
								}
								case ItemInfo.Conditions.NotLike:
								{
									_filter = _filter + "NOT LIKE '*" + EscapeFilterValue(info.Description.ConditionValue) + "*' ";
									_caption = _caption + Lngo.Txt("FormDataBaseFilter.Filter.NotContain") + " " + info.Description.ConditionValue;
									break;
								}
							}
						}

						// Numbers are written unquoted through NumberToString, and the caption
						// uses the same text.
						if (info.Description.Field.FieldType == typeof(double) ||
								info.Description.Field.FieldType == typeof(int))
						{
							switch (info.Description.Condition)
							{
								case ItemInfo.Conditions.Equal:
								{
									_filter = _filter + "= " + NumberToString(info.Description.ConditionValue) + " ";
									_caption = _caption + "= " + NumberToString(info.Description.ConditionValue);
									break;
								}
								case ItemInfo.Conditions.NotEqual:
								{
									_filter = _filter + "<> " + NumberToString(info.Description.ConditionValue) + " ";
									_caption = _caption + "<> " + NumberToString(info.Description.ConditionValue);
									break;
								}
								case ItemInfo.Conditions.Less:
								{
									_filter = _filter + "< " + NumberToString(info.Description.ConditionValue) + " ";
									_caption = _caption + "< " + NumberToString(info.Description.ConditionValue);
									break;
								}
								case ItemInfo.Conditions.LessEqual:
								{
									_filter = _filter + "<= " + NumberToString(info.Description.ConditionValue) + " ";
									_caption = _caption + "<= " + NumberToString(info.Description.ConditionValue);
									break;
								}
								case ItemInfo.Conditions.Greater:
								{
									_filter = _filter + "> " + NumberToString(info.Description.ConditionValue) + " ";
									_caption = _caption + "> " + NumberToString(info.Description.ConditionValue);
									break;
								}
								case ItemInfo.Conditions.GreaterEqual:
								{
									_filter = _filter + ">= " + NumberToString(info.Description.ConditionValue) + " ";
									_caption = _caption + ">= " + NumberToString(info.Description.ConditionValue);
									break;
								}
							}
						}

						// The value is already the "s" text made by the date handler, and it is
						// quoted as it stands, without going through EscapeFilterValue.
						if (info.Description.Field.FieldType == typeof(DateTime))
						{
							switch (info.Description.Condition)
							{
								case ItemInfo.Conditions.From:
								{
									_filter = _filter + ">= '" + info.Description.ConditionValue + "' ";
									_caption = _caption + Lngo.Txt("FormDataBaseFilter.Filter.From") + " " + info.Description.ConditionValue;
									break;
								}
								case ItemInfo.Conditions.To:
								{
									_filter = _filter + "<= '" + info.Description.ConditionValue + "' ";
									_caption = _caption + Lngo.Txt("FormDataBaseFilter.Filter.To") + " " + info.Description.ConditionValue;
									break;
								}
							}
						}

						break;
					}
				}

				// Set only after the token passed its checks, since every failing check returns
				// before reaching here.
				lastItemType = info.ItemType;
			}
			
			// After the loop, an unclosed "(" gives Group and a list ending in "(", AND or OR
			// gives Separator. An empty list passes both checks.
			if (groupCount != 0)
				return "Group";
			if (lastItemType == ItemInfo.ItemTypes.Begin || lastItemType == ItemInfo.ItemTypes.And || lastItemType == ItemInfo.ItemTypes.Or)
				return "Separator";
			
			return string.Empty;
		}
		#endregion
		#region | EscapeFilterValue |
		/// <summary>
		/// Null becomes empty text, so the pattern becomes '' or '**'. Example: 50%*o'k becomes
		/// 50[%][*]o''k.
		/// </summary>
		private static string EscapeFilterValue(object value)
		{
			if (value == null)
				return string.Empty;

			// Single quotes are doubled, so that the value cannot close the quoted literal.
			// LIKE wildcards and brackets are wrapped in brackets so they match literally.
			string result = string.Empty;
			foreach (char c in value.ToString())
			{
				if (c == '*' || c == '%' || c == '[' || c == ']')
					result += "[" + c + "]";
				else if (c == '\'')
					result += "''";
				else
					result += c;
			}
			return result;
		}
		#endregion
		#region | NumberToString |
		/// <summary>
		/// Doubles use App.NumberFormat, the same format the number handler parses with, so the
		/// value reads back the same way; ints and other values use their default ToString.
		/// </summary>
		private string NumberToString(object obj)
		{
			if (obj is double)
				return ((double)obj).ToString(App.NumberFormat);

			return obj.ToString();
		}
		#endregion

		#region | FormDataBaseFilter_KeyDown |
		/// <summary>
		/// KeyPreview is set in InitializeComponent, so the form sees Escape before the focused
		/// control and Escape acts like the Cancel button.
		/// </summary>
		private void FormDataBaseFilter_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				this.huttonCancel_Click(null, null);
		}
		#endregion
		
		#region | listBoxStack_MouseDown |
		/// <summary>
		/// Starts a drag only when a row is selected. Capture keeps mouse messages going to the
		/// list box while the button is held.
		/// </summary>
		private void listBoxStack_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				_indexDrag = listBoxStack.SelectedIndex;
				if (_indexDrag != -1)
				{
					listBoxStack.Cursor = Cursors.HSplit;
					_doDrag = true;
					listBoxStack.Capture = true;
				}
			}
		}
		#endregion
		#region | listBoxStack_MouseUp |
		/// <summary>
		/// The row selected at release is the target; the item is removed and reinserted there.
		/// Example: in a list of four, moving row 0 to row 2 gives the order 1, 2, 0, 3.
		/// </summary>
		private void listBoxStack_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && _doDrag)
			{
				listBoxStack.Cursor = Cursors.Default;
				_doDrag = false;
				listBoxStack.Capture = false;
				int newPos = listBoxStack.SelectedIndex;
				if (newPos != _indexDrag)
				{
					object item = listBoxStack.Items[_indexDrag];
					listBoxStack.Items.Remove(item);
					listBoxStack.Items.Insert(newPos, item);
					listBoxStack.SelectedIndex = newPos;
				}
			}
		}
		#endregion

		#region | Código generado por el Diseñador de Windows Forms |
		/// <summary>
		/// Texts, positions and tooltips come from the form's resources. Every Hutton's HelpEvent
		/// is routed to hutton_HelpEvent and its Click to its handler. The date Add button uses
		/// huttonDateTimeAdd_Click, and KeyPreview is switched on for the Escape handling.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDataBaseFilter));
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.huttonCancel = new Hutton();
			this.huttonOk = new Hutton();
			this.huttonHelp = new Hutton();
			this.panel3 = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBoxDate = new System.Windows.Forms.GroupBox();
			this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.radioButtonDateTo = new System.Windows.Forms.RadioButton();
			this.radioButtonDateFrom = new System.Windows.Forms.RadioButton();
			this.huttonDateAdd = new Hutton();
			this.groupBoxNumber = new System.Windows.Forms.GroupBox();
			this.radioButtonNumberGreaterEqual = new System.Windows.Forms.RadioButton();
			this.radioButtonNumberGreater = new System.Windows.Forms.RadioButton();
			this.radioButtonNumberEqual = new System.Windows.Forms.RadioButton();
			this.radioButtonNumberNotEqual = new System.Windows.Forms.RadioButton();
			this.textBoxNumber = new System.Windows.Forms.TextBox();
			this.radioButtonNumberLess = new System.Windows.Forms.RadioButton();
			this.radioButtonNumberLessEqual = new System.Windows.Forms.RadioButton();
			this.huttonNumberAdd = new Hutton();
			this.groupBoxString = new System.Windows.Forms.GroupBox();
			this.huttonStringAdd = new Hutton();
			this.radioButtonStringEqual = new System.Windows.Forms.RadioButton();
			this.radioButtonStringNotEqual = new System.Windows.Forms.RadioButton();
			this.radioButtonStringNotLike = new System.Windows.Forms.RadioButton();
			this.textBoxString = new System.Windows.Forms.TextBox();
			this.radioButtonStringLike = new System.Windows.Forms.RadioButton();
			this.comboBoxFields = new System.Windows.Forms.ComboBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.listBoxStack = new System.Windows.Forms.ListBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.huttonEditClear = new Hutton();
			this.huttonEditDelete = new Hutton();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.huttonEditBegin = new Hutton();
			this.huttonEditEnd = new Hutton();
			this.huttonEditAnd = new Hutton();
			this.huttonEditOr = new Hutton();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.splitter = new System.Windows.Forms.Splitter();
			this.groupBox1.SuspendLayout();
			this.panel3.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.panel1.SuspendLayout();
			this.groupBoxDate.SuspendLayout();
			this.groupBoxNumber.SuspendLayout();
			this.groupBoxString.SuspendLayout();
			this.panel2.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			resources.ApplyResources(this.statusBar, "statusBar");
			this.statusBar.Name = "statusBar";
			this.toolTip.SetToolTip(this.statusBar, resources.GetString("statusBar.ToolTip"));
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.huttonCancel);
			this.groupBox1.Controls.Add(this.huttonOk);
			this.groupBox1.Controls.Add(this.huttonHelp);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// huttonCancel
			// 
			resources.ApplyResources(this.huttonCancel, "huttonCancel");
			this.huttonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonCancel.Name = "huttonCancel";
			this.toolTip.SetToolTip(this.huttonCancel, resources.GetString("huttonCancel.ToolTip"));
			this.huttonCancel.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonCancel.Click += new System.EventHandler(this.huttonCancel_Click);
			// 
			// huttonOk
			// 
			resources.ApplyResources(this.huttonOk, "huttonOk");
			this.huttonOk.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonOk.Name = "huttonOk";
			this.toolTip.SetToolTip(this.huttonOk, resources.GetString("huttonOk.ToolTip"));
			this.huttonOk.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonOk.Click += new System.EventHandler(this.huttonOk_Click);
			// 
			// huttonHelp
			// 
			resources.ApplyResources(this.huttonHelp, "huttonHelp");
			this.huttonHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonHelp.Name = "huttonHelp";
			this.toolTip.SetToolTip(this.huttonHelp, resources.GetString("huttonHelp.ToolTip"));
			this.huttonHelp.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonHelp.Click += new System.EventHandler(this.huttonHelp_Click);
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.groupBox3);
			this.panel3.Name = "panel3";
			this.toolTip.SetToolTip(this.panel3, resources.GetString("panel3.ToolTip"));
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.panel1);
			this.groupBox3.Controls.Add(this.comboBoxFields);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox3, resources.GetString("groupBox3.ToolTip"));
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.groupBoxDate);
			this.panel1.Controls.Add(this.groupBoxNumber);
			this.panel1.Controls.Add(this.groupBoxString);
			this.panel1.Name = "panel1";
			this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
			// 
			// groupBoxDate
			// 
			resources.ApplyResources(this.groupBoxDate, "groupBoxDate");
			this.groupBoxDate.Controls.Add(this.dateTimePicker);
			this.groupBoxDate.Controls.Add(this.radioButtonDateTo);
			this.groupBoxDate.Controls.Add(this.radioButtonDateFrom);
			this.groupBoxDate.Controls.Add(this.huttonDateAdd);
			this.groupBoxDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxDate.Name = "groupBoxDate";
			this.groupBoxDate.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxDate, resources.GetString("groupBoxDate.ToolTip"));
			// 
			// dateTimePicker
			// 
			resources.ApplyResources(this.dateTimePicker, "dateTimePicker");
			this.dateTimePicker.Checked = false;
			this.dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePicker.Name = "dateTimePicker";
			this.dateTimePicker.ShowUpDown = true;
			this.toolTip.SetToolTip(this.dateTimePicker, resources.GetString("dateTimePicker.ToolTip"));
			// 
			// radioButtonDateTo
			// 
			resources.ApplyResources(this.radioButtonDateTo, "radioButtonDateTo");
			this.radioButtonDateTo.Name = "radioButtonDateTo";
			this.toolTip.SetToolTip(this.radioButtonDateTo, resources.GetString("radioButtonDateTo.ToolTip"));
			// 
			// radioButtonDateFrom
			// 
			resources.ApplyResources(this.radioButtonDateFrom, "radioButtonDateFrom");
			this.radioButtonDateFrom.Checked = true;
			this.radioButtonDateFrom.Name = "radioButtonDateFrom";
			this.radioButtonDateFrom.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonDateFrom, resources.GetString("radioButtonDateFrom.ToolTip"));
			// 
			// huttonDateAdd
			// 
			resources.ApplyResources(this.huttonDateAdd, "huttonDateAdd");
			this.huttonDateAdd.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonDateAdd.Name = "huttonDateAdd";
			this.toolTip.SetToolTip(this.huttonDateAdd, resources.GetString("huttonDateAdd.ToolTip"));
			this.huttonDateAdd.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonDateAdd.Click += new System.EventHandler(this.huttonDateTimeAdd_Click);
			// 
			// groupBoxNumber
			// 
			resources.ApplyResources(this.groupBoxNumber, "groupBoxNumber");
			this.groupBoxNumber.Controls.Add(this.radioButtonNumberGreaterEqual);
			this.groupBoxNumber.Controls.Add(this.radioButtonNumberGreater);
			this.groupBoxNumber.Controls.Add(this.radioButtonNumberEqual);
			this.groupBoxNumber.Controls.Add(this.radioButtonNumberNotEqual);
			this.groupBoxNumber.Controls.Add(this.textBoxNumber);
			this.groupBoxNumber.Controls.Add(this.radioButtonNumberLess);
			this.groupBoxNumber.Controls.Add(this.radioButtonNumberLessEqual);
			this.groupBoxNumber.Controls.Add(this.huttonNumberAdd);
			this.groupBoxNumber.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxNumber.Name = "groupBoxNumber";
			this.groupBoxNumber.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxNumber, resources.GetString("groupBoxNumber.ToolTip"));
			// 
			// radioButtonNumberGreaterEqual
			// 
			resources.ApplyResources(this.radioButtonNumberGreaterEqual, "radioButtonNumberGreaterEqual");
			this.radioButtonNumberGreaterEqual.Name = "radioButtonNumberGreaterEqual";
			this.toolTip.SetToolTip(this.radioButtonNumberGreaterEqual, resources.GetString("radioButtonNumberGreaterEqual.ToolTip"));
			// 
			// radioButtonNumberGreater
			// 
			resources.ApplyResources(this.radioButtonNumberGreater, "radioButtonNumberGreater");
			this.radioButtonNumberGreater.Name = "radioButtonNumberGreater";
			this.toolTip.SetToolTip(this.radioButtonNumberGreater, resources.GetString("radioButtonNumberGreater.ToolTip"));
			// 
			// radioButtonNumberEqual
			// 
			resources.ApplyResources(this.radioButtonNumberEqual, "radioButtonNumberEqual");
			this.radioButtonNumberEqual.Checked = true;
			this.radioButtonNumberEqual.Name = "radioButtonNumberEqual";
			this.radioButtonNumberEqual.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonNumberEqual, resources.GetString("radioButtonNumberEqual.ToolTip"));
			// 
			// radioButtonNumberNotEqual
			// 
			resources.ApplyResources(this.radioButtonNumberNotEqual, "radioButtonNumberNotEqual");
			this.radioButtonNumberNotEqual.Name = "radioButtonNumberNotEqual";
			this.toolTip.SetToolTip(this.radioButtonNumberNotEqual, resources.GetString("radioButtonNumberNotEqual.ToolTip"));
			// 
			// textBoxNumber
			// 
			resources.ApplyResources(this.textBoxNumber, "textBoxNumber");
			this.textBoxNumber.Name = "textBoxNumber";
			this.toolTip.SetToolTip(this.textBoxNumber, resources.GetString("textBoxNumber.ToolTip"));
			// 
			// radioButtonNumberLess
			// 
			resources.ApplyResources(this.radioButtonNumberLess, "radioButtonNumberLess");
			this.radioButtonNumberLess.Name = "radioButtonNumberLess";
			this.toolTip.SetToolTip(this.radioButtonNumberLess, resources.GetString("radioButtonNumberLess.ToolTip"));
			// 
			// radioButtonNumberLessEqual
			// 
			resources.ApplyResources(this.radioButtonNumberLessEqual, "radioButtonNumberLessEqual");
			this.radioButtonNumberLessEqual.Name = "radioButtonNumberLessEqual";
			this.toolTip.SetToolTip(this.radioButtonNumberLessEqual, resources.GetString("radioButtonNumberLessEqual.ToolTip"));
			// 
			// huttonNumberAdd
			// 
			resources.ApplyResources(this.huttonNumberAdd, "huttonNumberAdd");
			this.huttonNumberAdd.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonNumberAdd.Name = "huttonNumberAdd";
			this.toolTip.SetToolTip(this.huttonNumberAdd, resources.GetString("huttonNumberAdd.ToolTip"));
			this.huttonNumberAdd.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonNumberAdd.Click += new System.EventHandler(this.huttonNumberAdd_Click);
			// 
			// groupBoxString
			// 
			resources.ApplyResources(this.groupBoxString, "groupBoxString");
			this.groupBoxString.Controls.Add(this.huttonStringAdd);
			this.groupBoxString.Controls.Add(this.radioButtonStringEqual);
			this.groupBoxString.Controls.Add(this.radioButtonStringNotEqual);
			this.groupBoxString.Controls.Add(this.radioButtonStringNotLike);
			this.groupBoxString.Controls.Add(this.textBoxString);
			this.groupBoxString.Controls.Add(this.radioButtonStringLike);
			this.groupBoxString.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxString.Name = "groupBoxString";
			this.groupBoxString.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxString, resources.GetString("groupBoxString.ToolTip"));
			// 
			// huttonStringAdd
			// 
			resources.ApplyResources(this.huttonStringAdd, "huttonStringAdd");
			this.huttonStringAdd.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonStringAdd.Name = "huttonStringAdd";
			this.toolTip.SetToolTip(this.huttonStringAdd, resources.GetString("huttonStringAdd.ToolTip"));
			this.huttonStringAdd.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonStringAdd.Click += new System.EventHandler(this.huttonStringAdd_Click);
			// 
			// radioButtonStringEqual
			// 
			resources.ApplyResources(this.radioButtonStringEqual, "radioButtonStringEqual");
			this.radioButtonStringEqual.Name = "radioButtonStringEqual";
			this.toolTip.SetToolTip(this.radioButtonStringEqual, resources.GetString("radioButtonStringEqual.ToolTip"));
			// 
			// radioButtonStringNotEqual
			// 
			resources.ApplyResources(this.radioButtonStringNotEqual, "radioButtonStringNotEqual");
			this.radioButtonStringNotEqual.Name = "radioButtonStringNotEqual";
			this.toolTip.SetToolTip(this.radioButtonStringNotEqual, resources.GetString("radioButtonStringNotEqual.ToolTip"));
			// 
			// radioButtonStringNotLike
			// 
			resources.ApplyResources(this.radioButtonStringNotLike, "radioButtonStringNotLike");
			this.radioButtonStringNotLike.Name = "radioButtonStringNotLike";
			this.toolTip.SetToolTip(this.radioButtonStringNotLike, resources.GetString("radioButtonStringNotLike.ToolTip"));
			// 
			// textBoxString
			// 
			resources.ApplyResources(this.textBoxString, "textBoxString");
			this.textBoxString.Name = "textBoxString";
			this.toolTip.SetToolTip(this.textBoxString, resources.GetString("textBoxString.ToolTip"));
			// 
			// radioButtonStringLike
			// 
			resources.ApplyResources(this.radioButtonStringLike, "radioButtonStringLike");
			this.radioButtonStringLike.Checked = true;
			this.radioButtonStringLike.Name = "radioButtonStringLike";
			this.radioButtonStringLike.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonStringLike, resources.GetString("radioButtonStringLike.ToolTip"));
			// 
			// comboBoxFields
			// 
			resources.ApplyResources(this.comboBoxFields, "comboBoxFields");
			this.comboBoxFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFields.Name = "comboBoxFields";
			this.toolTip.SetToolTip(this.comboBoxFields, resources.GetString("comboBoxFields.ToolTip"));
			this.comboBoxFields.SelectedIndexChanged += new System.EventHandler(this.comboBoxFields_SelectedIndexChanged);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.groupBox2);
			this.panel2.Controls.Add(this.groupBox1);
			this.panel2.Controls.Add(this.groupBox6);
			this.panel2.Controls.Add(this.groupBox5);
			this.panel2.Name = "panel2";
			this.toolTip.SetToolTip(this.panel2, resources.GetString("panel2.ToolTip"));
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.listBoxStack);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
			// 
			// listBoxStack
			// 
			resources.ApplyResources(this.listBoxStack, "listBoxStack");
			this.listBoxStack.Name = "listBoxStack";
			this.toolTip.SetToolTip(this.listBoxStack, resources.GetString("listBoxStack.ToolTip"));
			this.listBoxStack.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxStack_MouseDown);
			this.listBoxStack.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBoxStack_MouseUp);
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.huttonEditClear);
			this.groupBox6.Controls.Add(this.huttonEditDelete);
			this.groupBox6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox6, resources.GetString("groupBox6.ToolTip"));
			// 
			// huttonEditClear
			// 
			resources.ApplyResources(this.huttonEditClear, "huttonEditClear");
			this.huttonEditClear.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonEditClear.Name = "huttonEditClear";
			this.toolTip.SetToolTip(this.huttonEditClear, resources.GetString("huttonEditClear.ToolTip"));
			this.huttonEditClear.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonEditClear.Click += new System.EventHandler(this.huttonEditClear_Click);
			// 
			// huttonEditDelete
			// 
			resources.ApplyResources(this.huttonEditDelete, "huttonEditDelete");
			this.huttonEditDelete.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonEditDelete.Name = "huttonEditDelete";
			this.toolTip.SetToolTip(this.huttonEditDelete, resources.GetString("huttonEditDelete.ToolTip"));
			this.huttonEditDelete.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonEditDelete.Click += new System.EventHandler(this.huttonEditDelete_Click);
			// 
			// groupBox5
			// 
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.huttonEditBegin);
			this.groupBox5.Controls.Add(this.huttonEditEnd);
			this.groupBox5.Controls.Add(this.huttonEditAnd);
			this.groupBox5.Controls.Add(this.huttonEditOr);
			this.groupBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			this.toolTip.SetToolTip(this.groupBox5, resources.GetString("groupBox5.ToolTip"));
			// 
			// huttonEditBegin
			// 
			resources.ApplyResources(this.huttonEditBegin, "huttonEditBegin");
			this.huttonEditBegin.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonEditBegin.Name = "huttonEditBegin";
			this.toolTip.SetToolTip(this.huttonEditBegin, resources.GetString("huttonEditBegin.ToolTip"));
			this.huttonEditBegin.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonEditBegin.Click += new System.EventHandler(this.huttonEditBegin_Click);
			// 
			// huttonEditEnd
			// 
			resources.ApplyResources(this.huttonEditEnd, "huttonEditEnd");
			this.huttonEditEnd.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonEditEnd.Name = "huttonEditEnd";
			this.toolTip.SetToolTip(this.huttonEditEnd, resources.GetString("huttonEditEnd.ToolTip"));
			this.huttonEditEnd.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonEditEnd.Click += new System.EventHandler(this.huttonEditEnd_Click);
			// 
			// huttonEditAnd
			// 
			resources.ApplyResources(this.huttonEditAnd, "huttonEditAnd");
			this.huttonEditAnd.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonEditAnd.Name = "huttonEditAnd";
			this.toolTip.SetToolTip(this.huttonEditAnd, resources.GetString("huttonEditAnd.ToolTip"));
			this.huttonEditAnd.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonEditAnd.Click += new System.EventHandler(this.huttonEditAnd_Click);
			// 
			// huttonEditOr
			// 
			resources.ApplyResources(this.huttonEditOr, "huttonEditOr");
			this.huttonEditOr.Cursor = System.Windows.Forms.Cursors.Hand;
			this.huttonEditOr.Name = "huttonEditOr";
			this.toolTip.SetToolTip(this.huttonEditOr, resources.GetString("huttonEditOr.ToolTip"));
			this.huttonEditOr.HelpEvent += new Hutton.HelpDelegate(this.hutton_HelpEvent);
			this.huttonEditOr.Click += new System.EventHandler(this.huttonEditOr_Click);
			// 
			// splitter
			// 
			resources.ApplyResources(this.splitter, "splitter");
			this.splitter.Name = "splitter";
			this.splitter.TabStop = false;
			this.toolTip.SetToolTip(this.splitter, resources.GetString("splitter.ToolTip"));
			this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
			// 
			// FormDataBaseFilter
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.statusBar);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDataBaseFilter";
			this.ShowInTaskbar = false;
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormDataBaseFilter_KeyDown);
			this.Move += new System.EventHandler(this.FormDataBaseFilter_Move);
			this.Resize += new System.EventHandler(this.FormDataBaseFilter_Resize);
			this.groupBox1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.groupBoxDate.ResumeLayout(false);
			this.groupBoxNumber.ResumeLayout(false);
			this.groupBoxNumber.PerformLayout();
			this.groupBoxString.ResumeLayout(false);
			this.groupBoxString.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
