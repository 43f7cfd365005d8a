// Stand-in for AvalonEdit (not served here): the callers import this namespace but call nothing in it (their search
// panel is their own SearchPanel2).
namespace ICSharpCode.AvalonEdit.Search
{
    internal static class SearchPanel
    {
    }
}
