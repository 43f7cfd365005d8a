/*
 * Gives out a data store backed by the active Excel workbook. Each store is created once per
 * workbook and reused through a ConditionalWeakTable, so an entry does not keep its workbook
 * object alive and goes away once that object is collected. All access to the Excel application
 * goes through the IExcelAccessor.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.FileSystem;
using Application = Microsoft.Office.Interop.Excel.Application;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;

namespace RalneRa.Connectors
{
    public partial class WorkbookDataStoreGetter
    {
        private readonly IExcelAccessor excelAccessor;

        private readonly ISyncRunner syncRunner;

        public event EventHandler ActiveWorkbookChanged;

        ConditionalWeakTable<Workbook, WorkbookDataStore> cache = new ConditionalWeakTable<Workbook, WorkbookDataStore>();

        public WorkbookDataStoreGetter(IExcelAccessor excelAccessor, ISyncRunner syncRunner)
        {
            this.excelAccessor = excelAccessor;
            this.syncRunner = syncRunner;
            try
            {
                this.excelAccessor.Enqueue(ef, sync: true);
            }
            catch { // Excel most likely not in EditMode yet -> CallException
            }
        }

        private void wb_WorkbookActivate(Workbook Wb)
        {
            this.ActiveWorkbookChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Returns null when no workbook is active. Example: two calls while Book1 is active return
        /// the same store; switching to Book2 creates a second store, and switching back to Book1
        /// returns the first store again.
        /// </summary>
        public RalneRa.Apps.Contract.IDataStore Get()
        {
            return excelAccessor.Eval(app =>
            {
                if (app.ActiveWorkbook == null)
                {
                    return null;
                }

                if (cache.TryGetValue(app.ActiveWorkbook, out WorkbookDataStore wbDataStore))
                {
                    return wbDataStore;
                }

                wbDataStore = new WorkbookDataStore(new SimpleWorkbookAccessor(app.ActiveWorkbook, syncRunner));
                cache.Add(app.ActiveWorkbook, wbDataStore);
                return wbDataStore;
            });
        }
    }
}
