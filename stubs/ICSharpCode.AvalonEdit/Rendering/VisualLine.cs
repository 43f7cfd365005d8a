// Stand-in for AvalonEdit (not served here): a visible line as the TextView shows it, one text line per document line,
// split into elements that line transformers colour.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public class VisualLine
    {
        internal VisualLine(DocumentLine documentLine, double visualTop, double height)
        {
            FirstDocumentLine = documentLine;
            VisualTop = visualTop;
            TextLines = new[] { new VisualTextLine(height) };
            Elements = new List<VisualLineElement> { new VisualLineElement(0, documentLine.Length) };
        }

        public DocumentLine FirstDocumentLine { get; }
        public DocumentLine LastDocumentLine => FirstDocumentLine;
        public IList<VisualTextLine> TextLines { get; }
        public int VisualLengthWithEndOfLineMarker => FirstDocumentLine.Length + 1;

        internal double VisualTop { get; }
        internal List<VisualLineElement> Elements { get; }

        public int ValidateVisualColumn(int offset, int visualColumn, bool allowVirtualSpace) =>
            Math.Max(0, Math.Min(offset - FirstDocumentLine.Offset, FirstDocumentLine.Length));

        public double GetTextLineVisualYPosition(VisualTextLine textLine, VisualYPosition yPositionMode) =>
            VisualTop + (yPositionMode == VisualYPosition.TextMiddle ? textLine.Height / 2 : 0);
    }

    public sealed class VisualTextLine
    {
        internal VisualTextLine(double height)
        {
            Height = height;
        }

        internal double Height { get; }
    }

    public enum VisualYPosition
    {
        LineTop,
        TextMiddle
    }

    public class VisualLineElement
    {
        internal VisualLineElement(int visualColumn, int visualLength)
        {
            VisualColumn = visualColumn;
            VisualLength = visualLength;
        }

        public int VisualColumn { get; private set; }
        public int VisualLength { get; private set; }
        public VisualLineElementTextRunProperties TextRunProperties { get; private set; } = new VisualLineElementTextRunProperties();

        internal VisualLineElement Split(int visualColumn)
        {
            var second = new VisualLineElement(visualColumn, VisualColumn + VisualLength - visualColumn)
            {
                TextRunProperties = new VisualLineElementTextRunProperties { ForegroundBrush = TextRunProperties.ForegroundBrush }
            };
            VisualLength = visualColumn - VisualColumn;
            return second;
        }
    }

    public class VisualLineElementTextRunProperties
    {
        internal Brush ForegroundBrush { get; set; }

        public void SetForegroundBrush(Brush foregroundBrush) => ForegroundBrush = foregroundBrush;
    }
}
