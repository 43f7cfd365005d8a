/*
 * Looks up an assembly by name and yields a metadata reference when one is found.
 */
using Microsoft.CodeAnalysis;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.Tools
{
    public interface IAssemblyLookup
    {
        Option<PortableExecutableReference> Probe(string assemblyName);
    }
}
