/*
 * Walks a Visual Basic syntax tree and collects three kinds of editor data: symbol entries for
 * names and declarations, folding segments for `#Region` blocks, and groups of one-character
 * segments that mark matching bracket or quote pairs. The visit overrides feed shared lists while
 * the walk runs. `GetResult` packages those lists once the walk is done. `GetSymbolType` turns a
 * symbol's kind and accessibility strings into a `SymbolType`. The nested `CSSymbol` supplies
 * display text and the documentation summary for each entry. Failures from the semantic model are
 * swallowed, so one bad node drops only its own entry.
 */
namespace RalneRa.ProjectSystem.CodeAnalysis
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Xml.Linq;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.VisualBasic;
	using Microsoft.CodeAnalysis.VisualBasic.Syntax;
	using RalneRa.ProjectSystem.Symbols.Base;

	public class TreeWalkerVB : VisualBasicSyntaxWalker
	{
		/// <summary>
		/// Caret offset from the start of the text. It is kept only for `IsCaretOnNode`.
		/// </summary>
		private readonly int caretPosition;
		private readonly SemanticModel _model;
		/// <summary>
		/// Every visit appends to these lists in tree order. Each walker instance builds one
		/// result, so calling `Visit` again adds on top of the earlier entries.
		/// </summary>
		private readonly List<SymbolBase> symbols = new List<SymbolBase>();
		private readonly List<Segment> foldingSegments = new List<Segment>();
		private readonly List<SegmentGroup> segmentGroups = new List<SegmentGroup>();
		/// <summary>
		/// Holds each open `#Region` directive until its `#End Region` is met. Last-in-first-out
		/// order pairs nested regions innermost first.
		/// </summary>
		private System.Collections.Generic.Stack<RegionDirectiveTriviaSyntax> regionStartStack = new System.Collections.Generic.Stack<RegionDirectiveTriviaSyntax>();

		/// <summary>
		/// `StructuredTrivia` depth is needed so the walker enters directive trivia. Without it the
		/// region visit methods would never be called and no folding segments would be made.
		/// </summary>
		public TreeWalkerVB(SemanticModel model, int caretPosition)
			: base(SyntaxWalkerDepth.StructuredTrivia)
		{
			this._model = model;
			this.caretPosition = caretPosition;
		}

		/// <summary>
		/// Hands the collected lists to the result object. Call it after the walk has visited the
		/// root.
		/// </summary>
		public SemanticAnalysisData GetResult()
		{
			return new SemanticAnalysisData(this.symbols, this.foldingSegments, this.segmentGroups);
		}

		/// <summary>
		/// Both ends are inclusive. For a span starting at 10 with length 5, caret values 10
		/// through 15 return true, so a caret just after the last character still counts.
		/// </summary>
		private bool IsCaretOnNode(SyntaxNode node)
		{
            return this.caretPosition >= node.Span.Start && this.caretPosition <= node.Span.Start + node.Span.Length;
        }

		/// <summary>
		/// Used for property, field, local and parameter type names in `CSSymbol.DisplayName`.
		/// Method return types use the default `ToDisplayString` instead.
		/// </summary>
		internal static SymbolDisplayFormat DisplayFormat => SymbolDisplayFormat.MinimallyQualifiedFormat;

		/// <summary>
		/// Records the parentheses as a bracket pair, then calls base so the inner expression is
		/// still walked.
		/// </summary>
		public override void VisitParenthesizedExpression(ParenthesizedExpressionSyntax node)
		{
			AddBrackets(node, SyntaxKind.OpenParenToken, SyntaxKind.CloseParenToken);
			base.VisitParenthesizedExpression(node);
		}

		public override void VisitArgumentList(ArgumentListSyntax node)
		{
			AddBrackets(node, SyntaxKind.OpenParenToken, SyntaxKind.CloseParenToken);
			base.VisitArgumentList(node);
		}

		public override void VisitParameterList(ParameterListSyntax node)
		{
			AddBrackets(node, SyntaxKind.OpenParenToken, SyntaxKind.CloseParenToken);
			base.VisitParameterList(node);
		}

		/// <summary>
		/// Quotes are paired like brackets so the editor can highlight both ends of a literal.
		/// </summary>
		public override void VisitLiteralExpression(LiteralExpressionSyntax node)
		{
			var tokenKind = node.Token.Kind();

			if (tokenKind == SyntaxKind.StringLiteralToken || tokenKind == SyntaxKind.CharacterLiteralToken)
			{
				// Pairs the first and last character of the token. A token spanning 20 to 24 gives
				// one-character segments at 20 and 23.
				AddMatchedBrackets(node.Token.Span.Start, node.Token.Span.End - 1);
			}

			base.VisitLiteralExpression(node);
		}

		public override void VisitAnonymousObjectCreationExpression(AnonymousObjectCreationExpressionSyntax node)
		{
			AddBrackets(node, SyntaxKind.OpenBraceToken, SyntaxKind.CloseBraceToken);
			base.VisitAnonymousObjectCreationExpression(node);
		}

		/// <summary>
		/// Finds the open and close tokens among the node's direct child tokens and adds them as a
		/// bracket pair. It assumes at most one direct child token of each kind.
		/// </summary>
		private void AddBrackets(SyntaxNode node, SyntaxKind openTokenKind, SyntaxKind closedTokenKind)
		{
			var allTokens = node.ChildTokens();
			var openTokens = allTokens.SingleOrDefault(t => t.IsKind(openTokenKind));
			var closeTokens = allTokens.SingleOrDefault(t => t.IsKind(closedTokenKind));

			// A token that is absent comes back as the default token, and a token that is missing
			// in broken code has empty text. Either way no pair is added, for example when a
			// closing parenthesis has not been typed yet.
			if (!string.IsNullOrEmpty(openTokens.Text) && !string.IsNullOrEmpty(closeTokens.Text))
			{
				// Uses the start of the close token, which is its only character, so both segments
				// are one character wide.
				AddMatchedBrackets(openTokens.Span.Start, closeTokens.Span.Start);
			}
		}

		/// <summary>
		/// Base is not called here, so the parameter's child nodes are not walked. Names in its
		/// type clause or default value get no entries from this visit.
		/// </summary>
		public override void VisitParameter(ParameterSyntax node)
        {
            AddDeclaredSymbol(node);
        }

		/// <summary>
		/// The entry is placed at the first identifier token, the property name, rather than at the
		/// node start, which would fall on modifiers or the `Property` keyword. Base is not called,
		/// so the statement's child nodes are not walked.
		/// </summary>
		public override void VisitPropertyStatement(PropertyStatementSyntax node)
		{
			try
			{
				var symbol = this._model.GetDeclaredSymbol(node);
				// If no identifier token is found, `first` is the default token and its start is
				// 0.
				var first = node.ChildTokens().FirstOrDefault(s => s.IsKind(SyntaxKind.IdentifierToken));
				if (symbol != null)
				{
					symbols.Add(new CSSymbol(first.Span.Start, symbol));
				}
			}
			catch
			{
				// ignored
			}
		}

		/// <summary>
		/// Only pushes. The folding segment is made when the matching `#End Region` is reached.
		/// </summary>
		public override void VisitRegionDirectiveTrivia(RegionDirectiveTriviaSyntax node)
		{
			this.regionStartStack.Push(node);
			base.VisitRegionDirectiveTrivia(node);
		}

		/// <summary>
		/// Folds from the end of the `#Region` line to the end of the `#End Region` directive. For
		/// a `#Region` spanning 0–15 and an `#End Region` spanning 100–111, the segment is (15,
		/// 96).
		/// </summary>
		public override void VisitEndRegionDirectiveTrivia(EndRegionDirectiveTriviaSyntax node)
		{
			try
			{
				// With no open region, `Pop` throws and the catch skips the stray directive. A
				// `#Region` that is never closed stays on the stack and makes no segment.
				var startNode = this.regionStartStack.Pop();
				this.foldingSegments.Add(new Segment(startNode.Span.End, node.Span.End - startNode.Span.End));
			}
			catch
			{
				// ignored
			}
		}

        /// <summary>
        /// Handles declared variable names, such as those in `Dim` statements, through the
        /// declared-symbol path. Base is not called, so child nodes are not walked.
        /// </summary>
        public override void VisitModifiedIdentifier(ModifiedIdentifierSyntax node)
        {
            AddDeclaredSymbol(node);
        }

        /// <summary>
        /// Resolves the referenced symbol of a generic name. If the semantic model gives no single
        /// symbol, nothing is added.
        /// </summary>
        public override void VisitGenericName(GenericNameSyntax node)
		{
			try
			{
                var symbol = this._model.GetSymbolInfo(node).Symbol;
                if (symbol != null)
				{
					// The type argument list is a child node, not a token, so the only direct
					// child token is the identifier. `Single` therefore returns the name as
					// written, without the `(Of ...)` part.
					symbols.Add(new CSSymbol(node.Span.Start, symbol, node.ChildTokens().Single().Text));
				}
			}
			catch
			{
				// ignored
			}

			base.VisitGenericName(node);
		}

		/// <summary>
		/// Adds an entry for every identifier that binds to a symbol. Base is still called
		/// afterwards so the walk continues.
		/// </summary>
		public override void VisitIdentifierName(IdentifierNameSyntax node)
		{
			try
			{
                var symbol = this._model.GetSymbolInfo(node).Symbol;
                if (symbol != null)
				{
					// In a named argument (`name:=value`), the name binds to a parameter. The
					// entry uses the parameter's containing symbol instead, and the node's text
					// including its trivia.
					if (node.Parent.IsKind(SyntaxKind.NameColonEquals))
					{
                        symbols.Add(new CSSymbol(node.Span.Start, symbol.ContainingSymbol, node.GetText().ToString()));
					}
					else
					{
                        // Display text is the identifier as written, which can differ in case from
                        // `symbol.Name` because Visual Basic ignores case.
                        symbols.Add(new CSSymbol(node.Span.Start, symbol, node.ChildTokens().Single().Text));
					}
				}
			}
			catch
			{
				// ignored
			}

			base.VisitIdentifierName(node);
		}

		/// <summary>
		/// Adds the declared symbol for the `Let` clause, then walks its expression through base.
		/// </summary>
		public override void VisitLetClause(LetClauseSyntax node)
		{
            AddDeclaredSymbol(node);
			base.VisitLetClause(node);
		}

		/// <summary>
		/// Adds the declared symbol for the `From` clause, then walks its range variables and
		/// collections through base.
		/// </summary>
		public override void VisitFromClause(FromClauseSyntax node)
		{
            AddDeclaredSymbol(node);
            base.VisitFromClause(node);
        }

		/// <summary>
		/// Shared by the declaration visits. There is no null check. When the model returns no
		/// symbol, the `CSSymbol` constructor throws on `symbol.Name`, and the catch drops the
		/// entry.
		/// </summary>
		private void AddDeclaredSymbol(SyntaxNode node)
		{
			try
			{
				var symbol = this._model.GetDeclaredSymbol(node);
				symbols.Add(new CSSymbol(node.Span.Start, symbol));
			}
			catch
			{
				// ignored
			}
		}


        /// <summary>
        /// Scans tags in order and returns on the first tag that names a kind. Tags that name no
        /// kind, such as `"Public"`, are skipped. For example, `["Public", "Method"]` gives
        /// `MethodPublic`, and `["Method", "Private"]` gives `MethodPrivate`. With no kind tag at
        /// all, the result is `Unknown`.
        /// </summary>
        internal static SymbolType GetSymbolType(IEnumerable<string> tags)
        {
            foreach (var tag in tags)
            {
                switch (tag)
                {
                    case "Assembly":
                        return SymbolType.Assembly;
                    case "File":
                        // The language tag may come anywhere in the sequence. Any file or project
                        // without `"Visual Basic"` is treated as C#.
                        return tags.Contains("Visual Basic") ? SymbolType.FileVb : SymbolType.FileCs;
                    case "Project":
                        return tags.Contains("Visual Basic") ? SymbolType.ProjectVb : SymbolType.ProjectCs;
                    // `CSSymbol` passes `SymbolKind` names, so every named type, interfaces and
                    // structures included, arrives as `"NamedType"` and maps to a class variant.
                    case "NamedType":
                    case "Class":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.ClassProtected;
                            case Accessibility.Private:
                                return SymbolType.ClassPrivate;
                            case Accessibility.Internal:
                                return SymbolType.ClassInternal;
                            default:
                                return SymbolType.ClassPublic;
                        }
                    case "Constant":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.ConstantProtected;
                            case Accessibility.Private:
                                return SymbolType.ConstantPrivate;
                            case Accessibility.Internal:
                                return SymbolType.ConstantInternal;
                            default:
                                return SymbolType.ConstantPublic;
                        }
                    case "Delegate":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.DelegateProtected;
                            case Accessibility.Private:
                                return SymbolType.DelegatePrivate;
                            case Accessibility.Internal:
                                return SymbolType.DelegateInternal;
                            default:
                                return SymbolType.DelegatePublic;
                        }
                    case "Enum":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.EnumProtected;
                            case Accessibility.Private:
                                return SymbolType.EnumPrivate;
                            case Accessibility.Internal:
                                return SymbolType.EnumInternal;
                            default:
                                return SymbolType.EnumPublic;
                        }
                    case "EnumMember":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.EnumMemberProtected;
                            case Accessibility.Private:
                                return SymbolType.EnumMemberPrivate;
                            case Accessibility.Internal:
                                return SymbolType.EnumMemberInternal;
                            default:
                                return SymbolType.EnumMemberPublic;
                        }
                    case "Error":
                        return SymbolType.Error;
                    case "Event":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.EventProtected;
                            case Accessibility.Private:
                                return SymbolType.EventPrivate;
                            case Accessibility.Internal:
                                return SymbolType.EventInternal;
                            default:
                                return SymbolType.EventPublic;
                        }
                    case "ExtensionMethod":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.ExtensionMethodProtected;
                            case Accessibility.Private:
                                return SymbolType.ExtensionMethodPrivate;
                            case Accessibility.Internal:
                                return SymbolType.ExtensionMethodInternal;
                            default:
                                return SymbolType.ExtensionMethodPublic;
                        }
                    // Locals share the field variants. A local's accessibility is `NotApplicable`,
                    // which falls to the default branch, so `["Local", "NotApplicable"]` gives
                    // `FieldPublic`.
                    case "Local":
                    case "Field":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.FieldProtected;
                            case Accessibility.Private:
                                return SymbolType.FieldPrivate;
                            case Accessibility.Internal:
                                return SymbolType.FieldInternal;
                            default:
                                return SymbolType.FieldPublic;
                        }
                    case "Interface":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.InterfaceProtected;
                            case Accessibility.Private:
                                return SymbolType.InterfacePrivate;
                            case Accessibility.Internal:
                                return SymbolType.InterfaceInternal;
                            default:
                                return SymbolType.InterfacePublic;
                        }
                    case "Intrinsic":
                        return SymbolType.Intrinsic;
                    case "Keyword":
                        return SymbolType.KeywordCSharp;
                    case "Label":
                        return SymbolType.Label;
                    case "Namespace":
                        return SymbolType.Namespace;
                    case "Method":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.MethodProtected;
                            case Accessibility.Private:
                                return SymbolType.MethodPrivate;
                            case Accessibility.Internal:
                                return SymbolType.MethodInternal;
                            default:
                                return SymbolType.MethodPublic;
                        }
                    case "Module":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.ModulePublic;
                            case Accessibility.Private:
                                return SymbolType.ModulePrivate;
                            case Accessibility.Internal:
                                return SymbolType.ModuleInternal;
                            default:
                                return SymbolType.ModulePublic;
                        }
                    case "Folder":
                        return SymbolType.OpenFolder;
                    case "Operator":
                        return SymbolType.Operator;
                    case "Parameter":
                        return SymbolType.Parameter;
                    case "Property":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.PropertyProtected;
                            case Accessibility.Private:
                                return SymbolType.PropertyPrivate;
                            case Accessibility.Internal:
                                return SymbolType.PropertyInternal;
                            default:
                                return SymbolType.PropertyPublic;
                        }
                    case "RangeVariable":
                        return SymbolType.RangeVariable;
                    case "Reference":
                        return SymbolType.Reference;
                    case "Structure":
                        switch (GetAccessibility(tags))
                        {
                            case Accessibility.Protected:
                                return SymbolType.StructureProtected;
                            case Accessibility.Private:
                                return SymbolType.StructurePrivate;
                            case Accessibility.Internal:
                                return SymbolType.StructureInternal;
                            default:
                                return SymbolType.StructurePublic;
                        }
                    case "TypeParameter":
                        return SymbolType.TypeParameter;
                    case "Snippet":
                        return SymbolType.Snippet;
                    case "Warning":
                        return SymbolType.CompletionWarning;
                }
            }

            return SymbolType.Unknown;
        }

        /// <summary>
        /// Matches exact strings, checked in the order Public, Protected, Internal, Private. Any
        /// other value, such as `"ProtectedOrInternal"` or `"NotApplicable"`, gives
        /// `NotApplicable`, which the callers send to their default branch.
        /// </summary>
        private static Accessibility GetAccessibility(IEnumerable<string> tags)
        {
            if (tags.Contains("Public"))
                return Accessibility.Public;

            if (tags.Contains("Protected"))
                return Accessibility.Protected;

            if (tags.Contains("Internal"))
                return Accessibility.Internal;

            if (tags.Contains("Private"))
                return Accessibility.Private;

            return Accessibility.NotApplicable;
        }

        /// <summary>
        /// Groups two one-character segments so the editor treats them as one matched pair.
        /// </summary>
        private void AddMatchedBrackets(int position1, int position2)
		{
			var matches = new SegmentGroup();
			matches.AddSegmentToGroup(new Segment(position1, 1));
			matches.AddSegmentToGroup(new Segment(position2, 1));
			this.segmentGroups.Add(matches);
		}

        /// <summary>
        /// Wraps a Roslyn symbol as a `SymbolBase` entry. The kind is worked out once in the
        /// constructor, while display text and description are computed on every read.
        /// </summary>
        private class CSSymbol : SymbolBase
        {
            private readonly ISymbol _symbol;
            private readonly SymbolType _type;
            private readonly object _referencedItem;

            public override string DisplayName
            {
                get
                {
                    if (this._symbol is IMethodSymbol method)
                    {
                        // Builds `return-type name (params)`. Each parameter is followed by ", ",
                        // and `TrimEnd` strips the trailing separators. For parameters `a` and
                        // optional `b` with default 3, the list text "a, [b=3], " becomes "a,
                        // [b=3]", and with no parameters it becomes "()". A null default value
                        // prints as "[b=]".
                        return method.ReturnType.ToDisplayString() + " " + base.DisplayName +

                               " (" +
                               method.Parameters.Aggregate("",
                                   (a, p) => a + (p.IsOptional
                                                      ? string.Format("[{0}={1}]", p.Name, p.ExplicitDefaultValue)
                                                      : p.Name) + ", ").TrimEnd(' ', ',') + ")";
                    }

                    if (this._symbol is IPropertySymbol property)
                    {
                        return property.Type.ToDisplayString(TreeWalkerVB.DisplayFormat) + " " + base.DisplayName;
                    }

                    if (this._symbol is IFieldSymbol @field)
                    {
                        return @field.Type.ToDisplayString(TreeWalkerVB.DisplayFormat) +
                               " " + base.DisplayName;
                    }

                    if (this._symbol is ILocalSymbol localSymbol)
                    {
                        return localSymbol.Type.ToDisplayString(TreeWalkerVB.DisplayFormat) +
                               " " + base.DisplayName;
                    }

                    if (this._symbol is IParameterSymbol parameterSymbol)
                    {
                        return parameterSymbol.Type.ToDisplayString(TreeWalkerVB.DisplayFormat) +
                               " " + base.DisplayName;
                    }

                    return base.DisplayName;
                }
            }

            public override SymbolType Type => this._type;

            public override object ReferencedItem => this._referencedItem;

            /// <summary>
            /// Reads the `&lt;summary&gt;` text from the symbol's documentation XML. It returns
            /// null when there is none or when the XML cannot be read.
            /// </summary>
            public override string Description
            {
                get
                {
                    try
                    {
                        // Wrapping in `<Root>` lets an empty string or several top-level elements
                        // parse as one document. More than one summary makes `SingleOrDefault`
                        // throw, and the catch returns null.
                        var summary = XElement
                            .Parse("<Root>" + this._symbol.GetDocumentationCommentXml() + "</Root>")
                            .Descendants("summary")
                            .SingleOrDefault()?.Value
                            .Trim();

                        if (summary == null)
                        {
                            return null;
                        }

                        // Collapses line breaks and indentation from the doc comment into single
                        // spaces, so "Gets\n    the value" becomes "Gets the value".
                        return Regex.Replace(summary, @"\s+", " ");
                    }
                    catch
                    {
                        return null;
                    }

                }
            }

            /// <summary>
            /// When `text` is null, the symbol's own name is used as the display text. A null
            /// `symbol` throws here, which the walker's catch blocks rely on to skip unresolved
            /// declarations.
            /// </summary>
            public CSSymbol(int startIndex, ISymbol symbol, string text = null)
                : base(startIndex, symbol.Name, text ?? symbol.Name)
            {
                this._symbol = symbol;
                // The first tag is the `SymbolKind` name and the second the declared
                // accessibility, in the form `GetSymbolType` expects.
                this._type = GetSymbolType(new[] {symbol.Kind.ToString(), symbol.DeclaredAccessibility.ToString()});
                // The Roslyn symbol itself is exposed as the referenced item, so consumers can
                // cast it back to `ISymbol`.
                this._referencedItem = symbol;
            }
        }
    }
}
