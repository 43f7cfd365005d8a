/*
 * Resolves script source paths for Roslyn against one project. Paths are combined with a base path
 * through the project's path resolver. Rooted paths are read from disk, and other paths are read
 * from the contents of a CodeFile found in the project. Equality and hashing depend only on the
 * project instance, so two resolvers for the same project compare equal.
 */
using System.IO;
using Microsoft.CodeAnalysis;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem
{
    class QSScriptSourceReferenceResolver : SourceReferenceResolver
    {
        private IProject project;

        public QSScriptSourceReferenceResolver(IProject module)
        {
            this.project = module;
        }

        public override bool Equals(object other)
        {
            var p = other as QSScriptSourceReferenceResolver;
            return p != null && p.project == this.project;
        }

        public override int GetHashCode()
        {
            // Mixing in the type keeps the hash consistent with Equals, which matches on project
            // alone.
            return HashHelper.GetCompositeHashCode(project.GetHashCode(), this.GetType());
        }

        // Normalizes a new path with respect to the current.
        // E.g. given baseFilePath C:/Users/me/Documents/script.csx and a path ../script2.csx, the new (normalized) file path would be C:/Users/me/script2.csx
        // All paths passed to resolver methods must be normalized.
        public override string NormalizePath(string path, string baseFilePath)
        {
            // If either argument is null or empty the path comes back unchanged, so
            // NormalizePath("a.csi", "") returns "a.csi".
            if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(baseFilePath))
            {
                return project.PathResolver.CombinePath(baseFilePath, path);
            }

            return path;
        }

        public override System.IO.Stream OpenRead(string resolvedPath)
        {
            if (Path.IsPathRooted(resolvedPath))
                return File.Open(resolvedPath, FileMode.Open, FileAccess.Read);

            // A missing project item becomes a FileNotFoundException carrying the path.
            return project
                .TryGetItem<CodeFile>(resolvedPath)
                .Map(it => GenerateStreamFromString(it.Contents))
                .Reduce(()=> throw new FileNotFoundException($"Script not found at path '{resolvedPath}'.", resolvedPath));
        }

        public static Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            // The writer is flushed but not disposed, because disposing it would close the
            // returned stream. The position is rewound so readers start at the first byte.
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        public override string ResolveReference(string path, string baseFilePath)
        {
            // Passing an empty base means the path is returned as given, and baseFilePath is
            // ignored.
            return NormalizePath(path, "");
        }
    }
}
