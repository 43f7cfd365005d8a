using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using MySql.Data.MySqlClient;
using Npgsql;
using RalneRa.Apps.Contract;
using RalneRa.Authentication;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem;
using RalneRa.Tests.Engines;
using RalneRa.Tests.Licensing;
using RalneRa.Tests.ProjectSystem;
using RalneRa.Tools.Excel;
using Torbenex.Server;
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

        [Fact]
        public async Task PostgresAndMySqlScripts_ConnectByAConnectionStringOfProjectConfigWithVaultCredentials_LoadTheCatalog_AndQuery()
        {
            var pg = new NpgsqlConnectionStringBuilder(DatabaseServerEngineTests.PostgresConnectionString);
            var my = new MySqlConnectionStringBuilder(DatabaseServerEngineTests.MariaDbConnectionString);
            var vault = new CredentialsVault(Path.Combine(root, "Vault"));
            vault.SetCredentials(new Credentials { Username = pg.Username, Password = pg.Password }, "pg-scripts");
            vault.SetCredentials(new Credentials { Username = my.UserID, Password = my.Password }, "my-scripts");
            var project = ProjectSystemTests.NewContainer(Path.Combine(root, "Modules"), credentials: new CredentialsResolutionStrategy(null, vault)).NewProject("Db");
            project.ConfigFile.UpdateConfiguration(c =>
            {
                c.ConnectionStrings.SetConnectionString("Postgres", "main", $"Host={pg.Host};Port={pg.Port};Database={pg.Database};Username={{username:pg-scripts}};Password={{password}}");
                c.ConnectionStrings.SetConnectionString("MySQL", "main", $"Server={my.Server};Port={my.Port};Database={my.Database};User Id={{username:my-scripts}};Password={{password}};SslMode=None");
            });

            foreach (var script in new SQLScriptBase[] { project.NewPostgreSQLScript(), project.NewMySqlScript() })
            {
                script.ConnectionStringName = "main";
                var connecting = script.ConnectAsync();
                using var disconnect = new Disconnecting(script);
                // run as soon as the script can start one (the Run command's check), while the connect may still be going on
                Assert.True(SpinWait.SpinUntil(() => script.State.CanStartRun, 30000));
                await ExecuteAsync(script, "drop table if exists script_people");
                await connecting;
                await ExecuteAsync(script, "create table script_people (name varchar(20), age int)");
                await ExecuteAsync(script, "insert into script_people values ('Ann', 30), ('Bob', 20)");
                await script.RefreshCatalogAsync();

                Assert.Equal(new[] { "age", "name" }, script.Catalog.GetTables().Single(t => t.Name == "script_people").Columns.Select(c => c.Name).OrderBy(n => n));
                Assert.Equal("Ann", Assert.Single((await ExecuteAsync(script, "select name from script_people where age > 25")).Rows).Get("name"));
            }
        }

        [Fact]
        public async Task WithoutALicence_EveryScriptIsRefusedToRun_AndNoCodeBehindIsGeneratedOnSave()
        {
            var appData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            try
            {
                using var server = new LicenseServerStandIn();
                QSLicenserTests.TestQSLicenser.Server = server.Url;
                var project = ProjectSystemTests.NewContainer(Path.Combine(root, "Modules"), licenseManager: new QSLicenserTests.TestQSLicenser()).NewProject("Locked");

                foreach (var script in new InteractiveScript[] { project.NewCSScript(), project.NewSQLiteScript(), project.NewPostgreSQLScript(), project.NewMySqlScript(),
                             project.NewMsSqlScript(), project.NewOdbcScript(), project.NewOracleScript(), project.NewSnowlakeSqlScript() })
                {
                    await Assert.ThrowsAsync<UnauthorizedAccessException>(script.RunAsync);
                    Assert.True(script.State.IsDisconnected);
                }

                var function = project.NewSQLiteScript();
                function.ResetContent("{function Answer()}\nselect 42");
                function.SaveAs("Answer.sqi");
                Assert.True(project.ItemExists("Answer.sqi"));
                Assert.False(project.FolderExists(function.NestingPath));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            }
        }
    }
}
