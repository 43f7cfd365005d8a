/*
 * Re-raises another event source's events with the sender and every parameter wrapped by
 * SyndicatedAsyncEventsExcelPIAProxy. The wrap is bound to this instance's events dispatcher,
 * object locator and sync runner, so handlers receive proxies rather than the objects the inner
 * source produced.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Tools.Excel;
using System.Linq;

namespace RalneRa.Runtime.AppRunner;


internal sealed class EventNotifierSyndicatedProxyWrappedArgsDecorator : IEventSource
{
    private readonly IEventSource inner;
    private readonly ExcelObjectLocator objectLocator;
    private readonly IExcelEventsDispatcher eventsDispatcher;
    private readonly ISyncRunner syncRunner;

    public EventNotifierSyndicatedProxyWrappedArgsDecorator(IEventSource inner, ExcelObjectLocator objectLocator, IExcelEventsDispatcher eventsDispatcher, ISyncRunner syncRunner)
    {
        this.inner = inner;
        this.objectLocator = objectLocator;
        this.eventsDispatcher = eventsDispatcher;
        this.syncRunner = syncRunner;
        // The subscription is made in the constructor, so events are forwarded from construction
        // on; Dispose disposes the inner source rather than unsubscribing.
        inner.Occurred += Inner_Occurred;
    }


    private void Inner_Occurred(object sender, EventOccurredEventArgs e)
    {
        Occurred?.Invoke(this, new EventOccurredEventArgs(Wrap(e.Source), e.Parameters.Select(Wrap).ToArray()));
    }

    /// <summary>
    /// Each value is wrapped with object as its declared type, because the source and parameters
    /// arrive untyped.
    /// </summary>
    private object Wrap(object obj) => SyndicatedAsyncEventsExcelPIAProxy.Wrap(obj, eventsDispatcher, objectLocator, typeof(object), syncRunner);

    public void Dispose()
    {
        inner.Dispose();
    }

    public event System.EventHandler<EventOccurredEventArgs>? Occurred;
}
