/*
 * Relays each event from an inner source after passing its sender, its source object and every
 * parameter through the locator's Wrap, building new event arguments rather than changing the
 * originals.
 */
using System;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace RalneRa.Runtime.Library
{
    // This class wraps the COM objects of each event before passing it on.
    public class WrapRcwEventNotifierDecorator : IEventSource
    {
        private readonly IEventSource inner;
        private readonly ExcelObjectLocator locator;

        public event EventHandler<EventOccurredEventArgs> Occurred;

        public WrapRcwEventNotifierDecorator(IEventSource inner, ExcelObjectLocator locator)
        {
            this.inner = inner;
            this.locator = locator;
            this.inner.Occurred += InnerOccurred;
        }

        private void InnerOccurred(object sender, EventOccurredEventArgs e)
        {
            // With no handler attached, the null-conditional call skips evaluating its arguments,
            // so Wrap is not called at all.
            Occurred?.Invoke(locator.Wrap(sender),
                new EventOccurredEventArgs(locator.Wrap(e.Source), e.Parameters.Select(locator.Wrap).ToArray()));
        }

        public void Dispose()
        {
            // Detaches before disposing the inner source, which this decorator owns and disposes.
            inner.Occurred -= InnerOccurred;
            inner.Dispose();
        }
    }
}
