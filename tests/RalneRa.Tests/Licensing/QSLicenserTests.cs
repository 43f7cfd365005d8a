using System;
using System.IO;
using RalneRa.Licensing;
using RalneRa.Tools;
using Torbenex.Client.ContextLoading;
using Torbenex.Client.LicenseSource;
using Torbenex.Server;
using Xunit;

namespace RalneRa.Tests.Licensing
{
    [Collection("AppData")]
    public class QSLicenserTests
    {
        internal class TestQSLicenser : QSLicenser
        {
            [ThreadStatic] internal static string Server;
            public readonly LicenseManagerTests.CancellingUI UI = new LicenseManagerTests.CancellingUI();

            public TestQSLicenser() : base(null) { }
            protected override string ServerUrl => Server;
            protected override ILicenceContextLoader ContextLoader => new LicenseManagerTests.FixedContextLoader();
            protected override ILicensingUI CreateLicensingUI() => UI;
        }

        [Fact]
        public void EnsureAccess_IDEFeatures_WithoutLicence_OpensActivation_AndRefusesWhenCancelled()
        {
            var appData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            try
            {
                using (var server = new LicenseServerStandIn())
                {
                    TestQSLicenser.Server = server.Url;
                    var licenser = new TestQSLicenser();

                    Assert.Throws<UnauthorizedAccessException>(() => licenser.EnsureAccess(Features.IDEFeatures));
                    Assert.Equal(1, licenser.UI.Opened);
                    Assert.Null(licenser.CurrentLicense);
                    Assert.True(server.RequestCount > 0);
                    Assert.True(Directory.Exists(Path.Combine(folder, "RalneRa2", "Licensing")));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            }
        }
    }
}
