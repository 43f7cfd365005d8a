/*
 * Pretty-prints T-SQL by walking a parse tree with this listener and recording a replacement text
 * for each token in a TokenStreamRewriter over the same token stream. VisitTerminal first gives
 * every token its keyword-cased text, with or without a leading space. Exit handlers for clauses
 * then rewrite selected tokens again through NewlineBefore, which prefixes a line break and as
 * many tabs as the current level. Enter handlers raise level and the matching Exit handlers lower
 * it, so the order of NewlineBefore and level-- inside an Exit decides whether a token sits at the
 * inner or the outer depth. GetFormatted returns the rewritten text once the walk is done.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

using Environment = System.Environment;
using System.Linq;
using RalneRa.ProjectSystem;

namespace RalneRa.Lang.MsSql.Listeners
{
    class MsFormatterListener : tsqlBaseListener
    {
        /// <summary>
        /// Current indent depth in tabs; every increment has a matching decrement under the same
        /// condition, so it returns to zero after a full walk.
        /// </summary>
        int level = 0;
   
        private readonly BufferedTokenStream _tokens;
        private readonly int caretPosition;
        private readonly FormatterKeywordCase formatterKeywordCase;

        /// <summary>
        /// A later Replace on the same token supersedes an earlier one, which is what lets Exit
        /// handlers override the spacing already set by VisitTerminal.
        /// </summary>
        public TokenStreamRewriter _rewriter;

        public MsFormatterListener(BufferedTokenStream tokens, int caretPosition, FormatterKeywordCase formatterKeywordCase)
        {
            this._tokens = tokens;
            this.caretPosition = caretPosition;
            this.formatterKeywordCase = formatterKeywordCase;
            _rewriter = new TokenStreamRewriter(tokens);
        }

        /// <summary>
        /// Subqueries raise the depth so their clauses indent one tab further than the enclosing
        /// statement.
        /// </summary>
        public override void EnterSubquery([NotNull] tsqlParser.SubqueryContext context)
        {
            level++;
        }     
       
        public override void ExitSubquery([NotNull] tsqlParser.SubqueryContext context)
        {
            level--;
        }
        
        /// <summary>
        /// Runs after the select list has exited and restored level, so these keywords start lines
        /// at the enclosing depth; SELECT is skipped when it is the first token of the input, so
        /// output does not open with a line break.
        /// </summary>
        public override void ExitQuery_specification([NotNull] tsqlParser.Query_specificationContext context)
        {
            if (GetPrecedingToken(context.Start) != null) 
                NewlineBefore(context.K_SELECT().Symbol); 
            if (context.K_WHERE() != null) 
                NewlineBefore(context.K_WHERE().Symbol); 
            if (context.K_GROUP() != null) 
                NewlineBefore(context.K_GROUP().Symbol); 
            if (context.K_HAVING() != null) 
                NewlineBefore(context.K_HAVING().Symbol); 
        }
        
        public override void EnterSelect_list(tsqlParser.Select_listContext context)
        {
            level++;
        }
        
        /// <summary>
        /// The first column gets its newline while level is still raised, so columns sit one tab
        /// deeper than SELECT, e.g. SELECT at 0 tabs and columns at 1.
        /// </summary>
        public override void ExitSelect_list(tsqlParser.Select_listContext context)
        {
            NewlineBefore(context.Start);
            level--;
        }

        public override void EnterSearch_condition(tsqlParser.Search_conditionContext context)
        {
            // Only the condition directly under a query's WHERE or HAVING is indented; nested
            // conditions keep the current depth.
            if (context.Parent is tsqlParser.Query_specificationContext)
                level++;
        }
        
        public override void ExitSearch_condition(tsqlParser.Search_conditionContext context)
        {
            if (context.Parent is tsqlParser.Query_specificationContext)
            {
                NewlineBefore(context.Start);
                level--;
            }
        }

        public override void ExitDelete_statement(tsqlParser.Delete_statementContext context)
        {
            if (context.K_WHERE() != null) 
                NewlineBefore(context.K_WHERE().Symbol); 
        }

        /// <summary>
        /// The target is put on its own line, then SET, then the same target token is rewritten
        /// with level raised by one; because the last replacement wins, the target ends one tab
        /// deeper than the current depth.
        /// </summary>
        public override void ExitUpdate_statement([NotNull] tsqlParser.Update_statementContext context)
        {
            if (context.ddl_object() != null)
                NewlineBefore(context.ddl_object().Start);
            NewlineBefore(context.K_SET().Symbol);
            if (context.ddl_object() != null)
            {
                level++;
                NewlineBefore(context.ddl_object().Start);
                level--;
            }

            if (context.K_WHERE() != null) 
                NewlineBefore(context.K_WHERE().Symbol); 
        }

        public override void EnterRowset_function_limited(tsqlParser.Rowset_function_limitedContext context)
        {
            level++;
        }
        
        public override void ExitRowset_function_limited(tsqlParser.Rowset_function_limitedContext context)
        {
            NewlineBefore(context.Start);
            level--;
        }
        
        /// <summary>
        /// Each SET assignment starts a line one tab deeper than the enclosing statement.
        /// </summary>
        public override void EnterUpdate_elem(tsqlParser.Update_elemContext context)
        {
            level++;
        }
        
        public override void ExitUpdate_elem(tsqlParser.Update_elemContext context)
        {
            NewlineBefore(context.Start);
            level--;
        }

        public override void EnterSearch_condition_list(tsqlParser.Search_condition_listContext context)
        {
            level++;
        }
        
        public override void ExitSearch_condition_list(tsqlParser.Search_condition_listContext context)
        {
            NewlineBefore(context.Start);
            level--;
        }

        public override void EnterCommon_table_expression(tsqlParser.Common_table_expressionContext context)
        {
            level++;
        }
        
        public override void ExitCommon_table_expression(tsqlParser.Common_table_expressionContext context)
        {
            level--;
        }

        public override void EnterFrom_clause([NotNull] tsqlParser.From_clauseContext context)
        {
            level++;
        }
        
        /// <summary>
        /// The first table source is placed while level is raised and FROM only after it is
        /// lowered, so at top level FROM starts a line with no tab and the first table follows on
        /// the next line with one tab.
        /// </summary>
        public override void ExitFrom_clause(tsqlParser.From_clauseContext context)
        {
            NewlineBefore(context.table_source().First().Start);
            level--;
            NewlineBefore(context.K_FROM().Symbol);
        }

        public override void EnterGroup_by_item(tsqlParser.Group_by_itemContext context)
        {
            level++;
        }
        
        public override void ExitGroup_by_item(tsqlParser.Group_by_itemContext context)
        {
            NewlineBefore(context.Start);
            level--;
        }

        public override void EnterOrder_by_clause([NotNull] tsqlParser.Order_by_clauseContext context)
        {
            level++;
        }
        
        /// <summary>
        /// Same order as FROM: the first ordering expression is indented one tab under ORDER.
        /// </summary>
        public override void ExitOrder_by_clause([NotNull] tsqlParser.Order_by_clauseContext context)
        {
            NewlineBefore(context.order_by_expression().First().Start);
            level--;
            NewlineBefore(context.K_ORDER().Symbol);
        }
        
        public override void EnterFunction_call([NotNull] tsqlParser.Function_callContext context)
        {
            level++;
        }
        
        public override void ExitFunction_call([NotNull] tsqlParser.Function_callContext context)
        {
            level--;
            // Rewrites the opening bracket as its bare text, dropping the space VisitTerminal
            // added, so COUNT ( * ) prints as COUNT(*).
            if (context.LR_BRACKET() != null)
                _rewriter.Replace(context.LR_BRACKET().Symbol, context.LR_BRACKET().Symbol.Text);
        }
        
        /// <summary>
        /// Each join starts a new line at the current depth.
        /// </summary>
        public override void ExitJoin_part(tsqlParser.Join_partContext context)
        {
            NewlineBefore(context.Start);
        }     
        
        public override void EnterCase_expr(tsqlParser.Case_exprContext context)
        {
            level++;
        }     

        /// <summary>
        /// WHEN and ELSE branches are placed one tab deeper, then level is lowered so CASE and END
        /// line up at the outer depth.
        /// </summary>
        public override void ExitCase_expr(tsqlParser.Case_exprContext context)
        {
            context.K_WHEN().ToList().ForEach(w =>
            {
                NewlineBefore(w.Symbol);
            });
            if (context.K_ELSE() != null)
            {
                NewlineBefore(context.K_ELSE().Symbol);
            }
            
            level--;
            NewlineBefore(context.K_CASE().Symbol);
            NewlineBefore(context.K_END().Symbol);
        }

        /// <summary>
        /// Returns the token immediately before the given one in the stream, or null for the first
        /// token, which callers use to detect the start of input.
        /// </summary>
        private IToken GetPrecedingToken(IToken token)
        {
            if (token.TokenIndex == 0) return null;
            return _tokens.Get(token.TokenIndex - 1);
        }
        
        public override void ExitSql_clause([NotNull] tsqlParser.Sql_clauseContext context)
        {
            // Nested clauses and the first clause of the file start a line at the current depth;
            // later top-level clauses are preceded by a blank line written as two CRLF pairs with
            // no indentation, and nothing is inserted when the clause starts the input.
            if (GetPrecedingToken(context.Start) != null)
                if (!(context.Parent is tsqlParser.Tsql_fileContext file) || file.sql_clause().First() == context)
                    NewlineBefore(context.Start);
                else
                    _rewriter.Replace(context.Start, "\r\n\r\n" + GetText(context.Start));
        }
        
        public override void VisitTerminal([NotNull] ITerminalNode node)
        {
            var prev = GetPrecedingToken(node.Symbol);
            // A space goes before each token except the first, any token after '.' or '(', a later
            // token of a comparison operator such as the '=' of '>=', EOF, and '.', ';', ',' or
            // ')'; e.g. t . col , x becomes t.col, x.
            if (prev != null && prev.Text != "." &&  prev.Text != "(" && !(node.Parent is tsqlParser.Comparison_operatorContext && node.Parent.GetChild(0) != node) && node.Symbol.Type != TokenConstants.EOF && node.Symbol.Text != "." && node.Symbol.Text != ";" && node.Symbol.Text != "," && node.Symbol.Text != ")")  
                _rewriter.Replace(node.Symbol, " " + GetText(node.Symbol));
            else
                _rewriter.Replace(node.Symbol, GetText(node.Symbol));
            prev = node.Symbol;
        }

        /// <summary>
        /// Meant to be called after the tree walk; returns the whole token stream with all
        /// replacements applied.
        /// </summary>
        public string GetFormatted()
        {
            return _rewriter.GetText();
        }

        private void NewlineBefore(IToken token)
        {
            // Prefixes the platform newline and one tab per level, e.g. level 2 gives a newline
            // plus two tabs; any leading space from VisitTerminal is lost because this replacement
            // supersedes it.
            _rewriter.Replace(token, Environment.NewLine + "".PadRight(level, '\t') + GetText(token));
        }

        private string GetText(IToken token)
        {
            string val;
            if (token.Type != TokenConstants.EOF)
            {
                val = token.Text;
                // Keywords are recognised by lexer symbolic names starting with K_ and recased per
                // the setting; any other setting keeps the original case, and non-keyword tokens
                // are never recased.
                var symbolicName = tsqlLexer.DefaultVocabulary.GetSymbolicName(token.Type);
                if (symbolicName?.StartsWith("K_") == true)
                {
                    if (formatterKeywordCase == FormatterKeywordCase.Lowercase)
                        val = val.ToLower();
                    else if (formatterKeywordCase == FormatterKeywordCase.Uppercase)
                        val = val.ToUpper();
                }
            }
            else
            {
                // EOF maps to empty text so the end-of-file marker does not appear in the output.
                val = string.Empty;
            }

            return val;
        }
    }   
}
