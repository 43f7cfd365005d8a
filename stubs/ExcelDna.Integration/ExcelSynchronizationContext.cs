// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// a synchronization context whose work runs as macros on Excel's main thread.
using System.Threading;

namespace ExcelDna.Integration
{
    public class ExcelSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            ExcelDnaStandIn.MainThread.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            ExcelDnaStandIn.MainThread.Send(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return new ExcelSynchronizationContext();
        }
    }
}
