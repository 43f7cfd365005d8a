/*
 * Keeps one loader per application start info: it creates loaders from the container's manifests,
 * starts them, follows applications being added or removed, and unloads all of them on dispose.
 * Initialize loads the apps and refreshes IntelliSense once. StartApps then starts each loader and
 * subscribes to the container's add and remove events, so it must be called after Initialize. The
 * loaders dictionary is shared by every step, and the sequence task makes an addition wait for the
 * latest removal.
 */
using ExcelDna.Integration;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using RalneRa.Runtime.Library;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.XLL.Logging;
using RalneRa.XLL.ModelBinding;
using RalneRa.XLL.Services;
using RalneRa.XLL.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jot;
using Thingie.WPF.KeyboardShortcuts;

namespace RalneRa.XLL {
    /// <summary>
    /// Responsible for loading, starting, shutting down apps
    /// </summary>
    sealed class ApplicationsManager: IDisposable {
        private readonly IRalneRaLogger logger;
        readonly DnaExcelAccessor excelAccessor;
        private readonly BackgroundLogManager runtimeLogManager;
        private readonly ShortcutService shortcutService;
        private readonly DebuggerAccessor debuggerAccessor;
        private readonly IDialogService dialogService;
        /// <summary>
        /// An entry is removed when its start fails or its unload finishes, so GetConfigurations
        /// and Dispose only see the loaders that remain.
        /// </summary>
        readonly Dictionary<ApplicationStartInfo, ApplicationLoaderBase> loaders = new Dictionary<ApplicationStartInfo, ApplicationLoaderBase>();
        /// <summary>
        /// Holds the latest removal task, which starts out completed so that the first addition
        /// does not wait. Each removal overwrites it, so an addition waits only for the most recent
        /// removal.
        /// </summary>
        Task sequence = Task.CompletedTask;
        private readonly ISyncRunner syncRunner;
        private readonly Tracker tracker;
        readonly ExcelFunctionsRegistrator functionsRegistrator;
        readonly IApplicationsContainer appsContainer;
        private readonly EventAggregator eventAggregator;

        public ApplicationsManager(
            IApplicationsContainer appsContainer,
            EventAggregator eventAggregator,
            DnaExcelAccessor excelAccessor,
            BackgroundLogManager runtimeLogManager,
            ShortcutService shortcut,
            DebuggerAccessor debuggerAccessor,
            IDialogService dialogService,
            ISyncRunner syncRunner,
            Tracker tracker) {

            this.logger = runtimeLogManager.GetLogger(nameof(ApplicationsManager));

            this.appsContainer = appsContainer;
            // A single registrator is passed to every loader and is disposed in Dispose.
            this.functionsRegistrator = new ExcelFunctionsRegistrator(syncRunner, runtimeLogManager);
            this.syncRunner = syncRunner;
            this.tracker = tracker;
            this.runtimeLogManager = runtimeLogManager;

            this.debuggerAccessor = debuggerAccessor;
            this.eventAggregator = eventAggregator;
            this.excelAccessor = excelAccessor;
            this.shortcutService = shortcut;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// A manifest that fails to load is logged and skipped, so one bad app does not stop the
        /// others.
        /// </summary>
        public void Initialize(){
            // load but don't start apps!
            foreach (var manifest in this.appsContainer.GetManifests()) {
                this.TryLoadApplication(manifest);
            }

            // it doesn't matter when functions are loaded. Do it once all apps have loaded to save some refresh time
            this.UpdateExcelFunctions(recalculate: false);
        }

        public void StartApps(){
            // now start
            this.loaders.ToList().ForEach(kvp => StartApp(kvp.Key,kvp.Value));

            this.appsContainer.ApplicationAdded += async (s, e) => {
                AsyncHelperDNA.EnsureHasSyncContext();
                // Waits for any pending unload, so an app that is removed and then added again is
                // unloaded before it is reloaded.
                await this.sequence;
                var app = this.TryLoadApplication(e.ApplicationInfo);
                // Starts the app only if the Option holds a loader, meaning loading succeeded.
                app.Do(loadedApp => StartApp(e.ApplicationInfo, loadedApp));
                this.UpdateExcelFunctions(e.ShouldRecalculate);
            };
            this.appsContainer.ApplicationRemoved += (s,e) => {
                // The task is also given to the event args, so the code that raised the event can
                // await the unload. The continuation refreshes the functions whether the unload
                // succeeded or faulted.
                this.sequence = e.RemovalTask = this.UnloadApplicationAsync(e.ApplicationInfo)
                                                .ContinueWith(t => {
                                                    this.UpdateExcelFunctions(e.ShouldRefreshFunctions);
                                                });
            };
        }

        /// <summary>
        /// Uses async void and catches its own exceptions, so a failed LoadAsync is logged and its
        /// loader is dropped instead of being rethrown.
        /// </summary>
        private async void StartApp(ApplicationStartInfo info, ApplicationLoaderBase app) {
            try {
                await app.LoadAsync();
            } catch (Exception ex) {
                this.loaders.Remove(info);
                this.logger.Error("Failed to start application " + info.Manifest.ApplicationId, ex);
            }
        }

        private ApplicationLoaderBase CreateApplicationLoader(ApplicationStartInfo applicationInfo) {
            // A separate process takes precedence: if both RunInSeparateProcess and
            // SynchronousLoad are true, a ProcessAppLoader is created.
            if(applicationInfo.RunInSeparateProcess)
                return new ProcessAppLoader(this.functionsRegistrator, this.eventAggregator, this.runtimeLogManager,
                                            this.shortcutService, this.debuggerAccessor, this.excelAccessor,
                                            this.dialogService,
                                            this.syncRunner, this.tracker);
            else if(applicationInfo.SynchronousLoad)
                return new AppDomainAppLoader(this.functionsRegistrator,this.eventAggregator, this.runtimeLogManager,
                                              this.shortcutService, this.debuggerAccessor, this.excelAccessor,
                                              this.dialogService,
                                              this.syncRunner, this.tracker);
            else 
                return new AsyncStartAppDomainAppLoader(this.functionsRegistrator,this.eventAggregator, this.runtimeLogManager,
                                                        this.shortcutService, this.debuggerAccessor, this.excelAccessor,
                                                        this.dialogService,
                                                        this.syncRunner, this.tracker);
        }

        private Option<ApplicationLoaderBase> TryLoadApplication(ApplicationStartInfo applicationInfo) {
            try {
                var loader = CreateApplicationLoader(applicationInfo);
                AsyncHelperDNA.EnsureHasSyncContext();
                // The sync context is ensured first, because Initialize may register functions.
                loader.Initialize(applicationInfo); // may raise some functions
                // Assigning through the indexer replaces any existing loader for the same start
                // info and does not throw.
                this.loaders[applicationInfo] = loader;
                return loader;
            } catch (Exception ex) {
                this.logger.Error($"Failed to load application from {applicationInfo}", ex);
                return None.Value;
            }
        }

        private async Task UnloadApplicationAsync(ApplicationStartInfo application) {
            if (this.loaders.TryGetValue(application, out var loader)) {
                AsyncHelperDNA.EnsureHasSyncContext();
                // Removal from the dictionary is done in ContinueWith, so it happens even when the
                // unload faults. An unknown application does nothing.
                await loader.UnloadAsync(graceful: false).ContinueWith(t => this.loaders.Remove(application));
            }
        }

        private void UpdateExcelFunctions(bool recalculate) {
            // this method is sync. If applications are running on a different thread posting messages, there are synchronization issues
            // (changing workbook structure while recalc).
            // Executing in an async manner should be better.
            this.functionsRegistrator.RefreshIntellisense();

            // Initialize passes false here, so no recalculation happens at startup. Added and
            // removed apps pass the flag from their event args.
            if (recalculate) {
                this.functionsRegistrator.Recalculate();
            }
        }

        /// <summary>
        /// iterates apps and gets configurations
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CustomControlConfig> GetConfigurations(){
            var result = new List<CustomControlConfig>();

            // Each loader is queried inside its own try block, so one failing app still lets the
            // others return their configs. If no loader has a config, the list is empty.
            foreach (var kvp in this.loaders) {
                try {
                    if (kvp.Value.TryGetConfig(out var config)) {
                        result.Add(config);
                    }
                }
                catch (Exception ex) {
                    logger?.Error("Error while loading config for application with Id: " + kvp.Key.Manifest.ApplicationId, ex);
                }
            }

            return result;
        }

        public void Dispose() {
            var tasks = new List<Task>();
            foreach (var app in this.loaders.Values) {
                // All unloads are started before any of them is awaited, so they run concurrently.
                // They use graceful: true, unlike the removal path, which passes false.
                tasks.Add(app.UnloadAsync(graceful: true));
            }

            // If any unload faults, WaitAll throws once all tasks have finished, and the
            // registrator disposal and dictionary clear below are skipped.
            Task.WaitAll(tasks.ToArray());
            functionsRegistrator.Dispose();

            this.loaders.Clear();
        }
    }
}
