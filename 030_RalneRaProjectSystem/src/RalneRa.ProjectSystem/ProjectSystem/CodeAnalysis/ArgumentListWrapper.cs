/*
 * Presents an argument list as Roslyn spans and tokens: each argument's span, the whole list's
 * span, and its opening and closing parentheses.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem.CodeAnalysis
{
    internal interface IArgumentListWrapper
    {
        IEnumerable<TextSpan> ArgumentSpans { get; }

        IEnumerable<SyntaxToken> ChildTokens { get; }

        TextSpan ArgumentListSpan { get; }

        SyntaxToken OpenParenToken { get; }

        SyntaxToken CloseParenToken { get;  }
    }
}
