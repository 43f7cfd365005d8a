/*
 * COM-visible contract for sending named events, with or without data, to the active workbook or
 * to a given endpoint id.
 */
namespace RalneRa.XLL.COM
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IRalneRaAPI
    {
        void SendEvent(string eventName);

        void SendEventTo(string eventName, string endpointId);

        void SendEventWithData(string eventName, object parameter);

        void SendEventWithDataTo(string eventName, object parameter, string endpointId);
    }

}
