using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;

namespace RalneRa.Data
{
    public class BasicWorkbookChangedDataEventsSource : IWorkbookDataEventsSource
    {
        private readonly IWorkbookAccessor workbookAccessor;
        private Workbook workbook;

        public event EventHandler<SheetAreasChangedEventArgs> SheetAreasChanged;
        public event EventHandler WorkbookObjectsListChanged;

        public BasicWorkbookChangedDataEventsSource(IWorkbookAccessor workbookAccessor)
        {
            this.workbookAccessor = workbookAccessor;
        }

        public void Start()
        {
            workbookAccessor.Run(wb =>
            {
                if (workbook != null)
                    return;
                workbook = wb;
                workbook.SheetChange += Workbook_SheetChange;
                workbook.SheetActivate += Workbook_ObjectsChanged;
                workbook.SheetSelectionChange += Workbook_SheetSelectionChange;
            });
        }

        private void Workbook_SheetChange(object sheet, Range target)
        {
            SheetAreasChanged?.Invoke(this, new SheetAreasChangedEventArgs(sheet as Worksheet, target.Areas.OfType<Range>().ToList()));
            WorkbookObjectsListChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Workbook_SheetSelectionChange(object sheet, Range target) => Workbook_ObjectsChanged(sheet);

        private void Workbook_ObjectsChanged(object sheet)
        {
            WorkbookObjectsListChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            workbookAccessor.Enqueue(wb =>
            {
                if (workbook == null)
                    return;
                workbook.SheetChange -= Workbook_SheetChange;
                workbook.SheetActivate -= Workbook_ObjectsChanged;
                workbook.SheetSelectionChange -= Workbook_SheetSelectionChange;
                workbook = null;
            }, true);
        }
    }
}
