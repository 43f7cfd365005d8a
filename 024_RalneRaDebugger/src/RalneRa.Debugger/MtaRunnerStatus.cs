/*
 * Phases of the runner's worker thread, reported through its Status property.
 */
namespace RalneRa.Debugger
{
    public enum MtaRunnerStatus
    {
        NotStarted,
        Working,
        Stopped
    }
}
