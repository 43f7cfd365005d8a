/*
 * Describes a diagnostic as a span of text plus a message and a severity that defaults to Error.
 * Substring throws if the span falls outside the text passed in.
 */
namespace RalneRa.ProjectSystem;

public class ErrorInfo
{
    public ErrorInfo(int position, int length, string message)
    {
        Position = position;
        Message = message;
        Length = length;
    }

    public int Position { get; private set; }

    public int Length { get; private set; }

    public string Message { get; private set; }

    public ErrorSeverity Severity { get; set; } = ErrorSeverity.Error;

    public string GetContent(string originalString)
    {
        return originalString.Substring(Position, Length);
    }

    public string Display(string originalString)
    {
        // Marks the span inline: for "abcdef" with Position 2 and Length 2 this returns
        // "ab>>>cd<<<ef".
        return string.Format("{0}>>>{1}<<<{2}", originalString.Substring(0, Position), originalString.Substring(Position, Length), originalString.Substring(Position + Length));
    }

    public override string ToString()
    {
        return Message;
    }
}
