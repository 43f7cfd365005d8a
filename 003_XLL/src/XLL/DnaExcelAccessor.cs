/*
 * Gives the synced accessor base the Excel application object that Excel-DNA exposes; the sync
 * runner is only passed through to that base.
 */
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Tools.Excel;

namespace RalneRa.XLL
{
    internal class DnaExcelAccessor : SyncedExcelAccessorBase
    {
        public DnaExcelAccessor(ISyncRunner syncRunner) : base(syncRunner)
        {
        }

        protected override Application GetApplication()
        {
            return (Application) ExcelDnaUtil.Application;
        }
    }
}
