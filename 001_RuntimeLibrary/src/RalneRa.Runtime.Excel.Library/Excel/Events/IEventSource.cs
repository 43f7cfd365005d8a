using System;

namespace RalneRa.Runtime.Library.Excel
{
    /// <summary>
    /// Provides a notifier object that proxies events invoked relevant to some source object! 
    /// </summary>
    public interface IEventSource : IDisposable
    {
        /// <summary>
        /// Fired if some event relevant to the source object occurs.
        /// </summary>
        event EventHandler<EventOccurredEventArgs> Occurred;
    }
}
