using System;
using System.Threading;

namespace RalneRa.Apps.Contract
{
    public interface IProgressObserver : IDisposable
    {
        string Title { get; set; }
        string CurrentOperation { get; set; }
        double Maximum { get; set; }
        double CurrentProgress { get; set; }
        CancellationToken CancellationToken { get; }
        void ReportComplete();
    }
}
