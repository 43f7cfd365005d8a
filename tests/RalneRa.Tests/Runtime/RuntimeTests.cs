using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using ExcelDna.Integration;
using Microsoft.Office.Core.InMemory;
using Microsoft.Office.Interop.Excel.InMemory;
using NLog;
using NLog.Config;
using RalneRa.Apps.Contract;
using RalneRa.FileSystem;
using RalneRa.Logging;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;
using RalneRa.Runtime.Client;
using RalneRa.Runtime.Library;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.Tools.Sync;
using RalneRa.XLL;
using RalneRa.XLL.ApplicationContainers;
using RalneRa.XLL.COM;
using RalneRa.XLL.Logging;
using RalneRa.XLL.ModelBinding;
using RalneRa.XLL.Ribbons;
using RalneRa.XLL.Services;
using Thingie.WPF.KeyboardShortcuts;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace RalneRa.Tests.Runtime
{
    // The add-in's services as RuntimeAddin.AutoOpen wires them, in the Excel and Excel-DNA stand-ins. Mono can't load WPF, so
    // these are checked by reading: AutoOpen itself, everything that needs an IDialogService implementation (the loaders'
    // Initialize, the trust prompt) and AppBase.Start (its lambdas share a class with one over a WPF Window), hence an app's
    // [EventHandler] methods.
    public class RuntimeTests : IDisposable
    {
        private const string AppId = "SampleApp";
        private const string AppDll = "RalneRa.Tests.SampleApp.dll";
        private readonly string root = Path.Combine(Path.GetTempPath(), "runtime-" + Guid.NewGuid().ToString("N"));
        private readonly InMemoryApplication excel = new InMemoryApplication();
        private readonly byte[] dll = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDll));
        private IUnityContainer container;

        public RuntimeTests()
        {
            FolderAccessor.AppdataRoot = Path.Combine(root, "appdata");
            if (LogManager.Configuration == null)
                LogManager.Configuration = new LoggingConfiguration();
            OnExcel(() => container = CreateContainer());
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        [Fact]
        public void ExtensionApp_IsLoadedIntoItsOwnAppDomain_AndItsCachedFunctionAnswers()
        {
            InstallExtension();
            var startInfo = container.Resolve<FolderApplicationsContainer>().GetManifests().Single();
            var loader = new AppDomainAppLoader(null, container.Resolve<EventAggregator>(), container.Resolve<BackgroundLogManager>(),
                container.Resolve<ShortcutService>(), container.Resolve<DebuggerAccessor>(), container.Resolve<IExcelAccessor>(), null,
                container.Resolve<ISyncRunner>(), container.Resolve<Jot.Tracker>());
            ApplicationProxy proxy = null;
            OnExcel(() =>
            {
                proxy = (ApplicationProxy)typeof(AppDomainAppLoader).GetMethod("CreateProxy", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(loader, new object[] { startInfo });
                proxy.InitializeProxy(RuntimeAddin.CurrentVersion, startInfo.Manifest, new DataStoreMbroWrapper(startInfo.DataStore),
                    container.Resolve<BackgroundLogManager>().GetLogger(AppId), null, null, null, null);
            });

            Assert.True(RemotingServices.IsTransparentProxy(proxy));
            Assert.Equal("Hello Ann #1", proxy.CallFunction("RalneRa.Tests.SampleApp.Greetings", "Greet", new object[] { "Ann" }));
            Assert.Equal("Hello Ann #1", proxy.CallFunction("RalneRa.Tests.SampleApp.Greetings", "Greet", new object[] { "Ann" }));
            Assert.Equal("Hello Bob #2", proxy.CallFunction("RalneRa.Tests.SampleApp.Greetings", "Greet", new object[] { "Bob" }));
            OnExcel(() => proxy.Unload());
        }

        [Fact]
        public void ContextMenuCommand_AppearsOnTheNextWorkbookActivation_AndItsButtonRunsIt()
        {
            var command = new Command();
            OnExcel(() =>
            {
                new ContextMenuService(container.Resolve<IExcelAccessor>(), new GlobalBoundaryChecker(), new PassthroughSyncRunner(), null).AddCommand(command);
                Assert.Empty(excel.CommandBars["Cell"].Controls);
                excel.Workbooks.Add();
                excel.CommandBars["Cell"].Controls.OfType<InMemoryCommandBarButton>().Single(b => b.Caption == "Greet").Execute();
            });

            Assert.True(command.Executed);
        }

        [Fact]
        public void AppRibbon_IsShownThroughItsProxy_ItsValuesFollowTheApp_AndItsButtonReachesTheApp()
        {
            var appRibbon = new Ribbon();
            var adapter = (RibbonAdapter)Activator.CreateInstance(typeof(RibbonAdapter), true);
            adapter.Initialize(AppId, new RibbonProxy(appRibbon), new PassthroughSyncRunner(), new GlobalBoundaryChecker(), null,
                container.Resolve<BackgroundLogManager>());
            adapter.UpdateAsync().Wait();
            OnExcel(() => ExcelComAddInHelper.LoadComAddIn(adapter));
            var ribbonUI = ExcelDnaStandIn.Ribbons.Last();
            Assert.Equal("Greet", ribbonUI.Get("greetButton", "getLabel"));
            Assert.Equal(true, ribbonUI.Get("sampleTab", "getVisible"));

            ribbonUI.Click("greetButton");
            appRibbon.Label = "Greet again";

            Assert.Equal(1, appRibbon.Clicks);
            WaitUntil(() => "Greet again".Equals(ribbonUI.Get("greetButton", "getLabel")));
        }

        [Fact]
        public void RuntimeClientAPI_StartRequests_AreHandledByTheExtensionAndWorkbookContainers()
        {
            InstallExtension();
            var added = new List<AppAddedArgs>();
            var appsContainer = container.Resolve<IApplicationsContainer>();
            appsContainer.ApplicationAdded += (s, e) => added.Add(e);
            OnExcel(() => container.Resolve<WorkbookApplicationsContainer>().Start());

            var client = container.Resolve<RuntimeClientAPI>();
            client.RunExtensionApp(AppId);
            OnExcel(() => { });
            Assert.Equal(AppId, Assert.Single(added).ApplicationInfo.Manifest.ApplicationId);

            Rid location = null;
            OnExcel(() =>
            {
                var workbook = excel.Workbooks.Add();
                var store = new WorkbookDataStore(new SimpleWorkbookAccessor(workbook, container.Resolve<ISyncRunner>()));
                var manifest = Manifest("WorkbookApp");
                store.Save("app/" + ApplicationManifest.ManifestFileName, manifest.Serialize());
                location = store.GetRid("app");
                container.Resolve<TrustedAppsCollection>().TrustApp(manifest, location);
            });
            client.RunWorkbookApp(location);
            OnExcel(() => { });

            Assert.Equal(2, added.Count);
            Assert.Equal("WorkbookApp", added[1].ApplicationInfo.Manifest.ApplicationId);
            Assert.Equal("Workbook", added[1].ApplicationInfo.RootFolderLocation.StoreKind);
            Assert.True(added[1].ShouldRecalculate);
        }

        [Fact]
        public void RuntimeClientAPI_LogListener_ReceivesTheEntriesLoggedBeforeIt()
        {
            var client = container.Resolve<RuntimeClientAPI>();
            var first = new LogListener();
            client.RegisterLogListener(first);
            container.Resolve<BackgroundLogManager>().GetLogger("RuntimeTests").Info("logged before the IDE connected");
            WaitUntil(() => first.Messages.Any(m => m.Contains("logged before the IDE connected")));

            var second = new LogListener();
            client.RegisterLogListener(second);

            Assert.Contains(second.Messages, m => m.Contains("logged before the IDE connected"));
        }

        [Fact]
        public void VbaEvent_IsSentToTheActiveWorkbooksEndpoint()
        {
            typeof(RuntimeAddin).GetProperty(nameof(RuntimeAddin.Container)).SetValue(null, container);
            OnExcel(() => excel.Workbooks.Add());
            var events = new List<AppEventData>();
            container.Resolve<EventAggregator>().Subscribe(API.AppEvent, events.Add);

            new API().SendEventWithData("Greet", "Bob");

            var sent = Assert.Single(events);
            Assert.Equal(excel.ActiveWorkbook.Name, sent.EndpointId);
            Assert.Equal("Greet", sent.EventName);
            Assert.Equal("Bob", sent.Parameter);
        }

        private IUnityContainer CreateContainer()
        {
            var syncRunner = new DnaSyncRunner();
            var c = new UnityContainer();
            c.RegisterType<RelayLogListener>(new ContainerControlledLifetimeManager());
            c.RegisterType<BackgroundLogManager>(new ContainerControlledLifetimeManager());
            c.RegisterInstance(syncRunner);
            c.RegisterType<ISyncRunner, DnaSyncRunner>(new ContainerControlledLifetimeManager());
            c.RegisterFactory<LogCollectorService>(x => new LogCollectorService(a => syncRunner.Enqueue(a, true)), new ContainerControlledLifetimeManager());
            c.RegisterType<FolderApplicationsContainer>(new ContainerControlledLifetimeManager());
            c.RegisterType<WorkbookApplicationsContainer>(new ContainerControlledLifetimeManager());
            c.RegisterType<EventAggregator>(new ContainerControlledLifetimeManager());
            c.RegisterType<DebuggerAccessor>(new ContainerControlledLifetimeManager());
            c.RegisterFactory<Jot.Tracker>(x => new Jot.Tracker(new Jot.Storage.JsonFileStore(Path.Combine(root, "state"))), new ContainerControlledLifetimeManager());
            c.RegisterFactory<IApplicationsContainer>(x => new CompositeApplicationsContainer(x.Resolve<FolderApplicationsContainer>(), x.Resolve<WorkbookApplicationsContainer>()),
                new ContainerControlledLifetimeManager());
            c.RegisterInstance<IDialogService>(null);
            c.RegisterFactory<TrustedAppsCollection>(x => new TrustedAppsCollection(Path.Combine(root, "trusted")), new ContainerControlledLifetimeManager());
            c.RegisterInstance(c.Resolve<RuntimeClientAPI>());
            c.RegisterInstance(new ShortcutService());
            c.RegisterFactory<IExcelAccessor>(x => x.Resolve<DnaExcelAccessor>().WithRetry());
            return c;
        }

        private void InstallExtension()
        {
            var source = Directory.CreateDirectory(Path.Combine(root, "package")).FullName;
            File.WriteAllBytes(Path.Combine(source, AppDll), dll);
            File.WriteAllText(Path.Combine(source, ApplicationManifest.ManifestFileName), Manifest(AppId).Serialize());
            var files = new[] { AppDll, ApplicationManifest.ManifestFileName }.Select(f => new PackageFileInfo(Path.Combine(source, f), f));
            new ExtensionsContainer().AddPackageAsync(new Dependency(new PackageMetadata(AppId, "1.0.0"),
                new[] { new PackageContentsInfo(new PackageId(AppId, "1.0.0"), "feed", files.ToArray(), new PackageFileInfo[0]) })).Wait();
        }

        private ApplicationManifest Manifest(string applicationId)
        {
            var greet = new FunctionManifestEntry("SAMPLE.GREET", null, "RalneRa.Tests.SampleApp.Greetings", "Greet", FunctionKind.Sync, false,
                new[] { new ArgumentManifestEntry("name", "", typeof(string), false, null) }, false);
            return new ApplicationManifest(applicationId, AppDll, new[] { greet }, new[] { "GreetCommand" },
                new FileRecordsCollection(new[] { new FileRecord(AppDll, dll.ComputeHash()) }), "1.0");
        }

        private void OnExcel(Action action)
        {
            ExcelDnaStandIn.Load(excel, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RalneRa.XLL.xll"), new ActionAddIn(action));
        }

        private static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        private class ActionAddIn : IExcelAddIn
        {
            private readonly Action action;

            public ActionAddIn(Action action)
            {
                this.action = action;
            }

            public void AutoOpen() => action();

            public void AutoClose()
            {
            }
        }

        private class Command : IContextMenuCommand
        {
            public bool Executed { get; private set; }
            public IReadOnlyCollection<string> AllowedLocations { get; } = new[] { "Cell" };
            public string Caption { get; set; } = "Greet";
            public string Category { get; set; }
            public bool Enabled { get; set; } = true;
            public int FaceId { get; set; }
            public string MaskResourceName { get; set; }
            public int Order { get; set; }
            public string PictureResourceName { get; set; }
            public bool Visible { get; set; } = true;
            public IContextMenuCommand[] ChildCommands { get; } = new IContextMenuCommand[0];

            public event EventHandler<CommandChangedArgs> Changed;

            public void Execute() => Executed = true;
        }

        private class Ribbon : IRibbon, INotifyPropertyChanged
        {
            private string label = "Greet";

            public event EventHandler<RibbonControlChangeRequiredArgs> ControlUpdateRequired;
            public event EventHandler<ActivateTabRequestArgs> ActivateTabRequested;
            public event PropertyChangedEventHandler PropertyChanged;

            public int Clicks { get; private set; }

            public string Label
            {
                get => label;
                set
                {
                    label = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Label)));
                }
            }

            public string GetRibbonUI() => @"<customUI xmlns='http://schemas.microsoft.com/office/2006/01/customui'><ribbon><tabs>
                <tab id='sampleTab' label='Sample'><group id='sampleGroup' label='Sample'>
                <button id='greetButton' getLabel='Label' onAction='Greet_Click' /></group></tab></tabs></ribbon></customUI>";

            public void Greet_Click() => Clicks++;
        }

        private class LogListener : MarshalByRefObject, ILogListener
        {
            public List<string> Messages { get; } = new List<string>();

            public void AddEntry(LogItem item)
            {
                lock (Messages)
                    Messages.Add(item.Message);
            }
        }
    }
}
