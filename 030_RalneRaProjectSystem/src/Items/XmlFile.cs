/*
 * A project item for XML files whose bytes are read through a supplied loader only when Bytes is
 * first accessed. ResetCache drops the cached bytes, so the next access reads them again.
 */
using RalneRa.Apps.Contract;
using System;

namespace RalneRa.ProjectSystem
{
    public class XmlFile : ProjectItem
    {
        public const string FileExtension = "xml";

        private readonly Func<byte[]> loadBytesFunc;

        private Lazy<byte[]> bytes;

        public XmlFile(IProject project, string path, Func<byte[]> loadBytesFunc) : base(project, path)
        {
            this.loadBytesFunc = loadBytesFunc;
            // Sets up the first Lazy here so that Bytes can be read as soon as the item is
            // constructed.
            ResetCache();
        }

        public void ResetCache()
        {
            this.bytes = new Lazy<byte[]>(this.loadBytesFunc);
        }

        public byte[] Bytes => this.bytes.Value;
    }
}
