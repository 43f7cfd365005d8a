/*
 * Hook that receives a method, its bindable target and an optional parameter to process.
 */
using System.Reflection;

namespace RalneRa.Apps
{
    public interface IEventHandlerHook
    {
        void Process(MethodInfo methodInfo, IBindable target, object? parameter);
    }
}
