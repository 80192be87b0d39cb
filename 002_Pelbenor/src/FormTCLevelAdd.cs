/*
 * Runs a small modal dialog that collects a level number, a time and two power values, checks them
 * when OK is pressed, and exposes them through read-only properties. The constructor puts the
 * suggested number into its box and takes a window-state object from Profile.Instance, then
 * restores position, size and the hider's reduced flag from it. The Move, Resize and
 * IsReducedChanged handlers write back into that same object while the dialog is open.
 * DialogResult starts as Cancel and becomes OK only after all four fields pass. Enter and Escape
 * are routed to the OK and Cancel handlers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Pelbenor;

namespace Pelbenor
{
    public class FormTCLevelAdd : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.StatusBar statusBar;
        private Hider hider;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private Hutton huttonOk;
        private Hutton huttonCancel;
        private Hutton huttonHelp;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBoxNumber;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxTime;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxPower1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxPower2;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the components container, which owns the tooltip, only when disposing is true.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
		    if( disposing )
		    {
			    if (components != null) 
			    {
				    components.Dispose();
			    }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Layout, texts and tooltips come from the form's resources; the Move, Resize and
        /// IsReducedChanged hookups made here are what keep _state current.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Pelbenor.FormTCLevelAdd));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.hider = new Pelbenor.Hider();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.huttonOk = new Pelbenor.Hutton();
            this.huttonCancel = new Pelbenor.Hutton();
            this.huttonHelp = new Pelbenor.Hutton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBoxNumber = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxTime = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxPower1 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxPower2 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.hider.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            resources.ApplyResources(this.statusBar, "statusBar");
            this.statusBar.Name = "statusBar";
            this.toolTip.SetToolTip(this.statusBar, resources.GetString("statusBar.ToolTip"));
            // 
            // hider
            // 
            resources.ApplyResources(this.hider, "hider");
            this.hider.Controls.Add(this.groupBox1);
            this.hider.IsReduced = false;
            this.hider.Name = "hider";
            this.toolTip.SetToolTip(this.hider, resources.GetString("hider.ToolTip"));
            this.hider.IsReducedChanged += new System.EventHandler(this.hider_IsReducedChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.huttonOk);
            this.groupBox1.Controls.Add(this.huttonCancel);
            this.groupBox1.Controls.Add(this.huttonHelp);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // huttonOk
            // 
            resources.ApplyResources(this.huttonOk, "huttonOk");
            this.huttonOk.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonOk.Name = "huttonOk";
            this.toolTip.SetToolTip(this.huttonOk, resources.GetString("huttonOk.ToolTip"));
            this.huttonOk.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonOk.Click += new System.EventHandler(this.huttonOk_Click);
            // 
            // huttonCancel
            // 
            resources.ApplyResources(this.huttonCancel, "huttonCancel");
            this.huttonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonCancel.Name = "huttonCancel";
            this.toolTip.SetToolTip(this.huttonCancel, resources.GetString("huttonCancel.ToolTip"));
            this.huttonCancel.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonCancel.Click += new System.EventHandler(this.huttonCancel_Click);
            // 
            // huttonHelp
            // 
            resources.ApplyResources(this.huttonHelp, "huttonHelp");
            this.huttonHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.huttonHelp.Name = "huttonHelp";
            this.toolTip.SetToolTip(this.huttonHelp, resources.GetString("huttonHelp.ToolTip"));
            this.huttonHelp.HelpEvent += new Pelbenor.Hutton.HelpDelegate(this.hutton_HelpEvent);
            this.huttonHelp.Click += new System.EventHandler(this.huttonHelp_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Name = "panel1";
            this.toolTip.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.textBoxNumber);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.textBoxTime);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.textBoxPower1);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.textBoxPower2);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.toolTip.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
            // 
            // textBoxNumber
            // 
            resources.ApplyResources(this.textBoxNumber, "textBoxNumber");
            this.textBoxNumber.Name = "textBoxNumber";
            this.toolTip.SetToolTip(this.textBoxNumber, resources.GetString("textBoxNumber.ToolTip"));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // textBoxTime
            // 
            resources.ApplyResources(this.textBoxTime, "textBoxTime");
            this.textBoxTime.Name = "textBoxTime";
            this.toolTip.SetToolTip(this.textBoxTime, resources.GetString("textBoxTime.ToolTip"));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // textBoxPower1
            // 
            resources.ApplyResources(this.textBoxPower1, "textBoxPower1");
            this.textBoxPower1.Name = "textBoxPower1";
            this.toolTip.SetToolTip(this.textBoxPower1, resources.GetString("textBoxPower1.ToolTip"));
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.toolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // textBoxPower2
            // 
            resources.ApplyResources(this.textBoxPower2, "textBoxPower2");
            this.textBoxPower2.Name = "textBoxPower2";
            this.toolTip.SetToolTip(this.textBoxPower2, resources.GetString("textBoxPower2.ToolTip"));
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.toolTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // FormTCLevelAdd
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.hider);
            this.Controls.Add(this.statusBar);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormTCLevelAdd";
            this.ShowInTaskbar = false;
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormTCLevelAdd_KeyDown);
            this.Move += new System.EventHandler(this.FormTCLevelAdd_Move);
            this.Resize += new System.EventHandler(this.FormTCLevelAdd_Resize);
            this.hider.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>Возвращает номер ступени, заданный пользователем.
        /// Если пользователь не закончил ввод, то свойство возвращает 0.</summary>
        public int GetNumber
        {
            get
            {
                // Holds whatever huttonOk_Click last parsed, even a value that then failed its
                // range check, so it is known valid only when DialogResult is OK.
                return _number;                
            }
        }

        /// <summary>Возвращает время ступени, заданное пользователем.
        /// Если пользователь не закончил ввод, то свойство возвращает 0.</summary>
        public int GetTime
        {
            get
            {
                return _time;                
            }
        }

        /// <summary>Возвращает мощность обогревателя, заданную пользователем.
        /// Если пользователь не закончил ввод, то свойство возвращает 0.</summary>
        public double GetPower1
        {
            get
            {
                return _power1;                
            }
        }
        /// <summary>Возвращает мощность обогревателя, заданную пользователем.
        /// Если пользователь не закончил ввод, то свойство возвращает 0.</summary>
        public double GetPower2
        {
            get
            {
                return _power2;                
            }
        }

        #region Переменные
        /// <summary>
        /// Refers to the profile's shared state object, so window changes are written straight into
        /// it rather than into a copy.
        /// </summary>
        private FormState _state = null;
        private int _number = 0;
        private int _time = 0;
        private double _power1 = 0;
        private double _power2 = 0;
        /// <summary>
        /// Inclusive upper bound for the level number; the lower bound is fixed at 1.
        /// </summary>
        private int _max = 0;
        #endregion
        #region Конструкторы
        public FormTCLevelAdd(int number, int max)
        {
            InitializeComponent();
            hider.Init();

            // Set first so that closing through the window frame reports Cancel.
            DialogResult = DialogResult.Cancel;
            _max = max;
            textBoxNumber.Text = number.ToString();
            this.Icon = App.Icon;
            _state = Profile.Instance.FormTCLevelAddState;
            this.Location = new Point(_state.Left, _state.Top);
            // Each side is clamped up to MinimumSize; with the default saved Height of 1, the form
            // opens at MinimumSize.Height.
            this.Size = new Size(Math.Max(_state.Width, MinimumSize.Width), Math.Max(_state.Height, MinimumSize.Height));
            this.hider.IsReduced = _state.Reduced;
        }
        #endregion        

        #region Обработка событий
        /// <summary>
        /// The id from the button is translated by Lngo.Txt and shown both in the status bar and as
        /// that button's tooltip.
        /// </summary>
        private void hutton_HelpEvent(object sender, string id)
        {
            string title = Lngo.Txt(id);
            statusBar.Text = title;
            this.toolTip.SetToolTip(sender as Control, title);
        }

        private void FormTCLevelAdd_Move(object sender, System.EventArgs e)
        {
            _state.Left = this.Left;
            _state.Top = this.Top;
        }

        private void FormTCLevelAdd_Resize(object sender, System.EventArgs e)
        {
            _state.Width = this.Width;
            _state.Height = this.Height;
        }

        private void hider_IsReducedChanged(object sender, System.EventArgs e)
        {
            _state.Reduced = hider.IsReduced;
        }

        private void FormTCLevelAdd_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is true, so the form sees these keys before the focused text box; the
            // null arguments are fine because neither handler reads them.
            if (e.KeyCode == Keys.Escape)
                huttonCancel_Click(null, null);
            if (e.KeyCode == Keys.Enter)
                huttonOk_Click(null, null);
        }
        #endregion        

        #region Обработка кнопок
        /// <summary>
        /// Fields are checked in order: number, time, power 1, power 2. The first one that fails
        /// gets focus with its text selected, and the method returns with the dialog still open.
        /// </summary>
        private void huttonOk_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Номер ступени
                _number = Int32.Parse(textBoxNumber.Text, App.NumberFormat);
                // Throwing sends out-of-range values down the same catch path as parse errors such
                // as empty text. With max 5, both "0" and "6" are rejected.
                if (_number > _max || _number < 1)
                    throw new Exception();
            }
            catch
            {
                textBoxNumber.Focus();
                textBoxNumber.SelectAll();
                return;
            }

            try
            {
                // Время ступени
                _time = Int32.Parse(textBoxTime.Text, App.NumberFormat);
                if (_time < 1)
                    throw new Exception();
            }
            catch
            {
                textBoxTime.Focus();
                textBoxTime.SelectAll();
                return;
            }

            try
            {
                // Мощность первого обогревателя
                _power1 = Double.Parse(textBoxPower1.Text.Replace(',', '.'), App.NumberFormat);
                // The range is inclusive: 6 is accepted, 6.01 is rejected.
                if (_power1 < 0 || _power1 > 6)
                    throw new Exception();
            }
            catch
            {
                textBoxPower1.Focus();
                textBoxPower1.SelectAll();
                return;
            }

            try
            {
                // Мощность второго обогревателя
                _power2 = Double.Parse(textBoxPower2.Text.Replace(',', '.'), App.NumberFormat);
                if (_power2 < 0 || _power2 > 6)
                    throw new Exception();
            }
            catch
            {
                textBoxPower2.Focus();
                textBoxPower2.SelectAll();
                return;
            }        
    
            // Reached only when all four values have parsed and passed their range checks.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void huttonCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void huttonHelp_Click(object sender, System.EventArgs e)
        {
            Help.DisplayTopic(this);
        }
        #endregion             
#region SERIALIZE       
        
         /// <summary>
         /// XmlType fixes the XML name of this nested type. Its public fields are what gets
         /// serialized, and the initializers supply the values of a fresh instance.
         /// </summary>
         [System.Xml.Serialization.XmlType("FormTCLevelAddState")]
        public class FormState
        {
            #region Инициализация формы
            public int Left = 100;
            public int Top = 100;
            public int Width = 300;
            public int Height = 1;
            public bool Reduced = false;
            #endregion
        }
#endregion        
    }
}
