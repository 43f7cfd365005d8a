/*
 * Adapts the workbook links repository to INamedQueriesStore. Writes turn each IQuery into
 * LinkData through GetLinkData. Reads rebuild an IQuery by finding the remote by provider name,
 * loading the connection and creating the query. The repository's StoreChanged event is raised
 * again with this store as the sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.Connectors.UI;
using RalneRa.Data;

namespace RalneRa.Connectors
{
    public class WorkbookQueriesStore : INamedQueriesStore
    {
        private readonly IWorkbookLinksRepository linkStore;
        private readonly RemotesList remotesList;

        public IEnumerable<string> GetQueryNames()
        {
            // Returns null, not an empty sequence, when the repository's GetAll returns null.
            return this.linkStore.GetAll()?.Keys;
        }

        public bool TryGetQuery(string tableName, out IQuery query)
        {
            LinkData linkData;
            if (this.linkStore.TryGetLink(tableName, out linkData))
            {
                query = CreateQuery(linkData);
                return true;
            }

            query = null;
            return false;
        }

        public event EventHandler StoreChanged;

        public IQuery GetQuery(string tableName)
        {
            IQuery query;
            if (TryGetQuery(tableName, out query))
            {
                return query;
            }

            // Thrown with no message when the table has no stored link.
            throw new KeyNotFoundException();
        }

        public WorkbookQueriesStore(IWorkbookLinksRepository workbookLinksRepository, RemotesList remotesList)
        {
            this.remotesList = remotesList;
            this.linkStore = workbookLinksRepository;
            this.linkStore.StoreChanged += (s, e) => this.StoreChanged?.Invoke(this, e);
        }

        public void SaveAll(Dictionary<string, IQuery> data)
        {
            // Keys are kept unchanged; each query value is turned into LinkData.
            this.linkStore.SaveAll(data.ToDictionary(q => q.Key, kvp => kvp.Value.GetLinkData()));
        }

        public void RemoveQuery(string tableName)
        {
            this.linkStore.RemoveQuery(tableName);
        }

        public void SetQuery(string tableName, IQuery query)
        {
            this.linkStore.SetQuery(tableName, query.GetLinkData());
        }

        private IQuery CreateQuery(LinkData queryInfo)
        {
            // The reverse of GetLinkData: the remote is found by ProviderName, the connection is
            // loaded from ConnectionSettings, and the query is created from QuerySettings.
            return this.remotesList.GetRemote(queryInfo.ProviderName).LoadConnection(queryInfo.ConnectionSettings).CreateQuery(queryInfo.QuerySettings);
        }
    }

}
