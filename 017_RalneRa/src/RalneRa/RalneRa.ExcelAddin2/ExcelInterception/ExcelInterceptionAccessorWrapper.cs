/*
 * Wraps an IExcelAccessor so that every Application it hands out goes through ExcelCallProxy.Wrap
 * with a queue of call interceptors. The constructor flags and the Add methods append interceptors
 * in the order they are added. Enqueue, Eval and Run give the caller a freshly wrapped Application
 * instead of the one the inner accessor supplies. Dispose disposes the interceptors that are
 * disposable, such as the COM tracking one.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Tools.Excel
{
    public class ExcelInterceptionAccessorWrapper : IExcelAccessor, IDisposable
    {
        private readonly Queue<CallInterceptorBase> interceptors;
        private readonly IExcelAccessor inner;

        public ExcelInterceptionAccessorWrapper(
            IExcelAccessor inner,
            bool ensureMainThread = true,
            bool autoReleaseComObjects = true)
        {
            this.inner = inner;
            this.interceptors = new Queue<CallInterceptorBase>();
            if (ensureMainThread)
            {
                interceptors.Enqueue(new CheckThreadInterceptor());
            }
            if (autoReleaseComObjects)
            {
                interceptors.Enqueue(new RcwTrackingInterceptor());
            }
        }

        public ExcelInterceptionAccessorWrapper AddThreadCheck()
        {
            return AddInterceptor(new CheckThreadInterceptor());
        }
        
        public ExcelInterceptionAccessorWrapper AddRcwCleanup()
        {
            return AddInterceptor(new RcwTrackingInterceptor());
        }

        public ExcelInterceptionAccessorWrapper AddInterceptor(CallInterceptorBase interceptor)
        {
            interceptors.Enqueue(interceptor);
            return this;
        }

        /// <summary>
        /// Each read copies the queue, so every proxy shares the same interceptor instances, while
        /// interceptors added later do not reach queues already handed out.
        /// </summary>
        public Application Application =>
             ExcelCallProxy.Wrap(this.inner.Application, new Queue<CallInterceptorBase>(interceptors));

        public void Dispose()
        {
            interceptors.OfType<IDisposable>().ForEach(i => i.Dispose());
        }

        public void Enqueue(Action<Application> action, bool runImmediatelyIfPossible)
        {
            // The argument the inner accessor passes is discarded in favour of the wrapped
            // Application.
            this.inner.Enqueue(_ => action(this.Application), runImmediatelyIfPossible);
        }

        public T Eval<T>(Func<Application, T> func)
        {
            return this.inner.Eval(_ => func(this.Application));
        }

        public void Run(Action<Application> action)
        {
            this.inner.Run(_ => action(this.Application));
        }
    }
}
