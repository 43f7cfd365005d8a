using System;
using System.Threading;
using RalneRa.Apps.Contract;

namespace RalneRa.Data
{
    public class DebouncedWorkbookEventsSource : IWorkbookDataEventsSource
    {
        private static readonly TimeSpan QuietTime = TimeSpan.FromMilliseconds(500);

        private readonly IWorkbookAccessor workbookAccessor;
        private readonly IWorkbookDataEventsSource inner;
        private readonly Timer timer;

        public event EventHandler<SheetAreasChangedEventArgs> SheetAreasChanged;
        public event EventHandler WorkbookObjectsListChanged;

        public DebouncedWorkbookEventsSource(IWorkbookAccessor workbookAccessor, IWorkbookDataEventsSource inner)
        {
            this.workbookAccessor = workbookAccessor;
            this.inner = inner;
            timer = new Timer(_ => workbookAccessor.Enqueue(wb => WorkbookObjectsListChanged?.Invoke(this, EventArgs.Empty), false));
            inner.SheetAreasChanged += Inner_SheetAreasChanged;
            inner.WorkbookObjectsListChanged += Inner_WorkbookObjectsListChanged;
        }

        private void Inner_SheetAreasChanged(object sender, SheetAreasChangedEventArgs e) => SheetAreasChanged?.Invoke(this, e);

        private void Inner_WorkbookObjectsListChanged(object sender, EventArgs e) => timer.Change(QuietTime, Timeout.InfiniteTimeSpan);

        public void Start() => inner.Start();

        public void Dispose()
        {
            inner.SheetAreasChanged -= Inner_SheetAreasChanged;
            inner.WorkbookObjectsListChanged -= Inner_WorkbookObjectsListChanged;
            timer.Dispose();
            inner.Dispose();
        }
    }
}
