// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class ChildLinearity { [System.Xml.Serialization.XmlType("ChildLinearityState")] public class FormState {} }
public partial class ChildLinearity : FormChild { }
}
