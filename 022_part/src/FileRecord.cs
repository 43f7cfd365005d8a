namespace RalneRa.Runtime.Client
{
    using System;

    [Serializable]
    public class FileRecord
    {
        public FileRecord(string file, string hash)
        {
            File = file;
            Hash = hash;
        }

        /// <summary>
        /// Relative path to the asset.
        /// </summary>
        public string File { get; set; }
        /// <summary>
        /// Hash of the file.
        /// </summary>
        public string Hash { get; set; }
    }
}
