/*
 * Disposable handle, returned by IDataContext.GetNotifierAsync, that raises Occurred for a named
 * event.
 */
using System;

namespace RalneRa.Data
{
    public interface IEventNotifier2 : IDisposable
    {
        event EventHandler<NotificationEventArgs2> Occurred;
    }
}
