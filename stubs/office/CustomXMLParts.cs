// Stand-in for Office's core interop assembly "office" (Microsoft.Office.Core; Office is not available here):
// the custom XML parts a document carries, backed by InMemory/CustomXMLParts.cs.
using System.Collections;

namespace Microsoft.Office.Core
{
    public interface CustomXMLParts : IEnumerable
    {
        int Count { get; }
        CustomXMLPart this[object Index] { get; }
        CustomXMLPart Add(string XML = "", object SchemaCollection = null);
        CustomXMLParts SelectByNamespace(string NamespaceURI);
    }

    public interface CustomXMLPart
    {
        string Id { get; }
        string NamespaceURI { get; }
        string XML { get; }
        bool BuiltIn { get; }
        void Delete();
    }
}
