// Part of the stand-in for Office's core interop assembly "office" (Office is not available here): the custom XML parts
// a document carries; each part is an XML document whose root element's namespace is the part's namespace.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Core.InMemory
{
    public class InMemoryCustomXMLParts : CustomXMLParts
    {
        private readonly List<InMemoryCustomXMLPart> parts;
        private readonly string namespaceURI;

        public InMemoryCustomXMLParts()
            : this(new List<InMemoryCustomXMLPart>(), null)
        {
        }

        private InMemoryCustomXMLParts(List<InMemoryCustomXMLPart> parts, string namespaceURI)
        {
            this.parts = parts;
            this.namespaceURI = namespaceURI;
        }

        private IEnumerable<InMemoryCustomXMLPart> Selected => parts.Where(p => namespaceURI == null || p.NamespaceURI == namespaceURI);

        public int Count => Selected.Count();

        public CustomXMLPart this[object Index] => Index is string id
            ? Selected.FirstOrDefault(p => p.Id == id) ?? throw new ArgumentException(id)
            : Selected.ElementAt((int)Index - 1);

        public CustomXMLPart Add(string XML = "", object SchemaCollection = null)
        {
            var part = new InMemoryCustomXMLPart(parts, XML);
            parts.Add(part);
            return part;
        }

        public CustomXMLParts SelectByNamespace(string NamespaceURI)
        {
            return new InMemoryCustomXMLParts(parts, NamespaceURI ?? "");
        }

        public IEnumerator GetEnumerator()
        {
            return Selected.ToList().GetEnumerator();
        }
    }

    public class InMemoryCustomXMLPart : CustomXMLPart
    {
        private readonly List<InMemoryCustomXMLPart> parts;

        internal InMemoryCustomXMLPart(List<InMemoryCustomXMLPart> parts, string xml)
        {
            this.parts = parts;
            XML = string.IsNullOrEmpty(xml) ? "" : XDocument.Parse(xml).ToString(SaveOptions.DisableFormatting);
            NamespaceURI = string.IsNullOrEmpty(xml) ? "" : XDocument.Parse(xml).Root.Name.NamespaceName;
            Id = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        }

        public string Id { get; }
        public string NamespaceURI { get; }
        public string XML { get; }
        public bool BuiltIn => false;

        public void Delete()
        {
            parts.Remove(this);
        }
    }
}
