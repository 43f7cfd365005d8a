using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DataWebServices;
using Jot;
using Jot.Storage;
using Npgsql;
using RalneRa.Engines;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Services;
using RalneRa.Licensing;
using RalneRa.NuGet;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.Tests.Engines;
using RalneRa.Tests.ProjectSystem;
using RalneRa.Tests.Scripts;
using RalneRa.Tests.UI;
using RalneRa.Tools;
using RalneRa.UI.Dialogs;
using RalneRa.UI.Dialogs.Connect.ScriptBuilders;
using RalneRa.UI.Panes.CodeEditor;
using Torbenex.Client.Http;
using Unity;
using Xunit;

namespace RalneRa.Tests.IDE
{
    // The view models of the IDE's results pane and dialogs (the views are WPF and are checked by reading).
    [Collection("AppData")]
    public class DialogTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "dialogs-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        // The IDE's tracker, configured for these objects as the IDE's Bootstrapper does.
        private Tracker NewTracker()
        {
            var tracker = new Tracker(new JsonFileStore(Path.Combine(root, "State")));
            tracker.Configure<GeneralSettings>().Properties(c => new { c.NumberFormatting, c.TelemetryEnabled, c.WatchPrereleaseUpdates }).PersistOn(nameof(GeneralSettings.PropertyChanged));
            tracker.Configure<EditorSettings>().Properties(c => new { c.CodeFolding, c.AutocompleteBehavior, c.FontFamily, c.FontSize, c.FormatterKeywordCase, c.AutoAliasTables })
                .PersistOn(nameof(EditorSettings.PropertyChanged));
            tracker.Configure<DbScriptVM>().Id(s => s.Name, null, true).Properties(s => new { s.PreviousConnections }).PersistOn(nameof(DbScriptVM.PropertyChanged));
            tracker.Configure<ScriptVM>().Id(s => s.Name, null, true).Properties(s => new { s.IncludeSpecialColumns });
            return tracker;
        }

        // Runs what the download posts back (progress, completion) as the IDE's dispatcher would, catching what the completion throws.
        private sealed class CatchingContext(Action<Exception> caught) : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    caught(e);
                }
            });
        }

        [Fact]
        public async Task Updater_MarksTheReleasesAgainstTheRunningVersion_AndDownloadsTheInstaller()
        {
            var installer = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            using var server = new DeploymentStandIn();
            server.AddRelease(QSLicenser.RalneRaProductId, "0.9.0", false, "Older", "RalneRa-0.9.0.msi", new byte[1], "");
            server.AddRelease(QSLicenser.RalneRaProductId, IDEGlobals.CurrentVersion.ToString(), false, "Running", "RalneRa-1.0.0.msi", new byte[1], "");
            server.AddRelease(QSLicenser.RalneRaProductId, "1.1.0", false, "Faster", "RalneRa-1.1.0.msi", installer, "# What's new\n- faster");
            server.AddRelease(QSLicenser.RalneRaProductId, "1.2.0", true, "Testing", "RalneRa-1.2.0.msi", new byte[1], "");
            var settings = new GeneralSettings(new QSLicenser(null));
            var client = new QSDeploymentServiceClient(new DeploymentClient(server.Url), settings);
            var dialogs = new RecordingDialogService();
            var finished = new TaskCompletionSource<Exception>();
            var vm = new UpdaterVM(client, dialogs, () => finished.TrySetResult(null));

            Assert.Equal("1.1.0", (await client.TryGetUpdateAsync()).Reduce(() => null).Version);
            await vm.InitAsync();
            Assert.Equal(new[] { "1.1.0 New", "1.0.0.0 Current", "0.9.0 Old" }, vm.Versions.Select(v => $"{v.Version} {v.Status}"));
            Assert.Contains("<li>faster</li>", await vm.SelectedVersion.ReleaseNotes);
            settings.WatchPrereleaseUpdates = true;
            await vm.InitAsync();
            Assert.Equal("[1.2.0] New", $"{vm.SelectedVersion.Version} {vm.SelectedVersion.Status}");

            var downloads = KnownFolders.GetPath(KnownFolder.Downloads);
            var hadDownloads = Directory.Exists(downloads);
            Directory.CreateDirectory(downloads);
            vm.SelectedVersion = vm.Versions.ElementAt(1);
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new CatchingContext(e => finished.TrySetResult(e)));
            vm.StartStop();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Assert.Equal("Stop", vm.ButtonText);
                Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(30000)));
                Assert.Empty(dialogs.Errors);
                // the installer is started once downloaded; here it can't run (Mono refuses to start an .msi)
                Assert.True(finished.Task.Result == null || finished.Task.Result is System.ComponentModel.Win32Exception);
                Assert.Equal(Path.Combine(downloads, "RalneRa-1.1.0.msi"), vm.DownloadFilePath);
                Assert.Equal(installer, File.ReadAllBytes(vm.DownloadFilePath));
            }
            finally
            {
                File.Delete(Path.Combine(downloads, "RalneRa-1.1.0.msi"));
                if (!hadDownloads)
                    Directory.Delete(downloads);
            }
        }

        // The settings objects as the IDE resolves them: tracked when built, the shortcuts when the shortcut service starts.
        private (EditorSettings, GeneralSettings, TQShortcutService, Tracker) StartSettings()
        {
            var tracker = NewTracker();
            var editor = new EditorSettings();
            var general = new GeneralSettings(new QSLicenser(null));
            tracker.Track(editor);
            tracker.Track(general);
            var shortcuts = new TQShortcutService(new UnityContainer().RegisterInstance(tracker));
            typeof(TQShortcutService).GetMethod("OnStarted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(shortcuts, null);
            return (editor, general, shortcuts, tracker);
        }

        [Fact]
        public void Settings_EditedInTheListEditor_AreKeptByJot()
        {
            var (editor, general, shortcuts, tracker) = StartSettings();
            var accepted = 0;
            var vm = new EditableListVM(new object[] { editor, general, shortcuts }, tracker, null, () => ++accepted > 0);
            Assert.Same(editor, vm.SelectedObject);

            // the properties editor sets the selected object's properties, or a shortcut's keys
            ((EditorSettings)vm.SelectedObject).FontSize = 18;
            vm.SelectedIndex = 1;
            ((GeneralSettings)vm.SelectedObject).NumberFormatting = "0.00";
            vm.SelectedIndex = 2;
            var format = ((TQShortcutService)vm.SelectedObject).Shortcuts.Single(s => s.Name == "Format");
            (format.Key, format.ModifierKeys) = (Key.F6, ModifierKeys.Alt);
            vm.Accept();
            Assert.Equal((1, null), (accepted, vm.Message));
            tracker.PersistAll(); // as the IDE leaves

            var (restoredEditor, restoredGeneral, restoredShortcuts, _) = StartSettings();
            Assert.Equal((18.0, "0.00"), (restoredEditor.FontSize, restoredGeneral.NumberFormatting));
            Assert.Equal((Key.F6, ModifierKeys.Alt), restoredShortcuts.Shortcuts.Where(s => s.Name == "Format").Select(s => (s.Key, s.ModifierKeys)).Single());
        }

        [Fact]
        public async Task ConnectDialog_KeepsTheConnectionInTheProjectConfig_WhereTheScriptConnects_AndOffersItToTheNextScript()
        {
            var container = ProjectSystemTests.NewContainer(Path.Combine(root, "Modules"), credentials: new CredentialsResolutionStrategy(null, null));
            var project = container.NewProject("Db");
            var script = project.NewPostgreSQLScript();
            var vm = new PostgreScriptVM(script);
            NewTracker().Track(vm);

            // the connection string's parts, as its editor sets them
            var server = new NpgsqlConnectionStringBuilder(DatabaseServerEngineTests.PostgresConnectionString);
            var parts = (DbConStrVM<NpgsqlConnectionStringBuilder>)vm.ConnectionStringVM;
            (parts.DataSource, parts.Port, parts.Database, parts.UserName, parts.Password) = (server.Host, server.Port, server.Database, server.Username, server.Password);
            vm.ConnectionName = "main";
            vm.IncludeSpecialColumns = true;
            vm.Accept();

            var connectionString = (string)vm.ConnectionStringVM.Value;
            Assert.Equal(connectionString, project.ConfigFile.GetConfiguration().ConnectionStrings.GetConnectionString("Postgres", "main"));
            Assert.Equal(("main", true), (script.ConnectionStringName, script.IncludeHiddenColumns));
            await script.ConnectAsync();
            using var disconnect = new ScriptTests.Disconnecting(script);
            Assert.NotNull(script.Catalog);

            var next = new PostgreScriptVM(container.NewProject("Other").NewPostgreSQLScript());
            NewTracker().Track(next);
            Assert.Equal(connectionString, next.ConnectionStringVM.Value);
        }

        [Fact]
        public async Task PublishDialog_WritesThePackageDetailsToTheProjectConfig_AndPublishesToTheChosenFeed()
        {
            var appData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(root, "config")).FullName);
            try
            {
                var feed = Directory.CreateDirectory(Path.Combine(root, "feed")).FullName;
                new PackageHandler().UpdatePackageSources(new[] { new NugetFeed("Team", Directory.CreateDirectory(Path.Combine(root, "team")).FullName, true, null, null, FeedTypes.PackagesAndExtensions),
                    new NugetFeed("Local", feed, true, null, null, FeedTypes.PackagesAndExtensions) });
                var project = ProjectSystemTests.NewContainer(Path.Combine(root, "Modules")).NewProject("Calc");
                project.AddCodeFile("Functions.cs", ProjectSystemTests.FunctionsCode);
                var dialogs = new RecordingDialogService();
                var closed = new TaskCompletionSource<bool>();
                var vm = new PublishDialogVM(project, new PackageHandler(), dialogs, () => closed.SetResult(true));
                Assert.Equal("Calc", vm.Name);

                vm.Version = "1.2.0";
                vm.Description = "Doubles numbers";
                vm.Authors = "Acme";
                vm.ProjectUrl = "calc";
                Assert.Equal("Invalid Project URL", vm[nameof(vm.ProjectUrl)]);
                vm.ProjectUrl = "https://calc.example/";
                vm.SelectedFeedIndex = 1;
                vm.Publish();

                Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(120000)));
                Assert.Empty(dialogs.Errors);
                var configuration = project.ConfigFile.GetConfiguration();
                Assert.Equal(("1.2.0", "Doubles numbers", "Acme", "https://calc.example/"), (configuration.Version, configuration.Description, configuration.Authors, configuration.ProjectUrl.OriginalString));
                Assert.Equal("calc.1.2.0.nupkg", Path.GetFileName(Assert.Single(Directory.GetFiles(feed, "*.nupkg", SearchOption.AllDirectories))).ToLowerInvariant());
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            }
        }
    }
}
