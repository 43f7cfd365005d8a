/*
 * Tries a sequence of assembly lookups in order and returns the first result that has a value, so
 * earlier lookups take priority; if none match, or the sequence is empty, it returns None.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.Tools
{
    public class CompositeAssemblyLookup : IAssemblyLookup
    {
        private readonly IEnumerable<IAssemblyLookup> lookups;

        public CompositeAssemblyLookup(IEnumerable<IAssemblyLookup> lookups) => this.lookups = lookups;

        public Option<PortableExecutableReference> Probe(string assemblyName)
        {
            foreach (var lookup in lookups)
            {
                var result = lookup.Probe(assemblyName);
                if (result.HasValue)
                    return result;
            }

            return None.Value;
        }
    }
}
