using System.Linq;
using System.Windows;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>Text or files dropped on the editor are inserted where they are dropped (files as their quoted paths).</summary>
    class DragDropBehavior : ICodeEditorBehavior
    {
        public void Install(CodeEditor codeEditor)
        {
            codeEditor.avalonEditor.AllowDrop = true;
            codeEditor.avalonEditor.PreviewDragOver += Editor_DragOver;
            codeEditor.avalonEditor.PreviewDrop += Editor_Drop;
        }

        private static void Editor_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.UnicodeText) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private static void Editor_Drop(object sender, DragEventArgs e)
        {
            var editor = (ICSharpCode.AvalonEdit.TextEditor)sender;
            var text = e.Data.GetData(DataFormats.FileDrop) is string[] files
                ? string.Join(", ", files.Select(f => $"'{f}'"))
                : e.Data.GetData(DataFormats.UnicodeText) as string;
            if (text == null)
                return;
            var textView = editor.TextArea.TextView;
            var point = e.GetPosition(textView);
            var position = textView.GetPosition(new Point(point.X, point.Y + textView.VerticalOffset));
            var offset = position == null ? editor.Document.TextLength : editor.Document.GetOffset(position.Value.Line, position.Value.Column);
            editor.Document.Insert(offset, text);
            editor.CaretOffset = offset + text.Length;
            e.Handled = true;
        }

        public void Uninstall(CodeEditor codeEditor)
        {
            codeEditor.avalonEditor.PreviewDragOver -= Editor_DragOver;
            codeEditor.avalonEditor.PreviewDrop -= Editor_Drop;
        }
    }
}
