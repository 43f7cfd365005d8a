/*
 * Event argument types for the collector service. One carries a single LogItem for the per-entry
 * events; the other carries the whole batch for LogEventsAdded.
 */
using System;

namespace RalneRa.Logging
{
    public class LogEventEventArgs : EventArgs {
        public LogEventEventArgs(LogItem entry) {
            Entry = entry;
        }
        public LogItem Entry { get; }
    }
    public class LogEventsAddedEventArgs : EventArgs {
        public LogEventsAddedEventArgs(System.Collections.Generic.IEnumerable<LogItem> entries) {
            Entries = entries;
        }
        public System.Collections.Generic.IEnumerable<LogItem> Entries { get; }
    }
}
