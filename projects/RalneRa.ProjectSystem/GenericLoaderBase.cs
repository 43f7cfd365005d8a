using Jot;
using RalneRa.Apps.Contract;

namespace RalneRa.ProjectSystem
{
    public abstract class GenericLoaderBase : IFileTypeHandler
    {
        protected GenericLoaderBase(IProject module, Tracker tracker)
        {
            Module = module;
            Tracker = tracker;
        }

        protected IProject Module { get; }

        protected Tracker Tracker { get; }

        protected abstract string FileExtension { get; }

        protected abstract ProjectItem CreateItem(string path);

        public bool IsApplicable(string path, IDataStore store) => store.PathResolver.HasExtension(path, FileExtension);

        public ProjectItem Load(string path, IDataStore store)
        {
            var item = CreateItem(path);
            Tracker.Track(item);
            ((TxtFileItem)item).ResetContent(store.ReadAsString(path));
            return item;
        }

        public virtual void Save(ProjectItem item, IDataStore store)
        {
            Tracker.Persist(item);
            store.Save(item.Path, ((TxtFileItem)item).Contents);
        }

        public void Refresh(ProjectItem item, IDataStore store) => ((TxtFileItem)item).ResetContent(store.ReadAsString(item.Path));
    }
}
