using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NuGet.Protocol.Core.Types;

namespace RalneRa.NuGet.Pack
{
    public class Package
    {
        private readonly IPackageSearchMetadata metadata;

        public Package(IPackageSearchMetadata metadata, string repo)
        {
            this.metadata = metadata;
            Source = repo;
        }

        public string Id => metadata.Identity.Id;
        public string Version => metadata.Identity.Version.ToNormalizedString();
        public string Description => metadata.Description;
        public string Summary => metadata.Summary;
        public string Authors => metadata.Authors;
        public string Tags => metadata.Tags;
        public Uri IconUrl => metadata.IconUrl;
        public Uri ProjectUrl => metadata.ProjectUrl;
        public long DownloadCount => metadata.DownloadCount ?? 0;
        public string Source { get; }

        public async Task<IList<string>> GetVersions()
        {
            return (await metadata.GetVersionsAsync())
                .Select(v => v.Version)
                .OrderByDescending(v => v)
                .Select(v => v.ToNormalizedString())
                .ToList();
        }
    }
}
