// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public class FormatResult : ICustomFormatter { public string Format(string f, object a, IFormatProvider p) { return Format(a); } public static string Format(object a) { return "" + a; } }
}
