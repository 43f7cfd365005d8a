/*
 * Holds what is needed to rebuild a query: the provider name finds the remote, the connection
 * settings load the connection, and the query settings create the query.
 */
namespace RalneRa.Connectors
{
    public class LinkData
    {
        public LinkData(string providerName, IConnectionSettings connectionSettings, IQueryInfo querySettings)
        {
            this.QuerySettings = querySettings;
            this.ProviderName = providerName;
            this.ConnectionSettings = connectionSettings;
        }

        public IQueryInfo QuerySettings { get; }
        public string ProviderName { get; }
        public IConnectionSettings ConnectionSettings { get; }
    }
}
