using System.IO;
using RalneRa.Apps.Contract;
using RalneRa.Engines;
using RalneRa.Runtime.Client;
using Torbenex.Client;
using Unity;

namespace RalneRa.ProjectSystem.Excel
{
    /// <summary>
    /// A project kept inside a workbook. The runtime in Excel starts it from the workbook; the IDE trusts what it builds,
    /// so that the runtime does not ask whether to run the user's own code.
    /// </summary>
    public class WorkbookApplicationProject : ProjectWithScripting
    {
        private readonly IRuntimeClientAPI runtimeApi;
        private readonly TrustedAppsCollection trustedAppsCollection;

        public WorkbookApplicationProject(IDataStore store, string name, IWorkbookAccessor workbookAccessor, IRuntimeClientAPI runtimeApi, TrustedAppsCollection trustedAppsCollection,
            ILicenseManager licenseManager, ICredentialsResolutionStrategy credentialsResolutionStrategy, ISyncRunner syncRunner, IUnityContainer unityContainer, ISQLCodeSettings sqlCodeSettings)
            : base(store, name, licenseManager, credentialsResolutionStrategy, syncRunner, unityContainer.CreateChildContainer().RegisterInstance(workbookAccessor), sqlCodeSettings)
        {
            WorkbookAccessor = workbookAccessor;
            this.runtimeApi = runtimeApi;
            this.trustedAppsCollection = trustedAppsCollection;
        }

        public IWorkbookAccessor WorkbookAccessor { get; }

        public override void Run() => runtimeApi.RunWorkbookApp(DataStore.GetRid(""));

        public override void Debug(string channel, bool runAppInOwnProcess) => runtimeApi.DebugWorkbookApp(DataStore.GetRid(""), DataStore.GetRid(""), channel, runAppInOwnProcess);

        protected override void OnManifestCreated(ManifestFile manifestFile)
        {
            trustedAppsCollection.TrustApp(manifestFile.Manifest, DataStore.GetRid(PathResolver.GetParent(manifestFile.Path)));
        }

        public void ExportToFolder(string folderPath)
        {
            foreach (var path in DataStore.GetFilesRecursive(""))
            {
                var target = Path.Combine(folderPath, path);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllBytes(target, DataStore.ReadAsBytes(path));
            }
        }

        public void ImportFromFolder(string folderPath)
        {
            var root = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                DataStore.Save(file.Substring(root.Length), File.ReadAllBytes(file));
        }
    }
}
