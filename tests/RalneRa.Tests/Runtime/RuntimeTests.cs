using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using ExcelDna.Integration;
using Microsoft.Office.Core.InMemory;
using Microsoft.Office.Interop.Excel.InMemory;
using NLog;
using NLog.Config;
using RalneRa.Apps.Contract;
using RalneRa.Engines;
using RalneRa.FileSystem;
using RalneRa.Logging;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;
using RalneRa.Runtime.Client;
using RalneRa.Runtime.Library;
using RalneRa.Tests.Excel;
using RalneRa.Tests.ProjectSystem;
using RalneRa.Tests.UI;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.Tools.Sync;
using RalneRa.XLL;
using RalneRa.XLL.ApplicationContainers;
using RalneRa.XLL.COM;
using RalneRa.XLL.Logging;
using RalneRa.XLL.Ribbons;
using RalneRa.XLL.Services;
using Thingie.WPF.KeyboardShortcuts;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace RalneRa.Tests.Runtime
{
    // The add-in's services as RuntimeAddin.InitializeContainer and AutoOpen register and start them, in the Excel and Excel-DNA
    // stand-ins, with a dialog double and the stores under a temporary folder. AutoOpen itself names WPF types: checked by reading.
    [Collection("AppData")]
    public class RuntimeTests : IDisposable
    {
        private const string AppId = "SampleApp";
        private const string AppDll = "RalneRa.Tests.SampleApp.dll";
        private readonly string root = Path.Combine(Path.GetTempPath(), "runtime-" + Guid.NewGuid().ToString("N"));
        private readonly InMemoryApplication excel = new InMemoryApplication();
        private readonly byte[] dll = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDll));
        private readonly RecordingDialogService dialogs = new RecordingDialogService();
        private IUnityContainer container;
        private ApplicationsManager appsManager;

        public RuntimeTests()
        {
            FolderAccessor.AppdataRoot = Path.Combine(root, "appdata");
            if (LogManager.Configuration == null)
                LogManager.Configuration = new LoggingConfiguration();
            OnExcel(() => container = CreateContainer());
        }

        public void Dispose()
        {
            if (appsManager != null)
                OnExcel(appsManager.Dispose);
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        [Fact]
        public void ExtensionApp_IsStartedInItsOwnAppDomain_AndItsRegisteredFunctionAnswersOncePerArguments()
        {
            InstallExtension();
            StartRuntime();

            // it starts on a worker thread; its menu comes with the first workbook activation after that
            WaitUntil(() => OnExcel(() => excel.Workbooks.Add().Application.CommandBars["Cell"].Controls.OfType<InMemoryCommandBarButton>().Any()));
            OnExcel(() => excel.CommandBars["Cell"].Controls.OfType<InMemoryCommandBarButton>().Single(b => b.Caption == "Greet").Execute());
            Assert.Equal("Greet: Hello", Assert.Single(dialogs.Infos));
            string greeting = excel.Run("SAMPLE.GREET", "Ann");
            Assert.StartsWith("Hello Ann #1 from Domain_SampleApp_", greeting);
            Assert.Equal(greeting, excel.Run("SAMPLE.GREET", "Ann"));
            Assert.StartsWith("Hello Bob #2 ", excel.Run("SAMPLE.GREET", "Bob"));
        }

        [Fact]
        public void WorkbookApp_AsksForTrust_AYesIsRememberedAndLoadsIt_ANoDoesNot()
        {
            var path = SaveWorkbookWithApp();
            StartRuntime();
            dialogs.YesNoAnswers.Enqueue(false);
            dialogs.YesNoAnswers.Enqueue(true);

            OnExcel(() => excel.Workbooks.Open(path));
            OnExcel(() => { }); // the macros it queued: function registrations
            Assert.Contains("Do you trust this code", Assert.Single(dialogs.Questions));
            Assert.Throws<COMException>(() => excel.Run("SAMPLE.GREET", "Ann"));

            OnExcel(() => excel.ActiveWorkbook.Close());
            OnExcel(() => excel.Workbooks.Open(path));
            OnExcel(() => { });

            Assert.Equal(2, dialogs.Questions.Count);
            Assert.True(container.Resolve<TrustedAppsCollection>().IsTrusted(Manifest("WorkbookApp")));
            Assert.StartsWith("Hello Ann #1 ", excel.Run("SAMPLE.GREET", "Ann"));
        }

        [Fact]
        public void WorkbookAppWithAContextMenuCommand_LetsANewWorkbookBeAdded_AndItsButtonComesWithTheNextActivation()
        {
            var path = OpenTrustedWorkbookApp();

            OnExcel(() =>
            {
                excel.Workbooks.Add();
                excel.Workbooks.Open(path);
                excel.CommandBars["Cell"].Controls.OfType<InMemoryCommandBarButton>().Single(b => b.Caption == "Greet").Execute();
            });

            Assert.Equal("Greet: Hello", Assert.Single(dialogs.Infos));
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

            var removed = new List<AppRemovedArgs>();
            appsContainer.ApplicationRemoved += (s, e) => removed.Add(e);
            OnExcel(() => excel.ActiveWorkbook.SaveAs(Path.Combine(root, "Renamed.xlsx")));
            Assert.Equal(location.StoreName, Assert.Single(removed).ApplicationInfo.RootFolderLocation.StoreName);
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
        public void VbaEvent_ReachesTheEventHandlerOfTheActiveWorkbooksApp()
        {
            OpenTrustedWorkbookApp();
            typeof(RuntimeAddin).GetProperty(nameof(RuntimeAddin.Container)).SetValue(null, container);

            new API().SendEventWithData("Greet", "Bob");

            Assert.Equal("Greet: Hello Bob", Assert.Single(dialogs.Infos));
        }

        [Fact]
        public void ProjectBuiltByTheProjectSystem_IsRunByTheRuntime_AndItsFunctionAnswers()
        {
            StartRuntime();
            var projects = ProjectSystemTests.NewContainer(Path.Combine(root, "appdata", "Modules"), runtimeApi: container.Resolve<RuntimeClientAPI>());
            var project = projects.NewProject("Calc");
            project.AddCodeFile("Functions.cs", ProjectSystemTests.FunctionsCode);
            project.BuildAsync(CancellationToken.None).Wait();

            project.Run();

            WaitUntil(() =>
            {
                try { return excel.Run("CALC.TWICE", 21.0) is double; }
                catch (COMException) { return false; }
            });
            Assert.Equal(42.0, excel.Run("CALC.TWICE", 21.0));
        }

        [Fact]
        public void DataContextFileProject_ItsHandlerBoundToTheWorkbooksTable_RunsWhenTheTableChanges()
        {
            var workbook = excel.Workbooks.Add();
            var modules = Path.Combine(root, "appdata", "Modules");
            var project = ProjectSystemTests.NewProjectOverPeople(workbook, modules);
            project.AddCodeFile("Watcher.cs", @"using RalneRa.Apps;
using RalneRa.Apps.Contract;
namespace Shop
{
    public class Watcher : ComponentBase
    {
        private readonly IDialogService dialogs;
        public Watcher(IDialogService dialogs) { this.dialogs = dialogs; }

        [EventHandler(""People"")]
        public void PeopleChanged(object parameter) => dialogs.ShowInfo(""People changed"", ""Shop"");
    }
}");
            project.BuildAsync(CancellationToken.None).Wait();

            var bin = new FileDataStore(Path.Combine(modules, "Shop", "bin"));
            var logs = container.Resolve<BackgroundLogManager>();
            var proxy = new InProcessAppProxy(new StandInExcelAccessor(excel));
            proxy.InitializeProxy(RuntimeAddin.CurrentVersion, ApplicationManifest.Deserialize(bin.ReadAsString(ApplicationManifest.ManifestFileName)), bin, logs.GetLogger("Shop"),
                new AppShortcutService(new ShortcutService(), new GlobalBoundaryChecker(), new PassthroughSyncRunner(), logs), null, dialogs, null);
            proxy.Start();
            workbook.GetTable("People").Delete();

            WaitUntil(() => dialogs.Infos.Contains("Shop: People changed"));
            proxy.Unload();
        }

        [Fact]
        public void SQLiteFunctionScript_CodeBehindIsCompiledByTheBuild_AndTheFunctionAnswersInTheRuntime()
        {
            StartRuntime();
            var project = ProjectSystemTests.NewContainer(Path.Combine(root, "appdata", "Modules"), runtimeApi: container.Resolve<RuntimeClientAPI>()).NewProject("Sql");
            var script = project.NewSQLiteScript();
            script.ResetContent("{function 'SQL.TWICE'(float x = 1)}\nselect {x} * 2 as twice");
            script.SaveAs("Twice.sqi");
            var parse = SQLPreprocessor.Parse(script.Contents);
            // the code-behind that the SQLite script loader writes when the script is saved (behind the SQL development licence check)
            project.AddCodeFile("Twice.g.cs", project.TemplateProvider.TemplateScriptFunctionClass(parse.IncludeHaders, script.TableFilter.ToString(), script.IncludeHiddenColumns,
                parse.RoutineName, "Sql", "Twice", nameof(SQLiteEngineBuilder), script.ConnectionStringName, script.Contents, parse.Parameters));
            project.BuildAsync(CancellationToken.None).Wait();

            project.Run();

            WaitUntil(() =>
            {
                try { return excel.Run("SQL.TWICE", 21.0) is object[,]; }
                catch (COMException) { return false; }
            });
            Assert.Equal(42.0, ((object[,])excel.Run("SQL.TWICE", 21.0))[0, 0]);
        }

        [Fact]
        public void PublishedProject_IsInstalledByPackageHandler_AndTheRuntimeFindsItsManifest()
        {
            var appData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            var packages = Environment.GetEnvironmentVariable("NUGET_PACKAGES");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(root, "config")).FullName);
            Environment.SetEnvironmentVariable("NUGET_PACKAGES", Path.Combine(root, "packages"));
            try
            {
                var feed = Directory.CreateDirectory(Path.Combine(root, "feed")).FullName;
                new PackageHandler().UpdatePackageSources(new[] { new NugetFeed("Local", feed, true, null, null, FeedTypes.PackagesAndExtensions) });
                var project = ProjectSystemTests.NewContainer(Path.Combine(root, "appdata", "Modules")).NewProject("Calc");
                project.AddCodeFile("Functions.cs", ProjectSystemTests.FunctionsCode);
                project.ConfigFile.UpdateConfiguration(c => c.Authors = "Acme");

                project.PublishAsync("Local").Wait();
                var extensions = container.Resolve<FolderApplicationsContainer>();
                new PackageHandler().InstallPackageAsync(new PackageId("Calc", "1.0.0"), extensions, CancellationToken.None).Wait();

                var manifest = extensions.GetManifests().Single().Manifest;
                Assert.Equal("CALC.TWICE", manifest.Functions.Single().Name);
                Assert.True(manifest.DllFilesCollection.VerifyFileHash(manifest.MainAssembly, File.ReadAllBytes(Path.Combine(root, "appdata", "Extensions", "Calc", manifest.MainAssembly))));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
                Environment.SetEnvironmentVariable("NUGET_PACKAGES", packages);
            }
        }

        private IUnityContainer CreateContainer()
        {
            var c = (IUnityContainer)typeof(RuntimeAddin).GetMethod("InitializeContainer", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            c.RegisterFactory<Jot.Tracker>(x => new Jot.Tracker(new Jot.Storage.JsonFileStore(Path.Combine(root, "state"))), new ContainerControlledLifetimeManager());
            c.RegisterInstance<IDialogService>(dialogs);
            c.RegisterFactory<TrustedAppsCollection>(x => new TrustedAppsCollection(Path.Combine(root, "trusted")), new ContainerControlledLifetimeManager());
            c.RegisterInstance(c.Resolve<RuntimeClientAPI>());
            c.RegisterInstance(new ShortcutService());
            c.RegisterFactory<IExcelAccessor>(x => x.Resolve<DnaExcelAccessor>().WithRetry());
            return c;
        }

        // What AutoOpen starts, on Excel's thread.
        private void StartRuntime()
        {
            OnExcel(() =>
            {
                appsManager = container.Resolve<ApplicationsManager>();
                appsManager.Initialize();
                appsManager.StartApps();
                container.Resolve<WorkbookApplicationsContainer>().Start();
            });
        }

        private string SaveWorkbookWithApp()
        {
            var path = Path.Combine(Directory.CreateDirectory(root).FullName, "Greetings.xlsx");
            OnExcel(() =>
            {
                var workbook = excel.Workbooks.Add();
                var store = new WorkbookDataStore(new SimpleWorkbookAccessor(workbook, new PassthroughSyncRunner()));
                store.Save("app/" + AppDll, dll);
                store.Save("app/" + ApplicationManifest.ManifestFileName, Manifest("WorkbookApp").Serialize());
                workbook.SaveAs(path);
                workbook.Close();
            });
            return path;
        }

        private string OpenTrustedWorkbookApp()
        {
            var path = SaveWorkbookWithApp();
            StartRuntime();
            dialogs.YesNoAnswers.Enqueue(true);
            OnExcel(() => excel.Workbooks.Open(path));
            return path;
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

        private T OnExcel<T>(Func<T> function)
        {
            T result = default;
            OnExcel(() => { result = function(); });
            return result;
        }

        private static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        // The app proxy as the add-in's AppDomain proxy is, with the app reaching the in-memory Excel directly: the add-in's proxy finds
        // Excel by its window (HwndExcelAccessor) and runs on Excel's message loop, which neither exists here.
        private class InProcessAppProxy : ApplicationProxy
        {
            private readonly IExcelAccessor excelAccessor;

            public InProcessAppProxy(IExcelAccessor excelAccessor)
            {
                this.excelAccessor = excelAccessor;
            }

            protected override ISyncRunner SyncRunner { get; } = new PassthroughSyncRunner();

            protected override void CreateExcelAccessors(out IExcelAccessor excel, out IWorkbookAccessor workbook)
            {
                excel = excelAccessor;
                workbook = new ActiveWorkbookAccessor(excelAccessor);
            }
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
