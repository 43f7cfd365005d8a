/*
 * Method attributes that declare which event a method handles. Each subclass turns its arguments
 * into a target id string and passes it to the base, which stores it as EventName along with the
 * autoTransaction flag.
 */
using RalneRa.Data;
using RalneRa.Tools;
using System;

namespace RalneRa.Apps
{
    /// <summary>
    /// AllowMultiple is true, so one method can handle several events. The subclasses inherit this
    /// usage.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Method, AllowMultiple = true)]
    public class EventHandlerAttribute : Attribute
    {
        public EventHandlerAttribute(string targetId, string targetKind = null, string eventName = null, bool autoTransaction = false)
        {
            // EventName takes the targetId argument. For example, ButtonEventHandler("Sheet1",
            // "btnGo") gives "Sheet1!btnGo".
            EventName = targetId;
            AutoTransaction = autoTransaction;
        }
        public string EventName { get; }
        public bool AutoTransaction { get; }
    }

    public class WorkbookEventHandlerAttribute : EventHandlerAttribute
    {
        /// <summary>
        /// The base receives a null targetId here, so EventName is null.
        /// </summary>
        public WorkbookEventHandlerAttribute(string eventName = null, bool autoTransaction = false)
            : base(null, "Workbook", eventName, autoTransaction)
        {
        }
    }

    public class ButtonEventHandler : EventHandlerAttribute
    {
        public ButtonEventHandler(string sheetName, string buttonId, string eventName = "Click", bool autoTransaction = false)
            : base(sheetName + "!" + buttonId, "CommandButton", eventName, autoTransaction)
        {
        }
    }

    public class RangeEventHandler : EventHandlerAttribute
    {
        public RangeEventHandler(string rangeName, string eventName = "Changed", bool autoTransaction = false)
            : base(rangeName, "Range", eventName, autoTransaction)
        {
        }
    }

    public class SheetEventHandler : EventHandlerAttribute
    {
        public SheetEventHandler(string sheetName, string eventName = "Changed", bool autoTransaction = false)
            : base(sheetName, "Worksheet", eventName, autoTransaction)
        {
        }
    }
}
