/*
 * Holds a parameter's name, description, type name and optional flag, and it never changes after
 * construction.
 */
namespace RalneRa.ProjectSystem.CodeAnalysis
{
	public class CSParameterInfo : IParameterInfo
	{
		public string Name { get; }
		public string Description { get; }
		public string Type { get; }
		public bool Optional { get; }

		public CSParameterInfo(string name, string description, string returnTypeName, bool optional)
		{
			Name = name;
			Description = description;
			// Type is filled from the constructor argument named returnTypeName.
			Type = returnTypeName;
			Optional = optional;
		}
	}
}
