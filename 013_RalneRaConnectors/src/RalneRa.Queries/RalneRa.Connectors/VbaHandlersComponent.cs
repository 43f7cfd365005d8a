/*
 * Exposes two named event handlers, "RefreshTables" and "SaveTables", each of which takes a
 * table-list string. Each one opens a minimal progress dialog, keeps the stored query names that a
 * TablesFilter built from the string includes, and passes them to ConnectorRootVM. The dialog is
 * disposed when the operation completes or throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Connectors.UI.VM;
using RalneRa.Data;

namespace RalneRa.Connectors
{
    class VbaHandlersComponent : ComponentBase
    {
        private readonly INamedQueriesStore repository;
        private readonly IDialogService dialogService;
        private readonly ConnectorRootVM syncService;

        public VbaHandlersComponent(INamedQueriesStore repository, IDialogService dialogService, ConnectorRootVM syncService)
        {
            this.repository = repository;
            this.dialogService = dialogService;
            this.syncService = syncService;
        }

        [EventHandler("RefreshTables")]
        public async Task RefreshTables(string tablesList)
        {
            using (IProgressObserver progress = this.dialogService.OpenProgressDialog(ProgressDialogMode.Minimal))
            {
                var filteredTables = FilterTables(tablesList);
                await this.syncService.RefreshTablesAsync(filteredTables, progress);
            }
        }

        [EventHandler("SaveTables")]
        public async Task SaveTables(string tablesList)
        {
            using (IProgressObserver progress = this.dialogService.OpenProgressDialog(ProgressDialogMode.Minimal))
            {
                var filteredTables = FilterTables(tablesList);
                await this.syncService.SaveTablesAsync(filteredTables, true, progress);
            }
        }

        /// <summary>
        /// Only names stored in the repository can be selected, so a listed table that has no
        /// stored query is dropped. The result is a deferred LINQ query, so the filter runs only
        /// when the caller enumerates it.
        /// </summary>
        private IEnumerable<string> FilterTables(string tablesList)
        {
            TablesFilter tablesFilter = new TablesFilter(tablesList);
            return repository.GetQueryNames().Where(kvp => tablesFilter.IsIncluded(kvp));
        }
    }
}
