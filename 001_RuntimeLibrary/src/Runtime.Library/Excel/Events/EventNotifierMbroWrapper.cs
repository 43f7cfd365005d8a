using RalneRa.Apps.Contract;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using System;

namespace RalneRa.Runtime.Library.Excel
{
    /// <summary>
    /// Implements <see cref="IEventSource"/> for a wrapped <see cref="IEventSource"/> instance that resides in a local appdomain.
    /// If the wrapped instance resides in a separate appdomein (for example in the extensions appdomain), clients who consume such an instance
    /// using remoting can exhaust remote appdomain's input buffers if such instance fires events very intensively. In that case
    /// that appdomain might be blocked and soon unresponsive.On the other hand, if a client instance of the <see cref="IEventSource"/>
    /// resides in the same remote appdomain, there is not such danger because fired events and client's event handlers are in the same appdomain!
    /// Bottom line: if an <see cref="IEventSource"/> instance produces fired events intensively, <see cref="EventNotifierMbroWrapper"/> class should be used
    /// to marshal such an instance to another appdomain.
    /// </summary>
    public sealed class EventNotifierMbroWrapper : MBRO, IEventSource
    {
        /// <summary>
        /// Fired if some event relevant to the wrapped <see cref="notifier"/> occures.
        /// </summary>
        public event EventHandler<EventOccurredEventArgs> Occurred;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventNotifierMbroWrapper"/> class.
        /// </summary>
        /// <param name="notifier">The notifier.</param>
        public EventNotifierMbroWrapper(IEventSource notifier)
        {
            notifier.Occurred += this.NotifierOccurred;
            this.notifier = notifier;
        }

        /// <summary>
        /// Called when an event relevant to <see cref="notifier"/> occures.
        /// </summary>
        public void NotifierOccurred(object sender, EventOccurredEventArgs e)
        {
            try
            {
                this.Occurred?.Invoke(this, new EventOccurredEventArgs(e.Source, e.Parameters));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the object and, optionally, releases the
        /// managed resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.notifier.Occurred -= this.NotifierOccurred;
            this.notifier.Dispose();
            base.Dispose(disposing);
        }

        private readonly IEventSource notifier;
    }
}
