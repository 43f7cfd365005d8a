/*
 * Creates XmlFile items whose loader reads their bytes from the store only on demand, and writes
 * those bytes back when saving.
 */
using RalneRa.Apps.Contract;

namespace RalneRa.ProjectSystem
{
    internal class XmlFileLoader : IFileTypeHandler
    {
        private readonly IProject project;

        public XmlFileLoader(IProject module)
        {
            this.project = module;
        }

        public bool IsApplicable(string path, IDataStore store) => store.PathResolver.HasExtension(path, XmlFile.FileExtension);

        public ProjectItem Load(string path, IDataStore store)
        {
            // Nothing is read at load time; the lambda captures the store and the path and runs on
            // the first access to Bytes.
            return new XmlFile(project, path, () => store.ReadAsBytes(path));
        }

        public void Save(ProjectItem item, IDataStore store)
        {
            // Reading Bytes triggers the lazy load if it has not run yet, so an unread file is
            // saved with the bytes just read from the same path.
            var content = (item as XmlFile).Bytes;
            store.Save(item.Path, content);
        }

        public void Refresh(ProjectItem item, IDataStore store)
        {
            var content = store.ReadAsString(item.Path);
            ((XmlFile)item).ResetCache();
        }
    }
}
