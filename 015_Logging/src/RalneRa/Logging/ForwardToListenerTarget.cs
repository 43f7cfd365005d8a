/*
 * NLog target that renders each log event with its layout into a LogItem stamped with the local
 * time, then hands it straight to the ILogListener given at construction.
 */
using NLog;
using NLog.Common;
using NLog.Targets;
using System;

namespace RalneRa.Logging
{
    public class ForwardToListenerTarget : TargetWithLayout 
    {
        private readonly ILogListener listener;
        protected string PipeName { get; }

        public ForwardToListenerTarget(ILogListener listener)
        {
            this.listener = listener;
        }

        protected override void Write(AsyncLogEventInfo e)
        {
            // A null layout rendering is stored as an empty message.
            var logEntry = new LogItem() { DateTime = DateTime.Now, Message = Layout.Render(e.LogEvent) ?? "", Level = e.LogEvent.Level.Ordinal, Parameters = e.LogEvent.Parameters };
               listener.AddEntry(logEntry);
        }
    }
}
