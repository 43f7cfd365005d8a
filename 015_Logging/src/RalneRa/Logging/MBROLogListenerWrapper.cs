/*
 * ILogListener that derives from MBRO and forwards every AddEntry call unchanged to the listener
 * given at construction.
 */
using RalneRa.Tools;

namespace RalneRa.Logging
{
    public class MBROLogListenerWrapper : MBRO, ILogListener
    {
        private readonly ILogListener listener;

        public MBROLogListenerWrapper(ILogListener listener)
        {
            this.listener = listener;
        }

        public void AddEntry(LogItem item)
        {
            listener.AddEntry(item);
        }
    }
}
