/*
 * Contract for a store of dependencies keyed by package name: add, remove with or without
 * artifacts, look up one, and list all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalneRa.NuGet
{
    public interface IPackageContainer
    {
        Task AddPackageAsync(Dependency dependency);
        Task RemovePackageAsync(string packageName, bool clearArtifacts);
        Dependency GetPackage(string packageName);
        IEnumerable<Dependency> GetPackagesList();
    }
}
