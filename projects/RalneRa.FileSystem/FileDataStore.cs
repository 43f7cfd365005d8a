using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalneRa.Apps.Contract;

namespace RalneRa.FileSystem
{
    public class FileDataStore : IDataStore
    {
        private readonly ISyncRunner syncRunner;

        public event EventHandler<PathEventArgs> FileWritten;
        public event EventHandler<PathEventArgs> FileDeleted;
        public event EventHandler<PathMovedEventArgs> FileMoved;
        public event EventHandler<PathEventArgs> FolderCreated;
        public event EventHandler<PathEventArgs> FolderDeleted;
        public event EventHandler<PathMovedEventArgs> FolderMoved;

        public FileDataStore(string rootPath, ISyncRunner syncRunner = null)
        {
            RootPath = Path.GetFullPath(rootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            this.syncRunner = syncRunner;
            Directory.CreateDirectory(RootPath);
        }

        private string RootPath { get; }

        public string Kind => "File";

        public IPathResolver PathResolver { get; } = new StorePathResolver();

        public void Save(string filePath, string content)
        {
            EnsureParentFolder(filePath);
            File.WriteAllText(ToFullPath(filePath), content);
            Raise(FileWritten, filePath);
        }

        public void Save(string filePath, byte[] content)
        {
            EnsureParentFolder(filePath);
            File.WriteAllBytes(ToFullPath(filePath), content);
            Raise(FileWritten, filePath);
        }

        public string ReadAsString(string filePath) => File.ReadAllText(ToFullPath(filePath));

        public byte[] ReadAsBytes(string filePath) => File.ReadAllBytes(ToFullPath(filePath));

        public bool FileExists(string path) => File.Exists(ToFullPath(path));

        public bool FolderExists(string path) => Directory.Exists(ToFullPath(path));

        public IEnumerable<string> GetFiles(string folderPath)
            => FolderExists(folderPath) ? Directory.GetFiles(ToFullPath(folderPath)).Select(ToStorePath) : Enumerable.Empty<string>();

        public IEnumerable<string> GetFilesRecursive(string folderPath)
            => FolderExists(folderPath) ? Directory.GetFiles(ToFullPath(folderPath), "*", SearchOption.AllDirectories).Select(ToStorePath) : Enumerable.Empty<string>();

        public IEnumerable<string> GetFolders(string path)
            => FolderExists(path) ? Directory.GetDirectories(ToFullPath(path)).Select(ToStorePath) : Enumerable.Empty<string>();

        public DateTime GetLastChangedTime(string filePath) => File.GetLastWriteTime(ToFullPath(filePath));

        public Rid GetRid(string path) => new Rid(Kind, RootPath, ToFullPath(path));

        public void CreateFolder(string path)
        {
            Directory.CreateDirectory(ToFullPath(path));
            Raise(FolderCreated, path);
        }

        public void MoveFile(string path, string newPath)
        {
            EnsureParentFolder(newPath);
            File.Move(ToFullPath(path), ToFullPath(newPath));
            Raise(FileMoved, path, newPath);
        }

        public void MoveFolder(string originalPath, string newPath)
        {
            EnsureParentFolder(newPath);
            Directory.Move(ToFullPath(originalPath), ToFullPath(newPath));
            Raise(FolderMoved, originalPath, newPath);
        }

        public void DeleteFile(string path)
        {
            File.Delete(ToFullPath(path));
            Raise(FileDeleted, path);
        }

        public void DeleteFolder(string path)
        {
            if (!FolderExists(path)) return;
            Directory.Delete(ToFullPath(path), true);
            Raise(FolderDeleted, path);
        }

        public IDataStore Sub(string childFolderPath) => new RelativeDataStore(this, childFolderPath);

        private string ToFullPath(string path) => Path.Combine(RootPath, path);

        private string ToStorePath(string fullPath) => fullPath.Substring(RootPath.Length + 1);

        private void EnsureParentFolder(string path)
        {
            var parent = PathResolver.GetParent(path);
            if (!FolderExists(parent))
            {
                CreateFolder(parent);
            }
        }

        private void Raise(EventHandler<PathEventArgs> handler, string path) => Raise(() => handler?.Invoke(this, new PathEventArgs(path)));

        private void Raise(EventHandler<PathMovedEventArgs> handler, string path, string newPath) => Raise(() => handler?.Invoke(this, new PathMovedEventArgs(path, newPath)));

        private void Raise(Action raise)
        {
            if (syncRunner == null)
                raise();
            else
                syncRunner.Enqueue(raise, true);
        }
    }
}
