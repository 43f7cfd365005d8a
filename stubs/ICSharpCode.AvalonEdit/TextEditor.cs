// Stand-in for AvalonEdit (not served here): the text editor control, a TextArea over a TextDocument, with the
// selection, caret, scrolling, syntax highlighting and clipboard members its callers use.
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        private IHighlightingDefinition syntaxHighlighting;
        private HighlightingColorizer colorizer;

        public TextEditor()
        {
            TextArea = new TextArea();
            AddLogicalChild(TextArea);
            AddVisualChild(TextArea);
            FontFamily = new FontFamily("Consolas, Courier New");
            Document = new TextDocument();
        }

        public event EventHandler TextChanged;

        public TextArea TextArea { get; }

        public TextEditorOptions Options => TextArea.Options;

        public TextDocument Document
        {
            get => TextArea.Document;
            set
            {
                if (TextArea.Document != null)
                    TextArea.Document.TextChanged -= Document_TextChanged;
                TextArea.Document = value;
                if (value != null)
                    value.TextChanged += Document_TextChanged;
            }
        }

        public string Text
        {
            get => Document?.Text ?? "";
            set => Document.Text = value;
        }

        public int CaretOffset
        {
            get => TextArea.Caret.Offset;
            set => TextArea.Caret.Offset = value;
        }

        public int SelectionStart
        {
            get => TextArea.Selection.IsEmpty ? CaretOffset : TextArea.Selection.Start;
            set => Select(value, SelectionLength);
        }

        public int SelectionLength
        {
            get => TextArea.Selection.End - TextArea.Selection.Start;
            set => Select(SelectionStart, value);
        }

        public string SelectedText => TextArea.SelectedText;

        public IHighlightingDefinition SyntaxHighlighting
        {
            get => syntaxHighlighting;
            set
            {
                syntaxHighlighting = value;
                if (colorizer != null)
                    TextArea.TextView.LineTransformers.Remove(colorizer);
                colorizer = value is HighlightingDefinition definition ? new HighlightingColorizer(definition) : null;
                if (colorizer != null)
                    TextArea.TextView.LineTransformers.Insert(0, colorizer);
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => TextArea;

        protected override IEnumerator LogicalChildren => new object[] { TextArea }.GetEnumerator();

        public void Select(int start, int length)
        {
            start = Math.Max(0, Math.Min(start, Document.TextLength));
            int end = Math.Max(start, Math.Min(start + length, Document.TextLength));
            TextArea.SetSelection(start, end);
            TextArea.Caret.Offset = end;
        }

        public void ScrollToLine(int line) => TextArea.TextView.CenterOn(line);

        public void ScrollTo(int line, int column) => TextArea.TextView.CenterOn(line);

        public void Cut() => TextArea.Cut();

        public void Copy() => TextArea.Copy();

        public void Paste() => TextArea.Paste();

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                TextArea.Focus();
        }

        private void Document_TextChanged(object sender, EventArgs e) => TextChanged?.Invoke(this, e);
    }

    public class TextEditorOptions
    {
        public bool AllowScrollBelowDocument { get; set; }
    }
}
