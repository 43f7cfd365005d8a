/*
 * An IAnalyzer turns input text, a caret position and an item catalog into an IAnalysis. That
 * analysis then answers completion, symbol, error, insight, folding, segment group and fixer
 * queries, each asynchronously and cancellable. Format works on text and a caret position
 * directly, without producing an analysis.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem
{
    public interface IAnalysis
    {
        string Input { get; }

        int CaretPosition { get; }

        /// <summary>
        /// Takes its own caret position and selection length instead of relying on the stored
        /// CaretPosition, so the queried range can differ from the one captured at analysis.
        /// </summary>
        Task<IEnumerable<FixerAction>> GetFixerActionsAsync(int caretPosition, int selectionLength, CancellationToken cancellationToken = default);

        Task<IReadOnlyCollection<ICompletionOption>> GetCodeCompletionsAsync(CancellationToken cancellationToken = default);

        Task<IReadOnlyCollection<Symbols.Base.SymbolBase>> GetSymbolsAsync(CancellationToken cancellationToken = default);

        Task<IReadOnlyCollection<ErrorInfo>> GetErrorsAsync(CancellationToken cancellationToken = default);

        Task<InsightInfo> GetInsightInfoAsync(CancellationToken cancellationToken = default);

        Task<IReadOnlyCollection<Segment>> GetFoldingSegmentsAsync(CancellationToken cancellationToken = default);

        Task<IReadOnlyCollection<SegmentGroup>> GetSegmentGroupsAsync(CancellationToken cancellationToken = default);
    }

    public interface IAnalyzer
    {
        /// <summary>
        /// Wraps a single parse result, these object can be used for multiple analysis
        /// </summary>
        IAnalysis Analyze(string input, int caretPosition, IEnumerable<CatalogItemBase> itemsCatalog);
        
        /// <summary>
        /// Asynchronous counterpart of Analyze; here the cancellation token has no default and must
        /// be passed.
        /// </summary>
        Task<IAnalysis> AnalyzeAsync(string input, int caretPosition, IEnumerable<CatalogItemBase> itemsCatalog, CancellationToken cancellationToken);

        FormattingResult Format(string text, int caretPosition);
    }
}
