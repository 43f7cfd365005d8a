/*
 * Runs actions on a dedicated STA thread with its own WPF Dispatcher, which is created on the
 * first Enqueue and shut down by Dispose. The thread is named after the source location's store,
 * and its id is stored in MainThreadId before the dispatcher is returned.
 */
using RalneRa.Apps.Contract;
using RalneRa.Tools.Sync;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace RalneRa.XLL.ModelBinding
{
    internal class OwnDispatcherSyncRunner : SyncRunnerBase, IDisposable
    {
        Lazy<Dispatcher> dispatcherLazy;
        public Rid SourceCodeLocation { get; }
        Stack<Action> runningActions = new Stack<Action>();

        public OwnDispatcherSyncRunner(Rid sourceCodeLocation)
        {
            SourceCodeLocation = sourceCodeLocation;
            // ExecutionAndPublication makes sure that concurrent first callers start only one
            // thread.
            this.dispatcherLazy = new Lazy<Dispatcher>(() =>
            {
                Dispatcher dispatcher = null;
                SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0, 1);

                // create a sta thread and keeps it alive to process tasks and wait for the shutdown signal.
                var thead = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    // Released after the dispatcher is captured and before Dispatcher.Run blocks,
                    // so the creating thread returns a non-null dispatcher.
                    semaphoreSlim.Release();
                    Dispatcher.Run();
                });
                // A background thread, so it does not keep the process alive.
                thead.IsBackground = true;
                if (sourceCodeLocation != null)
                {
                    thead.Name = sourceCodeLocation.StoreName;
                }

                thead.SetApartmentState(ApartmentState.STA);
                thead.Start();
                MainThreadId = thead.ManagedThreadId;
                semaphoreSlim.Wait();
                return dispatcher;
            }, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        /// <summary>
        /// Reading Value here would start a thread just to stop it, which the IsValueCreated check
        /// avoids.
        /// </summary>
        public void Dispose()
        {
            //if the dispatcher has been created, dispose it
            if (this.dispatcherLazy.IsValueCreated)
                this.dispatcherLazy.Value.InvokeShutdown();
        }

        protected override void Enqueue(Action a)
        {
            runningActions.Push(a);
            try
            {
                // BeginInvoke queues the action and returns without waiting for it.
                var _ = this.dispatcherLazy.Value.BeginInvoke(a);
            }
            finally
            {
                runningActions.Pop();
            }
        }
    }
}
