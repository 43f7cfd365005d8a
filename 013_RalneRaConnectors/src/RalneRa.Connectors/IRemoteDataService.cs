/*
 * Declares what a remote data source must provide so that local Excel tables can be pushed to it
 * and refreshed from it. This covers listing a catalog of queries, fetching or creating tables
 * asynchronously with progress reporting, and formatting the resulting worksheet list object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using Microsoft.Office.Interop.Excel;

namespace RalneRa.Connectors
{
    public interface IRemoteDataService
    {
        ITabular PrepareLocalTableForPush(ITabular tabular, LocalDataService localDataService);
        /// <summary>
        /// Unlike the push variant, this one also receives the fetched remote table and the query
        /// that produced it.
        /// </summary>
        ITabular PrepareLocalTableForPull(ITabular tabular, LocalDataService localDataService, ITabular remoteTable, IQueryDefinition query);
        Task<IEnumerable<IQueryDefinition>> GetQueryCatalogAsync(IProgressObserver progressObserver);
        Task<ITabular> GetDataAsync(IQueryDefinition query, IProgressObserver progressObserver);
        Task<IQueryDefinition> CreateTableAsync(ITabular data, IProgressObserver progressObserver);

        bool SupportsNavigateToRemote(IQueryDefinition query);
        /// <summary>
        /// Reports whether CreateTableAsync can publish a new local table to the remote side.
        /// </summary>
        bool SupportsPushNewTable { get; }

        Task NavigateToAsync(IQueryDefinition query, IProgressObserver progressObserver);
        void FormatLocalTable(ITabular data, IQueryDefinition query, ListObject listObject, bool isNew);
        string GetIdColumn(IQueryDefinition query);
    }
}
