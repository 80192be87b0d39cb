// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class ConverterArray : System.ComponentModel.TypeConverter { }
public partial class ConverterBalance : System.ComponentModel.TypeConverter { }
public partial class ConverterBoardVersion : System.ComponentModel.TypeConverter { }
public partial class ConverterBoolOnOff : System.ComponentModel.TypeConverter { }
public partial class ConverterBoolWav : System.ComponentModel.TypeConverter { }
public partial class ConverterDouble : System.ComponentModel.TypeConverter { }
public partial class ConverterEnumAutec : System.ComponentModel.TypeConverter { }
public partial class ConverterEnumH : System.ComponentModel.TypeConverter { }
public partial class ConverterEnumX : System.ComponentModel.TypeConverter { }
public partial class ConverterInt : System.ComponentModel.TypeConverter { }
public partial class ConverterIntTime : System.ComponentModel.TypeConverter { }
public partial class ConverterStringCom : System.ComponentModel.TypeConverter { }
}
