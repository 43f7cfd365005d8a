// Stand-in for AvalonDock (not served here): the control that shows a document's content inside its tab.
using System.Windows.Controls;
using AvalonDock.Layout;

namespace AvalonDock.Controls
{
    public class LayoutDocumentControl : ContentControl
    {
        public LayoutContent Model { get; internal set; }
    }
}
