using RalneRa.Data;

namespace RalneRa.ProjectSystem.Scripting.Common
{
    /// <summary>
    /// The result of a script's run: the table it returned (none when it failed) and the line the results pane shows under it.
    /// </summary>
    public class ExecutionInfo2
    {
        public ExecutionInfo2(ITabular data, string summary)
        {
            Data = data;
            Summary = summary;
        }

        public ITabular Data { get; }

        public string Summary { get; }
    }
}
