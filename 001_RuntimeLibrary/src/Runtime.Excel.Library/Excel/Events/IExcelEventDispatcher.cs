namespace RalneRa.Runtime.Library.Excel
{
    /// <summary>
    /// Manages event notifiers for Excel objects.
    /// </summary>
    public interface IExcelEventsDispatcher
    {
        /// <summary>
        /// Returns an <see cref="IEventSource"/> for a give target.
        /// </summary>
        /// <param name="targetKind">The kind of the event target.</param>
        /// <param name="targetId">The targer's id.</param>
        /// <param name="eventName">Case sensitive event name.</param>
        IEventSource GetNotifier(string targetKind, string targetId, string eventName);
    }
}
