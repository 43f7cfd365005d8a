using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RalneRa.Data
{
    public static class TabularSyncExtensions
    {
        /// <summary>
        /// Makes the rows of the table those of the source, matched on the id column: a matched row takes the source's values of
        /// the columns both have (but its own read-only ones), an unmatched row is deleted and an unmatched source row is added.
        /// Rows without an id never match.
        /// </summary>
        public static void UpdateFrom(this ITabular tabular, string idColumnName, ITabular source)
        {
            var columns = tabular.Columns.Where(c => !c.IsReadOnly && source.Columns.HasColumn(c.Name)).Select(c => c.Name).ToList();
            var sourceRows = source.Rows.Where(r => GetId(source, r, idColumnName) != null)
                .GroupBy(r => GetId(source, r, idColumnName)).ToDictionary(g => g.Key, g => g.First());
            var matched = new HashSet<ITabularRow>();

            foreach (var row in tabular.Rows.ToList())
            {
                var id = GetId(tabular, row, idColumnName);
                if (id != null && sourceRows.TryGetValue(id, out var sourceRow) && matched.Add(sourceRow))
                    columns.ForEach(c => row.Set(c, sourceRow.Get(c)));
                else
                    tabular.Delete(row);
            }

            foreach (var sourceRow in source.Rows.Where(r => !matched.Contains(r)).ToList())
            {
                var row = tabular.AddRow();
                columns.ForEach(c => row.Set(c, sourceRow.Get(c)));
            }
        }

        /// <summary>
        /// An in-memory copy of the table's current data.
        /// </summary>
        public static ITabular Snapshot(this ITabular tabular) =>
            new TabularFrom2DArray(tabular.Name, tabular.To2DArray(), tabular.Columns.Select(c => c.Name));

        public static object[,] To2DArray(this ITabular tabular)
        {
            var rows = tabular.Rows;
            var values = new object[rows.Count, tabular.Columns.Count];
            for (int i = 0; i < rows.Count; i++)
                for (int j = 0; j < tabular.Columns.Count; j++)
                    values[i, j] = rows[i][j];
            return values;
        }

        private static string GetId(ITabular tabular, ITabularRow row, string idColumnName)
        {
            var id = tabular.Columns.HasColumn(idColumnName) ? row.Get(idColumnName) : null;
            return id == null || id as string == "" ? null : System.Convert.ToString(id, CultureInfo.InvariantCulture);
        }
    }
}
