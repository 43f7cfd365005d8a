namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>A part of the code editor's work, installed when the editor loads and uninstalled when its document closes.</summary>
    public interface ICodeEditorBehavior
    {
        void Install(CodeEditor codeEditor);

        void Uninstall(CodeEditor codeEditor);
    }
}
