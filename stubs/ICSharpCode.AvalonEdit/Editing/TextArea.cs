// Stand-in for AvalonEdit (not served here): the editing surface. Left margins beside a TextView; typing, deleting,
// Enter (with the indentation strategy), caret moves, selection by Shift and mouse, and the clipboard.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Indentation;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea : Control
    {
        private readonly DockPanel panel = new DockPanel();
        private readonly StackPanel marginsPanel = new StackPanel { Orientation = Orientation.Horizontal };
        private TextDocument document;
        private bool selectingWithMouse;

        public TextArea()
        {
            TextView = new TextView(this);
            Caret = new Caret(this);
            LeftMargins.CollectionChanged += LeftMargins_CollectionChanged;
            DockPanel.SetDock(marginsPanel, Dock.Left);
            panel.Children.Add(marginsPanel);
            panel.Children.Add(TextView);
            AddLogicalChild(panel);
            AddVisualChild(panel);
            Focusable = true;
            FocusVisualStyle = null;
            TextView.MouseLeftButtonDown += TextView_MouseLeftButtonDown;
            TextView.MouseMove += TextView_MouseMove;
            TextView.MouseLeftButtonUp += TextView_MouseLeftButtonUp;
        }

        public event EventHandler SelectionChanged;
        public event TextCompositionEventHandler TextEntering;

        public TextView TextView { get; }
        public Caret Caret { get; }
        public Selection Selection { get; private set; } = Selection.Empty;
        public ObservableCollection<UIElement> LeftMargins { get; } = new ObservableCollection<UIElement>();
        public IIndentationStrategy IndentationStrategy { get; set; } = new DefaultIndentationStrategy();
        public double SelectionCornerRadius { get; set; } = 3;
        public Brush SelectionForeground { get; set; }

        internal TextEditorOptions Options { get; } = new TextEditorOptions();
        internal CompletionWindowBase OpenCompletionWindow { get; set; }

        public TextDocument Document
        {
            get => document;
            set
            {
                if (document == value)
                    return;
                if (document != null)
                    document.Changed -= Document_Changed;
                document = value;
                if (document != null)
                    document.Changed += Document_Changed;
                SetSelection(0, 0);
                Caret.Offset = 0;
                TextView.Document = value;
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => panel;

        protected override IEnumerator LogicalChildren => new object[] { panel }.GetEnumerator();

        internal void SetSelection(int start, int end)
        {
            var selection = new Selection(start, end);
            if (selection.Start == Selection.Start && selection.End == Selection.End)
                return;
            Selection = selection;
            TextView.InvalidateVisual();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        internal string SelectedText => document.GetText(Selection.Start, Selection.End - Selection.Start);

        internal void ReplaceSelection(string text)
        {
            int start = Selection.IsEmpty ? Caret.Offset : Selection.Start;
            int length = Selection.End - Selection.Start;
            SetSelection(start, start);
            document.Replace(start, length, text);
            Caret.Offset = start + text.Length;
            TextView.MakeVisible(Caret.Line);
        }

        internal void Copy()
        {
            if (!Selection.IsEmpty)
                Clipboard.SetText(SelectedText);
        }

        internal void Cut()
        {
            Copy();
            if (!Selection.IsEmpty)
                ReplaceSelection("");
        }

        internal void Paste()
        {
            if (Clipboard.ContainsText())
                ReplaceSelection(Clipboard.GetText());
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            TextView.InvalidateVisual();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            TextView.InvalidateVisual();
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (e.Handled || document == null || string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0]))
                return;
            TextEntering?.Invoke(this, e);
            if (e.Handled)
                return;
            ReplaceSelection(e.Text);
            e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || document == null)
                return;
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            bool control = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            var line = document.GetLineByOffset(Caret.Offset);
            int column = Caret.Offset - line.Offset;
            int StepBack() => Caret.Offset == line.Offset && line.LineNumber > 1 ? document.GetLineByNumber(line.LineNumber - 1).DelimiterLength : 1;
            switch (e.Key)
            {
                case Key.Back:
                    if (!Selection.IsEmpty)
                        ReplaceSelection("");
                    else if (Caret.Offset > 0)
                        document.Remove(Caret.Offset - StepBack(), StepBack());
                    break;
                case Key.Delete:
                    if (!Selection.IsEmpty)
                        ReplaceSelection("");
                    else if (Caret.Offset < document.TextLength)
                        document.Remove(Caret.Offset, Caret.Offset == line.EndOffset ? line.DelimiterLength : 1);
                    break;
                case Key.Return:
                    ReplaceSelection(Environment.NewLine);
                    IndentationStrategy?.IndentLine(document, document.GetLineByOffset(Caret.Offset));
                    break;
                case Key.Tab:
                    ReplaceSelection("\t");
                    break;
                case Key.Left:
                    MoveCaret(Caret.Offset - StepBack(), shift);
                    break;
                case Key.Right:
                    MoveCaret(Caret.Offset == line.EndOffset ? Caret.Offset + line.DelimiterLength : Caret.Offset + 1, shift);
                    break;
                case Key.Up:
                case Key.Down:
                case Key.PageUp:
                case Key.PageDown:
                    int lines = e.Key == Key.Up || e.Key == Key.Down ? 1 : Math.Max(1, TextView.VisibleLineCount - 1);
                    int target = line.LineNumber + (e.Key == Key.Up || e.Key == Key.PageUp ? -lines : lines);
                    var targetLine = document.GetLineByNumber(Math.Max(1, Math.Min(document.LineCount, target)));
                    MoveCaret(targetLine.Offset + Math.Min(column, targetLine.Length), shift);
                    break;
                case Key.Home:
                    MoveCaret(control ? 0 : line.Offset, shift);
                    break;
                case Key.End:
                    MoveCaret(control ? document.TextLength : line.EndOffset, shift);
                    break;
                case Key.A when control:
                    SetSelection(0, document.TextLength);
                    Caret.Offset = document.TextLength;
                    break;
                case Key.C when control:
                    Copy();
                    break;
                case Key.X when control:
                    Cut();
                    break;
                case Key.V when control:
                    Paste();
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        private void MoveCaret(int offset, bool extendSelection)
        {
            offset = Math.Max(0, Math.Min(offset, document.TextLength));
            int anchor = Selection.IsEmpty || !extendSelection ? Caret.Offset : Caret.Offset == Selection.Start ? Selection.End : Selection.Start;
            SetSelection(extendSelection ? anchor : offset, offset);
            Caret.Offset = offset;
            TextView.MakeVisible(Caret.Line);
        }

        private void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            SetSelection(TextDocument.GetNewOffset(Selection.Start, e), TextDocument.GetNewOffset(Selection.End, e));
            Caret.Offset = TextDocument.GetNewOffset(Caret.Offset, e);
            TextView.Redraw();
        }

        private void LeftMargins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var margin in e.OldItems ?? new object[0])
                if (margin is AbstractMargin abstractMargin)
                    abstractMargin.TextView = null;
            marginsPanel.Children.Clear();
            foreach (var margin in LeftMargins)
            {
                marginsPanel.Children.Add(margin);
                if (margin is AbstractMargin abstractMargin)
                    abstractMargin.TextView = TextView;
            }
        }

        private void TextView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
            if (document == null)
                return;
            MoveCaret(TextView.GetOffset(e.GetPosition(TextView)), (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            selectingWithMouse = TextView.CaptureMouse();
            e.Handled = true;
        }

        private void TextView_MouseMove(object sender, MouseEventArgs e)
        {
            if (selectingWithMouse && document != null)
                MoveCaret(TextView.GetOffset(e.GetPosition(TextView)), true);
        }

        private void TextView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (selectingWithMouse)
                TextView.ReleaseMouseCapture();
            selectingWithMouse = false;
        }
    }
}
