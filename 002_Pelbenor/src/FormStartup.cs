/*
 * A startup dialog that checks the serial link to the device on a worker thread and then loads
 * today's data before closing with OK. Control runs from Load to TestStart, then ThreadTest, then
 * LogMessage and StateUpdate: each log line goes back to the UI thread, where its mode can stop
 * the test or start PreloadDataBase, whose thread ends with a CloseWindow message. Offline mode
 * skips the link test. The window refuses to close while _threadTest is alive. The static
 * _instance lets code running on any thread post log lines through LogMessage.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using XmlType = System.Xml.Serialization.XmlTypeAttribute;

namespace Pelbenor
{
  public partial class FormStartup : Form
  {
    [XmlType("FormStartupState")]
    public class FormState
    {
      public int Left = 100;
      public int Top = 100;
      public int Width = 400;
      public int Height = 1;
      public bool Reduced = false;
      /// <summary>
      /// Width of the list's single column, written back when the window closes.
      /// </summary>
      public int Column = 250;

      public FormState()
      {
      }
    }

    FormState _state = null;
    Thread _threadTest = null;
    /// <summary>
    /// The port name is copied on the UI thread before the worker starts, so the worker never reads
    /// the combo box.
    /// </summary>
    string _comPort;

    public FormStartup()
    {
      InitializeComponent();
      hider.Init();
      // LogMessage always writes to the most recently constructed FormStartup.
      _instance = this;

      this.DialogResult = DialogResult.Cancel;
      this.Icon = App.Icon;

      imageList.Images.Add(Res.GetImage("Images.TestOk.png"));
      imageList.Images.Add(Res.GetImage("Images.TestError.png"));

      _state = Profile.Instance.FormStartupState;

      this.Location = new Point(_state.Left, _state.Top);
      this.Size = new Size(Math.Max(_state.Width, MinimumSize.Width), Math.Max(_state.Height, MinimumSize.Height));
      columnHeader.Width = _state.Column;
      hider.IsReduced = _state.Reduced;

      // Ports COM1 to COM20 are listed; a saved port outside this range gives IndexOf -1, which
      // leaves nothing selected.
      for (int i = 1; i <= 20; i++) comboBoxCom.Items.Add("COM" + i);

      comboBoxCom.SelectedIndex = comboBoxCom.Items.IndexOf(Profile.Instance.CommunicationPort);
      if (App.UserLevel > (int)UserType.CommonUser) groupBoxPowerUser.Visible = true;

      // The test starts once the window exists, so that its messages reach it through Invoke.
      // Mono raises Load before it records the window's thread (InvokeRequired is false until
      // then), so the start is posted behind the window's creation.
      Load += (sender, e) => BeginInvoke(new MethodInvoker(TestStart));
    }
    private void FormStartup_Move(object sender, EventArgs e)
    {
      _state.Left = this.Left;
      _state.Top = this.Top;
    }

    private void FormStartup_Resize(object sender, EventArgs e)
    {
      _state.Width = this.Width;
      _state.Height = this.Height;
    }
    
    private void hider_IsReducedChanged(object sender, EventArgs e)
    {
      _state.Reduced = hider.IsReduced;
    }

    private void FormStartup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The close is refused while a test or preload thread runs. The column width is saved even
      // when the close is cancelled.
      if (_threadTest != null && _threadTest.IsAlive) e.Cancel = true;
      _state.Column = columnHeader.Width;
    }

    private void comboBoxCom_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The profile is written only when the selected port actually differs from the stored one.
      if (Profile.Instance.CommunicationPort != comboBoxCom.Text)
        Profile.Instance.CommunicationPort = comboBoxCom.Text;
    }

    private void huttonOffline_Click(object sender, EventArgs e)
    {
      // Offline mode skips the link test entirely; ThreadPreload then runs the device startup test
      // itself.
      App.IsOfflineMode = true;
      PreloadDataBase();
    }

    private void huttonRetry_Click(object sender, EventArgs e)
    {
      TestStart();
    }

    void hutton_HelpEvent(object sender, string id)
    {
      string s = Lngo.Txt(id);

      statusBar.Text = s;
      toolTip.SetToolTip(sender as Control, s);
    }

    private void huttonHelp_Click(object sender, EventArgs e)
    {
      Help.DisplayTopic(this);
    }

    private void huttonBalance_Click(object sender, EventArgs e)
    {
      using (FormBalance ff = new FormBalance())
        ff.ShowDialog();
    }

    //-----------------------------------------------------------------------

    void TestStart()
    {
      // These controls stay disabled while the test runs, and TestStop enables them again.
      huttonOffline.Enabled = false;
      huttonRetry.Enabled = false;
      comboBoxCom.Enabled = false;
      huttonBalance.Enabled = false;

      _comPort = comboBoxCom.Text;
      _threadTest = new Thread(new ThreadStart(ThreadTest));
      _threadTest.Start();
    }

    void TestStop()
    {
      comboBoxCom.Enabled = true;
      huttonOffline.Enabled = true;
      huttonRetry.Enabled = true;
      huttonBalance.Enabled = true;

      // TestStop runs on the UI thread from a message the worker posted, so the worker may still
      // be running. It is aborted and then given up to 5000 ms to end before an error is logged.
      if (_threadTest != null && _threadTest.IsAlive)
      {
        _threadTest.Abort();
        if (!_threadTest.Join(5 * 1000))
          App.DumpError("Can't terminate test thread", "Startup test");
      }
      _threadTest = null;
    }

    void ThreadTest()
    {
      // ComWait is disposed on every early return as well as at the end.
      using (ComWait ss = new ComWait())
      {
        LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Begin"), DateTime.Now), StateUpdateMode.None);

        if (Devices.IsOldCom)
        {
          if (!Com.Open(_comPort))
          {
            LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Open.Error"), _comPort), StateUpdateMode.ErrorIconAndStop);
            return;
          }
          LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Open.Ok"), _comPort), StateUpdateMode.OkIcon);
          if (!ss.Wait())
          {
            LogMessage(Lngo.Txt("FormStartup.Test.Communication.Error"), StateUpdateMode.ErrorIconAndStop);
            return;
          }
          LogMessage(Lngo.Txt("FormStartup.Test.Communication.Ok"), StateUpdateMode.OkIcon);
          // The old protocol accepts only packet version 0x10; any other version is reported in
          // hex.
          if (Com.PacketVersion != 0x10)
          {
            LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Error"), Com.PacketVersion.ToString("X", App.NumberFormat)), StateUpdateMode.ErrorIconAndStop);
            return;
          }
          LogMessage(Lngo.Txt("FormStartup.Test.Com.Version.Ok"), StateUpdateMode.OkIcon);
          Com.SendLink();
          LogMessage(Lngo.Txt("FormStartup.Test.Com.Link"), StateUpdateMode.None);
        }
        else
        {
          if (!PelbenorCom.Connect(_comPort))
          {
            // When the port is refused and the ball point is detected, the dialog disables it and
            // asks for a retry. That last message carries ErrorIconAndStop and ends the test.
            if (PelbenorCom.IsAccessDenied && MicrosoftSerialBallPoint.IsDetected)
            {
              LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Open.Error"), _comPort), StateUpdateMode.ErrorIcon);
              LogMessage(Msg.Startup.BallPointDetected, StateUpdateMode.None);
              MicrosoftSerialBallPoint.SmartDisable();
              LogMessage(Msg.Startup.BallPointRetry, StateUpdateMode.ErrorIconAndStop);
            }
            else
              LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Open.Error"), _comPort), StateUpdateMode.ErrorIconAndStop);

            return;
          }

          LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Open.Ok"), _comPort), StateUpdateMode.OkIcon);
          if (!ss.Wait())
          {
            LogMessage(Lngo.Txt("FormStartup.Test.Communication.Error"), StateUpdateMode.ErrorIconAndStop);
            return;
          }
          LogMessage(Lngo.Txt("FormStartup.Test.Communication.Ok"), StateUpdateMode.OkIcon);

          if (!PelbenorCom.IsVersionSupported)
          {
            LogMessage(string.Format(Lngo.Txt("FormStartup.Test.Com.Version.Error"), PelbenorCom.Version), StateUpdateMode.ErrorIconAndStop);
            return;
          }
          LogMessage(Lngo.Txt("FormStartup.Test.Com.Version.Ok"), StateUpdateMode.OkIcon);

          // The loop polls Counter every 500 ms, and the n == 9 check comes first. So Counter is
          // checked nine times, at n = 0 to 8, across 4.5 s of sleeps before the error is
          // reported.
          for (int n = 0; n < 10; n++)
          {
            if (n == 9)
            {
              LogMessage(Lngo.Txt("FormStartup.Test.Communication.Error"), StateUpdateMode.ErrorIconAndStop);
              return;
            }
            if (PelbenorCom.Counter >= 1)
              break;
            Thread.Sleep(500);
          }
        }

        LogMessage(Lngo.Txt("FormStartup.Test.Device.Start"), StateUpdateMode.None);
        if (!Devices.Current.StartupTest())
        {
          LogMessage(Lngo.Txt("FormStartup.Test.Device.Error"), StateUpdateMode.ErrorIconAndStop);
          return;
        }

        // The old protocol sends GetTp. The new protocol sends SendAdcInternal only when it is not
        // version 2.
        if (Devices.IsOldCom)
          Com.SendGetTp();
        else if (!PelbenorCom.IsVersion2)
          PelbenorCom.SendAdcInternal();

        LogMessage(Lngo.Txt("FormStartup.Test.Passed"), StateUpdateMode.TestPassed);

        // While the worker sleeps here it is still alive, so TestStop can abort and join it; the
        // using block still disposes ComWait.
        Thread.Sleep(1000);
      }
    }

    /// <summary>
    /// None only adds text. OkIcon and ErrorIcon set the row icon. ErrorIconAndStop also closes the
    /// link and stops the test. TestPassed stops the test and starts the preload. CloseWindow
    /// closes the form with OK.
    /// </summary>
    public enum StateUpdateMode { None, OkIcon, ErrorIcon, ErrorIconAndStop, TestPassed, CloseWindow }

    static FormStartup _instance;
    /// <summary>
    /// Callers on the worker thread are queued with BeginInvoke without waiting, so rows appear in
    /// call order. The window handle must already exist, which holds because TestStart first runs
    /// from Load.
    /// </summary>
    public static void LogMessage(string textLog, StateUpdateMode mode = StateUpdateMode.None)
    {
      if (_instance.InvokeRequired)
        _instance.BeginInvoke(new MethodInvoker(() => _instance.StateUpdate(textLog, mode)));
      else
        _instance.StateUpdate(textLog, mode);
    }

    void StateUpdate(string textLog, StateUpdateMode mode)
    {
      // Each message becomes a new row that is selected and scrolled into view, so the latest step
      // is always highlighted.
      ListViewItem lvi = listView.Items.Add(textLog);
      lvi.Selected = true;
      lvi.EnsureVisible();

      switch (mode)
      {
        case StateUpdateMode.OkIcon:
          lvi.ImageIndex = 0;
          break;
        // The link is closed for whichever protocol is active. Icon index 1 is TestError.png, the
        // second image added in the constructor.
        case StateUpdateMode.ErrorIconAndStop:
          if (Devices.IsOldCom)
            Com.Close();
          else
            PelbenorCom.Disconnect();
          lvi.ImageIndex = 1;
          TestStop();
          break;
        case StateUpdateMode.TestPassed:
          lvi.ImageIndex = 0;
          TestStop();
          // PreloadDataBase stores its thread in _threadTest, so closing stays blocked until the
          // preload finishes.
          PreloadDataBase();
          break;
        case StateUpdateMode.ErrorIcon:
          lvi.ImageIndex = 1;
          break;
        case StateUpdateMode.CloseWindow:
          // The preload thread is still alive when it posts this message. Clearing _threadTest
          // keeps FormStartup_Closing from cancelling the Close below.
          _threadTest = null;
          this.DialogResult = DialogResult.OK;
          Close();
          break;
      }
    }

    void PreloadDataBase()
    {
      comboBoxCom.Enabled = false;
      huttonOffline.Enabled = false;
      huttonRetry.Enabled = false;
      _threadTest = new Thread(new ThreadStart(ThreadPreload));
      _threadTest.Start();
    }

    void ThreadPreload()
    {
      if (App.IsOfflineMode)
      {
        LogMessage(Lngo.Txt("FormStartup.Test.Device.Start"), StateUpdateMode.None);
        if (!Devices.Current.StartupTest())
        {
          LogMessage(Lngo.Txt("FormStartup.Test.Device.Error"), StateUpdateMode.ErrorIconAndStop);
          return;
        }
      }

      // When CheckProfile returns true, a notice with the error icon is shown and loading pauses
      // for 1 s.
      if (DataBase.CheckProfile())
      {
        LogMessage(Msg.Form.Startup.CreateDatabase, StateUpdateMode.ErrorIcon);
        Thread.Sleep(1000);
      }
      LogMessage(Msg.Startup.DataBaseLoad, StateUpdateMode.None);
      Devices.Current.DataInit();
      // The range covers the current day: for example, from 00:00:00.000 today to 23:59:59.999,
      // one millisecond before tomorrow's midnight.
      Devices.Current.Select(DateTime.Now.Date, DateTime.Now.AddDays(1).Date.AddMilliseconds(-1), null);
      LogMessage(Msg.Startup.Ok, StateUpdateMode.OkIcon);
      LogMessage(Msg.Startup.LimsClear, StateUpdateMode.None);
      Lims.DoCleanup();
      // This is posted last, so it runs after every earlier message has been added to the list.
      LogMessage(null, StateUpdateMode.CloseWindow);
    }
  }
}
