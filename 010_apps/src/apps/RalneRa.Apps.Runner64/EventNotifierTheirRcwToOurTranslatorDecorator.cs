/*
 * Re-raises another event source's events after passing the sender and each parameter through the
 * object locator's Unwrap, so subscribers get the locator's unwrapped objects instead of the ones
 * the notifier raised.
 */
using RalneRa.Runtime.Library.Excel;
using RalneRa.Tools.Excel;
using System.Linq;

namespace RalneRa.Runtime.AppRunner;

internal sealed class EventNotifierTheirRcwToOurTranslatorDecorator : IEventSource
{
    private readonly IEventSource notifier;
    private readonly ExcelObjectLocator objectLocator;

    public EventNotifierTheirRcwToOurTranslatorDecorator(IEventSource notifier, ExcelObjectLocator objectLocator)
    {
        notifier.Occurred += NotifierOccurred;
        this.notifier = notifier;
        this.objectLocator = objectLocator;
    }

    public void NotifierOccurred(object sender, EventOccurredEventArgs e) =>
        Occurred?.Invoke(this, new EventOccurredEventArgs(objectLocator.Unwrap(e.Source), e.Parameters.Select(objectLocator.Unwrap).ToArray()));

    public event System.EventHandler<EventOccurredEventArgs>? Occurred;

    /// <summary>
    /// Dispose detaches this handler from the wrapped notifier without disposing the notifier.
    /// </summary>
    public void Dispose()
    {
        notifier.Occurred -= NotifierOccurred;

    }
}
