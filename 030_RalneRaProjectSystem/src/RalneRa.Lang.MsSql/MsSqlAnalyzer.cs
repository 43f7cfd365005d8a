/*
 * Analyzes or formats T-SQL text with the ANTLR-generated tsqlLexer and tsqlParser. Analyze
 * attaches two listeners that fill a SQLAnalysisContext while tsql_file runs, so the returned
 * context holds their side effects. AnalyzeAsync runs the same work on the thread pool. Format
 * parses first, then walks the finished tree with a formatter listener, and returns the unchanged
 * text if anything throws.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Torbenex.Client;
using RalneRa.Lang.MsSql.Listeners;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using RalneRa.Engines;

namespace RalneRa.Lang.MsSql
{
    public class MsSqlAnalyzer : IAnalyzer
    {
        private readonly ISQLCodeSettings settings;
        private readonly string defaultSchema;

        public MsSqlAnalyzer(ISQLCodeSettings settings, string defaultSchema)
        {
            this.settings = settings;
            this.defaultSchema = defaultSchema;
        }

        public Task<IAnalysis> AnalyzeAsync(string input, int caretPosition, IEnumerable<CatalogItemBase> itemsCatalog, CancellationToken cancellationToken)
        {
            // The cancellation token is not consulted; the synchronous Analyze simply runs on a
            // thread-pool thread.
            return Task.Run(() => Analyze(input, caretPosition, itemsCatalog));
        }

        public IAnalysis Analyze(string input, int caretPosition, IEnumerable<CatalogItemBase> itemsCatalog)
        {
            var analysis = new SQLAnalysisContext(input, caretPosition, itemsCatalog, defaultSchema, SqlServerIdentifierService.Instance, settings);

            var inputStream = new AntlrInputStream(input);
            var lexer = new tsqlLexer(inputStream);
            var commonTokenStream = new CommonTokenStream(lexer);

            var parser = new tsqlParser(commonTokenStream);
            // Clearing the default listeners first leaves the symbol listener as the only receiver
            // of syntax errors and parse events besides the matching listener.
            parser.RemoveErrorListeners();
            parser.RemoveParseListeners();
            var symbolListener = new MsSymbolListener(parser, analysis);
            parser.AddErrorListener(symbolListener);
            parser.AddParseListener(symbolListener);
            parser.AddParseListener(new MsMatchingSegmentsListener(parser, analysis));

            // Listeners fire as rules are entered and exited here, so no separate tree walk is
            // needed before returning the analysis.
            parser.tsql_file();
            return analysis;
        }

        public FormattingResult Format(string text, int caretPosition)
        {
            try
            {
                var inputStream = new AntlrInputStream(text);
                var lexer = new tsqlLexer(inputStream);
                var commonTokenStream = new CommonTokenStream(lexer);

                var parser = new tsqlParser(commonTokenStream);
                // Default error listeners are left in place here, and the tree is walked only
                // after parsing completes.
                var tree = parser.tsql_file();
                var extractor = new MsFormatterListener(commonTokenStream, caretPosition, settings.FormatterKeywordCase);
                var walker = new ParseTreeWalker();
                walker.Walk(extractor, tree);
                return new FormattingResult(true, extractor.GetFormatted(), caretPosition);
            }
            catch
            {
                // On failure, the original text and caret come back with a false flag.
                return new FormattingResult(false, text, caretPosition);
            }
        }
    }
}
