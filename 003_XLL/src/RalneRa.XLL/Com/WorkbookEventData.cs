/*
 * Event data with its name and parameter passed to the base class, plus the workbook name, kept as
 * EndpointId.
 */
using RalneRa.Apps.Contract;

namespace RalneRa.XLL.COM
{
    public class WorkbookEventData : EventData
    {
        public string EndpointId { get; }

        public WorkbookEventData(string workbookName, string eventName, object parameter) : base(eventName, parameter)
        {
            EndpointId = workbookName;
        }
    }
}
