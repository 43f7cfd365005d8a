/*
 * Contract for receiving LogItem entries, implemented by the collector service and the wrapper.
 */
namespace RalneRa.Logging
{
    public interface ILogListener
    {
        void AddEntry(LogItem item);
    }
}
