/*
 * Collects the results of analyzing one input string at a caret position. Parsers and analyzers
 * push symbols, errors, autocompletion alternatives, bracket pairs and folding ranges through the
 * Add methods, and the editor reads them back through the async getters. Every getter wraps data
 * that is already computed in a completed task and ignores its cancellation token. Autocompletion
 * joins directly added alternatives with those produced by symbols that cover the caret. Errors
 * merges syntax, symbol and semantic errors, and fixer actions are always empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Engines;
using RalneRa.Tools;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem;

public class Analysis : IAnalysis
{
    /// <summary>
    /// A HashSet keeps an alternative only once when equal alternatives are added more than once.
    /// </summary>
    private readonly HashSet<ICompletionOption> _autocompleteAlternatives = [];
    private readonly List<SymbolBase> _symbols = [];
    private readonly List<ErrorInfo> _syntaxErrors = [];
    private readonly List<ErrorInfo> _semanticErrors = [];
    private readonly HashSet<SegmentGroup> _segmentGroups = [];
    private readonly HashSet<Segment> _foldingSegments = [];

    public Analysis(string input, int caretPosition, IdentifierService? identifierService = null)
    {
        Input = input;
        CaretPosition = caretPosition;
        // May be null; it is passed on unchanged to each selected symbol when that symbol computes
        // its alternatives.
        IdentifierService = identifierService;
    }

    public string Input { get; }
    public int CaretPosition { get; }
    public IdentifierService? IdentifierService { get; }

    #region ISyntaxAnalysis

    /// <summary>
    /// Evaluated again on every enumeration, against the symbols present at that moment. Union also
    /// drops any alternative from a symbol that equals one already added directly.
    /// </summary>
    public IEnumerable<ICompletionOption> AutocompleteAlternatives =>
        _autocompleteAlternatives
            .Union(Symbols
                .Where(s => s.IsSelected(CaretPosition))
                .SelectMany(s => s.GetAutocompleteAlternatives(IdentifierService)));

    /// <summary>
    /// AsEnumerable returns the list itself, so the cast succeeds and the caller sees the live
    /// list. Symbols added after this call also show up in the returned collection.
    /// </summary>
    public Task<IReadOnlyCollection<SymbolBase>> GetSymbolsAsync(CancellationToken cancellationToken) =>
        Task.FromResult((IReadOnlyCollection<SymbolBase>)Symbols);
    
    #endregion

    #region IExecutableAnalysis
    
    public InsightInfo? Insight { get; set; }
    
    #endregion
    
    public IEnumerable<SymbolBase> Symbols => _symbols.AsEnumerable();
    public IEnumerable<SegmentGroup> SegmentGroups => _segmentGroups.AsEnumerable();
    public IEnumerable<Segment> FoldingSegments => _foldingSegments.AsEnumerable();
    
    public IEnumerable<ErrorInfo> SyntaxErrors => _syntaxErrors.AsEnumerable();
    public IEnumerable<ErrorInfo> SemanticErrors => _semanticErrors.AsEnumerable();
    public IEnumerable<ErrorInfo> SymbolErrors => Symbols.Select(s => s.GetError()).Where(e => e != null);
    /// <summary>
    /// Union yields syntax errors first, then symbol errors, then semantic errors. It skips any
    /// error equal to one already yielded, and ErrorInfo uses reference equality.
    /// </summary>
    public IEnumerable<ErrorInfo> Errors => SyntaxErrors.Union(SymbolErrors).Union(SemanticErrors);

    public void AddSymbol(SymbolBase symbol)
    {
        _symbols.Add(symbol);
    }

    /// <summary>
    /// Because the plural overload calls this method for each item, an override also governs bulk
    /// additions.
    /// </summary>
    public virtual void AddAutocompletionAlternative(Alternative alternative)
    {
        _autocompleteAlternatives.Add(alternative);
    }

    public virtual void AddAutocompletionAlternatives(IEnumerable<Alternative> alternatives)
    {
        foreach (var alternative in alternatives)
        {
            AddAutocompletionAlternative(alternative);
        }
    }

    /// <summary>
    /// Each bracket becomes a one-character segment, so brackets at 4 and 10 give (4,1) and (10,1).
    /// A position of -1 puts the group into its error state, and the group then reports no
    /// segments.
    /// </summary>
    public void AddMatchedBrackets(int position1, int position2)
    {
        var segmentGroup = new SegmentGroup();
        segmentGroup.AddSegmentToGroup(new Segment(position1, 1));
        segmentGroup.AddSegmentToGroup(new Segment(position2, 1));
        AddSegmentGroup(segmentGroup);
    }

    public void AddSegmentGroup(SegmentGroup segmentGroup)
    {
        _segmentGroups.Add(segmentGroup);
    }

    public void AddFoldingSegment(int position, int length)
    {
        _foldingSegments.Add(new Segment(position, length));
    }

    public void AddSyntaxError(ErrorInfo error)
    {
        _syntaxErrors.Add(error);
    }

    public void AddSemanticError(ErrorInfo error)
    {
        _semanticErrors.Add(error);
    }

    public Task<IReadOnlyCollection<ErrorInfo>> GetErrorsAsync(CancellationToken cancellationToken = default)
    {
        // The errors are copied into a list now, so errors added after this call are not included.
        return Task.FromResult<IReadOnlyCollection<ErrorInfo>>(new ReadOnlyCollection<ErrorInfo>(Errors.ToList()));
    }

    public Task<IReadOnlyCollection<ICompletionOption>> GetCodeCompletionsAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult<IReadOnlyCollection<ICompletionOption>>(AutocompleteAlternatives.AsReadonly());
    }

    public Task<InsightInfo?> GetInsightInfoAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(Insight);
    }

    public Task<IReadOnlyCollection<Segment>> GetFoldingSegmentsAsync(CancellationToken cancellationToken)
    {
        // This is a snapshot; folding segments added later are not included.
        return Task.FromResult<IReadOnlyCollection<Segment>>(new ReadOnlyCollection<Segment>(_foldingSegments.ToList()));
    }

    public Task<IReadOnlyCollection<SegmentGroup>> GetSegmentGroupsAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult<IReadOnlyCollection<SegmentGroup>>(new ReadOnlyCollection<SegmentGroup>(_segmentGroups.ToList()));
    }

    public Task<IEnumerable<FixerAction>> GetFixerActionsAsync(int caretPosition, int selectionLength, CancellationToken cancellationToken)
    {
        // Completes with no actions, whatever the caret position or selection length.
        return Task.FromResult(Array.Empty<FixerAction>().AsEnumerable());
    }
}
