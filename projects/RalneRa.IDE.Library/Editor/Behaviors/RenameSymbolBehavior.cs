using RalneRa.Apps.Contract;
using RalneRa.UI.Panes.CodeEditor.Services;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>F2 renames the symbol under the caret in the rename panel.</summary>
    class RenameSymbolBehavior(AnalysisService analysisService, IDialogService dialogService) : ICodeEditorBehavior
    {
        public void Install(CodeEditor codeEditor) => new RenameSymbolPanel().Attach(codeEditor, analysisService, dialogService);

        public void Uninstall(CodeEditor codeEditor)
        {
        }
    }
}
