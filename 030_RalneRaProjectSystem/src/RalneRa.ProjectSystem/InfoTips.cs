/*
 * Walks a SQLite parse tree and passes each name, reference, alias, star and CTE it meets to one
 * shared SQLAnalysisContext, which collects symbols, folding ranges, syntax errors and caret-based
 * suggestions. Enter callbacks open scopes and the matching Exit callbacks close them, so
 * statements, subqueries, CTE scopes and chained selects nest on the context's scope stack in the
 * same order as the tree. The class is also the parser's error listener. SyntaxError records each
 * error and, when the caret lies on or just after the failing token, turns the parser's
 * expected-token set into keyword suggestions or missing column and table markers. VisitTerminal
 * remembers the last terminal seen, which SyntaxError uses to place that caret window at end of
 * input.
 */
using RalneRa.Engines.SQLite.Antlr;
using RalneRa.ProjectSystem;
using System;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using System.IO;
using RalneRa.ProjectSystem.Scripting;

namespace RalneRa.Lang.SQLite.ParseListeners
{
    // symbols and insights
    class SQLiteSymbolListener : SQLiteBaseListener, IAntlrErrorListener<IToken>
    {
        /// <summary>
        /// Every callback writes into this context, and its CaretPosition decides where insights
        /// and suggestions are produced.
        /// </summary>
        private readonly SQLAnalysisContext _analysis;
        private readonly Parser _parser;
        /// <summary>
        /// Most recent terminal visited, read by SyntaxError only when the error token is Eof.
        /// </summary>
        private ITerminalNode _lastNode;

        /// <summary>
        /// The parser is kept so VisitTerminal can ask for the tokens expected at the current
        /// state.
        /// </summary>
        public SQLiteSymbolListener(Parser parser, SQLAnalysisContext analysis, bool recordErrors)
        {
            _analysis = analysis;
            _parser = parser;
        }

        override public void ExitColumn_name_new(SQLiteParser.Column_name_newContext context)
        {
            _analysis.AddColumnNew(context);
        }

        override public void ExitCreate_table_stmt([NotNull] SQLiteParser.Create_table_stmtContext context)
        {
            // Only CREATE TABLE ... AS SELECT defines a global here, with its shape taken from the
            // select; a table declared with a column list is not handled in this callback.
            if (context.select_stmt() != null)
            {
                _analysis.DefineTabularGlobal(context.table_name_new(), context.select_stmt());
            }
        }

        override public void ExitColumn_name(SQLiteParser.Column_nameContext context)
        {
            // A column name inside a qualified column name may carry a table prefix. The last
            // argument is true when that qualified name is itself an expression.
            var qualified = context.Parent as SQLiteParser.Qualified_column_nameContext;

            if (qualified == null)
                _analysis.AddColumnRef(context);
            else
                _analysis.AddColumnQualifiableRef(context, qualified.table_name_ref(), qualified.Parent is SQLiteParser.ExprContext);
        }

        override public void ExitVariable_ref([NotNull] SQLiteParser.Variable_refContext context)
        {
            _analysis.ReferenceGlobal(context, "variable");
        }
      
        // table, function, window name references
        override public void ExitTable_function_name([NotNull] SQLiteParser.Table_function_nameContext context)
        {
            // A table-valued function name is recorded both as a function use and as a row source
            // keyed on its parent node; AliasSource later attaches the alias to that same parent.
            _analysis.AddFunction(context, null, context);
            _analysis.AddTableValuedFuncAsSource(context, context.Parent);
        }

        override public void ExitTable_name_ref(SQLiteParser.Table_name_refContext context)
        {
            _analysis.AddTabularRef(context, null, context);
        }

        override public void ExitWindow_name_def([NotNull] SQLiteParser.Window_name_defContext context)
        {
            // The definition is bound to the nearest enclosing select core found by FindParent.
            _analysis.AddWindowDefinition(context.FindParent<SQLiteParser.Select_coreContext>(), context);
        }

        override public void ExitWindow_name_ref([NotNull] SQLiteParser.Window_name_refContext context)
        {
            _analysis.AddWindowReference(context);

        }

        override public void ExitTable_name_db(SQLiteParser.Table_name_dbContext context)
        {
            bool exists = false;
            // The grandparent is checked for a DROP TABLE statement; exists is true only when its
            // EXISTS token is present, and false for every other statement.
            var dropTableStmtCtx = context.Parent?.Parent as SQLiteParser.Drop_table_stmtContext;
            if (dropTableStmtCtx != null)
            {
                exists = dropTableStmtCtx.K_EXISTS() != null;
            }
            if (context.Parent is SQLiteParser.Qualified_table_nameContext)
            {
                var qualifiedTableName = context.Parent as SQLiteParser.Qualified_table_nameContext;
                // A qualified table is keyed on the qualified node and carries its database prefix
                // text, or null if there is none; the last flag is true when the grandparent is an
                // UPDATE clause.
                _analysis.AddTabularSource(
                    qualifiedTableName,
                    qualifiedTableName?.database_name()?.GetText(),
                    context.GetText(),
                    exists,
                    true,
                    context.Parent.Parent is SQLiteParser.UpdateClauseContext);
            }
            else
            {
                _analysis.AddTabularSource(context, null, context.GetText(), exists, true, false);
            }
        }

        override public void ExitFunction_name(SQLiteParser.Function_nameContext context)
        {
            _analysis.AddFunction(context, null, context);
        }

        override public void ExitStar(SQLiteParser.StarContext context)
        {
            // The star is taken to sit directly in a result column; that column's table prefix,
            // null for a bare *, is passed with it.
            _analysis.AddStar(context, (context.Parent as SQLiteParser.Result_columnContext).table_name_ref());
        }

        override public void ExitColumn_alias(SQLiteParser.Column_aliasContext context)
        {
            _analysis.AddColumnAlias(context);
        }
        
        override public void ExitFunctionParameters([NotNull] SQLiteParser.FunctionParametersContext context)
        {
            // Insights are computed only for the parameter list that holds the caret. The
            // parameter index is the number of commas that start before the caret, e.g. for "f(a,
            // b" with the caret after b it is 1.
            if (context.IsSelected(_analysis.CaretPosition))
            {
                var functionContext = context.Parent as SQLiteParser.ExprContext;

                _analysis.SetInsights(functionContext.function_name(), context.COMMA().Where(c => c.Symbol.StartIndex < _analysis.CaretPosition).Count());
            }
        }

        override public void ExitResult_column(SQLiteParser.Result_columnContext context)
        {
            // Handles a dangling prefix such as "t." in a result column before the result is
            // registered.
            HandleMissingColumnNameIfNeeded(context);
            
            // Results are registered only when the column's great-grandparent is a select
            // statement; in any other nesting nothing is registered.
            var select_stmt_Context = context.Parent.Parent.Parent as SQLiteParser.Select_stmtContext;

            if (select_stmt_Context != null)
            {
                if (context.star() != null)
                {
                    _analysis.RegisterSelectStmtResult(context, context.star(), select_stmt_Context);
                }
                else if (context.expr() != null)
                {
                    // The result's name comes from, in order of preference, its alias, its column
                    // name, or the single column of a scalar subquery.
                    if (context.column_alias() != null)
                        _analysis.RegisterSelectStmtResult(context, context.column_alias(), select_stmt_Context);
                    else if (context.expr().qualified_column_name()?.column_name() != null)
                        _analysis.RegisterSelectStmtResult(context, context.expr().qualified_column_name().column_name(), select_stmt_Context);
                    else if (context.expr().subquery()?.select_stmt()?.select_core() != null && context.expr().subquery().select_stmt().select_core().selectClause() != null)
                    {
                        var columns = context.expr().subquery().select_stmt().select_core().selectClause().result_column();

                        // A scalar subquery must yield exactly one column. The error span length
                        // is Stop - Start + 1, so a column spanning 10..24 gives 15.
                        if (columns.Count() == 1)
                        {
                            _analysis.RegisterSelectStmtResult(context, columns.Single(), select_stmt_Context);
                        }
                        else
                        {
                            _analysis.AddSyntaxError(
                                new ErrorInfo(
                                    context.Start.StartIndex,
                                    context.Stop.StopIndex - context.Start.StartIndex + 1, 
                                    "Only one column is allowed when select evaluates to expression"));
                        }
                    }
                }
            }
        }

        override public void ExitCte_table_name(SQLiteParser.Cte_table_nameContext context)
        {
            // A CTE with an explicit column list is registered with that list; one without a list
            // is handled in ExitWith_clause_element, where the columns come from the subquery.
            if (context.table_name_new() != null && context.column_name_new().Count() > 0)
            {
                _analysis.AddCte(context.table_name_new(), context.column_name_new());
            }
        }

        override public void ExitWith_clause_element(SQLiteParser.With_clause_elementContext context)
        {
            if (context.subquery() != null
                && context.subquery().select_stmt() != null
                && context.cte_table_name() != null
                && context.cte_table_name().table_name_new() != null
                && context.cte_table_name().column_name_new().Count() == 0)
            {
                _analysis.AddCte(context.cte_table_name().table_name_new(), context.subquery().select_stmt());
            }
        }
        
        /// <summary>
        /// Each statement opens a symbol scope and an alias scope, and ExitSql_stmt closes both.
        /// </summary>
        override public void EnterSql_stmt(SQLiteParser.Sql_stmtContext context)
        {
            _analysis.BeginScope();
            _analysis.BeginAliasScope();
        }


        override public void ExitSql_stmt(SQLiteParser.Sql_stmtContext context)
        {
            // The folding range covers the statement from its first token's start to its last
            // token's stop, inclusive.
            _analysis.AddFoldingSegment(context.Start.StartIndex, context.Stop.StopIndex - context.Start.StartIndex + 1);
            _analysis.EndScope();
            _analysis.EndAliasScope();
            _analysis.AddFoldingSegment(context.Start.StartIndex, context.Stop.StopIndex - context.Start.StartIndex + 1);
        }

        override public void EnterSelect_stmt(SQLiteParser.Select_stmtContext context)
        {
            // Passes true only when the select is a subquery used as a table source.
            _analysis.BeginScope(context.Parent is SQLiteParser.Table_or_subqueryContext);
        }

        override public void ExitSelect_stmt(SQLiteParser.Select_stmtContext context)
        {
            _analysis.EndScope();
            // The scope is closed before CompleteSubquery is called.
            _analysis.CompleteSubquery(context);
        }

        override public void ExitTable_or_subquery(SQLiteParser.Table_or_subqueryContext context)
        {
            // A subquery in FROM is first registered as an anonymous source, so the alias below
            // can be attached to it.
            if (context.subquery() != null && context.subquery().select_stmt() != null)
            {
                _analysis.AddAnonymousTableSource(context.subquery().select_stmt());   
            }

            // The alias goes on the same node that was registered as the source: the qualified
            // name, the subquery's select statement, or this node itself for a table function.
            if (context.qualified_table_name() != null)
            {
                _analysis.AliasSource(context.qualified_table_name(), context.table_alias());
            }
            else if (context.subquery() != null)
            {
                _analysis.AliasSource(context.subquery().select_stmt(), context.table_alias());
            }
            else if (context.table_function_name() != null)
            {
                _analysis.AliasSource(context, context.table_alias());
                // Same parameter index rule as in ExitFunctionParameters: commas that start before
                // the caret are counted.
                if (context.IsSelected(_analysis.CaretPosition))
                {
                    _analysis.SetInsights(context.table_function_name(), context.COMMA().Where(c => c.Symbol.StartIndex < _analysis.CaretPosition).Count());
                }
            }
        }

        public override void EnterInsert_stmt(SQLiteParser.Insert_stmtContext context)
        {
            _analysis.BeginScope();
        }

        public override void ExitInsert_stmt(SQLiteParser.Insert_stmtContext context)
        {
            _analysis.EndScope();
        }

        public override void EnterUpdate_stmt(SQLiteParser.Update_stmtContext context)
        {
            _analysis.BeginScope();
        }

        public override void ExitUpdate_stmt(SQLiteParser.Update_stmtContext context)
        {
            _analysis.EndScope();
        }

        public override void EnterDelete_stmt(SQLiteParser.Delete_stmtContext context)
        {
            _analysis.BeginScope();
        }

        public override void ExitDelete_stmt(SQLiteParser.Delete_stmtContext context)
        {
            _analysis.EndScope();
        }

        public override void EnterSelect_core(SQLiteParser.Select_coreContext context)
        {
            // Only a select core that is one member of chained selects gets its own scope, opened
            // as visible to ancestors.
            if (context.Parent is SQLiteParser.Chained_selectsContext)
                _analysis.BeginScope(makeScopeVisibleToAnestors: true);
        }

        public override void ExitSelect_core(SQLiteParser.Select_coreContext context)
        {
            if (context.Parent is SQLiteParser.Chained_selectsContext)
                _analysis.EndScope();
        }

        public override void EnterInsert_dest(SQLiteParser.Insert_destContext context)
        {
            _analysis.BeginScope();
        }

        public override void ExitInsert_dest(SQLiteParser.Insert_destContext context)
        {
            _analysis.EndScope();
        }

        public override void EnterCteScope(SQLiteParser.CteScopeContext context)
        {
            _analysis.BeginScope();
        }

        public override void ExitCteScope(SQLiteParser.CteScopeContext context)
        {
            _analysis.EndScope();
            // Once the CTE scope closes, its CTEs are cleared from visibility.
            _analysis.ClearVisibleCtes();
        }

        public override void EnterSelectClause(SQLiteParser.SelectClauseContext context)
        {
            // Aliases defined in a select clause live only until the clause exits.
            _analysis.BeginAliasScope();
        }

        public override void ExitSelectClause(SQLiteParser.SelectClauseContext context)
        {
            _analysis.EndAliasScope();
        }

        public override void EnterChained_selects(SQLiteParser.Chained_selectsContext context)
        {
            // Chained selects share one alias scope around all their members.
            _analysis.BeginAliasScope();
        }

        public override void ExitChained_selects(SQLiteParser.Chained_selectsContext context)
        {
            _analysis.EndAliasScope();
        }

        public override void ExitQualified_column_name(SQLiteParser.Qualified_column_nameContext context)
        {
            HandleMissingColumnNameIfNeeded(context);
        }

        void HandleMissingColumnNameIfNeeded(ParserRuleContext context)
        {
            // Acts only on a rule that failed to parse and whose text ends in ".". A synthetic
            // context starting at the same token is registered as the prefix's table reference,
            // and a missing column is placed just past the dot, e.g. "t." at 7..8 marks position
            // 9.
            if (context.exception != null && context.GetText().EndsWith("."))
            {
                var missingColumnScope = new ParserRuleContext()
                {
                    Start = context.Start,
                };
                
                _analysis.AddTabularRef(missingColumnScope, null, missingColumnScope);
                _analysis.AddMissingColumnQualifiable(context.Stop.StopIndex + 1, true, missingColumnScope);
            }
        }
        
        public override void VisitTerminal(ITerminalNode node)
        {
            _lastNode = node;

            // Eof is excluded. The caret window includes the position just after the token, so
            // "SEL" at 5 matches caret positions 5 to 8.
            if (node.Symbol.Type != SQLiteLexer.Eof && _analysis.CaretPosition >= node.Symbol.StartIndex && _analysis.CaretPosition <= node.Symbol.StartIndex + node.Symbol.Text.Length)
            {
                // Expected tokens whose symbolic name starts with "K_" are offered as keywords
                // with the prefix removed, e.g. a name "K_FROM" is offered as "FROM".
                foreach (var a in _parser.GetExpectedTokens().ToIntegerList())
                {
                    _parser.Vocabulary.GetSymbolicName(a);
                    var vocabulary = _parser.Vocabulary.GetSymbolicName(a);

                    if(vocabulary != null && vocabulary.StartsWith("K_"))
                        _analysis.AddKeywordAlternative(node.Symbol.StartIndex, node.Symbol.Text, vocabulary.Substring(2));
                }
            }
        }

        public void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            // For an Eof token the text is replaced with an empty string, so the error span has
            // zero length.
            var text = offendingSymbol.Text;

            if (offendingSymbol.Type == SQLiteLexer.Eof)
                text = string.Empty;

            _analysis.AddSyntaxError(new ErrorInfo(offendingSymbol.StartIndex, text.Length, $"Syntax error: " + msg));

            int startOfToken = offendingSymbol.StartIndex;
            // At end of input, the window starts two characters past the last terminal, e.g. a
            // last token ending at 10 gives a start of 12.
            if (_lastNode != null && offendingSymbol.Type == SQLiteLexer.Eof)
            {
                startOfToken = _lastNode.Symbol.StopIndex + 2;
            }
            
            int endOfToken = offendingSymbol.StartIndex + text.Length;
            // The parser's current RuleContext at the error shows what kind of name was expected.
            var parser = recognizer as Parser;

            if (_analysis.CaretPosition >= startOfToken && _analysis.CaretPosition <= endOfToken)
            {
                foreach (var a in parser.GetExpectedTokens().ToIntegerList())
                {
                    parser.Vocabulary.GetSymbolicName(a);
                    var vocabulary = parser.Vocabulary.GetSymbolicName(a);

                    if (vocabulary != null && vocabulary.StartsWith("K_"))
                        _analysis.AddKeywordAlternative(offendingSymbol.StartIndex, text, vocabulary.Substring(2));
                    else if (vocabulary == "IDENTIFIER")
                    {
                        // When an identifier is expected, the rule context picks the marker: an
                        // expression gives a qualifiable column, a name under column_name gives a
                        // column, and table positions give a tabular source flagged true inside
                        // table_or_subquery.
                        if (parser.RuleContext is SQLiteParser.ExprContext)
                        {
                            _analysis.AddMissingColumnQualifiable(_analysis.CaretPosition, true, null);
                        }
                        else if (parser.RuleContext is SQLiteParser.Any_nameContext && parser.RuleContext.Parent is SQLiteParser.Column_nameContext)
                        {
                            _analysis.AddMissingColumn(_analysis.CaretPosition);
                        }
                        else if (parser.RuleContext is SQLiteParser.Insert_destContext ||
                                 parser.RuleContext is SQLiteParser.Qualified_table_nameContext ||
                                 parser.RuleContext is SQLiteParser.Table_or_subqueryContext ||
                                 (parser.RuleContext is SQLiteParser.Any_nameContext && parser.RuleContext.Parent is SQLiteParser.Table_name_dbContext))
                        {
                            _analysis.AddMissingTabularSource(_analysis.CaretPosition, parser.RuleContext is SQLiteParser.Table_or_subqueryContext);
                        }
                    }
                }
            }
        }
    }
}
