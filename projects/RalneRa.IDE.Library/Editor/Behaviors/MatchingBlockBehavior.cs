using System.Windows.Input;
using RalneRa.UI.Panes.CodeEditor.Services;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>Ctrl+] moves the caret to the matching part of the block it is on (bracket, BEGIN/END, CASE/END).</summary>
    class MatchingBlockBehavior(AnalysisService analysisService) : ICodeEditorBehavior
    {
        public void Install(CodeEditor codeEditor) => codeEditor.avalonEditor.PreviewKeyDown += Editor_PreviewKeyDown;

        private async void Editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var analysis = analysisService.Analysis;
            if (e.Key != Key.OemCloseBrackets || Keyboard.Modifiers != ModifierKeys.Control || analysis == null)
                return;
            e.Handled = true;
            var editor = (ICSharpCode.AvalonEdit.TextEditor)sender;
            var match = EditorText.FindMatchingSegment(await analysis.GetSegmentGroupsAsync(), editor.CaretOffset);
            if (match != null && analysis.Input == editor.Text)
                editor.CaretOffset = match.Value.Position;
        }

        public void Uninstall(CodeEditor codeEditor) => codeEditor.avalonEditor.PreviewKeyDown -= Editor_PreviewKeyDown;
    }
}
