/*
 * Holds semantic analysis output. The constructor wraps each given list in a ReadOnlyCollection,
 * which blocks changes through this object but still reflects later changes made to the original
 * lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.CodeAnalysis;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem;

public class SemanticAnalysisData
{
    public SemanticAnalysisData(IList<SymbolBase> symbols, IList<Segment> foldingSegments, IList<SegmentGroup> segmentGroups)
    {
        Symbols = new(symbols);
        FoldingSegments = new(foldingSegments);
        SegmentGroups = new(segmentGroups);
    }

    public ReadOnlyCollection<SymbolBase> Symbols { get; }

    public ReadOnlyCollection<Segment> FoldingSegments { get; }

    public ReadOnlyCollection<SegmentGroup> SegmentGroups { get; }
}
