/*
 * Tracks which Excel table holds the current selection, lists the active workbook's tables as
 * local tabular objects, and writes remote query results into the workbook as new tables. Sheet
 * activation feeds the selected range into ExcelSelectionChanged, then UpdateSelectedTable, then
 * the SelectedTabular setter, which raises SelectedTabularChanged. Excel is reached only through
 * the accessor's Run and Eval, and every LocalTabular built here shares this service's accessor,
 * sync runner, cache and queries store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace RalneRa.Connectors
{
    public partial class LocalDataService
    {
        private readonly IExcelAccessor excelAccessor;
        private readonly ISyncRunner syncRunner;
        private readonly TableDataCache tableDataCache;
        private readonly INamedQueriesStore workbookQueriesStore;

        internal LocalDataService(IExcelAccessor workbookAccessor,
            ISyncRunner syncRunner,
            TableDataCache tableDataCache,
            INamedQueriesStore workbookQueriesStore)
        {
            this.excelAccessor = workbookAccessor;
            this.syncRunner = syncRunner;
            this.tableDataCache = tableDataCache;
            this.workbookQueriesStore = workbookQueriesStore;
            this.excelAccessor.Run(this.ee);
        }

        private void A_SheetActivate(object Sh)
        {
            // A sheet that is not a _Worksheet yields a null range, which clears the selection.
            ExcelSelectionChanged(Sh, (Sh as _Worksheet)?.Application.GetSelectedRange());
        }

        private void ExcelSelectionChanged(object Sh, Range Target)
        {
            ListObject listObject = Target?.ListObject;
            UpdateSelectedTable(listObject);
        }

        /// <summary>
        /// Tables are matched by name, so reselecting the same table keeps the existing instance
        /// and raises no event.
        /// </summary>
        private void UpdateSelectedTable(ListObject newSelectedListObject)
        {
            if (newSelectedListObject == null)
            {
                this.SelectedTabular = null;
            }
            else if (newSelectedListObject.Name != this.SelectedTabular?.Name)
            {
                this.SelectedTabular = CreateTabular(newSelectedListObject);
            } // else: names are equal -> selected table has not changed
        }

        private ILocalTabular selectedTabular;

        public ILocalTabular SelectedTabular
        {
            get => this.selectedTabular;
            private set
            {
                // Reference comparison, so a new instance for a different table always raises the
                // event.
                if (this.selectedTabular == value)
                {
                    return;
                }

                this.selectedTabular = value;
                this.SelectedTabularChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerable<string> GetTablesNames()
        {
            // ToHashSet drops duplicate names, so each name is listed once.
            return excelAccessor.Eval(e => e.ActiveWorkbook.GetTables().Select(lo => lo.Name)).ToHashSet();
        }

        public IEnumerable<ILocalTabular> GetLocalTables()
        {
            return GetTablesNames().Select(GetLocalTable).ToList();
        }

        public ILocalTabular GetLocalTable(string name)
        {
            return excelAccessor.Eval<LocalTabular>(e => CreateTabular(e.ActiveWorkbook.GetTable(name)));
        }

        public event EventHandler SelectedTabularChanged;

        private LocalTabular CreateTabular(ListObject listObject)
        {
            return new LocalTabular(this.excelAccessor, this.syncRunner, listObject.Name, this.tableDataCache, this.workbookQueriesStore);
        }

        public async Task WriteAsync(IQuery query, IConnectionCredentials connectionCredentials, string name, IProgressObserver progressObserver)
        {
            progressObserver.CurrentOperation = "Reading data from remote...";
            // The remote data is fully loaded before touching Excel, so the Run callback below
            // needs no awaiting.
            ITabular remoteData = await query.GetDataAsync(connectionCredentials, progressObserver);
            await remoteData.EnsureLoadedAsync(TabularLoadScope.Full, progressObserver);

            LocalTabular localTabular = null;
            this.excelAccessor.Run(app =>
            {
                // The table is written starting at the current selection.
                ListObject listObject = app.GetSelectedRange().WriteTable(remoteData, name);
                localTabular = CreateTabular(listObject);
            });
            // localTabular is assigned inside the Run callback, so this runs only after Run has
            // completed it.
            localTabular.Query = query;

            progressObserver.CurrentOperation  = "Updating local data...";
            await localTabular.UpdateDataFormatAndCacheAsync(progressObserver, remoteData, true);
        }
    }
}
