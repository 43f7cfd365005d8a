/*
 * Gives workbook-scoped access by looking the workbook up by name through an IExcelAccessor on
 * every use, rather than holding a Workbook reference.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using System;

namespace RalneRa.Tools.Excel
{
    public class ByNameWorkbookAccessor : IWorkbookAccessor
    {
        private readonly IExcelAccessor excelAccessor;
        private readonly string fullName;

        public Workbook Workbook => this.GetWorkbook();

        private Workbook GetWorkbook()
        {
            // Yields null when the workbook is not open, while Eval and Run go through
            // GetWorkbook, which throws instead.
            return excelAccessor.Application.GetWorkbookOptional(fullName).Reduce(() => null);
        }

        public ByNameWorkbookAccessor(IExcelAccessor excelAccessor, string fullName)
        {
            this.excelAccessor = excelAccessor;
            this.fullName = fullName;
        }
        
        public void Enqueue(Action<Workbook> action, bool runImmediatelyIfPossible)
        {
            // The Application passed to the queued action is ignored, and the lookup reads
            // excelAccessor.Application when the action runs.
            this.excelAccessor.Enqueue(_ => action(this.GetWorkbook()), runImmediatelyIfPossible);
        }

        public T Eval<T>(Func<Workbook, T> func)
        {
            return this.excelAccessor.Eval(a => func(a.GetWorkbook(this.fullName)));
        }

        public void Run(Action<Workbook> action)
        {
            this.excelAccessor.Run(a=> action(a.GetWorkbook(this.fullName)));
        }

    }
}
