/*
 * Relays each event from an inner event source by queuing its raise on a runner, so handlers run
 * later on the runner's thread rather than on the reporting thread.
 */
using System;
using System.Collections.Concurrent;
using Excel = Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Logging;
using RalneRa.Runtime.Client;

namespace RalneRa.Runtime.Library
{
    // This class executes events on the Excel UI thread.
    public class AsyncEventNotifierDecorator : IEventSource
    {
        private readonly IEventSource inner;
        private readonly ISyncRunner runner;

        public event EventHandler<EventOccurredEventArgs> Occurred;

        public AsyncEventNotifierDecorator(IEventSource inner, ISyncRunner runner)
        {
            this.inner = inner;
            this.runner = runner;

            inner.Occurred += InnerOccurred;
        }

        private void InnerOccurred(object sender, EventOccurredEventArgs e)
        {
            // Occurred is read only when the queued action runs, so the handlers attached at that
            // moment receive the event.
            runner.Enqueue(() =>
                Occurred?.Invoke(sender, e),
                false
            );
        }

        public void Dispose()
        {
            // Detaches before disposing, so a disposed source cannot queue further raises.
            inner.Occurred -= InnerOccurred;
            inner.Dispose();
        }
    }
}
