/*
 * Walks a Visual Basic syntax tree to find calls and object creations that contain a caret offset,
 * and builds parameter-hint data for them. The constructor takes the semantic model and caret
 * offset, and GetInsight returns whatever SetInsights last stored, or null if nothing qualified.
 * Both visit overrides check the caret against the node's span, resolve a symbol through the
 * semantic model, and hand it to SetInsights with the argument list. The base visit runs after
 * each check, so a nested call holding the caret overwrites the result of the call around it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace RalneRa.ProjectSystem.CodeAnalysis
{
    public class TreeWalkerInsightsVB : VisualBasicSyntaxWalker
    {
        /// <summary>
        /// Null until SetInsights accepts a node; each later match replaces it.
        /// </summary>
        private InsightInfo insightInfo;
        private readonly int caretPosition;

        private readonly SemanticModel _model;

        /// <summary>
        /// StructuredTrivia depth makes the walker also descend into structured trivia such as
        /// directives.
        /// </summary>
        public TreeWalkerInsightsVB(SemanticModel model, int caretPosition)
            : base(SyntaxWalkerDepth.StructuredTrivia)
        {
            _model = model;
            this.caretPosition = caretPosition;
        }

        public InsightInfo GetInsight()
        {
            return insightInfo;
        }

        private bool IsCaretOnNode(SyntaxNode node)
        {
            // The end is inclusive: with span start 10 and length 5, carets 10 through 15 all
            // count as on the node.
            if (caretPosition >= node.Span.Start && caretPosition <= node.Span.Start + node.Span.Length)
                return true;

            return false;
        }

        public override void VisitObjectCreationExpression(ObjectCreationExpressionSyntax node)
        {
            // An object creation written without parentheses has a null ArgumentList and gets no
            // insight.
            if (node.ArgumentList != null && IsCaretOnNode(node))
            {
                try
                {
                    // Any exception from resolving or building signatures is swallowed, leaving
                    // the previous insight untouched.
                    var typeInfo = _model.GetSymbolInfo(node);
                    SetInsights(typeInfo, node.ArgumentList);
                }
                catch
                {
                }
            }

            base.VisitObjectCreationExpression(node);
        }

        public override void VisitInvocationExpression(InvocationExpressionSyntax node)
        {
            if (IsCaretOnNode(node))
            {
                try
                {
                    // The invoked expression is resolved, not the whole invocation.
                    var type = _model.GetSymbolInfo(node.Expression);
                    SetInsights(type, node.ArgumentList);
                }
                catch
                {
                }
            }

            base.VisitInvocationExpression(node);
        }

        internal static SymbolDisplayFormat DisplayFormat => SymbolDisplayFormat.MinimallyQualifiedFormat;

        private void SetInsights(SymbolInfo symbolInfo, ArgumentListSyntax argumentList)
        {
            try
            {
                // Builds one signature from a method symbol. The doc comment XML is wrapped in a
                // Root element before parsing, and the summary and param texts are read from it.
                // Defaulted parameters are shown as "name=value". When removeExtFirstParam is
                // true, an extension method's first parameter, the receiver, is skipped.
                Func<IMethodSymbol, bool, IFunctionInfo> createFuncScalar = (symbol, removeExtFirstParam) =>
                {
                    var root = XElement.Parse($"<Root>{symbol.GetDocumentationCommentXml(CultureInfo.CurrentCulture)}</Root>");
                    // More than one summary element, or repeated param names below, throws and is
                    // absorbed by the outer catch, so no insight is stored.
                    var comment = root.Descendants("summary").SingleOrDefault()?.Value.Trim();
                    var paramDescriptions = root.Descendants("param").ToDictionary(p => (string)p.Attribute("name"), p => p.Value);
                    return new CSFunctionInfo(
                                symbol.Name,
                                comment,
                                symbol.Parameters.Skip(symbol.IsExtensionMethod && removeExtFirstParam ? 1 : 0)
                                        .Select(p => new CSParameterInfo(
                                                p.HasExplicitDefaultValue
                                                        ? $"{p.Name}={p.ExplicitDefaultValue}"
                                                        : p.Name,
                                                paramDescriptions.ContainsKey(p.Name)
                                                        ? paramDescriptions[p.Name]
                                                        : null,
                                                p.Type.ToDisplayString(DisplayFormat),
                                                p.HasExplicitDefaultValue))
                                        .ToArray(),
                                symbol.ReturnType.Name);
                };
                // Fallback when neither branch assigns a name; a new Guid differs on every call.
                object scalarFuncDescription = Guid.NewGuid();
                IFunctionInfo[] signatures = { };
                // The active argument index is the number of commas before the caret: for "(a, b|"
                // it is 1.
                var argCount = argumentList.ChildTokens().Where(t => t.Text == "," && t.SpanStart < caretPosition).Count();

                // With candidates, every candidate method that passes the filter becomes a
                // signature, and the extension receiver is kept.
                if (symbolInfo.CandidateSymbols.Count() > 0)
                {
                    scalarFuncDescription = symbolInfo.CandidateSymbols.First().Name + symbolInfo.CandidateSymbols.First().ContainingType.MetadataName;
                    // Only public methods, or methods of a type named UserScript in the global
                    // namespace (empty name), are offered.
                    signatures = symbolInfo.CandidateSymbols
                                            .OfType<IMethodSymbol>()
                                            .Where(
                                                m => m.DeclaredAccessibility == Accessibility.Public
                                                     || (m.ContainingType.Name == "UserScript" && m.ContainingNamespace.Name == ""))
                                            .Select(s => createFuncScalar(s, false))
                                            .ToArray();
                }
                else if (symbolInfo.Symbol is IMethodSymbol mis)
                {
                    // With a resolved method, every same-named method of its containing type is
                    // listed as an overload.
                    scalarFuncDescription = symbolInfo.Symbol.Name + symbolInfo.Symbol.ContainingType.MetadataName;
                    signatures = symbolInfo.Symbol.ContainingType
                                            .GetMembers()
                                            .OfType<IMethodSymbol>()
                                            .Where(m => m.Name == mis.Name && m.Kind == mis.Kind)
                                            .Where(
                                                m => m.DeclaredAccessibility == Accessibility.Public
                                                     || (m.ContainingType.Name == "UserScript" && m.ContainingNamespace.Name == ""))
                                            .Select(s => createFuncScalar(s, mis.MethodKind == MethodKind.ReducedExtension))
                                            .ToArray();

                }

                if (signatures != null)
                {
                    // The caret must be past the start of the argument list, which begins at the
                    // opening parenthesis.
                    if (caretPosition > argumentList.Span.Start)
                    {
                        // With a closing parenthesis the caret must lie before it; when the last
                        // token has empty text, the caret may sit at the list's end.
                        if (argumentList.ChildTokens().Last().Text == ")" && caretPosition < argumentList.Span.End ||
                            argumentList.ChildTokens().Last().Text =="" && caretPosition <= argumentList.Span.End)
                        {

                            insightInfo = new InsightInfo(signatures, argCount, scalarFuncDescription);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
