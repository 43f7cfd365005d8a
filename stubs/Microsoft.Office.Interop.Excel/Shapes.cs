// Stand-in for the Excel primary interop assembly (Excel is not available here): shapes, embedded (OLE) controls,
// charts, query and pivot tables as the code enumerates and type-tests them; the in-memory sheets hold none of them.
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public interface Shapes : IEnumerable
    {
    }

    public interface Shape
    {
        string Name { get; }
        object Parent { get; }
    }

    public interface OLEObjects : IEnumerable
    {
    }

    public interface OLEObject
    {
        string Name { get; }
        dynamic Object { get; }
    }

    public interface OLEObjectEvents_Event
    {
    }

    public interface Chart
    {
    }

    public interface ChartEvents_Event
    {
    }

    public interface QueryTable
    {
    }

    public interface RefreshEvents_Event
    {
    }

    public interface PivotTable
    {
        string Name { get; }
    }
}
