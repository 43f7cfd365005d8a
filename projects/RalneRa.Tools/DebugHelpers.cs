using System;

namespace RalneRa.Tools
{
    public static class DebugHelpers
    {
        public static event Action<object> LogItemArrived;
    }
}
