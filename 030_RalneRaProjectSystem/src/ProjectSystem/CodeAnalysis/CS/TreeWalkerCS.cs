/*
 * Walks a C# syntax tree alongside its semantic model and gathers three kinds of editor data:
 * symbols placed at identifier positions, folding segments that cover bodies and regions, and
 * two-segment groups that mark matching delimiters. Declaration and name visits resolve Roslyn
 * symbols through the model and wrap them in CSSymbol, which takes its icon type from
 * GetSymbolType. Delimiter visits feed AddMatchedTokens, while VisitToken and the region visits
 * pair openers with closers through two stacks. The lists are never cleared, so GetResult should
 * be read after one walk; a second walk would add to the same lists.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using RalneRa.ProjectSystem.Symbols.Base;
using System.Collections.Generic;
using Microsoft.CodeAnalysis.CSharp;
using System.Xml.Linq;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalneRa.ProjectSystem.CodeAnalysis
{
    /// <summary>
    /// Track syntax tree and find symbols
    /// </summary>
    public class TreeWalkerCS : CSharpSyntaxWalker
    {
        /// <summary>
        /// Symbols in visit order. Most are added before their children are visited, but property
        /// and foreach symbols are added after their children.
        /// </summary>
        readonly List<SymbolBase> symbols = new List<SymbolBase>();
        /// <summary>
        /// Each Segment is an offset and a length of foldable text. For example, a type folds from
        /// the end of its name to the end of its closing brace.
        /// </summary>
        readonly List<Segment> foldingSegments = new List<Segment>();
        /// <summary>
        /// Each group holds the two segments of one matched pair, such as the quotes of a string or
        /// a #region with its #endregion.
        /// </summary>
        readonly List<SegmentGroup> segmentGroups = new List<SegmentGroup>();

        /// <summary>
        /// Open #region directives still waiting for an #endregion. Because this is a stack, the
        /// innermost region closes first.
        /// </summary>
        Stack<RegionDirectiveTriviaSyntax> regionStartStack = new Stack<RegionDirectiveTriviaSyntax>();
        /// <summary>
        /// Opening brace, bracket and paren tokens still waiting for a closer. Pairing goes by
        /// nesting order alone, so in a[(b] the ] is paired with (.
        /// </summary>
        Stack<SyntaxToken> braceStartStack = new Stack<SyntaxToken>();

        private readonly int caretPosition;
		private readonly SemanticModel model;

        /// <summary>
        /// StructuredTrivia depth makes the walk descend into directives and documentation
        /// comments. Without it the region visits and the cref visit are never reached.
        /// </summary>
        public TreeWalkerCS(SemanticModel model, int caretPosition) : base(SyntaxWalkerDepth.StructuredTrivia)
		{
            this.model = model;
            this.caretPosition = caretPosition;
        }

		/// <summary>
		/// Bundles the three lists as they stand. Called before a walk has run, it returns empty
		/// data.
		/// </summary>
		public SemanticAnalysisData GetResult()
		{
			return new SemanticAnalysisData(symbols, foldingSegments, segmentGroups);
		}

        /// <summary>
        /// CSSymbol.DisplayName uses this format to render types by their short names rather than
        /// fully namespace-qualified names.
        /// </summary>
        internal static SymbolDisplayFormat DisplayFormat { get; } = SymbolDisplayFormat.MinimallyQualifiedFormat;

        public override void VisitParenthesizedExpression(ParenthesizedExpressionSyntax node)
		{
            AddMatchedTokens(node.OpenParenToken, node.CloseParenToken);
            base.VisitParenthesizedExpression (node);
		}

		public override void VisitArgumentList(ArgumentListSyntax node)
		{
            AddMatchedTokens(node.OpenParenToken, node.CloseParenToken);
            base.VisitArgumentList(node);
		}

		public override void VisitParameterList(ParameterListSyntax node)
		{
            AddMatchedTokens(node.OpenParenToken, node.CloseParenToken);
            base.VisitParameterList (node);
		}
		/// <summary>
		/// Covers the brackets of an indexer-style parameter list inside a documentation cref. It
		/// is reached only because the walk includes structured trivia.
		/// </summary>
		public override void VisitBracketedArgumentList(BracketedArgumentListSyntax node)
		{
            AddMatchedTokens(node.OpenBracketToken, node.CloseBracketToken);
            base.VisitBracketedArgumentList(node);
        }
        public override void VisitCrefBracketedParameterList(CrefBracketedParameterListSyntax node)
        {
            AddMatchedTokens(node.OpenBracketToken, node.CloseBracketToken);
            base.VisitCrefBracketedParameterList(node);
        }
        public override void VisitLiteralExpression(LiteralExpressionSyntax node)
        {
            // Only string and character literals get a pair, and both segments lie inside the one
            // token. With the default lengths, the literal "abc" at offset 10 (span end 15) gives
            // segments (10,1) and (14,1), which are its two quotes.
            switch (node.Token.Kind())
            {
                case SyntaxKind.StringLiteralToken:
                case SyntaxKind.CharacterLiteralToken:
                    // A verbatim string opens with two characters, so @"abc" at 10 gives (10,2)
                    // and (15,1). Character literals are never verbatim and take the other branch.
                    if (node.Token.IsVerbatimStringLiteral())
                        AddMatchedTokens(node.Token, node.Token, 2, 1);
                    else
                        AddMatchedTokens(node.Token, node.Token);
                    break;
            };
            base.VisitLiteralExpression(node);
        }

        public override void VisitAnonymousObjectCreationExpression(AnonymousObjectCreationExpressionSyntax node)
		{
            AddMatchedTokens(node.OpenBraceToken, node.CloseBraceToken);
            base.VisitAnonymousObjectCreationExpression(node);
		}

        public override void VisitForEachVariableStatement(ForEachVariableStatementSyntax node)
        {
            base.VisitForEachVariableStatement(node);
        }

        public override void VisitPropertyDeclaration(PropertyDeclarationSyntax node)
        {
            base.VisitPropertyDeclaration(node);
            // Added after the children are visited and with no explicit text, so CSSymbol falls
            // back to the symbol name as its text.
            symbols.Add(new CSSymbol(node.Identifier.SpanStart, model.GetDeclaredSymbol(node)));
        }

        public override void VisitForEachStatement(ForEachStatementSyntax node)
        {
            base.VisitForEachStatement(node);
            // Records the loop variable that the foreach declares, positioned at the start of its
            // identifier.
            symbols.Add(new CSSymbol(node.Identifier.SpanStart, model.GetDeclaredSymbol(node)));
        }

        public override void VisitParameter(ParameterSyntax node)
        {
            AddDeclaredSymbol(node, node.Identifier);
            base.VisitParameter(node);
        }

        public override void VisitClassDeclaration(ClassDeclarationSyntax node)
		{
            VisitDeclaration(node);
            base.VisitClassDeclaration(node);
		}

        public override void VisitStructDeclaration(StructDeclarationSyntax node)
        {
            VisitDeclaration(node);
            base.VisitStructDeclaration(node);
        }

        public override void VisitInterfaceDeclaration(InterfaceDeclarationSyntax node)
        {
            VisitDeclaration(node);
            base.VisitInterfaceDeclaration(node);
        }

        public override void VisitRecordDeclaration(RecordDeclarationSyntax node)
        {
            VisitDeclaration(node);
            base.VisitRecordDeclaration(node);
        }        

        /// <summary>
        /// Shared by the class, struct, interface and record visits. It adds the declared type at
        /// its name, matches its braces, and folds from the end of the name to the end of the
        /// closing brace. For example, a name ending at 20 and a brace ending at 100 give
        /// Segment(20, 80). It does not visit children, so each caller runs its base visit
        /// afterwards. An exception skips the remaining steps but keeps whatever was already added.
        /// </summary>
        private void VisitDeclaration(TypeDeclarationSyntax node)
        {
            try
            {
                AddDeclaredSymbol(node, node.Identifier);
                AddMatchedTokens(node.OpenBraceToken, node.CloseBraceToken);
                foldingSegments.Add(new Segment(node.Identifier.Span.End, node.CloseBraceToken.Span.End - node.Identifier.Span.End));
            }
            catch { }
        }

        public override void VisitNamespaceDeclaration(NamespaceDeclarationSyntax node)
		{
            try
            {
                AddMatchedTokens(node.OpenBraceToken, node.CloseBraceToken);
                // Folds from the end of the namespace name through the closing brace. File-scoped
                // namespaces have a different syntax type and are not handled here.
                foldingSegments.Add(new Segment(node.Name.Span.End, node.CloseBraceToken.Span.End - node.Name.Span.End));
            }
            catch { }
            // The base visit sits outside the try, so the namespace's children are still walked
            // even if the fold step throws.
            base.VisitNamespaceDeclaration(node);
		}

        public override void VisitRegionDirectiveTrivia(RegionDirectiveTriviaSyntax node)
        {
            // Only pushed here. The fold and the group are built when the matching #endregion is
            // visited.
            regionStartStack.Push(node);
            base.VisitRegionDirectiveTrivia(node);
        }

        public override void VisitEndRegionDirectiveTrivia(EndRegionDirectiveTriviaSyntax node)
        {
            try
            {
                // Pairs with the most recent unmatched #region. When the stack is empty, Pop
                // throws and the catch drops the stray #endregion.
                var nodeStart = regionStartStack.Pop();
                // The fold starts where the #region directive ends and runs to the end of the
                // #endregion directive.
                foldingSegments.Add(new Segment(nodeStart.Span.End, node.Span.End - nodeStart.Span.End));
                // The group marks the full spans of both directives, so either directive can be
                // matched to the other.
                var group = new SegmentGroup();
                group.AddSegmentToGroup(new Segment(nodeStart.Span.Start, nodeStart.Span.Length));
                group.AddSegmentToGroup(new Segment(node.Span.Start, node.Span.Length));
                segmentGroups.Add(group);

            }
            catch { }
            base.VisitEndRegionDirectiveTrivia(node);
        }

        public override void VisitToken(SyntaxToken token)
        {
            // Runs for every token, including tokens inside directives and documentation comments.
            // This pairing is separate from AddMatchedTokens, so the same delimiters can produce a
            // group from each path.
            if (token.IsKind(SyntaxKind.OpenBraceToken) || token.IsKind(SyntaxKind.OpenBracketToken) || token.IsKind(SyntaxKind.OpenParenToken))
            {
                braceStartStack.Push(token);
            }
            else if (token.IsKind(SyntaxKind.CloseBraceToken) || token.IsKind(SyntaxKind.CloseBracketToken) || token.IsKind(SyntaxKind.CloseParenToken))
            {
                try
                {
                    // Pop on an empty stack throws, and the catch ignores a closer that has no
                    // opener.
                    var start = braceStartStack.Pop();
                    var group = new SegmentGroup();
                    group.AddSegmentToGroup(new Segment(start.Span.Start, start.Span.Length));
                    group.AddSegmentToGroup(new Segment(token.Span.Start, token.Span.Length));
                    segmentGroups.Add(group);
                }
                catch { };
            }
            // The base call walks the token's trivia, which is how directives become reachable.
            base.VisitToken(token);
        }



		public override void VisitConstructorDeclaration(ConstructorDeclarationSyntax node)
		{
            AddDeclaredSymbol(node, node.Identifier);
            base.VisitConstructorDeclaration(node);
		}

		public override void VisitBlock(BlockSyntax node)
		{
            try 
            {
                AddMatchedTokens(node.OpenBraceToken, node.CloseBraceToken);
                // A method body folds from just after the parameter list, so the signature stays
                // visible. For example, a list ending at 40 and a closing brace ending at 120 give
                // Segment(40, 80). Constructor, accessor, local function and statement blocks fold
                // from their opening brace instead.
                if (node.Parent is MethodDeclarationSyntax parent)
                {
                    var start = parent.ParameterList.Span.End;
                    foldingSegments.Add(new Segment(start, node.CloseBraceToken.Span.End - start));
                }
                else
                {
                    foldingSegments.Add(new Segment(node.OpenBraceToken.SpanStart, node.CloseBraceToken.Span.End - node.OpenBraceToken.SpanStart));
                }
            }
            catch { }
            base.VisitBlock (node);
		}

		public override void VisitAccessorList(AccessorListSyntax node)
		{
            try
            {
                AddMatchedTokens(node.OpenBraceToken, node.CloseBraceToken);
                // Folds the braces around get/set/init accessors, starting at the opening brace.
                foldingSegments.Add(new Segment(node.OpenBraceToken.SpanStart, node.CloseBraceToken.Span.End - node.OpenBraceToken.SpanStart));
            }
            catch { }
            base.VisitAccessorList(node);
        }

		public override void VisitVariableDeclarator (VariableDeclaratorSyntax node)
		{
            // Covers fields, locals, and other variable declarators, each placed at its
            // identifier.
            AddDeclaredSymbol(node, node.Identifier);
			base.VisitVariableDeclarator(node);
		}
		
		public override void VisitGenericName(GenericNameSyntax node)
		{
            try 
            { 
			    // Names that do not resolve to a single symbol (Symbol is null) are skipped. The
			    // position is the start of the whole generic name, but the text is only the
			    // identifier, so List<int> records "List".
			    var symbolInfo = model.GetSymbolInfo(node).Symbol;
                if (symbolInfo != null)
                {
                    symbols.Add(new CSSymbol(node.Span.Start, symbolInfo, node.Identifier.Text));
                }
            }
            catch { }
			base.VisitGenericName(node);
		}

        public override void VisitInterpolatedStringExpression(InterpolatedStringExpressionSyntax node)
        {
            try 
            {
                // The lengths come from the token text, so $" marks 2 characters at the start and
                // " marks 1 at the end. A $@" opener would mark 3.
                AddMatchedTokens(node.StringStartToken, node.StringEndToken, node.StringStartToken.Text.Length, node.StringEndToken.Text.Length);
            }
            catch { }
            base.VisitInterpolatedStringExpression(node);
        }


        public override void VisitIdentifierName (IdentifierNameSyntax node)
		{
            try 
            { 
                var symbolInfo = model.GetSymbolInfo(node).Symbol;
                if(symbolInfo != null)
                {
                    // An attribute name resolves to the attribute's constructor, so its containing
                    // symbol records the attribute class instead. Only a name that is the
                    // attribute's direct child takes this branch; a qualified name has a different
                    // parent.
                    if (node.Parent.IsKind(SyntaxKind.Attribute))
                        symbols.Add(new CSSymbol(node.Span.Start, symbolInfo.ContainingSymbol, node.Identifier.Text));
                    else
                        symbols.Add(new CSSymbol(node.Span.Start, symbolInfo, node.Identifier.Text));
                }
            }
            catch { }
			base.VisitIdentifierName(node);
		}

		public override void VisitLetClause(LetClauseSyntax node)
		{
            // A let clause declares a query range variable, recorded at its identifier.
            AddDeclaredSymbol(node, node.Identifier);
			base.VisitLetClause(node);
		}

		public override void VisitFromClause(FromClauseSyntax node)
		{
            // A from clause declares a query range variable, recorded at its identifier.
            AddDeclaredSymbol(node, node.Identifier);
			base.VisitFromClause(node);
		}

		public override void VisitMethodDeclaration(MethodDeclarationSyntax node)
		{
            AddDeclaredSymbol(node, node.Identifier);
			base.VisitMethodDeclaration(node);
		}

		/// <summary>
		/// Adds the symbol that the node declares, positioned at idToken and labelled with its
		/// text. If the model returns null the node is skipped, and any exception from the model is
		/// swallowed so the walk continues.
		/// </summary>
		private void AddDeclaredSymbol(CSharpSyntaxNode node, SyntaxToken idToken)
		{
            try
            {
                var symbolInfo = model.GetDeclaredSymbol(node);
                if (symbolInfo != null)
                {
                    symbols.Add(new CSSymbol(idToken.Span.Start, symbolInfo, idToken.Text));
                }
            }
            catch { }
		}

        /// <summary>
        /// Builds a group of two segments: startTokenLength characters from the start of
        /// startToken, and endTokenLength characters ending at the end of endToken. If either token
        /// is missing, as in incomplete code, no group is added.
        /// </summary>
        private void AddMatchedTokens(SyntaxToken startToken, SyntaxToken endToken, int startTokenLength = 1, int endTokenLength = 1)
        {
            if (startToken.IsMissing || endToken.IsMissing) return;
            var group = new SegmentGroup();
            group.AddSegmentToGroup(new Segment(startToken.SpanStart, startTokenLength));
            group.AddSegmentToGroup(new Segment(endToken.Span.End - endTokenLength, endTokenLength));
            segmentGroups.Add(group);
        }

        /// <summary>
        /// Returns on the first tag that names a known kind. Kinds that carry accessibility then
        /// pick a variant through GetAccessibility. For example, the tags ["Field","Private"] give
        /// FieldPrivate.
        /// </summary>
        internal static SymbolType GetSymbolType(IEnumerable<string> tags)
		{
            foreach(var tag in tags)
			{
				switch (tag)
				{
					case "Assembly":
                        return SymbolType.Assembly;
					case "File":
                        // When the tag list also contains "Visual Basic", File and Project map to
                        // module and namespace images; otherwise both map to the folder image.
                        return tags.Contains("Visual Basic") ? SymbolType.EditorAndVsImageModule : SymbolType.OpenFolder;
					case "Project":
                        return tags.Contains("Visual Basic") ? SymbolType.EditorAndVsImageNamespace : SymbolType.OpenFolder;
					// CSSymbol passes the Roslyn kind name, so every named type, including
					// structs, interfaces and enums, arrives as "NamedType" and gets a class icon.
					// The Structure, Interface and Enum cases apply only to tag lists that name
					// those kinds.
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
                    // Locals share the field icons. A local's accessibility is NotApplicable, so
                    // ["Local","NotApplicable"] reaches the default branch and gives FieldPublic.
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
                    // An unmatched tag moves the loop on to the next tag. Accessibility strings
                    // match no case, so ["Alias","Public"] ends in Unknown.
                    default: break;
				}
			}
			return SymbolType.Unknown;
		}

        /// <summary>
        /// Checks in the order Public, Protected, Internal, Private, so when several are present
        /// Public wins. Contains compares whole strings, so "ProtectedOrInternal" or
        /// "ProtectedAndInternal" match none of these and yield NotApplicable.
        /// </summary>
        private static Accessibility GetAccessibility(IEnumerable<string> tags)
        {
            if (tags.Contains("Public"))
            {
                return Accessibility.Public;
            }
            else if (tags.Contains("Protected"))
            {
                return Accessibility.Protected;
            }
            else if (tags.Contains("Internal"))
            {
                return Accessibility.Internal;
            }
            else if (tags.Contains("Private"))
            {
                return Accessibility.Private;
            }
            else
            {
                return Accessibility.NotApplicable;
            }
        }

        /// <summary>
        /// Wraps a Roslyn symbol as a SymbolBase. The type and the referenced item are fixed in the
        /// constructor, while the display name and the description are computed each time they are
        /// read.
        /// </summary>
        class CSSymbol : SymbolBase
        {
            private readonly ISymbol _symbol;
            private readonly SymbolType _type;
            private readonly object _referencedItem;
            /// <summary>
            /// Methods render as the return type, the base display name, and then the parameters in
            /// parentheses, with optional parameters shown in brackets together with their default
            /// value. If the base name is Add, int Add(int x, int y = 1) shows as "int Add (int x,
            /// [int y=1])". Each parameter is followed by ", ", and TrimEnd removes the final
            /// separator. Properties, fields, locals and parameters show their type before the
            /// name. Any other symbol uses its ToString.
            /// </summary>
            public override string DisplayName => _symbol is IMethodSymbol m ? $"{m.ReturnType.ToDisplayString(DisplayFormat)} {base.DisplayName} ({m.Parameters.Aggregate("", (a, p) => a + (p.IsOptional ? $"[{p.Type.ToDisplayString(DisplayFormat)} {p.Name}={p.ExplicitDefaultValue}]" : $"{p.Type.ToDisplayString(DisplayFormat)} {p.Name}") + ", ").TrimEnd(' ', ',')})" :
            _symbol is IPropertySymbol p1 ? $"{p1.Type.ToDisplayString(DisplayFormat)} {base.DisplayName}" :
            _symbol is IFieldSymbol f ? $"{f.Type.ToDisplayString(DisplayFormat)} {base.DisplayName}" :
            _symbol is ILocalSymbol l ? $"{l.Type.ToDisplayString(DisplayFormat)} {base.DisplayName}" :
            _symbol is IParameterSymbol param ? $"{param.Type.ToDisplayString(DisplayFormat)} {base.DisplayName}" :
            _symbol.ToString();

            public override SymbolType Type => _type;
            public override object ReferencedItem => _referencedItem;

            public override string Description
            {
                get
                {
                    try
                    {
                        // Wrapping the text in a Root element gives the parser exactly one
                        // top-level element, even when the symbol has no documentation text.
                        var xml = XElement.Parse("<Root>" + _symbol.GetDocumentationCommentXml() + "</Root>");
                        // SingleOrDefault throws when there is more than one summary element; the
                        // catch below then returns null. If there is no summary element at all,
                        // the result is also null.
                        var element = xml.Descendants("summary").SingleOrDefault();
                        if (element == null) { return null; }

                        var trimmed = element.Value.Trim();
                        // Collapses every run of whitespace to a single space, so a summary spread
                        // over indented lines reads as one line.
                        var clean = Regex.Replace(trimmed, @"\s+", " ");

                        return clean;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }

            /// <summary>
            /// The symbol name is passed as the name and is also the text whenever no text is
            /// given. A null symbol would fail on the Name access before the body runs.
            /// </summary>
            public CSSymbol(int startIndex, ISymbol symbol, string text = null) 
                : base(startIndex, symbol.Name, text ?? symbol.Name)
            {
                _symbol = symbol;
                // The tags are the kind name and the accessibility name, for example
                // ["Method","Public"], which GetSymbolType maps to MethodPublic.
                _type = GetSymbolType(new[] { symbol.Kind.ToString(), symbol.DeclaredAccessibility.ToString() });
                // The referenced item is the Roslyn symbol itself, so consumers can reach the full
                // semantic information.
                _referencedItem = symbol;
            }
        }
    }
}
