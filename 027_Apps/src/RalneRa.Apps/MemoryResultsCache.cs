/*
 * Keeps function results in memory, keyed by a hash of the method's identity and its argument
 * values serialized to JSON. Calls with equal arguments therefore hit the same entry even when the
 * argument objects are distinct instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using RalneRa.Tools;

namespace RalneRa.Apps
{
    class MemoryResultsCache : IFunctionResultsCache
    {
        static readonly JsonSerializerSettings hashSettings = new JsonSerializerSettings()
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects
        };
        System.Collections.Generic.Dictionary<String, Object> cache = new System.Collections.Generic.Dictionary<string, object>();

        public void SetValue(MethodInfo method, object[] arguments, object value)
        {
            // Compute hash
            string key = ComputeHash(method, arguments);

            // Write to cache at hash key
            cache[key] = value;
        }

        public bool TryGetValue(MethodInfo method, object[] arguments, out object value)
        {
            // Compute hash
            string key = ComputeHash(method, arguments);

            // Probe cache at hash key
            if (cache.TryGetValue(key, out value))
                return true;

            // Not found, return false
            return false;
        }

        string ComputeHash(MethodInfo method, object[] arguments)
        {
            string methodName = method.DeclaringType.FullName + "." + method.Name;
            // Appending parameter type names keeps overloads that share a name apart.
            string argumentTypes = method.GetParameters().Select(p => p.ParameterType.Name).Aggregate(methodName, (agg, el) => agg + "%" + el);

            // For example, Calc.Sum(int a, int b) declared in namespace Ns and called with (2, 3)
            // serializes to ["Ns.Calc.Sum%Int32%Int32",2,3]. The UTF-8 bytes of that text are then
            // hashed.
            string json = JsonConvert.SerializeObject(new object[]{argumentTypes }.Concat(arguments).ToList(), hashSettings);
            return Encoding.UTF8.GetBytes(json).ComputeHash();
        }
    }
}
