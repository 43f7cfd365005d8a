using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RalneRa.Data;

namespace RalneRa.Connectors.UI.Diff
{
    /// <summary>
    /// Three-way merge of a linked table: the base (the data as of the last sync), the remote's and the local table's data,
    /// rows matched on the id column. A change made on one side only is taken; a cell changed on both sides to different
    /// values, or a row deleted on one side and changed on the other, is a merge conflict that a choice must resolve.
    /// </summary>
    public class MergeData
    {
        private readonly List<string> columns;
        private readonly List<MergeRow> rows = new List<MergeRow>();

        public MergeData(ITabular origin, string idColumn, ITabular remote, ITabular local)
        {
            BaseTabular = origin;
            columns = origin.Columns.Select(c => c.Name).ToList();
            var baseRows = KeyedRows(origin, idColumn);
            var remoteRows = KeyedRows(remote, idColumn);
            var localRows = KeyedRows(local, idColumn);
            RemoteDiff = new TabularDiff(origin, baseRows, remote, remoteRows, columns);
            LocalDiff = new TabularDiff(origin, baseRows, local, localRows, columns);

            var baseById = ById(baseRows);
            var remoteById = ById(remoteRows);
            var localById = ById(localRows);
            foreach (var id in baseById.Keys.Concat(remoteById.Keys).Concat(localById.Keys).Distinct().ToList())
            {
                AddRow(Find(baseById, id), remote, Find(remoteById, id), local, Find(localById, id));
            }
            remoteRows.Where(r => r.Key == null).ToList().ForEach(r => AddRow(null, remote, r.Value, local, null));
            localRows.Where(r => r.Key == null).ToList().ForEach(r => AddRow(null, remote, null, local, r.Value));
        }

        public ITabular BaseTabular { get; }

        public ITabularDiff RemoteDiff { get; }

        public ITabularDiff LocalDiff { get; }

        public IEnumerable<MergeRow> Rows => rows;

        public bool HasMergeConflict => rows.Any(r => r.HasMergeConflict);

        /// <summary>
        /// The merged data: the rows kept by their chosen option, with the chosen value of each cell.
        /// </summary>
        public ITabular GetTabular()
        {
            var kept = rows.Where(r => r.SelectedMergeOption.Keep).Select(r => r.GetRowValues().ToArray()).ToList();
            var data = new object[kept.Count, columns.Count];
            for (int i = 0; i < kept.Count; i++)
                for (int j = 0; j < columns.Count; j++)
                    data[i, j] = kept[i][j];
            return new TabularFrom2DArray(BaseTabular.Name, data, columns.ToDictionary(c => c, c => typeof(object)));
        }

        private void AddRow(ITabularRow baseRow, ITabular remote, ITabularRow remoteRow, ITabular local, ITabularRow localRow)
        {
            var cells = new List<MergeCell>();
            var row = new MergeRow(cells, baseRow != null, localRow != null, remoteRow != null);
            foreach (var column in columns)
            {
                var cell = new MergeCell(row);
                var baseValue = baseRow?.Get(column);
                if (baseRow != null)
                    cell.OverlayBaseValue(baseValue);
                if (remoteRow != null && (baseRow == null || !SameValue(baseValue, Value(remote, remoteRow, column, baseValue))))
                    cell.OverlayRemoteValue(Value(remote, remoteRow, column, baseValue));
                if (localRow != null && (baseRow == null || !SameValue(baseValue, Value(local, localRow, column, baseValue))))
                    cell.OverlayLocalValue(Value(local, localRow, column, baseValue));
                cells.Add(cell);
            }
            row.Initialize();
            rows.Add(row);
        }

        // a column that one side doesn't have is no change on that side
        private static object Value(ITabular tabular, ITabularRow row, string column, object baseValue) =>
            tabular.Columns.HasColumn(column) ? row.Get(column) : baseValue;

        // Excel and a remote hold the same value in different types (1.0 and 1) and an empty cell as null or ""
        private static bool SameValue(object a, object b) =>
            Equals(a, b) || Key(a) == Key(b);

        private static string Key(object value) =>
            value == null || value as string == "" ? null : System.Convert.ToString(value, CultureInfo.InvariantCulture);

        private static List<KeyValuePair<string, ITabularRow>> KeyedRows(ITabular tabular, string idColumn) =>
            tabular.Rows.Select(r => new KeyValuePair<string, ITabularRow>(tabular.Columns.HasColumn(idColumn) ? Key(r.Get(idColumn)) : null, r)).ToList();

        private static Dictionary<string, ITabularRow> ById(IEnumerable<KeyValuePair<string, ITabularRow>> rows) =>
            rows.Where(r => r.Key != null).GroupBy(r => r.Key).ToDictionary(g => g.Key, g => g.First().Value);

        private static ITabularRow Find(Dictionary<string, ITabularRow> rows, string id) =>
            rows.TryGetValue(id, out var row) ? row : null;

        /// <summary>
        /// The changes of one side against the base.
        /// </summary>
        private class TabularDiff : ITabularDiff
        {
            public TabularDiff(ITabular origin, List<KeyValuePair<string, ITabularRow>> baseRows, ITabular changed, List<KeyValuePair<string, ITabularRow>> changedRows, List<string> columns)
            {
                var changedById = ById(changedRows);
                var baseById = ById(baseRows);
                InsertedRows = changedRows.Where(r => r.Key == null || !baseById.ContainsKey(r.Key)).Select(r => r.Value).ToList();
                DeletedRows = baseRows.Where(r => r.Key == null || !changedById.ContainsKey(r.Key)).Select(r => r.Value).ToList();
                UpdatedRows = baseById
                    .Where(b => changedById.ContainsKey(b.Key))
                    .Select(b => new RowDiff(changedById[b.Key], columns
                        .Where(c => !SameValue(b.Value.Get(c), Value(changed, changedById[b.Key], c, b.Value.Get(c))))
                        .ToDictionary(c => c, c => new RowChange(c, b.Value.Get(c)))))
                    .Where(d => d.ChangesDict.Any())
                    .ToList<IRowDiff>();
            }

            public IReadOnlyList<ITabularRow> DeletedRows { get; }
            public IReadOnlyList<ITabularRow> InsertedRows { get; }
            public IReadOnlyList<IRowDiff> UpdatedRows { get; }
        }
    }
}
