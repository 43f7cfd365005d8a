/*
 * Loads an app in a separate runner process and talks to it over .NET remoting IPC. CreateProxy
 * starts the runner with a unique channel name and the Excel process id, and waits for a named
 * event to be signaled. It then connects to the runner's IProcessProxy and passes it Excel's
 * window handle, the app's root location and an events dispatcher. Calls into the proxy run
 * through a DebuggerDeadlockPreventSyncRunner over a dedicated dispatcher thread, which also
 * receives the debugger API once a debugger attaches.
 */
using Jot;
using Torbenex.Client;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using RalneRa.Runtime.Library;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.XLL.Logging;
using RalneRa.XLL.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Thingie.WPF.KeyboardShortcuts;

namespace RalneRa.XLL.ModelBinding
{
    internal class ProcessAppLoader : ApplicationLoaderBase
    {

        Process process;
        readonly BackgroundLogManager runtimeLogManager;
        readonly IExcelAccessor excelAccessor;
        readonly ISyncRunner uiSyncRunner;

        /// <summary>
        /// Each app gets its own STA dispatcher thread, wrapped so that debugger pauses during
        /// synchronous calls are resumed automatically.
        /// </summary>
        protected override ISyncRunner CreateActionsRunner(ApplicationStartInfo applicationInfo)
        {
            return new DebuggerDeadlockPreventSyncRunner(new OwnDispatcherSyncRunner(applicationInfo.SourceCodeLocation), runtimeLogManager);
        }

        public ProcessAppLoader(ExcelFunctionsRegistrator functionsRegistrator, EventAggregator eventAggregator, BackgroundLogManager runtimeLogManager, ShortcutService shortcutService, DebuggerAccessor debuggerAccessor, IExcelAccessor excelAccessor, IDialogService dialogService, ISyncRunner uiSyncRunner, Tracker tracker) : base(functionsRegistrator, eventAggregator, runtimeLogManager, shortcutService, debuggerAccessor, excelAccessor, dialogService, uiSyncRunner, tracker)
        {
            this.runtimeLogManager = runtimeLogManager;
            this.excelAccessor = excelAccessor;
            this.uiSyncRunner = uiSyncRunner;
        }

        protected override ApplicationProxy CreateProxy(ApplicationStartInfo applicationInfo)
        {
            // The GUID suffix makes the name unique per load, for example MyApp_ followed by 32
            // hex digits, and it serves as both the event name and the IPC port name.
            var binderUrl = $"{applicationInfo.Manifest.ApplicationId}_{Guid.NewGuid():n}";
            // Created before the runner starts, unsignaled and auto-reset.
            var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, binderUrl);

            var processStartInfo = new ProcessStartInfo();
            // The runner executable sits next to the add-in's .xll, with a suffix that matches
            // Excel's bitness, for example RalneRa.Apps.Runner64.exe.
            processStartInfo.FileName = Path.Combine(Path.GetDirectoryName(ExcelDna.Integration.ExcelDnaUtil.XllPath), $"RalneRa.Apps.Runner{(Environment.Is64BitProcess ? "64" : "32")}.exe");
            // The arguments are the channel name and this process's id.
            processStartInfo.Arguments = $"{binderUrl} {Process.GetCurrentProcess().Id}";
            processStartInfo.UseShellExecute = false;
            processStartInfo.CreateNoWindow = true;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Logger.Trace("Starting runner process. Command: (" + processStartInfo.FileName + " " + processStartInfo.Arguments + ")");

            process = Process.Start(processStartInfo);

            // A false result means the runner exited or did not signal within the wait window.
            var started = Spinwait(process, waitHandle);
            if (!started)
                throw new ApplicationException("Runner process failed to start in a timely manner.");
            {
                IProcessProxy proxy = (IProcessProxy)Activator.GetObject(typeof(IProcessProxy), $"ipc://{binderUrl}/{nameof(IProcessProxy)}");

                {
                    var mainWindowHanle = excelAccessor.Eval(app => new IntPtr(app.Hwnd));
                    // A root location stored in a workbook is bound to that workbook by name, and
                    // any other store kind follows the active workbook.
                    var workbookAccessor = applicationInfo.RootFolderLocation.StoreKind == "Workbook" ? (IWorkbookAccessor)new ByNameWorkbookAccessor(excelAccessor, applicationInfo.RootFolderLocation.StoreName) : new ActiveWorkbookAccessor(excelAccessor);
                    // The dispatcher is registered for disposal with this loader, and it registers
                    // whatever it creates the same way.
                    var excelEventsDispatcher = RegisterDisposable(new ExcelEventsDispatcher(excelAccessor, workbookAccessor, uiSyncRunner, ProxyActionsRunner, x => RegisterDisposable(x)));
                    proxy.InitializeServices(mainWindowHanle, applicationInfo.RootFolderLocation, excelEventsDispatcher);
                }
                return (ApplicationProxy)proxy;
            }

        }

        /// <summary>
        /// Waits up to 100 rounds of 100 ms, about 10 seconds in all, returns true as soon as the
        /// event is set, and returns false early if the process exits.
        /// </summary>
        private static bool Spinwait(Process process, EventWaitHandle waitHandle)
        {
            //busy loop - give the process some time to start
            for (var i = 0; !process.HasExited && i < 100; i++)
                if (waitHandle.WaitOne(100))
                    return true;

            return false;
        }

        protected override Task InitProxyAsync(Action initAction)
        {
            // Queued on the app's own dispatcher thread rather than run inline.
            return ProxyActionsRunner.RunAsync(initAction, false);
        }

        protected override int RunnerProcessId => process.Id;

        /// <summary>
        /// On shutdown the debugger is detached and Unload is only scheduled, so the caller does
        /// not wait on the runner, and otherwise the unload is awaited.
        /// </summary>
        protected override async Task DoUnloadAsync(bool shuttingDown)
        {
            if (shuttingDown)
            {
                this.DetachDebugger();
                ScheduleProxyAction(p => p.Unload(), "Unloading process app without waiting");
            }
            else
                await RunProxyActionAsync(p => p.Unload());
        }

        protected override void OnDebuggerAttached(IDebuggerAPI debugger)
        {
            // The cast below holds only while ProxyActionsRunner is the runner made by
            // CreateActionsRunner.
            base.OnDebuggerAttached(debugger);
            ((DebuggerDeadlockPreventSyncRunner)(ISyncRunner)this.ProxyActionsRunner).DebuggerAPI = debugger;
        }

    }
}
