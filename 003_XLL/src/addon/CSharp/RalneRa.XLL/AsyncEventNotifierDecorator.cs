using System;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library.Excel;

namespace RalneRa.XLL {
    /// <summary>Listens to an event source in one thread and raises the event in the given sync thread.</summary>
    public class AsyncEventNotifierDecorator: IEventSource, IDisposable {
        readonly IEventSource inner;
        readonly ISyncRunner runner;

        /// <summary>
        /// Constructs a new decorator
        /// </summary>
        /// <param name="inner">The source of events, to listen for</param>
        /// <param name="runner">How we enqueue an event invocation onto the right thread</param>
        public AsyncEventNotifierDecorator(IEventSource inner, ISyncRunner runner) {
            this.inner = inner;
            this.runner = runner;
            inner.Occurred += this.InnerOccurred;
        }

        public event EventHandler<EventOccurredEventArgs> Occurred;

        /// <summary>Occurs when event is raised by the inner source of events. This call comes from a different thread. </summary>
        private void InnerOccurred(object sender, EventOccurredEventArgs e) {
            this.runner.Enqueue(() => this.Occurred?.Invoke(sender, e), successCallBack: false);
        }

        public void Dispose() {
            this.inner.Occurred -= InnerOccurred;
            ((IDisposable)this.inner).Dispose();
        }
    }
}
