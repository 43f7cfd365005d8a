using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.CodeAnalysis;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.Tools
{
    public static class AssemblyHelper
    {
        private static readonly ConcurrentDictionary<string, PortableExecutableReference> references = new ConcurrentDictionary<string, PortableExecutableReference>();

        private static readonly string[] frameworkFolders =
        {
            RuntimeEnvironment.GetRuntimeDirectory(),
            Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "Facades"),
            Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "WPF")
        };

        public static PortableExecutableReference GetReference(string path)
        {
            return references.GetOrAdd(path, p =>
            {
                var docs = Path.ChangeExtension(p, "xml");
                return MetadataReference.CreateFromFile(p, documentation: File.Exists(docs) ? XmlDocumentationProvider.CreateFromFile(docs) : null);
            });
        }

        public static Option<PortableExecutableReference> TryGetReference(string dll)
        {
            foreach (var folder in frameworkFolders)
            {
                var path = Path.Combine(folder, dll);
                if (File.Exists(path))
                    return GetReference(path);
            }
            return None.Value;
        }
    }
}
