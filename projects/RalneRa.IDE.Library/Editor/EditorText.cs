using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Document;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>The text work of the editor's behaviours, apart from the editor control.</summary>
    public static class EditorText
    {
        /// <summary>Moves the lines first..last (counted from 1) one line up or down; false at the document's edge.</summary>
        public static bool MoveLines(TextDocument document, int firstLine, int lastLine, bool up)
        {
            if (up ? firstLine <= 1 : lastLine >= document.LineCount)
                return false;
            var first = document.GetLineByNumber(firstLine);
            var last = document.GetLineByNumber(lastLine);
            var block = document.GetText(first.Offset, last.EndOffset - first.Offset);
            if (up)
            {
                var above = document.GetLineByNumber(firstLine - 1);
                var delimiter = document.GetText(above.EndOffset, above.DelimiterLength);
                document.Replace(above.Offset, last.EndOffset - above.Offset, block + delimiter + document.GetText(above));
            }
            else
            {
                var below = document.GetLineByNumber(lastLine + 1);
                var delimiter = document.GetText(last.EndOffset, last.DelimiterLength);
                document.Replace(first.Offset, below.EndOffset - first.Offset, document.GetText(below) + delimiter + block);
            }
            return true;
        }

        /// <summary>The segment to jump to from the caret: the next one of the block (e.g. BEGIN → END, ( → )) that the caret is on.</summary>
        public static Segment? FindMatchingSegment(IEnumerable<SegmentGroup> groups, int caretOffset)
        {
            foreach (var segments in groups.Select(g => g.Segments.ToList()))
            {
                var index = segments.FindIndex(s => caretOffset >= s.Position && caretOffset <= s.Position + s.Length);
                if (index >= 0 && segments.Count > 1)
                    return segments[(index + 1) % segments.Count];
            }
            return null;
        }
    }
}
