using System;

namespace RalneRa.Apps.Contract
{
    [Serializable]
    public class PathMovedEventArgs : EventArgs
    {
        public PathMovedEventArgs(string originalPath, string newPath)
        {
            OriginalPath = originalPath;
            NewPath = newPath;
        }

        public string OriginalPath { get; }
        public string NewPath { get; }
    }
}
