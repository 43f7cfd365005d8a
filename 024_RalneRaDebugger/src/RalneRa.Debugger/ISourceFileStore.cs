/*
 * Looks up a source file by path; the Option return allows for no match.
 */
using RalneRa.Tools;

namespace RalneRa.Debugger
{
    public interface ISourceFileStore
    {
        Option<SourceFile> TryGetSourceFile(string path);
    }
}
