using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Npgsql;
using RalneRa.Apps.Contract;
using RalneRa.Authentication;
using RalneRa.Engines;
using Xunit;

namespace RalneRa.Tests.Engines
{
    [Collection("ProtectedData")]
    public class ConnectionStringCredentialsTests
    {
        // The prompt through IDialogService can't be run here: Mono can't set up any implementation of the interface,
        // whose ShowWindow names a WPF type.
        [Fact]
        public async Task TemplatedConnectionString_IsFilledFromTheVault()
        {
            var real = new NpgsqlConnectionStringBuilder(DatabaseServerEngineTests.PostgresConnectionString);
            var connectionStrings = new ConnectionStringsDictionary();
            connectionStrings.SetConnectionString("Postgres", "main",
                $"Host={real.Host};Port={real.Port};Database={real.Database};Username={{username:pg-test}};Password={{password}}");
            var vault = new CredentialsVault(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            vault.SetCredentials(new Credentials { Username = real.Username, Password = real.Password }, "pg-test");

            using (var engine = await new PostgresEngineBuilder(connectionStrings, new CredentialsResolutionStrategy(null, vault))
                       .WithConnectionStringName("main").BuildAsync())
            {
                var result = await engine.ExecuteAsync("select current_user", default);

                Assert.Equal(real.Username, result.Rows.Single()[0]);
            }
        }
    }
}
