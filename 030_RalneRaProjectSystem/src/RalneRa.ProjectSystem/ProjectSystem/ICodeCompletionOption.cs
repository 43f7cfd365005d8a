/*
 * Describes one completion entry: its display and description text, the text changes it applies,
 * its start position and its caret offset.
 */
using System.Collections.Generic;

namespace RalneRa.ProjectSystem
{
    public interface ICompletionOption
    {
        int CaretOffset { get; }

        string Description { get; }

        string DisplayText { get; }

        IEnumerable<SourceTextChangeInfo> Changes { get; }

        int StartPosition { get; }

        string ReferencedText { get; }

        SymbolType Type { get; }
    }
}
