/*
 * Forwards a named event from a target object to one uniform Occurred event. The constructor
 * compiles a delegate matching the event's handler type, which packs every argument into an object
 * array and calls Call, then subscribes that delegate to target. Dispose unsubscribes and releases
 * target as a COM object, ignoring any exception.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Linq.Expressions;

namespace RalneRa.Runtime.Library
{
    using RalneRa.Apps.Contract;
    using RalneRa.Runtime.Library.Excel;

    class DirectEventNotifier : IEventSource
    {
        private object target;
        EventInfo eventInfo;
        private ISyncRunner syncRunner;
        private bool isAttached;

        public DirectEventNotifier(Type type, object target, string eventName, ISyncRunner syncRunner)
        {
            this.eventInfo = type.GetEvent(eventName);
            var eventPars = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters().Select(parameter => Expression.Parameter(parameter.ParameterType)).ToArray();
            // For a handler whose Invoke takes (object, int), the compiled lambda is (a, b) =>
            // this.Call(new object[] { a, b }). Call is looked up by name as a non-public instance
            // method.
            handler = Expression.Lambda(eventInfo.EventHandlerType, Expression.Call(Expression.Constant(this), typeof(DirectEventNotifier).GetMethod("Call", BindingFlags.Instance | BindingFlags.NonPublic), Expression.NewArrayInit(typeof(object), eventPars)), eventPars).Compile();
            this.target = target;
            this.syncRunner = syncRunner;

            // Runs last because AddEventHandler needs target and handler already assigned.
            Attach();
        }

        public event EventHandler<EventOccurredEventArgs> Occurred;
        Delegate handler;

        void Call(object[] parameters)
        {
            Occurred?.Invoke(this, new EventOccurredEventArgs(target, parameters));
        }

        protected void Detach()
        {
            if (isAttached)
            {
                // Removal goes through syncRunner, while Attach adds the handler directly.
                syncRunner.Run(() => eventInfo.RemoveEventHandler(target, handler), true);
                isAttached = false;
            }
        }

        protected void Attach()
        {
            if (!isAttached)
            {
                eventInfo.AddEventHandler(target, handler);
                isAttached = true;
            }
        }

        public virtual void Dispose()
        {
            try
            {
                Detach();
                // Target is released only after Detach, so the handler is removed while the
                // reference is still valid.
                Marshal.ReleaseComObject(target);
            }
            catch
            {
            }
        }
    }

}
