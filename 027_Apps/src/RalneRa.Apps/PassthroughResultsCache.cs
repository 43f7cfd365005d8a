/*
 * Caches nothing: SetValue discards the value and TryGetValue always misses, so each call reaches
 * the real function.
 */
using System.Reflection;

namespace RalneRa.Apps
{
    class PassthroughResultsCache : IFunctionResultsCache
    {
        public void SetValue(MethodInfo method, object[] arguments, object value)
        {
            
        }

        public bool TryGetValue(MethodInfo method, object[] arguments, out object value)
        {
            value = null;
            return false;
        }

    }
}
