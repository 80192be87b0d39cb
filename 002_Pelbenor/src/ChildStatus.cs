/*
 * Shows a status panel with up to four result values and their unit labels, an info line, a status
 * line and the application name. The constructor registers the single instance that every static
 * method uses, so the panel must exist before any of them is called, and each static method
 * marshals to the UI thread with BeginInvoke when needed. Status messages live in a locked table
 * that maps each message to an error flag. A 500 ms timer cycles the status line through them and
 * blinks the background while any entry is flagged as an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pelbenor
{
  public class ChildStatus : FormChild
  {
    private GroupBox groupBoxResults;
    private GroupBox groupBox1;
    private Label labelResult2;
    private Label labelResult3;
    private Label labelResult4;
    private Label labelStatus;
    private Label labelResult1;
    private Label labelInfo;
    private GroupBox groupBox2;
    private Label labelApplication;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label label4;
    private ToolTip toolTip;
    private Timer timerStatus;
    private static ChildStatus _instance;

    public static bool IsInstance => _instance != null;

    /// <summary>
    /// Unsubscribes from the static ConfigBase.Changed event, which would otherwise keep this form
    /// reachable after disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        ConfigBase.Changed -= ConfigBase_ConfigChanged;
        components?.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildStatus));
      this.groupBoxResults = new System.Windows.Forms.GroupBox();
      this.labelResult4 = new System.Windows.Forms.Label();
      this.labelResult3 = new System.Windows.Forms.Label();
      this.labelResult2 = new System.Windows.Forms.Label();
      this.labelResult1 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.labelInfo = new System.Windows.Forms.Label();
      this.labelStatus = new System.Windows.Forms.Label();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.labelApplication = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.timerStatus = new System.Windows.Forms.Timer(this.components);
      this.groupBoxResults.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();
      //
      // groupBoxResults
      //
      resources.ApplyResources(this.groupBoxResults, "groupBoxResults");
      this.groupBoxResults.Controls.Add(this.labelResult4);
      this.groupBoxResults.Controls.Add(this.labelResult3);
      this.groupBoxResults.Controls.Add(this.labelResult2);
      this.groupBoxResults.Controls.Add(this.labelResult1);
      this.groupBoxResults.Controls.Add(this.label1);
      this.groupBoxResults.Controls.Add(this.label2);
      this.groupBoxResults.Controls.Add(this.label3);
      this.groupBoxResults.Controls.Add(this.label4);
      this.groupBoxResults.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBoxResults.Name = "groupBoxResults";
      this.groupBoxResults.TabStop = false;
      this.groupBoxResults.Resize += new System.EventHandler(this.groupBoxResults_Resize);
      //
      // labelResult4
      //
      this.labelResult4.BackColor = System.Drawing.Color.Black;
      this.labelResult4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      resources.ApplyResources(this.labelResult4, "labelResult4");
      this.labelResult4.ForeColor = System.Drawing.Color.Lavender;
      this.labelResult4.Name = "labelResult4";
      //
      // labelResult3
      //
      this.labelResult3.BackColor = System.Drawing.Color.Black;
      this.labelResult3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      resources.ApplyResources(this.labelResult3, "labelResult3");
      this.labelResult3.ForeColor = System.Drawing.Color.Lavender;
      this.labelResult3.Name = "labelResult3";
      //
      // labelResult2
      //
      this.labelResult2.BackColor = System.Drawing.Color.Black;
      this.labelResult2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      resources.ApplyResources(this.labelResult2, "labelResult2");
      this.labelResult2.ForeColor = System.Drawing.Color.Lavender;
      this.labelResult2.Name = "labelResult2";
      //
      // labelResult1
      //
      this.labelResult1.BackColor = System.Drawing.Color.Black;
      this.labelResult1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      resources.ApplyResources(this.labelResult1, "labelResult1");
      this.labelResult1.ForeColor = System.Drawing.Color.Lavender;
      this.labelResult1.Name = "labelResult1";
      //
      // label1
      //
      resources.ApplyResources(this.label1, "label1");
      this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.label1.Name = "label1";
      //
      // label2
      //
      resources.ApplyResources(this.label2, "label2");
      this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.label2.Name = "label2";
      //
      // label3
      //
      resources.ApplyResources(this.label3, "label3");
      this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.label3.Name = "label3";
      //
      // label4
      //
      resources.ApplyResources(this.label4, "label4");
      this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.label4.Name = "label4";
      //
      // groupBox1
      //
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.labelInfo);
      this.groupBox1.Controls.Add(this.labelStatus);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      //
      // labelInfo
      //
      resources.ApplyResources(this.labelInfo, "labelInfo");
      this.labelInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.labelInfo.Name = "labelInfo";
      //
      // labelStatus
      //
      resources.ApplyResources(this.labelStatus, "labelStatus");
      this.labelStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.labelStatus.Name = "labelStatus";
      this.labelStatus.MouseClick += new System.Windows.Forms.MouseEventHandler(this.labelStatus_MouseClick);
      //
      // groupBox2
      //
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.labelApplication);
      this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      //
      // labelApplication
      //
      resources.ApplyResources(this.labelApplication, "labelApplication");
      this.labelApplication.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.labelApplication.Name = "labelApplication";
      //
      // timerStatus
      //
      this.timerStatus.Enabled = true;
      this.timerStatus.Interval = 500;
      this.timerStatus.Tick += new System.EventHandler(this.timerStatus_Tick);
      //
      // ChildStatus
      //
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.groupBoxResults);
      this.Name = "ChildStatus";
      this.groupBoxResults.ResumeLayout(false);
      this.groupBoxResults.PerformLayout();
      this.groupBox1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private System.ComponentModel.IContainer components = null;

    public ChildStatus()
    {
      InitializeComponent();
      _instance = this;
      ToolbarIcon = Res.GetIcon("Childs.Status.ico");
      Pelbenor.Layout.RegisterWindow(this);
      // Counts distinct configured elements, not channels: a channel string CCS gives 2, and a
      // space in it counts as an element too.
      foreach (char e in Channel.Elements)
      {
        if (Channel.Instance.IsElement(e))
        {
          _results++;
        }
      }
      // Pairs beyond the element count are hidden, so 2 elements shows only the first two pairs.
      label1.Visible = _results > 0;
      labelResult1.Visible = _results > 0;
      label2.Visible = _results > 1;
      labelResult2.Visible = _results > 1;
      label3.Visible = _results > 2;
      labelResult3.Visible = _results > 2;
      label4.Visible = _results > 3;
      labelResult4.Visible = _results > 3;
      NewSize();
      ConfigBase.Changed += ConfigBase_ConfigChanged;
    }

    public static void SetResults(BLOBBase blob, ICustomFormatter format, char e1 = ' ', char e2 = ' ', char e3 = ' ', char e4 = ' ')
    {
      if (_instance.InvokeRequired)
      {
        _instance.BeginInvoke(new MethodInvoker(() => _instance.SetResultsInvoked(blob, format, e1, e2, e3, e4)));
      }
      else
      {
        _instance.SetResultsInvoked(blob, format, e1, e2, e3, e4);
      }
    }

    /// <summary>
    /// Fills labels from the first onward and skips elements that are blank or not configured. So
    /// if e1 is not configured and e2 is, e2 goes to labelResult1, and labels not reached keep
    /// their previous text.
    /// </summary>
    private void SetResultsInvoked(BLOBBase blob, ICustomFormatter format, char e1, char e2, char e3, char e4)
    {
      Label[] labels = { labelResult1, labelResult2, labelResult3, labelResult4 };
      int cnt = 0;
      if (e1 != ' ' && Channel.Instance.IsElement(e1))
      {
        labels[cnt++].Text = format.Format(null, Common.GetResult(e1, blob, false), null);
      }
      if (e2 != ' ' && Channel.Instance.IsElement(e2))
      {
        labels[cnt++].Text = format.Format(null, Common.GetResult(e2, blob, false), null);
      }
      if (e3 != ' ' && Channel.Instance.IsElement(e3))
      {
        labels[cnt++].Text = format.Format(null, Common.GetResult(e3, blob, false), null);
      }
      if (e4 != ' ' && Channel.Instance.IsElement(e4))
      {
        labels[cnt++].Text = format.Format(null, Common.GetResult(e4, blob, false), null);
      }
    }

    public static void ClearResults()
    {
      if (_instance.InvokeRequired)
      {
        _instance.BeginInvoke(new MethodInvoker(() => _instance.ClearResultsInvoked()));
      }
      else
      {
        _instance.ClearResultsInvoked();
      }
    }

    private void ClearResultsInvoked()
    {
      labelResult1.Text = labelResult2.Text = labelResult3.Text = labelResult4.Text = null;
    }

    /// <summary>
    /// Enumeration follows Hashtable order, not insertion order, and that order decides how the
    /// status line cycles.
    /// </summary>
    private static Hashtable _status = new Hashtable();
    private static object _statusLock = new Object();

    public static void AddStatus(string status, bool error = false)
    {
      lock (_statusLock)
      {
        if (!_status.ContainsKey(status))
        {
          _status.Add(status, error);
        }
      }
    }

    public static void DeleteStatus(string status)
    {
      lock (_statusLock)
      {
        if (_status.ContainsKey(status))
        {
          _status.Remove(status);
        }
      }
    }

    /// <summary>
    /// Replaces all messages with at most one. The first redraw empties the label, and the second
    /// shows the new entry without waiting for a timer tick. Off the UI thread both redraws are
    /// queued, so they run after the table holds the new entry.
    /// </summary>
    public static void SetStatus(string status = null, bool error = false)
    {
      lock (_statusLock)
      {
        _status.Clear();
      }
      if (_instance.InvokeRequired)
      {
        _instance.BeginInvoke(new MethodInvoker(() => _instance.RedrawStatus()));
      }
      else
      {
        _instance.RedrawStatus();
      }
      if (status == null)
      {
        return;
      }
      lock (_statusLock)
      {
        _status[status] = error;
      }
      if (_instance.InvokeRequired)
      {
        _instance.BeginInvoke(new MethodInvoker(() => _instance.RedrawStatus()));
      }
      else
      {
        _instance.RedrawStatus();
      }
    }

    public static void SetInfo(string info = null)
    {
      if (_instance.InvokeRequired)
      {
        _instance.BeginInvoke(new MethodInvoker(() => _instance.labelInfo.Text = info));
      }
      else
      {
        _instance.labelInfo.Text = info;
      }
    }

    public static void SetUnits(string unit1, string unit2, string unit3, string unit4)
    {
      if (_instance.InvokeRequired)
      {
        _instance.BeginInvoke(new MethodInvoker(() => _instance.SetUnitsInvoked(unit1, unit2, unit3, unit4)));
      }
      else
      {
        _instance.SetUnitsInvoked(unit1, unit2, unit3, unit4);
      }
    }

    private void SetUnitsInvoked(string unit1, string unit2, string unit3, string unit4)
    {
      label1.Text = unit1;
      label2.Text = unit2;
      label3.Text = unit3;
      label4.Text = unit4;
      labelResult1.Text = labelResult2.Text = labelResult3.Text = labelResult4.Text = null;
      NewSize();
    }

    /// <summary>
    /// Number of distinct configured elements, set once in the constructor, and NewSize divides the
    /// width by it.
    /// </summary>
    private int _results;

    private void groupBoxResults_Resize(object sender, EventArgs e)
    {
      NewSize();
    }

    private void NewSize()
    {
      // Splits the group box width, less 16 pixels, evenly among the visible pairs, and each value
      // label gets what its unit label leaves. Example: width 416 with 4 results gives 100 per
      // pair, so a 30-pixel unit label leaves 70. With no pair, as while the constructor has not
      // counted them yet, nothing is laid out.
      if (_results == 0) return;
      int width = (groupBoxResults.ClientSize.Width - 16) / _results;
      labelResult1.Width = width - label1.Width;
      labelResult2.Width = width - label2.Width;
      labelResult3.Width = width - label3.Width;
      labelResult4.Width = width - label4.Width;
      // Each label starts where the previous one ends, chained from label1's position.
      labelResult1.Left = label1.Left + label1.Width;
      label2.Left = labelResult1.Left + labelResult1.Width;
      labelResult2.Left = label2.Left + label2.Width;
      label3.Left = labelResult2.Left + labelResult2.Width;
      labelResult3.Left = label3.Left + label3.Width;
      label4.Left = labelResult3.Left + labelResult3.Width;
      labelResult4.Left = label4.Left + label4.Width;
    }

    private void RedrawStatus()
    {
      lock (_statusLock)
      {
        if (_status.Count == 0)
        {
          labelStatus.Text = null;
          labelStatus.BackColor = SystemColors.Control;
        }
        else
        {
          // While any entry is an error, each call toggles the background between LightCoral and
          // the control color, so the 500 ms timer makes it blink. Otherwise it stays the control
          // color.
          labelStatus.BackColor = _status.ContainsValue(true) ? labelStatus.BackColor == SystemColors.Control ? Color.LightCoral : SystemColors.Control : SystemColors.Control;
          bool last = false;
          bool next = false;
          // Shows the entry after the current text, so keys A, B, C with B shown gives C.
          foreach (string status in _status.Keys)
          {
            if (status == labelStatus.Text)
            {
              next = true;
            }
            else if (next)
            {
              labelStatus.Text = status;
              last = true;
              break;
            }
          }
          // When the current text is the last key or not in the table, wraps to the first key, so
          // C wraps to A.
          if (!last)
          {
            foreach (string status in _status.Keys)
            {
              labelStatus.Text = status;
              break;
            }
          }
        }
      }
    }

    private void ConfigBase_ConfigChanged()
    {
      // Shows the name of the current device configuration whenever the configuration changes.
      _instance.labelApplication.Text = Devices.Current.GetConfig().Name;
    }

    private void hutton_HelpEvent(object sender, string id)
    {
      // Puts the text Lngo.Txt returns for the id both in FormMain.Status and in the sender's
      // tooltip.
      string help = Lngo.Txt(id);
      FormMain.Status = help;
      toolTip.SetToolTip(sender as Control, help);
    }

    private void timerStatus_Tick(object sender, EventArgs e)
    {
      RedrawStatus();
    }

    /// <summary>
    /// Clicking the status line drops every message, and the next timer tick blanks the label.
    /// </summary>
    private void labelStatus_MouseClick(object sender, MouseEventArgs e)
    {
      lock (_statusLock)
      {
        _status.Clear();
      }
    }
  }
}
