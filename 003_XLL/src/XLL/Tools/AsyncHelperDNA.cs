using System.Threading;
using ExcelDna.Integration;

namespace RalneRa.XLL.Tools
{
    // Helper class for efficiently returning from an async method at the appropriate points
    // to make Excel-DNA set the cell value as it was before the async method is called.
    // This is needed in .NET 4.0 only - from .NET 4.5 the default SynchronizationContext should do the right thing,
    //  calling Excel(xlAsyncReturn, <result>, <handle>) at the final continuation (Excel-DNA v0.34+, e41843b)
    // You can use it with any .NET version, but this is not necessary.
    // See http://stackoverflow.com/questions/11688332/task-and-setsynchronizationcontext
    class AsyncHelperDNA
    {
        static ExcelSynchronizationContext sc = new ExcelSynchronizationContext();

        public static void EnsureHasSyncContext()
        {
            SynchronizationContext.SetSynchronizationContext(sc);
        }
    }
}
