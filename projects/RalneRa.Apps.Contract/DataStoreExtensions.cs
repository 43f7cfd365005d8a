using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalneRa.Apps.Contract
{
    public static class DataStoreExtensions
    {
        public static IEnumerable<string> FindFiles(this IDataStore store, string pattern, string folderPath)
        {
            var regex = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            return store.GetFilesRecursive(folderPath).Where(f => regex.IsMatch(store.PathResolver.GetName(f)));
        }
    }
}
