using System.Collections.Generic;
using RalneRa.ProjectSystem;

namespace RalneRa.Tools
{
    /// <summary>An object-explorer node that refreshes itself from a newly loaded catalog.</summary>
    public interface IUpdateableNode
    {
        void Update(IEnumerable<CatalogItemBase> catalog);
    }
}
