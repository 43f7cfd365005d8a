// Stand-in for AvalonEdit (not served here): the completion and insight pop-ups. They open under the caret, follow
// typing between StartOffset and EndOffset, and close when the caret leaves that range (CloseAutomatically) or on
// Escape. The completion window takes Up/Down/PageUp/PageDown, Enter and Tab from the text area; Enter, Tab or a
// double click asks for insertion, which closes the window and completes the selected item over StartOffset..EndOffset.
// Its list shows the items in the order given (it does not filter them).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        ImageSource Image { get; }
        string Text { get; }
        object Content { get; }
        object Description { get; }
        double Priority { get; }

        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionWindowBase : Window
    {
        protected CompletionWindowBase(TextArea textArea)
        {
            TextArea = textArea;
            StartOffset = EndOffset = textArea.Caret.Offset;
            ShowActivated = false;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.Height;
            PlaceUnderCaret();
            textArea.Caret.PositionChanged += Caret_PositionChanged;
            textArea.Document.Changed += Document_Changed;
            textArea.PreviewKeyDown += TextArea_PreviewKeyDown;
            Closed += (s, e) =>
            {
                textArea.Caret.PositionChanged -= Caret_PositionChanged;
                textArea.Document.Changed -= Document_Changed;
                textArea.PreviewKeyDown -= TextArea_PreviewKeyDown;
            };
        }

        public TextArea TextArea { get; }
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public bool CloseAutomatically { get; set; } = true;

        protected virtual bool ShouldClose(int caretOffset) => CloseAutomatically && (caretOffset < StartOffset || caretOffset > EndOffset);

        protected virtual void OnTextAreaKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
            }
        }

        private void PlaceUnderCaret()
        {
            var textView = TextArea.TextView;
            var source = PresentationSource.FromVisual(textView);
            if (source == null)
                return;
            var line = TextArea.Document.GetLineByOffset(TextArea.Caret.Offset);
            var point = textView.PointToScreen(new Point(textView.GetX(line, TextArea.Caret.Offset - line.Offset), line.LineNumber * textView.LineHeight - textView.VerticalOffset));
            point = source.CompositionTarget.TransformFromDevice.Transform(point);
            Left = point.X;
            Top = point.Y;
        }

        private void Caret_PositionChanged(object sender, EventArgs e)
        {
            if (ShouldClose(TextArea.Caret.Offset))
                Close();
        }

        private void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            if (e.Offset >= StartOffset && e.Offset <= EndOffset)
                EndOffset = Math.Max(StartOffset, TextDocument.GetNewOffset(EndOffset, e) + (e.Offset == EndOffset ? e.InsertionLength : 0));
            else if (e.Offset < StartOffset)
            {
                StartOffset = TextDocument.GetNewOffset(StartOffset, e);
                EndOffset = TextDocument.GetNewOffset(EndOffset, e);
            }
        }

        private void TextArea_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (IsVisible && !e.Handled)
                OnTextAreaKeyDown(e);
        }
    }

    public class CompletionWindow : CompletionWindowBase
    {
        public CompletionWindow(TextArea textArea) : base(textArea)
        {
            CompletionList = new CompletionList();
            CompletionList.InsertionRequested += CompletionList_InsertionRequested;
            Content = CompletionList;
            textArea.OpenCompletionWindow = this;
            Closed += (s, e) =>
            {
                if (textArea.OpenCompletionWindow == this)
                    textArea.OpenCompletionWindow = null;
            };
        }

        public CompletionList CompletionList { get; }
        public bool CloseWhenCaretAtBeginning { get; set; }

        protected override bool ShouldClose(int caretOffset) => base.ShouldClose(caretOffset) || (CloseWhenCaretAtBeginning && caretOffset == StartOffset);

        protected override void OnTextAreaKeyDown(KeyEventArgs e)
        {
            int count = CompletionList.Items.Count;
            int step = e.Key == Key.Down ? 1 : e.Key == Key.Up ? -1 : e.Key == Key.PageDown ? 8 : e.Key == Key.PageUp ? -8 : 0;
            if (step != 0 && count > 0)
            {
                CompletionList.SelectedIndex = Math.Max(0, Math.Min(count - 1, CompletionList.SelectedIndex + step));
                CompletionList.ScrollIntoView(CompletionList.SelectedItem);
                e.Handled = true;
            }
            else if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                e.Handled = true;
                CompletionList.RequestInsertion(e);
            }
            else
                base.OnTextAreaKeyDown(e);
        }

        private void CompletionList_InsertionRequested(object sender, EventArgs e)
        {
            Close();
            if (CompletionList.SelectedItem is ICompletionData item)
                item.Complete(TextArea, new SelectionSegment(StartOffset, EndOffset), e);
        }
    }

    public class CompletionList : ListBox
    {
        public CompletionList()
        {
            var data = new ObservableCollection<ICompletionData>();
            CompletionData = data;
            ItemsSource = data;
            DisplayMemberPath = nameof(ICompletionData.Content);
            MouseDoubleClick += (s, e) => RequestInsertion(e);
        }

        public event EventHandler InsertionRequested;

        public IList<ICompletionData> CompletionData { get; }
        public bool IsFiltering { get; set; } = true;

        internal void RequestInsertion(EventArgs e) => InsertionRequested?.Invoke(this, e);
    }

    public class InsightWindow : CompletionWindowBase
    {
        public InsightWindow(TextArea textArea) : base(textArea)
        {
        }
    }
}
