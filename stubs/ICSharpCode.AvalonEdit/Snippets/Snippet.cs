// Stand-in for AvalonEdit (not served here): code snippets. Insert replaces the selection with the elements' text and
// stays active while the caret is inside the inserted text: typing in a replaceable element is copied to the elements
// bound to it, Tab and Shift+Tab select the next and previous replaceable element, Enter puts the caret on the caret
// element; Enter, Escape, a change outside the snippet or the caret leaving it deactivates the snippet.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Snippets
{
    public class Snippet
    {
        public IList<SnippetElement> Elements { get; } = new List<SnippetElement>();

        public InsertionContext Insert(TextArea textArea)
        {
            var context = new InsertionContext(textArea);
            foreach (var element in Elements)
                element.Insert(context);
            context.Activate();
            return context;
        }
    }

    public abstract class SnippetElement
    {
        internal abstract void Insert(InsertionContext context);
    }

    public class SnippetTextElement : SnippetElement
    {
        public string Text { get; set; }

        internal override void Insert(InsertionContext context) => context.InsertText(Text);
    }

    public class SnippetReplaceableTextElement : SnippetTextElement
    {
        internal override void Insert(InsertionContext context) => context.InsertField(this, Text, false);
    }

    public class SnippetBoundElement : SnippetElement
    {
        public SnippetReplaceableTextElement TargetElement { get; set; }

        internal override void Insert(InsertionContext context) => context.InsertField(TargetElement, TargetElement?.Text, true);
    }

    public class SnippetCaretElement : SnippetElement
    {
        internal override void Insert(InsertionContext context) => context.CaretOffset = context.InsertionPosition;
    }

    public class InsertionContext
    {
        private sealed class Field
        {
            public SnippetReplaceableTextElement Element;
            public int Start, Length;
            public bool Bound;
        }

        private readonly TextArea textArea;
        private readonly TextDocument document;
        private readonly List<Field> fields = new List<Field>();
        private readonly int start;
        private int end;
        private bool active, updatingBound;

        internal InsertionContext(TextArea textArea)
        {
            this.textArea = textArea;
            document = textArea.Document;
            start = textArea.Selection.IsEmpty ? textArea.Caret.Offset : textArea.Selection.Start;
            if (!textArea.Selection.IsEmpty)
                textArea.ReplaceSelection("");
            InsertionPosition = start;
        }

        public event EventHandler Deactivated;

        internal int InsertionPosition { get; private set; }
        internal int? CaretOffset { get; set; }

        internal void InsertText(string text)
        {
            document.Insert(InsertionPosition, text ?? "");
            InsertionPosition += (text ?? "").Length;
        }

        internal void InsertField(SnippetReplaceableTextElement element, string text, bool bound)
        {
            fields.Add(new Field { Element = element, Start = InsertionPosition, Length = (text ?? "").Length, Bound = bound });
            InsertText(text);
        }

        internal void Activate()
        {
            end = InsertionPosition;
            active = true;
            document.Changed += Document_Changed;
            textArea.PreviewKeyDown += TextArea_PreviewKeyDown;
            textArea.Caret.PositionChanged += Caret_PositionChanged;
            var first = fields.FirstOrDefault(f => !f.Bound);
            if (first != null)
                Select(first);
            else
                textArea.Caret.Offset = CaretOffset ?? end;
        }

        private void Select(Field field)
        {
            textArea.SetSelection(field.Start, field.Start + field.Length);
            textArea.Caret.Offset = field.Start + field.Length;
        }

        private void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            if (updatingBound)
                return;
            if (e.Offset < start || e.Offset + e.RemovalLength > end)
            {
                Deactivate();
                return;
            }
            var edited = fields.FirstOrDefault(f => !f.Bound && e.Offset >= f.Start && e.Offset + e.RemovalLength <= f.Start + f.Length);
            Shift(e, edited);
            if (edited == null)
                return;
            var text = document.GetText(edited.Start, edited.Length);
            updatingBound = true;
            try
            {
                foreach (var bound in fields.Where(f => f.Bound && f.Element == edited.Element).ToList())
                {
                    var change = new DocumentChangeEventArgs(bound.Start, document.GetText(bound.Start, bound.Length), text);
                    document.Replace(bound.Start, bound.Length, text);
                    Shift(change, bound);
                }
            }
            finally
            {
                updatingBound = false;
            }
        }

        // Moves what lies after a change; the field that holds the change grows or shrinks with it.
        private void Shift(DocumentChangeEventArgs change, Field holder)
        {
            int delta = change.InsertionLength - change.RemovalLength;
            foreach (var field in fields)
            {
                if (field == holder)
                    field.Length += delta;
                else if (field.Start >= change.Offset + change.RemovalLength)
                    field.Start += delta;
            }
            if (CaretOffset >= change.Offset + change.RemovalLength && !(change.Offset == CaretOffset && holder?.Start == CaretOffset))
                CaretOffset += delta;
            end += delta;
        }

        private void TextArea_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled || textArea.OpenCompletionWindow?.IsVisible == true)
                return;
            var editable = fields.Where(f => !f.Bound).ToList();
            if (e.Key == Key.Tab && editable.Count > 0)
            {
                int caret = textArea.Caret.Offset;
                bool back = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
                var current = editable.FindIndex(f => caret >= f.Start && caret <= f.Start + f.Length);
                Select(editable[((current < 0 ? 0 : current) + (back ? -1 : 1) + editable.Count) % editable.Count]);
                e.Handled = true;
            }
            else if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                if (e.Key == Key.Return)
                {
                    textArea.SetSelection(0, 0);
                    textArea.Caret.Offset = CaretOffset ?? end;
                    e.Handled = true;
                }
                Deactivate();
            }
        }

        private void Caret_PositionChanged(object sender, EventArgs e)
        {
            if (textArea.Caret.Offset < start || textArea.Caret.Offset > end)
                Deactivate();
        }

        private void Deactivate()
        {
            if (!active)
                return;
            active = false;
            document.Changed -= Document_Changed;
            textArea.PreviewKeyDown -= TextArea_PreviewKeyDown;
            textArea.Caret.PositionChanged -= Caret_PositionChanged;
            Deactivated?.Invoke(this, EventArgs.Empty);
        }
    }
}
