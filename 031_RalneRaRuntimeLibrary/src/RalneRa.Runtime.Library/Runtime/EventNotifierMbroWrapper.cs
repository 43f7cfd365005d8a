/*
 * Re-raises another IEventSource's Occurred event from this MBRO-derived object: the constructor
 * subscribes, each notification is copied into new args with this wrapper as sender, and Dispose
 * unsubscribes before disposing the wrapped source, so the wrapper owns that source.
 */
using System;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using ExcelRange = Microsoft.Office.Interop.Excel.Range;

namespace RalneRa.Runtime.Library
{
    /// <summary>
    /// This class allows us to marshall an IEventSource object across AppDomains.
    /// </summary>
    public sealed class EventNotifierMbroWrapper : MBRO, IEventSource
    {
        public event EventHandler<EventOccurredEventArgs> Occurred;

        // the wrapped event source
        private readonly IEventSource notifier;

        public EventNotifierMbroWrapper(IEventSource notifier)
        {
            notifier.Occurred += NotifierOccurred;
            this.notifier = notifier;
        }

        public void NotifierOccurred(object sender, EventOccurredEventArgs e)
        {
            try
            {
                // Any exception thrown by a subscriber is swallowed here, so it never propagates
                // back into the wrapped source's raising code.
                Occurred?.Invoke(this, new EventOccurredEventArgs(e.Source, e.Parameters));
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            notifier.Occurred -= NotifierOccurred;
            notifier.Dispose();
            base.Dispose(disposing);
        }
    }
}
