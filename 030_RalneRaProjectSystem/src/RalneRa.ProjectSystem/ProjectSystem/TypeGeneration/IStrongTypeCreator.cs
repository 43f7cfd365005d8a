/*
 * Generates a data context's strong types to a destination path, or loads them from an assembly.
 */
using RalneRa.Data;
using System.Reflection;

namespace RalneRa.ProjectSystem.TypeGeneration
{
    public interface IStrongTypeCreator
    {
        ContextStrongTypes Load(Assembly assembly, IDataContext context);

        void Generate(IDataContext context, string destinationPath);
    }
}
