using System.Collections.Generic;
using System.Linq;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public static class ItemsSystemExtensions
    {
        public static IEnumerable<T> GetItems<T>(this IItemsSystem itemsSystem, string folder, bool recursive) where T : ProjectItem
        {
            return itemsSystem.Items.OfType<T>().Where(i => recursive
                ? itemsSystem.PathResolver.IsDescendantOf(i.Path, folder)
                : itemsSystem.PathResolver.IsChildOf(i.Path, folder)).ToList();
        }
    }
}
