using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DataWebServices;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Licensing;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Excel;
using RalneRa.Runtime.Client;
using RalneRa.Services;
using RalneRa.Tests.Excel;
using RalneRa.Tests.UI;
using RalneRa.Tools.Sync;
using RalneRa.UI.Panes.CodeEditor;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.XLL;
using Unity;
using Xunit;

namespace RalneRa.Tests.IDE
{
    [Collection("AppData")]
    public class IDETests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        private class ExternalWorkbookProjects(IExcelAccessor excel, IRuntimeClientAPI runtime, TrustedAppsCollection trustedApps, IAboutSheetConfig aboutSheet)
            : WorkbookProjectsContainer(excel, runtime, null,
                new UnityContainer().RegisterInstance(new Jot.Tracker(new Jot.Storage.JsonFileStore(Path.Combine(Path.GetTempPath(), "RalneRa.IDETests.State")))),
                null, trustedApps, null, aboutSheet, new PassthroughSyncRunner());

        private class AboutSheetSetting : IAboutSheetConfig
        {
            public bool AutoGenerateAboutSheet { get; set; }
        }

        [Fact]
        public void WorkbookProjects_LiveInTheActiveWorkbook_AreFoundAgain_ExportedAndImported_AndRunByTheRuntime()
        {
            var excel = new InMemoryApplication();
            var book = excel.Workbooks.Add();
            var runtime = new RuntimeClientAPI(new PassthroughSyncRunner(), new RelayLogListener());
            WorkbookAppStartRequest started = null;
            runtime.WorkbookAppStartRequested += (s, e) => started = e;
            var trustedApps = new TrustedAppsCollection(Path.Combine(root, "Trusted"));
            var projects = new ExternalWorkbookProjects(new StandInExcelAccessor(excel), runtime, trustedApps, new AboutSheetSetting());
            projects.Initialize();
            Assert.Empty(projects.Projects);

            var project = (WorkbookApplicationProject)projects.CreateProject("BookApp", Language.CSharp);
            Assert.Same(project, Assert.Single(projects.Projects));
            Assert.Equal(book.Name, project.WorkbookAccessor.Eval(w => w.Name));

            var reopened = new ExternalWorkbookProjects(new StandInExcelAccessor(excel), runtime, trustedApps, new AboutSheetSetting());
            reopened.Initialize();
            var found = (WorkbookApplicationProject)Assert.Single(reopened.Projects);
            Assert.Equal("BookApp", found.Name);
            Assert.Contains(found.GetItems("").OfType<CodeFile>(), f => f.NameWithExtension == "App.cs");

            var folder = Path.Combine(root, "export");
            new ExportToFolderCommand(found, new RecordingDialogService { FolderAnswer = folder }).Execute(null);
            Assert.True(File.Exists(Path.Combine(folder, "App.cs")));
            File.WriteAllText(Path.Combine(folder, "Extra.cs"), "class Extra { }");
            new ImportToFolderCommand(found, new RecordingDialogService { FolderAnswer = folder }).Execute(null);
            Assert.Contains(found.GetItems("").OfType<CodeFile>(), f => f.NameWithExtension == "Extra.cs");

            found.Run();
            Assert.Equal(book.FullName, started.Location.StoreName);
            Assert.False(started.AttachDebugger);
        }

        [Fact]
        public void AboutSheet_IsAddedOnce_ToAWorkbookWhoseProjectIsCreatedOrSaved_WhileTheSettingIsOn()
        {
            var excel = new InMemoryApplication();
            var book = excel.Workbooks.Add();
            var setting = new AboutSheetSetting();
            var projects = new ExternalWorkbookProjects(new StandInExcelAccessor(excel), new RuntimeClientAPI(new PassthroughSyncRunner(), new RelayLogListener()),
                new TrustedAppsCollection(Path.Combine(root, "Trusted")), setting);
            projects.Initialize();
            Directory.CreateDirectory(root);
            int AboutSheets(Workbook workbook) => workbook.Worksheets.Cast<Worksheet>().Count(s => s.Name == "About");

            projects.CreateProject("BookApp", Language.CSharp);
            Assert.Equal(0, AboutSheets(book));
            setting.AutoGenerateAboutSheet = true;
            book.SaveAs(Path.Combine(root, "Book.xlsx"));
            book.SaveAs(Path.Combine(root, "Book.xlsx"));
            Assert.Equal(1, AboutSheets(book));
            Assert.Contains("RalneRa add-in", (string)((Worksheet)book.Worksheets["About"]).get_Range("A3").Value);
            Assert.Equal("Sheet1", ((Worksheet)book.ActiveSheet).Name);

            var plain = excel.Workbooks.Add();
            plain.SaveAs(Path.Combine(root, "Plain.xlsx"));
            Assert.Equal(0, AboutSheets(plain));
            projects.CreateProject("PlainApp", Language.CSharp);
            Assert.Equal(1, AboutSheets(plain));
        }

        // The docked IDE (026) as its Bootstrapper joins it: the workbook projects of the Excel it is docked in, and the projects source over them.
        [Fact]
        public void DockedIDE_ListsAndSelectsTheActiveWorkbooksProject_AndCreatesOneWhereItHasNone()
        {
            var excel = new InMemoryApplication();
            var first = excel.Workbooks.Add();
            var excelAccessor = new StandInExcelAccessor(excel);
            var runtime = new RuntimeClientAPI(new PassthroughSyncRunner(), new RelayLogListener());
            var container = new UnityContainer().RegisterInstance(new Jot.Tracker(new Jot.Storage.JsonFileStore(Path.Combine(root, "State"))));
            var projects = new WorkbookProjectsManagerDockedIDE(excelAccessor, runtime, null, container, null, new TrustedAppsCollection(Path.Combine(root, "Trusted")),
                null, new GeneralSettings(new QSLicenser(null)), new PassthroughSyncRunner());
            projects.Initialize();
            var source = new ProjectsSourceDockedIDE(null, projects, excelAccessor);

            var created = source.GetOrChooseSelectedProject();
            Assert.StartsWith("WorkbookApp-", created.Name);
            Assert.Same(created, Assert.Single(projects.Projects));
            Assert.Contains(created.GetItems("").OfType<CodeFile>(), f => f.NameWithExtension == "App.cs");

            var second = excel.Workbooks.Add();
            Assert.Empty(projects.Projects);
            var secondProject = projects.CreateProject("SecondApp", Language.CSharp);
            Assert.Same(secondProject, source.SelectedProject);

            ((Worksheet)first.Worksheets[1]).Activate();
            Assert.Same(created, Assert.Single(projects.Projects));
            Assert.Same(created, source.SelectedProject);
        }

        [Fact]
        public async Task GptService_SendsThePromptMessages_AndReturnsTheAnswer_OrThrowsWhenRefused()
        {
            using (var service = new ChatCompletionStandIn(messages => $"SELECT 1 -- {messages.Count} messages, asked: {messages.Last()["content"]}"))
            {
                var settings = new GeneralSettings(new QSLicenser(null)) { GPT_API_Key = "key" };
                var gpt = new GptTurboService(settings) { BaseAddress = new Uri(service.Url + "v1/") };

                var answer = await gpt.GetCompletionAsync(new[] { new GPTMessage("Generate SQL.", GptMessageKinds.System), new GPTMessage("count the rows", GptMessageKinds.User) });
                Assert.Equal("SELECT 1 -- 2 messages, asked: count the rows", answer);

                gpt.BaseAddress = new Uri(service.Url + "v2/");
                await Assert.ThrowsAsync<InvalidOperationException>(() => gpt.GetCompletionAsync(new[] { new GPTMessage("x", GptMessageKinds.User) }));
            }
        }
    }
}
