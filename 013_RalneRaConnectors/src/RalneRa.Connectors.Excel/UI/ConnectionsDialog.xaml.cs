/*
 * Window for choosing a connection. When the view model raises CloseRequested, the selected
 * connection becomes Result, the dialog result is set to true and the window closes.
 */
using System.Windows;

namespace RalneRa.Connectors.UI
{
    internal partial class ConnectionsDialog : Window
    {
        private RalneRa.Connectors.UI.VM.ConnectDialogVM vm;

        public IConnection Result { get; private set; }

        public ConnectionsDialog(VM.ConnectDialogVM vm)
        {
            InitializeComponent();
            this.vm = vm;
            vm.CloseRequested += (s, e) =>
            {
                Result = vm.SelectedConnection.Connection;
                this.DialogResult = true;
                this.Close();
            };
            this.DataContext = vm;
        }

        private void TextBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click runs OK only when OkCommand can execute.
            if (vm.OkCommand.CanExecute(null)) vm.OkCommand.Execute(null);
        }
    }
}
