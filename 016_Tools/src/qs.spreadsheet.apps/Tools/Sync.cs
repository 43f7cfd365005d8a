/*
 * Runs delegates on a chosen runner thread. SyncRunnerBase checks whether the caller is already on
 * that thread; if not, it hands the work to a subclass's Enqueue, which posts it to a WinForms
 * synchronization context, posts it to a WPF dispatcher, runs it on the thread pool or runs it
 * inline. Eval and EvalAsync wrap the queued delegate so that the caller blocks or awaits until it
 * finishes, then gets its result or its rethrown exception. Run and RunAsync reuse them with a
 * null result.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;

namespace RalneRa.Tools.Sync
{
    
    public abstract class SyncRunnerBase : ISyncRunner
    {
        public int MainThreadId { get; protected set; }
        public SyncRunnerBase(int? mainThreadId = null)
        {
            // By default this is the thread that constructs the runner, so a runner built without
            // an ID must be created on the thread it treats as main.
            MainThreadId = mainThreadId ?? Thread.CurrentThread.ManagedThreadId;
        }

        public virtual bool IsOnRunnerThread()
        {
            return Thread.CurrentThread.ManagedThreadId == MainThreadId;
        }

        public virtual void Run(Action func, bool runImmediatelyIfOnMainThread = true)
        {
            this.Eval(() => { func(); return (object) null; }, runImmediatelyIfOnMainThread);
        }

        public virtual Task RunAsync(Action func, bool runImmediatelyIfOnMainThread = true)
        {
            return this.EvalAsync(() => { func(); return (object) null; }, runImmediatelyIfOnMainThread);
        }

        public virtual T Eval<T>(Func<T> func, bool runImmediatelyIfOnMainThread = true)
        {
            if (runImmediatelyIfOnMainThread && IsOnRunnerThread()) { return func(); }
            Exception exception = null;
            T result = default;
            // The semaphore starts at zero with a maximum of one. The queued delegate's finally
            // releases it once, whether func succeeds or fails, so Wait returns only after func
            // has finished.
            var semaphore = new SemaphoreSlim(0, 1);
            Enqueue(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    exception = e;
                }
                finally
                {
                    semaphore.Release(); // signaling
                }
            });
            semaphore.Wait();
            // An exception captured on the runner thread is rethrown here, on the caller's thread.
            if (exception != null) { throw exception; }
            return result;
        }

        public virtual async Task<T> EvalAsync<T>(Func<T> func, bool runImmediatelyIfOnMainThread = true)
        {
            if (runImmediatelyIfOnMainThread && IsOnRunnerThread()) { return func(); }
            Exception exception = null;
            T result = default;
            var semaphore = new SemaphoreSlim(0, 1);
            Enqueue(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    exception = e;
                }
                finally
                {
                    semaphore.Release(); // signaling
                }
            });
            // The caller awaits here instead of blocking, so its thread stays free while the
            // runner executes func.
            await semaphore.WaitAsync();
            if (exception != null) { throw exception; }
            return result;
        }

        public virtual void Enqueue(Action a, bool runImmediatelyIfOnMainThread = false)
        {
            if (runImmediatelyIfOnMainThread && IsOnRunnerThread())
            {
                a(); return;
            }

            // The single-argument call resolves to the protected abstract overload, because it
            // needs no default argument, so this line does not recurse.
            Enqueue(a);
        }

        protected abstract void Enqueue(Action a);
    }

    public class PostSyncRunner : SyncRunnerBase
    {
        private readonly SynchronizationContext syncContext = new System.Windows.Forms.WindowsFormsSynchronizationContext();

        public PostSyncRunner(int? mainThreadId = null) : base(mainThreadId) { }

        protected override void Enqueue(Action a)
        {
            // Post queues the action on the WinForms context and returns without waiting for it.
            syncContext.Post(_ => a(), null);
        }
    }

    public class DispatcherSyncRunner : SyncRunnerBase
    {
        private System.Windows.Threading.Dispatcher dispatcher;

        public DispatcherSyncRunner(int? mainThreadId = null, System.Windows.Threading.Dispatcher dispatcher = null) : base(mainThreadId)
        {
            this.dispatcher = dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        protected override void Enqueue(Action a)
        {
            // BeginInvoke queues the action at Normal priority and returns at once; the action
            // runs when the dispatcher's thread processes its queue.
            dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, a);
        }
    }

    public class BackgroundSyncRunner : SyncRunnerBase
    {
        /// <summary>
        /// Timeout.Infinite is -1, which matches no managed thread ID, so IsOnRunnerThread is false
        /// and every call goes through Task.Run.
        /// </summary>
        public BackgroundSyncRunner() : base(Timeout.Infinite) { }

        protected override void Enqueue(Action a)
        {
            Task.Run(a);
        }
    }

    public class PassthroughSyncRunner : SyncRunnerBase
    {
        public PassthroughSyncRunner() : base() { }

        protected override void Enqueue(Action a)
        {
            // The action runs inline on the calling thread, so Eval's semaphore is already
            // released before Wait is reached.
            a();
        }
    }
}
