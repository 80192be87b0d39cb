namespace Pelbenor
{
	/// <summary>
	/// Base of the settings that are edited in a property grid but belong to no device model: the
	/// profile and the print properties of the graph, report and fractions windows. It must stay
	/// XML-serializable with a public parameterless constructor, and declares no OnChanged: each
	/// derived class has its own.
	/// </summary>
	public class ConfigRoot
	{
	}
}
