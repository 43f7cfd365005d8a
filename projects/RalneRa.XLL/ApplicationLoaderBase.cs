using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Jot;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using RalneRa.Runtime.Library.Licensing;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.XLL;
using RalneRa.XLL.COM;
using RalneRa.XLL.Logging;
using RalneRa.XLL.ModelBinding;
using RalneRa.XLL.Registration;
using RalneRa.XLL.Ribbons;
using RalneRa.XLL.Services;
using RalneRa.XLL.Tools;
using Thingie.WPF.KeyboardShortcuts;

namespace RalneRa.Runtime.Library
{
    /// <summary>
    /// Loads one app: creates its proxy, hands it the host's services, registers its functions, forwards its events and
    /// hosts its ribbon. Subclasses decide where the app runs.
    /// </summary>
    internal abstract class ApplicationLoaderBase
    {
        private readonly ExcelFunctionsRegistrator functionsRegistrator;
        private readonly EventAggregator eventAggregator;
        private readonly BackgroundLogManager runtimeLogManager;
        private readonly ShortcutService shortcutService;
        private readonly DebuggerAccessor debuggerAccessor;
        private readonly IExcelAccessor excelAccessor;
        private readonly IDialogService dialogService;
        private readonly ISyncRunner uiSyncRunner;
        private readonly Tracker tracker;
        private readonly List<IDisposable> disposables = new List<IDisposable>();
        private ApplicationStartInfo startInfo;
        private ApplicationProxy proxy;
        private IBoundaryChecker boundaryChecker;
        private Subscription eventSubscription;
        private IDebuggerAPI debugger;
        private RibbonAdapter ribbon;

        protected ApplicationLoaderBase(ExcelFunctionsRegistrator functionsRegistrator, EventAggregator eventAggregator,
            BackgroundLogManager runtimeLogManager, ShortcutService shortcutService, DebuggerAccessor debuggerAccessor,
            IExcelAccessor excelAccessor, IDialogService dialogService, ISyncRunner uiSyncRunner, Tracker tracker)
        {
            this.functionsRegistrator = functionsRegistrator;
            this.eventAggregator = eventAggregator;
            this.runtimeLogManager = runtimeLogManager;
            this.shortcutService = shortcutService;
            this.debuggerAccessor = debuggerAccessor;
            this.excelAccessor = excelAccessor;
            this.dialogService = dialogService;
            this.uiSyncRunner = uiSyncRunner;
            this.tracker = tracker;
        }

        protected IRalneRaLogger Logger { get; private set; }

        protected ISyncRunner ProxyActionsRunner { get; private set; }

        protected abstract int RunnerProcessId { get; }

        protected abstract ApplicationProxy CreateProxy(ApplicationStartInfo applicationInfo);

        protected abstract ISyncRunner CreateActionsRunner(ApplicationStartInfo applicationInfo);

        protected abstract Task DoUnloadAsync(bool shuttingDown);

        protected virtual Task InitProxyAsync(Action initAction)
        {
            initAction();
            return Task.CompletedTask;
        }

        protected virtual void OnDebuggerAttached(IDebuggerAPI debugger)
        {
        }

        /// <summary>
        /// Creates the app (without starting it) and registers its functions.
        /// </summary>
        public void Initialize(ApplicationStartInfo applicationInfo)
        {
            startInfo = applicationInfo;
            var manifest = applicationInfo.Manifest;
            Logger = runtimeLogManager.GetLogger(manifest.ApplicationId);
            ProxyActionsRunner = CreateActionsRunner(applicationInfo);
            proxy = CreateProxy(applicationInfo);

            if (applicationInfo.AttachDebugger)
            {
                debugger = debuggerAccessor.GetDebugger(applicationInfo.DebuggerChannel);
                debugger.Attach(RunnerProcessId, applicationInfo.SourceCodeLocation);
                OnDebuggerAttached(debugger);
            }

            boundaryChecker = applicationInfo.RootFolderLocation.StoreKind == "Workbook"
                ? RegisterDisposable(new WorkbookBoundaryChecker(excelAccessor, new ByNameWorkbookAccessor(excelAccessor, applicationInfo.RootFolderLocation.StoreName)))
                : (IBoundaryChecker)new GlobalBoundaryChecker();

            var dataStore = RegisterDisposable(new DataStoreWrapperXLL(applicationInfo.DataStore, ProxyActionsRunner));
            var appShortcutService = RegisterDisposable(new AppShortcutService(shortcutService, boundaryChecker, ProxyActionsRunner, runtimeLogManager));
            var contextMenuService = RegisterDisposable(new ContextMenuService(excelAccessor, boundaryChecker, ProxyActionsRunner, proxy));
            var appDialogService = RegisterDisposable(new DialogServiceMbroWrapper(dialogService));
            var licensingServiceProvider = RegisterDisposable(new LicensingServiceProvider(manifest.ApplicationId, tracker, dialogService, applicationInfo.SettingsFolderPath));
            ProxyActionsRunner.Run(() => proxy.InitializeProxy(RuntimeAddin.CurrentVersion, manifest, dataStore, Logger,
                appShortcutService, contextMenuService, appDialogService, licensingServiceProvider), false);

            functionsRegistrator.RegisterFunctions(manifest.Functions.Select(CreateRegistration).ToList());

            eventSubscription = eventAggregator.Subscribe(API.AppEvent, e =>
            {
                if (e.EndpointId == applicationInfo.EndpointId)
                    ScheduleProxyAction(p => p.SendEvent(new EventData(e.EventName, e.Parameter)), $"Send event '{e.EventName}'");
            });
        }

        /// <summary>
        /// Starts the app and shows its ribbon.
        /// </summary>
        public async Task LoadAsync()
        {
            await InitProxyAsync(() => proxy.Start());

            RibbonProxy ribbonProxy = null;
            if (await ProxyActionsRunner.EvalAsync(() => proxy.TryGetRibbon(out ribbonProxy)))
            {
                ribbon = RegisterDisposable((RibbonAdapter)Activator.CreateInstance(typeof(RibbonAdapter), true));
                ribbon.Initialize(startInfo.Manifest.ApplicationId, ribbonProxy, ProxyActionsRunner, boundaryChecker, proxy, runtimeLogManager);
                await ribbon.UpdateAsync();
                uiSyncRunner.Run(() => ExcelComAddInHelper.LoadComAddIn(ribbon));
            }
        }

        public async Task UnloadAsync(bool graceful)
        {
            eventSubscription?.Cancel();
            if (!graceful)
                functionsRegistrator.UnregisterFunctions(startInfo.Manifest.Functions.Select(f => f.Name));
            TryDo(() => ribbon?.Close(), "Close ribbon");

            await DoUnloadAsync(graceful);

            DetachDebugger();
            disposables.ForEach(d => TryDo(d.Dispose, $"Dispose {d}"));
            (ProxyActionsRunner as IDisposable)?.Dispose();
        }

        public bool TryGetConfig(out CustomControlConfig config)
        {
            CustomControlConfig result = null;
            var found = ProxyActionsRunner.Eval(() => proxy.TryGetConfig(out result));
            config = result;
            return found;
        }

        protected T RegisterDisposable<T>(T disposable) where T : IDisposable
        {
            disposables.Add(disposable);
            return disposable;
        }

        protected void ScheduleProxyAction(Action<ApplicationProxy> action, string description)
        {
            ProxyActionsRunner.Enqueue(() => TryDo(() => action(proxy), description), false);
        }

        protected Task RunProxyActionAsync(Action<ApplicationProxy> action)
        {
            return ProxyActionsRunner.RunAsync(() => action(proxy), false);
        }

        protected void DetachDebugger()
        {
            TryDo(() => debugger?.Detach(), "Detach debugger");
            debugger = null;
        }

        protected void TryDo(Action action, string step)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed step '{step}' of app '{startInfo.Manifest.ApplicationId}'", ex);
            }
        }

        protected async Task TryDoAsync(Func<Task> action, string step)
        {
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed step '{step}' of app '{startInfo.Manifest.ApplicationId}'", ex);
            }
        }

        private ExcelFunctionRegistration CreateRegistration(FunctionManifestEntry function)
        {
            var parameters = function.Arguments.Select(a => Expression.Parameter(a.Type)).ToArray();
            Func<object[], object> call = args => CallFunction(function, args);
            var arguments = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            var @delegate = Expression.Lambda(Expression.Invoke(Expression.Constant(call), arguments), parameters).Compile();

            return new ExcelFunctionRegistration(@delegate,
                new ExcelFunctionAttribute { Name = function.Name, Description = function.Description, IsVolatile = function.IsVolatile },
                function.Arguments.Select(a => new ExcelArgumentAttribute { Name = a.Name, Description = a.Description }));
        }

        private object CallFunction(FunctionManifestEntry function, object[] arguments)
        {
            try
            {
                switch (function.Kind)
                {
                    case FunctionKind.Async:
                        return ExcelAsyncUtil.Observe(function.Name, arguments, () =>
                        {
                            var observable = new AsyncCallObservable(ex => Logger.Error($"Function '{function.Name}' failed", ex));
                            ScheduleProxyAction(p => p.CallAsyncFunction(function.ContainingTypeName, function.MethodName, arguments, observable), $"Call function '{function.Name}'");
                            return observable;
                        });
                    case FunctionKind.Observable:
                        return ExcelAsyncUtil.Observe(function.Name, arguments, () =>
                        {
                            var adapter = new ExcelDnaObservableAdapter(ex => Logger.Error($"Function '{function.Name}' failed", ex), uiSyncRunner, ProxyActionsRunner);
                            ScheduleProxyAction(p => p.CallObservableFunction(function.ContainingTypeName, function.MethodName, arguments, adapter), $"Call function '{function.Name}'");
                            return adapter;
                        });
                    default:
                        return ProxyActionsRunner.Eval(() => proxy.CallFunction(function.ContainingTypeName, function.MethodName, arguments));
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Function '{function.Name}' failed", ex);
                return ExcelError.ExcelErrorValue;
            }
        }
    }
}
