using System;

namespace RalneRa.Apps.Contract
{
    [Serializable]
    public class EventData
    {
        public EventData(string eventName, object parameter)
        {
            EventName = eventName;
            Parameter = parameter;
        }

        public string EventName { get; }

        public object Parameter { get; }
    }
}
