// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class FormPreview { [System.Xml.Serialization.XmlType("FormPreviewState")] public class FormState {} }
public partial class FormPreview : System.Windows.Forms.Form { }
public partial class FormPreview { public static void Assign(System.Drawing.Printing.PrintDocument d, IPrintProperties p) {} public static void Reassign() {} }
}
