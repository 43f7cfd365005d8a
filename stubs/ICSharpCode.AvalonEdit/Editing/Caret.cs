// Stand-in for AvalonEdit (not served here): the caret and the selection of a TextArea.
using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing
{
    public sealed class Caret
    {
        private readonly TextArea textArea;
        private int offset;

        internal Caret(TextArea textArea)
        {
            this.textArea = textArea;
        }

        public event EventHandler PositionChanged;

        public int Offset
        {
            get => offset;
            set
            {
                value = Math.Max(0, Math.Min(value, textArea.Document?.TextLength ?? 0));
                if (offset == value)
                    return;
                offset = value;
                textArea.TextView.InvalidateVisual();
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int Line => textArea.Document?.GetLineByOffset(offset).LineNumber ?? 1;
    }

    public sealed class Selection
    {
        internal static readonly Selection Empty = new Selection(0, 0);

        internal Selection(int start, int end)
        {
            Start = Math.Min(start, end);
            End = Math.Max(start, end);
        }

        internal int Start { get; }
        internal int End { get; }
        internal bool IsEmpty => Start == End;

        public IEnumerable<SelectionSegment> Segments => IsEmpty ? new SelectionSegment[0] : new[] { new SelectionSegment(Start, End) };

        public bool EnableVirtualSpace => false;
    }

    public sealed class SelectionSegment : ISegment
    {
        internal SelectionSegment(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; }
        public int EndOffset { get; }
        public int Offset => StartOffset;
        public int Length => EndOffset - StartOffset;
        public int StartVisualColumn => -1;
        public int EndVisualColumn => -1;
    }
}
