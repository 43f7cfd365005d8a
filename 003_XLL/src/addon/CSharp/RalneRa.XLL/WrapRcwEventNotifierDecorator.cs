/*
 * Re-raises events from an inner source after passing the sender, the event source and each
 * parameter through the locator's Wrap, so subscribers see wrapped objects. The constructor
 * subscribes; Dispose unsubscribes and then disposes the inner source, which must implement
 * IDisposable for the cast to succeed.
 */
using System;
using System.Linq;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Tools.Excel;

namespace RalneRa.XLL {
    /// <summary>Listens to an event source which triggers with RCW sources. Actuals RCWs are wrapped to support other RCWs.</summary>
    public class WrapRcwEventNotifierDecorator: IEventSource, IDisposable {
        readonly IEventSource inner;
        readonly ExcelObjectLocator locator;

        public event EventHandler<EventOccurredEventArgs> Occurred;


        public WrapRcwEventNotifierDecorator(IEventSource inner, ExcelObjectLocator locator) {
            this.inner = inner;
            this.locator = locator;
            this.inner.Occurred+=this.InnerOccurred;
        }

        private void InnerOccurred(object sender, EventOccurredEventArgs e) {
            // Runs synchronously on whatever thread the inner source raises on, building fresh
            // event args for each event.
            this.Occurred?.Invoke(
                locator.Wrap(sender),
                new EventOccurredEventArgs(
                    locator.Wrap(e.Source),
                    e.Parameters.Select(p => locator.Wrap(p)).ToArray()
                )
            );
        }

        public void Dispose() {
            this.inner.Occurred -= this.InnerOccurred;
            ((IDisposable)this.inner).Dispose();
        }
    }

    
}
