using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Pelbenor
{
  public class BLOBBinaryBinder : SerializationBinder
  {
    /// <summary>
    /// Renames the "Exe." namespace to "Pelbenor." and always resolves the type in this assembly,
    /// ignoring assemblyName.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
      string name = typeName;
      if (name.Contains("Exe."))
      {
        name = name.Replace("Exe.", "Pelbenor.");
      }
      return Type.GetType(string.Format("{0}, {1}", name, Assembly.GetExecutingAssembly().FullName));
    }
  }
}
