using System;
using System.Threading;

namespace RalneRa.Tools
{
    public static class AsyncHelper
    {
        private static SynchronizationContext context;

        public static SynchronizationContext CaptureContext()
        {
            if (SynchronizationContext.Current != null)
                context = SynchronizationContext.Current;
            return context;
        }

        public static void Send(Action action)
        {
            if (context == null || context == SynchronizationContext.Current)
                action();
            else
                context.Send(_ => action(), null);
        }

        public static void Post(Action action)
        {
            (context ?? new SynchronizationContext()).Post(_ => action(), null);
        }
    }
}
