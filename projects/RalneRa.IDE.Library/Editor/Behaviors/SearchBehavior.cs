using Jot;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>Find and replace (Ctrl+F, Ctrl+H, F3) in the search panel, the matches highlighted.</summary>
    class SearchBehavior(Tracker tracker, Services.HighlightService highlightService, EditorSearchHistory searchHistory) : ICodeEditorBehavior
    {
        public void Install(CodeEditor codeEditor) =>
            new SearchPanel2().Attach(codeEditor.avalonEditor, segments => highlightService.Highlight(segments, HighlightType.Search), tracker, searchHistory);

        public void Uninstall(CodeEditor codeEditor)
        {
        }
    }
}
