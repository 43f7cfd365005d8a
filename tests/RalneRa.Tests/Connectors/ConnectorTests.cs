using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExcelDna.Integration;
using Microsoft.Office.Core.InMemory;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Apps.Contract;
using RalneRa.Connectors;
using RalneRa.Connectors.UI;
using RalneRa.Connectors.UI.Diff;
using RalneRa.Connectors.UI.VM;
using RalneRa.Data;
using RalneRa.FileSystem;
using RalneRa.Logging;
using RalneRa.Runtime.Library;
using RalneRa.Tests.Excel;
using RalneRa.Tests.UI;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.Tools.Sync;
using RalneRa.XLL;
using RalneRa.XLL.Logging;
using RalneRa.XLL.Ribbons;
using RalneRa.XLL.Services;
using Xunit;

namespace RalneRa.Tests.Connectors
{
    // The notes connector app, created with its host's services (this test) and started as the runtime's app proxy does, in the
    // in-memory Excel, with a dialog double that answers the credential prompts and questions. Its dialogs are WPF: checked by
    // reading.
    [Collection("AppData")]
    public class ConnectorTests : IDisposable, IAppHost
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "connectors-" + Guid.NewGuid().ToString("N"));
        private readonly InMemoryApplication excel = new InMemoryApplication();
        private readonly RecordingDialogService dialogs = new RecordingDialogService();
        private readonly Logger logger = new Logger();
        private readonly Shortcuts shortcuts = new Shortcuts();
        private readonly PassthroughSyncRunner syncRunner = new PassthroughSyncRunner();
        private readonly StandInExcelAccessor excelAccessor;
        private readonly ContextMenuService contextMenus;
        private readonly FileDataStore appData;
        private readonly NotesService service = new NotesService();
        private readonly NotesConnectorApp app;
        private Worksheet sheet;
        private IConnection connection;

        public ConnectorTests()
        {
            excelAccessor = new StandInExcelAccessor(excel);
            contextMenus = new ContextMenuService(excelAccessor, new GlobalBoundaryChecker(), syncRunner, null);
            appData = new FileDataStore(Path.Combine(root, "app"));
            NotesConnectorApp.Service = service;
            service.Tables["Notes"] = new NotesTable("Notes", "Text").Add("buy milk").Add("call Bob");
            app = StartApp();
            sheet = excel.Workbooks.Add().Worksheets[1];
        }

        public void Dispose()
        {
            app.Stop();
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        [Fact]
        public void Pull_WritesTheRemoteTableAsANewExcelTable_ItsLinkIsKeptInTheWorkbook_AndItsSnapshotCached()
        {
            Pull("Notes");

            Assert.Equal(new object[] { "Id", "Text", 1.0, "buy milk", 2.0, "call Bob" }, Cells("A1", "B3"));
            var path = Path.Combine(Directory.CreateDirectory(root).FullName, "notes.xlsx");
            sheet.Parent.SaveAs(path);
            sheet.Parent.Close();
            excel.Workbooks.Open(path);
            Assert.True(app.Resolve<INamedQueriesStore>().TryGetQuery("Notes", out var query));
            Assert.Equal("Notes", query.Parameters.DisplayString);
            Assert.True(app.Resolve<TableDataCache>().TryGetTabularSnapshot("Notes", out var snapshot));
            Assert.Equal(new object[] { 2.0, "call Bob" }, new[] { snapshot.Rows[1].Get("Id"), snapshot.Rows[1].Get("Text") });
        }

        [Fact]
        public void Refresh_FromTheTablesContextMenu_BringsTheRemoteChangesIntoTheExcelTable()
        {
            Pull("Notes");
            service.Tables["Notes"].Set(1, "Text", "buy oat milk");
            service.Tables["Notes"].Add("water plants");

            sheet.get_Range("B2").Select();
            dialogs.YesNoAnswers.Enqueue(true);
            ContextMenuButton("Refresh").Execute();

            Assert.Contains("will be updated with data from the remote", Assert.Single(dialogs.Questions));
            Assert.Equal(new object[] { 1.0, "buy oat milk", 2.0, "call Bob", 3.0, "water plants" }, Cells("A2", "B4"));
        }

        [Fact]
        public void Save_SendsLocalEditsToTheRemote_ABothSidesEditOfACellIsAMergeConflict()
        {
            Pull("Notes");
            sheet.get_Range("B2").Value = "buy bread";

            app.Resolve<ConnectorRootVM>().SaveTablesAsync(new[] { "Notes" }, true, Progress()).Wait();
            Assert.Equal("buy bread", service.Tables["Notes"].Get(1, "Text"));

            service.Tables["Notes"].Set(2, "Text", "call Bob at 5");
            sheet.get_Range("B3").Value = "call Bob at 6";
            MergeData merge = null;
            app.Resolve<LocalDataService>().GetLocalTable("Notes").MergeAsync(new NotesCredentials(service.ApiKey), m =>
            {
                merge = m;
                return None.Value;
            }, Progress()).Wait();

            Assert.True(merge.HasMergeConflict);
            var cell = merge.Rows.ElementAt(1).Cells.ElementAt(1);
            Assert.Null(cell.SelectedMergeOption);
            Assert.Equal(new object[] { "call Bob", "call Bob at 5", "call Bob at 6" }, new[] { cell.BaseOption.Value, cell.RemoteOption.Value, cell.LocalOption.Value });
            Assert.Equal("call Bob at 5", service.Tables["Notes"].Get(2, "Text"));
        }

        [Fact]
        public void Push_FromTheRibbon_CreatesTheRemoteTableFromTheSelectedExcelTable_AndLinksThem()
        {
            sheet.get_Range("A1", "B3").Value = new object[,] { { "Task", "Done" }, { "paint", "no" }, { "fix door", "yes" } };
            sheet.ListObjects.AddEx(XlListObjectSourceType.xlSrcRange, sheet.get_Range("A1", "B3"), null, XlYesNoGuess.xlYes).Name = "Tasks";
            sheet.get_Range("A2").Select();
            dialogs.CredentialsAnswers.Enqueue(new Credentials { Username = "ann", Password = service.ApiKey });
            var ribbon = (Ribbon)app.GetRibbon();

            Assert.True(ribbon.CanPush);
            ribbon.Push_Click("btn_push");

            var tasks = service.Tables["Tasks"];
            Assert.Equal(new[] { "Id", "Task", "Done" }, tasks.Columns);
            Assert.Equal(new[] { "1", "paint", "no", "2", "fix door", "yes" }, tasks.Rows.SelectMany(r => r).Select(Convert.ToString));
            Assert.Equal(new object[] { "Task", "Done", "Id", "fix door", "yes", 2.0 }, Cells("A1", "C1").Concat(Cells("A3", "C3")));
            Assert.True(app.Resolve<INamedQueriesStore>().TryGetQuery("Tasks", out _));
            Assert.False(ribbon.CanPush);
        }

        [Fact]
        public void Ribbon_OfTheAppLoadedWithNoWorkbookOpen_IsShown_AndFollowsTheWorkbookOpenedLater()
        {
            sheet.Parent.Close();
            var adapter = (RibbonAdapter)Activator.CreateInstance(typeof(RibbonAdapter), true);
            adapter.Initialize("NotesConnector", new RibbonProxy(app.GetRibbon()), syncRunner, new GlobalBoundaryChecker(), null,
                new BackgroundLogManager(new LogCollectorService(a => a()), new RelayLogListener()));
            adapter.UpdateAsync().Wait();
            ExcelComAddInHelper.LoadComAddIn(adapter);
            var ribbonUI = ExcelDnaStandIn.Ribbons.Last();
            Assert.Equal(new object[] { true, false, false }, new[] { "btn_pull", "btn_refresh", "btn_save" }.Select(b => ribbonUI.Get(b, "getVisible")));

            sheet = excel.Workbooks.Add().Worksheets[1];
            Pull("Notes");
            sheet.get_Range("E1").Select();

            Assert.Equal(new object[] { true, true, true }, new[] { "btn_pull", "btn_refresh", "btn_save" }.Select(b => ribbonUI.Get(b, "getVisible")));
            sheet.get_Range("A2").Select();
            Assert.Equal(false, ribbonUI.Get("btn_pull", "getVisible"));
        }

        [Fact]
        public void Connections_AreKeptWithTheirCredentials_AndAnAuthErrorAsksForTheCredentialsAgain()
        {
            Pull("Notes");

            Assert.Contains("\"ann\"", appData.ReadAsString("recent_connections.json"));
            Assert.Equal(service.ApiKey, Encoding.UTF8.GetString(appData.ReadAsBytes(Path.Combine("Credentials", "ann"))));
            Assert.Equal("ann", StartApp().Resolve<IConnectionStore>().GetAll().Single().Parameters.ToString());

            service.ApiKey = "key-2";
            service.Tables["Notes"].Set(1, "Text", "buy oat milk");
            dialogs.CredentialsAnswers.Enqueue(new Credentials { Password = "key-2" });
            app.Resolve<ConnectorRootVM>().RefreshTablesAsync(new[] { "Notes" }, Progress()).Wait();

            Assert.Equal(new[] { "Notes account and API key", "Notes API key for ann" }, dialogs.Prompts);
            Assert.Equal("buy oat milk", sheet.get_Range("B2").Value);
            Assert.Equal("key-2", Encoding.UTF8.GetString(appData.ReadAsBytes(Path.Combine("Credentials", "ann"))));
        }

        [Fact]
        public void VbaEvents_RefreshTablesAndSaveTables_SyncTheTablesTheyList()
        {
            service.Tables["Todo"] = new NotesTable("Todo", "Item").Add("taxes");
            Pull("Notes");
            Pull("Todo", at: "E1");
            service.Tables["Notes"].Set(1, "Text", "buy oat milk");
            service.Tables["Todo"].Set(1, "Item", "holidays");

            app.HandleEvent(new EventData("RefreshTables", "Notes"));
            sheet.get_Range("B3").Value = "call Bob now";
            app.HandleEvent(new EventData("SaveTables", "Notes"));

            Assert.Equal(new object[] { "buy oat milk", "taxes" }, new[] { sheet.get_Range("B2").Value, sheet.get_Range("F2").Value });
            Assert.Equal("call Bob now", service.Tables["Notes"].Get(2, "Text"));
            Assert.Empty(logger.Errors);
        }

        [Fact]
        public void Save_FromTheContextMenu_WithNoChangeOnEitherSide_OnlySaysSo()
        {
            Pull("Notes");

            sheet.get_Range("B2").Select();
            ContextMenuButton("Save").Execute();

            Assert.Equal("No changes detected: No changes were detected in table 'Notes' either locally or remotely since last sync.", Assert.Single(dialogs.Infos));
        }

        [Fact]
        public void Save_OfATableLinkedWithoutASnapshot_TakesTheRemoteAsItsBase()
        {
            Pull("Notes", at: "E1");
            sheet.get_Range("A1", "B3").Value = new object[,] { { "Id", "Text" }, { 1.0, "buy milk" }, { 2.0, "call Bob later" } };
            sheet.ListObjects.AddEx(XlListObjectSourceType.xlSrcRange, sheet.get_Range("A1", "B3"), null, XlYesNoGuess.xlYes).Name = "Mine";
            app.Resolve<INamedQueriesStore>().SetQuery("Mine", connection.CreateQuery(new NotesQueryInfo { Table = "Notes" }));

            app.Resolve<ConnectorRootVM>().SaveTablesAsync(new[] { "Mine" }, true, Progress()).Wait();

            Assert.Equal(new object[] { "buy milk", "call Bob later" }, new[] { service.Tables["Notes"].Get(1, "Text"), service.Tables["Notes"].Get(2, "Text") });
        }

        [Fact]
        public void Refresh_ACancelledCredentialsPrompt_StopsQuietly_AnotherErrorNamesTheTable()
        {
            Pull("Notes");
            service.ApiKey = "key-2";
            dialogs.CredentialsAnswers.Enqueue(null);
            var connector = app.Resolve<ConnectorRootVM>();

            connector.RefreshTablesAsync(new[] { "Notes" }, Progress()).Wait();
            service.ApiKey = "key-1";
            service.Tables.Remove("Notes");
            var error = Assert.Throws<AggregateException>(() => connector.RefreshTablesAsync(new[] { "Notes" }, Progress()).Wait()).InnerException;

            Assert.Equal(2, dialogs.Prompts.Count);
            Assert.Equal("An error occurred while refreshing table Notes", error.Message);
            Assert.IsType<KeyNotFoundException>(error.InnerException);
        }

        [Fact]
        public void RecentConnections_AnUnreadableFile_IsLogged_AndTheListStartsEmpty()
        {
            appData.Save("recent_connections.json", "[{");

            Assert.Empty(app.Resolve<IConnectionStore>().GetAll());
            Assert.StartsWith("Failed to deserialize recent connections list!", Assert.Single(logger.Errors));
        }

        private NotesConnectorApp StartApp()
        {
            var started = (NotesConnectorApp)Activator.CreateInstance(typeof(NotesConnectorApp), (IAppHost)this);
            started.Start();
            return started;
        }

        private void Pull(string table, string at = "A1")
        {
            if (connection == null)
            {
                dialogs.CredentialsAnswers.Enqueue(new Credentials { Username = "ann", Password = service.ApiKey });
                connection = app.Resolve<ConnectorRootVM>().AddNewConnection().Reduce(() => null);
            }
            sheet.get_Range(at).Select();
            app.Resolve<LocalDataService>().WriteAsync(connection.CreateQuery(new NotesQueryInfo { Table = table }),
                new NotesCredentials(service.ApiKey), table, Progress()).Wait();
        }

        private IProgressObserver Progress() => dialogs.OpenProgressDialog(ProgressDialogMode.Minimal);

        private object[] Cells(string from, string to) => ((object[,])sheet.get_Range(from, to).Value).Cast<object>().ToArray();

        private InMemoryCommandBarButton ContextMenuButton(string caption) =>
            excel.CommandBars["List Range Popup"].Controls.OfType<InMemoryCommandBarPopup>().Single(p => p.Caption == "NotesConnector")
                .Controls.OfType<InMemoryCommandBarButton>().Single(b => b.Caption == caption);

        IRalneRaLogger IAppHost.Logger => logger;
        IAssemblyLoader IAppHost.AssemblyLoader => null;
        ILicensingServiceProvider IAppHost.LicensingServiceProvider => null;
        IShortcutService IAppHost.ShortcutService => shortcuts;
        IContextMenuService IAppHost.ContextMenuService => contextMenus;
        IDialogService IAppHost.DialogService => dialogs;
        ISyncRunner IAppHost.SyncRunner => syncRunner;
        IDataStore IAppHost.DataStore => appData;
        IExcelAccessor IAppHost.ExcelAccessor => excelAccessor;
        IWorkbookAccessor IAppHost.WorkbookAccessor => new ActiveWorkbookAccessor(excelAccessor);
        Version IAppHost.Version => new Version(1, 0);

        private class Logger : IRalneRaLogger
        {
            public readonly List<string> Errors = new List<string>();
            public void Trace(string message) { }
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Warn(string message) { }
            public void Error(string message) => Errors.Add(message);
            public void Error(string message, Exception exception) => Errors.Add(message + " " + exception);
        }

        private class Shortcuts : IShortcutService
        {
            private readonly List<ShortcutBindingBase> bindings = new List<ShortcutBindingBase>();
            IEnumerable<ShortcutBindingBase> IShortcutService.Shortcuts => bindings;
            public void RegisterShortcut(ShortcutBindingBase binding) => bindings.Add(binding);
            public void UnregisterShortcut(ShortcutBindingBase binding) => bindings.Remove(binding);
            public void RegisterShortcut(ShortcutBinding shortcutBinding) => RegisterShortcut((ShortcutBindingBase)shortcutBinding);
            public void UnregisterShortcut(ShortcutBinding shortcutBinding) => UnregisterShortcut((ShortcutBindingBase)shortcutBinding);
        }
    }
}
