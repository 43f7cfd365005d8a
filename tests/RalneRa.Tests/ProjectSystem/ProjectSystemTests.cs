using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using Jot;
using Jot.Storage;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.FileSystem;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.Runtime.Client;
using RalneRa.Tools.Excel;
using RalneRa.Tools.Sync;
using Torbenex.Client;
using Unity;
using Xunit;

namespace RalneRa.Tests.ProjectSystem
{
    // Extension projects kept in a temporary folder, as the IDE keeps them under app data\Modules.
    [Collection("AppData")]
    public class ProjectSystemTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "projects-" + Guid.NewGuid().ToString("N"));
        private readonly string modules;

        public ProjectSystemTests()
        {
            modules = Path.Combine(root, "Modules");
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        internal static ExtensionProjectsContainer NewContainer(string modulesFolder, IUnityContainer unityContainer = null, IRuntimeClientAPI runtimeApi = null,
            ICredentialsResolutionStrategy credentials = null, ILicenseManager licenseManager = null)
        {
            // the IDE's container holds its settings tracker
            unityContainer ??= new UnityContainer();
            unityContainer.RegisterInstance(new Tracker(new JsonFileStore(Path.Combine(modulesFolder, "..", "State"))));
            return new ExtensionProjectsContainer(new FileDataStore(modulesFolder), new ExtensionsContainer(Path.Combine(modulesFolder, "..", "Extensions")), runtimeApi,
                credentials, new PassthroughSyncRunner(), unityContainer, null, licenseManager, null);
        }

        private ExtensionProjectsContainer NewContainer() => NewContainer(modules);

        [Fact]
        public void Projects_AreCreatedInCSharpAndVB_Listed_Renamed_Reopened_AndDeleted()
        {
            var container = NewContainer();
            var changes = 0;
            container.ProjectsListChanged += (s, e) => changes++;

            var alpha = container.NewProject("Alpha");
            var beta = container.NewProject("Beta", Language.VisualBasic);

            Assert.Equal(new[] { "Alpha", "Beta" }, container.Projects.Select(p => p.Name).OrderBy(n => n));
            Assert.Equal("Alpha", ProjectConfiguration.FromJsonString(File.ReadAllText(Path.Combine(modules, "Alpha", "project.config"))).Name);
            Assert.True(File.Exists(Path.Combine(modules, "Alpha", "App.cs")));
            Assert.True(File.Exists(Path.Combine(modules, "Beta", "Class1.vb")));
            Assert.Equal(Language.VisualBasic, beta.Configuration.Language);

            container.Rename(alpha, "Gamma");
            Assert.Equal("Gamma", alpha.Name);
            Assert.False(Directory.Exists(Path.Combine(modules, "Alpha")));

            var reopened = NewContainer();
            var gamma = reopened.Projects.Single(p => p.Name == "Gamma");
            Assert.Equal(new[] { "App.cs", "Class1.cs", "project.config" }, gamma.GetItems("").Select(i => i.NameWithExtension).OrderBy(n => n));
            Assert.IsType<ProjectConfigFile>(gamma.ConfigFile);

            container.Delete(beta);
            Assert.False(Directory.Exists(Path.Combine(modules, "Beta")));
            Assert.Equal(3, changes);
        }

        [Fact]
        public void ItemsFromTemplates_Build_AndTheirMovesRenamesAndDeletesRaiseEvents()
        {
            var project = NewContainer().NewProject("Items");
            var events = new List<string>();
            project.ItemAdded += (s, e) => events.Add("added " + e.Item.Path);
            project.ItemMoved += (s, e) => events.Add($"moved {e.OriginalPath} {e.Item.Path}");
            project.ItemDeleted += (s, e) => events.Add("deleted " + e.Item.Path);

            project.AddComponentFile("Greeter");
            project.CreateExcelFunctionsFile("Functions");
            project.AddSettingsFile("Settings");
            project.AddRibbonClassFile("", "Ribbon");
            project.AddContextCommandFile("Hello");
            project.AddShortcutBindingFile("Keys");
            Assert.Contains("added " + Path.Combine("Components", "Greeter.cs"), events);
            project.BuildAsync(CancellationToken.None).Wait();
            Assert.True(project.State.IsBuilt);

            var helper = (CsFileItem)project.AddClassFile(Path.Combine("Tools", "Sub"), "Helper");
            Assert.Contains("namespace Items.Tools.Sub", helper.Contents);
            helper.Rename("Helper2");
            project.MoveFolder("Tools", "Util");
            project.RemoveCodeItem(project.GetItem<CodeFile>(Path.Combine("Commands", "Hello.cs")));

            var moved = project.GetItem<CsFileItem>(Path.Combine("Util", "Sub", "Helper2.cs"));
            Assert.Contains("class Helper", moved.Contents);
            Assert.Contains($"moved {Path.Combine("Tools", "Sub", "Helper.cs")} {Path.Combine("Tools", "Sub", "Helper2.cs")}", events);
            Assert.Contains("deleted " + Path.Combine("Tools", "Sub", "Helper2.cs"), events);
            Assert.Contains("added " + Path.Combine("Util", "Sub", "Helper2.cs"), events);
            Assert.Contains("deleted " + Path.Combine("Commands", "Hello.cs"), events);
            Assert.False(project.FolderExists("Tools"));
        }

        // a project whose data context is the workbook's table People (Name, Age), in a data-context file Data/Book.dcx
        internal static ExtensionsProject NewProjectOverPeople(Workbook workbook, string modulesFolder, ICredentialsResolutionStrategy credentials = null)
        {
            Worksheet sheet = workbook.Worksheets[1];
            sheet.get_Range("A1", "B3").Value = new object[,] { { "Name", "Age" }, { "Ann", 30.0 }, { "Bob", 20.0 } };
            sheet.ListObjects.AddEx(XlListObjectSourceType.xlSrcRange, sheet.get_Range("A1", "B3"), null, XlYesNoGuess.xlYes).Name = "People";
            var runner = new PassthroughSyncRunner();
            var unity = new UnityContainer()
                .RegisterInstance<IWorkbookAccessor>(new SimpleWorkbookAccessor(workbook, runner))
                .RegisterInstance<ISyncRunner>(runner)
                .RegisterInstance<IWorkbookDataEventsSource>(new NopWorkbookEventsSource());
            var project = NewContainer(modulesFolder, unity, credentials: credentials).NewProject("Shop");
            project.CreateWorkbookDataContextFile("Book");
            return project;
        }

        internal const string FunctionsCode = @"using RalneRa.Apps;
namespace Calc
{
    public class Functions
    {
        /// <summary>Doubles a number.</summary>
        [ExcelFunction(Name = ""CALC.TWICE"", Description = ""Doubles"")]
        public double Twice([ExcelArgument(Description = ""A number"")] double x) => 2 * x;
    }

    public class Clear : ContextMenuCommand
    {
        public Clear() : base(""Clear"") { }
        public override void Execute() { }
    }
}";

        [Fact]
        public void Build_WritesTheDllPdbDocsAndManifest_ReportsCompileErrorsByFileAndLine_AndBuildsVB()
        {
            var container = NewContainer();
            var project = container.NewProject("Calc");
            project.AddCodeFile("Functions.cs", FunctionsCode);

            project.BuildAsync(CancellationToken.None).Wait();

            var output = project.TryGetOutput().Reduce(() => null);
            Assert.StartsWith("Calc.", output.Dll.Name);
            Assert.Equal(output.Dll.Name, output.Pdb.Name);
            Assert.Contains("Doubles a number.", System.Text.Encoding.UTF8.GetString(project.GetItem<XmlFile>(output.Xml.Path).Bytes));
            var manifest = project.GetItem<ManifestFile>(Path.Combine("bin", ApplicationManifest.ManifestFileName)).Manifest;
            var twice = Assert.Single(manifest.Functions);
            Assert.Equal(("CALC.TWICE", "Calc.Functions", "Twice", FunctionKind.Sync), (twice.Name, twice.ContainingTypeName, twice.MethodName, twice.Kind));
            Assert.Equal(new[] { "Clear" }, manifest.ContextMenuCommands);
            Assert.Equal(output.Dll.NameWithExtension, manifest.MainAssembly);

            project.AddCodeFile("Broken.cs", "namespace Calc\n{\n    class Broken { int x = \"text\"; }\n}");
            var error = Assert.Single(Assert.Throws<DocumentProcessingException>(() => project.BuildAsync(CancellationToken.None).GetAwaiter().GetResult()).Errors);
            Assert.Equal(("Broken.cs", 2), (error.CodeFile.Path, error.Line));
            Assert.Contains("string", error.Message);
            Assert.Same(error, Assert.Single(error.CodeFile.Errors));

            var vb = container.NewProject("VbCalc", Language.VisualBasic);
            vb.BuildAsync(CancellationToken.None).Wait();
            Assert.StartsWith("VbCalc.", vb.TryGetOutput().Reduce(() => null).Dll.Name);
        }

        [Fact]
        public void References_FromTheLibFolderProjectConfigAndNuGetPackages_AreCompiledAgainstAndCopiedToBin()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var project = NewContainer().NewProject("Refs");
            project.AddLibDll(Path.Combine(bin, "RalneRa.Tests.SampleApp.dll"));
            Assert.Throws<InvalidOperationException>(() => project.AddLibDll("readme.txt", new byte[1]));
            Assert.False(project.ItemExists(Path.Combine("lib", "readme.txt")));
            var references = new ReferencesCollection(project, null, null);
            var namesWhenChanged = new List<string>();
            references.ReferencesChanged += (s, e) => namesWhenChanged.AddRange(references.GetReferences(false, true, false, false, false, false).Select(r => r.Name));
            Assert.Empty(references.GetReferences(false, true, false, false, false, false));
            project.ConfigFile.UpdateConfiguration(c => c.References.Add(Path.Combine(bin, "Humanizer.dll")));
            Assert.Contains(namesWhenChanged, n => n.StartsWith("Humanizer"));
            var json = Path.Combine(bin, "Newtonsoft.Json.dll");
            project.AddPackageAsync(new Dependency(new PackageMetadata("Json", "13.0.3"),
                new[] { new PackageContentsInfo(new PackageId("Json", "13.0.3"), "feed", new[] { new PackageFileInfo(json, "Newtonsoft.Json.dll") }) })).Wait();
            project.AddCodeFile("Uses.cs", "class Uses { object[] types = { typeof(RalneRa.Tests.SampleApp.Greetings), typeof(Humanizer.StringHumanizeExtensions), typeof(Newtonsoft.Json.JsonConvert) }; }");

            project.BuildAsync(CancellationToken.None).Wait();

            var binFiles = project.GetItems("bin").Select(i => i.NameWithExtension).ToList();
            Assert.Contains("RalneRa.Tests.SampleApp.dll", binFiles);
            Assert.Contains("Humanizer.dll", binFiles);
            Assert.Contains("Newtonsoft.Json.dll", binFiles);
            Assert.DoesNotContain("RalneRa.Apps.Contract.dll", binFiles);
        }

        [Fact]
        public void DataContextFile_OverAWorkbookTable_GeneratesATypedContextThatTheBuildCompiles()
        {
            var project = NewProjectOverPeople(new InMemoryApplication().Workbooks.Add(), modules);

            project.AddCodeFile("Ages.cs", "namespace Shop { public static class Ages { public static object First(Shop.Data.Book book) => System.Linq.Enumerable.First(book.People).Age; } }");
            project.BuildAsync(CancellationToken.None).Wait();

            var contextType = Assert.Single(project.Configuration.DataContextTypes);
            Assert.StartsWith("Shop.Data.Book, Shop.Book.", contextType);
            Assert.Contains(project.GetLibDlls(), d => contextType.EndsWith(d.Name));
            Assert.Contains("RalneRa.Data.Workbook.dll", project.Configuration.References);
            Assert.Contains(project.GetItems("bin"), i => contextType.EndsWith(i.Name));
        }

        [Fact]
        public void DataContextFiles_OfTheDataConnectors_CompileOverTheirClasses_AndAreNamedInTheConfiguration()
        {
            var project = NewContainer().NewProject("Sources");

            project.CreateCsvDataContextFile("Csv");
            project.CreateMondayDataContextFile("Monday");
            project.CreateAirTableDataContextFile("AirTable");
            project.CreateGoogleSheetsDataContextFile("Sheets");

            Assert.Equal(new[] { "AirTable", "Csv", "Monday", "Sheets" }, project.Configuration.DataContextTypes.Select(t => new RalneRa.Data.Context.TypeNameString(t).TypeName.Split('.').Last()).OrderBy(n => n));
            Assert.Contains("RalneRa.Data.Monday.dll", project.Configuration.References);
        }
    }
}
