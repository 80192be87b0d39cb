using System;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// The pneumatic furnace (sample chamber) of the board: output 0x8000 set keeps it closed,
	/// cleared opens it. After a move the furnace is busy for the time the cylinder needs, 3 s to
	/// open and 1 s to close; Finished is raised on the main window's thread when it is done.
	/// </summary>
	public static partial class Furnace
	{
		const int _openTime = 3000;
		const int _closeTime = 1000;

		static Control _invoke;
		static System.Threading.Timer _timer;
		static object _move;
		static volatile bool _busy;

		public static event Action Finished;

		public static void SetInvoke(Control control)
		{
			_invoke = control;
		}

		/// <summary>
		/// A move is under way.
		/// </summary>
		public static bool IsBusy
		{
			get { return _busy; }
		}

		/// <summary>
		/// Opened, by the output. With moving true a furnace that is still moving counts as open,
		/// so a wait for IsOpened(true) to turn false ends once a close has finished.
		/// </summary>
		public static bool IsOpened(bool moving)
		{
			bool closed = Devices.IsOldCom ? (Com.DigitalOutputs & Com.DigitalOutputPneumatic) != 0 : (PelbenorCom.DigitalOutputs & PelbenorCom.OutPneumatic) != 0;
			return !closed || (moving && _busy);
		}

		/// <summary>
		/// Opens or closes the furnace. fromAutomation marks a request of the automation master
		/// (Autec); the move is the same.
		/// </summary>
		public static void Use(bool open, bool fromAutomation = false)
		{
			_busy = true;
			if (Devices.IsOldCom)
			{
				if (open) Com.SendDigitalOutputs(0, Com.DigitalOutputPneumatic);
				else Com.SendDigitalOutputs(Com.DigitalOutputPneumatic, 0);
			}
			else
			{
				if (open) PelbenorCom.SetOut(0, PelbenorCom.OutPneumatic);
				else PelbenorCom.SetOut(PelbenorCom.OutPneumatic, 0);
			}
			// Only the last move ends the busy time.
			_move = new object();
			if (_timer != null) _timer.Dispose();
			_timer = new System.Threading.Timer(Moved, _move, open ? _openTime : _closeTime, System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// The furnace button: opens a closed furnace and closes an open one.
		/// </summary>
		public static void Toggle()
		{
			Use(!IsOpened(false));
		}

		static void Moved(object move)
		{
			if (move != _move)
				return;
			_busy = false;
			if (_invoke != null && _invoke.IsHandleCreated && Finished != null)
				_invoke.BeginInvoke(Finished);
		}
	}
}
