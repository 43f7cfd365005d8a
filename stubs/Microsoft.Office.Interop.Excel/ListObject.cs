// Stand-in for the Excel primary interop assembly (Excel is the host and is not available here):
// tables (ListObjects) with their columns, rows and filters, backed by the in-memory Excel (see InMemory/).
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public interface ListObjects : IEnumerable
    {
        ListObject AddEx(XlListObjectSourceType SourceType = XlListObjectSourceType.xlSrcRange, object Source = null, object LinkSource = null,
            XlYesNoGuess XlListObjectHasHeaders = XlYesNoGuess.xlGuess, object Destination = null, object TableStyleName = null);
    }

    public interface ListObject
    {
        Application Application { get; }
        dynamic Parent { get; }
        string Name { get; set; }
        Range Range { get; }
        Range DataBodyRange { get; }
        Range InsertRowRange { get; }
        ListColumns ListColumns { get; }
        AutoFilter AutoFilter { get; }
        dynamic TableStyle { get; set; }
        void Delete();
    }

    public interface ListColumns : IEnumerable
    {
        int Count { get; }
        ListColumn this[object Index] { get; }
        ListColumn Add(object Position = null);
    }

    public interface ListColumn
    {
        string Name { get; set; }
        Range Range { get; }
        Range DataBodyRange { get; }
        void Delete();
    }

    public interface ListRows : IEnumerable
    {
    }

    public interface ListRow
    {
    }

    public interface AutoFilter
    {
        void ShowAllData();
    }

    public interface Filters : IEnumerable
    {
    }

    public interface Filter
    {
    }
}
