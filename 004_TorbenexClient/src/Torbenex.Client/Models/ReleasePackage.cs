/*
 * Defines the shapes that release JSON is deserialized into by Newtonsoft.Json, which matches
 * properties by name without regard to case. A ReleasePackage describes one version of a product,
 * and its Files list holds one PackageFileModel for each downloadable file.
 */
namespace Torbenex
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///    Represents a release package
    /// </summary>
    public class ReleasePackage
    {
        public Guid Id { get; set; }

        public Guid ProductId { get; set; }

        public DateTimeOffset CreatedOn { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Draft packages are returned only when drafts are requested.
        /// </summary>
        public bool Draft { get; set; }

        public string WhatsNew { get; set; }

        public string ReleaseNotesUrl { get; set; }

        public string ReleaseNotesMdUrl { get; set; }

        /// <summary>
        /// Stays null if the JSON has no files property.
        /// </summary>
        public IEnumerable<PackageFileModel> Files { get; set; }
    }

    public class PackageFileModel
    {
        public Guid Id { get; set; }

        public string FileName { get; set; }

        public string Hash { get; set; }

        public long Size { get; set; }

        public string DownloadUrl { get; set; }
    }
}
