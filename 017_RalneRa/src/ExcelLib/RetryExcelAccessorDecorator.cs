/*
 * Decorates an IExcelAccessor so that each delegate passed to Enqueue, Eval and Run is retried
 * while it fails with one specific COM error code, sleeping 1 ms between attempts. The Application
 * property passes straight through with no retry.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using System;
using System.Runtime.InteropServices;

namespace RalneRa.Tools.Excel
{
    public class RetryExcelAccessorDecorator : IExcelAccessor
    {
        private readonly IExcelAccessor inner;

        public RetryExcelAccessorDecorator(IExcelAccessor inner)
        {
            this.inner = inner;
        }

        public Application Application => inner.Application;

        public void Enqueue(Action<Application> action, bool runImmediatelyIfPossible)
        {
            inner.Enqueue(this.WrapAction(action), runImmediatelyIfPossible);
        }

        public T Eval<T>(Func<Application, T> func)
        {
            return inner.Eval(this.WrapFunction(func));
        }



        public void Run(Action<Application> action)
        {
            this.inner.Run(this.WrapAction(action));
        }

        /// <summary>
        /// The whole action reruns from the start, so work done before the failure is repeated.
        /// With no attempt limit, the loop continues while that error recurs and blocks the thread
        /// running the delegate. Other exceptions propagate on the first attempt.
        /// </summary>
        private Action<Application> WrapAction(Action<Application> action)
        {
            return exc =>
            {
                bool passed = false;
                while (!passed)
                {
                    try
                    {
                        action(exc);
                        passed = true;
                    }
                    catch (COMException ex) when (ex.HResult == -2147418111)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                }
            };
        }

        private Func<Application, T> WrapFunction<T>(Func<Application, T> action)
        {
            // Follows the same retry rule as WrapAction and returns the first successful result.
            return exc =>
            {
                while (true)
                {
                    try
                    {
                        return action(exc);
                    }
                    catch (COMException ex) when (ex.HResult == -2147418111)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                }



            };
        }
    }
}
