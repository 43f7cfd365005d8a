using Microsoft.CodeAnalysis;
using File = RalneRa.FileSystem.File;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.Tools
{
    public interface IAssemblyLookup
    {
        Option<PortableExecutableReference> Probe(string assemblyName);
    }
}
