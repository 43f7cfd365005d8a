/*
 * Helpers that read, convert, compare and copy ITabularRow values by column name or index, all
 * going through the row's own Get, Set and indexer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public static class ITabularRowExtensions
    {
        public static object[] GetItemsArray(this ITabularRow row) => row.Tabular.Columns.Select(c => row.Get(c.Name)).ToArray();

        /// <summary>
        /// Convert.ChangeType turns a stored long 5 into int 5 for Get&lt;int&gt;, but a null value
        /// throws when T is a value type.
        /// </summary>
        public static T Get<T>(this ITabularRow row, string columnName) => (T)Convert.ChangeType(row.Get(columnName), typeof(T));

        public static T Get<T>(this ITabularRow row, int columnIndex) => (T)Convert.ChangeType(row[columnIndex], typeof(T));

        public static void Set(this ITabularRow row, int columnIndex, object value) => row[columnIndex] = value;

        public static ITabularColumn GetColumn(this ITabularRow row, string propertyName) => row.Tabular.Columns[propertyName];

        public static int GetContentHashCode(this ITabularRow row)
            => HashHelper.GetCompositeHashCode(GetItemsArray(row));

        /// <summary>
        /// The related table's rows are scanned lazily on enumeration, yielding positions in Rows;
        /// object.Equals means a boxed int 5 does not match a boxed long 5.
        /// </summary>
        public static IEnumerable<int> RelatedRowsIndexes(this ITabularRow row, ITabular relatedTable, string thisKey, string relatedTableKey)
        {
            var value = row.Get(thisKey);
            return relatedTable.Rows.Select((r, i) => new { r, i }).Where(x => Equals(x.r.Get(relatedTableKey), value)).Select(x => x.i);
        }

        /// <summary>
        /// Keys of columnMap are source columns and values are destination columns, and read-only
        /// destination columns are skipped.
        /// </summary>
        public static void CopyFrom(this ITabularRow destinationRow, ITabularRow rowToCopy,
            Dictionary<ITabularColumn, ITabularColumn> columnMap)
        {
            foreach (var pair in columnMap)
                if (!pair.Value.IsReadOnly)
                {
                    var value = rowToCopy.Get(pair.Key.Name);
                    destinationRow.Set(pair.Value.Name, value);
                }
        }
    }
}
