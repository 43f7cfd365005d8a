/*
 * Holds descriptive fields for a package that cannot change after construction. Each optional text
 * defaults to empty and both URLs default to null. The constructor builds one PackageId from the
 * name and version, and GetPackageId returns that same instance on every call.
 */
using System;

namespace RalneRa.NuGet.Pack
{
    public class PackageMetadata
    {
        private PackageId packageId;

        public PackageMetadata(string name, string version, string description = "", string summary = "", 
            string authors  = "", string tags = "",  Uri iconUrl = null, Uri projectUrl = null)
        {
            Name = name;
            Version = version;
            Tags = tags;
            IconUrl = iconUrl;
            Description = description;
            Summary = summary;
            Authors = authors;
            ProjectUrl = projectUrl;
            // Safe to build once here because Name and Version are get-only.
            this.packageId = new PackageId(Name, Version);
        }

        public PackageId GetPackageId()
        {
            return packageId;
        }

        public string Name { get; }

        public string Version { get; }

        public string Tags { get; }

        public Uri IconUrl { get; }

        public string Description { get; }

        public string Summary { get; }

        public string Authors { get; } 

        public Uri ProjectUrl { get; }
    }
}
