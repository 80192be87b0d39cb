// SKELETON: placeholder declarations, to be replaced by the real implementation.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelbenor
{
public partial class FormMPCalibrationAdd { [System.Xml.Serialization.XmlType("FormMPCalibrationAddState")] public class FormState {} }
public partial class FormMPCalibrationAdd : System.Windows.Forms.Form { }
public partial class FormMPCalibrationAdd { public double GetResult { get { return 0; } } public double GetStandart { get { return 0; } } }
}
