/*
 * Lets COM callers, registered under a ProgId, publish named events onto the in-process event
 * aggregator, optionally with data and a target endpoint. All four send methods funnel into
 * SendEventWithDataTo. The variants without an endpoint use the active workbook's name as the
 * endpoint id. Each call becomes an AppEventData published on the shared static AppEvent channel.
 */
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.XLL.Logging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Unity;

namespace RalneRa.XLL.COM
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ProgId("RalneRa.Runtime.API")]
    public class API : IRalneRaAPI
    {
        private readonly IExcelAccessor excelAccessor;
        private readonly IRalneRaLogger logger;
        private readonly EventAggregator eventAggregator;

        /// <summary>
        /// COM creates the object through this parameterless constructor, so the dependencies are
        /// pulled from the add-in's container rather than injected.
        /// </summary>
        public API()
        {
            logger = RuntimeAddin.Container.Resolve<BackgroundLogManager>().GetLogger("API");
            excelAccessor = RuntimeAddin.Container.Resolve<IExcelAccessor>();
            eventAggregator = RuntimeAddin.Container.Resolve<EventAggregator>();
        }

        public void SendEvent(string eventName)
        {
            SendEventWithData(eventName, null);
        }

        public void SendEventWithData(string eventName, object parameter)
        {
            // For example, with Book1.xlsx active, the event is addressed to endpoint
            // "Book1.xlsx".
            string bookName = excelAccessor.Eval(x => x.ActiveWorkbook.Name);
            SendEventWithDataTo(eventName, parameter, bookName);
        }

        public void SendEventTo(string eventName, string endpointName)
        {
            SendEventWithDataTo(eventName, null, endpointName);
        }

        public void SendEventWithDataTo(string eventName, object parameter, string endpointName)
        {
            logger.Debug($"Received event '{eventName}' with parameter '{parameter}' from module '{endpointName}'");
            eventAggregator.Send(AppEvent, new AppEventData(endpointName, eventName, parameter));
        }

        /// <summary>
        /// Static and shared by every API instance, so subscribers listen on one channel no matter
        /// which COM object sent the event.
        /// </summary>
        public static Event<AppEventData> AppEvent = new Event<AppEventData>("EndpointEvent");
    }

    public class AppEventData : EventData
    {
        public AppEventData(string workbookName, string eventName, object parameter) : base(eventName, parameter)
        {
            EndpointId = workbookName;
        }

        public string EndpointId { get; }
    }
}
