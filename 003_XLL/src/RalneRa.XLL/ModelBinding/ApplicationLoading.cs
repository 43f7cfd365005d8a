/*
 * Loads an application into its own AppDomain inside the current process and later tears it down.
 * CreateProxy builds the domain, creates the proxy inside it, and hands it Excel's window handle
 * and root folder. The proxy then builds its Excel and workbook accessors from those two values.
 * Unloading asks the proxy to unload before the domain itself is unloaded. ApplicationStartInfo is
 * an immutable bundle of the load settings passed to CreateProxy and CreateActionsRunner.
 */
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using RalneRa.Runtime.Library;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.Tools.Sync;
using RalneRa.XLL.Logging;
using RalneRa.XLL.Services;
using RalneRa.XLL.Tools;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Thingie.WPF.KeyboardShortcuts;

namespace RalneRa.XLL.ModelBinding
{
    internal class AppDomainAppLoader : ApplicationLoaderBase
    {
        private AppDomain appDomain;
        private readonly IExcelAccessor excelAccessor;

        /// <summary>
        /// The application runs in this process rather than a separate one, so the runner's process
        /// id is simply the current process id.
        /// </summary>
        protected override int RunnerProcessId => Process.GetCurrentProcess().Id;

        public AppDomainAppLoader(
            ExcelFunctionsRegistrator functionsRegistrator,
            EventAggregator eventAggregator,
            BackgroundLogManager runtimeLogManager,
            ShortcutService shortcutService,
            DebuggerAccessor debuggerAccessor,
            IExcelAccessor excelAccessor,
            IDialogService dialogService,
            ISyncRunner uiSyncRunner,
            Jot.Tracker tracker) : base(functionsRegistrator, eventAggregator, runtimeLogManager, shortcutService, debuggerAccessor, 
            excelAccessor, dialogService, uiSyncRunner, tracker)
        {
            this.excelAccessor = excelAccessor;
        }

        protected override ApplicationProxy CreateProxy(ApplicationStartInfo applicationInfo)
        {
            var appDomainSetup = new AppDomainSetup()
            {
                ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
            };
            // The GUID in "n" format (32 hex digits, no hyphens) gives each load a distinct domain
            // name, even when the same application is loaded again.
            appDomain = AppDomain.CreateDomain(
                $"Domain_{applicationInfo.Manifest.ApplicationId}_{Guid.NewGuid():n}", AppDomain.CurrentDomain.Evidence, appDomainSetup);

            var appDomainType = typeof(AppDomainAppProxy);
            // The instance is created inside the new domain and unwrapped here, so calls on proxy
            // go into that domain.
            var proxy = (AppDomainAppProxy)appDomain.CreateInstanceAndUnwrap( appDomainType.Assembly.FullName, appDomainType.FullName);

            // The handle is read in the loader's domain and passed as a plain value, so the proxy
            // can build its own accessor from it.
            var excelHwnd = excelAccessor.Eval(e => (IntPtr)e.Hwnd);
            proxy.InitializeServices(excelHwnd, applicationInfo.RootFolderLocation);

            return proxy;
        }

        protected override async Task DoUnloadAsync(bool shuttingDown)
        {
            AsyncHelperDNA.EnsureHasSyncContext();
            // The proxy is unloaded first because it lives in appDomain, and unloading the domain
            // first would leave nothing to call.
            await TryDoAsync(() => RunProxyActionAsync(p => p.Unload()), "Unload proxy");
            // appDomain holds the domain made by the most recent CreateProxy call.
            TryDo(() => AppDomain.Unload(appDomain), "Unload appdomain");
        }




        protected override ISyncRunner CreateActionsRunner(ApplicationStartInfo applicationInfo)
        {
            return new PassthroughSyncRunner();
        }

        private class AppDomainAppProxy : ApplicationProxy
        {
            private IntPtr excelHwnd;
            private Rid rootFolder;
            private SyncContextRunner syncRunner;
            protected override ISyncRunner SyncRunner => syncRunner;

            /// <summary>
            /// Must run before CreateExcelAccessors, because that method reads the handle, folder
            /// and runner stored here.
            /// </summary>
            public void InitializeServices(IntPtr excelHwnd, Rid rootFolderLocation)
            {
                this.excelHwnd = excelHwnd;
                rootFolder = rootFolderLocation;
                 syncRunner = new SyncContextRunner();
            }

            protected override void CreateExcelAccessors(out IExcelAccessor excelAccessor, out IWorkbookAccessor workbookAccessor)
            {
                excelAccessor = new HwndExcelAccessor(excelHwnd, syncRunner).WithRetry();

                // A root folder whose StoreKind is "Workbook" binds to the workbook named by
                // StoreName. Any other kind follows whichever workbook is active.
                workbookAccessor = rootFolder.StoreKind == "Workbook" ? new ByNameWorkbookAccessor(excelAccessor, rootFolder.StoreName) : 
                    (IWorkbookAccessor)new ActiveWorkbookAccessor(excelAccessor);
            }

 


            private class SyncContextRunner : SyncRunnerBase
            {
                /// <summary>
                /// The field initializer runs on the thread that constructs the runner, and posted
                /// actions run on that thread's message loop.
                /// </summary>
                private readonly SynchronizationContext syncContext = new System.Windows.Forms.WindowsFormsSynchronizationContext();

                public SyncContextRunner() : base(null)
                {
                }

                protected override void Enqueue(Action a)
                {
                    // Post is asynchronous, so Enqueue returns before the action runs.
                    syncContext.Post(_ => a(), null);
                }
            }
        }
    }

    public class ApplicationStartInfo
    {
        /// <summary>
        /// The eventsEndpointId argument is exposed as EndpointId, and dataStore is passed sixth
        /// although it is assigned near the end.
        /// </summary>
        public ApplicationStartInfo(ApplicationManifest manifest, Rid rootFolderLocation, string settingsFolderPath, 
            bool synchronousLoad, string eventsEndpointId, IDataStore dataStore, bool attachDebugger, Rid sourceCodeLocation, string debuggerChannel,
            bool runInSeparateProcess)
        {
            Manifest = manifest;
            RootFolderLocation = rootFolderLocation;
            SettingsFolderPath = settingsFolderPath;
            SynchronousLoad = synchronousLoad;
            EndpointId = eventsEndpointId;
            AttachDebugger = attachDebugger;
            SourceCodeLocation = sourceCodeLocation;
            DebuggerChannel = debuggerChannel;
            DataStore = dataStore;
            RunInSeparateProcess = runInSeparateProcess;
        }

        public ApplicationManifest Manifest { get; }
        public Rid RootFolderLocation { get; }
        public string SettingsFolderPath { get; }
        public bool SynchronousLoad { get; }
        public string EndpointId { get; }
        public bool AttachDebugger { get; }
        public Rid SourceCodeLocation { get; }
        public string DebuggerChannel { get; }
        public IDataStore DataStore { get; }
        public bool RunInSeparateProcess { get; }
    }
}
