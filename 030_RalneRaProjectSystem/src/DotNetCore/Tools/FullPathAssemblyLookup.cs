/*
 * Turns a DLL path into a Roslyn metadata reference when the file exists, attaching XML
 * documentation from a sibling file with the same name and an .xml extension if one is present.
 */
using System.IO;
using Microsoft.CodeAnalysis;
using NLog;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.Tools
{
    public class FullPathAssemblyLookup : IAssemblyLookup
    {
        private static ILogger logger = LogManager.GetCurrentClassLogger();

        public Option<PortableExecutableReference> Probe(string dllFilePath)
        {
            if (!File.Exists(dllFilePath))
                return None.Value;
            // Only the last extension is replaced, so lib/Foo.dll becomes lib/Foo.xml.
            var xmlFilePath = Path.ChangeExtension(dllFilePath, "xml");
            if (File.Exists(xmlFilePath))
            {
                logger.Trace($"Found dll and docs at location {dllFilePath}");
                return MetadataReference.CreateFromFile(dllFilePath, default(MetadataReferenceProperties),
                    XmlDocumentationProvider.CreateFromBytes(File.ReadAllBytes(xmlFilePath)));
            }

            logger.Trace($"Found dll (without docs) at location {dllFilePath}");
            return MetadataReference.CreateFromFile(dllFilePath);
        }
    }
}
