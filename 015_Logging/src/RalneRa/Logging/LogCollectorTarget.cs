/*
 * NLog target that renders each event with its layout into a LogItem stamped with the local time,
 * then passes it to a LogCollectorService, which batches and stores it.
 */
using System;
using NLog;
using NLog.Common;
using NLog.Targets;

namespace RalneRa.Logging
{
    public class LogCollectorTarget : TargetWithLayout 
    {
        private readonly LogCollectorService logCollectorService;
        public LogCollectorTarget(LogCollectorService logCollectorService)
        {
            this.logCollectorService = logCollectorService;
        }

        protected override void Write(AsyncLogEventInfo e)
        {
            logCollectorService.AddEntry(new LogItem {DateTime = DateTime.Now, Message = Layout.Render(e.LogEvent), Level = e.LogEvent.Level.Ordinal, Parameters = e.LogEvent.Parameters});
        }
    }
}
