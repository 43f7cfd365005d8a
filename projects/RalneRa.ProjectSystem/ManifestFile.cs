using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;

namespace RalneRa.ProjectSystem
{
    public class ManifestFile : ProjectItem
    {
        public ManifestFile(IProject project, string path, ApplicationManifest manifest) : base(project, path)
        {
            Manifest = manifest;
        }

        public ApplicationManifest Manifest { get; private set; }

        internal void Reload(ApplicationManifest manifest)
        {
            Manifest = manifest;
            OnPropertyChanged(nameof(Manifest));
        }
    }

    internal class ManifestFileLoader : IFileTypeHandler
    {
        private readonly IProject project;

        public ManifestFileLoader(IProject project)
        {
            this.project = project;
        }

        public bool IsApplicable(string path, IDataStore store) => store.PathResolver.GetName(path) == ApplicationManifest.ManifestFileName;

        public ProjectItem Load(string path, IDataStore store) => new ManifestFile(project, path, ApplicationManifest.Deserialize(store.ReadAsString(path)));

        public void Save(ProjectItem item, IDataStore store) => store.Save(item.Path, ((ManifestFile)item).Manifest.Serialize());

        public void Refresh(ProjectItem item, IDataStore store) => ((ManifestFile)item).Reload(ApplicationManifest.Deserialize(store.ReadAsString(item.Path)));
    }
}
