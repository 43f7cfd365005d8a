/*
 * Gives Roslyn's ordinary argument lists and attribute argument lists one shared view: spans,
 * parentheses, argument spans and direct tokens. Callers can then handle call arguments and
 * attribute arguments alike, and each wrapper only forwards to the syntax node it holds.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.ProjectSystem.CodeAnalysis
{
	internal class ArgumentListSyntaxWrapper : IArgumentListWrapper
	{
		private readonly ArgumentListSyntax argumentList;

		public TextSpan ArgumentListSpan => argumentList.Span;

		public SyntaxToken OpenParenToken => argumentList.OpenParenToken;

		public SyntaxToken CloseParenToken => argumentList.CloseParenToken;

		/// <summary>
		/// This is a lazy projection that runs again on each enumeration, and each Roslyn Span
		/// leaves out surrounding trivia.
		/// </summary>
		public IEnumerable<TextSpan> ArgumentSpans => argumentList.Arguments.Select(a => a.Span);

		/// <summary>
		/// Only the direct child tokens come back here, which are the parentheses and comma
		/// separators; the arguments themselves are nodes.
		/// </summary>
		public IEnumerable<SyntaxToken> ChildTokens => argumentList.ChildTokens();

		public ArgumentListSyntaxWrapper(ArgumentListSyntax argumentList)
		{
			this.argumentList = argumentList;
		}
	}

	internal class AttributeArgumentListSyntaxWrapper : IArgumentListWrapper
	{
		private readonly AttributeArgumentListSyntax attributeArgumentList;

		public TextSpan ArgumentListSpan => attributeArgumentList.Span;

		public SyntaxToken OpenParenToken => attributeArgumentList.OpenParenToken;

		public SyntaxToken CloseParenToken => attributeArgumentList.CloseParenToken;

		public IEnumerable<TextSpan> ArgumentSpans => attributeArgumentList.Arguments.Select(aa => aa.Span);

		public IEnumerable<SyntaxToken> ChildTokens => attributeArgumentList.ChildTokens();

		public AttributeArgumentListSyntaxWrapper(AttributeArgumentListSyntax attributeArgumentList)
		{
			this.attributeArgumentList = attributeArgumentList;
		}
	}
}
