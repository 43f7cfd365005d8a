/*
 * Connects a code editor to an analysis service and paints semantic highlights through a highlight
 * service. When analysis stabilizes it marks errors, warnings and several symbol categories. Caret
 * moves refresh same-reference and bracket highlights and show a bulb marker in the left margin.
 * Caret signals pass through a subject throttled to 50 ms and are observed on the editor's
 * dispatcher before UpdatePosition runs. Clicking the bulb, or raising OpenCodeFixersRequested
 * while the text area has keyboard focus, opens a menu of fixer actions for the current selection.
 * Install sets the editor and attaches all handlers, and Uninstall detaches them.
 */
using ICSharpCode.AvalonEdit.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using RalneRa.Common.UI;
using RalneRa.Native;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using ICSharpCode.AvalonEdit.Document;
using System.Collections;
using RalneRa.Tools;
using RalneRa.Services;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Symbols.Base;
using RalneRa.ProjectSystem.Symbols;
using RalneRa.UI.Panes.CodeEditor.Services;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    class SemanticHighlightingBehavior : ICodeEditorBehavior
    {
        CodeEditor codeEditor;
        /// <summary>
        /// Receives a null on each caret move that qualifies; the throttle set up in Install turns
        /// bursts of moves into one update.
        /// </summary>
        Subject<object> caretPositionDebounced = new Subject<object>();
        IDisposable caretPositionSubscription;
        Subscription openCodeFixersSubscription;
        MarkerMargin markerMargin;
        
        private readonly AnalysisService analysisService;
        private readonly HighlightService highlightService;
        private readonly EventAggregator eventAggregator;
       
        /// <summary>
        /// Static, so every installed behavior subscribes to the same event; only the instance
        /// whose text area holds keyboard focus reacts.
        /// </summary>
        public static Event<object> OpenCodeFixersRequested = new Event<object>(nameof(OpenCodeFixersRequested));

        public SemanticHighlightingBehavior(AnalysisService analysisService,
            HighlightService highlightService,
            EventAggregator eventAggregator)
        {
            this.analysisService = analysisService;
            this.highlightService = highlightService;
            this.eventAggregator = eventAggregator;
        }
        
        public void Install(CodeEditor codeEditor)
        {
            this.codeEditor = codeEditor;
            analysisService.AnalysisStabilized += AnalysisService_AnalysisStabilized;
            codeEditor.avalonEditor.TextArea.Caret.PositionChanged += Caret_PositionChanged;

            // Throttle emits only after 50 ms with no new signal, so three moves 10 ms apart give
            // one update 50 ms after the last. ObserveOn runs that update on the editor's
            // dispatcher because it reads editor state and sets the margin.
            caretPositionSubscription = caretPositionDebounced.Throttle(TimeSpan.FromMilliseconds(50)).ObserveOn(codeEditor.Dispatcher).Subscribe(async _ =>
            {
                await UpdatePosition(codeEditor);
            });

            markerMargin = new MarkerMargin(ResourcesHelperIDE.BulbUri);

            markerMargin.MarkerPointerDown += async (o, e) =>
            {
                await OpenContextMenuAsync();
            };
            int count = codeEditor.avalonEditor.TextArea.LeftMargins.Count;
            // Puts the bulb before the last existing left margin, or at index 0 when there are
            // none. With two margins, insertIndex is 1.
            var insertIndex = count > 0 ? count - 1 : 0;

            codeEditor.avalonEditor.TextArea.LeftMargins.Insert(insertIndex, markerMargin);

            openCodeFixersSubscription = eventAggregator.Subscribe(OpenCodeFixersRequested, async _ =>
            {
                if (Keyboard.FocusedElement == codeEditor.avalonEditor.TextArea)
                {
                    AsyncHelper.CaptureContext();
                    // The analysis is refreshed before fixers are queried, so the menu is built
                    // from an up-to-date result.
                    await analysisService.UpdateAnalysisAsync(false);

                    await OpenContextMenuAsync();
                }
            });
        }

        /// <summary>
        /// Recomputes the caret-dependent highlights and puts the bulb on the caret line only when
        /// fixers exist for the selection. Any exception is swallowed, so a failure leaves the
        /// earlier highlights and marker unchanged.
        /// </summary>
        private async Task UpdatePosition(CodeEditor codeEditor)
        {
            try
            {
                AsyncHelper.CaptureContext();

                var analysis = analysisService.Analysis;
                if (analysis != null)
                {
                    var symbols = await analysis.GetSymbolsAsync();
                    var segmentGroups = await analysis.GetSegmentGroupsAsync();

                    UpdateSelectionHighlighting(symbols, segmentGroups);


                    if ((await analysis.GetFixerActionsAsync(codeEditor.avalonEditor.SelectionStart,
                        codeEditor.avalonEditor.SelectionLength))
                        .Any())
                    {
                        this.markerMargin.LineNumber = codeEditor.avalonEditor.TextArea.Caret.Line;
                    }
                    else
                    {
                        this.markerMargin.LineNumber = null;
                    }
                }
            }
            catch
            {
            }
        }

        private async Task OpenContextMenuAsync()
        {
            // Fixers are queried again for the current selection instead of reusing the ones
            // UpdatePosition found. When the list is empty, no menu opens.
            var fixerActions = await analysisService.Analysis.GetFixerActionsAsync(codeEditor.avalonEditor.SelectionStart,
                codeEditor.avalonEditor.SelectionLength);
            if (fixerActions.Any())
            {
                var menu = new ContextActionsBulbContextMenu(fixerActions);

                // Anchors the menu to the margin's marker so it opens beside the bulb.
                menu.PlacementTarget = this.markerMargin.Marker;

                ContextMenuBehaviors.SetDispatcherFrameManagedContextMenuFocus(menu, true);
                menu.IsOpen = true;
                menu.Focus();

                menu.Closed += Menu_Closed;
            }
        }

        private void Menu_Closed(object sender, RoutedEventArgs e)
        {
            // Sets Win32 mouse capture on the window hosting the editor and releases it straight
            // away. The cast requires the editor to be shown in an HwndSource.
            NativeMethods.SetCapture(((HwndSource)PresentationSource.FromVisual(codeEditor)).Handle);
            NativeMethods.ReleaseCapture();
        }

        private void Caret_PositionChanged(object sender, EventArgs e)
        {
            // Only signals when the editor text equals the text the current analysis was built
            // from, so symbol offsets match the caret. While the text differs, caret moves are
            // ignored until the next stabilization repaints.
            if (codeEditor.avalonEditor.Text == analysisService.Analysis?.Input)
            {
                caretPositionDebounced.OnNext(null);
            }
        }

        /// <summary>
        /// Refreshes the caret highlights, then sends one Highlight call per type: warnings,
        /// errors, classes, methods, namespaces, parameters and parameter references.
        /// </summary>
        private async void AnalysisService_AnalysisStabilized(object sender, AnalysisChangedArgs e)
        {
            var analysis = e.Analysis;
            if (analysis != null)
            {
                var symbols = await analysis.GetSymbolsAsync();
                var errors = await analysis.GetErrorsAsync();
                var segmentGroups = await analysis.GetSegmentGroupsAsync();
                
                this.UpdateSelectionHighlighting(symbols, segmentGroups);

                this.highlightService.Highlight(errors.Where(err => err.Severity == ErrorSeverity.Warning).Select(err => new Segment(err.Position, err.Length)), HighlightType.Warning);
                this.highlightService.Highlight(errors.Where(err => err.Severity == ErrorSeverity.Error).Select(err => new Segment(err.Position, err.Length)), HighlightType.Error);

                // Class matches any SymbolType whose name starts with "Class", and Method matches
                // any name containing "Method". The remaining types use exact values, and
                // ParameterReference is painted as Local.
                this.highlightService.Highlight(symbols.Where(s => s.Type.ToString().StartsWith(nameof(SymbolType.Class))).Select(s => new Segment(s.StartIndex, s.Text.Length)), HighlightType.Class);
                this.highlightService.Highlight(symbols.Where(s => s.Type.ToString().Contains(nameof(SymbolType.Method))).Select(s => new Segment(s.StartIndex, s.Text.Length)), HighlightType.Method);
                this.highlightService.Highlight(symbols.Where(s => s.Type == SymbolType.NamespaceNameReference).Select(s => new Segment(s.StartIndex, s.Text.Length)), HighlightType.Namespace);
                this.highlightService.Highlight(symbols.Where(s => s.Type == SymbolType.Parameter).Select(s => new Segment(s.StartIndex, s.Text.Length)), HighlightType.Parameter);
                this.highlightService.Highlight(symbols.Where(s => s.Type == SymbolType.ParameterReference).Select(s => new Segment(s.StartIndex, s.Text.Length)), HighlightType.Local);
            }
        }

        private void UpdateSelectionHighlighting(IEnumerable<SymbolBase> symbols, IEnumerable<SegmentGroup> segmentGroups)
        {
            IEnumerable<Segment> selectedSymbolSegments = null;

            // A symbol matches from its start offset through one past its last character, so a
            // caret just after a word still selects it. A symbol at 10 with length 3 matches
            // offsets 10 to 13. LastOrDefault takes the later one where two symbols meet.
            var currentSymbol = symbols.Where(s => codeEditor.avalonEditor.CaretOffset >= s.StartIndex && codeEditor.avalonEditor.CaretOffset < s.StartIndex + s.Text.Length + 1).LastOrDefault();

            if(currentSymbol != null && currentSymbol.ReferencedItem != null)
            {
                // Compares with object.Equals, so the current symbol and every other symbol
                // referencing the same item are included.
                selectedSymbolSegments = symbols.Where(s => object.Equals(s.ReferencedItem, currentSymbol.ReferencedItem)).Select(s => new Segment(s.StartIndex, s.Text.Length));
            }

            // selectedSymbolSegments is still null here when no symbol or no referenced item was
            // found.
            this.highlightService.Highlight(selectedSymbolSegments, HighlightType.SameReference);

            // Takes the first group whose GetSelected returns a value for the caret offset.
            var selectedSegmentGroup = segmentGroups.FirstOrDefault(sg => sg.GetSelected(codeEditor.avalonEditor.CaretOffset).HasValue);

            if(selectedSegmentGroup != null)
            {
                this.highlightService.Highlight(selectedSegmentGroup.Segments, HighlightType.Bracket);
            }
            else
            {
                // An empty segment set is passed when the caret lies in no group.
                this.highlightService.Highlight(Array.Empty<Segment>(), HighlightType.Bracket);
            }
        }

        /// <summary>
        /// Reverses Install by detaching both handlers, disposing the throttle subscription,
        /// cancelling the fixers subscription and removing the bulb margin.
        /// </summary>
        public void Uninstall(CodeEditor codeEditor)
        {
            analysisService.AnalysisStabilized -= AnalysisService_AnalysisStabilized;
            codeEditor.avalonEditor.TextArea.Caret.PositionChanged -= Caret_PositionChanged;
            caretPositionSubscription?.Dispose();
            caretPositionSubscription = null;
            openCodeFixersSubscription?.Cancel();
            codeEditor.avalonEditor.TextArea.LeftMargins.Remove(markerMargin);
        }
    }
}
