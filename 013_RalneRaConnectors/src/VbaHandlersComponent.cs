/*
 * Exposes two handlers under the event names "RefreshTables" and "SaveTables", which act on a
 * subset of the workbook's stored queries. Each opens a progress dialog, keeps the queries whose
 * table name passes a TablesFilter built from the given list string, and hands the resulting
 * dictionary to the sync controller.
 */
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using System.Linq;
using System.Threading.Tasks;

namespace RalneRa.Connectors
{
    class VbaHandlersComponent<T> : ComponentBase where T : IQueryDefinition
    {
        private readonly WorkbookQueryRepository<T> repository;
        private readonly IDialogService dialogService;
        private readonly SyncController<T> controller;

        public VbaHandlersComponent(
            WorkbookQueryRepository<T> repository,
            IDialogService dialogService,
            SyncController<T> controller
            )
        {
            this.repository = repository;
            this.dialogService = dialogService;
            this.controller = controller;
        }

        [EventHandlerAttribute("RefreshTables")]
        public async Task RefreshTables(string tablesList)
        {
            // The using block keeps the progress dialog open until the awaited controller call
            // finishes, and closes it even if that call throws.
            using (var progress = dialogService.OpenProgressDialog())
            {
                var tablesFilter = new TablesFilter(tablesList);

                // Entries are matched on the dictionary key, which TablesFilter treats as the
                // table name.
                var files = repository.GetAllQeueries()
                    .Where(kvp => tablesFilter.IsIncluded(kvp.Key))
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                await controller.RefreshTablesAsync(progress, files);
            }
        }

        [EventHandlerAttribute("SaveTables")]
        public async Task SaveTables(string tablesList)
        {
            using (var progress = dialogService.OpenProgressDialog())
            {
                var tablesFilter = new TablesFilter(tablesList);

                // Uses the same selection as RefreshTables; only the controller call differs.
                var files = repository.GetAllQeueries()
                    .Where(kvp => tablesFilter.IsIncluded(kvp.Key))
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                await controller.SaveTablesAsync(progress, files);
            }
        }
    }
}
