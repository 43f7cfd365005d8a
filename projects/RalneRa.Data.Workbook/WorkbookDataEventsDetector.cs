using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Tools.Excel;

namespace RalneRa.Data
{
    public class WorkbookDataEventsDetector : IDisposable
    {
        private readonly IWorkbookAccessor workbookAccessor;
        private readonly IWorkbookDataEventsSource eventsSource;
        private readonly bool disposeEventsSource;
        private HashSet<string> tables = new HashSet<string>();
        private HashSet<string> variables = new HashSet<string>();

        public event EventHandler<SchemaChangedEventArgs> Changed;

        public WorkbookDataEventsDetector(IWorkbookAccessor workbookAccessor, IWorkbookDataEventsSource eventsSource, bool disposeEventsSource)
        {
            this.workbookAccessor = workbookAccessor;
            this.eventsSource = eventsSource;
            this.disposeEventsSource = disposeEventsSource;
            workbookAccessor.Enqueue(wb =>
            {
                Detect(wb);
                eventsSource.WorkbookObjectsListChanged += EventsSource_WorkbookObjectsListChanged;
                eventsSource.Start();
            }, true);
        }

        private void EventsSource_WorkbookObjectsListChanged(object sender, EventArgs e)
        {
            var args = Detect(workbookAccessor.Workbook);
            if (args.AddedTables.Count + args.DeletedTables.Count + args.AddedVariables.Count + args.DeletedVariables.Count > 0)
                Changed?.Invoke(this, args);
        }

        private SchemaChangedEventArgs Detect(Workbook workbook)
        {
            var currentTables = new HashSet<string>(workbook.GetTables().Select(t => t.Name));
            var currentVariables = new HashSet<string>(WorkbookDataContext.GetWorkbookNamedVariables(workbook).Select(n => n.Name));
            var args = new SchemaChangedEventArgs();
            args.AddedTables.UnionWith(currentTables.Except(tables));
            args.DeletedTables.UnionWith(tables.Except(currentTables));
            args.AddedVariables.UnionWith(currentVariables.Except(variables));
            args.DeletedVariables.UnionWith(variables.Except(currentVariables));
            tables = currentTables;
            variables = currentVariables;
            return args;
        }

        public void Dispose()
        {
            eventsSource.WorkbookObjectsListChanged -= EventsSource_WorkbookObjectsListChanged;
            if (disposeEventsSource)
                eventsSource.Dispose();
        }
    }
}
