using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;
using RalneRa.Runtime.Client;
using Xunit;

namespace RalneRa.Tests.NuGet
{
    // The handler keeps its nuget.config under the app-data folder (XDG_CONFIG_HOME under Mono) and extracts
    // packages into the global packages folder (NUGET_PACKAGES): both point into a temp folder, feeds are local folders.
    [Collection("AppData")]
    public class PackageHandlerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "nuget-" + Guid.NewGuid().ToString("N"));
        private readonly string appData;
        private readonly string feed;
        private readonly string oldAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string oldPackages = Environment.GetEnvironmentVariable("NUGET_PACKAGES");

        public PackageHandlerTests()
        {
            appData = Directory.CreateDirectory(Path.Combine(root, "appdata")).FullName;
            feed = Directory.CreateDirectory(Path.Combine(root, "feed")).FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            Environment.SetEnvironmentVariable("NUGET_PACKAGES", Path.Combine(root, "packages"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldAppData);
            Environment.SetEnvironmentVariable("NUGET_PACKAGES", oldPackages);
            Directory.Delete(root, true);
        }

        private PackageHandler NewHandlerOnLocalFeedOnly()
        {
            var handler = new PackageHandler();
            handler.UpdatePackageSources(new[] { new NugetFeed("Local", feed, true, null, null, FeedTypes.PackagesAndExtensions) });
            return handler;
        }

        private string NewFile(string name, string text)
        {
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "src")).FullName, name);
            File.WriteAllText(path, text);
            return path;
        }

        private string BuildPackage(PackageHandler handler, string id, string version, string description, params PackageId[] dependencies)
        {
            return handler.CreatePackage(new PackageId(id, version), description, description, new[] { "Acme" }, new[] { "excel" }, null, null,
                NewFile(id + ".dll", id), dependencies, new[] { NewFile(id + ".Helpers.dll", "helpers") },
                new[] { new PackageFileInfo(NewFile(id + ".txt", "readme"), Path.Combine("docs", id + ".txt")) });
        }

        [Fact]
        public void Feeds_AreAddedListedDisabledAndRemoved_InTheAppDataNugetConfig()
        {
            var handler = new PackageHandler();
            handler.AddPackageSource("Local", feed);

            var local = new PackageHandler().GetRegisteredSources().Single(s => s.Name == "Local");
            Assert.True(local.IsEnabled);
            Assert.Equal(FeedTypes.PackagesAndExtensions, local.FeedType);
            Assert.Contains(feed, File.ReadAllText(Path.Combine(appData, "RalneRa2\\nuget.config")));

            handler.UpdatePackageSources(handler.GetRegisteredSources()
                .Select(s => s.Name == "Local" ? new NugetFeed(s.Name, s.Source, false, null, null, FeedTypes.RalneRaExtensions) : s));
            local = handler.GetRegisteredSources().Single(s => s.Name == "Local");
            Assert.False(local.IsEnabled);
            Assert.Equal(FeedTypes.RalneRaExtensions, local.FeedType);

            handler.UpdatePackageSources(handler.GetRegisteredSources().Where(s => s.Name != "Local"));
            Assert.DoesNotContain(handler.GetRegisteredSources(), s => s.Name == "Local");
            Assert.DoesNotContain(feed, File.ReadAllText(Path.Combine(appData, "RalneRa2\\nuget.config")));
        }

        [Fact]
        public async Task BuiltPackage_IsPublishedToTheFolderFeed_FoundByText_WithItsVersions()
        {
            var handler = NewHandlerOnLocalFeedOnly();
            await handler.PublishPackageAsync(BuildPackage(handler, "Acme.Sheets", "1.0.0", "Sheet helpers"), "Local");
            await handler.PublishPackageAsync(BuildPackage(handler, "Acme.Sheets", "1.1.0", "Sheet helpers"), "Local");
            await handler.PublishPackageAsync(BuildPackage(handler, "Acme.Mail", "1.0.0", "Mail merge"), "Local");

            var found = (await handler.SearchPackagesAsync("Sheets", CancellationToken.None)).Single();
            Assert.Equal(("Acme.Sheets", "1.1.0", "Sheet helpers", "Acme"), (found.Id, found.Version, found.Description, found.Authors));
            Assert.Equal(new[] { "1.1.0", "1.0.0" }, await found.GetVersions());

            var versions = await handler.GetPackageVersions(new PackageId("Acme.Sheets", null), false, CancellationToken.None);
            Assert.Equal(new[] { "1.1.0", "1.0.0" }, versions.Select(v => v.ToNormalizedString()));
        }

        [Fact]
        public async Task InstalledPackage_BringsItsDependencyIntoTheExtensionsContainer_UninstallRemovesBoth()
        {
            var handler = NewHandlerOnLocalFeedOnly();
            await handler.PublishPackageAsync(BuildPackage(handler, "Acme.Core", "1.0.0", "Core"), "Local");
            await handler.PublishPackageAsync(BuildPackage(handler, "Acme.App", "2.0.0", "App", new PackageId("Acme.Core", "1.0.0")), "Local");
            var store = Path.Combine(root, "extensions");
            var container = new ExtensionsContainer(store);

            await handler.InstallPackageAsync(new PackageId("Acme.App", "2.0.0"), container, CancellationToken.None);

            Assert.Equal("Acme.App", container.GetPackagesList().Single().Metadata.Name);
            var files = new[] { "Acme.App.dll", "Acme.App.Helpers.dll", "Acme.Core.dll", "Acme.Core.Helpers.dll", "docs/Acme.App.txt", "docs/Acme.Core.txt" }
                .Select(f => Path.Combine(store, "Acme.App", f)).ToList();
            Assert.All(files, f => Assert.True(File.Exists(f), f));

            await container.RemovePackageAsync("Acme.App", true);
            Assert.Empty(container.GetPackagesList());
            Assert.All(files, f => Assert.False(File.Exists(f), f));
        }
    }
}
