using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;

namespace RalneRa.UI.Panes.CodeEditor
{
    /// <summary>A margin that shows one marker (e.g. the code-fix bulb) beside a line, or none.</summary>
    public class MarkerMargin : AbstractMargin
    {
        private int? lineNumber;

        public MarkerMargin(Uri markerUri)
        {
            Width = 16;
            Marker = new Image { Source = new BitmapImage(markerUri), Cursor = Cursors.Hand };
            Marker.MouseDown += (s, e) =>
            {
                e.Handled = true;
                MarkerPointerDown?.Invoke(this, e);
            };
            AddLogicalChild(Marker);
            AddVisualChild(Marker);
        }

        public event EventHandler MarkerPointerDown;

        public FrameworkElement Marker { get; }

        /// <summary>The line (from 1) the marker stands beside, or null for no marker.</summary>
        public int? LineNumber
        {
            get => lineNumber;
            set
            {
                lineNumber = value;
                InvalidateArrange();
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => Marker;

        protected override void OnTextViewChanged(TextView oldTextView, TextView newTextView)
        {
            if (oldTextView != null)
                oldTextView.VisualLinesChanged -= TextView_VisualLinesChanged;
            base.OnTextViewChanged(oldTextView, newTextView);
            if (newTextView != null)
                newTextView.VisualLinesChanged += TextView_VisualLinesChanged;
            InvalidateArrange();
        }

        private void TextView_VisualLinesChanged(object sender, EventArgs e) => InvalidateArrange();

        protected override Size MeasureOverride(Size availableSize)
        {
            Marker.Measure(availableSize);
            return new Size(Width, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var line = lineNumber == null ? null : TextView?.GetVisualLine(lineNumber.Value);
            Marker.Visibility = line == null ? Visibility.Hidden : Visibility.Visible;
            if (line != null)
            {
                var top = line.GetTextLineVisualYPosition(line.TextLines[0], VisualYPosition.LineTop) - TextView.VerticalOffset;
                Marker.Arrange(new Rect(0, top, finalSize.Width, finalSize.Width));
            }
            return finalSize;
        }
    }
}
