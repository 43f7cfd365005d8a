/*
 * Builds event sources for Excel objects named by a kind and an id. The target is looked up and
 * wrapped in a direct notifier inside the synchronous runner. That notifier is then layered with
 * decorators that wrap RCW arguments, dispatch through the events runner and wrap the result for
 * MBRO use. Each returned source goes to the registration callback for later disposal. Command
 * buttons get a notifier that detaches when their workbook deactivates and reattaches when that
 * same workbook is activated again.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Vbe.Interop.Forms;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using System;

namespace RalneRa.XLL.Services
{
    public class ExcelEventsDispatcher : MBRO, IExcelEventsDispatcher
    {
        private ExcelObjectLocator locator;
        private readonly ISyncRunner eventsRunner;
        private readonly Action<IDisposable> registerDisposable;
        private readonly ISyncRunner syncRunner;

        public ExcelEventsDispatcher(IExcelAccessor excelAccessor, IWorkbookAccessor workbookAccessor, ISyncRunner syncRunner, ISyncRunner eventsRunner, Action<IDisposable> registerDisposable)
        {
            locator = new ExcelObjectLocator(excelAccessor, workbookAccessor);
            this.eventsRunner = eventsRunner;
            this.registerDisposable = registerDisposable;
            this.syncRunner = syncRunner;
        }

        public IEventSource GetNotifier(string targetKind, string targetId, string eventName)
        {
            IEventSource n = DoGetNofifier(targetKind, targetId, eventName);
            // Decorators wrap innermost first, so the MBRO wrapper ends up outermost and is what
            // the caller receives.
            n = new WrapRcwEventNotifierDecorator(n, locator);
            n = new AsyncEventNotifierDecorator(n, eventsRunner);
            n = new EventNotifierMbroWrapper(n);
            // The cast throws InvalidCastException if the outermost wrapper is not IDisposable.
            registerDisposable((IDisposable)n);
            return n;
        }

        private IEventSource DoGetNofifier(string targetKind, string targetId, string eventName)
        {
            // The lookup and notifier creation happen inside syncRunner.Eval. Type checks go in
            // order Application, Workbook, Worksheet, CommandButton, and any other target yields
            // null.
            var d = syncRunner.Eval(() =>
            {
                object target = locator.FindTarget(targetKind, targetId);
                if (target is Application app) return new DirectEventNotifier(typeof(AppEvents_Event), app, eventName, syncRunner);
                if (target is Workbook wb) return new DirectEventNotifier(typeof(WorkbookEvents_Event), wb, eventName, syncRunner);
                if (target is Worksheet ws) return new DirectEventNotifier(typeof(DocEvents_Event), ws, eventName, syncRunner);
                if (target is CommandButton cb) return new ButtonEventNotifier(typeof(CommandButtonEvents_Event), cb, eventName, syncRunner);
                return null;
            }, true);
            return d;
        }

        private class ButtonEventNotifier : DirectEventNotifier
        {
            private readonly Workbook workbook;
            private readonly ISyncRunner syncRunner;

            public ButtonEventNotifier(Type type, CommandButton button, string eventName, ISyncRunner syncRunner) : base(type, button, eventName, syncRunner)
            {
                this.syncRunner = syncRunner;
                // Two Parent hops are resolved late-bound, and the cast throws if the result is
                // not a Workbook.
                workbook = (Workbook)((dynamic)button).Parent.Parent;
                ((WorkbookEvents_Event)workbook).Deactivate += Workbook_Deactivate;
                ((AppEvents_Event)workbook.Application).WorkbookActivate += Application_WorkbookActivate;
            }

            private void Workbook_Deactivate()
            {
                base.Detach();
            }

            private void Application_WorkbookActivate(Workbook Wb)
            {
                // WorkbookActivate fires for every workbook, so only this button's own workbook
                // reattaches.
                if (Wb != workbook)
                    return;
                base.Attach();
            }

            public override void Dispose()
            {
                try
                {
                    // Unsubscribing runs through syncRunner, and any failure is swallowed so
                    // base.Dispose still runs.
                    syncRunner.Run(() =>
                    {
                        ((WorkbookEvents_Event)workbook).Deactivate -= Workbook_Deactivate;
                        ((AppEvents_Event)workbook.Application).WorkbookActivate -= Application_WorkbookActivate;
                    }, true);
                }
                catch
                {
                }
                base.Dispose();
            }
        }
    }
}
