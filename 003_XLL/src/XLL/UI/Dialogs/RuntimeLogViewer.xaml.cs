/*
 * Modeless window that sets the given log view model as the DataContext of its inner log viewer
 * control, not of the window itself.
 */
using System.Windows;
using RalneRa.Common.UI;
using RalneRa.Logging.UI;

namespace RalneRa.XLL.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for RuntimeLogViewer.xaml
    /// </summary>
    internal partial class RuntimeLogViewer : ModelessWindow
    {
        public RuntimeLogViewer(LogViewerVM vm)
        {
            InitializeComponent();
            logViewer.DataContext = vm;
        }
    }
}
