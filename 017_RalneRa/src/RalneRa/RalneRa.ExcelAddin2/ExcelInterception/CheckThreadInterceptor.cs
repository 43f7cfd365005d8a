/*
 * Interceptor queued by the wrapper's thread-check options; each call it receives goes on
 * unchanged to the next link through the base class.
 */
using System.Reflection;
using System.Threading;

namespace RalneRa.Tools.Excel
{
    public class CheckThreadInterceptor : CallInterceptorBase
    {
        public override object Invoke(MethodInfo method, object instance, object[] arguments)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            return base.Invoke(method, instance, arguments);
        }
    }
}
