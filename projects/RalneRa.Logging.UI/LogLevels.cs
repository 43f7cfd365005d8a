namespace RalneRa.Logging.UI
{
    public enum LogLevels
    {
        All = 0,
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4
    }
}
