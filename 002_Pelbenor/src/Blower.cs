namespace Pelbenor
{
	/// <summary>
	/// The furnace blower of the CS802, driven through the board's blower byte (command 0A): 0
	/// stops it, 255 is full speed. It runs in switch position 2 only and stops during gas saving.
	/// Started from standstill it is blocked while it spins up; analyses and the idle slow-down
	/// wait for it.
	/// </summary>
	public static partial class Blower
	{
		const byte _full = 255;
		const byte _slow = 100;
		/// <summary>
		/// Status updates (half seconds) a start from standstill blocks.
		/// </summary>
		const int _spinUp = 10;

		static byte _speed = _slow;
		static int _block;

		/// <summary>
		/// Runs on every status update of the board.
		/// </summary>
		public static void Do(bool position2, bool gasSaving)
		{
			if (!position2 || gasSaving)
			{
				_block = 0;
				Send(0);
			}
			else
			{
				if (PelbenorCom.Blower == 0)
					_block = _spinUp;
				else if (_block > 0)
					_block--;
				Send(_speed);
			}
		}

		public static bool Block
		{
			get { return _block > 0; }
		}

		/// <summary>
		/// Slow speed for idle times; false runs it at full speed.
		/// </summary>
		public static bool Slow
		{
			get { return _speed == _slow; }
			set { _speed = value ? _slow : _full; Send(_speed); }
		}

		/// <summary>
		/// Full speed, for analyses and while the heater is on.
		/// </summary>
		public static bool Full
		{
			set { if (value) Slow = false; }
		}

		/// <summary>
		/// Stops the blower, when the program closes.
		/// </summary>
		public static bool Zero
		{
			set { if (value) Send(0); }
		}

		/// <summary>
		/// The board gets the speed only when it changes.
		/// </summary>
		static void Send(byte speed)
		{
			if (PelbenorCom.Blower != speed)
				PelbenorCom.Blower = speed;
		}
	}
}
