using System.IO;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Scripting;

namespace RalneRa.Lang.MsSql.Listeners
{
    // symbols and insights of T-SQL, as SQLiteSymbolListener for the SQLite grammar
    class MsSymbolListener : tsqlBaseListener, IAntlrErrorListener<IToken>
    {
        private readonly SQLAnalysisContext _analysis;
        private readonly Parser _parser;
    
        public MsSymbolListener(Parser parser, SQLAnalysisContext analysis)
        {
            _analysis = analysis;
            _parser = parser;
        }

        // statements see only their own sources
        public override void EnterSql_clause(tsqlParser.Sql_clauseContext context)
        {
            _analysis.BeginScope(makeScopeVisibleToAnestors: true);
            _analysis.BeginAliasScope();
        }

        public override void ExitSql_clause(tsqlParser.Sql_clauseContext context)
        {
            _analysis.EndScope();
            _analysis.EndAliasScope();
            _analysis.ClearVisibleCtes();
            if (context.Stop != null && context.Stop.StopIndex >= context.Start.StartIndex)
                _analysis.AddFoldingSegment(context.Start.StartIndex, context.Stop.StopIndex - context.Start.StartIndex + 1);
        }

        public override void EnterSelect_statement(tsqlParser.Select_statementContext context)
        {
            _analysis.BeginScope();
        }

        public override void ExitSelect_statement(tsqlParser.Select_statementContext context)
        {
            _analysis.EndScope();
            _analysis.CompleteSubquery(context);
            var into = (context.query_expression()?.query_specification()?.table_name_new());
            if (into != null)
                _analysis.DefineTabularGlobal(into, context);
        }

        // the parts of a union see only their own sources
        public override void EnterQuery_specification(tsqlParser.Query_specificationContext context)
        {
            if (context.Parent is tsqlParser.UnionContext)
                _analysis.BeginScope(makeScopeVisibleToAnestors: true);
        }

        public override void ExitQuery_specification(tsqlParser.Query_specificationContext context)
        {
            if (context.Parent is tsqlParser.UnionContext)
                _analysis.EndScope();
        }

        public override void EnterSelect_list(tsqlParser.Select_listContext context)
        {
            _analysis.BeginAliasScope();
        }

        public override void ExitSelect_list(tsqlParser.Select_listContext context)
        {
            _analysis.EndAliasScope();
        }

        public override void ExitSelect_list_elem(tsqlParser.Select_list_elemContext context)
        {
            if (!(context.Parent?.Parent?.Parent?.Parent is tsqlParser.Select_statementContext select))
                return;
            var name = (ParserRuleContext)context.star() ?? (ParserRuleContext)context.column_alias() ?? context.expression()?.full_column_name()?.column_name();
            if (name != null)
                _analysis.RegisterSelectStmtResult(context, name, select);
        }

        public override void ExitFull_table_name(tsqlParser.Full_table_nameContext context)
        {
            if (context.table == null)
                return;
            var statement = context.Parent?.Parent;
            if (context.Parent is tsqlParser.Ddl_objectContext && (statement as tsqlParser.Update_statementContext)?.from_clause() != null
                || context.Parent?.Parent is tsqlParser.Dml_table_sourceContext && (statement?.Parent as tsqlParser.Delete_statementContext)?.from_clause() != null)
            {
                // UPDATE/DELETE alias FROM table alias
                _analysis.AddTabularRef(context, context.schema, context.table);
                return;
            }
            _analysis.AddTabularSource(context, context.schema?.GetText(), context.table.GetText(),
                (context.Parent as tsqlParser.Drop_tableContext)?.K_EXISTS() != null, false, statement is tsqlParser.Update_statementContext);
        }

        public override void ExitVariable_tbl_source(tsqlParser.Variable_tbl_sourceContext context)
        {
            _analysis.AddTabularSource(context, null, context.GetText(), false, false, context.Parent?.Parent is tsqlParser.Update_statementContext);
        }

        public override void ExitTable_source_item(tsqlParser.Table_source_itemContext context)
        {
            var alias = context.as_table_alias()?.table_alias();
            if (context.table_name_with_hint() != null)
                _analysis.AliasSource(context.table_name_with_hint().full_table_name(), alias);
            else if (context.variable_tbl_source() != null)
                _analysis.AliasSource(context.variable_tbl_source(), alias);
            else if (context.derived_table()?.subquery()?.select_statement() is { } select)
            {
                _analysis.AddAnonymousTableSource(select);
                _analysis.AliasSource(select, alias);
            }
            else if (context.function_call()?.func_proc_name() is { } function)
            {
                _analysis.AddTableValuedFuncAsSource(function, context);
                _analysis.AliasSource(context, alias);
            }
        }

        public override void ExitFunction_call(tsqlParser.Function_callContext context)
        {
            if (context.func_proc_name() == null)
                return;
            _analysis.AddFunction(context.func_proc_name(), context.func_proc_name().schema, context.func_proc_name());
            if (_analysis.CaretPosition > context.LR_BRACKET().Symbol.StartIndex && (context.RR_BRACKET() == null || _analysis.CaretPosition <= context.RR_BRACKET().Symbol.StartIndex))
            {
                _analysis.SetInsights(context.func_proc_name(), context.expression_list()?.COMMA().Count(c => c.Symbol.StartIndex < _analysis.CaretPosition) ?? 0);
            }
        }

        public override void ExitTable_name_ref(tsqlParser.Table_name_refContext context)
        {
            _analysis.AddTabularRef(context, (context.Parent as tsqlParser.Table_nameContext)?.schema, context);
        }

        public override void ExitColumn_name(tsqlParser.Column_nameContext context)
        {
            if (context.Parent is tsqlParser.Full_column_nameContext qualified)
                _analysis.AddColumnQualifiableRef(context, qualified.table_name()?.table_name_ref(), qualified.Parent is tsqlParser.ExpressionContext);
            else
                _analysis.AddColumnRef(context);
        }

        public override void ExitStar(tsqlParser.StarContext context)
        {
            _analysis.AddStar(context, (context.Parent as tsqlParser.Select_list_elemContext)?.table_name()?.table_name_ref());
        }

        public override void ExitColumn_alias(tsqlParser.Column_aliasContext context)
        {
            if (context.Parent is tsqlParser.Select_list_elemContext)
                _analysis.AddColumnAlias(context);
        }

        public override void ExitColumn_name_new(tsqlParser.Column_name_newContext context)
        {
            _analysis.AddColumnNew(context);
        }

        public override void ExitColumn_list_cte(tsqlParser.Column_list_cteContext context)
        {
            _analysis.AddCte(((tsqlParser.Common_table_expressionContext)context.Parent).table_name_new(), context.column_name_new());
        }

        public override void ExitCommon_table_expression(tsqlParser.Common_table_expressionContext context)
        {
            if (context.column_list_cte() == null && context.select_statement() != null)
                _analysis.AddCte(context.table_name_new(), context.select_statement());
        }

        public override void ExitCreate_table(tsqlParser.Create_tableContext context)
        {
            _analysis.DefineTabularGlobal(context.table_name_new(), context.column_def_table_constraint().Select(c => c.column_definition()?.column_name_new()).Where(c => c != null));
        }

        public override void ExitDeclare_statement(tsqlParser.Declare_statementContext context)
        {
            if (context.variable_tbl_def() != null)
                _analysis.DefineTabularGlobal(context.variable_tbl_def(), context.table_type_definition().column_def_table_constraint().Select(c => c.column_definition()?.column_name_new()).Where(c => c != null));
        }

        public override void ExitVariable_def(tsqlParser.Variable_defContext context)
        {
            _analysis.DefineGlobal(context, "variable");
        }

        public override void ExitVariable_ref(tsqlParser.Variable_refContext context)
        {
            _analysis.ReferenceGlobal(context, "variable");
        }

        public override void ExitCursor_name_def(tsqlParser.Cursor_name_defContext context)
        {
            _analysis.DefineGlobal(context, "cursor");
        }

        public override void ExitCursor_name_ref(tsqlParser.Cursor_name_refContext context)
        {
            _analysis.ReferenceGlobal(context, "cursor");
        }

        public override void VisitTerminal(ITerminalNode node)
        {
            if (node.Symbol.Type != TokenConstants.EOF && _analysis.CaretPosition >= node.Symbol.StartIndex && _analysis.CaretPosition <= node.Symbol.StopIndex + 1)
                AddKeywordAlternatives(_parser, node.Symbol.StartIndex, node.Symbol.Text);
        }

        public void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            var text = offendingSymbol.Type == TokenConstants.EOF ? string.Empty : offendingSymbol.Text;
            _analysis.AddSyntaxError(new ErrorInfo(offendingSymbol.StartIndex, text.Length, "Syntax error: " + msg));

            // the caret after the token before the offending one, up to the end of the offending one
            var parser = (Parser)recognizer;
            var tokens = (ITokenStream)parser.InputStream;
            var previous = offendingSymbol.TokenIndex > 0 ? tokens.Get(offendingSymbol.TokenIndex - 1) : null;
            if (_analysis.CaretPosition < (previous?.StopIndex + 1 ?? offendingSymbol.StartIndex) || _analysis.CaretPosition > offendingSymbol.StartIndex + text.Length)
                return;

            if (_analysis.CaretPosition >= offendingSymbol.StartIndex)
                AddKeywordAlternatives(parser, offendingSymbol.StartIndex, text);
            if (!parser.GetExpectedTokens().Contains(tsqlParser.ID))
                return;

            if (previous?.Type == tsqlParser.DOT && previous.TokenIndex > 0)
            {
                // qualifier.|
                var qualifier = new ParserRuleContext { Start = tokens.Get(previous.TokenIndex - 1) };
                _analysis.AddTabularRef(qualifier, null, qualifier);
                _analysis.AddMissingColumnQualifiable(_analysis.CaretPosition, true, qualifier);
            }
            else if (parser.RuleContext is tsqlParser.Table_sourceContext || parser.RuleContext is tsqlParser.Table_source_itemContext
                     || parser.RuleContext is tsqlParser.Ddl_objectContext || parser.RuleContext is tsqlParser.Dml_table_sourceContext)
            {
                _analysis.AddMissingTabularSource(_analysis.CaretPosition, !(parser.RuleContext is tsqlParser.Ddl_objectContext || parser.RuleContext is tsqlParser.Dml_table_sourceContext));
            }
            else if (parser.RuleContext is tsqlParser.Select_list_elemContext || parser.RuleContext is tsqlParser.ExpressionContext
                     || parser.RuleContext is tsqlParser.PredicateContext || parser.RuleContext is tsqlParser.Update_elemContext)
            {
                _analysis.AddMissingColumnQualifiable(_analysis.CaretPosition, true, null);
            }
        }

        private void AddKeywordAlternatives(Parser parser, int position, string text)
        {
            foreach (var type in parser.GetExpectedTokens().ToIntegerList())
            {
                var name = parser.Vocabulary.GetSymbolicName(type);
                if (name != null && name.StartsWith("K_"))
                    _analysis.AddKeywordAlternative(position, text, name.Substring(2));
            }
        }
    }
}
