/*
 * Draws a narrow gutter left of the editor text with one breakpoint icon per location in a file's
 * breakpoint collection, plus a single arrow for the debugger position. The collection's added and
 * removed events keep a location-to-icon dictionary in step with it. Clicks toggle a breakpoint at
 * the clicked line through that same collection. Each arrange pass places every icon beside its
 * line, or hides it when that line has no visual line. Icons become logical and visual children
 * when created, and the visual child list is the dictionary's icons followed by the arrow.
 */
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{

    /// <summary>
    /// Icon of breakpoint margin.
    /// </summary>
    public class BreakpointMargin : AbstractMargin
    {
        /// <summary>
        /// One icon per breakpoint location; keys must be unique, as both ToDictionary and Add
        /// throw on a duplicate.
        /// </summary>
        readonly Dictionary<BreakpointLocation, FrameworkElement> breakpointsDict;

        FrameworkElement posMarker;

        int? line = null;
        readonly IFileBreakpointsCollection breakpointsCollection;

        /// <summary>
        /// The zero-based line number of debugger position.
        /// </summary>
        public int? Line
        {
            get { return line; }
            set
            {
                // Rearranges only on an actual change; setting null hides the arrow on the next
                // arrange.
                if (line != value)
                {
                    line = value;
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// For managing breakpoint icons in text editor.
        /// </summary>
        public BreakpointMargin(IFileBreakpointsCollection breakpointsCollection)
        {
            this.Width = 14;
            this.Margin = new Thickness(0, 0, 0, 0);
            posMarker = CreatePositionMarker();

            // Icons for breakpoints that already exist are made up front; later ones arrive
            // through the events subscribed below.
            this.breakpointsDict = breakpointsCollection.Breakpoints.ToDictionary(b => b, b => CreateMarker());
            breakpointsCollection.BreakpointAdded += BreakpointsStore_BreakpointAdded;
            breakpointsCollection.BreakpointRemoved += BreakpointsStore_BreakpointRemoved;

            this.MouseDown += BreakpointMargin_MouseDown;
            this.ToolTip = $"Click to add breakpoint";

            this.breakpointsCollection = breakpointsCollection;
        }

        private void BreakpointsStore_BreakpointAdded(object sender, BreakpointLocationEventArgs e)
        {
            breakpointsDict.Add(e.Location, CreateMarker());
            InvalidateArrange();
        }

        private void BreakpointsStore_BreakpointRemoved(object sender, BreakpointLocationEventArgs e)
        {
            // The indexer throws if the location was never added; the icon is then detached as
            // both visual and logical child, undoing what CreateMarker did.
            var marker = breakpointsDict[e.Location];
            RemoveVisualChild(marker);
            RemoveLogicalChild(marker);
            breakpointsDict.Remove(e.Location);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // Reports a hit for any queried point, so MouseDown fires over empty gutter space and
            // not only over icons.
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }

        private void BreakpointMargin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var p = Mouse.GetPosition(TextView);
            // Mouse.GetPosition gives a point relative to the viewport, while TextView.GetPosition
            // expects document-visual coordinates, so the scroll offset is added: a click at y 40
            // with the view scrolled by 300 looks up y 340.
            p = new Point(p.X, p.Y + TextView.VerticalOffset);
            // The breakpoint is toggled only when a text position is found under the point, using
            // that position's line.
            TextView.GetPosition(p).AsOption()
                .Do(pos => breakpointsCollection.ToggleBreakpointAt(pos.Line));
        }

        private FrameworkElement CreateMarker()
        {
            var marker = new Image
            {
                Source = new BitmapImage(ResourcesHelperIDE.BreakpointUri),
                ToolTip = $"Click to remove breakpoint",
                Margin = new Thickness(1, 1, 1, 1),
            };
            AddLogicalChild(marker);
            AddVisualChild(marker);
            return marker;
        }

        private FrameworkElement CreatePositionMarker()
        {
            var posMarker = new Image
            {
                Source = new BitmapImage(ResourcesHelperIDE.YellowArrow),
                ToolTip = "Debugger position",
                Margin = new Thickness(1, 1, 1, 1),
            };
            AddLogicalChild(posMarker);
            AddVisualChild(posMarker);
            return posMarker;
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                return breakpointsDict.Values.GetEnumerator();
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // The dictionary's icons plus the one position arrow; GetVisualChild keeps this
                // order, so with two breakpoints index 2 is the arrow.
                return breakpointsDict.Count + 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return breakpointsDict.Values.Append(posMarker).ElementAt(index);
        }

        protected override void OnTextViewChanged(TextView oldTextView, TextView newTextView)
        {
            if (oldTextView != null)
            {
                // Detaches from the old view before attaching to the new one, so line changes in a
                // view no longer shown do not rearrange this margin.
                oldTextView.VisualLinesChanged -= TextViewVisualLinesChanged;
            }
            base.OnTextViewChanged(oldTextView, newTextView);
            if (newTextView != null)
            {
                newTextView.VisualLinesChanged += TextViewVisualLinesChanged;
            }
            InvalidateArrange();
        }

        private void TextViewVisualLinesChanged(object sender, EventArgs e)
        {
            InvalidateArrange();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (var m in breakpointsDict.Values)
            {
                m.Measure(availableSize);
            }
            posMarker.Measure(availableSize);
            return default(Size);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var textView = TextView;
            foreach (var (marker, lineNo) in breakpointsDict.Select(kvp => (kvp.Value, (int?)kvp.Key.Line)).Append((posMarker, line)))
            {
                VisualLine line;
                // GetVisualLine yields null for lines with no built visual line, such as lines
                // scrolled out of view, and those icons are hidden rather than removed.
                if (lineNo != null && (line = textView?.GetVisualLine(lineNo.Value)) != null)
                {
                    marker.Visibility = Visibility.Visible;
                    var ypos = line.GetTextLineVisualYPosition(line.TextLines[0], VisualYPosition.TextMiddle);
                    // The icon is a square as wide as the margin, its top at the middle of the
                    // line's first text line shifted into viewport space: a midpoint at 520 with
                    // offset 500 puts it at y 20.
                    marker.Arrange(new Rect(new Point(0, ypos - textView.VerticalOffset), new Size(finalSize.Width, finalSize.Width)));
                }
                else
                    marker.Visibility = Visibility.Hidden;
            }

            return base.ArrangeOverride(finalSize);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // A light grey fill over the whole margin gives the gutter a background distinct from
            // the icons.
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromRgb(250, 250, 250)), null, new Rect(RenderSize));
        }
    }
}
