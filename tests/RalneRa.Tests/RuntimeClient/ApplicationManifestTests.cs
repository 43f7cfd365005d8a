using System.Linq;
using System.Text;
using RalneRa.Runtime.Client;
using RalneRa.Tools;
using Xunit;

namespace RalneRa.Tests.RuntimeClient
{
    public class ApplicationManifestTests
    {
        internal static ApplicationManifest CreateManifest(string version, byte[] dll)
        {
            var function = new FunctionManifestEntry("ADD", "Adds", "App1.Functions", "Add", FunctionKind.Async, false,
                new[] { new ArgumentManifestEntry("x", "first", typeof(int), true, 1) }, true);
            return new ApplicationManifest("app1", "App1.dll", new[] { function }, new[] { "App1.Command" },
                new FileRecordsCollection(new[] { new FileRecord("App1.dll", dll.ComputeHash()) }), version);
        }

        [Fact]
        public void Manifest_RoundTripsThroughSerialize_AndVerifyFileHashRefusesChangedFile()
        {
            var dll = Encoding.UTF8.GetBytes("assembly bytes");
            var manifest = CreateManifest("1.0", dll);

            var copy = ApplicationManifest.Deserialize(manifest.Serialize());

            Assert.Equal(manifest.Serialize(), copy.Serialize());
            Assert.Equal("app1", copy.ApplicationId);
            var function = Assert.Single(copy.Functions);
            Assert.Equal(FunctionKind.Async, function.Kind);
            Assert.Equal(typeof(int), Assert.Single(function.Arguments).Type);
            Assert.Equal("App1.Command", copy.ContextMenuCommands.Single());
            Assert.True(copy.DllFilesCollection.VerifyFileHash("App1.dll", dll));
            Assert.False(copy.DllFilesCollection.VerifyFileHash("App1.dll", Encoding.UTF8.GetBytes("patched bytes")));
        }
    }
}
