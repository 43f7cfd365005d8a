/*
 * Immutable pair returned when the pull dialog is accepted: the name for the new local table and
 * the query chosen to fill it.
 */
namespace RalneRa.Connectors.UI
{
    public class PullAsNewTableDialogResult
    {
        public PullAsNewTableDialogResult(string localTableName, IQuery query)
        {
            LocalTableName = localTableName;
            Query = query;
        }

        public string LocalTableName { get; }
        public IQuery Query { get; }
    }
}
