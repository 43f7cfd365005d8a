using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem;
using RalneRa.Tests.ProjectSystem;
using RalneRa.Tools.Excel;
using Xunit;

namespace RalneRa.Tests.Scripts
{
    // Scripts created as the IDE's connect commands create them, in an extension project whose data context is a workbook table.
    // Running a script is behind the licence check (see LicenceTests); these tests enter the scripts' own execution after it.
    [Collection("AppData")]
    public class ScriptTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "scripts-" + Guid.NewGuid().ToString("N"));
        private readonly Workbook workbook = new InMemoryApplication().Workbooks.Add();

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        // SQLite connections with virtual tables must close before the process ends
        internal sealed class Disconnecting : IDisposable
        {
            private readonly InteractiveScript script;
            public Disconnecting(InteractiveScript script) => this.script = script;
            public void Dispose() => script.Disconnect();
        }

        internal static Task<ITabular> ExecuteAsync(InteractiveScript script, string query, CancellationToken cancellationToken = default)
            => (Task<ITabular>)typeof(InteractiveScript).GetMethod("ExecuteAsync", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(script, new object[] { query, cancellationToken });

        private ExtensionsProject NewProjectOverPeople()
            => ProjectSystemTests.NewProjectOverPeople(workbook, Path.Combine(root, "Modules"), new CredentialsResolutionStrategy(null, null));

        [Fact]
        public async Task CSharpScript_OverTheWorkbook_ReturnsATable_AndACompileErrorWithItsLine()
        {
            var script = NewProjectOverPeople().NewCSScript();
            await script.ConnectAsync();

            var result = await ExecuteAsync(script, "People.Where(p => (double)p.Age > 25).Select(p => new { p.Name })");
            Assert.Equal("Ann", Assert.Single(result.Rows).Get("Name"));

            var error = Assert.Single((await Assert.ThrowsAsync<DocumentProcessingException>(() => ExecuteAsync(script, "var x = 1;\nint y = \"text\";"))).Errors);
            Assert.Equal((1, true), (error.Line, error.IsCompilationError));
        }

        [Fact]
        public async Task CSharpScript_IsStoppedWhenCancelled()
        {
            var script = NewProjectOverPeople().NewCSScript();
            await script.ConnectAsync();
            var watch = Stopwatch.StartNew();

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => ExecuteAsync(script, "System.Threading.Thread.Sleep(60000); 1", new CancellationTokenSource(500).Token));
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30));
        }

        [Fact]
        public async Task SQLiteScript_QueriesTheWorkbook_WritesItsOutputBlock_AndListsTheCatalog()
        {
            var script = NewProjectOverPeople().NewSQLiteScript();
            await script.ConnectAsync();
            using var disconnect = new Disconnecting(script);

            var result = await ExecuteAsync(script, "select Name from People where Age > 25");
            Assert.Equal("Ann", Assert.Single(result.Rows).Get("Name"));

            ((Worksheet)workbook.Worksheets[1]).get_Range("E1").Select();
            await ExecuteAsync(script, "{int minAge = 10}\n{output Adults}\nselect Name, Age from People where Age > {minAge} order by Age");
            Assert.Equal(new object[] { "Name", "Age", "Bob", 20.0, "Ann", 30.0 }, ((object[,])workbook.Application.GetTable("Adults").Range.Value).Cast<object>());

            var people = script.Catalog.GetImportedTables().Single(t => t.Name == "People");
            Assert.Equal(new[] { "Name", "Age" }, people.Columns.Where(c => !c.IsHidden).Select(c => c.Name));
            Assert.Contains(script.Catalog.GetScalarFunctions(), f => f.Name == "FormatDateTime" && f.Parameters.Count == 2);
            Assert.Contains(script.Catalog.GetTableValuedFunctions(), f => f.Name == "unpivot");
        }
    }
}
