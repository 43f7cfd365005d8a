/*
 * Pairs a path with text loaded lazily: the getter runs on the first Text read, and later reads
 * reuse its result.
 */
using System;

namespace RalneRa.Debugger
{
    public class SourceFile
    {
        public SourceFile(string path, Func<string> textGetter)
        {
            Path = path;
            lazyText = new Lazy<string>(textGetter);
        }

        public string Path { get; }

        private Lazy<string> lazyText;
        public string Text => lazyText.Value;
    }
}
