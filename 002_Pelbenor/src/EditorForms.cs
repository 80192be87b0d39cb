// SKELETON: placeholder declarations, to be replaced by the real implementation.
// The members the config editors use of FormHeaterPID and FormBalance, which the windows helper
// writes; drop this file when their real files arrive.
namespace Pelbenor
{
public partial class FormHeaterPID { public FormHeaterPID() {} public FormHeaterPID(HeaterPID[] items) { Items = items; } public HeaterPID[] Items; }
public partial class FormBalance { public FormBalance() {} public FormBalance(Balance settings) { Settings = settings; } public Balance Settings; }
}
