/*
 * Turns a query into LinkData, made of the remote's name, the connection parameters and the query
 * parameters, which is the form WorkbookQueriesStore stores.
 */
using RalneRa.Data;

namespace RalneRa.Connectors
{
    public static class IQueryExtensions
    {
        public static LinkData GetLinkData(this IQuery query)
        {
            return new LinkData(query.Connection.Remote.Name, query.Connection.Parameters, query.Parameters);
        }
    }
}
