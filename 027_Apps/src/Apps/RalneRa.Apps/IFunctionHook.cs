/*
 * Intercepts a method call, and can pass it on through next or return its own result.
 */
using System;
using System.Reflection;

namespace RalneRa.Apps
{
    public interface IFunctionHook
    {
        object? Call(MethodInfo method, object?[] arguments, Func<MethodInfo, object?[]?, object?> next);
    }
}
