/*
 * Describes a function's name, description and return type name, and each parameter's name, type,
 * description and whether it is optional.
 */
using System.Collections.Generic;

namespace RalneRa.ProjectSystem
{
	public interface IFunctionInfo
	{
		string Description { get; }

		string Name { get; }
		IReadOnlyCollection<IParameterInfo> Parameters { get; }
		string ReturnTypeName { get; }
	}

	public interface IParameterInfo
	{
		string Name { get; }

		string Description { get; }

		string Type { get; }

		bool Optional { get; }
	}
}
