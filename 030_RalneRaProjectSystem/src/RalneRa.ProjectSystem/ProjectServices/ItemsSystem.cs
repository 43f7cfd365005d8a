/*
 * Keeps an in-memory, case-insensitive cache of project items keyed by path that mirrors the files
 * of an IDataStore, and raises item and folder events for listeners. Initialize must run before
 * anything else: it loads every stored file through the first applicable handler and subscribes to
 * the store's change events, so later store notifications add, refresh, remove or re-key cached
 * items. Public operations such as save, move and delete go through the store, and DeleteItem
 * leaves cache removal to the FileDeleted handler. Saves set the saving flag so the store's own
 * write notification is ignored, and each cached item's PropertyChanged is forwarded as
 * ItemModified.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using NLog;
using RalneRa.Apps.Contract;

using RalneRa.Tools;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public class ItemsSystem : IItemsSystem
    {
        private readonly IDataStore store;
        private readonly IEnumerable<IFileTypeHandler> handlers;
        /// <summary>
        /// Used when the chosen handler throws while loading, so a bad file still gets a cache
        /// entry.
        /// </summary>
        private readonly IFileTypeHandler fallbackHandler;
        /// <summary>
        /// Used when no handler in the list reports itself applicable to a path.
        /// </summary>
        private readonly IFileTypeHandler unknownHandler;
        /// <summary>
        /// Null until Initialize runs, so every member that reads it needs Initialize first.
        /// </summary>
        private ConcurrentDictionary<string, ProjectItem> itemsDict;
        /// <summary>
        /// True only while a handler writes in SaveItem, to suppress the resulting FileWritten
        /// echo.
        /// </summary>
        private bool saving;


        public event EventHandler FolderStructureChanged;
        public event EventHandler<ItemEventArgs> ItemAdded;
        public event EventHandler<ItemEventArgs> ItemSaved;
        public event EventHandler<ItemModifiedEventArgs> ItemModified;
        public event EventHandler<ItemEventArgs> ItemDeleted;
        public event EventHandler<ItemMovedEventArgs> ItemMoved;


        public ItemsSystem(IDataStore store, IEnumerable<IFileTypeHandler> handlers, IFileTypeHandler fallbackHandler, IFileTypeHandler unknownHandler)
        {
            this.store = store;
            this.handlers = handlers;
            this.fallbackHandler = fallbackHandler;
            this.unknownHandler = unknownHandler;
        }
        public void Initialize()
        {
            // OrdinalIgnoreCase makes "Docs/A.txt" and "docs/a.txt" one entry.
            itemsDict = new ConcurrentDictionary<string, ProjectItem>(StringComparer.OrdinalIgnoreCase);

            foreach (var itemPath in store.GetFilesRecursive(""))
            {
                var item = Load(itemPath);
                // Keyed by the path the loaded item reports, not the enumerated path.
                itemsDict[item.Path] = item;
                item.PropertyChanged += Item_PropertyChanged;
            }


            // Store -> ProjectSystem
            store.FolderMoved += Store_FolderMoved;
            store.FolderCreated += Store_FolderAdded;
            store.FolderDeleted += Store_FolderDeleted;
            store.FileDeleted += Store_FileDeleted;
            store.FileWritten += Store_FileWritten;
            store.FileMoved += Store_FileMoved;
        }



        #region Store events

        /// <summary>
        /// A folder move drops every cached descendant of the old path and reloads files under the
        /// new one, so listeners see ItemDeleted and ItemAdded with new item instances rather than
        /// ItemMoved.
        /// </summary>
        private void Store_FolderMoved(object sender, PathMovedEventArgs e)
        {
            OnFolderStructureChanged();
            foreach (var item in Items.Where(i => PathResolver.IsDescendantOf(i.Path, e.OriginalPath)))
            {
                Store_FileDeleted(store, new PathEventArgs(item.Path));
            }
            foreach (var path in store.GetFilesRecursive(e.NewPath))
            {
                Store_FileWritten(store, new PathEventArgs(path));
            }
        }

        private void Store_FolderDeleted(object sender, PathEventArgs e)
        {
            OnFolderStructureChanged();
            foreach (var item in Items.Where(i => PathResolver.IsDescendantOf(i.Path, e.Path)))
            {
                Store_FileDeleted(store, new PathEventArgs(item.Path));
            }
        }

        /// <summary>
        /// GetFiles is not recursive, so only files directly inside the new folder are loaded here.
        /// </summary>
        private void Store_FolderAdded(object sender, PathEventArgs e)
        {
            OnFolderStructureChanged();
            foreach (var path in store.GetFiles(e.Path))
            {
                Store_FileWritten(store, new PathEventArgs(path));
            }
        }

        private void Store_FileDeleted(object sender, PathEventArgs e)
        {
            // TryRemove makes unknown or repeated delete notifications do nothing.
            if (itemsDict.TryRemove(e.Path, out var item))
            {
                item.OnDeleted();
                // Unsubscribed so a deleted item no longer raises ItemModified.
                item.PropertyChanged -= Item_PropertyChanged;
                OnDocumentDeleted(item);
                logger.Trace("File deleted at path '" + e.Path + "'.");
            };
        }

        private void Store_FileWritten(object sender, PathEventArgs e)
        {
            // Any write reported while SaveItem runs is skipped, so the saved item is neither
            // reloaded nor added a second time.
            if (!saving)
            {
                if (itemsDict.ContainsKey(e.Path))
                {
                    // A known path is refreshed in place by its handler, raising no ItemAdded.
                    RefreshFromPath(e.Path);
                    logger.Trace("File modified at path '" + e.Path + "'.");
                }
                else
                {
                    var item = Load(e.Path);
                    itemsDict[item.Path] = item;
                    item.PropertyChanged += Item_PropertyChanged;
                    OnDocumentAdded(item);
                    logger.Trace("Loaded a new file at path '" + e.Path + "'.");
                }
            }
        }

        private void Store_FileMoved(object sender, PathMovedEventArgs e)
        {
            // An original path not in the cache is ignored.
            ChangeItemPathInCache(e.OriginalPath, e.NewPath);
            logger.Trace("File modified from '" + e.OriginalPath + "' to '" + e.NewPath + "'.");
        }


        #endregion

        public IPathResolver PathResolver => store.PathResolver;

        public bool ItemExists(string path)
        {
            return itemsDict.ContainsKey(path);
        }


        /// <summary>
        /// Returns None for a null path, an unknown path, or an item that is not a T; e.g. asking
        /// for a subtype the cached item is not gives None.
        /// </summary>
        public Option<T> TryGetItem<T>(string path) where T : ProjectItem
        {
            if (path != null && itemsDict.TryGetValue(path, out var item))
            {
                if (item is T typedItem) return typedItem;
            };
            return None.Value;
        }

        public IEnumerable<ProjectItem> Items => itemsDict.Values;

        public void DeleteItem(ProjectItem item)
        {
            store.DeleteFile(item.Path);
        }

        public void MoveItem(ProjectItem item, string proposedPath)
        {
            // Checked before touching the store, so a clash leaves both file and item unchanged.
            if (store.FileExists(proposedPath)) throw new ArgumentException("A file with the specified path already exists (" + proposedPath + ")");
            string originalPath = item.Path;
            store.MoveFile(item.Path, proposedPath);
            item.OnMoved(originalPath, proposedPath);
        }

        /// <summary>
        /// If another object is cached at the same path it is deleted through the store first, and
        /// isNewItem stays true; the same object saved again only raises ItemSaved. After a
        /// successful write the document is cached, told it was saved, subscribed and announced as
        /// added if new, then ItemSaved fires.
        /// </summary>
        public virtual void SaveItem(ProjectItem document)
        {
            var loader = FindLoader(document.Path);

            bool isNewItem = true;
            TryGetItem<ProjectItem>(document.Path).Do(x =>
            {
                if (x != document)
                {
                    // delete any existing item at the same path
                    DeleteItem(x);
                }
                else
                {
                    // this item already exists
                    isNewItem = false;
                }
            });


            document.OnSaving();
            // The finally block resets the flag even if Save throws; the exception then propagates
            // before the cache or any events are touched.
            saving = true;
            try
            {
                loader.Save(document, store);
            }
            finally
            {
                saving = false;
            }
            itemsDict[document.Path] = document;
            document.OnSaved();
            if (isNewItem)
            {
                document.PropertyChanged += Item_PropertyChanged;
                OnDocumentAdded(document);
            }
            OnDocumentSaved(document);
        }

        protected virtual void OnDocumentDeleted(ProjectItem item)
        {
            ItemDeleted?.Invoke(this, new ItemEventArgs(item));
            logger.Trace("File '" + item.Path + "' deleted.");
        }

        protected virtual void OnDocumentAdded(ProjectItem document)
        {
            ItemAdded?.Invoke(this, new ItemEventArgs(document));
            logger.Trace("File '" + document.Path + "' added.");
        }


        protected virtual void OnDocumentSaved(ProjectItem document)
        {
            ItemSaved?.Invoke(this, new ItemEventArgs(document));
            logger.Trace("File '" + document.Path + "' saved.");
        }

        public bool FolderExists(string folder)
        {
            return store.FolderExists(folder);
        }

        public IEnumerable<string> GetFolders(string folder)
        {
            return store.GetFolders(folder);
        }

        public void ClearFolder(string folder)
        {
            // Deletes every item in the folder and its subfolders but keeps the folder itself.
            this.GetItems<ProjectItem>(folder, true).ForEach(DeleteItem);
        }

        public void DeleteFolder(string folder)
        {
            this.GetItems<ProjectItem>(folder, true).ForEach(DeleteItem);
            store.DeleteFolder(folder);
        }

        public void MoveFolder(string path, string proposedParent)
        {
            // Throws when proposedParent already exists in the store, before anything is moved.
            if (store.FolderExists(proposedParent))
                throw new ArgumentException("A folder with the same name already exists in the specified path!");
            else
            {
                store.MoveFolder(path, proposedParent);
                // Each cached item under the old folder is re-keyed by joining its path relative
                // to that folder onto proposedParent, raising ItemMoved per item.
                foreach (var item in this.GetItems<ProjectItem>(path, true))
                {
                    var relativePath = store.PathResolver.GetRelativePath(item.Path, path);
                    var newPath = store.PathResolver.CombinePath(proposedParent, relativePath);
                    ChangeItemPathInCache(item.Path, newPath);
                }
            }
        }

        public string NewFolder(string path)
        {
            if (store.FolderExists(path)) throw new InvalidOperationException("Folder with same path already exists!");
            store.CreateFolder(path);
            return path;
        }

        private IFileTypeHandler FindLoader(string path)
        {
            // Handler order matters: the first one whose IsApplicable accepts the path wins,
            // otherwise unknownHandler.
            return handlers.Where(mi => mi.IsApplicable(path, store)).FirstOptional().Reduce(unknownHandler);
        }

        private ProjectItem Load(string path)
        {
            try
            {
                return FindLoader(path).Load(path, store);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to load item at path '" + path + "'");
                // Exceptions from the fallback handler are not caught and propagate to the caller.
                return fallbackHandler.Load(path, store);
            }
        }

        /// <summary>
        /// Reloads a cached item's content in place; a path not in the cache throws
        /// ApplicationException.
        /// </summary>
        public void RefreshFromPath(string path)
        {

            if (itemsDict.TryGetValue(path, out var item))
            {
                FindLoader(path).Refresh(item, store);
            }
            else throw new ApplicationException("Failed to delete old file at path: " + path);

        }

        public byte[] GetItemStoredBytes(ProjectItem item)
        {
            return store.ReadAsBytes(item.Path);
        }

        /// <summary>
        /// The saving flag is not set here, so the store's write notification may refresh the item
        /// as well; an uncached path throws after the bytes are already written.
        /// </summary>
        public void WriteItemBytes(string path, byte[] bytes)
        {
            store.Save(path, bytes);
            RefreshFromPath(path);
        }




        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A sender that is not a ProjectItem is passed on as null.
            OnDocumentUpdated(sender as ProjectItem, e.PropertyName);
        }

        protected virtual void OnDocumentUpdated(ProjectItem projectItem, string propertyName)
        {
            ItemModified?.Invoke(this, new ItemModifiedEventArgs(projectItem, propertyName));
        }

        private void ChangeItemPathInCache(string originalPath, string proposedPath)
        {
            // first remove the old one via path
            if (itemsDict.TryRemove(originalPath, out var item))
            {
                // set its new path, and add it again into the cache
                item.Path = proposedPath;
                // TryAdd leaves any entry already at the new path in place, yet ItemMoved still
                // fires.
                itemsDict.TryAdd(item.Path, item);

                OnDocumentMoved(item, originalPath);
            }
        }

        protected virtual void OnDocumentMoved(ProjectItem document, string originalPath)
        {
            ItemMoved?.Invoke(this, new ItemMovedEventArgs(document, originalPath));
        }



        protected virtual void OnFolderStructureChanged()
        {
            FolderStructureChanged?.Invoke(this, EventArgs.Empty);
            logger.Trace("Folder structure change detected.");
        }




        /// <summary>
        /// Static, so every instance writes to the same "ItemsSystem" logger.
        /// </summary>
        private static ILogger logger = LogManager.GetLogger("ItemsSystem");
    }
}
