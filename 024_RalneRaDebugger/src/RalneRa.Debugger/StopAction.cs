namespace RalneRa.Debugger
{
    public enum StopOnExceptions
    {
        All,
        Unhandled,
        No
    }
}
