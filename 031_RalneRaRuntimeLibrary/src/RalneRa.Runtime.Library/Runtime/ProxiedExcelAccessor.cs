/*
 * Decorates another IExcelAccessor so that each Excel Application object handed to a caller first
 * goes through SyndicatedAsyncEventsExcelPIAProxy.Wrap with the stored dispatcher, locator and
 * sync runner. The property and the three execution methods all delegate to the inner accessor.
 * For the callback-based methods, the wrapping happens inside the callback, so it takes place
 * whenever the inner accessor actually runs that callback, not when the call is made.
 */
using System;

using ExcelApplication = Microsoft.Office.Interop.Excel.Application;
using RalneRa.Apps.Contract;

namespace RalneRa.Runtime.Library
{
    /// <summary>
    /// This class wraps an IExcelAccessor so that the Excel application it hands out
    /// is wrapped in a proxy that dispatches Excel events.
    /// </summary>
    internal class ProxiedExcelAccessor : IExcelAccessor
    {
        private readonly IExcelAccessor inner;
        private readonly IExcelEventsDispatcher eventsDispatcher;
        private readonly ExcelObjectLocator locator;
        private readonly ISyncRunner syncRunner;

        public ProxiedExcelAccessor(IExcelAccessor inner, IExcelEventsDispatcher eventsDispatcher, ExcelObjectLocator locator, ISyncRunner syncRunner)
        {
            this.inner = inner;
            this.eventsDispatcher = eventsDispatcher;
            this.locator = locator;
            this.syncRunner = syncRunner;
        }

        /// <summary>
        /// Wrap is called again on every read of this property.
        /// </summary>
        public ExcelApplication Application => Wrap(inner.Application);

        public void Enqueue(Action<ExcelApplication> action, bool runImmediatelyIfPossible)
        {
            inner.Enqueue(a => action(Wrap(a)), runImmediatelyIfPossible);
        }

        public T Eval<T>(Func<ExcelApplication, T> func)
        {
            return inner.Eval<T>(a => func(Wrap(a)));
        }

        public void Run(Action<ExcelApplication> action)
        {
            inner.Run(a => action(Wrap(a)));
        }
        
        private ExcelApplication Wrap(ExcelApplication a)
        {
            // The cast back to ExcelApplication depends on the proxy being built for the type
            // passed in here.
            return (ExcelApplication) SyndicatedAsyncEventsExcelPIAProxy.Wrap(a, eventsDispatcher, locator, typeof(ExcelApplication), syncRunner);
        }
    }
}
