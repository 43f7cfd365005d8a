using System.ComponentModel;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.UI.Main;
using RalneRa.UI.Panes.CodeEditor.Services;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>Marks where the debugger paused: the statement's background, the arrow in the breakpoint margin, the line in view.</summary>
    class DebuggerPositionDrawBehavior(DebuggerVM debuggerVM, HighlightService highlightService, EventAggregator eventAggregator) : ICodeEditorBehavior
    {
        private CodeEditor codeEditor;

        public void Install(CodeEditor codeEditor)
        {
            this.codeEditor = codeEditor;
            debuggerVM.PropertyChanged += DebuggerVM_PropertyChanged;
            Draw();
        }

        private void DebuggerVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DebuggerVM.Position))
                Draw();
        }

        private void Draw()
        {
            var position = debuggerVM.Position;
            var here = position != null && position.File.Path == codeEditor.Document.Path && position.StartPosition <= codeEditor.avalonEditor.Document.TextLength;
            highlightService.Highlight(here ? new[] { new Segment(position.StartPosition, position.Length) } : null, HighlightType.ActiveFrame);
            if (here)
                codeEditor.avalonEditor.ScrollToLine(codeEditor.avalonEditor.Document.GetLineByOffset(position.StartPosition).LineNumber);
            eventAggregator.Send(BreakpointMarginBehavior.DebuggerPositionChanged, position);
        }

        public void Uninstall(CodeEditor codeEditor) => debuggerVM.PropertyChanged -= DebuggerVM_PropertyChanged;
    }
}
