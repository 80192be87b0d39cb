using System;
using System.Windows.Forms;

namespace Pelbenor
{
	/// <summary>
	/// Raises Event on user activity in the program: a key pressed, a mouse button or the wheel.
	/// The devices use it to reopen gas after gas saving.
	/// </summary>
	public class Hook : IMessageFilter
	{
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_SYSKEYDOWN = 0x0104;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_RBUTTONDOWN = 0x0204;
		private const int WM_MBUTTONDOWN = 0x0207;
		private const int WM_MOUSEWHEEL = 0x020A;

		private static Hook _instance = null;

		public static event Action Event;

		public static void Install()
		{
			if (_instance != null) return;
			_instance = new Hook();
			Application.AddMessageFilter(_instance);
		}

		public static void Uninstall()
		{
			if (_instance == null) return;
			Application.RemoveMessageFilter(_instance);
			_instance = null;
		}

		public bool PreFilterMessage(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_KEYDOWN:
				case WM_SYSKEYDOWN:
				case WM_LBUTTONDOWN:
				case WM_RBUTTONDOWN:
				case WM_MBUTTONDOWN:
				case WM_MOUSEWHEEL:
					if (Event != null) Event();
					break;
			}

			// The message always goes on to its window.
			return false;
		}
	}
}
