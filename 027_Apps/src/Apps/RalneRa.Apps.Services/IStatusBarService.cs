/*
 * Status feedback contract covering plain messages, per-item progress of a named operation, and
 * completion.
 */
namespace RalneRa.Apps.Services
{
    public interface IStatusBarService
    {
        void ReportComplete();
        void ReportMessage(string message);
        void ReportProgress(string operationName, int totalItems, int currentItem, string? currentItemName = null);
    }
}
