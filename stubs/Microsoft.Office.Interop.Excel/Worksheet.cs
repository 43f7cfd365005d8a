// Stand-in for the Excel primary interop assembly (Excel is the host and is not available here):
// the Worksheet object, its events and the sheet collections, backed by the in-memory Excel (see InMemory/).
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Worksheet
    {
        Application Application { get; }
        dynamic Parent { get; }
        string Name { get; set; }
        RangeIndexer Range { get; }
        Range Cells { get; }
        Range Rows { get; }
        Range Columns { get; }
        Range UsedRange { get; }
        ListObjects ListObjects { get; }
        Shapes Shapes { get; }
        Range get_Range(object Cell1, object Cell2 = null);
        dynamic OLEObjects(object Index = null);
        dynamic PivotTables(object Index = null);
        void Activate();
        void Select(object Replace = null);
    }

    public delegate void DocEvents_ActivateEventHandler();
    public delegate void DocEvents_DeactivateEventHandler();
    public delegate void DocEvents_ChangeEventHandler(Range Target);

    public interface DocEvents_Event
    {
        event DocEvents_ActivateEventHandler Activate;
        event DocEvents_DeactivateEventHandler Deactivate;
        event DocEvents_ChangeEventHandler Change;
    }

    public interface Worksheet : _Worksheet, DocEvents_Event
    {
    }

    public interface RangeIndexer
    {
        Range this[object Cell1, object Cell2 = null] { get; }
    }

    public interface Sheets : IEnumerable
    {
        dynamic this[object Index] { get; }
        dynamic Add(object Before = null, object After = null, object Count = null, object Type = null);
    }

    public interface Worksheets : IEnumerable
    {
    }
}
