using System;
using System.IO;
using System.Text;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using Xunit;

namespace RalneRa.Tests.RuntimeClient
{
    public class TrustedAppsCollectionTests
    {
        [Fact]
        public void App_IsUntrustedUntilTrusted_AndUntrustedAgainWhenItsManifestChanges()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var dll = Encoding.UTF8.GetBytes("assembly bytes");
            var manifest = ApplicationManifestTests.CreateManifest("1.0", dll);
            var trustedApps = new TrustedAppsCollection(folder);

            Assert.False(trustedApps.IsTrusted(manifest));
            trustedApps.TrustApp(manifest, new Rid("Workbook", "Book1.xlsx", ""));

            Assert.True(new TrustedAppsCollection(folder).IsTrusted(ApplicationManifestTests.CreateManifest("1.0", dll)));
            Assert.False(trustedApps.IsTrusted(ApplicationManifestTests.CreateManifest("1.0", Encoding.UTF8.GetBytes("other bytes"))));
        }
    }
}
