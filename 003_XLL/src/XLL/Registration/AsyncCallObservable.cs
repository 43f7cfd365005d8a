/*
 * Bridges a remote async call to Excel-DNA: the remote side reports the outcome through Completed
 * or Failed, and Excel subscribes as an IExcelObserver. The outcome and the observer are exchanged
 * under one lock, so a subscriber that arrives after completion gets the stored result or error
 * replayed. Once it completes, the object disconnects itself from remoting, and disposing the
 * subscription raises Cancelled.
 */
using ExcelDna.Integration;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using RalneRa.Tools;
using System;
using System.Runtime.Remoting;

namespace RalneRa.XLL.Registration
{
    class AsyncCallObservable : MBRO, IExcelObservable, IAsyncCallObserver
    {
        object key = new object();
        bool isCompleted;
        object result;
        Exception exception;
        IExcelObserver observer;
        private readonly Action<Exception> reportError;

        public void Completed(object result)
        {
            // Calls that arrive after the subscription was disposed are dropped.
            if (this.IsDisposed)
                return;

            lock (key)
            {
                this.isCompleted = true;
                this.result = result;
                observer?.OnNext(result);
                observer?.OnCompleted();
                RemotingServices.Disconnect(this);
            }
        }

        public void Failed(Exception exception)
        {
            if (this.IsDisposed)
                return;

            lock (key)
            {
                this.isCompleted = true;
                this.exception = exception;
                // Errors are reported even when no observer has subscribed yet.
                this.reportError(exception);
                observer?.OnError(exception);
                observer?.OnCompleted();
                RemotingServices.Disconnect(this);
            }
        }

        public event EventHandler Cancelled;

        public AsyncCallObservable(Action<Exception> reportError)
        {
            this.reportError = reportError;
        }

        public IDisposable Subscribe(IExcelObserver observer)
        {
            lock (key)
            {
                // A late subscriber gets the stored error or result, followed by OnCompleted.
                if (this.isCompleted)
                {
                    if (exception != null)
                    {
                        observer.OnError(exception);
                    }
                    else
                    {
                        observer.OnNext(result);
                    }
                    observer?.OnCompleted();
                }
                else
                {
                    // Only one observer is kept, and a later Subscribe replaces it.
                    this.observer = observer;
                }
            }
            // The subscription handed back is this object, so disposing it disposes the
            // observable.
            return this;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try
            {
                // Exceptions from handlers are swallowed, so disposal never throws because of
                // them.
                Cancelled?.Invoke(this, EventArgs.Empty);
            }
            catch { }
        }
    }
}
