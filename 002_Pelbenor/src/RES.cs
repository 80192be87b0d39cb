/*
 * Gives named access to images, icons, bitmaps and cursors embedded in the assembly. Nested
 * classes hold resource names relative to "Pelbenor.Res."; GetStream adds that prefix and opens
 * the manifest stream, and each typed getter wraps that stream in a drawing or cursor object.
 * GetFlag tries a fallback image when its first name is not found.
 */
namespace Pelbenor
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
	using System.Drawing;

    /// <summary>
    /// Provides access to the resource files residing in the assembly.
    /// </summary>
    public class Res
    {
		/// <summary>
		/// Each constant is a manifest name relative to "Pelbenor.Res.". For example, Analysis resolves
		/// to "Pelbenor.Res.Childs.Analysis.ico". Manifest names are case-sensitive, so these must match
		/// the embedded paths exactly.
		/// </summary>
		public class Childs
		{
			public const string Analysis = "Childs.Analysis.ico";
			public const string BaseLine = "Childs.BaseLine.ico";
			public const string Calibrate = "Childs.Calibrate.ico";
			public const string ComTest = "Childs.ComTest.ico";
			public const string Config = "Childs.Config.ico";
			public const string DataBase = "Childs.DataBase.ico";
			public const string Graph = "Childs.Graph.ico";
			public const string Heater = "Childs.Heater.ico";
			public const string Linearity = "Childs.Linearity.ico";
			public const string Loader = "Childs.Loader.ico";
			public const string MPCalibration = "Childs.MPCalibration.ico";
			public const string Power = "Childs.Power.ico";
			public const string Report = "Childs.Report.ico";
			public const string State = "Childs.State.ico";
			public const string Status = "Childs.Status.ico";
		}

		/// <summary>
		/// Loaded through GetCursor, which builds a Cursor from the embedded stream.
		/// </summary>
		public class Cursors
		{
			public const string Dot = "Cursors.dot.cur";
		}

		/// <summary>
		/// Button icons, loaded through GetIcon or GetBitmap.
		/// </summary>
		public class Buttons
		{
			public const string Abort = "Buttons.Abort.ico";
			public const string Analysis = "Buttons.Analysis.ico";
			public const string Balance = "Buttons.Balance.ico";
			public const string Cancel = "Buttons.Cancel.ico";
			public const string CircleEmpty = "Buttons.CircleEmpty.ico";
			public const string CircleGreen = "Buttons.CircleGreen.ico";
			public const string Cylinder = "Buttons.Cylinder.ico";
			public const string Document = "Buttons.Document.ico";
			public const string Dots = "Buttons.Dots.ico";
			public const string Export = "Buttons.Export.ico";
			public const string Import = "Buttons.Import.ico";
			public const string Minus = "Buttons.Minus.ico";
			public const string Ok = "Buttons.Ok.ico";
			public const string Play = "Buttons.Play.ico";
			public const string Plus = "Buttons.Plus.ico";
			public const string Rectangle = "Buttons.Rectangle.ico";
			public const string Report = "Buttons.Report.ico";
			public const string RightDown = "Buttons.RightDown.ico";
			public const string RightUp = "Buttons.RightUp.ico";
			public const string Save = "Buttons.Save.ico";
			public const string Standard = "Buttons.Standard.ico";
			public const string Stop = "Buttons.Stop.ico";
			public const string Tare = "Buttons.Tare.ico";
			public const string ThumbDown = "Buttons.ThumbDown.ico";
			public const string ThumbUp = "Buttons.ThumbUp.ico";
			public const string Tube = "Buttons.Tube.ico";
			public const string Updown = "Buttons.Updown.ico";
		}

		public class Icons
		{
			public const string App = "Icons.App.ico";
			public const string App2 = "Icons.App2.ico";
		}

		/// <summary>
		/// The extensions differ (png, gif, jpg), but each loads through GetImage or GetBitmap the
		/// same way.
		/// </summary>
		public class Images
		{
			public const string Background = "Images.Background.png";
			public const string Danger = "Images.Danger.png";
			public const string Dots = "Images.Dots.gif";
			public const string Elements = "Images.Elements.gif";
			public const string Syrerio = "Images.Syrerio.jpg";
			public const string Last = "Images.Last.png";
			public const string Lock = "Images.Lock.png";
			public const string TBHelp = "Images.TBHelp.png";
			public const string TBLayout = "Images.TBLayout.png";
			public const string TestError = "Images.TestError.png";
			public const string TestOk = "Images.TestOk.png";
			public const string Warning = "Images.Warning.png";
		}

        public static Stream GetStream(string id)
        {
            try
            {
                // GetManifestResourceStream returns null, rather than throwing, when no resource
                // has that exact name, so an unknown id yields null here.
                return Assembly.GetExecutingAssembly().GetManifestResourceStream("Pelbenor.Res." + id);
            }
            catch (Exception e)
            {
                // Other failures are logged with the requested id and also yield null.
                App.DumpError(e, string.Format("Res.GetStream: {0}", id));
            }

            return null;
        }

        public static Image GetImage(string id)
        {
            // The stream is handed over as it is; Image.FromStream keeps reading from it for the
            // image's lifetime, so it is not closed here.
            return Image.FromStream(GetStream(id));
        }

        public static Icon GetIcon(string id)
        {
            return new Icon(GetStream(id));
        }

        public static Bitmap GetBitmap(string id)
        {
            return new Bitmap(GetStream(id));
        }

        public static Cursor GetCursor(string id)
        {
            return new Cursor(GetStream(id));
        }

        public static Bitmap GetDeviceImage(string device)
        {
            // The device name is lowercased: for example "CS800" becomes "Devices.cs800.png".
            return GetBitmap("Devices." + device.ToLower() + ".png");
        }

        public static Bitmap GetFlag(string locale)
        {
            // An empty locale maps to "Flags.default.png"; "de" maps to "Flags.de.png".
            Stream stream = GetStream("Flags." + (locale == "" ? "default" : locale) + ".png");

            if (stream == null)
                stream = GetStream("Flags.unknown.png");

            return new Bitmap(stream);
        }
    }
}
