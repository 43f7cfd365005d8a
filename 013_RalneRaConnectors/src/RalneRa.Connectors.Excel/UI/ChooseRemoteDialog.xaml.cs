/*
 * Window for picking a remote. The view model signals a choice through RemoteSelected, and the
 * dialog then stores the chosen remote, reports success and closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalneRa.Connectors.UI
{
    /// <summary>
    /// Interaction logic for ChooseRemoteDialog.xaml
    /// </summary>
    internal partial class ChooseRemoteDialog : Window
    {
        private VM.ChooseRemoteVM vm;

        public Remote Remote
        {
            get;
            set;
        }

        public ChooseRemoteDialog(VM.ChooseRemoteVM vm)
        {
            InitializeComponent();
            this.vm = vm;
            DataContext = vm;
            vm.RemoteSelected += Vm_RemoteSelected;
        }

        private void Vm_RemoteSelected(object sender, EventArgs e)
        {
            // SelectedRemote is read when the event fires, so the view model must already hold a
            // selection when it raises RemoteSelected.
            this.Remote = vm.SelectedRemote.Remote;
            this.DialogResult = true;
            this.Close();
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the list acts like OK, but only when OkCommand allows it.
            if (vm.OkCommand.CanExecute(null)) vm.OkCommand.Execute(null);
        }
    }
}
