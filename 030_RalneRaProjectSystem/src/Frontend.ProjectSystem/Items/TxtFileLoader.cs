/*
 * Loads, reloads and saves project items with the "txt" extension through a data store, and binds
 * each item it creates to the project given at construction.
 */
using RalneRa.Apps.Contract;

namespace RalneRa.ProjectSystem
{
    public class TxtFileLoader : IFileTypeHandler
    {
        public const string FileExtension = "txt";

        private readonly IProject project;

        public TxtFileLoader(IProject project)
        {
            this.project = project;
        }

        public bool IsApplicable(string path, IDataStore store) => store.PathResolver.HasExtension(path, FileExtension);

        public ProjectItem Load(string path, IDataStore store)
        {
            var content = store.ReadAsString(path);
            var item = new TxtFileItem(project, path) { Contents = content };
            // The object initializer sets Contents while the baseline is still empty, so without
            // this line HasChanges would be true right after loading.
            item.ResetChangesFlag();

            return item;
        }

        public void Refresh(ProjectItem item, IDataStore store)
        {
            // ResetContent replaces both the text and the baseline, so any unsaved edits are
            // discarded.
            var content = store.ReadAsString(item.Path);
            ((TxtFileItem)item).ResetContent(content);
        }

        public void Save(ProjectItem item, IDataStore store)
        {
            var content = (item as TxtFileItem).Contents;
            store.Save(item.Path, content);
        }
    }
}
