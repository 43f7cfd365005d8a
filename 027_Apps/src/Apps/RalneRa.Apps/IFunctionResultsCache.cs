/*
 * Internal cache keyed by method and argument values. TryGetValue reports a hit, and SetValue
 * stores a result, which may be null.
 */
using System.Reflection;

namespace RalneRa.Apps
{
    interface IFunctionResultsCache
    {
        bool TryGetValue(MethodInfo method, object?[] arguments, out object value);
        void SetValue(MethodInfo method, object?[] arguments, object? value);
    }
}
