/*
 * Reformats SQLite text by walking its parse tree and rewriting each token's text in a
 * TokenStreamRewriter over the original token stream. Each terminal first gets a single leading
 * space or none, and its keyword case is set. Clause exit handlers then replace chosen tokens with
 * a newline plus tabs. Because the rewriter keeps only the last replacement made for a token,
 * these later replacements win. A level counter, raised on clause entry and lowered on exit, sets
 * the tab depth. GetFormatted returns the result after the walk, and the walk also records which
 * token holds the caret.
 */
using System;
using System.Linq;
using RalneRa.Engines.SQLite.Antlr;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using static RalneRa.Engines.SQLite.Antlr.SQLiteParser;

namespace RalneRa.Lang.SQLite.ParseListeners
{
    internal class FormatterListener : SQLiteBaseListener
    {
        /// <summary>
        /// Current indentation depth in tabs used by NewlineBefore; every handler that raises it
        /// has a matching exit handler that lowers it under the same test.
        /// </summary>
        private int level = 0;

        /// <summary>
        /// The stream the rewriter wraps, used to look up the token just before a given one.
        /// </summary>
        private readonly BufferedTokenStream _tokens;
	    /// <summary>
	    /// Character offset in the source whose containing token VisitTerminal records.
	    /// </summary>
	    private readonly int caretPosition;

		private readonly RalneRa.ProjectSystem.FormatterKeywordCase formatterKeywordCase;


        /// <summary>
        /// Collects every pending text replacement; its text is the formatted output.
        /// </summary>
        public TokenStreamRewriter _rewriter;

        public FormatterListener(BufferedTokenStream tokens, int caretPosition, RalneRa.ProjectSystem.FormatterKeywordCase formatterKeywordCase)
        {
            this._tokens = tokens;
			this.caretPosition = caretPosition;
			this.formatterKeywordCase = formatterKeywordCase;
            this._rewriter = new TokenStreamRewriter(tokens);
        }

		/// <summary>
		/// Index of the token that contains the caret.
		/// </summary>
		private int currentTokenIndex;

		/// <summary>
		/// Distance of the caret from that token's first character.
		/// </summary>
		private int _currentTokenOffset = 0;

        public override void EnterExpr([NotNull] ExprContext context)
        {
            // Only expressions directly under a select core add a level, the same test ExitExpr
            // uses to lower it.
            var parent = context.Parent as Select_coreContext;
            if (parent != null)
            {
                level++;
            }
        }

        public override void ExitExpr([NotNull] ExprContext context)
        {
            var parent = context.Parent as Select_coreContext;
            if (parent != null)
            {
                level--;
            }

            // VisitTerminal already gave a function call's opening parenthesis a leading space,
            // and replacing it with its bare text removes that space, so "count (x)" comes out as
            // "count(x)".
            if (context.function_name() != null)
            {
                _rewriter.Replace(context.OPEN_PAR().Symbol, context.OPEN_PAR().Symbol.Text);
            }
        }

        public override void EnterSubquery([NotNull] SubqueryContext context)
        {
            level++;
        }

        public override void ExitSubquery([NotNull] SubqueryContext context)
        {
            this.NewlineBefore(context.select_stmt().Start);
            level--;
        }

        public override void EnterSelectClause([NotNull] SelectClauseContext context)
        {
            level++;
        }

        public override void ExitSelectClause([NotNull] SelectClauseContext context)
        {
            // The first result column goes on a new line at the raised level, and SELECT is then
            // placed at the outer level, so from level 0 the columns get one tab and SELECT none.
            this.NewlineBefore(context.result_column().First().Start);
            level--;

            // The first token of the stream gets no newline, so the output does not start with a
            // line break.
            if(GetPrecedingToken(context.Start) != null)
            {
                this.NewlineBefore(context.K_SELECT().Symbol);
            }
        }

        public override void EnterUpdateClause([NotNull] UpdateClauseContext context)
        {
            level++;
        }

        public override void ExitUpdateClause([NotNull] UpdateClauseContext context)
        {
            this.NewlineBefore(context.qualified_table_name().Start);
            level--;
        }

        public override void EnterSetClause([NotNull] SetClauseContext context)
        {
            level++;
        }

        public override void ExitSetClause([NotNull] SetClauseContext context)
        {
            // SET items take their new lines as each item exits at the raised level; here only SET
            // itself is put back at the outer level.
            level--;
            this.NewlineBefore(context.K_SET().Symbol);
        }

        public override void EnterWhereClause([NotNull] WhereClauseContext context)
        {
            level++;
        }

        public override void ExitWhereClause([NotNull] WhereClauseContext context)
        {
            // Body and keyword are indented one level apart: from level 0, the condition follows a
            // newline and one tab, while WHERE follows a newline with no tab.
            this.NewlineBefore(context.expr().Start);
            level--;
            this.NewlineBefore(context.K_WHERE().Symbol);
        }

        public override void EnterFromClause([NotNull] FromClauseContext context)
        {
            level++;
        }

        public override void ExitFromClause([NotNull] FromClauseContext context)
        {
            // The join clause starts on its own line one level deeper than FROM.
            this.NewlineBefore(context.join_clause().Start);
            level--;

            this.NewlineBefore(context.K_FROM().Symbol);
        }

        public override void EnterGroupByClause([NotNull] GroupByClauseContext context)
        {
            level++;
        }

        public override void ExitGroupByClause([NotNull] GroupByClauseContext context)
        {
            this.NewlineBefore(context.expr().First().Start);
            level--;
            
            this.NewlineBefore(context.K_GROUP().Symbol);
        }

        public override void EnterHavingClause([NotNull] HavingClauseContext context)
        {
            level++;
        }

        public override void ExitHavingClause([NotNull] HavingClauseContext context)
        {
            this.NewlineBefore(context.expr().Start);
            level--;
            this.NewlineBefore(context.K_HAVING().Symbol);
        }

        public override void EnterOrderByClause([NotNull] OrderByClauseContext context)
        {
            level++;
        }

        public override void ExitOrderByClause([NotNull] OrderByClauseContext context)
        {
            this.NewlineBefore(context.ordering_term().First().Start);
            level--;

            this.NewlineBefore(context.K_ORDER().Symbol);
        }

        public override void EnterLimitClause([NotNull] LimitClauseContext context)
        {
            level++;
        }

        public override void ExitLimitClause([NotNull] LimitClauseContext context)
        {
            this.NewlineBefore(context.expr().Start);
            level--;

            this.NewlineBefore(context.K_LIMIT().Symbol);
        }

        public override void EnterOffsetClause([NotNull] OffsetClauseContext context)
        {
            level++;
        }

        public override void ExitOffsetClause([NotNull] OffsetClauseContext context)
        {
            this.NewlineBefore(context.expr().Start);
            level--;

            this.NewlineBefore(context.K_OFFSET().Symbol);
        }

        
        public override void EnterFunctionParameters([NotNull] FunctionParametersContext context)
        {
            level++;
        }
        
        public override void ExitFunctionParameters([NotNull] FunctionParametersContext context)
        {
            level--;
        }


        /// <summary>
        /// Each join operator starts a new line at the current level.
        /// </summary>
        public override void ExitJoin_operator([NotNull] Join_operatorContext context)
        {
            this.NewlineBefore(context.Start);
        }
        
        public override void ExitCaseExpr([NotNull] CaseExprContext context)
        {
            // This runs after the body has exited and lowered the level again, so CASE and END,
            // the context's last token, sit at the surrounding level.
            this.NewlineBefore(context.Start);
            this.NewlineBefore(context.Stop);
        }
        
        public override void EnterCaseBody([NotNull] CaseBodyContext context)
        {
            // Lines started while the body is open are indented one tab deeper than CASE.
            level++;
        }
        
        public override void ExitCaseBody([NotNull] CaseBodyContext context)
        {
            level--;
        }
        
        public override void ExitCaseItem([NotNull] CaseItemContext context)
        {
            this.NewlineBefore(context.Start);
        }
        
        public override void ExitCaseElseItem([NotNull] CaseElseItemContext context)
        {
            this.NewlineBefore(context.Start);
        }


	    public override void ExitSetClauseItem([NotNull] SetClauseItemContext context)
	    {
		    this.NewlineBefore(context.Start);
	    }

        /// <summary>
        /// Returns the token directly before the given one in the buffered stream, or null for the
        /// token at index 0.
        /// </summary>
        private IToken GetPrecedingToken(IToken token)
        {
            var indexOfToken = token.TokenIndex;
            if(indexOfToken == 0)
            {
                return null;
            }
            
            return _tokens.Get((indexOfToken - 1));
        }


	    public override void ExitSql_stmt([NotNull] Sql_stmtContext context)
	    {
		    var prevToken = GetPrecedingToken(context.Start);
		    // A statement that follows a semicolon starts after a blank line. This exits after the
		    // statement's inner clauses, so this replacement of its first token overrides any
		    // newline and tabs set there.
		    if (prevToken != null && prevToken.Text == ";")
		    {
			    _rewriter.Replace(context.Start, "\r\n\r\n" + GetText(context.Start));
		    }
	    }

	    public override void ExitTable_or_subquery([NotNull] Table_or_subqueryContext context)
	    {
		    if (context.table_function_name() != null)
		    {
			    // Removes the leading space VisitTerminal gave the parenthesis after a table
			    // function name.
			    _rewriter.Replace(context.OPEN_PAR().Symbol, "(");
		    }
	    }

	    public override void ExitParse([NotNull] ParseContext context)
	    {
		    base.ExitParse(context);
		}

	    public override void VisitTerminal([NotNull] ITerminalNode node)
	    {
		    var previousToken = GetPrecedingToken(node.Symbol);
		    // A space goes before each token except after "." or "(", and except for EOF (type
		    // -1), ".", ";", "," and ")". For "f(a,b)", a and "," get no space and b gets one.
		    if (previousToken != null && previousToken.Text != "." && previousToken.Text != "(" && node.Symbol.Type != -1
			                          && node.Symbol.Text != "." && node.Symbol.Text != ";" && node.Symbol.Text != "," && node.Symbol.Text != ")")
		    {
			    _rewriter.Replace(node.Symbol, " " + GetText(node.Symbol));
		    }
		    else
		    {
			    _rewriter.Replace(node.Symbol, GetText(node.Symbol));
		    }

		    // Start and stop indexes are both inclusive, so a caret at 12 inside a token spanning
		    // 10 to 15 gives offset 2.
		    if (node.Symbol.StartIndex <= caretPosition && node.Symbol.StopIndex >= caretPosition)
		    {
				this.currentTokenIndex = node.Symbol.TokenIndex;
				_currentTokenOffset = caretPosition - node.Symbol.StartIndex;
			}
	    }

	    /// <summary>
	    /// Call only after the walk has finished, since replacements are added while it runs.
	    /// </summary>
	    public string GetFormatted()
        {
            return _rewriter.GetText();
        }

        private void NewlineBefore(IToken token)
        {
            // The newline and tabs replace whatever VisitTerminal set, including its leading
            // space; at level 2 this gives a newline, two tabs, then the token text.
            _rewriter.Replace(token, Environment.NewLine + "".PadRight(level, '\t') + GetText(token));
        }

        private string GetText(IToken token)
        {
			string text;
	        // The EOF token maps to an empty string so it adds nothing to the output.
	        if (token.Type != -1)
	        {
		        text = token.Text;

		        string tokenTypeName = SQLiteLexer.DefaultVocabulary.GetSymbolicName(token.Type);

		        // Keywords are recognised by lexer symbolic names starting with "K_". Any case
		        // setting other than Lowercase or Uppercase leaves the text as typed.
		        if (tokenTypeName != null && tokenTypeName.StartsWith("K_"))
		        {
			        if(formatterKeywordCase == RalneRa.ProjectSystem.FormatterKeywordCase.Lowercase)
			        {
				        text = text.ToLower();
			        }
			        else if(formatterKeywordCase == RalneRa.ProjectSystem.FormatterKeywordCase.Uppercase)
			        {
				        text = text.ToUpper();
			        }
		        }
	        }
	        else
	        {
		        text = string.Empty;
	        }

	        return text;
		}

    }
}
