using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalneRa.Tools
{
    /// <summary>A source position named in a stack trace ("at ... in Folder\File.cs:line 12"); lines count from zero, as the project's do.</summary>
    public class ExceptionLocation
    {
        public ExceptionLocation(string path, int line)
        {
            Path = path;
            Line = line;
        }

        public string Path { get; }
        public int Line { get; }

        public static IEnumerable<ExceptionLocation> ParseFromStackTrace(string stackTrace)
        {
            return Regex.Matches(stackTrace ?? "", @"\bat .+ in (?<path>.+):line (?<line>\d+)").Cast<Match>()
                .Select(m => new ExceptionLocation(m.Groups["path"].Value.Trim(), int.Parse(m.Groups["line"].Value) - 1));
        }
    }
}
