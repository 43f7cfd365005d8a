/*
 * Exposes a named Excel table as a tabular data source tied to an optional remote query, and syncs
 * it with that query's remote table. All row and column access goes through an inner
 * TabularListObject, which is rebuilt whenever the table's structure is changed through Format.
 * The query is read from and written to the workbook's query store, and reloaded when that store
 * changes. Refresh, push and merge all end in UpdateDataFormatAndCacheAsync, which copies remote
 * data into the sheet, saves it, records a snapshot and lets the query format the table.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalneRa.Connectors
{
    class LocalTabular : ITabular, ILocalTabular
    {
        TabularListObject inner;
        IQuery query;
        private readonly IExcelAccessor excelAccessor;
        private readonly ISyncRunner syncRunner;
        private readonly string tableName;
        private readonly TableDataCache tableDataCache;
        private readonly INamedQueriesStore workbookQueriesStore;

        internal LocalTabular(IExcelAccessor excelAccessor, ISyncRunner syncRunner, string tableName, TableDataCache tableDataCache, INamedQueriesStore workbookQueriesStore)
        {
            this.excelAccessor = excelAccessor;
            this.syncRunner = syncRunner;
            this.tableName = tableName;
            this.tableDataCache = tableDataCache;
            this.workbookQueriesStore = workbookQueriesStore;
            CreateInnerTabular();
        }

        void CreateInnerTabular()
        {
            // The table is looked up by name in the active workbook through the accessor's Eval,
            // and the query is left null when the store has none for this table.
            inner = excelAccessor.Eval(
                e => new TabularListObject(e.ActiveWorkbook.GetTable(tableName)));

            workbookQueriesStore.TryGetQuery(tableName, out query);

            workbookQueriesStore.StoreChanged += WorkbookQueriesStore_StoreChanged;
        }

        private void WorkbookQueriesStore_StoreChanged(object sender, EventArgs e)
        {
            workbookQueriesStore.TryGetQuery(tableName, out query);
        }

        /// <summary>
        /// Changes made by the action can add or move columns, so the inner tabular is built again
        /// afterwards to pick up the new layout.
        /// </summary>
        public void Format(Action<ListObject> formatAction)
        {
            excelAccessor.Run(e =>
            {
                var listObject = e.ActiveWorkbook.GetTable(tableName);
                formatAction(listObject);
            });
            CreateInnerTabular();
        }

        public bool TryGetOriginalDataSnapshot(out ITabular snapshot)
        {
            return tableDataCache.TryGetTabularSnapshot(Name, out snapshot);
        }

        /// <summary>
        /// Setting the query stores it in the workbook under the table name as well as in this
        /// object.
        /// </summary>
        public IQuery Query
        {
            get => query;
            set
            {
                query = value;
                workbookQueriesStore.SetQuery(tableName, query);
            }
        }

        public async Task RefreshAsync(IConnectionCredentials connectionCredentials, IProgressObserver progressObserver)
        {
            if (Query == null)
                throw new InvalidOperationException($"Can't refresh, table {Name} doesn't have a query assigned!");

            progressObserver.CurrentOperation = $"Loading data from remote {Query.Connection.Remote.Name} into table {this.Name}";

            var remoteTabular = await Query.GetDataAsync(connectionCredentials, progressObserver);
            await remoteTabular.EnsureLoadedAsync(TabularLoadScope.Full, progressObserver);
            await UpdateDataFormatAndCacheAsync(progressObserver, remoteTabular, false);
        }

        public async Task PushAsNewAsync(IConnection connection, IConnectionCredentials connectionCredentials, IProgressObserver progressObserver)
        {
            if (Query != null)
                throw new InvalidOperationException($"Can't push {Name} as new remote table, this table is already bound to a query!");

            // Creating the remote table assigns the query through the setter, so the binding is
            // also written to the workbook store before any data moves.
            this.Query = await connection.CreateTableAsync(this, connectionCredentials, progressObserver);

            var remoteTabular = await Query.GetDataAsync(connectionCredentials, progressObserver);
            await remoteTabular.EnsureLoadedAsync(TabularLoadScope.Full, progressObserver);
            // The new remote table is filled from the local rows, keyed by the query's id column,
            // saved, and then read back into the sheet with isNew set for formatting.
            remoteTabular.UpdateFrom(Query.IdColumnName, this);
            await remoteTabular.SaveChangesAsync(progressObserver);

            await UpdateDataFormatAndCacheAsync(progressObserver, remoteTabular, true);
        }

        public async Task UpdateDataFormatAndCacheAsync(IProgressObserver progressObserver, ITabular remoteTabular, bool isNew)
        {
            // The local table is reloaded in full, then missing remote columns are inserted after
            // the visible local columns; the count of non-hidden columns is the insert position,
            // so with three visible columns the new ones start at the fourth.
            await EnsureLoadedAsync(TabularLoadScope.Full, progressObserver);

            this.EnsureColumnsExist(remoteTabular.Columns.Select(c => c.Name), this.Columns.Count(c => !c.IsHidden));

            this.UpdateFrom(Query.IdColumnName, remoteTabular);

            await SaveChangesAsync(progressObserver);

            // The snapshot is taken after saving, so it matches what both sides now hold and
            // serves as the common origin for the next merge.
            SaveSnapshot(remoteTabular);

            Query.FormatLocalTable(this, remoteTabular, isNew);
        }

        void SaveSnapshot(ITabular remoteTabular)
        {
            // Columns that are hidden or read-only on the remote, except the id column, and
            // columns hidden locally are left out of the snapshot.
            var snapshot = this
                .Map()
                .SkipColumns(
                    remoteTabular.Columns.Where(c => c.Name != Query.IdColumnName && (c.IsHidden || c.IsReadOnly)).Concat(this.Columns.Where(c => c.IsHidden)).Select(c => c.Name).ToArray()
                );

            tableDataCache.SaveSnapshot(Name, snapshot);
        }

        public DateTime? GetLastSyncTime()
        {
            // Returns null when no snapshot time stamp has been stored for this table name.
            if (tableDataCache.TryGetLastSnapshotTimeStamp(Name, out var lastTimeStamp))
                return lastTimeStamp;
            else
                return null;
        }

        public async Task MergeAsync(IConnectionCredentials connectionCredentials, Func<UI.Diff.MergeData, Option<ITabular>> mergeResolverFunction, IProgressObserver progressObserver)
        {
            //By default the local copy of the original data won't be preserved, we'll have to store it on table's first export
            if (Query == null)
                throw new InvalidOperationException($"Can't compare changes, table {Name} doesn't have a query assigned!");

            await EnsureLoadedAsync(TabularLoadScope.Full, progressObserver);

            progressObserver.CurrentOperation = $"Detecting local and remote changes...";

            var remoteTabular = await Query.GetDataAsync(connectionCredentials, progressObserver);
            await remoteTabular.EnsureLoadedAsync(TabularLoadScope.Full, progressObserver);

            // Without a stored snapshot, the remote data itself is taken as the origin for the
            // comparison.
            if (!tableDataCache.TryGetTabularSnapshot(Name, out var originTabular))
                originTabular = remoteTabular.Snapshot();

            var mergeData = new UI.Diff.MergeData(originTabular, query.IdColumnName, remoteTabular, this);

            // The resolver's Option result goes to DoAsync, whose callback writes the resolved
            // table into the remote, saves it, then refreshes the local table, snapshot and format
            // from the saved remote.
            await mergeResolverFunction(mergeData).DoAsync(async newData =>
            {
                remoteTabular.UpdateFrom(Query.IdColumnName, newData);

                progressObserver.CurrentOperation = $"Saving changes to remote table {remoteTabular.Name}";
                await remoteTabular.SaveChangesAsync(progressObserver);

                progressObserver.CurrentOperation = $"Updating local table {this.Name}";
                await UpdateDataFormatAndCacheAsync(progressObserver, remoteTabular, false);
            });
        }


        #region ITabular implementation facade
        public async Task EnsureLoadedAsync(TabularLoadScope scope, IProgressObserver progress)
        {
            // Resetting first discards rows already read, so each load reflects the sheet as it is
            // now, including edits made outside this object.
            inner.Reset();
            await inner.EnsureLoadedAsync(scope, progress);
        }

        public long? RowCountEstimate => inner.RowCountEstimate;

        public string Name => inner.Name;

        public string Id => inner.Id;

        public IColumnsCollection Columns => inner.Columns;

        public IReadOnlyList<ITabularRow> Rows => inner.Rows;

        public ITabularDiff Diff => inner.Diff;

        public void SaveChanges() => inner.SaveChanges();

        public Task SaveChangesAsync(IProgressObserver progress) => inner.SaveChangesAsync(progress);

        public ITabularRow GetRowById(long id) => inner.GetRowById(id);

        public void Clear() => inner.Clear();

        public void Delete(ITabularRow row) => inner.Delete(row);
        public void DeleteAt(int index) => inner.DeleteAt(index);
        public ITabularRow InsertAt(int index) => inner.InsertAt(index);
        public ITabularRow AddRow() => inner.AddRow();

        IEnumerable<ITabularRow> ITabular.Query(IEnumerable<FilterCriterion> criteria) => inner.Query(criteria);

        public void Reset() => inner.Reset();

        public double? EstimateQueryCost(IEnumerable<FilterCriterion> criteria) => inner.EstimateQueryCost(criteria);

        public IEnumerator<ITabularRow> GetEnumerator() => inner.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
            inner.GetEnumerator();
        #endregion
    }
}
