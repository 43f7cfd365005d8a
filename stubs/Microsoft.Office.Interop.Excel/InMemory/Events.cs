// Part of the in-memory Excel stand-in (Excel is not available here): raises an event as Excel does, each handler on its own;
// what a handler throws goes back to Excel, which drops it (here: writes it to the trace), and the call that raised it completes.
using System;
using System.Diagnostics;

namespace Microsoft.Office.Interop.Excel.InMemory
{
    internal static class Events
    {
        public static void Raise<T>(T handlers, Action<T> invoke) where T : Delegate
        {
            if (handlers == null)
            {
                return;
            }
            foreach (T handler in handlers.GetInvocationList())
            {
                try
                {
                    invoke(handler);
                }
                catch (Exception e)
                {
                    Trace.TraceWarning($"{typeof(T).Name} handler threw: {e}");
                }
            }
        }
    }
}
