/*
 * Keeps every log entry and forwards each one to registered listeners; a listener that registers
 * late first receives all earlier entries in order, then each new one.
 */
using System.Collections.Generic;
using RalneRa.Logging;

namespace RalneRa.XLL {
    class RelayLogListener: ILogListener {
        public void RegisterListener(ILogListener listener){
            this.entries.ForEach(listener.AddEntry);
            this.listeners.Add(listener);
        }


        public void AddEntry(LogItem item) {
            this.entries.Add(item);
            this.listeners.ForEach(l => l.AddEntry(item));
        }

        List<LogItem> entries = new List<LogItem>();
        List<ILogListener> listeners = new List<ILogListener>();
    }
}
