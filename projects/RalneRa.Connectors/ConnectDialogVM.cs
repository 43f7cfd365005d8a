using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using Thingie.WPF;

namespace RalneRa.Connectors.UI.VM
{
    /// <summary>
    /// Chooses one of the recent connections, or adds, edits or removes one.
    /// </summary>
    class ConnectDialogVM : ChangeNotifierBase
    {
        private readonly IConnectionStore connectionStore;
        private readonly ICredentialsDataStore credentialsStore;
        private readonly ConnectorRootVM connectorRootVM;
        private readonly IDialogServiceExt dialogService;
        private ConnectionVM selectedConnection;
        private ICommand okCommand, addCommand, editCommand, removeCommand;

        public ConnectDialogVM(IConnectionStore connectionStore, ICredentialsDataStore credentialsStore, ConnectorRootVM connectorRootVM,
            IDialogServiceExt dialogService, IConnection selectedConnection, ResourceReader resourceReader)
        {
            this.connectionStore = connectionStore;
            this.credentialsStore = credentialsStore;
            this.connectorRootVM = connectorRootVM;
            this.dialogService = dialogService;
            Connections = new ObservableCollection<ConnectionVM>(connectionStore.GetAll().Select(c => new ConnectionVM(c)));
            this.selectedConnection = Connections.FirstOrDefault(c => selectedConnection != null && c.Connection.Remote.Name == selectedConnection.Remote.Name
                && Equals(c.Connection.Parameters, selectedConnection.Parameters)) ?? Connections.FirstOrDefault();
        }

        public event EventHandler CloseRequested;

        public ObservableCollection<ConnectionVM> Connections { get; }

        public ConnectionVM SelectedConnection
        {
            get => selectedConnection;
            set
            {
                selectedConnection = value;
                OnPropertyChanged(nameof(SelectedConnection));
            }
        }

        public ICommand OkCommand => okCommand ?? (okCommand = new RelayCommand(_ => CloseRequested?.Invoke(this, EventArgs.Empty), _ => SelectedConnection != null));

        public ICommand AddCommand => addCommand ?? (addCommand = new RelayCommand(_ => connectorRootVM.AddNewConnection().Do(c =>
        {
            Connections.Add(SelectedConnection = new ConnectionVM(c));
        })));

        public ICommand EditCommand => editCommand ?? (editCommand = new RelayCommand(_ =>
        {
            var connection = SelectedConnection.Connection;
            connectionStore.Remove(connection);
            if (connectorRootVM.EditConnection(connection, out IConnectionCredentials credentials))
                connection.SaveCredentials(credentialsStore, credentials);
            connectionStore.Add(connection);
            SelectedConnection.Refresh();
        }, _ => SelectedConnection != null));

        public ICommand RemoveCommand => removeCommand ?? (removeCommand = new RelayCommand(_ =>
        {
            if (dialogService.ShowDialogYN($"Remove connection '{SelectedConnection.Name}' from the list of recent connections?", "Remove connection"))
            {
                connectionStore.Remove(SelectedConnection.Connection);
                Connections.Remove(SelectedConnection);
                SelectedConnection = Connections.FirstOrDefault();
            }
        }, _ => SelectedConnection != null));

        public class ConnectionVM : ChangeNotifierBase
        {
            public ConnectionVM(IConnection connection)
            {
                Connection = connection;
            }

            public IConnection Connection { get; }

            public string Name => $"{Connection.Remote.Name}: {Connection.Parameters}";

            public void Refresh() => OnPropertyChanged(nameof(Name));
        }
    }
}
