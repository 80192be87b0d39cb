// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class FormLinearityEdit { [System.Xml.Serialization.XmlType("FormLinearityEditState")] public class FormState {} }
public partial class FormLinearityEdit : System.Windows.Forms.Form { }
}
