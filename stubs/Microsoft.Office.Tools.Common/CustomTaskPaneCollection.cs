// Stand-in for VSTO's Microsoft.Office.Tools (not served): the add-in's custom task panes.
using System.Windows.Forms;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPaneCollection
    {
        public CustomTaskPane Add(UserControl control, string title, object window) => new CustomTaskPane(control, title);
    }
}
