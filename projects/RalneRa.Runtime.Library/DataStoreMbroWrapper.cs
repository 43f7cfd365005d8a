using System;
using System.Collections.Generic;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Runtime.Library
{
    /// <summary>
    /// Hands a data store to an app in another AppDomain or process and raises the store's events as its own.
    /// </summary>
    public class DataStoreMbroWrapper : MBRO, IDataStore
    {
        private readonly IDataStore store;

        public DataStoreMbroWrapper(IDataStore store)
        {
            this.store = store;
            store.FileWritten += Store_FileModified;
            store.FileDeleted += Store_FileDeleted;
            store.FileMoved += Store_FileMoved;
            store.FolderCreated += Store_FolderAdded;
            store.FolderDeleted += Store_FolderDeleted;
            store.FolderMoved += Store_FolderMoved;
        }

        public event EventHandler<PathEventArgs> FileWritten;
        public event EventHandler<PathEventArgs> FileDeleted;
        public event EventHandler<PathMovedEventArgs> FileMoved;
        public event EventHandler<PathEventArgs> FolderCreated;
        public event EventHandler<PathEventArgs> FolderDeleted;
        public event EventHandler<PathMovedEventArgs> FolderMoved;

        public virtual void Store_FileModified(object sender, PathEventArgs e) => FileWritten?.Invoke(this, e);
        public virtual void Store_FileDeleted(object sender, PathEventArgs e) => FileDeleted?.Invoke(this, e);
        public virtual void Store_FileMoved(object sender, PathMovedEventArgs e) => FileMoved?.Invoke(this, e);
        public virtual void Store_FolderAdded(object sender, PathEventArgs e) => FolderCreated?.Invoke(this, e);
        public virtual void Store_FolderDeleted(object sender, PathEventArgs e) => FolderDeleted?.Invoke(this, e);
        public virtual void Store_FolderMoved(object sender, PathMovedEventArgs e) => FolderMoved?.Invoke(this, e);

        public string Kind => store.Kind;
        public IPathResolver PathResolver => store.PathResolver;

        public void Save(string filePath, string content) => store.Save(filePath, content);
        public void Save(string filePath, byte[] content) => store.Save(filePath, content);
        public string ReadAsString(string filePath) => store.ReadAsString(filePath);
        public byte[] ReadAsBytes(string filePath) => store.ReadAsBytes(filePath);
        public bool FileExists(string path) => store.FileExists(path);
        public bool FolderExists(string path) => store.FolderExists(path);
        public IEnumerable<string> GetFiles(string folderPath) => store.GetFiles(folderPath);
        public IEnumerable<string> GetFilesRecursive(string folderPath) => store.GetFilesRecursive(folderPath);
        public IEnumerable<string> GetFolders(string path) => store.GetFolders(path);
        public DateTime GetLastChangedTime(string filePath) => store.GetLastChangedTime(filePath);
        public Rid GetRid(string path) => store.GetRid(path);
        public void CreateFolder(string path) => store.CreateFolder(path);
        public void MoveFile(string path, string newPath) => store.MoveFile(path, newPath);
        public void MoveFolder(string originalPath, string newPath) => store.MoveFolder(originalPath, newPath);
        public void DeleteFile(string path) => store.DeleteFile(path);
        public void DeleteFolder(string path) => store.DeleteFolder(path);
        public IDataStore Sub(string childFolderPath) => new DataStoreMbroWrapper(store.Sub(childFolderPath));

        protected override void Dispose(bool disposing)
        {
            store.FileWritten -= Store_FileModified;
            store.FileDeleted -= Store_FileDeleted;
            store.FileMoved -= Store_FileMoved;
            store.FolderCreated -= Store_FolderAdded;
            store.FolderDeleted -= Store_FolderDeleted;
            store.FolderMoved -= Store_FolderMoved;
            base.Dispose(disposing);
        }
    }
}
