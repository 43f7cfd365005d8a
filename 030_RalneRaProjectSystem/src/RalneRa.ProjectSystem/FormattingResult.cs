using System.Diagnostics.CodeAnalysis;

namespace RalneRa.ProjectSystem;

/// <summary>
/// Represents the result of a formatting operation.
/// </summary>
[SuppressMessage("ReSharper", "ArrangeAccessorOwnerBody")]
public class FormattingResult
{
    /// <summary>
    /// Indicates whether the formatting operation was successful.
    /// </summary>
    public bool Success { get; }

    /// <summary>
    /// Gets the formatted text.
    /// </summary>
    public string Text { get; }

    /// <summary>
    /// Gets the caret position.
    /// </summary>
    public int CaretPosition { get; }

    public FormattingResult(bool success, string text, int caretPosition)
    {
        Success = success;
        Text = text;
        CaretPosition = caretPosition;
    }
}
