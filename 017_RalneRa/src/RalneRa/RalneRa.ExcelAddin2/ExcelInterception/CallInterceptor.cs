/*
 * Last link of an interceptor chain: it ignores Next and runs the method on the real instance by
 * reflection.
 */
using System.Reflection;

namespace RalneRa.Tools.Excel
{
    internal class CallInterceptor : CallInterceptorBase
    {
        public override object Invoke(MethodInfo method, object instance, object[] arguments)
        {
            return method.Invoke(instance, arguments);
        }
    }
}
