using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using RalneRa.Tools;

namespace RalneRa.Runtime.Library
{
    /// <summary>
    /// The host's handle on an app. Lives where the app runs (its AppDomain or the runner process),
    /// creates the app from its manifest and hands the host's calls to it.
    /// </summary>
    public abstract class ApplicationProxy : MBRO
    {
        private IApp app;
        private Assembly appAssembly;
        private ApplicationManifest manifest;
        private IRalneRaLogger logger;

        protected abstract ISyncRunner SyncRunner { get; }

        protected abstract void CreateExcelAccessors(out IExcelAccessor excelAccessor, out IWorkbookAccessor workbookAccessor);

        public event EventHandler Unloaded;

        public void InitializeProxy(Version hostVersion, ApplicationManifest manifest, IDataStore dataStore, IRalneRaLogger logger,
            IShortcutService shortcutService, IContextMenuService contextMenuService, IDialogService dialogService,
            ILicensingServiceProvider licensingServiceProvider)
        {
            this.manifest = manifest;
            this.logger = logger;
            CreateExcelAccessors(out var excelAccessor, out var workbookAccessor);
            var assemblyLoader = new AppAssemblyLoader(manifest, dataStore);
            appAssembly = assemblyLoader.GetAssembly(Path.GetFileNameWithoutExtension(manifest.MainAssembly));

            var appType = appAssembly.ExportedTypes.Single(t => typeof(IApp).IsAssignableFrom(t) && !t.IsAbstract);
            var host = new AppHost
            {
                Logger = logger,
                AssemblyLoader = assemblyLoader,
                LicensingServiceProvider = licensingServiceProvider,
                ShortcutService = shortcutService,
                ContextMenuService = contextMenuService,
                DialogService = dialogService,
                SyncRunner = SyncRunner,
                DataStore = dataStore,
                ExcelAccessor = excelAccessor,
                WorkbookAccessor = workbookAccessor,
                Version = hostVersion
            };
            app = (IApp)Activator.CreateInstance(appType, host);
        }

        public void Start() => app.Start();

        public object CallFunction(string containingTypeName, string functionName, object[] arguments)
        {
            return app.CallFunction(containingTypeName, functionName, WithCancellationToken(containingTypeName, functionName, arguments, CancellationToken.None));
        }

        public void CallAsyncFunction(string containingTypeName, string functionName, object[] arguments, IAsyncCallObserver observer)
        {
            try
            {
                var cancellation = new CancellationRelay();
                observer.Cancelled += cancellation.Cancel;
                var task = (Task<object>)app.CallFunction(containingTypeName, functionName, WithCancellationToken(containingTypeName, functionName, arguments, cancellation.Token));
                task.ContinueWith(t =>
                {
                    if (t.Status == TaskStatus.RanToCompletion)
                        observer.Completed(t.Result);
                    else
                        observer.Failed(t.Exception?.InnerException ?? new OperationCanceledException());
                });
            }
            catch (Exception ex)
            {
                observer.Failed(ex);
            }
        }

        public void CallObservableFunction(string containingTypeName, string functionName, object[] arguments, IExcelDnaObservableAdapter observer)
        {
            var stream = (IValueStream)CallFunction(containingTypeName, functionName, arguments);
            observer.SetResultObservable(new ObservableMbroWrapper(stream));
        }

        public void SendEvent(EventData applicationEvent) => app.HandleEvent(applicationEvent);

        public bool TryGetConfig(out CustomControlConfig config)
        {
            var ui = app.GetConfigUI();
            config = ui == null ? null : new CustomControlConfig(manifest.ApplicationId, ui);
            return config != null;
        }

        public bool TryGetRibbon(out RibbonProxy ribbonProxy)
        {
            var ribbon = app.GetRibbon();
            ribbonProxy = ribbon == null ? null : new RibbonProxy(ribbon);
            return ribbonProxy != null;
        }

        public Stream GetResourceStream(string resourceName) => appAssembly.GetManifestResourceStream(resourceName);

        /// <summary>
        /// Starts the unload process and eventually calls <see cref="Unload"/>
        /// </summary>
        public virtual void StartUnload()
        {
            SyncRunner.Enqueue(Unload, false);
        }

        public virtual void Unload()
        {
            TryDo(() => app?.Stop(), "Stop app");
            Unloaded?.Invoke(this, EventArgs.Empty);
        }

        protected void TryDo(Action action, string step)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                logger?.Error($"Failed step '{step}'", ex);
            }
        }

        private object[] WithCancellationToken(string containingTypeName, string functionName, object[] arguments, CancellationToken token)
        {
            var parameters = appAssembly.GetType(containingTypeName).GetMethod(functionName).GetParameters();
            return parameters.Length == arguments.Length + 1 && parameters.Last().ParameterType == typeof(CancellationToken)
                ? arguments.Concat(new object[] { token }).ToArray()
                : arguments;
        }

        private class AppHost : IAppHost
        {
            public IRalneRaLogger Logger { get; set; }
            public IAssemblyLoader AssemblyLoader { get; set; }
            public ILicensingServiceProvider LicensingServiceProvider { get; set; }
            public IShortcutService ShortcutService { get; set; }
            public IContextMenuService ContextMenuService { get; set; }
            public IDialogService DialogService { get; set; }
            public ISyncRunner SyncRunner { get; set; }
            public IDataStore DataStore { get; set; }
            public IExcelAccessor ExcelAccessor { get; set; }
            public IWorkbookAccessor WorkbookAccessor { get; set; }
            public Version Version { get; set; }
        }

        /// <summary>
        /// Loads the app's assemblies from its data store, checking them against the hashes in its manifest.
        /// </summary>
        private class AppAssemblyLoader : IAssemblyLoader
        {
            private readonly ApplicationManifest manifest;
            private readonly IDataStore dataStore;
            private readonly Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();

            public AppAssemblyLoader(ApplicationManifest manifest, IDataStore dataStore)
            {
                this.manifest = manifest;
                this.dataStore = dataStore;
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) => GetAssembly(new AssemblyName(e.Name).Name);
            }

            public Assembly GetAssembly(string name)
            {
                if (assemblies.TryGetValue(name, out var assembly))
                    return assembly;

                var file = name + ".dll";
                if (!dataStore.FileExists(file))
                    return null;

                var bytes = dataStore.ReadAsBytes(file);
                if (manifest.DllFilesCollection != null && !manifest.DllFilesCollection.VerifyFileHash(file, bytes))
                    throw new InvalidOperationException($"The file '{file}' of app '{manifest.ApplicationId}' doesn't match its manifest.");

                return assemblies[name] = Assembly.Load(bytes);
            }
        }

        private class CancellationRelay : MBRO
        {
            private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

            public CancellationToken Token => cancellation.Token;

            public void Cancel(object sender, EventArgs e) => cancellation.Cancel();
        }

        private class ObservableMbroWrapper : MBRO, IObservable<object>
        {
            private readonly IObservable<object> inner;

            public ObservableMbroWrapper(IObservable<object> inner)
            {
                this.inner = inner;
            }

            public IDisposable Subscribe(IObserver<object> observer) => new SubscriptionMbroWrapper(inner.Subscribe(observer));
        }

        private class SubscriptionMbroWrapper : MBRO
        {
            private readonly IDisposable inner;

            public SubscriptionMbroWrapper(IDisposable inner)
            {
                this.inner = inner;
            }

            protected override void Dispose(bool disposing) => inner.Dispose();
        }
    }
}
