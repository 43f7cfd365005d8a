using System;
using RalneRa.Apps.Contract;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// Handles files whose bytes the project writes to the store itself (dlls, pdbs, other files): saving and refreshing leave them as stored.
    /// </summary>
    internal class StoredFileLoader : IFileTypeHandler
    {
        private readonly string extension;
        private readonly Func<string, ProjectItem> createItem;

        public StoredFileLoader(string extension, Func<string, ProjectItem> createItem)
        {
            this.extension = extension;
            this.createItem = createItem;
        }

        public bool IsApplicable(string path, IDataStore store) => extension == null || store.PathResolver.HasExtension(path, extension);

        public ProjectItem Load(string path, IDataStore store) => createItem(path);

        public void Save(ProjectItem item, IDataStore store)
        {
        }

        public void Refresh(ProjectItem item, IDataStore store)
        {
        }
    }
}
