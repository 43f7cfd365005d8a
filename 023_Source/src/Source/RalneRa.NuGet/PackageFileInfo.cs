/*
 * Pairs a file's source path with the path it should take relative to a destination. The source
 * may hold %VAR% environment references, which are expanded on request while the stored value
 * stays unexpanded.
 */
using System;

namespace RalneRa.NuGet
{
    public class PackageFileInfo
    {
        public PackageFileInfo(string sourceAbsolutePath, string destinationRelativePath)
        {
            SourceAbsolutePath = sourceAbsolutePath;
            DestinationRelativePath = destinationRelativePath;
        }
        public string SourceAbsolutePath { get; }

        public string SourceAbsolutePathExpanded()
        {
            // Variables that are not defined are left in the text exactly as written.
            return Environment.ExpandEnvironmentVariables(SourceAbsolutePath);
        }
        public string DestinationRelativePath { get; }
        
        public override string ToString()
        {
            return $"{DestinationRelativePath} (from: {SourceAbsolutePath})";
        }
    }
}
