using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Npgsql;
using RalneRa.Apps.Contract;
using RalneRa.Authentication;
using RalneRa.Engines;
using RalneRa.Tests.UI;
using Xunit;

namespace RalneRa.Tests.Engines
{
    [Collection("AppData")]
    public class ConnectionStringCredentialsTests
    {
        [Fact]
        public async Task CredentialsMissingFromTheVault_ArePromptedFor_UntilTheyConnect_AndThenStored()
        {
            var real = new NpgsqlConnectionStringBuilder(DatabaseServerEngineTests.PostgresConnectionString);
            var connectionStrings = new ConnectionStringsDictionary();
            connectionStrings.SetConnectionString("Postgres", "main",
                $"Host={real.Host};Port={real.Port};Database={real.Database};Username={{username:pg-prompt}};Password={{password}}");
            var vault = new CredentialsVault(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var dialogs = new RecordingDialogService();
            dialogs.CredentialsAnswers.Enqueue(new Credentials { Username = real.Username, Password = "wrong" + real.Password });
            dialogs.CredentialsAnswers.Enqueue(new Credentials { Username = real.Username, Password = real.Password });

            using (var engine = await new PostgresEngineBuilder(connectionStrings, new CredentialsResolutionStrategy(dialogs, vault))
                       .WithConnectionStringName("main").BuildAsync())
            {
                var result = await engine.ExecuteAsync("select current_user", default);

                Assert.Equal(real.Username, result.Rows.Single()[0]);
            }
            Assert.Equal(2, dialogs.Prompts.Count);
            Assert.Contains("pg-prompt", dialogs.Prompts[0]);
            Assert.Contains("password authentication failed", dialogs.Prompts[1]);
            Assert.True(vault.TryGetCredentials("pg-prompt", out var stored));
            Assert.Equal(real.Password, stored.Password);
        }
    }
}
