/*
 * Wires methods to named events. EventBinding first asks the data context for a notifier for its
 * event name. If the data context returns null, it falls back to AppEventNotifier, which listens
 * for ModuleEvent messages on the EventAggregator and passes on only those whose name matches.
 * StartSync and StopSync attach and detach the handler. The handler runs the target method through
 * the IEventHandlerHook, optionally inside a transaction.
 */
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Reflection;

namespace RalneRa.Apps
{
    public sealed class AppEventNotifier : IEventNotifier2
    {
        private readonly string eventName;
        private readonly Subscription subscription;

        public AppEventNotifier(EventAggregator aggregator, string eventName)
        {
            this.eventName = eventName;
            // The subscription is held so Dispose can cancel it. Without that, the aggregator
            // would keep delivering events.
            this.subscription = aggregator.Subscribe<EventData>(ModuleBase.ModuleEvent, HandleEventAggregatorEvent);
        }

        public event EventHandler<NotificationEventArgs2> Occurred;

        public void HandleEventAggregatorEvent(EventData wed)
        {
            // Names are compared by exact, case-sensitive string equality.
            if (eventName == wed.EventName)
                Occurred?.Invoke(this, new NotificationEventArgs2(wed.Parameter));
        }

        public void Dispose()
        {
            subscription.Cancel();
        }

        /// <summary>
        /// Raises the static WorkbookEventOccured event for whoever subscribed to it. Instance
        /// notifiers are not involved.
        /// </summary>
        static public void HandleEvent(EventData eventData)
        {
            WorkbookEventOccured?.Invoke(null, eventData);
        }

        static public event EventHandler<EventData> WorkbookEventOccured;
    }

    


    class EventBinding : IBinding
    {
        private readonly IDataContext dataContext;
        private readonly IEventHandlerHook hook;
        private readonly EventAggregator eventAggregator;
        private readonly string eventName;
        private readonly IBindable target;
        private readonly MethodInfo method;
        private readonly bool autoTransaction;
        private readonly IRalneRaLogger logger;
        /// <summary>
        /// Set by InitializeDataAsync, which has to run before StartSync or StopSync, because both
        /// dereference it.
        /// </summary>
        private IEventNotifier2 notifier;

        public EventBinding(IDataContext dataContext, EventAggregator eventAggregator, string eventName, IBindable model, MethodInfo method, bool autoTransaction, IEventHandlerHook hook, IRalneRaLogger logger)
        {
            this.dataContext = dataContext;
            this.eventAggregator = eventAggregator;
            this.eventName = eventName;
            this.target = model;
            this.method = method;
            this.autoTransaction = autoTransaction;
            this.hook = hook;
            this.logger = logger;
        }

        public async Task InitializeDataAsync(CancellationToken cancellationToken)
        {
            try
            {
                notifier = await dataContext.GetNotifierAsync(eventName, cancellationToken);
                if (notifier == null)
                    notifier = new AppEventNotifier(eventAggregator, eventName);

            }
            catch (Exception ex)
            {
                // The error is logged with the event name and then rethrown, so the caller still
                // sees the failure.
                logger.Error("Failed to start event handler '" + eventName + "'", ex);
                throw;
            }
        }

        /// <summary>
        /// Because this is async void, nothing awaits it. Every exception is therefore caught and
        /// logged here.
        /// </summary>
        private async void NotifierOccurred(object sender, NotificationEventArgs2 e)
        {
            try
            {
                AsyncHelper.CaptureContext();
                // Without autoTransaction, NonTransaction.Instance stands in, so the using block
                // below works the same either way. The transaction is disposed once the method has
                // been processed.
                var tran = autoTransaction ? await dataContext.BeginTransactionAsync(CancellationToken.None) : NonTransaction.Instance;
                using (tran)
                {
                    hook.Process(method, target, e.Parameter);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error while running event handler for event '" + eventName + "'.", ex);
            }
        }

        public void StopSync()
        {
            // The handler is detached before disposing, so no event arrives during or after
            // disposal. Dispose errors are only logged at debug level.
            notifier.Occurred -= NotifierOccurred;
            try
            {
                notifier.Dispose();
            }
            catch(Exception x)
            {
                logger.Debug($"Error while disposing of EventNotifier '{notifier}'. Message: {x.Message}.");
            }
        }

        public void StartSync()
        {
            notifier.Occurred += NotifierOccurred;
        }
    }


}
