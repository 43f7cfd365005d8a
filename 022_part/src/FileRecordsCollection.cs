/*
 * Indexes FileRecord entries by relative path so that a file's stored hash can be read, or checked
 * against raw bytes or against a given hash string.
 */
using RalneRa.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Runtime.Client
{
    [Serializable]
    public class FileRecordsCollection
    {
        Dictionary<string, FileRecord> map = new();
        public IEnumerable<FileRecord> DllFiles { get; }
        public FileRecordsCollection(IEnumerable<FileRecord> dllFiles)
        {
            DllFiles = dllFiles.ToList();
            // Two records with the same File make ToDictionary throw; the lookups below throw
            // KeyNotFoundException for an unknown path.
            map = dllFiles.ToDictionary(f => f.File, f => f);
        }
        public string GetDllFileHash(string file)
        {
            return map[file].Hash;
        }
        public bool VerifyFileHash(string file, byte[] bytes)
        {
            return map[file].Hash == bytes.ComputeHash();
        }
        public bool VerifyFileHash(string file, string expectedHash)
        {
            return map[file].Hash == expectedHash;
        }
    }
}
