/*
 * Collects, once and on the first call to Get, every type in the given assembly that implements
 * IConnectionSettings or IQueryInfo, plus string[], so the JSON binder can resolve short type
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalneRa.Connectors
{
    public class KnownTypesList
    {
        private readonly Lazy<List<Type>> knownTypeList;

        public KnownTypesList(Assembly assembly)
        {
            knownTypeList = new Lazy<List<Type>>(() => assembly.DefinedTypes
                .Cast<Type>()
                .Where(t => typeof(IConnectionSettings).IsAssignableFrom(t) || typeof(IQueryInfo).IsAssignableFrom(t))
                .Append(typeof(string[]))
                .ToList());
        }

        public IEnumerable<Type> Get() => knownTypeList.Value;
    }
}
