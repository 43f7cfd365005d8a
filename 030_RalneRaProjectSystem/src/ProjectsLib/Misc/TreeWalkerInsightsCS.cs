/*
 * Builds parameter-hint data for the C# call, constructor initializer, object creation or
 * attribute that holds a caret offset, using a Roslyn semantic model. Each visit override checks
 * whether the caret lies in the node, resolves its symbol and passes it with a wrapped argument
 * list to SetInsights. SetInsights gathers the matching overloads through GetSymbolFunctions and
 * GetFunctionInfo, counts the commas before the caret to get the active argument, and stores an
 * InsightInfo. Because each override calls the base visit after its own check, a nested call that
 * holds the caret is visited later and overwrites the outer one's result. Run Visit on the tree
 * before calling GetInsightInfo.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using RalneRa.ProjectSystem.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;
using System.Text;
using System.Xml.Linq;

namespace RalneRa.ProjectSystem.CodeAnalysis
{
    public class TreeWalkerInsightsCS : CSharpSyntaxWalker
    {
        // inherits from SyntaxWalker so we can walk a tree of nodes

        // declare variable we plan on returning back to the calling code.
        private InsightInfo insightInfo;

        // variable to capture current position of cursor pointer
        private readonly int caretPosition;

        // compiler object 
        private readonly SemanticModel model;


        // pass for internally to determine the layout of the methodSignature in our tooltip built later in code.
        internal static SymbolDisplayFormat DisplayFormat
        {
            get
            {
                // Parameter types are rendered with this format, which drops namespaces where it
                // can, so a parameter of type System.String shows as "string".
                return SymbolDisplayFormat.MinimallyQualifiedFormat;
            }
        }

        // Preload information when we initialize tree walker.
        public TreeWalkerInsightsCS(SemanticModel model, int caretPosition, bool insightsOnly = false) : base(SyntaxWalkerDepth.StructuredTrivia)
        {
            // set passed variables to local scope, happens every time a new treewalker is initialized. 
            this.model = model;
            // The caret must be an absolute character offset into the same text the model's syntax
            // tree was parsed from. The base depth of StructuredTrivia also makes the walker
            // descend into structured trivia such as documentation comments.
            this.caretPosition = caretPosition;
        }


        // method to return the results of the walk to the calling code.
        public InsightInfo GetInsightInfo()
        {
            // Stays null when no visited node held the caret or no overloads were found.
            return this.insightInfo;
        }

        // Overrides we need to implement to properly walk the node tree
        public override void VisitConstructorInitializer(ConstructorInitializerSyntax node)
        {
            if (node.ArgumentList != null && IsCaretOnNode(node))
            {
                try
                {
                    var symbolInfo = model.GetSymbolInfo(node);
                    this.SetInsights(symbolInfo, new ArgumentListSyntaxWrapper(node.ArgumentList));
                }
                catch { }
            }

            // Visiting children after the check lets an inner call inside these arguments replace
            // this result.
            base.VisitConstructorInitializer(node);
        }

        public override void VisitObjectCreationExpression(ObjectCreationExpressionSyntax node)
        {
            if (node.ArgumentList != null && IsCaretOnNode(node))
            {
                try
                {
                    var symbolInfo = model.GetSymbolInfo(node);
                    this.SetInsights(symbolInfo, new ArgumentListSyntaxWrapper(node.ArgumentList));
                }
                catch { }
            }

            base.VisitObjectCreationExpression(node);
        }

        public override void VisitInvocationExpression(InvocationExpressionSyntax node)
        {
            if (node.ArgumentList != null && IsCaretOnNode(node))
            {
                try
                {
                    // Looks up the invoked expression rather than the whole invocation node.
                    var symbolInfo = model.GetSymbolInfo(node.Expression);
                    this.SetInsights(symbolInfo, new ArgumentListSyntaxWrapper(node.ArgumentList));
                }
                catch { }
            }

            base.VisitInvocationExpression(node);
        }

        public override void VisitAttribute(AttributeSyntax node)
        {
            if (node.ArgumentList != null && IsCaretOnNode(node))
            {
                try
                {
                    var symbolInfo = model.GetSymbolInfo(node);
                    // Attributes take a different wrapper because their argument list is a
                    // different syntax type.
                    this.SetInsights(symbolInfo, new AttributeArgumentListSyntaxWrapper(node.ArgumentList));
                }
                catch { }
            }

            base.VisitAttribute(node);
        }

        // test if where editor caret is on actual node
        private bool IsCaretOnNode(CSharpSyntaxNode node)
        {
            // Both ends are inclusive: for a span starting at 10 with length 5, offsets 10 through
            // 15 match, so a caret just after the last character still counts.
            return caretPosition >= node.Span.Start &&
                   caretPosition <= node.Span.Start + node.Span.Length;
        }

        private void SetInsights(SymbolInfo symbolInfo, IArgumentListWrapper argumentList)
        {
            try
            {
                var funcs = this.GetSymbolFunctions(symbolInfo);
                object id = this.GenerateInsightId(symbolInfo);
                // The active argument index is the number of commas before the caret, so in
                // "Foo(a, b|)" one comma gives index 1.
                var argumentIndex = argumentList.ChildTokens
                    .Where(t => t.Text == "," && t.SpanStart < caretPosition)
                    .Count();
                // For "Foo(a)" with the list spanning 3 to 6, carets 4 and 5 are accepted. Caret 3
                // is refused, and so is 6 while ")" is present. Without a close paren, a caret at
                // the list end is still accepted.
                if (funcs.Length > 0
                    && caretPosition > argumentList.ArgumentListSpan.Start
                    && (string.IsNullOrEmpty(argumentList.CloseParenToken.Text) || caretPosition < argumentList.ArgumentListSpan.End)
                    && (!string.IsNullOrEmpty(argumentList.CloseParenToken.Text) || caretPosition <= argumentList.ArgumentListSpan.End))
                {
                    this.insightInfo = new InsightInfo(funcs, argumentIndex, id);
                }
            }
            catch { }
        }

        private IFunctionInfo GetFunctionInfo(IMethodSymbol symbol, bool removeExtFirstParam)
        {
            // The doc XML is wrapped in a root element so that empty or multi-element
            // documentation still parses.
            var xmlDoc = XElement.Parse("<Root>" + symbol.GetDocumentationCommentXml() + "</Root>");
            var summary = xmlDoc.Descendants("summary").SingleOrDefault()?.Value.Trim();
            var paramDescriptions = xmlDoc.Descendants("param").ToDictionary(p => (string)p.Attribute("name"), p => p.Value);

            string name, returnType;

            // Constructors are shown under their type's name with no return type.
            if (symbol.MethodKind == MethodKind.Constructor)
            {
                name = symbol.ContainingType.Name;
                returnType = string.Empty;
            }
            else
            {
                name = symbol.Name;

                // Generic return types are rebuilt from simple names, so Dictionary<string, int>
                // becomes "Dictionary<String, Int32>". The Remove call trims the trailing ", "
                // left by the loop.
                if (symbol.ReturnType is INamedTypeSymbol nt && nt.TypeArguments.Length > 0)
                {
                    StringBuilder sb = new StringBuilder(symbol.ReturnType.Name);
                    sb.Append("<");
                    nt.TypeArguments.ForEach(ta => sb.Append(ta.Name + ", "));
                    sb.Remove(sb.Length - 2, 2);
                    sb.Append(">");
                    returnType = sb.ToString();
                }
                else
                    returnType = symbol.ReturnType.Name;
            }

            // For an extension method called in reduced form, the receiver parameter is hidden
            // from the list.
            var sourceParams = symbol.Parameters.Skip(symbol.IsExtensionMethod && removeExtFirstParam ? 1 : 0);
            // A parameter with a default shows as "name=value", for example "count=10"; a null
            // default gives "count=".
            var parameters = sourceParams.Select(p => new CSParameterInfo(p.HasExplicitDefaultValue ? string.Format("{0}={1}", p.Name, p.ExplicitDefaultValue) : p.Name,
                                                                            paramDescriptions.ContainsKey(p.Name) ? paramDescriptions[p.Name] : null,
                                                                            p.Type.ToDisplayString(DisplayFormat), p.HasExplicitDefaultValue)) // Generate final strings
                           .ToArray();
            return new CSFunctionInfo(name, summary, parameters, returnType);
        }

        private object GenerateInsightId(SymbolInfo symbolInfo)
        {
            // Calls to the same-named method of the same type get equal ids, while the Guid
            // fallback differs on every call.
            if (symbolInfo.CandidateSymbols.Count() > 0)
                return symbolInfo.CandidateSymbols.First().Name + symbolInfo.CandidateSymbols.First().ContainingType?.MetadataName;

            if (symbolInfo.Symbol is IMethodSymbol)
                return symbolInfo.Symbol.Name + symbolInfo.Symbol.ContainingType.MetadataName;

            return Guid.NewGuid();
        }

        private IFunctionInfo[] GetSymbolFunctions(SymbolInfo symbolInfo)
        {
            if (symbolInfo.CandidateSymbols.Count() > 0)
            {
                // When the call did not bind to one method, only the candidates are listed. They
                // are kept if public, or if declared in a type named UserScript in the global
                // namespace, whose namespace name is empty.
                return symbolInfo.CandidateSymbols.OfType<IMethodSymbol>().Where(m => m.DeclaredAccessibility == Accessibility.Public || (m.ContainingType.Name == "UserScript" && m.ContainingNamespace.Name == "")).Select(s => GetFunctionInfo(s, false)).ToArray();
            }

            switch (symbolInfo.Symbol)
            {
                case IMethodSymbol mis:
                    // On a bound call, every same-named method in the containing type is listed as
                    // an overload. A ReducedExtension call, as in x.Ext(), drops each overload's
                    // first parameter.
                    var annotatableMethodType = mis.MethodKind == MethodKind.ReducedExtension;
                    return symbolInfo.Symbol.ContainingType.GetMembers().OfType<IMethodSymbol>().Where(m => m.Name == mis.Name && m.Kind == mis.Kind).Where(m => m.DeclaredAccessibility == Accessibility.Public || (m.ContainingType.Name == "UserScript" && m.ContainingNamespace.Name == "")).Select(s => GetFunctionInfo(s, annotatableMethodType)).ToArray();
            }
            // Other symbols, such as properties or unresolved names with no candidates, give an
            // empty array, and SetInsights then records nothing.
            return Array.Empty<IFunctionInfo>();
        }
    }
}
