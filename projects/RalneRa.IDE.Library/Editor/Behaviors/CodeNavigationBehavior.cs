using System;
using RalneRa.ProjectSystem;
using RalneRa.Tools;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>Tells where the caret went, for the navigation back and forward (EditorPositionNavigationService) and the
    /// positions registry.</summary>
    class CodeNavigationBehavior(EventAggregator eventAggregator) : ICodeEditorBehavior
    {
        private CodeEditor codeEditor;

        public void Install(CodeEditor codeEditor)
        {
            this.codeEditor = codeEditor;
            codeEditor.avalonEditor.TextArea.Caret.PositionChanged += Caret_PositionChanged;
        }

        private void Caret_PositionChanged(object sender, EventArgs e)
        {
            if (codeEditor.Document is CodeFile file)
            {
                var location = codeEditor.avalonEditor.Document.GetLocation(codeEditor.avalonEditor.CaretOffset);
                eventAggregator.Send(UIEvents.EditorPositionChangedEvent, new ItemLineData(file, location.Line - 1, location.Column - 1, false));
            }
        }

        public void Uninstall(CodeEditor codeEditor) => codeEditor.avalonEditor.TextArea.Caret.PositionChanged -= Caret_PositionChanged;
    }
}
