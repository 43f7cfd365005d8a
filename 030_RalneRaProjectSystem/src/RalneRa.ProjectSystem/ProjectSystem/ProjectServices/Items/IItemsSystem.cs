/*
 * Stores a project's items and folders by path. Items can be read as stored bytes, written, saved,
 * deleted and moved. Folders can be created, listed, cleared, deleted and moved. Each kind of
 * change is reported through its own event, and TryGetItem returns an Option typed to the
 * requested item kind, so a missing item must be checked for.
 */
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public interface IItemsSystem
    {
        IPathResolver PathResolver { get; }

        event EventHandler FolderStructureChanged;

        event EventHandler<ItemEventArgs> ItemAdded;

        event EventHandler<ItemModifiedEventArgs> ItemModified;

        event EventHandler<ItemEventArgs> ItemSaved;

        event EventHandler<ItemEventArgs> ItemDeleted;

        event EventHandler<ItemMovedEventArgs> ItemMoved;

        byte[] GetItemStoredBytes(ProjectItem item);

        /// <summary>
        /// Writes bytes straight to a path, with no ProjectItem needed.
        /// </summary>
        void WriteItemBytes(string path, byte[] bytes);

        IEnumerable<ProjectItem> Items { get; }

        Option<T> TryGetItem<T>(string path) where T : ProjectItem;

        void SaveItem(ProjectItem document);

        bool ItemExists(string file);

        void DeleteItem(ProjectItem item);

        /// <summary>
        /// Moves the item to another location in project. 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="proposedPath">Must be a valid to be created</param>
        void MoveItem(ProjectItem item, string proposedPath);

        IEnumerable<string> GetFolders(string folder);

        string NewFolder(string path);

        bool FolderExists(string folder);

        void ClearFolder(string folder);

        void DeleteFolder(string folder);

        void MoveFolder(string path, string proposedParent);
    }
}
