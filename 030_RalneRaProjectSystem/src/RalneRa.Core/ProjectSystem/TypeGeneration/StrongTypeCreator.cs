/*
 * Generates types into the file at destinationPath, then loads that assembly and lets the creator
 * map its types for the context.
 */
using System.Reflection;
using RalneRa.Data;

namespace RalneRa.ProjectSystem.TypeGeneration
{
    public static class IStrongTypeCreatorExtensions
    {
        public static ContextStrongTypes GenerateTypes(this IStrongTypeCreator typeCreator, IDataContext context, string destinationPath)
        {
            typeCreator.Generate(context, destinationPath);

            // Generate must finish first, since LoadFrom reads the file at the same path.
            return typeCreator.Load(Assembly.LoadFrom(destinationPath), context);
        }
    }
}
