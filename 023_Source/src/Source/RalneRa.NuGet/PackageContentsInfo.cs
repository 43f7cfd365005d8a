/*
 * Describes what a package supplies: its identity, a source string, and the library and content
 * files to copy. Missing content files become an empty array, while LibFiles is stored exactly as
 * given.
 */
using System.Collections.Generic;
using System.Linq;
using RalneRa.NuGet.Pack;

namespace RalneRa.NuGet
{
    public class PackageContentsInfo
    {
        public PackageContentsInfo(PackageId packageId, string source, IEnumerable<PackageFileInfo> libFiles, IEnumerable<PackageFileInfo> contentFiles = null)
        {
            PackageId = packageId;
            Source = source;
            LibFiles = libFiles;
            ContentFiles = contentFiles ?? new PackageFileInfo[0];
        }

        public PackageId PackageId { get; }

        public IEnumerable<PackageFileInfo> LibFiles { get; }
        public IEnumerable<PackageFileInfo> ContentFiles { get; }
        public string Source { get; }

        public override string ToString()
        {
            // Count() enumerates LibFiles, so a null list throws here and a lazy sequence is
            // evaluated again each time.
            return $"{PackageId} ({LibFiles.Count()} files)";
        }
    }
}
