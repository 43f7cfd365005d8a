using System;
using RalneRa.Services;
using RalneRa.ProjectSystem;
using RalneRa.Tools;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>Puts the caret on the line asked for (go to definition, an error, navigation), also when it was asked before the
    /// editor opened: the positions registry keeps the document's last position.</summary>
    class RequestLineFocusBehavior(EventAggregator eventAggregator, DocumentPositionsRegistry positionsRegistry) : ICodeEditorBehavior
    {
        private Subscription subscription;

        public void Install(CodeEditor codeEditor)
        {
            if (codeEditor.Document is CodeFile file)
            {
                var position = positionsRegistry.GetPosition(file);
                if (position != null)
                    GoTo(codeEditor, position);
                subscription = eventAggregator.Subscribe(UIEvents.RequestFocusLineEvent, e =>
                {
                    if (e.Item == codeEditor.Document)
                        GoTo(codeEditor, e);
                });
            }
        }

        private static void GoTo(CodeEditor codeEditor, ItemLineData position)
        {
            var document = codeEditor.avalonEditor.Document;
            var line = document.GetLineByNumber(Math.Max(1, Math.Min(position.Line + 1, document.LineCount)));
            codeEditor.avalonEditor.CaretOffset = line.Offset + Math.Max(0, Math.Min(position.CharIndex, line.Length));
            codeEditor.avalonEditor.ScrollToLine(line.LineNumber);
        }

        public void Uninstall(CodeEditor codeEditor) => subscription?.Cancel();
    }
}
