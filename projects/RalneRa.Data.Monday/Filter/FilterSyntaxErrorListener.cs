using System;
using System.IO;
using Antlr4.Runtime;

namespace RalneRa.Data.Monday.Filter;

/// <summary>Reports a syntax error in a filter formula as an exception that names its place.</summary>
class FilterSyntaxErrorListener : BaseErrorListener
{
    public static FilterSyntaxErrorListener Instance { get; } = new FilterSyntaxErrorListener();

    public override void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine,
        string msg, RecognitionException e)
    {
        throw new FormatException($"Invalid filter formula at position {charPositionInLine + 1}: {msg}");
    }
}
