// Stand-in for AvalonEdit (not served here): draws the visible lines of the document in one monospaced font, without
// wrapping or folding, scrolled by the mouse wheel; runs the line transformers on each visible line and the background
// renderers on their layers, and draws the selection and the caret.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public class TextView : FrameworkElement
    {
        private const int TabSize = 4;
        private static readonly Brush SelectionBrush = new SolidColorBrush(Color.FromArgb(80, 51, 153, 255));
        private readonly TextArea textArea;
        private TextDocument document;
        private List<VisualLine> visualLines;
        private double verticalOffset;

        internal TextView(TextArea textArea)
        {
            this.textArea = textArea;
            ClipToBounds = true;
            Cursor = Cursors.IBeam;
            var transformers = new ObservableCollection<IVisualLineTransformer>();
            transformers.CollectionChanged += (s, e) => Redraw();
            LineTransformers = transformers;
            var renderers = new ObservableCollection<IBackgroundRenderer>();
            renderers.CollectionChanged += (s, e) => InvalidateVisual();
            BackgroundRenderers = renderers;
        }

        public event EventHandler VisualLinesChanged;

        public IList<IVisualLineTransformer> LineTransformers { get; }
        public IList<IBackgroundRenderer> BackgroundRenderers { get; }

        public TextDocument Document
        {
            get => document;
            internal set
            {
                document = value;
                SetVerticalOffset(0);
                Redraw();
            }
        }

        public double VerticalOffset => verticalOffset;
        public double HorizontalOffset => 0;

        public Vector ScrollOffset => new Vector(0, verticalOffset);

        internal IEnumerable<VisualLine> VisualLines
        {
            get
            {
                EnsureVisualLines();
                return visualLines;
            }
        }

        internal double LineHeight => Math.Ceiling(TextElement.GetFontSize(this) * TextElement.GetFontFamily(this).LineSpacing);

        internal int VisibleLineCount => (int)(ActualHeight / LineHeight);

        private double CharWidth => Format("x", Brushes.Black).WidthIncludingTrailingWhitespace;

        public void EnsureVisualLines()
        {
            if (visualLines != null)
                return;
            visualLines = new List<VisualLine>();
            if (document != null)
            {
                double lineHeight = LineHeight;
                int last = Math.Min(document.LineCount, (int)((verticalOffset + ActualHeight) / lineHeight) + 1);
                for (int number = Math.Max(1, (int)(verticalOffset / lineHeight) + 1); number <= last; number++)
                {
                    var line = new VisualLine(document.GetLineByNumber(number), (number - 1) * lineHeight, lineHeight);
                    var context = new TextRunConstructionContext(document, line);
                    foreach (var transformer in LineTransformers)
                        transformer.Transform(context, line.Elements);
                    visualLines.Add(line);
                }
            }
            VisualLinesChanged?.Invoke(this, EventArgs.Empty);
        }

        public VisualLine GetVisualLine(int lineNumber)
        {
            foreach (var line in VisualLines)
                if (line.FirstDocumentLine.LineNumber == lineNumber)
                    return line;
            return null;
        }

        public TextViewPosition? GetPosition(Point visualPosition)
        {
            int number = (int)(visualPosition.Y / LineHeight) + 1;
            if (document == null || visualPosition.Y < 0 || number > document.LineCount)
                return null;
            var line = document.GetLineByNumber(number);
            return new TextViewPosition(number, ColumnAt(document.GetText(line), visualPosition.X) + 1);
        }

        public void InvalidateLayer(KnownLayer knownLayer) => InvalidateVisual();

        public void Redraw()
        {
            visualLines = null;
            InvalidateVisual();
        }

        internal int GetOffset(Point pointInView)
        {
            var lastLine = document.GetLineByNumber(document.LineCount);
            var position = GetPosition(new Point(pointInView.X, Math.Max(0, pointInView.Y + verticalOffset)));
            return position == null ? lastLine.EndOffset : document.GetOffset(position.Value.Line, position.Value.Column);
        }

        internal double GetX(DocumentLine line, int column) => VisualColumn(document.GetText(line), column) * CharWidth;

        internal void MakeVisible(int lineNumber)
        {
            double top = (lineNumber - 1) * LineHeight;
            if (top < verticalOffset)
                SetVerticalOffset(top);
            else if (top + LineHeight > verticalOffset + ActualHeight)
                SetVerticalOffset(top + LineHeight - ActualHeight);
        }

        internal void CenterOn(int lineNumber) => SetVerticalOffset((lineNumber - 1) * LineHeight - (ActualHeight - LineHeight) / 2);

        private void SetVerticalOffset(double offset)
        {
            int lineCount = document?.LineCount ?? 1;
            double maximum = textArea.Options.AllowScrollBelowDocument ? (lineCount - 1) * LineHeight : lineCount * LineHeight - ActualHeight;
            offset = Math.Max(0, Math.Min(offset, maximum));
            if (offset == verticalOffset)
                return;
            verticalOffset = offset;
            Redraw();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            SetVerticalOffset(verticalOffset - e.Delta / 40.0 * LineHeight);
            e.Handled = true;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Redraw();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
            if (document == null)
                return;
            EnsureVisualLines();
            DrawLayer(drawingContext, KnownLayer.Background);
            double radius = textArea.SelectionCornerRadius;
            foreach (var segment in textArea.Selection.Segments)
                foreach (var rect in BackgroundGeometryBuilder.GetRectsForSegment(this, segment))
                    drawingContext.DrawRoundedRectangle(SelectionBrush, null, rect, radius, radius);
            DrawLayer(drawingContext, KnownLayer.Selection);
            foreach (var line in visualLines)
            {
                string text = document.GetText(line.FirstDocumentLine);
                foreach (var element in line.Elements)
                    DrawElement(drawingContext, text, element, line.VisualTop - verticalOffset);
            }
            DrawLayer(drawingContext, KnownLayer.Text);
            if (textArea.IsKeyboardFocused)
            {
                var caretLine = document.GetLineByOffset(textArea.Caret.Offset);
                var x = GetX(caretLine, textArea.Caret.Offset - caretLine.Offset);
                drawingContext.DrawRectangle(Brushes.Black, null, new Rect(x, (caretLine.LineNumber - 1) * LineHeight - verticalOffset, 1, LineHeight));
            }
            DrawLayer(drawingContext, KnownLayer.Caret);
        }

        private void DrawLayer(DrawingContext drawingContext, KnownLayer layer)
        {
            foreach (var renderer in BackgroundRenderers)
                if (renderer.Layer == layer)
                    renderer.Draw(this, drawingContext);
        }

        private void DrawElement(DrawingContext drawingContext, string lineText, VisualLineElement element, double top)
        {
            var brush = element.TextRunProperties.ForegroundBrush ?? Brushes.Black;
            int column = element.VisualColumn, end = element.VisualColumn + element.VisualLength;
            while (column < end)
            {
                int tab = lineText.IndexOf('\t', column, end - column);
                int chunkEnd = tab < 0 ? end : tab;
                if (chunkEnd > column)
                    drawingContext.DrawText(Format(lineText.Substring(column, chunkEnd - column), brush), new Point(VisualColumn(lineText, column) * CharWidth, top));
                column = chunkEnd + (tab < 0 ? 0 : 1);
            }
        }

        private FormattedText Format(string text, Brush brush) =>
            new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(TextElement.GetFontFamily(this), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                TextElement.GetFontSize(this), brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);

        private static int VisualColumn(string lineText, int column)
        {
            int visual = 0;
            for (int i = 0; i < column && i < lineText.Length; i++)
                visual = lineText[i] == '\t' ? (visual / TabSize + 1) * TabSize : visual + 1;
            return visual;
        }

        private int ColumnAt(string lineText, double x)
        {
            double charWidth = CharWidth;
            for (int column = 0; column < lineText.Length; column++)
                if (x < (VisualColumn(lineText, column) + VisualColumn(lineText, column + 1)) / 2.0 * charWidth)
                    return column;
            return lineText.Length;
        }
    }

    public struct TextViewPosition
    {
        public TextViewPosition(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }
}
