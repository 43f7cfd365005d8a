using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.SharpDevelop.Editor;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor.Services
{
    /// <summary>Draws the segments given for each highlight type in the editor: a background, a squiggly underline, a text colour.</summary>
    public class HighlightService : ColorizingTransformer, IBackgroundRenderer
    {
        private readonly TextEditor editor;
        private readonly Dictionary<HighlightType, Segment[]> highlights = new Dictionary<HighlightType, Segment[]>();

        public HighlightService(TextEditor editor)
        {
            this.editor = editor;
            editor.TextArea.TextView.BackgroundRenderers.Add(this);
            editor.TextArea.TextView.LineTransformers.Add(this);
        }

        public KnownLayer Layer => KnownLayer.Selection;

        public void Highlight(IEnumerable<Segment> segments, HighlightType type)
        {
            highlights[type] = segments?.ToArray() ?? new Segment[0];
            editor.TextArea.TextView.Redraw();
        }

        private IEnumerable<(HighlightType type, TextSegment segment)> Visible(TextDocument document) =>
            highlights.SelectMany(h => h.Value.Where(s => s.Position >= 0 && s.Position + s.Length <= document.TextLength)
                .Select(s => (h.Key, new TextSegment { StartOffset = s.Position, Length = s.Length })));

        public void Draw(TextView textView, DrawingContext drawingContext)
        {
            foreach (var (type, segment) in Visible(textView.Document))
            {
                var brush = new SolidColorBrush(type.Color);
                foreach (var rect in BackgroundGeometryBuilder.GetRectsForSegment(textView, segment))
                {
                    if (type.MarkerTypes.HasFlag(TextMarkerTypes.SquigglyUnderline))
                    {
                        var wave = new StreamGeometry();
                        using (var context = wave.Open())
                        {
                            context.BeginFigure(rect.BottomLeft, false, false);
                            for (int i = 1; rect.Left + i * 2 <= rect.Right; i++)
                                context.LineTo(new Point(rect.Left + i * 2, rect.Bottom - (i % 2) * 2), true, false);
                        }
                        drawingContext.DrawGeometry(null, new Pen(brush, 1), wave);
                    }
                    else if (type.Color.A > 0)
                        drawingContext.DrawRectangle(brush, null, rect);
                }
            }
        }

        protected override void Colorize(ITextRunConstructionContext context)
        {
            var line = context.VisualLine.FirstDocumentLine;
            foreach (var (type, segment) in Visible(context.Document).Where(h => h.type.ForegroundColor != null))
            {
                if (segment.EndOffset <= line.Offset || segment.StartOffset >= line.EndOffset)
                    continue;
                var brush = new SolidColorBrush(type.ForegroundColor.Value);
                ChangeVisualElements(context.VisualLine.ValidateVisualColumn(segment.StartOffset, -1, false),
                    context.VisualLine.ValidateVisualColumn(segment.EndOffset, -1, false),
                    element => element.TextRunProperties.SetForegroundBrush(brush));
            }
        }
    }
}
