/*
 * Immutable value holding a change's position, length and new text, all set at construction.
 */
namespace RalneRa.ProjectSystem;

public struct SourceTextChangeInfo(int position, int length, string newText)
{
    public int Position { get; } = position;

    public int Length { get; } = length;

    public string NewText { get; } = newText;
}
