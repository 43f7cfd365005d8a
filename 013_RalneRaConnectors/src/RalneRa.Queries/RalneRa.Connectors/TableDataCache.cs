/*
 * Caches table snapshots under the active workbook's "TableDataCache" sub-store, one entry per
 * name. Each call fetches the store again through WorkbookDataStoreGetter, so reads and writes go
 * to whichever workbook is active at that moment. Snapshots are stored with MessagePack as one
 * flat array and are read back as a table of objects.
 */
using System;
using System.Linq;
using MessagePack;
using RalneRa.Apps.Contract;
using RalneRa.Data;

namespace RalneRa.Connectors
{
    class TableDataCache
    {
        private readonly WorkbookDataStoreGetter workbookDataStoreGetter;

        TabularDataSerializer serializer = new TabularDataSerializer();

        public TableDataCache(WorkbookDataStoreGetter workbookDataStoreGetter)
        {
            this.workbookDataStoreGetter = workbookDataStoreGetter;
        }

        public void SaveSnapshot(string name, ITabular tabular)
        {
            var tableCacheDataStore = GetCacheDataStore();
            var serialized = serializer.Serialize(tabular);
            tableCacheDataStore.Save(name, serialized);
        }
        
        /// <summary>
        /// The timestamp is the store's last-changed time for the entry; on a miss it is
        /// default(DateTime) and the method returns false.
        /// </summary>
        public bool TryGetLastSnapshotTimeStamp(string name, out DateTime timestamp)
        {
            var cacheDataStore = GetCacheDataStore();
            if (cacheDataStore.FileExists(name))
            {
                timestamp = cacheDataStore.GetLastChangedTime(name);
                return true;
            }
            timestamp = default;
            return false;
        }

        public bool TryGetTabularSnapshot(string name, out ITabular dataSnapshot)
        {
            var cacheDataStore = GetCacheDataStore();
            if (cacheDataStore.FileExists(name))
            {
                byte[] bytes = cacheDataStore.ReadAsBytes(name);
                dataSnapshot = serializer.Deserialize(bytes);
                return true;
            }
            dataSnapshot = null;
            return false;
        }

        private IDataStore GetCacheDataStore()
        {
            return workbookDataStoreGetter.Get().Sub("TableDataCache");
        }

        class TabularDataSerializer
        {
            /// <summary>
            /// Layout: the column count, then the column names, then the cells row by row, since a
            /// 2D array enumerates in row-major order. Example: columns A and B with rows (1,x) and
            /// (2,y) become [2,"A","B",1,"x",2,"y"].
            /// </summary>
            public byte[] Serialize(ITabular tabular)
            {
                var o = new object[] { tabular.Columns.Count } 
                    .Concat(tabular.Columns.Select(c => c.Name))
                    .Concat(tabular.To2DArray().Cast<object>())
                    .ToArray();
                return MessagePackSerializer.Serialize(o);
            }

            public ITabular Deserialize(byte[] bytes)
            {
                var o = MessagePackSerializer.Deserialize<object[]>(bytes);
                // Convert.ToInt32 is used because the count comes back as a boxed integer whose
                // type need not be int.
                int columnCount = Convert.ToInt32(o[0]);
                string[] columnNames = o.Skip(1).Take(columnCount).Cast<string>().ToArray();
                var rest = o.Skip(columnCount + 1).ToArray();

                // The row count is the number of cells divided by the column count, rounded up; in
                // the example, 4 cells over 2 columns gives 2 rows. The loops then read the cells
                // back in the same row-major order.
                object[,] rows = new object[(int)Math.Ceiling(1.0m * rest.Length / columnCount), columnCount];
                var ind = 0;
                for (int i = 0; i < rows.GetLength(0); i++)
                {
                    for (int j = 0; j < rows.GetLength(1); j++)
                    {
                        rows[i, j] = rest[ind++];
                    }
                }
                
                // Every column is typed as object because the serialized form keeps no column
                // types. Column names must be distinct, or ToDictionary throws.
                return new TabularFrom2DArray("_", rows, columnNames.ToDictionary(c => c, c => typeof(object)));
            }
        }
    }
}
