using System.Windows.Input;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>Alt+Up and Alt+Down move the lines of the caret or the selection one line up or down.</summary>
    class MoveLineUpDownBehavior : ICodeEditorBehavior
    {
        private CodeEditor codeEditor;

        public void Install(CodeEditor codeEditor)
        {
            this.codeEditor = codeEditor;
            codeEditor.avalonEditor.PreviewKeyDown += Editor_PreviewKeyDown;
        }

        private void Editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (Keyboard.Modifiers != ModifierKeys.Alt || (key != Key.Up && key != Key.Down))
                return;
            var editor = codeEditor.avalonEditor;
            var document = editor.Document;
            int start = editor.SelectionStart, length = editor.SelectionLength;
            var first = document.GetLineByOffset(start);
            var last = document.GetLineByOffset(start + length);
            if (length > 0 && last.Offset == start + length && last != first)
                last = document.GetLineByNumber(last.LineNumber - 1);
            bool up = key == Key.Up;
            int shift = up
                ? (first.LineNumber > 1 ? -document.GetLineByNumber(first.LineNumber - 1).TotalLength : 0)
                : (last.LineNumber < document.LineCount ? document.GetLineByNumber(last.LineNumber + 1).Length + last.DelimiterLength : 0);
            if (EditorText.MoveLines(document, first.LineNumber, last.LineNumber, up))
                editor.Select(start + shift, length);
            e.Handled = true;
        }

        public void Uninstall(CodeEditor codeEditor) => codeEditor.avalonEditor.PreviewKeyDown -= Editor_PreviewKeyDown;
    }
}
