using Microsoft.Win32;

namespace Pelbenor
{
	/// <summary>
	/// The Windows serial mouse driver (sermouse), which can take a COM port that the board
	/// uses. Disabling it writes its service start type, which needs administrator rights:
	/// SmartDisable starts the program elevated with /ballpoint, whose App.Run calls Disable.
	/// </summary>
	public static class MicrosoftSerialBallPoint
	{
		private const string _regKey = @"SYSTEM\CurrentControlSet\Services\sermouse";
		private const string _regValueStart = "Start";
		private const int _disabled = 4;

		public static bool IsDetected
		{
			get
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(_regKey))
				{
					if (key == null) return false;
					object start = key.GetValue(_regValueStart);
					return start is int && (int)start != _disabled;
				}
			}
		}

		public static void Disable()
		{
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(_regKey, true))
				{
					if (key != null) key.SetValue(_regValueStart, _disabled, RegistryValueKind.DWord);
				}
			}
			catch (System.Exception e)
			{
				App.DumpError(e, "MicrosoftSerialBallPoint.Disable");
			}
		}

		public static void SmartDisable()
		{
			System.Diagnostics.Process p = App.StartAsAdmin("/ballpoint");
			if (p != null) p.WaitForExit();
		}
	}
}
