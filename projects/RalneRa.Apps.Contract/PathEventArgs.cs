using System;

namespace RalneRa.Apps.Contract
{
    [Serializable]
    public class PathEventArgs : EventArgs
    {
        public PathEventArgs(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
