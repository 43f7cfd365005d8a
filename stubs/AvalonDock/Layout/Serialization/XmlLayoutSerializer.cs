// Stand-in for AvalonDock (not served here): saves a DockingManager's layout as XML (an element per layout class, named
// as the class, with Orientation, DockWidth, DockHeight, ContentId, Title and IsVisible="false" as attributes) and
// loads one back. Loaded contents get the content that had their ContentId in the layout before; documents the file
// does not name move to its first document pane.
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace AvalonDock.Layout.Serialization
{
    public class XmlLayoutSerializer
    {
        private readonly DockingManager manager;

        public XmlLayoutSerializer(DockingManager manager)
        {
            this.manager = manager;
        }

        public void Serialize(string filepath) => new XDocument(Write(manager.Layout)).Save(filepath);

        public void Deserialize(string filepath)
        {
            using (var stream = File.OpenRead(filepath))
                Deserialize(stream);
        }

        public void Deserialize(Stream stream)
        {
            var root = (LayoutRoot)Read(XDocument.Load(stream).Root);
            var previous = manager.Layout?.Descendents().OfType<LayoutContent>().ToList() ?? new System.Collections.Generic.List<LayoutContent>();
            foreach (var content in root.Descendents().OfType<LayoutContent>().ToList())
            {
                content.Content = previous.FirstOrDefault(p => p.ContentId != null && p.ContentId == content.ContentId)?.Content;
                if (content.Content == null && content is LayoutDocument document)
                    ((LayoutDocumentPane)document.Parent).Children.Remove(document);
            }
            var documentPane = root.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();
            foreach (var document in previous.OfType<LayoutDocument>().Where(d => d.ContentId == null || !root.Descendents().OfType<LayoutDocument>().Any(n => n.ContentId == d.ContentId)).ToList())
            {
                ((LayoutDocumentPane)document.Parent)?.Children.Remove(document);
                documentPane?.Children.Add(document);
            }
            manager.Layout = root;
        }

        private static XElement Write(ILayoutElement element)
        {
            var xml = new XElement(element.GetType().Name);
            switch (element)
            {
                case LayoutPanel panel:
                    xml.SetAttributeValue(nameof(LayoutPanel.Orientation), panel.Orientation);
                    break;
                case LayoutAnchorablePane pane:
                    xml.SetAttributeValue(nameof(LayoutAnchorablePane.DockWidth), new GridLengthConverter().ConvertToInvariantString(pane.DockWidth));
                    xml.SetAttributeValue(nameof(LayoutAnchorablePane.DockHeight), new GridLengthConverter().ConvertToInvariantString(pane.DockHeight));
                    break;
                case LayoutContent content:
                    xml.SetAttributeValue(nameof(LayoutContent.ContentId), content.ContentId);
                    xml.SetAttributeValue(nameof(LayoutContent.Title), content.Title);
                    if (content is LayoutAnchorable anchorable && !anchorable.IsVisible)
                        xml.SetAttributeValue(nameof(LayoutAnchorable.IsVisible), false);
                    break;
            }
            if (element is ILayoutContainer container)
                xml.Add(container.Children.Select(Write));
            return xml;
        }

        private static LayoutElement Read(XElement xml)
        {
            string Attribute(string name) => (string)xml.Attribute(name);
            GridLength Length(string name) => Attribute(name) == null ? new GridLength(1, GridUnitType.Star) : (GridLength)new GridLengthConverter().ConvertFromInvariantString(Attribute(name));
            LayoutElement element;
            switch (xml.Name.LocalName)
            {
                case nameof(LayoutRoot):
                    return new LayoutRoot { RootPanel = (LayoutPanel)Read(xml.Elements().Single()) };
                case nameof(LayoutPanel):
                    element = new LayoutPanel { Orientation = Attribute(nameof(LayoutPanel.Orientation)) == nameof(Orientation.Vertical) ? Orientation.Vertical : Orientation.Horizontal };
                    break;
                case nameof(LayoutAnchorablePane):
                    element = new LayoutAnchorablePane { DockWidth = Length(nameof(LayoutAnchorablePane.DockWidth)), DockHeight = Length(nameof(LayoutAnchorablePane.DockHeight)) };
                    break;
                case nameof(LayoutDocumentPaneGroup):
                    element = new LayoutDocumentPaneGroup();
                    break;
                case nameof(LayoutDocumentPane):
                    element = new LayoutDocumentPane();
                    break;
                case nameof(LayoutAnchorable):
                    element = new LayoutAnchorable { IsVisible = !"false".Equals(Attribute(nameof(LayoutAnchorable.IsVisible)), System.StringComparison.OrdinalIgnoreCase) };
                    break;
                case nameof(LayoutDocument):
                    element = new LayoutDocument();
                    break;
                default:
                    throw new InvalidDataException($"Unknown layout element {xml.Name.LocalName}");
            }
            if (element is LayoutContent content)
            {
                content.ContentId = Attribute(nameof(LayoutContent.ContentId));
                content.Title = Attribute(nameof(LayoutContent.Title));
            }
            foreach (var child in xml.Elements())
                ((ILayoutGroup)element).Add(Read(child));
            return element;
        }
    }
}
