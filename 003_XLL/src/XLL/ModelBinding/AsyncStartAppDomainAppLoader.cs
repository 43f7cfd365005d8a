/*
 * An AppDomainAppLoader that initializes its app proxy on a thread-pool thread through Task.Run,
 * and otherwise passes all dependencies unchanged to the base class.
 */
using Jot;
using Torbenex.Client;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using RalneRa.XLL.Logging;
using RalneRa.XLL.Services;
using System;
using System.Threading.Tasks;
using Thingie.WPF.KeyboardShortcuts;

namespace RalneRa.XLL.ModelBinding
{
    internal class AsyncStartAppDomainAppLoader : AppDomainAppLoader
    {
        public AsyncStartAppDomainAppLoader(ExcelFunctionsRegistrator functionsRegistrator, EventAggregator eventAggregator, BackgroundLogManager runtimeLogManager, ShortcutService shortcutService, DebuggerAccessor debuggerAccessor, IExcelAccessor excelAccessor, IDialogService dialogService, ISyncRunner uiSyncRunner, Tracker tracker) : base(functionsRegistrator, eventAggregator, runtimeLogManager, shortcutService, debuggerAccessor, excelAccessor, dialogService, uiSyncRunner, tracker) { }
        /// <summary>
        /// The returned task finishes when initAction does and carries any exception it throws, so
        /// callers can await it without blocking their own thread.
        /// </summary>
        protected override Task InitProxyAsync(Action initAction) => Task.Run(initAction);
    }
}
