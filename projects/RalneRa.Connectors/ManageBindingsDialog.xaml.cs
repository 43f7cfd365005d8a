using System.Windows;

namespace RalneRa.Connectors.UI
{
    internal partial class ManageBindingsDialog : Window
    {
        public ManageBindingsDialog(VM.ManageBindingsDialogViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
