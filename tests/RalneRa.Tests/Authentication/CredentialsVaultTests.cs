using System;
using System.IO;
using System.Text;
using RalneRa.Apps.Contract;
using RalneRa.Authentication;
using Xunit;

namespace RalneRa.Tests.Authentication
{
    // Mono makes the user key of ProtectedData on first use, under the app-data folder that other tests of this collection redirect.
    [Collection("AppData")]
    public class CredentialsVaultTests
    {
        [Fact]
        public void Vault_SetsGetsAndRemovesCredentials_WithoutStoringThePasswordInClear()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var vault = new CredentialsVault(folder);

            vault.SetCredentials(new Credentials { Username = "alice", Password = "p4ssw0rd!" }, "db.main");

            Assert.True(new CredentialsVault(folder).TryGetCredentials("db.main", out var credentials));
            Assert.Equal("alice", credentials.Username);
            Assert.Equal("p4ssw0rd!", credentials.Password);
            var stored = File.ReadAllText(Path.Combine(folder, "db.main.cred"));
            Assert.DoesNotContain("p4ssw0rd!", stored);
            Assert.DoesNotContain(Convert.ToBase64String(Encoding.Unicode.GetBytes("p4ssw0rd!")), stored);

            vault.RemoveCredentials("db.main");
            Assert.False(vault.TryGetCredentials("db.main", out _));
        }
    }
}
