using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Pelbenor
{
    /// <summary>
    /// Saves child window positions and sizes across ten switchable layouts, and exports or imports
    /// them as XML.
    /// </summary>
    [Serializable]
    public class Layout
    {
        private const int WM_SETREDRAW = 11;

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, Int32 wMsg,
                           bool wParam, Int32 lParam);

        public static void SuspendDrawing(Control parent)
        {
            // WM_SETREDRAW with false stops the control from repainting. Reading Handle creates
            // the window handle if it does not exist yet.
            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        public static void ResumeDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Repainting stays off until redraw is turned back on, so Refresh is needed to show
            // the changes made in between.
            parent.Refresh();
        }

        public class LayoutWindow
        {
            /// <summary>
            /// Name is the key that ties a saved entry to a live form. FindWindow returns the first
            /// match, so names should be unique.
            /// </summary>
            public string Name = null;
            [XmlIgnore]
            public FormChild Instance = null;
            /// <summary>
            /// Holds ten slots, indexed by Current, so Current must stay in the range 0 to 9.
            /// </summary>
            public ChildLayout[] Layouts = null;
        }
        /// <summary>
        /// Qurent layout
        /// </summary>
        private static int _current = 0;
        public static int Current
        {
            get { return _current; }
            set
            {
                _current = value;
                // Setting the value always reapplies the layout, even when it has not changed.
                // Import relies on this.
                Change();
            }
        }

        /// <summary>
        /// Applies the current layout slot to every registered child window, with drawing suspended
        /// so the windows do not flicker.
        /// </summary>
        private static void Change()
        {
            SuspendDrawing(FormMain.Instance);

            foreach (LayoutWindow window in Profile.Instance.LayoutData)
                if ( window.Instance != null )
                {
                    // V must be read before the window is hidden. Hiding it fires VisibleChanged,
                    // which writes false into this same slot.
                    bool visible = window.Layouts[_current].V;
                    window.Instance.Visible = false;
                    // Setting Size and Location fires Resize and Move, which write these same
                    // values back into the current slot.
                    window.Instance.Size = new Size(window.Layouts[_current].W, window.Layouts[_current].H);
                    window.Instance.Location = new Point(window.Layouts[_current].X, window.Layouts[_current].Y);
                    window.Instance.Visible = visible;
                }

            // LayoutChanged is called while drawing is still suspended, so its changes show in the
            // single refresh.
            FormMain.LayoutChanged();
            ResumeDrawing(FormMain.Instance);
        }

        private static LayoutWindow FindWindow(string name)
        {
            foreach (LayoutWindow window in Profile.Instance.LayoutData)
                if (window.Name == name) return window;
            return null;
        }

        /// <summary>
        /// Adds the form's button. It then reuses the saved entry with the form's name, or appends
        /// a new entry with ten default slots.
        /// </summary>
        public static void RegisterWindow(FormChild instance)
        {
            FormMain.AddButton(instance);

            
            int position;
            if (Profile.Instance.LayoutData == null || Profile.Instance.LayoutData.Length == 0)
            {
                Profile.Instance.LayoutData = new LayoutWindow[1];
            }
            else
            {
                LayoutWindow window = FindWindow(instance.Name);
                if (window != null)
                {
                    // A saved entry keeps its stored slots. Only the live form and its event
                    // handlers are attached here.
                    window.Instance = instance;

                    instance.Move += new EventHandler(ChildWindow_Move);
                    instance.Resize += new EventHandler(ChildWindow_Resize);
                    instance.VisibleChanged += new EventHandler(ChildWindow_VisibleChanged);

                    return;
                }

                LayoutWindow[] array = new LayoutWindow[Profile.Instance.LayoutData.Length + 1];
                Profile.Instance.LayoutData.CopyTo(array, 0);
                Profile.Instance.LayoutData = array;
            }

            // In both branches the new entry goes into the last element, which is still empty at
            // this point.
            position = Profile.Instance.LayoutData.Length - 1;

            Profile.Instance.LayoutData[position] = new LayoutWindow();
            Profile.Instance.LayoutData[position].Name = instance.Name;
            Profile.Instance.LayoutData[position].Instance = instance;
            Profile.Instance.LayoutData[position].Layouts = new ChildLayout[10];

            for (int i = 0; i < 10; i++ )
                Profile.Instance.LayoutData[position].Layouts[i] = new ChildLayout();

            // Handlers are attached in both paths, so later moves, resizes and visibility changes
            // are written into the current slot.
            instance.Move += new EventHandler(ChildWindow_Move);
            instance.Resize += new EventHandler(ChildWindow_Resize);
            instance.VisibleChanged += new EventHandler(ChildWindow_VisibleChanged);
        }

        /// <summary>
        /// This handler and the two below look up the entry by the form's Name, so it must not
        /// change after registration.
        /// </summary>
        private static void ChildWindow_Move(object sender, EventArgs e)
        {
            FormChild form = sender as FormChild;
            LayoutWindow lw = FindWindow(form.Name);

            lw.Layouts[_current].X = form.Left;
            lw.Layouts[_current].Y = form.Top;
        }

        private static void ChildWindow_Resize(object sender, EventArgs e)
        {
            FormChild form = sender as FormChild;
            LayoutWindow lw = FindWindow(form.Name);

            lw.Layouts[_current].W = form.Width;
            lw.Layouts[_current].H = form.Height;
        }

        private static void ChildWindow_VisibleChanged(object sender, EventArgs e)
        {
            // Mono hides each child as the main window closes (MdiClient.ChildFormClosed), which
            // Windows does not; those hides are not the user's layout.
            if (FormMain.Instance.IsClosing) return;
            FormChild form = sender as FormChild;
            LayoutWindow lw = FindWindow(form.Name);

            lw.Layouts[_current].V = form.Visible;
        }

        /// <summary>
        /// Writes only windows that have a live form, always with ten slots each, using the file
        /// format defined by LayoutExport.
        /// </summary>
        public static void Export(string name)
        {
            ArrayList list = new ArrayList();

            foreach (LayoutWindow window in Profile.Instance.LayoutData)
                if (window.Instance != null)
                {
                    LayoutExport.Window w = new LayoutExport.Window();
                    w.Name = window.Instance.Name;
                    w.Layouts = new LayoutExport.Window.Layout[10];
                    for (int i = 0; i < 10; i++)
                    {
                        w.Layouts[i] = new LayoutExport.Window.Layout();
                        w.Layouts[i].Left = window.Layouts[i].X;
                        w.Layouts[i].Top = window.Layouts[i].Y;
                        w.Layouts[i].Width = window.Layouts[i].W;
                        w.Layouts[i].Height = window.Layouts[i].H;
                        w.Layouts[i].Visible = window.Layouts[i].V;
                    }

                    list.Add(w);
                }

            LayoutExport export = new LayoutExport();
            export.Windows = ((LayoutExport.Window[])(list.ToArray(typeof(LayoutExport.Window))));

            App.Serialize(name, export);
        }

        /// <summary>
        /// Replaces the whole layout table with the defaults. The entries have no form until
        /// RegisterWindow is called again.
        /// </summary>
        public static void ImportDefault()
        {
            // Calling GetDirectoryName twice gives the parent of the executable's folder, so
            // Library is a sibling of that folder.
            string fileName = Path.GetDirectoryName(Path.GetDirectoryName(Application.ExecutablePath));
            fileName = Path.Combine(fileName, "Library");
            fileName = Path.Combine(fileName, "Default.layout");

            LayoutExport export = (LayoutExport)App.Deserialize(fileName, typeof(LayoutExport));
            if (export != null)
            {
                Profile.Instance.LayoutData = new LayoutWindow[export.Windows.Length];
                for (int i = 0; i < export.Windows.Length; i++)
                {
                    LayoutWindow window = new LayoutWindow();
                    window.Name = export.Windows[i].Name;
                    window.Layouts = new ChildLayout[10];

                    for (int l = 0; l < 10; l++)
                    {
                        ChildLayout layout = new ChildLayout();
                        layout.X = export.Windows[i].Layouts[l].Left;
                        layout.Y = export.Windows[i].Layouts[l].Top;
                        layout.W = export.Windows[i].Layouts[l].Width;
                        layout.H = export.Windows[i].Layouts[l].Height;
                        layout.V = export.Windows[i].Layouts[l].Visible;
                        window.Layouts[l] = layout;
                    }
                    Profile.Instance.LayoutData[i] = window;
                }
            }
        }

        /// <summary>
        /// Overwrites the slots only for windows that are registered and have a live form. Names in
        /// the file that match nothing are ignored.
        /// </summary>
        public static void Import(string name)
        {
            LayoutExport export = (LayoutExport)App.Deserialize(name, typeof(LayoutExport));
            if (export != null)
            {
                foreach (LayoutExport.Window iw in export.Windows)
                    if (iw.Layouts != null)
                    {
                        LayoutWindow window = FindWindow(iw.Name);
                        if (window != null && window.Instance != null)
                        {
                            window.Layouts = new ChildLayout[10];
                            // Reads at most ten slots. If the file has fewer, the remaining slots
                            // stay unset.
                            for (int i = 0; i < window.Layouts.Length && i < iw.Layouts.Length; i++)
                            {
                                window.Layouts[i] = new ChildLayout();
                                window.Layouts[i].X = iw.Layouts[i].Left;
                                window.Layouts[i].Y = iw.Layouts[i].Top;
                                window.Layouts[i].W = iw.Layouts[i].Width;
                                window.Layouts[i].H = iw.Layouts[i].Height;
                                window.Layouts[i].V = iw.Layouts[i].Visible;
                            }
                        }
                    }

                // Assigning Current to itself calls Change, so the imported positions of the
                // active layout take effect right away.
                Pelbenor.Layout.Current = Pelbenor.Layout._current;
            }
        }

        [Serializable]
        public class LayoutExport
        {
            [Serializable]
            public class Window
            {
                [Serializable]
                public class Layout
                {
                    [XmlAttribute]
                    public int Left = 0;
                    [XmlAttribute]
                    public int Top = 0;
                    /// <summary>
                    /// Width and Height default to 1, not 0.
                    /// </summary>
                    [XmlAttribute]
                    public int Width = 1;
                    [XmlAttribute]
                    public int Height = 1;
                    [XmlAttribute]
                    public bool Visible = false;
                }

                [XmlAttribute]
                public string Name = null;
                public Layout[] Layouts = null;
            }
            
            public Window[] Windows = null;
        }
    }
}
