using System.Collections.Generic;
using RalneRa.NuGet.Pack;

namespace RalneRa.NuGet
{
    public class Dependency
    {
        public Dependency(PackageMetadata metadata, IEnumerable<PackageContentsInfo> components)
        {
            Metadata = metadata;
            Components = components;
        }

        public PackageMetadata Metadata { get; }

        public IEnumerable<PackageContentsInfo> Components { get; }
    }
}
