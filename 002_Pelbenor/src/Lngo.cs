/*
 * Resolves interface text ids through a ResourceManager for the chosen culture, returning the id
 * itself when no text exists, and names cultures for display.
 */
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Pelbenor
{
	/// <summary>
	/// Looks up interface texts in the Pelbenor.Res.Lng resources for the chosen culture.
	/// </summary>
	public class Lngo
	{
		private static ResourceManager _manager;
		private static CultureInfo _culture;

		public static string Culture
		{
			get { return _culture.Name; }
			set
			{
				// Also sets the thread's UI culture; an unknown culture name throws and leaves the
				// old culture.
				_culture = new CultureInfo(value);
				Thread.CurrentThread.CurrentUICulture = _culture;
			}
		}

		static Lngo()
		{
			_culture = null;
			_manager = new ResourceManager("Pelbenor.Res.Lng", typeof(Lngo).Assembly);
			Culture = Thread.CurrentThread.CurrentUICulture.ToString();
		}

		public static string Txt(string id)
		{
			if (id == null) return null;

			string text = _manager.GetString(id, _culture);
			// A missing resource returns the id, so the screen shows the key instead of nothing.
			if (text == null) return id;

			return text;
		}

		public static string CultureName(string culture)
		{
			try
			{
				// An empty name is shown as English; an unknown name gives null.
				if (culture == "") culture = "en";
				CultureInfo ci = new CultureInfo(culture);
				return ci.DisplayName;
			}
			catch { return null; }
		}
	}
}
