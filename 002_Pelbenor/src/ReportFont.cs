// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class ReportFont { }
public partial class ReportFont { public ReportFont() {} public ReportFont(System.Drawing.Font f) { font = f; } public System.Drawing.Font font; }
}
