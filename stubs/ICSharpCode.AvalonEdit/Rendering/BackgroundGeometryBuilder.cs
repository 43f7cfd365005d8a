// Stand-in for AvalonEdit (not served here): renderers drawn behind or over the text, and the rectangles a segment
// covers on the visible lines (relative to the TextView's top left).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public interface IBackgroundRenderer
    {
        KnownLayer Layer { get; }

        void Draw(TextView textView, DrawingContext drawingContext);
    }

    public enum KnownLayer
    {
        Background,
        Selection,
        Text,
        Caret
    }

    public static class BackgroundGeometryBuilder
    {
        public static IEnumerable<Rect> GetRectsForSegment(TextView textView, ISegment segment, bool extendToFullWidthAtLineEnd = false)
        {
            foreach (var visualLine in textView.VisualLines)
            {
                var line = visualLine.FirstDocumentLine;
                if (segment.Offset > line.EndOffset || segment.EndOffset < line.Offset || (segment.EndOffset == line.Offset && segment.Offset < line.Offset))
                    continue;
                double left = textView.GetX(line, Math.Max(segment.Offset, line.Offset) - line.Offset);
                double right = extendToFullWidthAtLineEnd && segment.EndOffset > line.EndOffset
                    ? Math.Max(left, textView.ActualWidth)
                    : textView.GetX(line, Math.Min(segment.EndOffset, line.EndOffset) - line.Offset);
                yield return new Rect(left, visualLine.VisualTop - textView.VerticalOffset, right - left, visualLine.TextLines[0].Height);
            }
        }
    }
}
