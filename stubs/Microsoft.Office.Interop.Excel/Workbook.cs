// Stand-in for the Excel primary interop assembly (Excel is the host and is not available here):
// the Workbook object and its events, backed by the in-memory Excel (see InMemory/).
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Workbook
    {
        Application Application { get; }
        string Name { get; }
        string FullName { get; }
        Sheets Worksheets { get; }
        Sheets Sheets { get; }
        dynamic ActiveSheet { get; }
        Names Names { get; }
        CustomXMLParts CustomXMLParts { get; }
        void SaveAs(object Filename = null, object FileFormat = null, object Password = null);
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
    }

    public delegate void WorkbookEvents_ActivateEventHandler();
    public delegate void WorkbookEvents_DeactivateEventHandler();
    public delegate void WorkbookEvents_SheetActivateEventHandler(object Sh);
    public delegate void WorkbookEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void WorkbookEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);

    public interface WorkbookEvents_Event
    {
        event WorkbookEvents_ActivateEventHandler Activate;
        event WorkbookEvents_DeactivateEventHandler Deactivate;
        event WorkbookEvents_SheetActivateEventHandler SheetActivate;
        event WorkbookEvents_SheetChangeEventHandler SheetChange;
        event WorkbookEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
    }

    public interface Workbook : _Workbook, WorkbookEvents_Event
    {
    }
}
