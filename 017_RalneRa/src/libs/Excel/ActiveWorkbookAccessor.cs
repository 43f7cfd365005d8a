/*
 * Adapts workbook-level calls onto an Excel accessor, wrapping each delegate so that it gets the
 * Application's active workbook when the accessor runs it.
 */
using System;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;

namespace RalneRa.Runtime.Library;

public class ActiveWorkbookAccessor : IWorkbookAccessor
{
    private readonly IExcelAccessor excelAccessor;

    /// <summary>
    /// Read anew on each access, so it follows whichever workbook is currently active.
    /// </summary>
    public Workbook Workbook => excelAccessor.Application.ActiveWorkbook;

    public ActiveWorkbookAccessor(IExcelAccessor excelAccessor)
    {
        this.excelAccessor = excelAccessor;
    }
    
    public void Enqueue(Action<Workbook> action, bool runImmediatelyIfPossible)
    {
        // The active workbook is looked up when the queued action runs, not when it is enqueued.
        excelAccessor.Enqueue(ap => { action.Invoke(ap.ActiveWorkbook); }, runImmediatelyIfPossible);
    }

    public T Eval<T>(Func<Workbook, T> func)
    {
        return excelAccessor.Eval(ap => func.Invoke(ap.ActiveWorkbook));
    }
    
    public void Run(Action<Workbook> action)
    {
        excelAccessor.Run(ap => { action.Invoke(ap.ActiveWorkbook); });
    }
}
