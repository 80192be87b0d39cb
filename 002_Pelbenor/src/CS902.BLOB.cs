/*
 * Serializable result record for this device that adds a version string to BLOBBase; Create stamps
 * the string, and the bare constructor leaves it null.
 */
using System;

namespace Pelbenor
{
	public partial class CS902 : DeviceBase
	{
		[Serializable]
		public class BLOB : BLOBBase, Common.IBlobXml
		{
			public string Version
			{
				get { return _version; }
				set { _version = value; }
			}
			private string _version;

			public BLOB()
			{
			}

			public static BLOB Create()
			{
				BLOB blob = new BLOB();
				blob._version = "cs902.1.1";
				return blob;
			}
		}
	}
}
