/*
 * Supplies the VSTO add-in's Excel Application to the synchronised accessor base, which receives
 * the sync runner.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Tools.Excel;
using RalneRa.Apps.Contract;

namespace RalneRa.Services
{
    public class VSTOExcelAccessor : SyncedExcelAccessorBase
    {
        public VSTOExcelAccessor(ISyncRunner syncRunner) : base(syncRunner)
        {
        }

        protected override Application GetApplication() => Globals.ThisAddIn.Application;
    }
}
