/*
 * Attaches a BreakpointMargin to a code file's editor and feeds it from two application-wide
 * events carried by the event aggregator. A toggle request flips the breakpoint on the caret's
 * line, and a debugger position change moves or clears the margin's arrow. Nothing is installed
 * unless the document is a CodeFile with a breakpoint collection, and Uninstall cancels every
 * subscription made here.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using RalneRa.Debugger;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows.Input;
using ProjectSystem = RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    internal class BreakpointMarginBehavior : ICodeEditorBehavior
    {
        public static Event<object> ToggleBreapointRequested = new Event<object>(nameof(ToggleBreapointRequested));
        public static Event<SourcePosition> DebuggerPositionChanged = new Event<SourcePosition>(nameof(DebuggerPositionChanged));

        private readonly EventAggregator eventAggregator;

        BreakpointMargin breakpointMargin;
        List<Subscription> subscriptions = new List<Subscription>();

        public BreakpointMarginBehavior(EventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public void Install(CodeEditor codeEditor)
        {
            var document = codeEditor.Document;
            if (document is ProjectSystem.CodeFile cf && cf.Breakpoints != null)
            {
                breakpointMargin = new BreakpointMargin(cf.Breakpoints);
                // Index 0 puts the breakpoint gutter left of any other margin.
                codeEditor.avalonEditor.TextArea.LeftMargins.Insert(0, breakpointMargin);

                subscriptions.Add(eventAggregator.Subscribe(ToggleBreapointRequested, _ =>
                {
                    // Every open editor receives the same request, so only the one whose text area
                    // holds keyboard focus acts on it.
                    if (Keyboard.FocusedElement == codeEditor.avalonEditor.TextArea)
                        cf.Breakpoints.ToggleBreakpointAt(cf.Contents.GetLocation(cf.SelectionStart).Item1);
                }));

                subscriptions.Add(eventAggregator.Subscribe<SourcePosition>(DebuggerPositionChanged, pos =>
                {
                    // A position in another file clears the arrow, so only the editor showing that
                    // file displays it.
                    if (pos?.File.Path == codeEditor.Document.Path)
                    {
                        var (line, _) = codeEditor.Document.Contents.GetLocation(pos.StartPosition);
                        breakpointMargin.Line = line;
                    }
                    else
                    {
                        breakpointMargin.Line = null;
                    }
                }));
            }
        }

        public void Uninstall(CodeEditor codeEditor)
        {
            subscriptions.ForEach(s => s.Cancel());
        }
    }
}
