/*
 * Describes rows changed by a tabular diff. A RowDiff pairs a row with its changed columns keyed
 * by column name. Each RowChange keeps that column's original value. HasChanges reports whether a
 * diff has any inserted, deleted or updated rows.
 */
using System.Collections.Generic;
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Data
{
    /// <summary>
    /// For a single row describes the original value of the columns that
    /// have changed
    /// </summary>
    public class RowDiff : IRowDiff
    {
        public RowDiff(ITabularRow ourRow, Dictionary<string, RowChange> changes)
        {
            Row = ourRow;
            // The dictionary is stored as passed, so later edits by the caller show up in
            // ChangesDict and Changes.
            ChangesDict = changes;
        }

        public ITabularRow Row { get; }

        public Dictionary<string, RowChange> ChangesDict { get; }

        public IReadOnlyList<RowChange> Changes => ChangesDict.Values.AsReadonly();
    }

    public class RowChange
    {
        /// <summary>
        /// Column name
        /// </summary>
        public string ColumnName { get; set; }
        public object OriginalValue { get; set; }

        public RowChange(string columnName, object originalValue)
        {
            ColumnName = columnName;
            OriginalValue = originalValue;
        }
    }
    public static class ITabularDiffExtensions
    {
        /// <summary>
        /// The || checks stop at the first non-empty sequence, but each Count() call enumerates its
        /// sequence in full.
        /// </summary>
        public static bool HasChanges(this ITabularDiff diff) =>
            diff.InsertedRows.Count() > 0 ||
            diff.DeletedRows.Count() > 0 ||
            diff.UpdatedRows.Count() > 0;
        
    }
}
