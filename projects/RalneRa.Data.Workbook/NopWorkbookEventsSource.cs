using System;

namespace RalneRa.Data
{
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
