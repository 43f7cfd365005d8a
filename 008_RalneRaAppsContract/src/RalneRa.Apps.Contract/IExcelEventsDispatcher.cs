/*
 * Declares a contract that returns an event notifier for a given target kind, target id and event
 * name.
 */
namespace RalneRa.Apps.Contract
{
    public interface IExcelEventsDispatcher
    {
        IEventNotifier GetNotifier(string targetKind, string targetId, string eventName);
    }
}
