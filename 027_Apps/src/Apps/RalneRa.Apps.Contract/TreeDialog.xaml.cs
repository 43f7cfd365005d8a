/*
 * Shows a TreeVM as a window bound to it, and closes with the dialog result the view model passes
 * when it raises RequestClose.
 */
using System.Windows;

namespace RalneRa.Apps.Contract
{
    public partial class TreeDialog : Window
    {
        public TreeDialog(TreeVM vm)
        {
            InitializeComponent();
            DataContext = vm;
            vm.RequestClose += Vm_RequestClose;
        }

        private void Vm_RequestClose(object? sender, CloseDialogRequestEventArgs e)
        {
            DialogResult = e.DialogResult;
            Close();
        }
    }
}
