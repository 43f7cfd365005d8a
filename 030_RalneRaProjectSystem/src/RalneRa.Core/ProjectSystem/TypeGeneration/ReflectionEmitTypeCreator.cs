/*
 * Holds the types for one data context, a globals type and one type per table name, and creates
 * globals instances from them.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using RalneRa.Data;

namespace RalneRa.ProjectSystem.TypeGeneration
{
    [Obsolete("See comment above the ReflectionEmitTypeCreator.Load method")]
    public class ContextStrongTypes
    {
        private readonly Type globalsType;
        private readonly Dictionary<string, Type> tableTypes;

        public Type GetGlobalsType() => globalsType;
        /// <summary>
        /// A table name with no entry throws KeyNotFoundException.
        /// </summary>
        public Type GetTypeFor(string tableName) => tableTypes[tableName];

        public ContextStrongTypes(Type globalsType, Dictionary<string, Type> tableTypes)
        {
            this.globalsType = globalsType;
            this.tableTypes = tableTypes;
        }

        public object Wrap(IDataContext dataContext, Unity.IUnityContainer container)
        {
            // Needs globalsType to have a public constructor taking an IDataContext and a
            // container, in that order.
            return Activator.CreateInstance(globalsType, dataContext, container);
        }
    }
}
