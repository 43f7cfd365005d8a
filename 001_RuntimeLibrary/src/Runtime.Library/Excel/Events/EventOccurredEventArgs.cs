using System;

namespace RalneRa.Runtime.Library.Excel
{
    /// <summary>
    /// Defines event relevant data for <see cref="IEventSource"/> interface.
    /// </summary>
    [Serializable]
    public class EventOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventOccurredEventArgs"/> class.
        /// </summary>
        /// <param name="source">The source of the <see cref="IEventSource.Occurred"/> event.</param>
        /// <param name="parameters">The event handler's parameters.</param>
        public EventOccurredEventArgs(object source, object[] parameters = null)
        {
            this.Source = source;
            this.Parameters = parameters;
        }

        /// <summary>
        /// Gets the source of the <see cref="IEventSource.Occurred"/> event.
        /// </summary>
        public object Source { get; }

        /// <summary>
        /// Gets the event handler's parameters.
        /// </summary>
        public object[] Parameters { get; }
    }
}
