// Stand-in for AvalonEdit (not served here): the editor's text, edited by offset, with its lines, offset/location
// conversion and change events. Free of WPF, so that logic over documents runs under Mono.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        private string text;
        private List<DocumentLine> lines;

        public TextDocument() : this("")
        {
        }

        public TextDocument(string text)
        {
            this.text = text ?? "";
        }

        public event EventHandler<DocumentChangeEventArgs> Changed;
        public event EventHandler TextChanged;

        public string Text
        {
            get => text;
            set => Replace(0, text.Length, value);
        }

        public int TextLength => text.Length;

        public IList<DocumentLine> Lines => lines ??= SplitLines();

        public int LineCount => Lines.Count;

        public string GetText(int offset, int length)
        {
            CheckRange(offset, length);
            return text.Substring(offset, length);
        }

        public string GetText(ISegment segment) => GetText(segment.Offset, segment.Length);

        public void Insert(int offset, string newText) => Replace(offset, 0, newText);

        public void Remove(int offset, int length) => Replace(offset, length, "");

        public void Replace(int offset, int length, string newText)
        {
            CheckRange(offset, length);
            var args = new DocumentChangeEventArgs(offset, text.Substring(offset, length), newText ?? "");
            text = text.Substring(0, offset) + args.InsertedText + text.Substring(offset + length);
            lines = null;
            Changed?.Invoke(this, args);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        public DocumentLine GetLineByNumber(int number)
        {
            if (number < 1 || number > LineCount)
                throw new ArgumentOutOfRangeException(nameof(number), number, $"Value must be between 1 and {LineCount}");
            return Lines[number - 1];
        }

        public DocumentLine GetLineByOffset(int offset)
        {
            CheckRange(offset, 0);
            int low = 0, high = Lines.Count - 1;
            while (low < high)
            {
                int middle = (low + high + 1) / 2;
                if (Lines[middle].Offset <= offset)
                    low = middle;
                else
                    high = middle - 1;
            }
            return Lines[low];
        }

        public TextLocation GetLocation(int offset)
        {
            var line = GetLineByOffset(offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        public int GetOffset(int line, int column)
        {
            var documentLine = GetLineByNumber(line);
            return documentLine.Offset + Math.Max(0, Math.Min(column - 1, documentLine.Length));
        }

        public int GetOffset(TextLocation location) => GetOffset(location.Line, location.Column);

        // Where an offset goes after a change: text before it keeps it, text after shifts it, text removed around it
        // leaves it at most at the end of what replaced it.
        internal static int GetNewOffset(int offset, DocumentChangeEventArgs change)
        {
            if (offset <= change.Offset)
                return offset;
            if (offset >= change.Offset + change.RemovalLength)
                return offset + change.InsertionLength - change.RemovalLength;
            return Math.Min(offset, change.Offset + change.InsertionLength);
        }

        private void CheckRange(int offset, int length)
        {
            if (offset < 0 || offset > text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset), offset, $"Value must be between 0 and {text.Length}");
            if (length < 0 || offset + length > text.Length)
                throw new ArgumentOutOfRangeException(nameof(length), length, $"Value must be between 0 and {text.Length - offset}");
        }

        private List<DocumentLine> SplitLines()
        {
            var result = new List<DocumentLine>();
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '\r' && text[i] != '\n')
                    continue;
                int delimiter = text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n' ? 2 : 1;
                result.Add(new DocumentLine(result.Count + 1, start, i - start, delimiter));
                i += delimiter - 1;
                start = i + 1;
            }
            result.Add(new DocumentLine(result.Count + 1, start, text.Length - start, 0));
            return result;
        }
    }

    public class DocumentChangeEventArgs : EventArgs
    {
        public DocumentChangeEventArgs(int offset, string removedText, string insertedText)
        {
            Offset = offset;
            RemovedText = removedText;
            InsertedText = insertedText;
        }

        public int Offset { get; }
        public string RemovedText { get; }
        public string InsertedText { get; }
        public int RemovalLength => RemovedText.Length;
        public int InsertionLength => InsertedText.Length;
    }
}
