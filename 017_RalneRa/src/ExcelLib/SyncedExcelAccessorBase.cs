/*
 * Base for Excel accessors that route work through an ISyncRunner whose runner thread counts as
 * the main Excel thread, with subclasses supplying only GetApplication. Eval, Run and their async
 * forms hand the runner a delegate that reads the guarded Application property. Enqueue either
 * runs inline or hands off to the runner. The Application property rejects callers on any other
 * thread.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using System;
using System.Threading.Tasks;

namespace RalneRa.Tools.Excel
{
    public abstract class SyncedExcelAccessorBase : IExcelAccessor
    {
        private readonly ISyncRunner syncRunner;

        public SyncedExcelAccessorBase(ISyncRunner syncRunner)
        {
            this.syncRunner = syncRunner;
        }


        protected abstract Application GetApplication();

        public Application Application
        {
            get
            {
                if (!IsOnMainThread())
                {
                    throw new AccessViolationException("The calling thread is not the main Excel thread. To prevent issues (e.g. hanging Excel process) this call has been prevented. This property should only be used when running on the main thread. Otherwise, please use The Run/Eval/Enqueue methods to interact with Excel. These allow scheduling an action on the main Excel thread and are safe to use from any thread.");
                }
                return GetApplication();
            }
        }

        public virtual void Enqueue(Action<Application> action, bool runImmediatelyIfPossible)
        {
            try
            {
                // Runs inline only when asked and already on the runner thread. Otherwise it
                // passes to the runner's Enqueue, reading GetApplication directly rather than the
                // guarded property.
                if (runImmediatelyIfPossible && IsOnMainThread())
                {
                    action(this.GetApplication());
                }
                else
                {
                    this.syncRunner.Enqueue(() =>
                    {
                        action(this.GetApplication());
                    }, true);
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        private bool IsOnMainThread()
        {
            return syncRunner.IsOnRunnerThread();
        }

        public virtual void Run(Action<Application> action)
        {
            // Reuses Eval with a function that returns null, so Run takes the same runner path as
            // Eval.
            Eval(exc =>
            {
                action(exc);
                return (object)null;
            });
        }

        public virtual T Eval<T>(Func<Application, T> func)
        {
            // The Application property is read inside the delegate, so its thread check applies
            // where the runner executes it, not on the calling thread.
            return this.syncRunner.Eval(() => func(this.Application),true);            
        }

        public Task RunAsync(Action<Application> action, System.Threading.CancellationToken cancellationToken)
        {
            return this.EvalAsync(exc =>
            {
                action(exc);
                return (object)null;
            }, cancellationToken);
        }

        public Task<T> EvalAsync<T>(Func<Application, T> func, System.Threading.CancellationToken cancellationToken)
        {
            return this.syncRunner.EvalAsync(() => func(this.Application), true);
        }
    }
}
