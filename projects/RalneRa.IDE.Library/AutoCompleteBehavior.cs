namespace RalneRa.UI.Panes.CodeEditor
{
    /// <summary>Whether the completion list opens while typing, or only when asked for (Ctrl+Space).</summary>
    public enum AutoCompleteBehavior
    {
        Automatic,
        Manual,
    }
}
