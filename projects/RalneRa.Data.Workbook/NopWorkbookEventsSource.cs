using System;

namespace RalneRa.Data
{
    /// <summary>
    /// Events source that reports nothing, for workbook data contexts that only read the workbook once.
    /// </summary>
    public class NopWorkbookEventsSource : IWorkbookDataEventsSource
    {
        public event EventHandler<SheetAreasChangedEventArgs> SheetAreasChanged { add { } remove { } }
        public event EventHandler WorkbookObjectsListChanged { add { } remove { } }

        public void Start()
        {
        }

        public void Dispose()
        {
        }
    }
}
