using System;

namespace RalneRa.Tools
{
    public static class DebugHelpers
    {
        public static event Action<object> LogItemArrived;

        public static void Log(object item)
        {
            LogItemArrived?.Invoke(item);
        }
    }
}
