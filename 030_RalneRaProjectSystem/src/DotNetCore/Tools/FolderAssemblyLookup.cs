/*
 * Resolves a file name against one fixed folder with Path.Combine and passes the full path to a
 * FullPathAssemblyLookup; a rooted name makes Path.Combine drop the folder.
 */
using System.IO;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.Tools
{
    public class FolderAssemblyLookup : IAssemblyLookup
    {
        private readonly string folder;
        private FullPathAssemblyLookup fullPathAssemblyLookup = new FullPathAssemblyLookup();
        public FolderAssemblyLookup(string folder) => this.folder = folder;

        public Option<Microsoft.CodeAnalysis.PortableExecutableReference> Probe(string assemblyName) =>
            fullPathAssemblyLookup.Probe(Path.Combine(folder, assemblyName));
    }
}
