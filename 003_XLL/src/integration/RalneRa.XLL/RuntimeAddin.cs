/*
 * Hooks an Excel add-in's load and unload. On load it builds a dependency container of singleton
 * services, routes trace and console output into a logger, exposes a runtime client over remoting
 * for the current process, and initializes the apps manager. The rest of startup (shortcut
 * service, apps, COM server, ribbon and shutdown listener) is queued to run as an Excel macro. On
 * unload, or when the shutdown listener fires, it tears these down in steps that each swallow
 * their own failure. When Excel is started with the embedding switch, both load and unload do
 * nothing.
 */
using ExcelDna.ComInterop;
using ExcelDna.Integration;
using Jot.Storage;
using NLog;
using RalneRa.Common.UI;
using RalneRa.Runtime.Client;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.Logging;
using RalneRa.Logging.UI;
using RalneRa.NuGet;
using RalneRa.Runtime.Library;
using RalneRa.XLL.ApplicationContainers;
using RalneRa.XLL.Configuration;
using RalneRa.XLL.Logging;
using RalneRa.XLL.Services;
using Thingie.WPF.KeyboardShortcuts;
using System;
using Office = Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting;
using System.Windows;
using RalneRa.Apps.Contract;
using RalneRa.Licensing;
using Unity;
using Unity.Lifetime;
using Window = System.Windows.Window;

namespace RalneRa.XLL
{
	public class RuntimeAddin : IExcelAddIn
	{
		private RalneRa.Apps.Contract.IRalneRaLogger logger;
		private AddinShutdownListener myComAddIn;
		private bool isEmbeddedMode = false;
		private bool isLoggingFirstChanceException = false;

		public static string HostName
		{
			get { return "RalneRa XLL Runtime for Excel"; }
		}

		public static Version CurrentVersion
		{
			get
			{
				return typeof(Option<>).Assembly.GetName().Version;
			}
		}

		public static IUnityContainer Container{ get; private set; }
		
		public void AutoOpen()
		{
			// Adds TLS 1.2 to the enabled protocols with a bitwise OR, so any protocols already
			// enabled stay enabled.
			ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

			var commandLineArgs = Environment.GetCommandLineArgs();
			var isExcelStartingUp = commandLineArgs.Contains("-Embedding");
			// In this mode neither the container nor the exception handlers below are set up, and
			// AutoClose returns early to match.
			if (isExcelStartingUp)
			{
				//https://learn.microsoft.com/en-us/office/client-developer/excel/excel-auto-unregister-comaddins
				//Excel is *automatically * registering all the com addins it detects
				//we don't need our com addin to be registered til later. 
				//once we load our com addin Excel will automatically unregister it before the app closes
				//https://learn.microsoft.com/en-us/office/client-developer/excel/excel-auto-unregister-comaddins?redirectedfrom=MSDN#how-to-register-a-com-add-in-within-the-sheetactivate-event-handler
				isEmbeddedMode = true;
				return;
			}

			try
			{
				Container = InitializeContainer();
				
				// Registered as a singleton built with a null argument, so every resolve shares
				// one instance.
				Container.RegisterFactory<TrustedAppsCollection>((c)=>new TrustedAppsCollection(null), new ContainerControlledLifetimeManager());
				
				logger = Container.Resolve<BackgroundLogManager>().GetLogger("RuntimeAddin");

				logger.Trace($"Starting RalneRa runtime, version {CurrentVersion}");
				// From here on, Trace output and Console writes go into the runtime log, each with
				// a prefix that marks its origin.
				Trace.Listeners.Add(new ModuleTraceListener(m => logger.Trace("<trace>" + m)));
				Console.SetOut(new CustomTextWriter(m => logger.Info("<console>" + m)));

				var client = Container.Resolve<RuntimeClientAPI>();
					// Registering the resolved client as an instance makes later resolves return
					// this same object, which is the one marshaled below.
					Container.RegisterInstance(client);

				{
					try
					{
						// The channel name is derived from the current process id, so each Excel
						// process gets its own channel; a failure is only logged, and startup
						// carries on without it.
						RemotingUtils.RegisterChannel(RuntimeLibraryConstants.GetRuntimeClientChannel(Process.GetCurrentProcess().Id));
						RemotingServices.Marshal(client, "IRuntimeClientAPI");
					}
					catch
					{
						logger.Error("Failed to register runtime listener channel... the runtime will not be able to receive messages from the IDE.");
					}

				}

				typeof(Office.CertificateDetail).ToString();
				
				FolderAccessor.InitTemp("Runtime");


				Container.RegisterInstance(new ShortcutService());

				// No lifetime manager is given, so under Unity's default each resolve builds a new
				// accessor wrapped with retry.
				Container.RegisterFactory<IExcelAccessor>(c => c.Resolve<DnaExcelAccessor>().WithRetry());

				var appsManager = Container.Resolve<ApplicationsManager>();
				appsManager.Initialize();

				// Everything in this block runs when Excel next processes queued macros, not
				// within AutoOpen. The ribbon and the shutdown listener are loaded only after the
				// apps and the COM server are up. The logged timings are cumulative from the
				// stopwatch start.
				ExcelAsyncUtil.QueueAsMacro(() => {
					Container.Resolve<ShortcutService>().Start();

					var stopWatch = new Stopwatch();
					stopWatch.Start();

					appsManager.StartApps();
					Container.Resolve<WorkbookApplicationsContainer>().Start();

					logger.Trace($"Applications started {stopWatch.ElapsedMilliseconds}");
	
					ComServer.DllRegisterServer();

					logger.Trace($"Com server started {stopWatch.ElapsedMilliseconds}");
		
					ExcelComAddInHelper.LoadComAddIn(new AddinRibbon(Container));
					
					logger.Trace($"Created the RalneRa Runtime's ribbon {stopWatch.ElapsedMilliseconds}");

					ExcelComAddInHelper.LoadComAddIn(myComAddIn = new AddinShutdownListener());
					// Ties teardown to the COM add-in's shutdown, so AutoClose can be reached from
					// here as well as from Excel.
					myComAddIn.ShuttingDown += (s, e) => { AutoClose();};
					logger.Trace($"ComAddin started {stopWatch.ElapsedMilliseconds}");
					stopWatch.Stop();
				});
			}
			catch (Exception e)
			{
				// Any startup failure ends up here, and the handlers below are still attached
				// afterwards.
				MessageBox.Show($"Failed to start RalneRa runtime. Message: {e.Message}, StackTrace: {e.StackTrace}");
			}

			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
		}

		private void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
		{
			//prevent infinite log loop
			if (isLoggingFirstChanceException){ return;}
			
			// Logging can itself throw, which raises another first-chance exception; the flag
			// makes those nested calls return at once. Any exception from logging is dropped,
			// including the one from a null logger if startup failed early.
			isLoggingFirstChanceException = true;
			try
			{
				logger.Trace("Runtime first chance exception:" + e.Exception?.ToString());
			}
			catch (Exception)
			{
				//ignore
			}
			finally
			{
				isLoggingFirstChanceException = false;
			}
		}

		/// <summary>
		/// Registers the shared services as container-controlled singletons. Composite types are
		/// built by factories from their parts: the config source combines built-in and app
		/// configs, and the applications container combines the folder and workbook containers.
		/// </summary>
		private static IUnityContainer InitializeContainer()
		{
			var syncRunner = new DnaSyncRunner();

			var container = new UnityContainer();
			container.AddExtension(new Diagnostic());
			container.RegisterType<RelayLogListener>(new ContainerControlledLifetimeManager());
			container.RegisterType<BackgroundLogManager>(new ContainerControlledLifetimeManager());
			container.RegisterInstance(syncRunner);
			container.RegisterType<ISyncRunner, DnaSyncRunner>(new ContainerControlledLifetimeManager());
			// Log collector work is handed to the same sync runner instance registered above,
			// passing true.
			container.RegisterFactory<LogCollectorService>((c) => new LogCollectorService(a => { syncRunner.Enqueue(a, true); }), new ContainerControlledLifetimeManager());
			container.RegisterType<PackageHandler>(new ContainerControlledLifetimeManager());
			container.RegisterType<ApplicationsManager>(new ContainerControlledLifetimeManager());
			container.RegisterType<FolderApplicationsContainer>(new ContainerControlledLifetimeManager());
			container.RegisterType<WorkbookApplicationsContainer>(new ContainerControlledLifetimeManager());
			container.RegisterType<EventAggregator>(new ContainerControlledLifetimeManager());
			container.RegisterType<WindowService>(new ContainerControlledLifetimeManager());
			container.RegisterType<DebuggerAccessor>(new ContainerControlledLifetimeManager());
			container.RegisterFactory<Jot.Tracker>(c => BuildTracker(), new ContainerControlledLifetimeManager());

			container.RegisterFactory<IConfigsSource>(c =>
			{
				var builtInConfigsSource = c.Resolve<BuiltInConfigsSource>();
				var appsConfigSource = c.Resolve<AppsConfigSource>();
				var compositeConfigSource = new CompositeConfigSource(builtInConfigsSource, appsConfigSource);
				return compositeConfigSource;
			}, new ContainerControlledLifetimeManager());
			container.RegisterFactory<LogViewerVM>(c => new LogViewerVM("RuntimeLogViewer", LogLevels.All,
				c.Resolve<LogCollectorService>(),
				c.Resolve<ISyncRunner>(), c.Resolve<Jot.Tracker>()), new ContainerControlledLifetimeManager());

			container.RegisterFactory<IApplicationsContainer>(c =>
			{
				var folderApplicationsContainer = c.Resolve<FolderApplicationsContainer>();
				var workbookApplicationsContainer = c.Resolve<WorkbookApplicationsContainer>();
				return new CompositeApplicationsContainer(folderApplicationsContainer, workbookApplicationsContainer);
			}, new ContainerControlledLifetimeManager());

			// The owner window handle is read from Excel through the accessor each time the
			// delegate runs, not when the dialog service is built.
			container.RegisterFactory<DialogService>((c) => new DialogServiceWithResources(
					() => (IntPtr)container.Resolve<IExcelAccessor>().Eval(a => a.Hwnd), c.Resolve<ISyncRunner>())
				, new ContainerControlledLifetimeManager());
			container.RegisterType<IDialogService, DialogService>(new ContainerControlledLifetimeManager());
			return container;
		}
		

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{ 
			// Only shows a message; the exception is neither logged nor handled further.
			MessageBox.Show("The RalneRa runtime has crashed. If this keeps happening, please let us know at support@addin-support.example", "RalneRa runtime crash");
		}
		
		public void AutoClose()
		{
			if ( isEmbeddedMode){ return;}
			  
			// Each step runs under TryDo, so a failure in one still lets the later steps run. The
			// sync runner is disabled first, and settings are persisted before the container that
			// holds the tracker is disposed.
			TryDo(()=> {Container.Resolve<DnaSyncRunner>().Enabled=false;}, "Disable sync runner");
			TryDo(()=> {Container.Resolve<Jot.Tracker>().PersistAll();}, "Persist Jot settings");
			TryDo(()=> {ComServer.DllUnregisterServer();}, "Unregister COM server");
			TryDo(()=> Application.Current?.Shutdown(),"Shut down WPF (stub) application");
			TryDo(()=> {Container.Dispose();},"Dispose of unity container & all included services");
			TryDo(RemotingUtils.UnregisterAll, "Unregister remoting channels");
			TryDo(WindowFocusHelper.Unhook, "Unhook WindowFocusHelper");
		}

		private static Jot.Tracker BuildTracker()
		{
			// Window state is stored as JSON under the user's application data folder.
			var store = new JsonFileStore(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"RalneRa2\Runtime\State"));
			
			var tracker = new Jot.Tracker(store);
			// The id joins the window name with a hash of all screen descriptions, so a saved
			// position applies only to the same monitor layout. Values are saved, and tracking
			// ends, when the window closes.
			tracker.Configure<Window>()
				.Id(w => $"{w.Name} ({System.Windows.Forms.Screen.AllScreens.Select(x=>x.ToString()).Join(";").GetHashCode()})")
				.Properties(w => new { w.Top, w.Width, w.Height, w.Left, w.WindowState })
				.PersistOn(nameof(Window.Closing))
				.StopTrackingOn(nameof(Window.Closing));
			
			return tracker;
		}

		private void TryDo(Action a, string step)
		{
			try
			{
				a.Invoke();
				// Completion is logged only on success, and the null check covers an AutoClose
				// that runs before the logger was created. Failures are swallowed without any
				// record.
				logger?.Trace($"Completed step '{step}'");
			}
			catch (Exception)
			{
				//nothing we can do..
			}
		}
	}
}
