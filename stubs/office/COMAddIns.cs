// Stand-in for Office's core interop assembly "office" (Microsoft.Office.Core; Office is not available here):
// COM add-ins as the code type-tests them.
using System.Collections;

namespace Microsoft.Office.Core
{
    public interface COMAddIns : IEnumerable
    {
    }

    public interface COMAddIn
    {
    }
}
