/*
 * Shows the connector's WPF dialogs for a given query type. One dialog lets the user pick a remote
 * table and name a new local table, and returns that name or nothing. The other fetches the remote
 * tables and opens a dialog for managing the workbook's query bindings, but only if the workbook
 * has tables. Subclasses provide the control used to edit a single query.
 */
using RalneRa.Data;
using System.Threading.Tasks;
using RalneRa.Tools;
using RalneRa.Connectors.UI;
using System.Windows.Controls;
using RalneRa.Connectors.UI.VM;
using System.Collections.Generic;
using System;
using System.Linq;
using RalneRa.Apps.Contract;
using System.Windows;

namespace RalneRa.Connectors
{
    public abstract class ConnectorUI<T> where T : IQueryDefinition
    {
        private readonly LocalDataService localDataService;
        private readonly IRemoteDataService<T> remoteDataService;
        private readonly WorkbookQueryRepository<T> repository;
        private readonly IDialogService dialogService;

        public ConnectorUI(
            LocalDataService localDataService,
            IRemoteDataService<T> remoteDataService, 
            WorkbookQueryRepository<T> repository,
            IDialogService dialogService)
        {
            this.localDataService = localDataService;
            this.remoteDataService = remoteDataService;
            this.repository = repository;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Show a dialog that allows to pick one of the available tables (remote
        /// tables) and asks for a name for a new table that will be created.
        /// </summary>
        public Option<string> ShowPullAsNewTableDialog(IEnumerable<ITabular> availableSourceTables, T query, string remoteTableConceptName)
        {
            var dialog = new PullTableDialog();

            // The view model receives the names of the existing local tables and a callback that
            // sets DialogResult and closes the window, so the view model decides how the dialog
            // ends.
            var vm = new PullTableVM<T>(availableSourceTables, query, localDataService.GetTablesNames(), dialogService, (res) =>
            {
                dialog.DialogResult = res;
                dialog.Close();
            }, remoteTableConceptName);
            
            dialog.DataContext = vm;

            // ShowWindowDialog can report true, false or null; only true counts as confirmed, so
            // cancelling or closing the window yields None.
            if (dialogService.ShowWindowDialog(dialog) == true)
            {
                return vm.LocalTableName;
            }
            else
            {
                return None.Value;
            }
        }

        public async Task ShowEditQueriesDialogAsync(IProgressObserver progressObserver)
        {
            // With no local tables there is nothing to bind, so the user gets an error and no
            // remote request is made.
            if (this.localDataService.GetTablesNames().Count() == 0)
            {
                this.dialogService.ShowError("The current workbook does not contain any tables so there are no connections to manage", "No tables, nothing to manage");
                return;
            }

            progressObserver.CurrentOperation = $"Fetching list of remote tables...";
            // The remote table list is fetched once, before the dialog opens, and handed to the
            // view model as a fixed list.
            var tabulars = await remoteDataService.GetAvailableTabularsAsync(progressObserver);
            progressObserver.ReportComplete();

            var dlg = new ManageBindingsDialog(
                    new ManageBindingsDialogViewModel<T>(
                        this.localDataService,
                        this.repository,
                        () => remoteDataService.NewQuery(),
                        tabulars,
                        GetUIForQuery)) { WindowStartupLocation = WindowStartupLocation.CenterScreen };

            this.dialogService.ShowWindowDialog(dlg);
        }

        /// <summary>
        /// This is responsable for creating a WPF component that be used as UI for configuring how a query behaves.
        /// </summary>
        protected abstract Control GetUIForQuery(T query, ITabular localTabular, ITabular remoteTabular);
    }
}
