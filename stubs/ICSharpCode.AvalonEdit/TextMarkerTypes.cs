// Stand-in for SharpDevelop's text-marker service types (ICSharpCode.SharpDevelop.Editor, not part of AvalonEdit and not
// served): the kinds of marker a highlight draws, as the IDE's HighlightService reads them.
using System;

namespace ICSharpCode.SharpDevelop.Editor
{
    [Flags]
    public enum TextMarkerTypes
    {
        None = 0,
        Highlight = 1,
        SquigglyUnderline = 2,
        LineInScrollBar = 4
    }
}
