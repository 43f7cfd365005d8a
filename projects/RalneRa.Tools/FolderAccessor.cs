using System;
using System.IO;

namespace RalneRa.Tools
{
    public class FolderAccessor
    {
        private static readonly string TempBase = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "RalneRa2");
        private static string tempRoot = TempBase;

        public static string AppdataRoot { get; set; } = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2");

        private FolderAccessor(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        public string Path { get; }

        public static FolderAccessor Appdata() => new FolderAccessor(AppdataRoot);

        public static void InitTemp(string name)
        {
            tempRoot = System.IO.Path.Combine(TempBase, name);
        }

        public static FolderAccessor NewTemp() => new FolderAccessor(System.IO.Path.Combine(tempRoot, Guid.NewGuid().ToString("N")));

        public FolderAccessor Sub(string name) => new FolderAccessor(ChildPath(name));

        public string ChildPath(string name) => System.IO.Path.Combine(Path, name);
    }
}
