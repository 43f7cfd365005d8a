/*
 * Base of a singly linked chain of call interceptors, where each hook forwards to Next by default.
 */
using System.Reflection;

namespace RalneRa.Tools.Excel
{
    public abstract class CallInterceptorBase
    {
        public CallInterceptorBase Next { get; internal set; }

        public virtual void OnWrapped(object original)
        {
            Next?.OnWrapped(original);
        }

        public virtual object Invoke(MethodInfo method, object instance, object[] arguments)
        {
            // Needs a non-null Next, so a chain has to end in an override such as CallInterceptor.
            return Next.Invoke(method, instance, arguments);
        }
    }
}
