/*
 * Wraps a workbook accessor and permits direct access to the Workbook only from the thread that
 * created the wrapper, throwing AccessViolationException from any other thread. Enqueue, Eval and
 * Run are forwarded unchecked, so work routed through them is left to the inner accessor.
 */
using System;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;

namespace RalneRa.Data
{
    internal class ThreadAffinityCheckWorbookAccessorDecorator : IWorkbookAccessor
    {
        private readonly IWorkbookAccessor inner;
        /// <summary>
        /// Managed id of the constructing thread, captured once and compared on every Workbook
        /// read.
        /// </summary>
        private int threadId;

        public ThreadAffinityCheckWorbookAccessorDecorator(IWorkbookAccessor workbookAccessor)
        {
            this.threadId = Thread.CurrentThread.ManagedThreadId;
            this.inner = workbookAccessor;
        }

        public Workbook Workbook
        {
            get
            {
                if(threadId != Thread.CurrentThread.ManagedThreadId)
                    throw new AccessViolationException($"The workbook can only be accessed from thread with managed id: {threadId}");
                return inner.Workbook;
            }
        }

        public void Enqueue(Action<Workbook> action, bool runImmediatelyIfPossible = true)
        {
            inner.Enqueue(action, runImmediatelyIfPossible);
        }

        public T Eval<T>(Func<Workbook, T> func)
        {
            return inner.Eval(func);
        }

        public void Run(Action<Workbook> action)
        {
            inner.Run(action);
        }
    }
}
