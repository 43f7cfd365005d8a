/*
 * Wraps one Roslyn Document and answers editor queries about it: symbols, errors, code
 * completions, insight, segment groups, folding segments and fixer actions. Symbols, segment
 * groups and folding segments all come from one SemanticAnalysisData, which the injected delegate
 * builds from the document's syntax root and semantic model. That result is kept and reused by
 * later calls. Errors and completion lists are cached in their own fields after the first call,
 * while insight, diagnostics and fixer actions are recomputed on each call. Subclasses decide how
 * a changed Project produced by a fix is applied.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Completion;
using Microsoft.CodeAnalysis.Text;
using NLog;
using RalneRa.ProjectSystem.Symbols.Base;
using RalneRa.ProjectSystem.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SymbolType = RalneRa.ProjectSystem.SymbolType;

namespace RalneRa.ProjectSystem
{
    abstract class DotNetCodeAnalysisBase : IAnalysis
    {
        private static ILogger logger = LogManager.GetLogger(nameof(DotNetCodeAnalysisBase));

        public string Input { get; }

        [Obsolete("Should not be used here, analysis does not depend on caret position!")]
        public int CaretPosition { get; }

        private readonly Document doc;
        /// <summary>
        /// Both delegates receive the syntax root, the semantic model and the stored caret
        /// position, in that order.
        /// </summary>
        private readonly Func<SyntaxNode, SemanticModel, int, InsightInfo> insightGetter;
        private readonly Func<SyntaxNode, SemanticModel, int, SemanticAnalysisData> semanticAnalysisDataGetter;

        #region members for analysis data caching
        /// <summary>
        /// Each field stays null until its getter first completes, and a non-null value is returned
        /// as is from then on.
        /// </summary>
        private SemanticAnalysisData semanticAnalysis;
        private IReadOnlyCollection<SymbolBase> symbols;
        private List<ErrorInfo> errors;
        private List<ICompletionOption> alternatives;
        private IReadOnlyCollection<SegmentGroup> segmentGroups;
        private IReadOnlyCollection<Segment> foldingSegments;
        #endregion

        public DotNetCodeAnalysisBase(string input, int caretPosition, Document doc, Func<SyntaxNode, SemanticModel, int, InsightInfo> insightGetter, Func<SyntaxNode, SemanticModel, int, SemanticAnalysisData> semanticAnalysisDataGetter)
        {
            this.Input = input;
            this.CaretPosition = caretPosition;
            this.doc = doc;
            this.insightGetter = insightGetter;
            this.semanticAnalysisDataGetter = semanticAnalysisDataGetter;
        }

        /// <summary>
        /// Loads the semantic model and the syntax root, passes them to the injected delegate and
        /// stores the result. Symbols, segment groups and folding segments all read from this one
        /// result.
        /// </summary>
        private async Task<SemanticAnalysisData> GetSemanticAnalysis(CancellationToken cancellationToken)
        {
            if (this.semanticAnalysis != null)
                return this.semanticAnalysis;

            var model = await this.doc.GetSemanticModelAsync(cancellationToken);
            var node = await this.doc.GetSyntaxRootAsync(cancellationToken);

            return this.semanticAnalysis = this.semanticAnalysisDataGetter(node, model, CaretPosition);
        }

        public async Task<IReadOnlyCollection<SymbolBase>> GetSymbolsAsync(CancellationToken cancellationToken)
        {
            if (this.symbols != null)
                return this.symbols;

            var semanticAnalysis = await GetSemanticAnalysis(cancellationToken);

            return this.symbols = semanticAnalysis.Symbols;
        }

        /// <summary>
        /// Returns every diagnostic of the semantic model, including suppressed ones, so each
        /// caller does its own filtering.
        /// </summary>
        async Task<IEnumerable<Diagnostic>> GetDiagnosticsAsync(CancellationToken cancellationToken)
        {
            var model = await this.doc.GetSemanticModelAsync(cancellationToken);
            return model.GetDiagnostics(cancellationToken: cancellationToken);
        }

        public async Task<IReadOnlyCollection<ErrorInfo>> GetErrorsAsync(CancellationToken cancellationToken)
        {
            if (this.errors != null)
                return this.errors;

            this.errors = new List<ErrorInfo>();

            foreach (var diagnostic in await this.GetDiagnosticsAsync(cancellationToken))
            {
                // Suppressed diagnostics are left out of the error list. They still reach the
                // fixer service through GetFixerActionsAsync.
                if (diagnostic.IsSuppressed) continue;

                // Position and length come from the diagnostic's source span. Severity is cast by
                // numeric value, so ErrorSeverity's values must line up with DiagnosticSeverity's.
                this.errors.Add(new ErrorInfo(
                    position: diagnostic.Location.SourceSpan.Start,
                    length: diagnostic.Location.SourceSpan.Length,
                    message: diagnostic.GetMessage())
                {
                    Severity = (ErrorSeverity)diagnostic.Severity
                });
            }

            return this.errors;
        }

        public async Task<IReadOnlyCollection<ICompletionOption>> GetCodeCompletionsAsync(CancellationToken cancellationToken)
        {
            if (this.alternatives != null)
                return this.alternatives;

            // Completions are requested at the stored caret position, not at a position passed in
            // by the caller.
            var completionService = CompletionService.GetService(this.doc);

            var completions = await completionService.GetCompletionsAsync(
                document: doc,
                caretPosition: this.CaretPosition,
                cancellationToken: cancellationToken);

            this.alternatives = new List<ICompletionOption>();

            // If the service returns no completion list, an empty list is cached and returned.
            if (completions != null)
            {
                foreach (var completion in completions.Items)
                {
                    var codeCompletionOption = new DotNetCodeCompletionOption(
                        input: this.Input,
                        caretOffset: this.CaretPosition,
                        document: doc,
                        completion: completion,
                        completionService: completionService);

                    this.alternatives.Add(codeCompletionOption);
                }
            }

            return this.alternatives;
        }

        /// <summary>
        /// Adapts one Roslyn CompletionItem to ICompletionOption. The text change and the
        /// description are fetched from the completion service only when first read.
        /// </summary>
        private class DotNetCodeCompletionOption : ICompletionOption
        {
            /// <summary>
            /// Gives the caret shift relative to the original caret. For example, a new position of
            /// 15 with a caret at 10 gives 5. When the change sets no new position, the result is
            /// 0.
            /// </summary>
            public int CaretOffset => this.changeLazy.Value.NewPosition.HasValue
                    ? this.changeLazy.Value.NewPosition.Value - this.caretOffset
                    : 0;

            public string Description => this.descriptionLazy.Value;

            public string DisplayText { get; }

            public string ReplacementText => this.changeLazy.Value.TextChange.NewText;

            public int StartPosition { get; }

            public string ReferencedText { get; }

            public SymbolType Type { get; }

            /// <summary>
            /// Maps every text change of the completion to a start, length and new text.
            /// </summary>
            public IEnumerable<SourceTextChangeInfo> Changes => this.changeLazy.Value.TextChanges.Select(tc =>
                new SourceTextChangeInfo(tc.Span.Start, tc.Span.Length, tc.NewText));

            /// <summary>
            /// Lazy keeps the first fetched change or description, so the service is asked at most
            /// once per option for each.
            /// </summary>
            private Lazy<CompletionChange> changeLazy;
            private Lazy<string> descriptionLazy;
            private readonly int caretOffset;

            private readonly CompletionItem completion;

            public DotNetCodeCompletionOption(string input, int caretOffset, Document document, CompletionItem completion, CompletionService completionService)
            {
                this.caretOffset = caretOffset;
                this.completion = completion;

                // Cuts the text the completion would replace out of the input. For example, input
                // "x.ToStr" with span start 2 and length 5 gives "ToStr". If the span runs past
                // the input, Substring throws ArgumentOutOfRangeException.
                this.ReferencedText = input.Substring(completion.Span.Start, completion.Span.Length);
                this.StartPosition = completion.Span.Start;
                Type = CSHelpers.GetSymbolType(completion.Tags);
                // The display text joins prefix, text and suffix with no separator.
                DisplayText = completion.DisplayTextPrefix + completion.DisplayText + completion.DisplayTextSuffix;
                changeLazy = new Lazy<CompletionChange>(() =>
                {
                    return completionService.GetChangeAsync(document, completion).Result;
                });
                descriptionLazy = new Lazy<string>(() =>
                {
                    return completionService.GetDescriptionAsync(document, completion).Result.Text;
                });
            }
        }

        /// <summary>
        /// This method gathers info to display a seamless insight window with the details of a method, type, etc.
        /// </summary>
        public async Task<InsightInfo> GetInsightInfoAsync(CancellationToken cancellationToken)
        {
            // Insight is not cached, so each call reloads the model and root and runs the insight
            // delegate again.
            var model = await this.doc.GetSemanticModelAsync(cancellationToken);
            var node = await this.doc.GetSyntaxRootAsync(cancellationToken);

            return this.insightGetter(node, model, CaretPosition);
        }

        public async Task<IReadOnlyCollection<SegmentGroup>> GetSegmentGroupsAsync(CancellationToken cancellationToken)
        {
            if (this.segmentGroups != null)
                return this.segmentGroups;

            var semanticAnalysis = await GetSemanticAnalysis(cancellationToken);

            return this.segmentGroups = semanticAnalysis.SegmentGroups;
        }

        public async Task<IReadOnlyCollection<Segment>> GetFoldingSegmentsAsync(CancellationToken cancellationToken)
        {
            if (this.foldingSegments != null)
                return this.foldingSegments;

            var semanticAnalysis = await GetSemanticAnalysis(cancellationToken);

            return this.foldingSegments = semanticAnalysis.FoldingSegments;
        }

        public async Task<IEnumerable<FixerAction>> GetFixerActionsAsync(int caretPosition, int selectionLength, CancellationToken cancellationToken)
        {
            var diagnostics = await GetDiagnosticsAsync(cancellationToken);
            // Passes all document diagnostics along with the caller's caret and selection span,
            // not the stored caret. ApplyChanges is handed over as the callback for applying a
            // fix. The results are materialized into an array.
            return (await FixerService.GetFixesAsync(doc, diagnostics, new TextSpan(caretPosition, selectionLength), (rp, ct) => ApplyChanges(rp, ct), cancellationToken)).ToArray();
        }

        /// <summary>
        /// Called with the Roslyn Project produced by a chosen fix. Subclasses define how that
        /// project's changes are applied.
        /// </summary>
        protected abstract Task ApplyChanges(Project roslynProject, CancellationToken cancellationToken);
    }
}
