using System;
using Microsoft.Office.Interop.Excel;

namespace RalneRa.Apps.Contract
{
    public interface IWorkbookAccessor
    {
        Workbook Workbook { get; }

        void Enqueue(Action<Workbook> action, bool runImmediatelyIfPossible = true);

        T Eval<T>(Func<Workbook, T> func);

        void Run(Action<Workbook> action);
    }
}
