/*
 * Contracts for fetching a disposable event source by target kind, id and event name.
 */
using System;

namespace RalneRa.Runtime.Library
{
    public interface IExcelEventsDispatcher
    {
        IEventSource GetNotifier(string targetKind, string targetId, string eventName);
    }

    public interface IEventSource : IDisposable
    {
        event EventHandler<EventOccurredEventArgs> Occurred;
    }
}
