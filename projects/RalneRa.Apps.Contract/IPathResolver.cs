using System.Collections.Generic;

namespace RalneRa.Apps.Contract
{
    public interface IPathResolver
    {
        string CombinePath(string path1, string path2);
        string ConstructPath(string folderPath, string name, string extension);
        string GetName(string path);
        string GetFileNameWithoutExtension(string path);
        string GetParent(string path);
        string GetRelativePath(string path, string basePath);
        IEnumerable<string> GetPathSegments(string path);
        bool HasExtension(string path, string extension);
        bool IsChildOf(string path, string folderPath);
        bool IsDescendantOf(string path, string folderPath);
        string ChangeName(string path, string newName);
        string ChangeFolderName(string path, string newName);
    }
}
