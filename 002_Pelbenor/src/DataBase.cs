// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public static class DataBase { public static bool CheckProfile() { return false; } public static void Clear() {} public static void StandardsSelect(Func<string, byte[], bool> f) {} }
}
