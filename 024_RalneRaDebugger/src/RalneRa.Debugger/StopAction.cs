/*
 * Modes for stopping on exceptions; AllExceptions and UnhandledExceptions are aliases with the
 * same values.
 */
namespace RalneRa.Debugger
{
    public enum StopOnExceptions
    {
        All,
        Unhandled,
        No,
        AllExceptions = All,
        UnhandledExceptions = Unhandled
    }
}
