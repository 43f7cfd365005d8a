using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.Engines;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;
using RalneRa.Runtime.Client;
using Torbenex.Client;
using Unity;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// A project kept in a folder of the machine. Running it installs its build output into the extensions folder
    /// and asks the runtime in Excel to start it.
    /// </summary>
    public class ExtensionsProject : ProjectWithScripting
    {
        private readonly ExtensionsContainer extensionsContainer;
        private readonly IRuntimeClientAPI runtimeApi;

        public ExtensionsProject(IDataStore store, string name, ILicenseManager licenseManager, ExtensionsContainer extensionsContainer, IRuntimeClientAPI runtimeApi,
            ICredentialsResolutionStrategy credentialsResolutionStrategy, ISyncRunner syncRunner, IUnityContainer unityContainer, ISQLCodeSettings sqlCodeSettings)
            : base(store, name, licenseManager, credentialsResolutionStrategy, syncRunner, unityContainer, sqlCodeSettings)
        {
            this.extensionsContainer = extensionsContainer;
            this.runtimeApi = runtimeApi;
        }

        public override void Run()
        {
            InstallOutput();
            runtimeApi.RunExtensionApp(Configuration.Name);
        }

        public override void Debug(string channel, bool runAppInOwnProcess)
        {
            InstallOutput();
            runtimeApi.DebugExtensionApp(Configuration.Name, DataStore.GetRid(""), channel, runAppInOwnProcess);
        }

        private void InstallOutput()
        {
            var files = GetItems(BinFolderName, true)
                .Select(i => new PackageFileInfo(ShadowFileAccessor.GetItemShadowCopy(i), PathResolver.GetRelativePath(i.Path, BinFolderName)))
                .ToList();
            var id = new PackageId(Configuration.Name, Configuration.Version);
            extensionsContainer.AddPackageAsync(new Dependency(new PackageMetadata(id.Name, id.Version), new[] { new PackageContentsInfo(id, DataStore.GetRid("").Path, files) })).Wait();
        }
    }
}
