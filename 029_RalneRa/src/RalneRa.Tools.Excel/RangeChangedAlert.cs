/*
 * Raises Occurred when the workbook data context reports a schema change that adds or deletes a
 * variable or table with this notifier's name. The constructor subscribes to SchemaChanged and
 * Dispose unsubscribes, so an undisposed instance stays attached to the context.
 */
using System;

namespace RalneRa.Data
{
    internal sealed class RangeChangedNotifier : IEventNotifier2, IDisposable
    {
        private readonly string name;
        private readonly WorkbookDataContext workbookDataContext;

        public RangeChangedNotifier(string name, WorkbookDataContext workbookDataContext)
        {
            this.name = name;
            this.workbookDataContext = workbookDataContext;

            this.workbookDataContext.SchemaChanged += WorkbookDataContext_SchemaChanged;
        }

        private void WorkbookDataContext_SchemaChanged(object sender, SchemaChangedEventArgs e)
        {
            if (e.AddedVariables.Contains(name) == true || e.DeletedVariables.Contains(name) == true || e.AddedTables.Contains(name) == true || e.DeletedTables.Contains(name) == true)
            {
                // The event argument carries null, so handlers learn only that the named item
                // changed.
                Occurred?.Invoke(this, new NotificationEventArgs2(null));
            }
        }

        public event EventHandler<NotificationEventArgs2> Occurred;

        public void Dispose()
        {
            this.workbookDataContext.SchemaChanged -= WorkbookDataContext_SchemaChanged;
        }
    }
}
