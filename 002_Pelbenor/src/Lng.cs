/*
 * Switches UI and message text between the built-in default texts and a locale file. Setting
 * Locale loads key=value pairs into _translate. It then writes them by reflection into the public
 * string fields of Msg's nested types, and into every registered parent's controls, tooltips and
 * menu items. Each visit records the text it finds first into _default, keyed by owner and control
 * names. Write later dumps that table as a template, and switching back to the default locale
 * replays it to restore the texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using static Pelbenor.Common;

namespace Pelbenor
{
	public class Lng
	{
		private static string _locale;

		public static string Locale
		{
			get
			{
				return _locale;
			}
			set
			{
				// Clearing first keeps keys from the previous locale out of the new one.
				_translate.Clear();

				if (IsDefault(value))
				{
					_locale = string.Empty;
					// The default locale has no file; recorded originals act as the translation,
					// so applying them restores the initial texts.
					_translate = DefaultFiltered();
				}
				else
				{
					_locale = value;
					string file = Path.Combine(App.PathLng, _locale + ".txt");
					if (File.Exists(file))
					{
						using (TextReader reader = new StreamReader(file))
						{
							// Peek returns -1 at the end of the file, which ends the loop.
							while (reader.Peek() > 0)
							{
								string line = reader.ReadLine();

								// Blank lines, lines starting with '#' and lines without '=' are
								// skipped.
								if (!string.IsNullOrWhiteSpace(line) && !line.StartsWith("#") && line.Contains("="))
								{
									// Splitting at the first '=' lets values contain '='. Only the
									// key is trimmed, and the value keeps its spaces. For example,
									// "Form.btnOk = OK" gives key "Form.btnOk" and value " OK".
									string key = line.Substring(0, line.IndexOf('=')).Trim();
									string value2 = line.Substring(line.IndexOf('=') + 1).Replace("\\n", "\r\n");

									// For duplicate keys the first line in the file wins.
									if (!_translate.ContainsKey(key))
										_translate.Add(key, value2);
								}
							}
						}
					}
				}

				// do switch for message strings
				foreach (MemberInfo info in typeof(Msg).GetMembers())
					if (info.MemberType == MemberTypes.NestedType) LngSwitchRecurse(info);

				// do switch for registered parent forms
				_parents.ForEach(item => ParentTranslate(item.Control, item.Container));
			}
		}

		private static List<ParentItem> _parents = new List<ParentItem>();

		public static string[] GetLocales
		{
			get
			{
				string[] files = Directory.GetFiles(App.PathLng, "*.txt");
				ArrayList locales = new ArrayList();

				// The empty string stands for the default locale and always comes first.
				locales.Add(string.Empty);

				for (int i = 0; i < files.Length; i++)
				{
					string name = Path.GetFileNameWithoutExtension(files[i]);

					// Files named translate, default or current, in any letter case, are excluded
					// from the list.
					if (name.ToLower() != "translate" && name.ToLower() != "default" && name.ToLower() != "current")
						locales.Add(name);
				}

				return (string[])locales.ToArray(typeof(string));
			}
		}

		public static bool IsDefault(string language)
		{
			return string.IsNullOrWhiteSpace(language);
		}

		public static string LanguageName(string language)
		{
			if (IsDefault(language)) return "default";
			else return language.PadRight(2).Substring(0, 2);
		}

		private static SortedList<string, string> _default = new SortedList<string, string>();
		private static SortedList<string, string> _translate = new SortedList<string, string>();

		public static void Write()
		{
			SortedList<string, string> file = DefaultFiltered();
			// The longest key sets the column the '=' signs align to. First throws if no default
			// texts have been recorded yet.
			int longest = (file.Keys.Cast<string>().OrderByDescending(i => i.Length).First().Length);

			using (TextWriter writer = new StreamWriter(Path.Combine(App.PathLng, "translate.txt"), false, Encoding.Unicode))
			{
				writer.WriteLine(new string('#', 30));
				writer.WriteLine("# Pelbenor" + App.Version);
				writer.WriteLine("# " + DateTime.Now.ToString("dd.MM.yyyy"));
				writer.WriteLine("# " + file.Count);
				writer.WriteLine(new string('#', 30));

				string section = string.Empty;

				// The keys come in sorted order, so a section (the text before the first '.') is
				// contiguous, and a blank line is written where it changes.
				foreach (KeyValuePair<string, string> item in file)
				{
					string sect = item.Key.Split('.')[0];

					if (section != sect)
					{
						section = sect;
						writer.WriteLine();
					}

					if (_translate.ContainsKey(item.Key))
						writer.WriteLine(item.Key.PadRight(longest) + "=" + _translate[item.Key].Replace("\r\n", "\\n"));
					else
					{
						// Lines with no translation get the default text. Under a non-default
						// locale they are prefixed with '#', so the file loader skips them until
						// someone translates them. The "\r\n" to "\\n" conversion mirrors the
						// loader.
						if (!IsDefault(_locale)) writer.Write("#");
						writer.WriteLine(item.Key.PadRight(longest) + "=" + item.Value.Replace("\r\n", "\\n"));
					}
				}
			}
		}

		public static void ParentAdd(Control parent, IContainer container)
		{
			// Registered parents are translated again on every Locale change, and translated right
			// away on registration.
			_parents.Add(new ParentItem(parent, container));
			ParentTranslate(parent, container);
		}

		public static void ParentDelete(Control parent)
		{
			// Find returns null for a control that was never registered, so the Remove call does
			// nothing.
			_parents.Remove(_parents.Find(i => i.Control == parent));
		}

		public static void ParentsClear()
		{
			_parents.Clear();
		}

		private class ParentItem
		{
			public Control Control;
			public IContainer Container;

			public ParentItem(Control control, IContainer contrainer)
			{
				Control = control;
				Container = contrainer;
			}
		}

		private static void LngSwitchRecurse(MemberInfo info)
		{
			// For a nested type, info.ToString() gives its full name, with '+' before each nested
			// level, which Type.GetType resolves.
			foreach (MemberInfo member in Type.GetType(info.ToString()).GetMembers())
			{
				if (member.MemberType == MemberTypes.NestedType) LngSwitchRecurse(member);

				if (member.MemberType == MemberTypes.Field)
				{
					// Turning each '+' into '.' builds keys such as
					// "...Msg.Status.Error.ZeroCross".
					string key = member.ReflectedType.FullName.Replace('+', '.') + "." + member.Name;
					// With a null target, GetField reads the static field. The cast throws if any
					// public field is not a string.
					string value = (string)Type.GetType(info.ToString()).InvokeMember(member.Name, BindingFlags.GetField, null, null, null);

					DefaultAdd(key, value);
					if (_translate.ContainsKey(key))
						Type.GetType(info.ToString()).InvokeMember(member.Name, BindingFlags.SetField, null, null, new object[] { _translate[key] });
				}
			}
		}

		private static void ParentTranslate(Control parent, IContainer container)
		{
			ControlTranslateRecurse(parent);

			if (container != null)
				foreach (Component component in container.Components)
				{
					if (component is ToolTip)
					{
						// The tooltip's Tag becomes part of every tooltip key, so an untagged
						// ToolTip throws ArgumentException.
						if ((component as ToolTip).Tag == null)
							throw new ArgumentException(string.Format("ToolTip.Tag should contain a proper tooltip name for {0}: {1}", parent.Name, component));

						TooltipTranslateRecurse(component as ToolTip, parent, parent.Name);
					}
					if (component is ContextMenuStrip)
					{
						ContextMenuStrip menu = component as ContextMenuStrip;
						for (int i = 0; i < menu.Items.Count; i++)
							if (menu.Items[i].GetType() == typeof(ToolStripMenuItem))
							{
								string key;
								string value;

								key = parent.Name + "." + menu.Name + "." + menu.Items[i].Name;
								value = (menu.Items[i] as ToolStripMenuItem).Text;
								DefaultAdd(key, value);
								if (_translate.ContainsKey(key))
									(menu.Items[i] as ToolStripMenuItem).Text = _translate[key];

								key = key + ".Tooltip";
								value = (menu.Items[i] as ToolStripMenuItem).ToolTipText;
								DefaultAdd(key, value);
								if (_translate.ContainsKey(key))
									(menu.Items[i] as ToolStripMenuItem).ToolTipText = _translate[key];

							}
					}
				}
		}

		private static void TooltipTranslateRecurse(ToolTip tooltip, Control control, string parent)
		{
			// Every control in the tree gets a key, including those with no tooltip. Their empty
			// text is dropped by DefaultFiltered.
			foreach (Control child in control.Controls)
				TooltipTranslateRecurse(tooltip, child, parent);

			string key = parent + "." + control.Name + "." + tooltip.Tag.ToString();
			string value = tooltip.GetToolTip(control);

			DefaultAdd(key, value);
			if (_translate.ContainsKey(key))
				tooltip.SetToolTip(control, _translate[key]);
		}

		private static void ControlTranslateRecurse(Control control)
		{
			// Children are handled first. A PropertyGrid's inner controls are never visited.
			foreach (Control child in control.Controls)
			{
				if (child is PropertyGrid)
				{
					// do not switch properties
				}
				else
				{
					ControlTranslateRecurse(child);
				}
			}

			Control parent = control;
			// Walks up to the owning UserControl or top-level control, stopping below a
			// ToolStripDropDown. A button "btnOk" on form "FormMain" gets key "FormMain.btnOk",
			// and the owner itself gets just its own name.
			while (parent.Parent != null && !(parent.Parent is ToolStripDropDown) && !(parent is UserControl))
			{
				parent = parent.Parent;
			}

			string key = (parent == control) ? parent.Name : parent.Name + "." + control.Name;
			string value = control.Text;

			// do not localize controls with editable texts
			if (control is ComboBox
				|| control is TextBox
				|| control is RichTextBox
				|| control is StatusStrip
				|| control is NumericUpDown
				|| control is DateTimePicker
				|| control is PropertyGrid
				|| control is Panel
			)
				value = null;

			if (control is ListView)
			{
				foreach (ColumnHeader header in (control as ListView).Columns)
				{
					if (header.Tag == null)
						throw new ArgumentException(string.Format("Header.Tag should contain a proper header name for {0}[{1}]! Specify '#' (or not-string type) as a tag to disable header localization.", key, header.Index));

					// A Tag that is not a string, or is "#", skips the header. Otherwise the key
					// becomes, for example, "FormMain.list1.HeaderName".
					if (header.Tag is string && header.Tag.ToString() != "#")	// use '#' to disable header localization
					{
						string header_key = key + ".Header" + header.Tag.ToString();
						DefaultAdd(header_key, header.Text); if (_translate.ContainsKey(header_key)) header.Text = _translate[header_key];
					}
				}

				foreach (ListViewGroup group in (control as ListView).Groups)
				{
					string group_key = key + "." + group.Name;
					DefaultAdd(group_key, group.Header); if (_translate.ContainsKey(group_key)) group.Header = _translate[group_key];
				}

				// do not localize itself - headers(!)
				value = null;
			}

			if (control is DataGridView)
			{
				foreach (DataGridViewColumn column in (control as DataGridView).Columns)
				{
					string column_key = key + "." + column.Name;
					DefaultAdd(column_key, column.HeaderText); if (_translate.ContainsKey(column_key)) column.HeaderText = _translate[column_key];
				}

				// do not localize itself - headers(!)
				value = null;
			}

			if (control is TabControl)
			{
				foreach (TabPage page in (control as TabControl).TabPages)
				{
					string page_key = key + "." + page.Name;
					// A TabControl's own text gets no key; only its pages do, under the
					// TabControl's key.
					DefaultAdd(page_key, page.Text); if (_translate.ContainsKey(page_key)) page.Text = _translate[page_key];
				}
			}
			else
			{
				if (control is ITooltip)
				{
					ITooltip itooltip = control as ITooltip;

					string key_tooltip = key + ".Tooltip";
					DefaultAdd(key_tooltip, itooltip.Tooltip); if (_translate.ContainsKey(key_tooltip)) itooltip.Tooltip = _translate[key_tooltip];
				}

				DefaultAdd(key, value); if (_translate.ContainsKey(key)) control.Text = _translate[key];
			}
		}

		private static void DefaultAdd(string key, string value)
		{
			// Only the first value seen is kept. This keeps the untranslated original once
			// translated text is in place on later passes.
			if (!_default.ContainsKey(key)) _default.Add(key, value);
		}

		private static SortedList<string, string> DefaultFiltered()
		{
			SortedList<string, string> sorted = new SortedList<string, string>();

			foreach (KeyValuePair<string, string> item in _default)
				if (!string.IsNullOrWhiteSpace(item.Value) && !item.Value.StartsWith("#"))
					sorted.Add(item.Key, item.Value);

			return sorted;
		}
	}
}
