using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RalneRa.Apps;
using Thingie.WPF;

namespace RalneRa.Connectors.UI.VM
{
    class ChooseRemoteVM : ChangeNotifierBase
    {
        private RemoteVM selectedRemote;
        private ICommand okCommand;

        public ChooseRemoteVM(Remote selectedRemote, IEnumerable<Remote> remotes, ResourceReader resourceReader)
        {
            Remotes = remotes.Select(r => new RemoteVM(r, resourceReader)).ToList();
            this.selectedRemote = Remotes.FirstOrDefault(r => r.Remote == selectedRemote);
        }

        public event EventHandler RemoteSelected;

        public IReadOnlyList<RemoteVM> Remotes { get; }

        public RemoteVM SelectedRemote
        {
            get => selectedRemote;
            set
            {
                selectedRemote = value;
                OnPropertyChanged(nameof(SelectedRemote));
            }
        }

        public ICommand OkCommand => okCommand ?? (okCommand = new RelayCommand(_ => RemoteSelected?.Invoke(this, EventArgs.Empty), _ => SelectedRemote != null));
    }
}
