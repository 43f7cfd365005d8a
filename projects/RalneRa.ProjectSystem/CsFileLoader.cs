using RalneRa.Apps.Contract;
using RalneRa.Debugger;
using RalneRa.ProjectSystem.ProjectServices;
using Torbenex.Client;

namespace RalneRa.ProjectSystem
{
    internal class CsFileLoader : IFileTypeHandler
    {
        private readonly IProject project;
        private readonly IRoslynWorkspace roslynWorkspace;
        private readonly ILicenseManager licenseManager;
        private readonly IBreakpointStore breakpointStore;

        public CsFileLoader(IProject project, IRoslynWorkspace roslynWorkspace, ILicenseManager licenseManager, IBreakpointStore breakpointStore)
        {
            this.project = project;
            this.roslynWorkspace = roslynWorkspace;
            this.licenseManager = licenseManager;
            this.breakpointStore = breakpointStore;
        }

        public bool IsApplicable(string path, IDataStore store) => store.PathResolver.HasExtension(path, CsFileItem.FileExtension);

        public ProjectItem Load(string path, IDataStore store)
        {
            var content = store.ReadAsString(path);
            var item = new CsFileItem(project, roslynWorkspace, path, licenseManager, breakpointStore) { Contents = content };
            item.ResetChangesFlag();

            return item;
        }

        public void Refresh(ProjectItem item, IDataStore store)
        {
            var content = store.ReadAsString(item.Path);
            ((CsFileItem)item).ResetContent(content);
        }

        public void Save(ProjectItem item, IDataStore store)
        {
            var content = (item as CsFileItem).Contents;
            store.Save(item.Path, content);
        }
    }
}
