/*
 * Records groups of related token spans in a shared SQLAnalysisContext while the T-SQL parser
 * runs. CASE is grouped with END, and each WHEN with its THEN. Bracket and quote matching is
 * handed to the context's own processing methods. The callbacks fire during parsing, and results
 * accumulate in the context across calls.
 */
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using RalneRa.ProjectSystem;


namespace RalneRa.Lang.MsSql.Listeners
{
    internal class MsMatchingSegmentsListener : tsqlBaseListener
    {
        private readonly SQLAnalysisContext _analysis;
        private readonly Parser _parser;
        private ITerminalNode _lastNode;

        public MsMatchingSegmentsListener(Parser parser, SQLAnalysisContext analysis)
        {
            _parser = parser;
            _analysis = analysis;
        }
        
        public override void ExitCase_expr(tsqlParser.Case_exprContext context)
        {
            // If a keyword accessor yields null on unfinished input, the exception is swallowed,
            // and groups already added stay in the context.
            try
            {
                var group = new SegmentGroup();
                // A Segment is built from the token's character offset and text length, so a CASE
                // at offset 10 gives start 10, length 4.
                group.AddSegmentToGroup(new Segment(context.K_CASE().Symbol.StartIndex, context.K_CASE().Symbol.Text.Length));
                group.AddSegmentToGroup(new Segment(context.K_END().Symbol.StartIndex, context.K_END().Symbol.Text.Length));
                _analysis.AddSegmentGroup(group);

                group = new SegmentGroup();
                group.AddSegmentToGroup(new Segment(context.K_CASE().Symbol.StartIndex, context.K_CASE().Symbol.Text.Length));
                group.AddSegmentToGroup(new Segment(context.K_END().Symbol.StartIndex, context.K_END().Symbol.Text.Length));
                _analysis.AddSegmentGroup(group);

                // WHEN and THEN are paired by position only when their counts agree. With two of
                // each, WHEN[0] pairs with THEN[0] and WHEN[1] with THEN[1]; a mismatch adds no
                // WHEN/THEN groups.
                if (context.K_WHEN().Count() == context.K_THEN().Count())
                {
                    for (var i = 0; i < context.K_WHEN().Count(); i++)
                    {
                        group = new SegmentGroup();
                        group.AddSegmentToGroup(new Segment(context.K_WHEN()[i].Symbol.StartIndex, context.K_WHEN()[i].Symbol.Text.Length));
                        group.AddSegmentToGroup(new Segment(context.K_THEN()[i].Symbol.StartIndex, context.K_THEN()[i].Symbol.Text.Length));
                        _analysis.AddSegmentGroup(group);
                    }
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Runs as every rule exits, passing each rule context through both numeric pairs; failures
        /// are ignored so parsing continues.
        /// </summary>
        public override void ExitEveryRule(ParserRuleContext context)
        {
            try
            {
                _analysis.ProcessBracketMatchSymbols(context, 334, 335);
                _analysis.ProcessBracketMatchSymbols(context, 336, 337);
            }
            catch
            {
            }
        }

        public override void VisitTerminal(ITerminalNode node)
        {
            // Each terminal is checked for four delimiter pairs; the quote pairs use one character
            // to both open and close.
            _analysis.ProcessBracketsInTerminal(node.Symbol, '[', ']');
            _analysis.ProcessBracketsInTerminal(node.Symbol, '`', '`');
            _analysis.ProcessBracketsInTerminal(node.Symbol, '\'', '\'');
            _analysis.ProcessBracketsInTerminal(node.Symbol, '\"', '\"');
            _lastNode = node;
        }
    }
}
