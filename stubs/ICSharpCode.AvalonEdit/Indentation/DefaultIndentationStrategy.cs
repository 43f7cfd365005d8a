// Stand-in for AvalonEdit (not served here): indents a new line like the line above it.
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Indentation
{
    public interface IIndentationStrategy
    {
        void IndentLine(TextDocument document, DocumentLine line);
    }

    public class DefaultIndentationStrategy : IIndentationStrategy
    {
        public virtual void IndentLine(TextDocument document, DocumentLine line)
        {
            if (line.LineNumber > 1)
                SetIndentation(document, line, GetIndentation(document, document.GetLineByNumber(line.LineNumber - 1)));
        }

        protected static string GetIndentation(TextDocument document, DocumentLine line)
        {
            var text = document.GetText(line);
            return text.Substring(0, text.Length - text.TrimStart(' ', '\t').Length);
        }

        protected static void SetIndentation(TextDocument document, DocumentLine line, string indentation) =>
            document.Replace(line.Offset, GetIndentation(document, line).Length, indentation);
    }
}
