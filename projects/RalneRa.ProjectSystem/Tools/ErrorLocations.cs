using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// A source file and line (0-based, as the project's lines) named by a frame of a stack trace.
    /// </summary>
    public class ExceptionLocation
    {
        public ExceptionLocation(string path, int line)
        {
            Path = path;
            Line = line;
        }

        public string Path { get; }

        public int Line { get; }

        /// <summary>
        /// The frames that name a file, in .NET's form (" in file:line 12") or Mono's (" in file:12").
        /// </summary>
        public static IEnumerable<ExceptionLocation> ParseFromStackTrace(string stackTrace)
            => Regex.Matches(stackTrace ?? "", @" in (?<path>[^\r\n]+?):(line )?(?<line>\d+)\s*$", RegexOptions.Multiline).OfType<Match>()
                .Select(m => new ExceptionLocation(m.Groups["path"].Value, int.Parse(m.Groups["line"].Value) - 1));
    }

    public static class ErrorLocationExtensions
    {
        public static Exception InnermostException(this Exception exception)
        {
            while (exception.InnerException != null)
                exception = exception.InnerException;
            return exception;
        }

        /// <summary>
        /// The source lines (0-based) of the exception's stack trace.
        /// </summary>
        public static IEnumerable<ExceptionLocation> GetErrorLines(this Exception exception)
            => ExceptionLocation.ParseFromStackTrace(exception.StackTrace);

        /// <summary>
        /// The (1-based) line and column of an offset in the text.
        /// </summary>
        public static (int, int) GetLocation(this string text, int offset)
        {
            var before = text.Substring(0, Math.Min(Math.Max(offset, 0), text.Length));
            return (before.Count(c => c == '\n') + 1, before.Length - before.LastIndexOf('\n'));
        }
    }
}
