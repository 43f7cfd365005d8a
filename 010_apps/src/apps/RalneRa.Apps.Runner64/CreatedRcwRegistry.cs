/*
 * Collects COM wrappers handed to Add so ReleaseAll can release them together; null and non-COM
 * objects are ignored, and both methods lock the same list.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RalneRa.Tools;

namespace RalneRa.Runtime.AppRunner;

static class CreatedRcwRegistry
{
    private static List<object> trackedRcws = new List<object>();
    private static bool closing = false;

    public static void Add(object obj)
    {
        lock (trackedRcws)
            if (obj != null && obj.GetType().IsCOMObject)
            {
                // Once ReleaseAll has set closing, a late arrival is released at once instead of
                // stored, since no later pass would release it.
                if (closing)
                    Marshal.ReleaseComObject(obj);
                else
                    trackedRcws.Add(obj);
            }
    }

    public static void ReleaseAll()
    {
        lock (trackedRcws)
        {
            closing = true;
            trackedRcws.ToArray().ForEach(o => Marshal.ReleaseComObject(o));
        }
    }
}
