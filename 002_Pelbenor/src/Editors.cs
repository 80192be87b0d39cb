// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class EditorBalance : System.Drawing.Design.UITypeEditor { }
public partial class EditorGraphPosition : System.Drawing.Design.UITypeEditor { }
public partial class EditorHeaterFractions : System.Drawing.Design.UITypeEditor { }
public partial class EditorHeaterPID : System.Drawing.Design.UITypeEditor { }
public partial class EditorOpenFile : System.Drawing.Design.UITypeEditor { }
public partial class EditorReportFont : System.Drawing.Design.UITypeEditor { }
}
