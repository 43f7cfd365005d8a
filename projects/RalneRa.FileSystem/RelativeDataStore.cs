using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Apps.Contract;

namespace RalneRa.FileSystem
{
    public class RelativeDataStore : IDataStore
    {
        private readonly IDataStore inner;

        public event EventHandler<PathEventArgs> FileWritten;
        public event EventHandler<PathEventArgs> FileDeleted;
        public event EventHandler<PathMovedEventArgs> FileMoved;
        public event EventHandler<PathEventArgs> FolderCreated;
        public event EventHandler<PathEventArgs> FolderDeleted;
        public event EventHandler<PathMovedEventArgs> FolderMoved;

        public RelativeDataStore(IDataStore inner, string basePath)
        {
            this.inner = inner;
            BasePath = basePath;
            inner.FileWritten += (s, e) => Forward(FileWritten, e.Path);
            inner.FileDeleted += (s, e) => Forward(FileDeleted, e.Path);
            inner.FolderCreated += (s, e) => Forward(FolderCreated, e.Path);
            inner.FolderDeleted += (s, e) => Forward(FolderDeleted, e.Path);
            inner.FileMoved += (s, e) => Forward(FileMoved, FileDeleted, FileWritten, e);
            inner.FolderMoved += (s, e) => Forward(FolderMoved, FolderDeleted, FolderCreated, e);
        }

        public string BasePath { get; private set; }

        public string Kind => inner.Kind;

        public IPathResolver PathResolver => inner.PathResolver;

        public void RebaseTo(string newBasePath)
        {
            inner.MoveFolder(BasePath, newBasePath);
            BasePath = newBasePath;
        }

        public void Save(string filePath, string content) => inner.Save(ToAbsolutePath(filePath), content);

        public void Save(string filePath, byte[] content) => inner.Save(ToAbsolutePath(filePath), content);

        public string ReadAsString(string filePath) => inner.ReadAsString(ToAbsolutePath(filePath));

        public byte[] ReadAsBytes(string filePath) => inner.ReadAsBytes(ToAbsolutePath(filePath));

        public bool FileExists(string path) => inner.FileExists(ToAbsolutePath(path));

        public bool FolderExists(string path) => inner.FolderExists(ToAbsolutePath(path));

        public IEnumerable<string> GetFiles(string folderPath) => inner.GetFiles(ToAbsolutePath(folderPath)).Select(ToRelativePath);

        public IEnumerable<string> GetFilesRecursive(string folderPath) => inner.GetFilesRecursive(ToAbsolutePath(folderPath)).Select(ToRelativePath);

        public IEnumerable<string> GetFolders(string path) => inner.GetFolders(ToAbsolutePath(path)).Select(ToRelativePath);

        public DateTime GetLastChangedTime(string filePath) => inner.GetLastChangedTime(ToAbsolutePath(filePath));

        public Rid GetRid(string path) => inner.GetRid(ToAbsolutePath(path));

        public void CreateFolder(string path) => inner.CreateFolder(ToAbsolutePath(path));

        public void MoveFile(string path, string newPath) => inner.MoveFile(ToAbsolutePath(path), ToAbsolutePath(newPath));

        public void MoveFolder(string originalPath, string newPath) => inner.MoveFolder(ToAbsolutePath(originalPath), ToAbsolutePath(newPath));

        public void DeleteFile(string path) => inner.DeleteFile(ToAbsolutePath(path));

        public void DeleteFolder(string path) => inner.DeleteFolder(ToAbsolutePath(path));

        public IDataStore Sub(string childFolderPath) => new RelativeDataStore(this, childFolderPath);

        protected string ToAbsolutePath(string path) => PathResolver.CombinePath(BasePath, path);

        protected string ToRelativePath(string path) => PathResolver.GetRelativePath(path, BasePath);

        private bool IsInside(string path) => PathResolver.IsDescendantOf(path, BasePath);

        private void Forward(EventHandler<PathEventArgs> handler, string path)
        {
            if (IsInside(path))
                handler?.Invoke(this, new PathEventArgs(ToRelativePath(path)));
        }

        private void Forward(EventHandler<PathMovedEventArgs> moved, EventHandler<PathEventArgs> removed, EventHandler<PathEventArgs> added, PathMovedEventArgs e)
        {
            if (IsInside(e.OriginalPath) && IsInside(e.NewPath))
                moved?.Invoke(this, new PathMovedEventArgs(ToRelativePath(e.OriginalPath), ToRelativePath(e.NewPath)));
            else
            {
                Forward(removed, e.OriginalPath);
                Forward(added, e.NewPath);
            }
        }
    }
}
