using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using RalneRa.UI.Undocked;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>A click in the editor while the IDE's window has no focus (e.g. docked in Excel) takes the keyboard through the UI manager.</summary>
    class InputGrabBehavior(UIManager uiManager) : ICodeEditorBehavior
    {
        public void Install(CodeEditor codeEditor) => codeEditor.avalonEditor.PreviewMouseDown += Editor_PreviewMouseDown;

        private void Editor_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!uiManager.HasFocus)
                uiManager.Focus(((TextEditor)sender).TextArea);
        }

        public void Uninstall(CodeEditor codeEditor) => codeEditor.avalonEditor.PreviewMouseDown -= Editor_PreviewMouseDown;
    }
}
