// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class XProgressBar : System.Windows.Forms.Control { }
public partial class XProgressBar : System.ComponentModel.ISupportInitialize { public double Value, Maximum; public string Tooltip; public void BeginInit() {} public void EndInit() {} }
}
