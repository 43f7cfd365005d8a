/*
 * Tracks whether the workbook behind the accessor is active and raises IsInScopeChanged when that
 * flips; setup and disposal go through the Excel accessor.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using System;

namespace RalneRa.XLL.Services
{
    internal partial class WorkbookBoundaryChecker : MBRO, RalneRa.Runtime.Library.IBoundaryChecker
    {
        private readonly IExcelAccessor excelAccessor;
        private readonly IWorkbookAccessor workbookAccessor;
        private bool isInScope;

        public bool IsInScope => isInScope;

        public event EventHandler IsInScopeChanged;

        public WorkbookBoundaryChecker(IExcelAccessor excelAccessor, IWorkbookAccessor workbookAccessor)
        {
            this.excelAccessor = excelAccessor;
            this.workbookAccessor = workbookAccessor;
            excelAccessor.Run(Init);
        }

        private void UpdateIsInScope(Workbook wb)
        {
            bool oldValue = IsInScope;
            try
            {
                // A missing workbook counts as out of scope, and any exception during the check
                // also resets the flag to false.
                isInScope = workbookAccessor.Eval(w => w?.IsActive() ?? false);
            }
            catch 
            {
                isInScope = false;
            }

            // Comparing with the previous value raises the event only on a transition, such as
            // true to false, not on every update.
            if (oldValue != isInScope)
                IsInScopeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            excelAccessor.Run(app => base.Dispose(disposing));
        }

    }
}
