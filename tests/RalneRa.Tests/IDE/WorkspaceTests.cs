using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DataWebServices;
using Torbenex.Client.Http;
using Jot;
using Jot.Storage;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Apps.Services;
using RalneRa.Authentication;
using RalneRa.Common.UI;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.FileSystem;
using RalneRa.IDE.Library;
using RalneRa.Lang.Common.AutocompleteFileters;
using RalneRa.Licensing;
using RalneRa.Logging;
using RalneRa.Logging.UI;
using RalneRa.Model;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Excel;
using RalneRa.Runtime.Client;
using RalneRa.Services;
using RalneRa.Tests.Excel;
using RalneRa.Tests.Licensing;
using RalneRa.Tests.Scripts;
using RalneRa.Tests.UI;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.Tools.Sync;
using RalneRa.UI.Main;
using RalneRa.UI.Main.Commands.ConnectCommands;
using RalneRa.UI.Main.Commands.EditorCommands;
using RalneRa.UI.Panes.CodeEditor;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.UI.Undocked;
using RalneRa.XLL;
using Thingie.WPF.Controls.ObjectExplorer;
using Torbenex.Client;
using Torbenex.Server;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace RalneRa.Tests.IDE
{
    // The IDE as Bootstrapper.InitContainer (018) builds it, with its WPF-free registrations; the host's parts are replaced: the
    // in-memory Excel for the one found through its window, a hidden window for ExternalWindowManager, the recording dialog
    // service for the WPF one. Its commands, explorers and shortcuts are driven as the workspace creates them. Licence checks
    // refuse (the licence server stand-in); the work behind them is entered after the check.
    [Collection("AppData")]
    public class WorkspaceTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ide-" + Guid.NewGuid().ToString("N"));
        private readonly string oldAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string oldPackages = Environment.GetEnvironmentVariable("NUGET_PACKAGES");
        private readonly LicenseServerStandIn licenceServer = new LicenseServerStandIn();
        private readonly DeploymentStandIn releases = new DeploymentStandIn();
        private readonly ChatCompletionStandIn gpt = new ChatCompletionStandIn(messages => $"SELECT COUNT(*) FROM People -- {messages.Last()["content"]}");
        private readonly RecordingDialogService dialogs = new RecordingDialogService();
        private readonly HiddenWindow window = new HiddenWindow();
        private readonly Workbook book;

        public WorkspaceTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(root, "appdata")).FullName);
            Environment.SetEnvironmentVariable("NUGET_PACKAGES", Path.Combine(root, "packages"));
            QSLicenserTests.TestQSLicenser.Server = licenceServer.Url;
            book = new InMemoryApplication().Workbooks.Add();
            Worksheet sheet = book.Worksheets[1];
            sheet.get_Range("A1", "B3").Value = new object[,] { { "Name", "Age" }, { "Ann", 30.0 }, { "Bob", 20.0 } };
            sheet.ListObjects.AddEx(XlListObjectSourceType.xlSrcRange, sheet.get_Range("A1", "B3"), null, XlYesNoGuess.xlYes).Name = "People";
            sheet.get_Range("D1").Value = 25.0;
            ((InMemoryNames)book.Names).Add("MinAge", "=Sheet1!$D$1");
        }

        public void Dispose()
        {
            gpt.Dispose();
            releases.Dispose();
            licenceServer.Dispose();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldAppData);
            Environment.SetEnvironmentVariable("NUGET_PACKAGES", oldPackages);
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        private class HiddenWindow : UIManager
        {
            public bool Focused { get; set; } = true;
            public override IntPtr Hwnd => IntPtr.Zero;
            public override bool HasFocus => Focused;
            public override void Show(Workspace2 workspace) => IsVisible = true;
            public override void Hide() => IsVisible = false;
            public override void ResetIDELayout() { }
        }

        // As the IDE's WorkbookProjectsManagerExternalIDE (018), which adds nothing to its base.
        private class WorkbookProjects(IExcelAccessor excelAccessor, IRuntimeClientAPI runtimeApi, ICredentialsResolutionStrategy credentials, IUnityContainer unityContainer,
            ILicenseManager licenseManager, TrustedAppsCollection trustedApps, ISQLCodeSettings sqlCodeSettings, IAboutSheetConfig aboutSheetConfig, ISyncRunner syncRunner)
            : WorkbookProjectsContainer(excelAccessor, runtimeApi, credentials, unityContainer, licenseManager, trustedApps, sqlCodeSettings, aboutSheetConfig, syncRunner);

        // Bootstrapper.InitContainer's registrations, in its order, less the logging set-up, the IPC channel and the tracking extensions.
        private IUnityContainer NewIDE(IRuntimeClientAPI runtime)
        {
            var syncRunner = new PassthroughSyncRunner();
            var logCollectorService = new LogCollectorService(a => syncRunner.Enqueue(a, true));
            var container = new UnityContainer();
            container.RegisterInstance(container);
            container.RegisterFactory<Tracker>(c => new Tracker(new JsonFileStore(Path.Combine(root, "State"))), new ContainerControlledLifetimeManager());
            container.RegisterInstance(logCollectorService);
            container.RegisterType<EditorSettings>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISQLCodeSettings, EditorSettings>(new ContainerControlledLifetimeManager());
            container.RegisterType<GeneralSettings>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAboutSheetConfig, GeneralSettings>(new ContainerControlledLifetimeManager());
            container.RegisterFactory<IGptService>(c => new GptTurboService(c.Resolve<GeneralSettings>()) { BaseAddress = new Uri(gpt.Url + "v1/") });
            container.RegisterInstance(new DeploymentClient(releases.Url));
            container.RegisterType<EditorSearchHistory>(new ContainerControlledLifetimeManager());
            container.RegisterType<EventAggregator>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDebuggerAPI, DebuggerAPI>(new ContainerControlledLifetimeManager());
            container.RegisterFactory<ExtensionProjectsContainer>(c => new ExtensionProjectsContainer(new FileDataStore(Path.Combine(root, "Modules"), c.Resolve<ISyncRunner>()),
                c.Resolve<ExtensionsContainer>(), c.Resolve<IRuntimeClientAPI>(), c.Resolve<ICredentialsResolutionStrategy>(), c.Resolve<ISyncRunner>(), c, logCollectorService,
                c.Resolve<ILicenseManager>(), c.Resolve<ISQLCodeSettings>()), new ContainerControlledLifetimeManager());
            container.RegisterInstance<ISyncRunner>(syncRunner);
            container.RegisterInstance<IExcelAccessor>(new StandInExcelAccessor(book.Application));
            container.RegisterInstance(runtime);
            container.RegisterFactory<WorkbookProjectsContainer>(c =>
            {
                var manager = new WorkbookProjects(c.Resolve<IExcelAccessor>(), c.Resolve<IRuntimeClientAPI>(), c.Resolve<ICredentialsResolutionStrategy>(), c,
                    c.Resolve<ILicenseManager>(), c.Resolve<TrustedAppsCollection>(), c.Resolve<ISQLCodeSettings>(), c.Resolve<IAboutSheetConfig>(), c.Resolve<ISyncRunner>());
                manager.Initialize();
                return manager;
            }, new ContainerControlledLifetimeManager());
            container.RegisterFactory<IWorkbookDataEventsSource>(c => new DebouncedWorkbookEventsSource(c.Resolve<IWorkbookAccessor>(),
                new BasicWorkbookChangedDataEventsSource(c.Resolve<IWorkbookAccessor>())), new HierarchicalLifetimeManager());
            container.RegisterType<ProjectsSource>(new ContainerControlledLifetimeManager());
            container.RegisterInstance(new DocumentPositionsRegistry(container.Resolve<EventAggregator>()));
            container.RegisterInstance(new EditorPositionNavigationService(container.Resolve<EventAggregator>()));
            container.RegisterType<ITextItemsFilterFactory, DefaultTextItemsFilterFactory>(new ContainerControlledLifetimeManager());
            container.RegisterFactory<TrustedAppsCollection>(c => new TrustedAppsCollection(Path.Combine(root, "Trusted")), new ContainerControlledLifetimeManager());
            container.RegisterType<SnippetManager>(new ContainerControlledLifetimeManager());
            container.RegisterFactory<ExtensionsContainer>(c => new ExtensionsContainer(Path.Combine(root, "Extensions")), new ContainerControlledLifetimeManager());
            container.RegisterType<ActivationVM, QSActivationVM>(new ContainerControlledLifetimeManager());
            container.RegisterInstance<QSLicenser>(new QSLicenserTests.TestQSLicenser());
            container.RegisterFactory<ILicenseManager>(c => c.Resolve<QSLicenser>());
            container.RegisterFactory<LicenseManager>(c => c.Resolve<QSLicenser>());
            container.RegisterType<CredentialsVault, QSCredentialsVault>(new ContainerControlledLifetimeManager());
            container.RegisterType<CredentialsResolutionStrategy>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICredentialsResolutionStrategy, CredentialsResolutionStrategy>(new ContainerControlledLifetimeManager());
            container.RegisterType<Workspace2>(new ContainerControlledLifetimeManager());
            container.RegisterType<DebuggerVM>(new ContainerControlledLifetimeManager());
            container.RegisterFactory<LogViewerVM>(c => new LogViewerVM("IDELogViewer", LogLevels.Info, c.Resolve<LogCollectorService>(), c.Resolve<ISyncRunner>(), c.Resolve<Tracker>()),
                new ContainerControlledLifetimeManager());
            container.RegisterInstance<UIManager>(window);
            container.RegisterType<WindowService>(new ContainerControlledLifetimeManager());
            container.RegisterType<TQShortcutService>(new ContainerControlledLifetimeManager());
            container.RegisterInstance<IDialogService>(dialogs);
            return container;
        }

        private Workspace2 NewWorkspace() => NewIDE(new RuntimeClientAPI(new PassthroughSyncRunner(), new RelayLogListener())).Resolve<Workspace2>();

        private static T Node<T>(NodeVM parent, string name) where T : NodeVM => (T)parent.Nodes.Single(n => n.Name == name);

        // Runs a context-menu command of a node, through its submenus, as the tree's menu runs it.
        private static void Execute(NodeVM node, params string[] menu)
        {
            var command = node.ContextCommands.Single(c => c.Text == menu[0]);
            foreach (var text in menu.Skip(1))
                command = command.SubmenuCommands.Single(c => c.Text == text);
            command.Execute(node);
        }

        // A workbook project made in the code explorer, with a workbook data context added from its Add menu (a data-context file
        // is compiled into the project's lib on creation and named in project.config).
        private WorkbookProjectNode NewWorkbookProject(Workspace2 workspace)
        {
            var workbookRoot = (WorkbookRootNode)workspace.CodeExplorerVM.Nodes.Single(n => n.Name == WorkbookRootNode.NAME);
            dialogs.InputAnswers.Enqueue("BookApp");
            dialogs.YesNoAnswers.Enqueue(true);
            Execute(workbookRoot, "Create project");
            var projectNode = (WorkbookProjectNode)Assert.Single(workbookRoot.Nodes);
            dialogs.InputAnswers.Enqueue("BookContext");
            Execute(projectNode, "Add...", "Data context...", "Workbook");
            Assert.Empty(dialogs.Errors);
            return projectNode;
        }

        // Opening a script connects it in the background.
        private static void WaitUntilConnected(InteractiveScript script) => Assert.True(SpinWait.SpinUntil(() => script.State.IsLoaded, 30000), script.State.ToString());

        // A connect command's work behind its licence check: the script of its kind in the chosen project, opened.
        private static async Task<InteractiveScript> ConnectBehindTheLicenceCheck(Workspace2 workspace, RalneRaCommand command)
        {
            var project = workspace.Container.Resolve<ProjectsSource>().GetOrChooseSelectedProject();
            var script = (InteractiveScript)typeof(ConnectCommandBase).GetMethod("CreateScript", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, new object[] { project });
            await workspace.OpenDocumentAsync(script);
            return script;
        }

        [Fact]
        public void Start_TheContainerResolvesTheWorkspaceWithEveryCommand_TheExplorerRoots_AndTheServicesMainPublishes()
        {
            var ide = NewIDE(new RuntimeClientAPI(new PassthroughSyncRunner(), new RelayLogListener()));
            var workspace = ide.Resolve<Workspace2>();

            var commands = typeof(Workspace2).GetProperties().Where(p => typeof(RalneRaCommand).IsAssignableFrom(p.PropertyType)).ToList();
            Assert.True(commands.Count >= 50);
            Assert.All(commands, p => Assert.True(p.GetValue(workspace) != null, p.Name));
            Assert.Equal(new[] { ExtModulesRootNode.NAME, WorkbookRootNode.NAME }, workspace.CodeExplorerVM.Nodes.Select(n => n.Name));
            Assert.Same(workspace, ide.Resolve<Workspace2>());
            Assert.Same(workspace.DebuggerVM, ide.Resolve<DebuggerVM>());
            Assert.IsType<DebuggerAPI>(ide.Resolve<IDebuggerAPI>());
            Assert.NotNull(ide.Resolve<WindowService>());
            Assert.NotNull(ide.Resolve<TQShortcutService>());
        }

        [Fact]
        public async Task ConnectCommands_AreRefusedWithoutALicence_AndBehindTheCheckOpenANewScriptOfTheirKind_WhichTheScriptCommandsRunDuplicateAndReconnect()
        {
            var workspace = NewWorkspace();
            var projectNode = NewWorkbookProject(workspace);
            var requests = licenceServer.RequestCount;

            await workspace.ConnectSQLiteCommand.ExecuteAsync();
            Assert.IsType<DcxFileItem>(workspace.CurrentDocument);
            Assert.Single(dialogs.Errors);
            Assert.True(licenceServer.RequestCount > requests);

            var csharp = await ConnectBehindTheLicenceCheck(workspace, workspace.ConnectCSharpCommand);
            using var disconnectCSharp = new ScriptTests.Disconnecting(csharp);
            var sqlite = await ConnectBehindTheLicenceCheck(workspace, workspace.ConnectSQLiteCommand);
            using var disconnect = new ScriptTests.Disconnecting(sqlite);
            Assert.IsType<CSScript>(csharp);
            Assert.IsType<SQLiteScript>(sqlite);
            Assert.Same(sqlite, workspace.CurrentDocument);
            Assert.All(new[] { csharp, sqlite }, s => Assert.Same(projectNode.Project, s.Project));
            Assert.Equal(3, workspace.Documents.Count());

            WaitUntilConnected(csharp);
            WaitUntilConnected(sqlite);
            Assert.Contains(sqlite.Catalog.GetImportedTables(), t => t.Name == "People");
            Assert.False(workspace.CancelScriptOperationCommand.CanExecute());

            await workspace.RunCommand.ExecuteAsync();
            Assert.Equal(2, dialogs.Errors.Count);
            Assert.Null(sqlite.Result);

            await workspace.DuplicateScriptCommand.ExecuteAsync();
            var copy = Assert.IsType<SQLiteScript>(workspace.CurrentDocument);
            using var disconnectCopy = new ScriptTests.Disconnecting(copy);
            Assert.NotSame(sqlite, copy);
            Assert.True(copy.State.IsLoaded);
            Assert.Equal(4, workspace.Documents.Count());

            workspace.OpenDocument(sqlite);
            await workspace.DisconnectCommand.ExecuteAsync();
            Assert.True(sqlite.State.IsDisconnected);
            Assert.True(workspace.ConfigureScriptCommand.CanExecute());
            await workspace.ReconnectCommand.ExecuteAsync();
            Assert.True(sqlite.State.IsLoaded);
            Assert.False(workspace.ConfigureScriptCommand.CanExecute());
        }

        [Fact]
        public async Task GptCopilot_IsRefusedWithoutALicence_AndBehindTheCheckPutsTheServicesAnswerUnderThePromptLine()
        {
            var workspace = NewWorkspace();
            NewWorkbookProject(workspace);
            var sqlite = await ConnectBehindTheLicenceCheck(workspace, workspace.ConnectSQLiteCommand);
            using var disconnect = new ScriptTests.Disconnecting(sqlite);
            WaitUntilConnected(sqlite);
            sqlite.Contents = "-- count the people";
            sqlite.SelectionStart = 5;

            await workspace.InvokeGptCompleteCommand.ExecuteAsync();
            Assert.Single(dialogs.Errors);
            Assert.Equal("-- count the people", sqlite.Contents);

            await ((InvokeGptCopilotCommand)workspace.InvokeGptCompleteCommand).CompleteAsync(sqlite);
            Assert.Equal("-- count the people\r\n--<gpt_code>\r\nSELECT COUNT(*) FROM People -- count the people\r\n--</gpt_code>", sqlite.Contents);
        }

        [Fact]
        public async Task ObjectExplorer_ShowsTheScriptsCatalog_FetchesTheFirstRowsInADuplicate_AndDeletesAnImportedColumnInTheWorkbook()
        {
            var workspace = NewWorkspace();
            NewWorkbookProject(workspace);
            var context = Assert.IsType<DcxFileItem>(workspace.CurrentDocument);
            WaitUntilConnected(context);
            Assert.Contains(context.Catalog.GetImportedTables(), t => t.Name == "People");
            var sqlite = await ConnectBehindTheLicenceCheck(workspace, workspace.ConnectSQLiteCommand);
            using var disconnect = new ScriptTests.Disconnecting(sqlite);
            WaitUntilConnected(sqlite);
            await ScriptTests.ExecuteAsync(sqlite, "create table Orders (Id int, Total real)");
            await ScriptTests.ExecuteAsync(sqlite, "create view BigOrders as select * from Orders where Total > 100");
            await workspace.RefreshSchemaCommand.ExecuteAsync();
            workspace.CurrentDocument = null;
            workspace.CurrentDocument = sqlite;

            var root = Assert.Single(workspace.ObjectExplorerVM.Nodes);
            Assert.Equal(new[] { "Local tables", "Local variables", "Tables", "Views", "Scalar functions", "Tabular functions", "Stored procedures" }, root.Nodes.Select(n => n.Name));
            Assert.Equal("People", Assert.Single(Node<NodeVM>(root, "Local tables").Nodes).Name);
            Assert.Equal("MinAge", Assert.Single(Node<NodeVM>(root, "Local variables").Nodes).Name);
            var orders = Assert.Single(Node<NodeVM>(root, "Tables").Nodes);
            Assert.Equal("main.Orders", orders.Name);
            Assert.Equal(new[] { "Id", "Total" }, orders.Nodes.Select(n => n.Name));
            Assert.Equal("BigOrders", Assert.Single(Node<NodeVM>(root, "Views").Nodes).Name);
            Assert.Contains(Node<NodeVM>(root, "Scalar functions").GetNodesRecursive(false), n => n.Name == "FormatDateTime");
            Assert.Contains(Node<NodeVM>(root, "Tabular functions").GetNodesRecursive(false), n => n.Name == "unpivot");
            Assert.Empty(Node<NodeVM>(root, "Stored procedures").Nodes);

            Execute(orders, "Fetch first 100 rows");
            var fetch = Assert.IsType<SQLiteScript>(workspace.CurrentDocument);
            using var disconnectFetch = new ScriptTests.Disconnecting(fetch);
            Assert.NotSame(sqlite, fetch);
            Assert.Equal("select * from main.Orders limit 100", fetch.Contents);
            Assert.True(fetch.State.IsLoaded);

            workspace.CurrentDocument = sqlite;
            var age = Node<NodeVM>(Node<NodeVM>(workspace.ObjectExplorerVM.Nodes.Single(), "Local tables").Nodes.Single(), "Age");
            dialogs.YesNoAnswers.Enqueue(true);
            age.Delete();
            Assert.Equal(new object[] { "Name", "Ann", "Bob" }, ((object[,])book.Application.GetTable("People").Range.Value).Cast<object>());
        }

        [Fact]
        public async Task BuildAndRun_BuildsTheCurrentDocumentsProject_AndStartsItThroughTheRuntimesClientAPIOverIPC()
        {
            var runtime = new RuntimeClientAPI(new PassthroughSyncRunner(), new RelayLogListener());
            WorkbookAppStartRequest started = null;
            runtime.WorkbookAppStartRequested += (s, e) => started = e;
            var channelName = RuntimeLibraryConstants.GetRuntimeClientChannel(Process.GetCurrentProcess().Id);
            RemotingUtils.RegisterChannel(channelName);
            RemotingServices.Marshal(runtime, "IRuntimeClientAPI");
            try
            {
                var workspace = NewIDE(new RuntimeClientAPIWrapper(Process.GetCurrentProcess().Id)).Resolve<Workspace2>();
                var projectNode = NewWorkbookProject(workspace);
                Assert.True(workspace.BuildCommand.CanExecute());

                await workspace.BuildCommand.ExecuteAsync();

                Assert.Empty(dialogs.Errors);
                Assert.True(projectNode.Project.State.IsBuilt);
                Assert.Equal(book.FullName, started.Location.StoreName);
                Assert.False(started.AttachDebugger);
            }
            finally
            {
                RemotingServices.Disconnect(runtime);
                ChannelServices.UnregisterChannel(ChannelServices.GetChannel(channelName));
            }
        }

        [Fact]
        public async Task RestorePackages_ReinstallsTheCurrentProjectsPackagesFromItsFeed()
        {
            var handler = new PackageHandler();
            var feed = Directory.CreateDirectory(Path.Combine(root, "feed")).FullName;
            handler.UpdatePackageSources(new[] { new NugetFeed("Local", feed, true, null, null, FeedTypes.PackagesAndExtensions) });
            var dll = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "src")).FullName, "Acme.Core.dll");
            File.WriteAllText(dll, "core");
            await handler.PublishPackageAsync(handler.CreatePackage(new PackageId("Acme.Core", "1.0.0"), "Core", "Core", new[] { "Acme" }, new[] { "excel" }, null, null,
                dll, new PackageId[0], new string[0], new PackageFileInfo[0]), "Local");
            var workspace = NewWorkspace();
            var project = workspace.Container.Resolve<ExtensionProjectsContainer>().NewProject("Shop");
            await handler.InstallPackageAsync(new PackageId("Acme.Core", "1.0.0"), project, CancellationToken.None);
            var installed = Path.Combine(root, "Modules", "Shop", "lib", "Acme.Core.dll");
            File.Delete(installed);

            workspace.OpenDocument(project.GetItems("", false).OfType<CodeFile>().Single(f => f.Name == "App"));
            await workspace.RestorePackagesCommand.ExecuteAsync();

            Assert.Empty(dialogs.Errors);
            Assert.Equal("core", File.ReadAllText(installed));
        }

        [Fact]
        public async Task CodeExplorer_ListsTheMachinesProjects_AddsEachKindOfFileFromItsTemplate_OpensIt_AndRenamesAndDeletesFiles()
        {
            var workspace = NewWorkspace();
            var machine = workspace.CodeExplorerVM.Nodes.Single(n => n.Name == ExtModulesRootNode.NAME);
            dialogs.InputAnswers.Enqueue("Shop");
            dialogs.YesNoAnswers.Enqueue(true);
            Execute(machine, "New extension project");
            var project = Assert.IsType<ExtensionProjectNode>(Assert.Single(machine.Nodes));
            var folder = Path.Combine(root, "Modules", "Shop");
            Assert.IsType<ConfigFileNode>(project.Nodes.Single(n => n.Name == "project"));
            Assert.IsType<CodeFileNode>(project.Nodes.Single(n => n.Name == "App"));

            var added = new Dictionary<string[], string>
            {
                [new[] { "Add...", "Class" }] = "Customer.cs",
                [new[] { "Add...", "Component class" }] = "Orders.cs",
                [new[] { "Add...", "Excel functions class" }] = "Functions.cs",
                [new[] { "Add...", "Settings class" }] = "Options.cs",
                [new[] { "Add...", "Ribbon class" }] = "ShopRibbon.cs",
                [new[] { "Add...", "Context command class" }] = "Clear.cs",
                [new[] { "Add...", "Shortcut binding class" }] = "Keys.cs",
                [new[] { "Add...", "Data context...", "CSV file(s)" }] = "Files.dcx",
                [new[] { "Add...", "Data context...", "Monday.com" }] = "Boards.dcx",
                [new[] { "Add...", "Data context...", "AirTable" }] = "Bases.dcx",
            };
            foreach (var add in added)
            {
                dialogs.InputAnswers.Enqueue(Path.GetFileNameWithoutExtension(add.Value));
                Execute(project, add.Key);
                Assert.Equal(add.Value, ((TxtFileItem)workspace.CurrentDocument).NameWithExtension);
            }
            Assert.Empty(dialogs.Errors);
            Assert.All(added.Values, f => Assert.Single(Directory.GetFiles(folder, f, SearchOption.AllDirectories)));
            // the CSV template's folder C:\Data is missing: its connect fails, and the file is left disconnected, to be deleted
            var files = project.GetNodesRecursive(false).OfType<CodeFileNode>().Single(n => n.Name == "Files");
            var dcx = (DcxFileItem)files.Document;
            workspace.CurrentDocument = dcx;
            Assert.True(SpinWait.SpinUntil(() => dcx.State.IsDisconnected, 10000), dcx.State.ToString());
            await workspace.ReconnectCommand.ExecuteAsync();
            Assert.Contains(@"C:\Data", Assert.Single(dialogs.Errors));
            dialogs.YesNoAnswers.Enqueue(true);
            files.Delete();
            Assert.Empty(Directory.GetFiles(folder, "Files.dcx", SearchOption.AllDirectories));
            dialogs.InputAnswers.Enqueue("Models");
            Execute(project, "Add...", "New folder");
            Assert.True(Directory.Exists(Path.Combine(folder, "Models")));
            Assert.IsType<CodeFolderNode>(project.Nodes.Single(n => n.Name == "Models"));

            var customer = project.GetNodesRecursive(false).OfType<CodeFileNode>().Single(n => n.Name == "Customer");
            customer.Rename("Client");
            Assert.Single(Directory.GetFiles(folder, "Client.cs", SearchOption.AllDirectories));
            Assert.Empty(Directory.GetFiles(folder, "Customer.cs", SearchOption.AllDirectories));
            dialogs.YesNoAnswers.Enqueue(true);
            customer.Delete();
            Assert.Empty(Directory.GetFiles(folder, "Client.cs", SearchOption.AllDirectories));
            Assert.True(SpinWait.SpinUntil(() => !project.GetNodesRecursive(false).Any(n => n.Name == "Client"), 5000));
        }

        // The language is asked after the name (No: Visual Basic); without a licence the settings add the About sheet.
        [Fact]
        public void CreateProject_AsksTheNameAndTheLanguage_MakesAVisualBasicProject_InAWorkbookGivenTheAboutSheet()
        {
            var workspace = NewWorkspace();
            var workbookRoot = workspace.CodeExplorerVM.Nodes.Single(n => n.Name == WorkbookRootNode.NAME);
            dialogs.InputAnswers.Enqueue("VbApp");
            dialogs.YesNoAnswers.Enqueue(false);
            Execute(workbookRoot, "Create project");

            Assert.Empty(dialogs.Errors);
            var project = Assert.IsType<WorkbookProjectNode>(Assert.Single(workbookRoot.Nodes)).Project;
            Assert.Equal(Language.VisualBasic, project.Configuration.Language);
            Assert.Contains(project.GetItems("").OfType<CodeFile>(), f => f.NameWithExtension == "App.vb");
            Worksheet about = book.Worksheets["About"];
            Assert.Contains("RalneRa add-in", (string)about.get_Range("A3").Value);
        }

        [Fact]
        public void Shortcuts_RunTheWorkspaceCommands_ScopedOnesOnlyWhileTheIDEHasTheFocus_AKeyTheShownCommandOfItsOwn()
        {
            var ide = NewIDE(new RuntimeClientAPI(new PassthroughSyncRunner(), new RelayLogListener()));
            var workspace = ide.Resolve<Workspace2>();
            var project = ide.Resolve<ExtensionProjectsContainer>().NewProject("Shop");
            var app = project.GetItems("", false).OfType<CodeFile>().Single(f => f.Name == "App");
            workspace.OpenDocument(app);
            app.Contents += "\r\n// saved by the shortcut";
            var shortcuts = ide.Resolve<TQShortcutService>();
            typeof(TQShortcutService).GetMethod("OnStarted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(shortcuts, null);

            var save = shortcuts.Shortcuts.Single(s => s.Key == Key.S && s.ModifierKeys == ModifierKeys.Control);
            window.Focused = false;
            Assert.False(save.IsInScope());
            window.Focused = true;
            Assert.True(save.IsInScope() && save.CanExecute());
            save.Execute();

            Assert.False(app.HasChanges);
            Assert.EndsWith("// saved by the shortcut", File.ReadAllText(Path.Combine(root, "Modules", "Shop", "App.cs")));
            Assert.Equal("Debug", shortcuts.Shortcuts.First(s => s.Key == Key.F5 && s.ModifierKeys == ModifierKeys.None && s.IsInScope() && s.CanExecute()).Name);
            var connect = shortcuts.Shortcuts.Single(s => s.Key == Key.T && s.ModifierKeys == (ModifierKeys.Alt | ModifierKeys.Control));
            connect.Execute();
            Assert.Single(dialogs.Errors);
        }
    }
}
