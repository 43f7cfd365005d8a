/*
 * Holds a function's name, description, parameters and return type name, and the parameters are
 * fixed when the object is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RalneRa.ProjectSystem.CodeAnalysis
{
	class CSFunctionInfo : IFunctionInfo
	{
		public CSFunctionInfo(string name, string description, IEnumerable<IParameterInfo> parameters, string returnTypeName)
		{
			Name = name;
			Description = description;
			// The parameters are copied into a new list here, so later changes to the caller's
			// sequence never show through; a null sequence makes ToList throw.
			Parameters = new ReadOnlyCollection<IParameterInfo>(parameters.ToList());
			ReturnTypeName = returnTypeName;
		}

		public string Description { get; }
		public string Name { get; }
		public IReadOnlyCollection<IParameterInfo> Parameters { get; }
		public string ReturnTypeName { get; }
	}
}
