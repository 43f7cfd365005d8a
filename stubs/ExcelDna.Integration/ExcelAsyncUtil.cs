// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// macros queued onto Excel's main thread (the stand-in's "Excel" thread, see ExcelDnaStandIn) and observable functions,
// which answer #N/A until their observable has produced a value and then its latest value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelDna.Integration
{
    public delegate void ExcelAction();

    public delegate IExcelObservable ExcelObservableSource();

    public interface IExcelObserver
    {
        void OnCompleted();
        void OnError(Exception exception);
        void OnNext(object value);
    }

    public interface IExcelObservable
    {
        IDisposable Subscribe(IExcelObserver observer);
    }

    public static class ExcelAsyncUtil
    {
        private static readonly Dictionary<string, ObservedTopic> topics = new Dictionary<string, ObservedTopic>();

        public static void QueueAsMacro(ExcelAction action)
        {
            ExcelDnaStandIn.MainThread.Post(() => action());
        }

        public static object Observe(string callerFunctionName, object callerParameters, ExcelObservableSource observableSource)
        {
            var parameters = callerParameters is object[] array ? array : new[] { callerParameters };
            var key = callerFunctionName + "(" + string.Join(",", parameters.Select(p => p?.ToString())) + ")";
            ObservedTopic topic;
            lock (topics)
            {
                if (!topics.TryGetValue(key, out topic))
                {
                    topics[key] = topic = new ObservedTopic();
                    topic.Subscription = observableSource().Subscribe(topic);
                }
            }
            return topic.Value;
        }

        private class ObservedTopic : IExcelObserver
        {
            public IDisposable Subscription;

            public object Value { get; private set; } = ExcelError.ExcelErrorNA;

            public void OnCompleted()
            {
            }

            public void OnError(Exception exception)
            {
                Value = ExcelError.ExcelErrorValue;
            }

            public void OnNext(object value)
            {
                Value = value;
            }
        }
    }
}
