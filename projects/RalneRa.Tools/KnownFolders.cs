using System;
using System.IO;

namespace RalneRa.Tools
{
    public static class KnownFolders
    {
        public static string GetPath(KnownFolder knownFolder)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), knownFolder.ToString());
        }
    }
}
