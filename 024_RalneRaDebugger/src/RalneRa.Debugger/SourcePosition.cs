/*
 * An immutable span in a source file, given by a start position and a length.
 */
namespace RalneRa.Debugger
{
    public class SourcePosition
    {
        public SourcePosition(SourceFile file, int startPosition, int length)
        {
            File = file;
            StartPosition = startPosition;
            Length = length;
        }

        public SourceFile File { get; }
        public int StartPosition { get; }
        public int Length { get; }
    }
}
