using System.IO;
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.ProjectServices
{
    /// <summary>
    /// Gives file-system paths to copies of project items, so that the items can be loaded or referenced without locking the project's files.
    /// A copy keeps the item's file name and sits in a folder named after its contents' hash.
    /// </summary>
    public class ShadowFileAccessor : IShadowFileAccessor
    {
        private static readonly string root = Path.Combine(Path.GetTempPath(), "RalneRa", "Shadow");
        private readonly IDataStore store;

        public ShadowFileAccessor(IDataStore store)
        {
            this.store = store;
        }

        public string GetItemShadowCopy(ProjectItem projectItem)
        {
            var bytes = store.ReadAsBytes(projectItem.Path);
            var path = Path.Combine(root, bytes.ComputeHash(), projectItem.NameWithExtension);
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, bytes);
            }
            return path;
        }

        public string GetItemShadowCopy(DllItem dllItem) => GetItemShadowCopy((ProjectItem)dllItem);

        public string[] GetItemsShadowCopy(params ProjectItem[] projectItem) => projectItem.Select(GetItemShadowCopy).ToArray();
    }
}
