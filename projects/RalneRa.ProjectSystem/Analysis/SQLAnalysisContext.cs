using System;
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using RalneRa.Engines;
using RalneRa.ProjectSystem.Scopes;
using RalneRa.ProjectSystem.Symbols;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// The analysis of a SQL text as the parse listeners build it. Sources, references and definitions are collected per name scope
    /// (statement, query, subquery); when a scope ends, its references are resolved against its sources, and they go on to the
    /// scope around it (correlated subqueries) unless the scope was begun as visible to its ancestors (a query whose result is
    /// handed on, such as a part of a compound select).
    /// </summary>
    public class SQLAnalysisContext : Analysis
    {
        private readonly IEnumerable<CatalogItemBase> catalog;
        private readonly string defaultSchema;
        private readonly ISQLCodeSettings settings;
        private readonly Dictionary<RuleContext, SymbolBase> symbolsByContext = new();
        private readonly Dictionary<ParserRuleContext, ColumnInfo> definedColumns = new();
        private readonly List<(ParserRuleContext Select, ParserRuleContext Result, ParserRuleContext Name)> selectResults = new();
        private readonly Dictionary<ParserRuleContext, ColumnInfo[]> resultColumns = new();
        private readonly List<ITabularInfo> visibleCtes = new();
        private readonly List<ITabularInfo> globalTables = new();
        private readonly Dictionary<string, VariableSymbol> globals = new(StringComparer.OrdinalIgnoreCase);
        private readonly List<(ParserRuleContext Core, string Name, object Window)> windows = new();
        private readonly List<ParserRuleContext> windowReferences = new();
        private Scope scope = new(null, false);
        private AliasScope aliasScope = new(null);

        public SQLAnalysisContext(string input, int caretPosition, IEnumerable<CatalogItemBase> catalog, string defaultSchema, IdentifierService identifierService, ISQLCodeSettings settings)
            : base(input, caretPosition, identifierService)
        {
            this.catalog = catalog.ToArray();
            this.defaultSchema = defaultSchema;
            this.settings = settings;
        }

        public void BeginScope(bool makeScopeVisibleToAnestors = false) => scope = new Scope(scope, makeScopeVisibleToAnestors);

        public void EndScope()
        {
            var ended = scope;
            scope = ended.Parent ?? ended;
            foreach (var reference in ended.References)
                foreach (var source in ended.Sources)
                    reference.AddVisibleSourceSymbol(source);
            if (scope != ended && !ended.VisibleToAncestors)
                scope.References.AddRange(ended.References);
            if (scope.Parent == null)
                ResolveWindows();
        }

        public void BeginAliasScope() => aliasScope = new AliasScope(aliasScope);

        public void EndAliasScope()
        {
            var ended = aliasScope;
            aliasScope = ended.Parent ?? ended;
            foreach (var reference in ended.References)
                foreach (var alias in ended.Aliases)
                    reference.AddVisibleColumnAlias(alias);
            if (aliasScope != ended)
                aliasScope.Aliases.AddRange(ended.Aliases);
        }

        public void AddTabularSource(ParserRuleContext context, string schemaName, string name, bool optional, bool treatTVFsAsTables, bool inUpdate)
        {
            var source = NewSource(context.Start.StartIndex, Unquote(name), Unquote(schemaName), GetText(context), optional, treatTVFsAsTables, inUpdate);
            AddSource(context, source);
            AddSymbol(source);
        }

        public void AddMissingTabularSource(int position, bool treatTVFsAsTables)
        {
            AddSymbol(NewSource(position, "", null, "", true, treatTVFsAsTables, false));
        }

        public void AddTableValuedFuncAsSource(ParserRuleContext functionNameContext, RuleContext sourceContext)
        {
            if (symbolsByContext.TryGetValue(functionNameContext, out var function) && function.ReferencedItem is FunctionTabular tabular)
                AddSource(sourceContext, new TabularInlineSymbol(scope.Name, functionNameContext.Start.StartIndex, GetText(functionNameContext), tabular, SymbolType.TableValuedFunction));
        }

        public void AddAnonymousTableSource(ParserRuleContext selectContext)
        {
            AddSource(selectContext, new TabularInlineSymbol(scope.Name, selectContext.Start.StartIndex, "", NewTable("", GetResultColumns(selectContext)), SymbolType.TabularDynamic));
        }

        /// <summary>
        /// With an alias the source is seen only under the alias.
        /// </summary>
        public void AliasSource(ParserRuleContext sourceContext, ParserRuleContext aliasContext)
        {
            if (aliasContext == null || !symbolsByContext.TryGetValue(sourceContext, out var symbol) || !(symbol is TabularSourceBaseSymbol source) || source.Tabular == null)
                return;
            var alias = new TabularInlineSymbol(scope.Name, aliasContext.Start.StartIndex, aliasContext.Start.Text, source.Tabular.CloneAs(Unquote(aliasContext.Start.Text)), source.Type);
            scope.Sources.Remove(source);
            AddSource(sourceContext, alias);
            AddSymbol(alias);
        }

        public void AddTabularRef(ParserRuleContext context, ParserRuleContext schemaContext, ParserRuleContext nameContext)
        {
            var name = nameContext.Start;
            AddReference(context, new TabularRefSymbol(Unquote(schemaContext?.GetText()), defaultSchema, scope.Name, name.StartIndex, Unquote(name.Text), name.Text));
        }

        public void AddColumnRef(ParserRuleContext context)
        {
            AddReference(context, new ColumnRefSymbol(scope.Name, context.Start.StartIndex, Unquote(context.Start.Text), context.Start.Text));
        }

        public void AddColumnQualifiableRef(ParserRuleContext context, ParserRuleContext qualifierContext, bool offerFunctions)
        {
            AddColumnQualifiable(context, context.Start.StartIndex, Unquote(context.Start.Text), context.Start.Text, qualifierContext, offerFunctions);
        }

        public void AddMissingColumn(int position)
        {
            AddReference(null, new ColumnRefSymbol(scope.Name, position, "", ""));
        }

        public void AddMissingColumnQualifiable(int position, bool offerFunctions, ParserRuleContext qualifierContext)
        {
            AddColumnQualifiable(null, position, "", "", qualifierContext, offerFunctions);
        }

        public void AddStar(ParserRuleContext context, ParserRuleContext qualifierContext)
        {
            AddReference(context, new StarSymbol(scope.Name, context.Start.StartIndex, GetSymbol(qualifierContext) as TabularRefSymbol));
        }

        public void AddColumnNew(ParserRuleContext context)
        {
            var column = definedColumns[context] = new ColumnInfo(Unquote(context.Start.Text), "");
            AddSymbol(new AdHocSymbol(context.Start.StartIndex, column, column.Name, context.Start.Text, Array.Empty<string>(), SymbolType.Column));
        }

        public void AddColumnAlias(ParserRuleContext context)
        {
            aliasScope.Aliases.Add(new ColumnInfo(Unquote(context.Start.Text), ""));
        }

        public void AddFunction(ParserRuleContext context, ParserRuleContext schemaContext, ParserRuleContext nameContext)
        {
            var function = new FunctionSymbol(nameContext.Start.StartIndex, Unquote(nameContext.Stop?.Text ?? nameContext.Start.Text), Unquote(schemaContext?.GetText()), GetText(nameContext), catalog, defaultSchema);
            symbolsByContext[context] = function;
            AddSymbol(function);
        }

        public void SetInsights(ParserRuleContext functionNameContext, int parameterIndex)
        {
            if (GetSymbol(functionNameContext)?.ReferencedItem is IFunctionInfo function)
                Insight = new InsightInfo(new[] { function }, parameterIndex, function);
        }

        public void AddKeywordAlternative(int position, string text, string keyword)
        {
            AddAutocompletionAlternative(new Alternative(SymbolType.Keyword, position, settings?.FormatterKeywordCase == FormatterKeywordCase.Lowercase ? keyword.ToLower() : keyword, text));
        }

        public void AddCte(ParserRuleContext nameContext, IEnumerable<ParserRuleContext> columnContexts)
        {
            AddCte(nameContext, columnContexts.Select(c => definedColumns[c]).ToArray());
        }

        public void AddCte(ParserRuleContext nameContext, ParserRuleContext selectContext)
        {
            AddCte(nameContext, GetResultColumns(selectContext));
        }

        public void ClearVisibleCtes() => visibleCtes.Clear();

        /// <summary>
        /// A table the script creates (a select's result or the given columns), seen by the statements after it.
        /// </summary>
        public void DefineTabularGlobal(ParserRuleContext nameContext, ParserRuleContext selectContext)
        {
            DefineTabularGlobal(nameContext, GetResultColumns(selectContext));
        }

        public void DefineTabularGlobal(ParserRuleContext nameContext, IEnumerable<ParserRuleContext> columnContexts)
        {
            DefineTabularGlobal(nameContext, columnContexts.Select(c => definedColumns[c]).ToArray());
        }

        /// <summary>
        /// Defines a name of the given kind (variable, cursor) for the rest of the script; a second definition is an error.
        /// </summary>
        public void DefineGlobal(ParserRuleContext context, string kind)
        {
            var name = context.Start.Text;
            var symbol = new VariableSymbol(new VariableInfo(name, null), context.Start.StartIndex, name, null);
            if (globals.TryGetValue(kind + name, out var defined))
                symbol.SetRedefinitionError(Input.Take(defined.StartIndex).Count(c => c == '\n') + 1);
            else
                globals[kind + name] = symbol;
            AddSymbol(symbol);
        }

        /// <summary>
        /// References a name the script defines, or a variable of the catalog (the script's parameters and the data context's names).
        /// </summary>
        public void ReferenceGlobal(ParserRuleContext context, string kind)
        {
            var name = context.Start.Text;
            var names = globals.Where(g => g.Key.StartsWith(kind)).Select(g => g.Value.Name)
                .Concat(kind == "variable" ? catalog.GetVariables().Select(v => v.Name) : Enumerable.Empty<string>()).ToArray();
            var item = globals.TryGetValue(kind + name, out var defined) ? defined.ReferencedItem
                : kind == "variable" ? catalog.GetVariables().FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(v.Name, name.Substring(1), StringComparison.OrdinalIgnoreCase)) : null;
            AddSymbol(new VariableSymbol(item, context.Start.StartIndex, name, names));
        }

        public void AddWindowDefinition(ParserRuleContext coreContext, ParserRuleContext nameContext)
        {
            var window = new object();
            windows.Add((coreContext, Unquote(nameContext.Start.Text), window));
            AddSymbol(new WindowSymbol(window, nameContext.Start.StartIndex, nameContext.Start.Text, windows.Select(w => w.Name)));
        }

        public void AddWindowReference(ParserRuleContext context) => windowReferences.Add(context);

        public void RegisterSelectStmtResult(ParserRuleContext resultContext, ParserRuleContext nameContext, ParserRuleContext selectContext)
        {
            selectResults.Add((selectContext, resultContext, nameContext));
        }

        /// <summary>
        /// Fixes the result columns of a select whose scope has ended (its stars are resolved by then).
        /// </summary>
        public void CompleteSubquery(ParserRuleContext selectContext)
        {
            foreach (var result in selectResults.Where(r => r.Select == selectContext))
                resultColumns[result.Result] = GetColumns(result.Name);
        }

        public void ProcessBracketMatchSymbols(ParserRuleContext context, int openingType, int closingType)
        {
            var opened = new Stack<IToken>();
            foreach (var token in (context.children ?? new List<IParseTree>()).OfType<ITerminalNode>().Select(n => n.Symbol))
            {
                if (token.Type == openingType)
                    opened.Push(token);
                else if (token.Type == closingType && opened.Count > 0)
                    AddMatchedBrackets(opened.Pop().StartIndex, token.StartIndex);
            }
        }

        public void ProcessBracketsInTerminal(IToken token, char opening, char closing)
        {
            if (token.Text.Length > 1 && token.Text[0] == opening && token.Text[token.Text.Length - 1] == closing)
                AddMatchedBrackets(token.StartIndex, token.StopIndex);
        }

        private TabularSourceSymbol NewSource(int position, string name, string schemaName, string text, bool optional, bool treatTVFsAsTables, bool inUpdate)
        {
            var source = new TabularSourceSymbol(scope.Name, position, name, schemaName, text, catalog, visibleCtes, globalTables, optional, treatTVFsAsTables, inUpdate, defaultSchema);
            if (settings?.AutoAliasTables == true)
                source.EnableAliasCompletion(scope.Sources.Select(s => s.Name).ToArray());
            return source;
        }

        private void AddSource(RuleContext context, TabularSourceBaseSymbol source)
        {
            symbolsByContext[context] = source;
            if (source.Tabular != null)
                scope.Sources.Add(source);
        }

        private void AddReference(ParserRuleContext context, RefSymbolBase reference)
        {
            if (context != null)
                symbolsByContext[context] = reference;
            scope.References.Add(reference);
            AddSymbol(reference);
        }

        private void AddColumnQualifiable(ParserRuleContext context, int position, string name, string text, ParserRuleContext qualifierContext, bool offerFunctions)
        {
            var column = new ColumnRefQualifiableSymbol(scope.Name, position, name, text, GetSymbol(qualifierContext) as TabularRefSymbol,
                offerFunctions ? catalog.GetScalarFunctions() : Enumerable.Empty<FunctionScalar>());
            AddReference(context, column);
            aliasScope.References.Add(column);
        }

        private void AddCte(ParserRuleContext nameContext, ColumnInfo[] columns)
        {
            var cte = NewTable(Unquote(nameContext.Start.Text), columns);
            AddSymbol(new TabularInlineSymbol(scope.Name, nameContext.Start.StartIndex, nameContext.Start.Text, cte, SymbolType.CommonTableExpression)
            {
                IsRedefinitionError = visibleCtes.Any(c => string.Equals(c.Name, cte.Name, StringComparison.OrdinalIgnoreCase))
            });
            visibleCtes.Add(cte);
        }

        private void DefineTabularGlobal(ParserRuleContext nameContext, ColumnInfo[] columns)
        {
            var table = NewTable(Unquote(nameContext.Start.Text), columns);
            globalTables.Add(table);
            AddSymbol(new TabularInlineSymbol(scope.Name, nameContext.Start.StartIndex, nameContext.Start.Text, table, SymbolType.Table));
        }

        private ColumnInfo[] GetResultColumns(ParserRuleContext selectContext) =>
            selectResults.Where(r => r.Select == selectContext).SelectMany(r => resultColumns.TryGetValue(r.Result, out var columns) ? columns : GetColumns(r.Name)).ToArray();

        private ColumnInfo[] GetColumns(ParserRuleContext nameContext)
        {
            if (resultColumns.TryGetValue(nameContext, out var columns))
                return columns;
            if (GetSymbol(nameContext) is StarSymbol star)
                return star.IncludedColumns.Select(c => new ColumnInfo(c.Name, c.TypeName)).ToArray();
            return new[] { new ColumnInfo(Unquote(nameContext.Start.Text), (GetSymbol(nameContext)?.ReferencedItem as ColumnInfo)?.TypeName ?? "") };
        }

        private void ResolveWindows()
        {
            foreach (var reference in windowReferences)
            {
                var name = Unquote(reference.Start.Text);
                var window = windows.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase) && IsWithin(reference, w.Core)).Window;
                AddSymbol(new WindowSymbol(window, reference.Start.StartIndex, reference.Start.Text, windows.Select(w => w.Name).ToArray()));
            }
            windowReferences.Clear();
        }

        private static bool IsWithin(RuleContext context, RuleContext ancestor)
        {
            for (var parent = context.Parent; parent != null; parent = parent.Parent)
                if (parent == ancestor) return true;
            return false;
        }

        private SymbolBase GetSymbol(ParserRuleContext context) => context != null && symbolsByContext.TryGetValue(context, out var symbol) ? symbol : null;

        private static TableInfo NewTable(string name, IEnumerable<ColumnInfo> columns) => new TableInfo("", name, null, columns);

        private string GetText(ParserRuleContext context) =>
            context.Stop == null || context.Stop.StopIndex < context.Start.StartIndex ? context.Start.Text : Input.Substring(context.Start.StartIndex, context.Stop.StopIndex - context.Start.StartIndex + 1);

        private static string Unquote(string identifier) =>
            identifier != null && identifier.Length > 1 && "\"[`".Contains(identifier[0]) && "\"]`".Contains(identifier[identifier.Length - 1])
                ? identifier.Substring(1, identifier.Length - 2)
                : identifier;

        private class Scope(Scope parent, bool visibleToAncestors)
        {
            public Scope Parent { get; } = parent;
            public bool VisibleToAncestors { get; } = visibleToAncestors;
            public NameScope Name { get; } = new(parent?.Name);
            public List<TabularSourceBaseSymbol> Sources { get; } = new();
            public List<RefSymbolBase> References { get; } = new();
        }

        private class AliasScope(AliasScope parent)
        {
            public AliasScope Parent { get; } = parent;
            public List<ColumnInfo> Aliases { get; } = new();
            public List<ColumnRefQualifiableSymbol> References { get; } = new();
        }
    }
}
