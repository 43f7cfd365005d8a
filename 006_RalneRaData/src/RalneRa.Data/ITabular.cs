/*
 * Contracts for in-memory tables. ITabular exposes rows and columns, edits them, and filters them
 * with FilterCriterion queries. It tracks pending edits in an ITabularDiff of deleted, inserted
 * and updated rows, which SaveChanges and Reset act on. EnsureLoadedAsync takes a
 * TabularLoadScope, so a table can load its schema alone or in full. Rows read and write cells by
 * column name, position or column object, and link back to their table.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;

namespace RalneRa.Data
{
    #region In-memory objects
    public interface ITabular : IEnumerable<ITabularRow>
    {
        /// <summary>
        /// Nullable, so an implementation can report that it has no estimate.
        /// </summary>
        long? RowCountEstimate { get; }
        string Name { get; }
        string Id { get; }

        IColumnsCollection Columns { get; }

        ITabularRow GetRowById(long id);
        IReadOnlyList<ITabularRow> Rows { get; }
        void Clear();
        void Delete(ITabularRow row);
        void DeleteAt(int index);
        ITabularRow InsertAt(int index);
        ITabularRow AddRow();

        IEnumerable<ITabularRow> Query(IEnumerable<FilterCriterion> criteria);

        Task EnsureLoadedAsync(TabularLoadScope scope, IProgressObserver progress);
        /// <summary>
        /// Pending changes since the last load or save, grouped as deletions, insertions and
        /// updates.
        /// </summary>
        ITabularDiff Diff { get; }
        void Reset();
        void SaveChanges();
        Task SaveChangesAsync(IProgressObserver progress);

        /// <summary>
        /// Nullable like RowCountEstimate, so a table may give no cost for a given set of criteria.
        /// </summary>
        double? EstimateQueryCost(IEnumerable<FilterCriterion> criteria);
    }
    #endregion

    #region Columns
    public enum To
    {
        One,
        /// <summary>
        /// List of items. Can be null.
        /// </summary>
        Many
    }
    public interface ITabularColumn
    {
        bool IsReadOnly { get; }
        string Name { get; }
        BaseDataType DataType { get; }
        bool Nullable { get; }
        /// <summary>
        /// Hidden columns cannot be changed via data outputs. This
        /// is usually checked by the UX.
        /// </summary>
        bool IsHidden { get; }
        IEnumerable<object> GetSuggestedValues();
        bool AllowNonSuggestedValues { get; }
    }

    public interface ITabularColumnTypeConverter
    {
        object From(object value);
        object Back(object value);
    }
    #endregion

    #region Rows
    public interface ITabularRow
    {
        long RowId { get; }

        object Get(string columnName);
        void Set(string columnName, object value);
        
        /// <summary>
        /// Same cell access as Get and Set, but by column position or column object instead of by
        /// name.
        /// </summary>
        object this[int columnIndex] { get; set; }
        object this[ITabularColumn column] { get; set; }
        ITabular Tabular { get; }
    }
    #endregion

    #region Diffing

    public interface ITabularDiff
    {
        IReadOnlyList<ITabularRow> DeletedRows { get; }
        IReadOnlyList<ITabularRow> InsertedRows { get; }
        IReadOnlyList<IRowDiff> UpdatedRows { get; }
    }

    #endregion

    public interface ITabularColumnGroupProvider
    {
        IEnumerable<IReadOnlyDictionary<string, object>> GetNonUniqueValues(IEnumerable<FilterCriterion> criteria);
    }
}
