/*
 * Builds the IDE's Unity dependency container at startup and sets up logging first so container
 * creation can be timed and traced. NLog output goes both to an in-memory collector, whose work is
 * handed to the sync runner, and to a log file, and Trace and Console output are redirected into
 * the same logger. Services are then registered with three lifetimes: one instance per container,
 * one per Excel window, or a new instance per resolve. A Jot Tracker built once by BuildTracker
 * persists window geometry, settings and view-model state to JSON files, and proxy settings are
 * tracked right away with the password encrypted through DPAPI.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Jot;
using Jot.Storage;
using Torbenex.Client;
using Torbenex.Client.Http;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using RalneRa.Apps.Contract;
using RalneRa.Apps.Services;
using RalneRa.Authentication;
using RalneRa.Common.UI;
using RalneRa.Data.Contract;
using RalneRa.Data.MailChimp;
using RalneRa.Engines;
using RalneRa.FileSystem;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Tools;
using RalneRa.Lang.Common.AutocompleteFileters;
using RalneRa.Licensing;
using RalneRa.Logging;
using RalneRa.Logging.UI;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Excel;
using RalneRa.Runtime.Client;
using RalneRa.Services;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.UI.Dialogs;
using RalneRa.UI.Dialogs.Connect.ScriptBuilders;
using RalneRa.UI.Main;
using RalneRa.UI.Panes.CodeEditor;
using RalneRa.UI.Undocked;
using Unity;
using Unity.Extension;
using Unity.Lifetime;

namespace RalneRa
{
  class Bootstrapper
  {
    public static IUnityContainer InitContainer(ISyncRunner syncRunner)
    {
      // Each logWithTiming message appends the milliseconds elapsed since this point, so the log
      // shows how long each startup step took.
      var sw = new Stopwatch();
      sw.Start();

      // The collector hands each queued action to syncRunner.Enqueue rather than running it on the
      // logging thread.
      var logCollectorService = new LogCollectorService(a => syncRunner.Enqueue(a, true));
      var target = new LogCollectorTarget(logCollectorService) { 
        Layout = "[IDE(${threadid})] | ${logger:shortName=true} | ${message} | ${exception:format=tostring}" 
      };
      
      // Registers the collector target type under the name "NLogEvent" so NLog configuration can
      // refer to it by that name.
      ConfigurationItemFactory.Default.Targets.RegisterDefinition("NLogEvent", typeof(LogCollectorTarget));
      // Assigning a new configuration discards any earlier NLog setup, and both rules match every
      // logger ("*") from Trace up, so each message reaches the collector and the file.
      LogManager.Configuration = new LoggingConfiguration();
      LogManager.Configuration.LoggingRules.Add(new LoggingRule("*", LogLevel.Trace, target));
      // The file sits in the roaming AppData folder under RalneRa2, is deleted at each start so it
      // holds only the current session, and stays open between writes.
      LogManager.Configuration.LoggingRules.Add(new LoggingRule("*", LogLevel.Trace, new FileTarget {
        FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2", "qs_ide.log"),
        DeleteOldFileOnStartup = true,
        KeepFileOpen = true,
        Layout = "${date:format=HH\\:mm\\:ss} | t:${threadid} | ${logger:shortName=true}|${message}|${exception:format=tostring}"
      }));
      // Loggers obtained before this point would keep the old rules without this call.
      LogManager.ReconfigExistingLoggers();

      var _logger = LogManager.GetLogger(nameof(Bootstrapper));
      Action<string> logWithTiming = message =>
      {
        _logger.Trace($"{message} ({sw.ElapsedMilliseconds})");
      };
      logWithTiming("Initialized logging");

      // From here on, Trace and Console writes are logged through the Bootstrapper logger with a
      // "<trace>" or "<console>" prefix, so they land in both targets.
      Trace.Listeners.Add(new ModuleTraceListener(m => _logger.Trace("<trace>" + m)));
      Console.SetOut(new CustomTextWriter(m => _logger.Info("<console>"+m)));

      logWithTiming($"Starting RalneRa IDE, version {IDEGlobals.CurrentVersion}...");

      
      var container = new UnityContainer();

      container.AddExtension(new Diagnostic());

      container.AddExtension(new RegistrationTrackingExtension());
      // Registering the container as its own instance lets types and factories receive
      // IUnityContainer; several factories below also pass it directly as c.
      container.RegisterInstance(container, container);
      logWithTiming("Created container");



      // With a container-controlled lifetime, BuildTracker runs once, on the first resolve, and
      // every later resolve returns that same Tracker.
      container.RegisterFactory<Tracker>(c => BuildTracker(), new ContainerControlledLifetimeManager());

      logWithTiming("Adding tracking to container");
      container.AddExtension(new TrackingExtension());

      container.RegisterInstance(logCollectorService);
      container.RegisterType<EditorSearchHistory>(new ContainerControlledLifetimeManager());
      // Per-window lifetime gives each Excel window its own EventAggregator, so events raised in
      // one window's IDE are not seen by another.
      container.RegisterType<EventAggregator>(new PerExcelWindowLifetimeManager());
      container.RegisterType<EditorSettings>(new ContainerControlledLifetimeManager());
      container.RegisterType<ISQLCodeSettings, EditorSettings>(new ContainerControlledLifetimeManager());
      container.RegisterType<GeneralSettings>(new ContainerControlledLifetimeManager());
      container.RegisterType<IAboutSheetConfig, GeneralSettings>(new ContainerControlledLifetimeManager());
      // Transient, so every resolve creates a new GptTurboService.
      container.RegisterType<IGptService, GptTurboService>(new TransientLifetimeManager());

      // Resolving the Tracker here creates it during startup; the proxy password is turned into
      // Unicode bytes, encrypted with DPAPI for the current Windows user and stored as Base64, so
      // only that user can read it back.
      container.Resolve<Tracker>()
        .Configure<TorbenexHttpClientSettings>()
        .Properties(c => new { c.UseProxy, c.Host, c.Password, c.Username, c.UseDefaultCredentials, c.Port })
        .WhenPersistingProperty((c, d) =>
        {
          if (d.Property == nameof(c.Password) && d.Value is string password)
            d.Value = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(password), null, DataProtectionScope.CurrentUser));
        })
        .WhenApplyingProperty((c, d) =>
        {
          // If Base64 decoding or decryption throws, the error is ignored and d.Value keeps the
          // stored Base64 text unchanged.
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


      // One runtime client per container, identified by the current process id.
      container.RegisterFactory<IRuntimeClientAPI>(c => new RuntimeClientAPIWrapper(Process.GetCurrentProcess().Id), new ContainerControlledLifetimeManager());

      // Module projects are stored under the AppData "Modules" folder; all other dependencies are
      // resolved only when this factory first runs.
      container.RegisterFactory<ExtensionProjectsContainer>(c =>
        new ExtensionProjectsContainer(new FileDataStore(FolderAccessor.Appdata().Sub("Modules").Path, c.Resolve<ISyncRunner>()), c.Resolve<ExtensionsContainer>(), c.Resolve<IRuntimeClientAPI>(), c.Resolve<ICredentialsResolutionStrategy>(), c.Resolve<ISyncRunner>(), c, logCollectorService, c.Resolve<ILicenseManager>(), c.Resolve<ISQLCodeSettings>()),
        new ContainerControlledLifetimeManager());
      // Factories above already refer to ISyncRunner; this works because factories run at resolve
      // time, after every registration is in place.
      container.RegisterInstance<ISyncRunner>(syncRunner);
      // Every consumer of IExcelAccessor gets the single VSTOExcelAccessor wrapped by WithRetry,
      // not the bare accessor.
      container.RegisterFactory<IExcelAccessor>(c => c.Resolve<VSTOExcelAccessor>().WithRetry(), new ContainerControlledLifetimeManager());

      container.RegisterFactory<WorkbookProjectsContainer>(c =>
      {
        var manager = new WorkbookProjectsManagerDockedIDE(
          c.Resolve<IExcelAccessor>(), 
          c.Resolve<IRuntimeClientAPI>(), 
          c.Resolve<ICredentialsResolutionStrategy>(),
          c,
          c.Resolve<ILicenseManager>(),
          c.Resolve<TrustedAppsCollection>(),
          c.Resolve<ISQLCodeSettings>(),
          c.Resolve<IAboutSheetConfig>(),
          c.Resolve<ISyncRunner>());
        // Initialize runs before the manager is returned, so each Excel window receives an already
        // initialized projects manager.
        manager.Initialize();
        return manager;
      }, new PerExcelWindowLifetimeManager());
      container.RegisterType<DocumentPositionsRegistry>(new PerExcelWindowLifetimeManager());
      container.RegisterType<EditorPositionNavigationService>(new PerExcelWindowLifetimeManager());
      container.RegisterType<ProjectsSource, ProjectsSourceDockedIDE>(new PerExcelWindowLifetimeManager());

      container.RegisterType<ITextItemsFilterFactory, DefaultTextItemsFilterFactory>(new ContainerControlledLifetimeManager());
      container.RegisterFactory<TrustedAppsCollection>(c => new TrustedAppsCollection(null), new ContainerControlledLifetimeManager());
      container.RegisterType<SnippetManager>(new ContainerControlledLifetimeManager());
      container.RegisterType<ExtensionsContainer>(new ContainerControlledLifetimeManager());
      container.RegisterType<ActivationVM, QSActivationVM>(new ContainerControlledLifetimeManager());
      container.RegisterType<QSLicenser>(new ContainerControlledLifetimeManager());
      // QSLicenser is registered under its own type, ILicenseManager and LicenseManager, each with
      // a container-controlled lifetime.
      container.RegisterType<ILicenseManager, QSLicenser>(new ContainerControlledLifetimeManager());
      container.RegisterType<LicenseManager, QSLicenser>(new ContainerControlledLifetimeManager());
      container.RegisterType<CredentialsVault, QSCredentialsVault>(new ContainerControlledLifetimeManager());
      container.RegisterType<CredentialsResolutionStrategy>(new ContainerControlledLifetimeManager());
      container.RegisterType<ICredentialsResolutionStrategy, CredentialsResolutionStrategy>(new ContainerControlledLifetimeManager());
      container.RegisterType<TaskPaneManager>(new PerExcelWindowLifetimeManager());
      container.RegisterType<UIManager, TaskPaneManager>(new PerExcelWindowLifetimeManager());
      container.RegisterType<WindowService>(new PerExcelWindowLifetimeManager());
      container.RegisterType<TQShortcutService>(new PerExcelWindowLifetimeManager());
      container.RegisterType<IDEAPI>(new PerExcelWindowLifetimeManager());
      container.RegisterType<IDebuggerAPI, IDEAPI>(new PerExcelWindowLifetimeManager());
      container.RegisterType<WorkspacePlugin>(new PerExcelWindowLifetimeManager());
      container.RegisterType<Workspace2, WorkspacePlugin>(new PerExcelWindowLifetimeManager());
      container.RegisterType<DebuggerVM>(new PerExcelWindowLifetimeManager());
      // The log viewer starts at Info level and reads from the same collector service the NLog
      // target writes to.
      container.RegisterFactory<LogViewerVM>(c => new LogViewerVM("IDELogViewer", LogLevels.Info, c.Resolve<LogCollectorService>(), c.Resolve<ISyncRunner>(), c.Resolve<Tracker>()), new PerExcelWindowLifetimeManager());
      container.RegisterFactory<DialogService>(c =>
      {
        // The lambda reads Excel's window handle each time it is called, so dialogs are parented
        // to the application window as it is at that moment.
        return new DialogServiceWithResources(() => (IntPtr)((Microsoft.Office.Interop.Excel.Application) Globals.ThisAddIn.Application).Hwnd, syncRunner);
      }, new PerExcelWindowLifetimeManager());
      // This mapping has no lifetime manager of its own; resolving IDialogService goes through the
      // per-window DialogService factory above.
      container.RegisterType<IDialogService, DialogService>();


      logWithTiming("Startup complete");

      return container;
    }

    /// <summary>
    /// State is stored as JSON under AppData\RalneRa2\State; each Configure call sets which
    /// properties are saved for a type and when.
    /// </summary>
    private static Tracker BuildTracker()
    {
      var tracker = new Tracker(new JsonFileStore(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2","State")));
      
      // Task pane defaults are horizontal, 450 high and 900 wide; saving happens on
      // PersistRequired and is skipped when the manager is null or CanPersist returns false.
      tracker
        .Configure<TaskPaneManager>()
        .Property(tpm => tpm.Orientation, TaskPaneOrientation.Horizontal)
        .Property(tpm => tpm.Height, 450)
        .Property(tpm => tpm.Width, 900)
        .PersistOn(nameof(TaskPaneManager.PersistRequired))
        .CanPersist(tpm => tpm?.CanPersist()??false)
        ;

      // The id joins the window name with a hash of the current screen list, so position and size
      // are stored separately for each monitor layout; state is saved and tracking stops on
      // Closing.
      tracker
        .Configure<Window>()
        .Id(w => $"{w.Name} ({string.Join(";", System.Windows.Forms.Screen.AllScreens.Select(x => x.ToString())).GetHashCode()})", null, true)
        .Properties(w => new { w.Top, w.Width, w.Height, w.Left, w.WindowState })
        .PersistOn(nameof(Window.Closing))
        .StopTrackingOn(nameof(Window.Closing));

      tracker
        .Configure<ListEditorDialog>()
        .Property(d => d.SplitterWidth);

      // Email and the selected tab are saved on every PropertyChanged.
      tracker
        .Configure<ActivationVM>()
        .Properties(v => new { v.Email, v.SelectedTabIndex })
        .PersistOn(nameof(ActivationVM.PropertyChanged))
        .WhenPersistingProperty((a, d) =>
        {
        })
        ;

      tracker
        .Configure<GeneralSettings>()
        .PersistOn(nameof(GeneralSettings.PropertyChanged))
        ;
      // Only the listed editor options are persisted, saved on each PropertyChanged event.
      tracker
        .Configure<EditorSettings>()
        .Properties(c =>
        new {
          c.CodeFolding, c.AutocompleteBehavior, c.FontFamily, c.FontSize, c.FormatterKeywordCase, c.AutoAliasTables
        })
        .PersistOn(nameof(GeneralSettings.PropertyChanged))
        ;
      
      // Keyed by script name, so each script keeps its own list of previous connections.
      tracker
        .Configure<DbScriptVM>()
        .Id(s => s.Name, null, true)
        .Properties(s => new { s.PreviousConnections })
        .PersistOn(nameof(NotifyPropertyChanged.PropertyChanged));

      // Also keyed by name, so IncludeSpecialColumns is stored per script.
      tracker
        .Configure<ScriptVM>()
        .Id(s => s.Name, null, true)
        .Properties(s => new { s.IncludeSpecialColumns })
        ;
      return tracker;
    }
  }
}
