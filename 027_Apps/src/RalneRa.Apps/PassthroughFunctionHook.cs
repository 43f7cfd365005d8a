/*
 * Forwards every call straight to next, with no caching or other handling.
 */
using System;
using System.Reflection;

namespace RalneRa.Apps
{
    class PassthroughFunctionHook : IFunctionHook
    {
        public object Call(MethodInfo method, object[] arguments, Func<MethodInfo, object[], object> next)
        {
            return next(method, arguments);
        }

    }
}
