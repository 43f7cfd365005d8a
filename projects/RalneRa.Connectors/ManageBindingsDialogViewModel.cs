using System.Collections.Generic;
using System.Windows.Input;
using RalneRa.Apps.Contract;
using Thingie.WPF;

namespace RalneRa.Connectors.UI.VM
{
    /// <summary>
    /// The workbook's tables and their links: link a table to a remote table, edit or remove its link, go to the remote table.
    /// </summary>
    class ManageBindingsDialogViewModel : ChangeNotifierBase
    {
        private readonly INamedQueriesStore queryStore;
        private readonly ConnectorRootVM connectorRootVM;
        private readonly IDialogServiceExt dialogService;
        private BindingVM selectedBinding;
        private ICommand linkCommand, editCommand, unlinkCommand, gotoCommand;

        public ManageBindingsDialogViewModel(INamedQueriesStore queryStore, List<BindingVM> bindings, BindingVM selectedBinding,
            ConnectorRootVM connectorRootVM, LocalDataService localDataService, IDialogServiceExt dialogService)
        {
            this.queryStore = queryStore;
            this.connectorRootVM = connectorRootVM;
            this.dialogService = dialogService;
            Bindings = bindings;
            this.selectedBinding = selectedBinding;
        }

        public IReadOnlyList<BindingVM> Bindings { get; }

        public BindingVM SelectedBinding
        {
            get => selectedBinding;
            set
            {
                selectedBinding = value;
                OnPropertyChanged(nameof(SelectedBinding));
            }
        }

        public ICommand LinkCommand => linkCommand ?? (linkCommand = new RelayCommand(async _ =>
        {
            var binding = SelectedBinding;
            (await connectorRootVM.NewLinkAsync(binding.LocalTableName)).Do(q => SetLink(binding, q));
        }, _ => SelectedBinding != null && SelectedBinding.Query == null));

        public ICommand EditCommand => editCommand ?? (editCommand = new RelayCommand(async _ =>
        {
            var binding = SelectedBinding;
            (await connectorRootVM.EditLinkAsync(binding.LocalTableName, binding.Query, useCurrentConnection: false)).Do(q => SetLink(binding, q));
        }, _ => SelectedBinding?.Query != null));

        public ICommand UnlinkCommand => unlinkCommand ?? (unlinkCommand = new RelayCommand(_ =>
        {
            if (dialogService.ShowDialogYN($"Remove the link of table '{SelectedBinding.LocalTableName}' to its remote table?", "Remove link"))
            {
                queryStore.RemoveQuery(SelectedBinding.LocalTableName);
                SelectedBinding.Query = null;
            }
        }, _ => SelectedBinding?.Query != null));

        public ICommand GotoCommand => gotoCommand ?? (gotoCommand = new RelayCommand(_ => connectorRootVM.GoToRemote(SelectedBinding.Query),
            _ => SelectedBinding?.Query?.CanNavigateToSource() == true));

        private void SetLink(BindingVM binding, IQuery query)
        {
            queryStore.SetQuery(binding.LocalTableName, query);
            binding.Query = query;
        }
    }
}
