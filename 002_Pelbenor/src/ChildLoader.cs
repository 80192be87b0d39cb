// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class ChildLoader { [System.Xml.Serialization.XmlType("ChildLoaderState")] public class FormState {} }
public partial class ChildLoader : FormChild { }
public partial class ChildLoader { public ChildLoader(bool surface) {} public static bool IsFurnaceOff; public static bool Disable { set {} } public static ChildLoader Instance; public void Suspend() {} }
}
