/*
 * Wraps another assembly lookup and remembers each reference it returns, keyed by the requested
 * name, so repeated probes for the same name skip the inner lookup.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.Tools
{
    public class CachedAssemblyLookupDecorator : IAssemblyLookup
    {
        private readonly IAssemblyLookup inner;
        /// <summary>
        /// Keys ignore case, so a probe for "foo.DLL" reuses the reference stored for "Foo.dll".
        /// </summary>
        Dictionary<string, PortableExecutableReference> cache = new Dictionary<string, PortableExecutableReference>(
            StringComparer.OrdinalIgnoreCase);
        public CachedAssemblyLookupDecorator(IAssemblyLookup inner) => this.inner = inner;

        public Option<PortableExecutableReference> Probe(string assemblyName)
        {
            if (cache.TryGetValue(assemblyName, out var cached))
                return cached;

            return inner.Probe(assemblyName).Map(r => cache[assemblyName] = r);
        }
    }
}
