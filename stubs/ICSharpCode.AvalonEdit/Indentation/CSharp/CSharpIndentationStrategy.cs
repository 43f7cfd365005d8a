// Stand-in for AvalonEdit (not served here): indents a new C# line like the line above it, one tab deeper after an
// opening brace and one level less before a closing brace.
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Indentation.CSharp
{
    public class CSharpIndentationStrategy : DefaultIndentationStrategy
    {
        public override void IndentLine(TextDocument document, DocumentLine line)
        {
            if (line.LineNumber == 1)
                return;
            var previous = document.GetLineByNumber(line.LineNumber - 1);
            var indentation = GetIndentation(document, previous);
            if (document.GetText(previous).TrimEnd().EndsWith("{"))
                indentation += "\t";
            if (document.GetText(line).TrimStart().StartsWith("}") && indentation.Length > 0)
                indentation = indentation.EndsWith("\t") ? indentation.Substring(0, indentation.Length - 1) : indentation.Substring(0, System.Math.Max(0, indentation.Length - 4));
            SetIndentation(document, line, indentation);
        }
    }
}
