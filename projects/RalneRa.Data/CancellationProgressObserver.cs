using System.Threading;
using RalneRa.Apps.Contract;

namespace RalneRa.Data
{
    public class CancellationProgressObserver : IProgressObserver
    {
        public CancellationProgressObserver(CancellationToken cancellationToken)
        {
            CancellationToken = cancellationToken;
        }

        public CancellationToken CancellationToken { get; }
        public string Title { get; set; }
        public string CurrentOperation { get; set; }
        public double Maximum { get; set; }
        public double CurrentProgress { get; set; }

        public void ReportComplete()
        {
        }

        public void Dispose()
        {
        }
    }
}
