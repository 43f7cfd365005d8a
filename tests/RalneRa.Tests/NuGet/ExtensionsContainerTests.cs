using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;
using RalneRa.Runtime.Client;
using Xunit;

namespace RalneRa.Tests.NuGet
{
    public class ExtensionsContainerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "extensions-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(root, true);

        private PackageContentsInfo Component(string id)
        {
            var source = Directory.CreateDirectory(Path.Combine(root, "packages", id)).FullName;
            File.WriteAllText(Path.Combine(source, id + ".dll"), id);
            File.WriteAllText(Path.Combine(source, id + ".txt"), id);
            return new PackageContentsInfo(new PackageId(id, "1.0.0"), "feed",
                new[] { new PackageFileInfo(Path.Combine(source, id + ".dll"), id + ".dll") },
                new[] { new PackageFileInfo(Path.Combine(source, id + ".txt"), "docs/" + id + ".txt") });
        }

        [Fact]
        public async Task Packages_AreAddedListedAndRemoved_SharedFilesKeptWhileAnotherPackageUsesThem()
        {
            var store = Path.Combine(root, "store");
            var container = new ExtensionsContainer(store);
            await container.AddPackageAsync(new Dependency(new PackageMetadata("A", "1.0.0"), new[] { Component("A"), Component("Shared") }));
            await container.AddPackageAsync(new Dependency(new PackageMetadata("B", "2.0.0"), new[] { Component("B"), Component("Shared") }));

            var reopened = new ExtensionsContainer(store);
            Assert.Equal(new[] { "A", "B" }, reopened.GetPackagesList().Select(d => d.Metadata.Name).OrderBy(n => n));
            Assert.Equal("2.0.0", reopened.GetPackage("B").Metadata.Version);
            Assert.Equal(new[] { "B", "Shared" }, reopened.GetPackage("B").Components.Select(c => c.PackageId.Name));
            Assert.True(File.Exists(Path.Combine(store, "A", "A.dll")));
            Assert.True(File.Exists(Path.Combine(store, "A", "docs", "Shared.txt")));

            await container.RemovePackageAsync("A", false);
            Assert.Equal(new[] { "B" }, container.GetPackagesList().Select(d => d.Metadata.Name));
            Assert.False(File.Exists(Path.Combine(store, "A", "A.dll")));
            Assert.False(File.Exists(Path.Combine(store, "A", "docs", "A.txt")));
            Assert.True(File.Exists(Path.Combine(store, "A", "Shared.dll")));

            await container.RemovePackageAsync("B", false);
            Assert.Empty(container.GetPackagesList());
            Assert.False(File.Exists(Path.Combine(store, "B", "Shared.dll")));
        }
    }
}
