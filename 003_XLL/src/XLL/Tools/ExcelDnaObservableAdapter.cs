using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using RalneRa.Tools;
using System;
using ExcelDna.Integration;
using System.Runtime.Remoting;

namespace RalneRa.XLL.Tools
{
    /// <summary>
    /// We need a central "bus" that dispatches Rx OnCompleted, OnNext and OnError calls to the provider.
    /// So we need to provide an adapter that can wrap the IObservable&lt;object&gt; from the proxy.
    /// Note that the provider queues these calls for Excel, i.e. a non-blocking UDF call can have an Rx Subscribe chain use/wait for the result of a blocking UDF.
    /// Without the queueing, this would lead to deadlock.
    /// There might be no reason in DNA 1.3 to do this queueing but leave it for now.
    /// </summary>
    class ExcelDnaObservableAdapter : MBRO, IObserver<object>, IExcelObservable, IExcelDnaObservableAdapter
    {
        object key = new object();
        IObservable<object> wrappedObservable;
        private readonly Action<Exception> logException;
        private readonly ISyncRunner syncRunner;
        private readonly ISyncRunner proxyActionsRunner;
        IExcelObserver observer;
        IDisposable subscription;

        public ExcelDnaObservableAdapter(Action<Exception> logException, ISyncRunner syncRunner, ISyncRunner proxyActionsRunner)
        {
            this.logException = logException;
            this.syncRunner = syncRunner;
            this.proxyActionsRunner = proxyActionsRunner;
        }

        public void OnCompleted()
        {
            syncRunner.Enqueue(() =>
            {
                this.observer.OnCompleted();
                this.Dispose();
            });
            // remoting services disconnect needs to happen on the same thread
            // it was connected, so we run it here
            // don't refactor this to be another action
            RemotingServices.Disconnect(this);
        }

        public void OnError(Exception exception)
        {
            this.logException(exception);
            syncRunner.Enqueue(() =>
            {
                this.observer.OnError(exception);
                this.Dispose();
            });
            // see reason in OnCompleted
            RemotingServices.Disconnect(this);
        }

        public void OnNext(object value)
        {
            syncRunner.Enqueue(() =>
            {
                this.observer.OnNext(value);
            });
        }

        /// <inheritdoc/>
        public void SetResultObservable(IObservable<object> observable)
        {
            lock (key)
            {
                this.wrappedObservable = observable;
                if (this.observer != null)
                    DoSubscribe();
            }
        }

        public IDisposable Subscribe(IExcelObserver observer)
        {
            lock (key)
            {
                this.observer = observer;

                if (wrappedObservable != null)
                    DoSubscribe();
            }
            return this;
        }

        private void DoSubscribe()
        {
            proxyActionsRunner.Enqueue(() =>
            {
                subscription = wrappedObservable.Subscribe(this);
            }, false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            //unsubscribe async first
            proxyActionsRunner.Enqueue(() =>
            {
                try { subscription?.Dispose(); }
                catch { }
            }, false);
        }
    }
}
