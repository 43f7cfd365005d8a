using System;
using RalneRa.Apps.Contract;

namespace RalneRa.Data
{
    public sealed class ExcelTransaction : ITransaction
    {
        private readonly IWorkbookAccessor workbookAccessor;

        public ExcelTransaction(IWorkbookAccessor workbookAccessor)
        {
            this.workbookAccessor = workbookAccessor;
            workbookAccessor.Run(wb => wb.Application.ScreenUpdating = false);
        }

        public void Rollback()
        {
            throw new NotSupportedException("Changes made to an Excel workbook cannot be rolled back");
        }

        public void Dispose()
        {
            workbookAccessor.Run(wb => wb.Application.ScreenUpdating = true);
        }
    }
}
