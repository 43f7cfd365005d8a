/*
 * Parses SQLite text with the ANTLR-generated lexer and parser to produce either an analysis or a
 * formatted version of the text. Analyze builds an SQLAnalysisContext and attaches a symbol
 * listener and a matching-segments listener to the parser, so they fill that context while parsing
 * runs. AnalyzeAsync runs the same work on a thread-pool task. Format parses on its own, walks the
 * finished tree with a formatter listener, and returns the text unchanged if anything throws.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Antlr4.Runtime;
using RalneRa.Engines;
using RalneRa.Engines.SQLite.Antlr;
using RalneRa.Lang.SQLite.ParseListeners;
using RalneRa.ProjectSystem;

namespace RalneRa.Lang.SQLite
{
    public class SQLiteAnalyzer : IAnalyzer
    {
        private readonly ISQLCodeSettings settings;
        private readonly string defaultDatabaseSchema;
        private readonly IdentifierService identifierService;

        public SQLiteAnalyzer(ISQLCodeSettings settings, string defaultDatabaseSchema = null, IdentifierService identifierService = null, string connectionString = null)
        {
            // Without a caller-supplied service, identifiers are handled by the SQLite identifier
            // service.
            identifierService = identifierService ?? SQLiteQuoteHelper.SQLiteIdentifierService;
            this.settings = settings;
            this.defaultDatabaseSchema = defaultDatabaseSchema;
            this.identifierService = identifierService;
        }

        public bool RecordErrors { get; set; } = true;

        public Task<IAnalysis> AnalyzeAsync(string input, int caretPosition, IEnumerable<CatalogItemBase> itemsCatalog, System.Threading.CancellationToken cancellationToken)
        {
            // The token is only checked before the task starts, so a parse that is already running
            // continues to the end.
            return Task.Run(() =>
            {
                return Analyze(input, caretPosition, itemsCatalog);
            }, cancellationToken);
        }

        public IAnalysis Analyze(string input, int caretPosition, IEnumerable<CatalogItemBase> itemsCatalog)
        {
            SQLAnalysisContext analysisContext = new SQLAnalysisContext(input, caretPosition, itemsCatalog, defaultDatabaseSchema, identifierService, settings);

            var inputStream = new AntlrInputStream(input);

            var lexer = new SQLiteLexer(inputStream);
            var tokenStream = new CommonTokenStream(lexer);
            var parser = new SQLiteParser(tokenStream);

            // With the default error listeners gone, syntax errors reach only the symbol listener,
            // and only when RecordErrors is true.
            parser.RemoveErrorListeners();//otherwise, parser prints the erros on stderr
            parser.RemoveParseListeners();

            var symbolListener = new SQLiteSymbolListener(parser, analysisContext, RecordErrors);

            if (RecordErrors)
            {
                parser.AddErrorListener(symbolListener);
            }

            // Parse listeners get rule events while the tree is being built, so analysisContext is
            // complete once parse returns.
            parser.AddParseListener(symbolListener);
            parser.AddParseListener(new MatchingSegmentsListener(parser, analysisContext));

            var parseTree = parser.parse();

            return analysisContext;
        }

        public FormattingResult Format(string text, int caretPosition)
        {
            try
            {
                CommonTokenStream tokenStream = new CommonTokenStream(new SQLiteLexer(new AntlrInputStream(text)));
                SQLiteParser parser = new SQLiteParser(tokenStream);
                var parseResult = parser.parse();

                var listener = new FormatterListener(tokenStream, caretPosition, settings.FormatterKeywordCase);

                new Antlr4.Runtime.Tree.ParseTreeWalker().Walk(listener, parseResult);

                return new FormattingResult(true, listener.GetFormatted(), caretPosition);
            }
            catch
            {
                // On failure the original text and caret come back with the success flag set to
                // false.
                return new FormattingResult(false, text, caretPosition);
            }
        }
    }
}
