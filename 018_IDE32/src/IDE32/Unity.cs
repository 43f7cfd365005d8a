/*
 * Builds the Unity dependency-injection container that wires up the IDE, sets up logging and sets
 * up persisted UI and settings state. It first routes all NLog output to an in-memory log
 * collector and to a file, and sends Trace and Console output into that same logger. It then
 * registers services. Most are container-lifetime singletons, and factories hand-wire the ones
 * with custom constructors. A Jot Tracker restores and saves window geometry, settings and proxy
 * credentials in a JSON store. The order matters: the shared dispatcher sync runner exists before
 * logging starts, and ISyncRunner is registered before the eager resolve of IRuntimeClientAPI.
 * That resolve pulls in the Excel accessor.
 */
namespace RalneRa
{
    using System.Runtime.InteropServices;
    using System;
    using System.Linq;
    using System.Windows;
    using Jot;
    using Jot.Configuration;
    using Jot.Storage;
    using Unity;
    using Unity.Lifetime;
    using RalneRa.Runtime.Client;
    using RalneRa.Logging.UI;
    using Torbenex.Client;
    using System.Diagnostics;
    using Torbenex.Client.Http;
    using RalneRa.UI.Main;
    using NLog;
    using RalneRa.Tools;
    using RalneRa.Logging;
    using RalneRa.Apps.Contract;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Tools.Excel;
    using Licensing;
    using System.Security.Principal;
    using RalneRa.UI.Panes.CodeEditor;
    using RalneRa.ProjectSystem;
    using RalneRa.ProjectSystem.Excel;
    using RalneRa.Data;
    using RalneRa.Model;
    using RalneRa.Services;
    using RalneRa.UI.Undocked;
    using RalneRa.Apps;
    using RalneRa.Apps.Services;
    using RalneRa.FileSystem;
    using RalneRa.Engines;
    using RalneRa.Authentication;
    using RalneRa.UI.Dialogs;
    using RalneRa.UI.Dialogs.Connect.ScriptBuilders;
    using RalneRa.IDE;
    using RalneRa.IDE.Library.Tools;
    using RalneRa.IDE.Library;
    using System.Windows.Interop;
    using RalneRa.Lang.Common.AutocompleteFileters;

    /// <summary>
    /// Static setup entry point. InitContainer is its only public member, and BuildTracker supplies
    /// the Tracker singleton.
    /// </summary>
    class Bootstrapper
    {
        /// <summary>
        /// Configures logging, registers every service, eagerly creates a few singletons, and
        /// returns the ready container. Each major step is logged with the elapsed milliseconds
        /// since the method started.
        /// </summary>
        public static IUnityContainer InitContainer()
        {
            // Stopwatch read by logTiming, so each startup step can be measured against the same
            // start point.
            var timer = new Stopwatch();
            timer.Start();

            // Referencing these types forces the runtime to load them before the container is
            // built. The resulting strings are discarded.
            typeof(WorkbookDataContext).ToString();
            typeof(ITabular).ToString();

            // Single sync runner shared by the log collector callback, by the ISyncRunner
            // registration and by the dialog service factory.
            var syncRunner = new RalneRa.Tools.Sync.DispatcherSyncRunner();

            // Log entries handed to the collector are forwarded as work items to the dispatcher
            // sync runner.
            var logCollectorService = new RalneRa.Logging.LogCollectorService(a =>
            {
                syncRunner.Enqueue(a, true);
            });

            // Registers the collector target type under the name "NLogEvent", so NLog
            // configuration can refer to it by that name.
            NLog.Config.ConfigurationItemFactory.Default.Targets
           .RegisterDefinition("NLogEvent", typeof(RalneRa.Logging.LogCollectorTarget));

            // Replaces any existing NLog configuration. Both rules below match every logger ("*")
            // from Trace level up, so each message reaches both the collector and the log file.
            NLog.LogManager.Configuration = new NLog.Config.LoggingConfiguration();

            NLog.LogManager.Configuration.LoggingRules.Add(new NLog.Config.LoggingRule("*", NLog.LogLevel.Trace, new RalneRa.Logging.LogCollectorTarget(logCollectorService)
            {
                Layout = "[IDE(${threadid})] | ${logger:shortName=true} | ${message} | ${exception:format=tostring}",
            }));
            // The log file lives under the user's roaming AppData in a RalneRa2 subfolder. It is
            // deleted on each startup, so it holds only the current session.
            NLog.LogManager.Configuration.LoggingRules.Add(new NLog.Config.LoggingRule("*", NLog.LogLevel.Trace, new NLog.Targets.FileTarget()
            {
                FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2\\qs_ide_app.log"),
                DeleteOldFileOnStartup = true,
                KeepFileOpen = true,
                Layout = "${date:format=HH\\:mm\\:ss} | ${logger:shortName=true}|${message}|${exception:format=tostring}",
            }));
            // Makes loggers created before this point pick up the new configuration.
            NLog.LogManager.ReconfigExistingLoggers();
            var _logger = NLog.LogManager.GetLogger("Bootstrapper");

            // Writes a Trace message with the elapsed time appended; for example "Created
            // container" after 42 ms becomes "Created container (42)".
            Action<string> logTiming = (string message) =>
            {
                _logger.Trace($"{message} ({timer.ElapsedMilliseconds})");
            };
            logTiming("Initialized logging");

            // Trace output is logged at Trace level with a "<trace>" prefix, and Console output is
            // logged at Info level with a "<console>" prefix.
            System.Diagnostics.Trace.Listeners.Add(new RalneRa.Tools.ModuleTraceListener(m => _logger.Trace("<trace>" + m)));
            System.Console.SetOut(new RalneRa.Tools.CustomTextWriter(m => _logger.Info("<console>" + m)));

            RemotingUtils.RegisterChannel("IDEX");

            var container = new UnityContainer();
            container.AddExtension(new Diagnostic());
            container.AddExtension(new RegistrationTrackingExtension());
            // Registers the container itself, so it can be resolved and passed into components
            // such as the project containers below.
            container.RegisterInstance(container);
            logTiming("Created container");

            // The Tracker is built by BuildTracker on first resolve and kept as a container
            // singleton.
            container.RegisterFactory<Tracker>((c) =>
            {
                return BuildTracker();
            }, new ContainerControlledLifetimeManager());

            logTiming("Adding tracking to container");

            container.AddExtension(new TrackingExtension());

            container.RegisterInstance(logCollectorService);

            container.RegisterType<EditorSettings>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISQLCodeSettings, EditorSettings>(new ContainerControlledLifetimeManager());
            container.RegisterType<GeneralSettings>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAboutSheetConfig, GeneralSettings>(new ContainerControlledLifetimeManager());
            // Transient lifetime: each resolve returns a new GPT service instance.
            container.RegisterType<IGptService, GptTurboService>(new TransientLifetimeManager());

            container.RegisterType<EditorSearchHistory>(new ContainerControlledLifetimeManager());

            container.RegisterType<EventAggregator>(new ContainerControlledLifetimeManager());

            container.RegisterType<IDebuggerAPI, DebuggerAPI>(new ContainerControlledLifetimeManager());

            // Resolving the Tracker here creates it during startup. It then tracks the static HTTP
            // proxy settings, which are restored immediately and saved with the listed properties.
            container.Resolve<Tracker>()
                .Configure<TorbenexHttpClientSettings>()
                .Properties(c => new
                {
                    c.UseProxy,
                    c.Host,
                    c.Password,
                    c.Username,
                    c.UseDefaultCredentials,
                    c.Port
                })
                .WhenPersistingProperty((c, d) =>
                {
                    // Only the password is transformed. It is encrypted with Windows DPAPI for the
                    // current user over its UTF-16 bytes, and the result is stored as Base64.
                    if (d.Property == nameof(c.Password) && d.Value is string password)
                        d.Value = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(password), null, DataProtectionScope.CurrentUser));
                })
                .WhenApplyingProperty((c, d) =>
                {
                    // Reverses the encryption on load. Any failure, such as bad Base64 or data
                    // protected under another user, is swallowed, and d.Value keeps the stored
                    // string.
                    try
                    {
                        if (d.Property == nameof(c.Password) && d.Value is string password)
                            d.Value = Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(password), null, DataProtectionScope.CurrentUser));
                    }
                    catch
                    {
                    }
                })
                .Track(TorbenexHttpClient.ProxySettings);

            // Extension project store rooted in the AppData "Modules" folder. Dependencies are
            // resolved on first use, so ISyncRunner being registered a few lines later is not a
            // problem.
            container.RegisterFactory<ExtensionProjectsContainer>(c => new ExtensionProjectsContainer(
                new FileDataStore(
                    FolderAccessor.Appdata().Sub("Modules").Path,
                    c.Resolve<ISyncRunner>()),
                    c.Resolve<ExtensionsContainer>(),
                    c.Resolve<IRuntimeClientAPI>(),
                    c.Resolve<ICredentialsResolutionStrategy>(),
                    c.Resolve<ISyncRunner>(),
                    c,
                    logCollectorService,
                    c.Resolve<ILicenseManager>(),
                    c.Resolve<ISQLCodeSettings>()
                    ), new ContainerControlledLifetimeManager());

            container.RegisterInstance<ISyncRunner>(syncRunner);

            // Excel accessor found through the window handle and wrapped first with retry
            // behaviour, then with interception. It is a singleton, so every consumer shares the
            // same decorated instance.
            container.RegisterFactory<IExcelAccessor>(c =>
            {
                var accessor = new HwndExcelAccessor(c.Resolve<ISyncRunner>());
                var decorated = accessor.WithRetry().Intercept();
                return decorated;
            }, new ContainerControlledLifetimeManager());

            // Connects the runtime client to the process that owns the Excel application window,
            // whose handle is turned into a process id.
            container.RegisterFactory<IRuntimeClientAPI>(c =>
            {
                return new RuntimeClientAPIWrapper(GetProcessIdByHwnd((IntPtr)c.Resolve<IExcelAccessor>().Application.Hwnd));
            }, new ContainerControlledLifetimeManager());
            // Eager resolve: this builds the Excel accessor and the runtime client now and
            // attaches the log collector to receive runtime log messages. It needs ISyncRunner,
            // which is registered above.
            container.Resolve<IRuntimeClientAPI>().RegisterLogListener(logCollectorService);

            // The manager is initialized before it is returned, so no consumer receives an
            // uninitialized WorkbookProjectsContainer.
            container.RegisterFactory<WorkbookProjectsContainer>(c =>
            {
                var manager = new WorkbookProjectsManagerExternalIDE(
                    c.Resolve<EventAggregator>(),
                    c.Resolve<IExcelAccessor>(),
                    c.Resolve<IRuntimeClientAPI>(),
                    c.Resolve<ICredentialsResolutionStrategy>(),
                    c,
                    c.Resolve<ILicenseManager>(),
                    c.Resolve<TrustedAppsCollection>(),
                    c.Resolve<ISQLCodeSettings>(),
                    c.Resolve<IAboutSheetConfig>(),
                    c.Resolve<ISyncRunner>()
                    );
                manager.Initialize();
                return manager;
            }, new ContainerControlledLifetimeManager());

            // Hierarchical lifetime gives one instance per container, and each child container
            // gets its own. The basic change source is wrapped in a debouncing decorator.
            container.RegisterFactory<IWorkbookDataEventsSource>(c => new DebouncedWorkbookEventsSource(c.Resolve<IWorkbookAccessor>(),
                new BasicWorkbookChangedDataEventsSource(c.Resolve<IWorkbookAccessor>())), new HierarchicalLifetimeManager());

            container.RegisterType<ProjectsSource>(new ContainerControlledLifetimeManager());

            // These two are constructed immediately, which also creates the EventAggregator
            // singleton at this point.
            container.RegisterInstance(new DocumentPositionsRegistry(container.Resolve<EventAggregator>()));
            container.RegisterInstance(new EditorPositionNavigationService(container.Resolve<EventAggregator>()));

            container.RegisterType<ITextItemsFilterFactory, DefaultTextItemsFilterFactory>(new ContainerControlledLifetimeManager());

            // The trusted apps collection is constructed with a null argument and shared as a
            // singleton.
            container.RegisterFactory<TrustedAppsCollection>(c =>
            {
                var trustedApps = new TrustedAppsCollection(null);
                return trustedApps;
            }, new ContainerControlledLifetimeManager());
            container.RegisterType<SnippetManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<ExtensionsContainer>(new ContainerControlledLifetimeManager());
            container.RegisterType<RalneRa.Licensing.ActivationVM, QSActivationVM>(new ContainerControlledLifetimeManager());
            // The same QSLicenser class is registered under three keys: itself, ILicenseManager
            // and LicenseManager.
            container.RegisterType<QSLicenser>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILicenseManager, QSLicenser>(new ContainerControlledLifetimeManager());
            container.RegisterType<LicenseManager, QSLicenser>(new ContainerControlledLifetimeManager());
            container.RegisterType<CredentialsVault, QSCredentialsVault>(new ContainerControlledLifetimeManager());
            container.RegisterType<CredentialsResolutionStrategy>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICredentialsResolutionStrategy, CredentialsResolutionStrategy>(new ContainerControlledLifetimeManager());

            container.RegisterType<Workspace2>(new ContainerControlledLifetimeManager());
            container.RegisterType<DebuggerVM>(new ContainerControlledLifetimeManager());

            // Log viewer identified as "IDELogViewer", starting at Info level and fed from the
            // shared log collector.
            container.RegisterFactory<LogViewerVM>(c =>
            {
                return new LogViewerVM("IDELogViewer", LogLevels.Info,
                    c.Resolve<LogCollectorService>(),
                    c.Resolve<ISyncRunner>(),
                    c.Resolve<Tracker>());
            }, new ContainerControlledLifetimeManager());

            container.RegisterType<UIManager, ExternalWindowManager>(new ContainerControlledLifetimeManager());

            container.RegisterType<WindowService>(new ContainerControlledLifetimeManager());
            container.RegisterType<TQShortcutService>(new ContainerControlledLifetimeManager());
            container.RegisterType<EditorSettings>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISQLCodeSettings, EditorSettings>(new ContainerControlledLifetimeManager());
            // The owner window handle is read from the current main window each time the delegate
            // runs, not at registration time.
            container.RegisterFactory<RalneRa.Common.UI.DialogService>(c =>
            {
                return new DialogServiceWithResources(() => new WindowInteropHelper(Application.Current.MainWindow).Handle, syncRunner);
            }, new ContainerControlledLifetimeManager());
            // No lifetime manager is given, so each IDialogService resolve goes through the
            // DialogService registration above.
            container.RegisterType<IDialogService,RalneRa.Common.UI.DialogService>();

            logTiming("Startup complete");

            // Resolved here so the shortcut service is created during startup rather than on first
            // use.
            var tqs = container.Resolve<TQShortcutService>();

            return container;
        }

        /// <summary>
        /// Win32 call that returns the window's thread id and writes the owning process id to the
        /// out parameter.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// Returns only the process id, converted from uint to int.
        /// </summary>
        private static int GetProcessIdByHwnd(IntPtr hwnd)
        {
            GetWindowThreadProcessId(hwnd, out uint pid);
            return (int)pid;
        }

        /// <summary>
        /// Creates a Tracker that stores state as JSON under AppData\RalneRa2\State and sets which
        /// properties of each tracked type persist.
        /// </summary>
        private static Tracker BuildTracker()
        {
            var tracker = new Tracker(new JsonFileStore(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2\\State")));

            // A window's id combines its Name with a hash of the joined descriptions of all
            // screens. Each monitor layout therefore keeps its own position and size, which are
            // saved and untracked when the window closes.
            tracker.Configure<Window>()
                .Id(w => $"{w.Name} ({System.Windows.Forms.Screen.AllScreens.Select(x => x.ToString()).Join(";").GetHashCode()})", null, true)
                .Properties(w => new { w.Top, w.Width, w.Height, w.Left, w.WindowState })
                .PersistOn(nameof(Window.Closing))
                .StopTrackingOn(nameof(Window.Closing));

            tracker.Configure<ListEditorDialog>()
                .Property(d => d.SplitterWidth);

            // Activation email and selected tab are saved on every property change.
            tracker.Configure<RalneRa.Licensing.ActivationVM>()
                .Properties(v => new { v.Email, v.SelectedTabIndex })
                .PersistOn(nameof(RalneRa.Licensing.ActivationVM.PropertyChanged))
                .WhenPersistingProperty((a, d) => { });

            // nameof yields the string "PropertyChanged", so these general settings are saved on
            // their own PropertyChanged event.
            tracker
               .Configure<GeneralSettings>()
               .Properties(c => new
               {
                   c.NumberFormatting,
                   c.TelemetryEnabled,
                   c.WatchPrereleaseUpdates,
               })
               .PersistOn(nameof(EditorSettings.PropertyChanged));

            tracker
               .Configure<EditorSettings>()
               .Properties(c => new
               {
                   c.CodeFolding,
                   c.AutocompleteBehavior,
                   c.FontFamily,
                   c.FontSize,
                   c.FormatterKeywordCase,
                   c.AutoAliasTables,
               })
               .PersistOn(nameof(EditorSettings.PropertyChanged));

            // Keyed by script name, so each script remembers its own previous connections.
            tracker
                .Configure<DbScriptVM>()
                .Id(s => s.Name, null, true)
                .Properties(s => new
                {
                    s.PreviousConnections,
                })
                .PersistOn(nameof(DbScriptVM.PropertyChanged))

                ;
            // Keyed by script name like DbScriptVM, tracking only the special-columns option.
            tracker
                .Configure<ScriptVM>()
                .Id(s => s.Name, null, true)
                .Properties(s => new
                {
                    s.IncludeSpecialColumns,
                })
                ;


            return tracker;
        }
    }

    /// <summary>
    /// UIManager implementation backed by the application's WPF main window, which is treated as a
    /// WPFRoot.
    /// </summary>
    class ExternalWindowManager : UIManager
    {
        public override IntPtr Hwnd => new WindowInteropHelper(mainWindow.Value).Handle;
        public override bool HasFocus => mainWindow.Value.IsKeyboardFocusWithin;


        /// <summary>
        /// Lazy, so the main window is looked up only on first use, and the manager can be
        /// constructed before a main window is set.
        /// </summary>
        private Lazy<WPFRoot> mainWindow;

        /// <summary>
        /// The manager starts out reporting itself as visible.
        /// </summary>
        public ExternalWindowManager()
        {
            this.IsVisible = true;
            this.mainWindow = new Lazy<WPFRoot>(() => (WPFRoot)Application.Current.MainWindow);
        }

        /// <summary>
        /// Hides the main window and records that the IDE is no longer visible.
        /// </summary>
        public override void Hide()
        {
            mainWindow.Value.Hide();
            IsVisible = false;
        }

        public override void ResetIDELayout()
        {
            mainWindow.Value.ResetLayout();
        }

        /// <summary>
        /// Shows the main window and records that the IDE is visible.
        /// </summary>
        public override void Show(Workspace2 workspace)
        {
            mainWindow.Value.Show();
            IsVisible = true;
        }
    }
}
