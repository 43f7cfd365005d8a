/*
 * Builds its child contexts from a list of type names. Each name is parsed as a TypeNameString,
 * and its assembly is fetched from the loader. The type with the matching full name is looked up
 * and turned into a context by the injected instantiator. A name that fails at any step is logged
 * and skipped, so initialization continues with fewer children instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NLog;
using RalneRa.Apps.Contract;

namespace RalneRa.Data.Context
{
    public class ProjectDataContext : MergedDataContext
    {
        private readonly Func<Type, IDataContext> instantiator;
        private readonly IEnumerable<string> typeNames;
        private readonly IAssemblyLoader assemblyLoader;

        public ProjectDataContext(IEnumerable<string> typeNames, IAssemblyLoader assemblyLoader, Func<Type, IDataContext> instantiator)
        {
            this.instantiator = instantiator;
            this.typeNames = typeNames;
            this.assemblyLoader = assemblyLoader;
        }

        protected override void RegisterDataContexts(IList<IDataContext> dataContexts)
        {
            foreach (string name in typeNames)
            {
                try
                {
                    // Exceptions from the lookup or from the instantiator are caught below, so one
                    // bad name does not stop the rest.
                    IDataContext dataContext = this.instantiator(GetType(name));
                    dataContexts.Add(dataContext);
                }
                catch (ReflectionTypeLoadException e)
                {
                    // Numbers the loader exceptions from 0, one per line, for example "0. msg"
                    // followed by "1. msg".
                    logger.Error(e, $"Failed to instantiate data context '{name}'. Type load errors: [{String.Join(Environment.NewLine, e.LoaderExceptions.Select((x, i) => $"{i}. {x.Message}"))}]");
                }
                catch (Exception e)
                {
                    // catch-all for any other issues
                    logger.Error(e, $"Failed to instantiate data context '{name}'");
                }
            }
        }

        private Type GetType(string name)
        {
            TypeNameString tn = new TypeNameString(name);
            // Single throws when no type, or more than one type, in the assembly has the requested
            // full name.
            return assemblyLoader.GetAssembly(tn.AssemblyName)
                .DefinedTypes
                .Single(t => t.FullName == tn.TypeName);
        }

        [Obsolete]
        private static ILogger logger = LogManager.GetLogger(nameof(ProjectDataContext));
    }
}
