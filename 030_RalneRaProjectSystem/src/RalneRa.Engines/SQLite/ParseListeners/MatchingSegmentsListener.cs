/*
 * Collects matching position groups into the SQL analysis context while a parse tree is walked.
 * CASE/END and WHEN/THEN pairs are stored as start offset plus keyword length, bracket token pairs
 * are checked on every rule exit, and delimiter pairs are checked inside each terminal. Exceptions
 * in the keyword and rule handlers are swallowed, so an absent keyword node whose accessor gives
 * null just yields no group.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using RalneRa.Engines.SQLite.Antlr;
using RalneRa.ProjectSystem;
using static RalneRa.Engines.SQLite.Antlr.SQLiteParser;

namespace RalneRa.Lang.SQLite.ParseListeners
{
    internal class MatchingSegmentsListener : SQLiteBaseListener
    {
        private readonly SQLAnalysisContext _analysis;
        private readonly Parser _parser;
        private ITerminalNode _lastNode;

        public MatchingSegmentsListener(Parser parser, SQLAnalysisContext analysis)
        {
            _parser = parser;
            _analysis = analysis;
        }


		public override void ExitCaseItem([NotNull] CaseItemContext context)
		{
			try
			{
				var group = new SegmentGroup();
				// Both segments go into one group, linking this WHEN to its THEN by offset and
				// length.
				group.AddSegmentToGroup(new Segment(context.K_WHEN().Symbol.StartIndex, context.K_WHEN().Symbol.Text.Length));
				group.AddSegmentToGroup(new Segment(context.K_THEN().Symbol.StartIndex, context.K_THEN().Symbol.Text.Length));
				_analysis.AddSegmentGroup(group);
			}
			catch
			{
				// ignored
			}
		}

		public override void ExitCaseExpr([NotNull] CaseExprContext context)
		{
			try
			{
				var group = new SegmentGroup();
				group.AddSegmentToGroup(new Segment(context.K_CASE().Symbol.StartIndex, context.K_CASE().Symbol.Text.Length));
				group.AddSegmentToGroup(new Segment(context.K_END().Symbol.StartIndex, context.K_END().Symbol.Text.Length));
				_analysis.AddSegmentGroup(group);
			}
			catch
			{
				// ignored
			}
		}
        
        public override void ExitEveryRule(ParserRuleContext context)
        {
            try
            {
                // Runs for every rule on exit, passing two pairs of token type numbers.
                _analysis.ProcessBracketMatchSymbols(context, 7, 8);
                _analysis.ProcessBracketMatchSymbols(context, 9, 10);
            }
            catch
            {
                // ignored
            }
        }

        public override void VisitTerminal(ITerminalNode node)
        {
            // Four delimiter pairs are passed: square brackets, backticks, single quotes and
            // double quotes, where the opening and closing characters may be the same.
            _analysis.ProcessBracketsInTerminal(node.Symbol, '[', ']');
            _analysis.ProcessBracketsInTerminal(node.Symbol, '`', '`');
            _analysis.ProcessBracketsInTerminal(node.Symbol, '\'', '\'');
            _analysis.ProcessBracketsInTerminal(node.Symbol, '\"', '\"');
            // Holds the most recent terminal visited.
            _lastNode = node;
        }
    }
}
