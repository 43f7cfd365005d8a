using System;
using System.Collections.Generic;
using System.IO;
using RalneRa.Apps.Contract;

namespace RalneRa.FileSystem
{
    [Serializable]
    public class StorePathResolver : IPathResolver
    {
        private static readonly char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        public string CombinePath(string path1, string path2) => Path.Combine(path1, path2);

        public string ConstructPath(string folderPath, string name, string extension) => Path.Combine(folderPath, name + "." + extension);

        public string GetName(string path) => Path.GetFileName(path.TrimEnd(separators));

        public string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);

        public string GetParent(string path) => string.IsNullOrEmpty(path) ? "" : Path.GetDirectoryName(path.TrimEnd(separators)) ?? "";

        public string GetRelativePath(string path, string basePath) => basePath == "" ? path : path.Substring(basePath.Length).TrimStart(separators);

        public IEnumerable<string> GetPathSegments(string path) => path.Split(separators, StringSplitOptions.RemoveEmptyEntries);

        public bool HasExtension(string path, string extension) => string.Equals(Path.GetExtension(path).TrimStart('.'), extension, StringComparison.OrdinalIgnoreCase);

        public bool IsChildOf(string path, string folderPath) => string.Equals(GetParent(path), folderPath, StringComparison.OrdinalIgnoreCase);

        public bool IsDescendantOf(string path, string folderPath)
            => folderPath == "" ? path != "" : path.StartsWith(folderPath.TrimEnd(separators) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);

        public string ChangeName(string path, string newName) => Path.Combine(GetParent(path), newName + Path.GetExtension(path));

        public string ChangeFolderName(string path, string newName) => Path.Combine(GetParent(path), newName);
    }
}
