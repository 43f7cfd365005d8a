/*
 * Wraps a function call with result caching chosen by the method's CachedAttribute. Unmarked
 * methods get the pass-through cache, and marked ones get the cache for their Kind. A hit is
 * returned directly. A miss, or a cached Task that has neither run to completion nor is running
 * (for example a faulted one), calls next and overwrites the stored result.
 */
using System;
using System.Reflection;

namespace RalneRa.Apps
{
    class CacheFunctionHook : IFunctionHook
    {
        private System.Collections.Generic.Dictionary<CacheKind, IFunctionResultsCache> cacheKindMap =
            new System.Collections.Generic.Dictionary<CacheKind, IFunctionResultsCache>();

        public CacheFunctionHook()
        {

            this.cacheKindMap[CacheKind.Off] = new PassthroughResultsCache();
            this.cacheKindMap[CacheKind.Memory] = new MemoryResultsCache();
        }

        public object Call(MethodInfo method, object[] arguments, Func<MethodInfo, object[], object> next)
        {
            var attribute = method.GetCustomAttribute<CachedAttribute>();

            CacheKind kind = attribute?.Kind ?? CacheKind.Off;

            // A kind with no entry here (anything other than Off or Memory) makes the indexer
            // throw KeyNotFoundException.
            var cache = this.cacheKindMap[kind];

            object value;

            if (cache.TryGetValue(method, arguments, out value))
            {
                if (!(value is System.Threading.Tasks.Task task)
                    || task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion
                    || task.Status == System.Threading.Tasks.TaskStatus.Running)
                    return value;
            }

            object result = next(method, arguments);
            cache.SetValue(method, arguments, result);

            return result;
        }

    }
}
