// Stand-in for the Excel primary interop assembly (Excel is the host and is not available here):
// defined names, backed by the in-memory Excel (see InMemory/).
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public interface Names : IEnumerable
    {
        Name Item(object Index = null, object IndexLocal = null, object RefersTo = null);
    }

    public interface Name
    {
        Application Application { get; }
        dynamic Parent { get; }
        string Name { get; set; }
        dynamic RefersTo { get; }
        Range RefersToRange { get; }
        void Delete();
    }
}
