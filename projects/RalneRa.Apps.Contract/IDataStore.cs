using System;
using System.Collections.Generic;

namespace RalneRa.Apps.Contract
{
    public interface IDataStore
    {
        event EventHandler<PathEventArgs> FileWritten;
        event EventHandler<PathEventArgs> FileDeleted;
        event EventHandler<PathMovedEventArgs> FileMoved;
        event EventHandler<PathEventArgs> FolderCreated;
        event EventHandler<PathEventArgs> FolderDeleted;
        event EventHandler<PathMovedEventArgs> FolderMoved;

        string Kind { get; }
        IPathResolver PathResolver { get; }

        void Save(string filePath, string content);
        void Save(string filePath, byte[] content);
        string ReadAsString(string filePath);
        byte[] ReadAsBytes(string filePath);
        bool FileExists(string path);
        bool FolderExists(string path);
        IEnumerable<string> GetFiles(string folderPath);
        IEnumerable<string> GetFilesRecursive(string folderPath);
        IEnumerable<string> GetFolders(string path);
        DateTime GetLastChangedTime(string filePath);
        Rid GetRid(string path);
        void CreateFolder(string path);
        void MoveFile(string path, string newPath);
        void MoveFolder(string originalPath, string newPath);
        void DeleteFile(string path);
        void DeleteFolder(string path);
        IDataStore Sub(string childFolderPath);
    }
}
