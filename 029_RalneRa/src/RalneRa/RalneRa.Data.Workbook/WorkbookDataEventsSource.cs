/*
 * Source of workbook change notifications that raises nothing until Start is called and stops on
 * Dispose.
 */
using Microsoft.Office.Interop.Excel;
using System;

namespace RalneRa.Data
{
    public interface IWorkbookDataEventsSource : IDisposable
    {
        event EventHandler<SheetAreasChangedEventArgs> SheetAreasChanged;
        event EventHandler WorkbookObjectsListChanged;
        void Start();
    }
}
