using System;
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: Pelbenor.AssemblyTestVersion("")]

namespace Pelbenor
{
	/// <summary>
	/// Suffix of a test build, shown after the version number (App.Version).
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class AssemblyTestVersion : Attribute
	{
		private readonly string _suffix;

		public AssemblyTestVersion(string suffix)
		{
			_suffix = suffix;
		}

		public override string ToString()
		{
			return _suffix;
		}
	}
}
