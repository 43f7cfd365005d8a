/*
 * Presents another ITabular as a reshaped view: columns can be renamed, given value converters,
 * dropped or joined by calculated columns, and rows can be filtered by a predicate, while the row
 * data itself stays in the wrapped table. Reading a row wraps an original row in a MappedRow,
 * which resolves each view column to its original column and runs that column's converter, or
 * calls a calculated column's function. Writes, deletes, inserts, loading and saving go straight
 * to the wrapped table. Every change to the column set must be followed by rebuilding the index
 * map that query criteria use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public class TabularMapped : ITabular
    {
        private readonly ITabular original;
        private ColumnsCollection<ITabularColumn> columns;
        /// <summary>
        /// Maps a column's position in this view to its position in the wrapped table, only for
        /// mapped columns; calculated columns have no entry.
        /// </summary>
        private Dictionary<int, int> columnIndexMap;

        public long? RowCountEstimate => rowFilterPredicate != null ? null : original.RowCountEstimate;

        public ITabular Original => original;

        /// <summary>
        /// Starts out accepting every row, so an unfiltered view lets all original rows through
        /// until FilterRows replaces it.
        /// </summary>
        private Func<ITabularRow, bool> rowFilterPredicate = x => true;

        public TabularMapped(ITabular original, string name = null)
        {
            this.original = original;
            this.Name = name ?? original.Name;
            this.columns = new ColumnsCollection<ITabularColumn>(
                original.Columns
                    .Select(c => new MappedColumn(this, c))
                    .Where(x => x != null)
            );
            InitColumnIndexMap();
        }

        private void InitColumnIndexMap()
        {
            // Looks each original column up by its original name, so renaming a view column does
            // not break the map. Example: original columns A, B, C with A skipped gives view
            // columns B, C and the map {0→1, 1→2}.
            this.columnIndexMap = columns
                .Select((c, i) => new { c, i})
                .Where(x => x.c is MappedColumn)
                .Select(x => new { i = x.i, c = (MappedColumn)x.c })
                .ToDictionary(x => x.i, x => original.Columns.GetColumnNumber(x.c.OriginalColumn.Name));
        }

        private ITabularRow MapRow(ITabularRow r) => new MappedRow(this, r, columns);

        #region Enumaration
        /// <summary>
        /// Rows is rebuilt on every access, so each indexer call maps and filters the whole
        /// original row list again, and i counts only rows that pass the filter.
        /// </summary>
        public ITabularRow this[int i] => Rows[i];

        public string Name { get; protected set; }

        public string Id => Name;

        public IColumnsCollection Columns => columns;

        public IReadOnlyList<ITabularRow> Rows => original.Rows.Select(MapRow).Where(rowFilterPredicate).AsReadonly();

        public ITabularDiff Diff => new MappedDiff(this, original.Diff);

        private class MappedDiff : ITabularDiff
        {
            private readonly TabularMapped tabular;
            private readonly ITabularDiff original;
            private Dictionary<string, string> originalToOurColumnsMap;

            public MappedDiff(TabularMapped tabular, ITabularDiff original)
            {
                this.tabular = tabular;
                this.original = original;
                // Built when the diff object is created; Diff returns a new MappedDiff on each
                // access, so the map always matches the current column set.
                originalToOurColumnsMap = tabular.columns.OfType<MappedColumn>().ToDictionary(c => c.OriginalColumn.Name, c => c.Name);
            }

            public IReadOnlyList<ITabularRow> DeletedRows => original.DeletedRows.Select(tabular.MapRow).AsReadonly();
            public IReadOnlyList<ITabularRow> InsertedRows => original.InsertedRows.Select(tabular.MapRow).AsReadonly();
            /// <summary>
            /// Changes on original columns that no longer appear in this view are dropped, and the
            /// rest are keyed by the view column name. OriginalValue is passed on as the wrapped
            /// table stores it, without the column's converter.
            /// </summary>
            public IReadOnlyList<IRowDiff> UpdatedRows =>
                original.UpdatedRows
                    .Select(rd => new RowDiff(
                        tabular.MapRow(rd.Row),
                        rd.Changes.Where(ch => originalToOurColumnsMap.ContainsKey(ch.ColumnName)).ToDictionary(ch => originalToOurColumnsMap[ch.ColumnName], ch => new RowChange(originalToOurColumnsMap[ch.ColumnName], ch.OriginalValue)))
                    )
                    .AsReadonly();
        }

        /// <summary>
        /// Value column computed from the view row and the original row; its DataType comes from
        /// the generic type given to AddCalculatedColumn.
        /// </summary>
        private class CalculatedColumn : ITabularColumn
        {
            private readonly Func<ITabularRow, ITabularRow, object> function;

            public bool Nullable => true;

            public CalculatedColumn(string name, Type type, Func<ITabularRow, ITabularRow, object> function, bool isHidden=false)
            {
                this.Name = name;
                this.function = function;
                this.IsHidden = isHidden;
                this.DataType = BaseDataType.FromBcl(type);
            }

            public object Calculate(MappedRow mappedRow, ITabularRow originalRow) => function(mappedRow, originalRow);

            public IEnumerable<object> GetSuggestedValues() => throw new NotImplementedException();

            public string Name { get; }
            public BaseDataType DataType { get; }
            public bool IsHidden { get; }
            public bool IsReadOnly => true;
            public ITabularColumnTypeConverter TypeConverter => throw new NotSupportedException("Calculated columns are readonly and therefore cannot accept outside values!");
            public bool AllowNonSuggestedValues => throw new NotImplementedException();
        }

        /// <summary>
        /// Holds no data of its own: each read and write resolves against the wrapped row and this
        /// view's column collection.
        /// </summary>
        private struct MappedRow : ITabularRow
        {
            private readonly TabularMapped tabular;
            private readonly ITabularRow mv;

            private readonly ColumnsCollection<ITabularColumn> columns;
            public ITabularRow OriginalRow => mv;

            public MappedRow(TabularMapped tabular, ITabularRow originalRow, ColumnsCollection<ITabularColumn> columns)
            {
                this.tabular = tabular;
                this.mv = originalRow;
                this.columns = columns;
            }

            public object Get(string columnName) => this[columns[columnName]];
            public void Set(string columnName, object value) => this[columns[columnName]] = value;
            public object this[int columnIndex]
            {
                // columnIndex is a position among this view's columns, not the original table's.
                get { return this[columns[columnIndex]]; }
                set { this[columns[columnIndex]] = value; }
            }


            public object this[ITabularColumn column]
            {
                get
                {
                    if (column is MappedColumn mappedColumn)
                    {
                        try
                        {
                            var origValue = OriginalRow[mappedColumn.OriginalColumn];
                            // A null original value is returned as null without reaching the
                            // converter.
                            if (origValue == null) return null;
                            return mappedColumn.MapConverter == null
                                ? origValue
                                : mappedColumn.MapConverter.Convert(OriginalRow[mappedColumn.OriginalColumn]);
                        }
                        catch (Exception ex)
                        {
                            string rowDataToErrorMessage;

                            // Gathering the row data for the message can itself fail, so it has
                            // its own guard and the original error is still reported.
                            try
                            {
                                rowDataToErrorMessage = string.Join(", ", OriginalRow.GetItemsArray().Select(x => x?.ToString()));
                            }
                            catch
                            {
                                rowDataToErrorMessage = "[Unable to retrieve row data]";
                            }

                            // Wraps any read or conversion failure with the table name, row id and
                            // raw row data, keeping the first exception as the inner one.
                            throw new FieldAccessException($"Failed to read mapped column {mappedColumn.Name} of table {tabular.Name}. Row id was {this.RowId}, original row data was: {rowDataToErrorMessage}", ex);
                        }
                    }
                    else if (column is CalculatedColumn calculatedColumn)
                    {
                        return calculatedColumn.Calculate(this, OriginalRow);
                    }
                    else throw new ArgumentException("Invalid column provided");
                }

                set
                {
                    // Unlike the getter, a null value is still handed to ConvertBack when a
                    // converter is set.
                    if (column is MappedColumn mappedColumn)
                        this.OriginalRow[mappedColumn.OriginalColumn] = mappedColumn.MapConverter == null ?
                            value
                            :
                            mappedColumn.MapConverter.ConvertBack(value);
                    else if (!(column is CalculatedColumn)) throw new ArgumentException("Invalid column provided");
                }
            }

            public ITabular Tabular => tabular;
            public long RowId => OriginalRow.RowId;
        }

        /// <summary>
        /// Wraps one original column; name, converter and nullability can be changed here while
        /// hidden, read-only and suggested-value settings always come from the original.
        /// </summary>
        public class MappedColumn : ITabularColumn
        {
            private readonly TabularMapped tabular;
            public ITabularColumn OriginalColumn { get; }

            private bool nullable;
            public bool Nullable => nullable;
            public bool IsHidden => OriginalColumn.IsHidden;
            public string Name { get; set; }
            public BaseDataType DataType { get; private set; }
            public IMappedColumnValueConverter MapConverter { get; private set; }
            public bool IsReadOnly => OriginalColumn.IsReadOnly;
            public ITabularColumnTypeConverter TypeConverter { get; }
            public bool AllowNonSuggestedValues => OriginalColumn.AllowNonSuggestedValues;

            public MappedColumn AutoDetectType()
            {
                // Reads this column's converted value from every row of the view, filter included,
                // and keeps only non-null values. If exactly one runtime type remains it becomes
                // the DataType, for example 1, 2 and null give Int32; no values, or values of
                // mixed types such as 1 and "a", leave the type at Any.
                if (this.DataType != BaseDataType.Any) throw new InvalidOperationException("This method can only be called on columns whose type is declared as Any");
                
                var distinctTypes = 
                    tabular
                    .Select(r => r[this])
                    .Where(x => x != null)
                    .Select(c => c.GetType())
                    .Distinct();

                if (distinctTypes.Count() == 1) this.DataType = BaseDataType.FromBcl(distinctTypes.Single());
                
                return this;
            }

            public MappedColumn SetConverter(IMappedColumnValueConverter converter)
            {
                this.MapConverter = converter;
                // The view type follows the converter's output type, not the original column's
                // type.
                this.DataType = BaseDataType.FromBcl(converter.DestinationType);
                return this;
            }

            public MappedColumn SetNullable(bool nullable)
            {
                this.nullable = nullable;
                return this;
            }

            public MappedColumn SetName(string newName)
            {
                Name = newName;
                // The column collection keeps name-based lookups, so they must be refreshed after
                // a rename or lookups by the new name would miss.
                tabular.columns.RefreshNameMappings();
                return this;
            }

            public IEnumerable<object> GetSuggestedValues()
            {
                return OriginalColumn.GetSuggestedValues();
            }

            public MappedColumn(TabularMapped tabular, ITabularColumn original)
            {
                this.tabular = tabular;
                this.OriginalColumn = original;
                this.Name = original.Name;
                this.DataType = original.DataType;
                this.nullable = original.Nullable;
                this.TypeConverter = new PassthroughConverter();
            }
        }

        public void Clear() => original.Clear();

        /// <summary>
        /// Replaces any earlier predicate rather than combining with it; it applies to Rows,
        /// enumeration, the indexer and Query.
        /// </summary>
        public TabularMapped FilterRows(Func<ITabularRow, bool> rowFilterPredicate)
        {
            this.rowFilterPredicate = rowFilterPredicate;
            return this;
        }

        /// <summary>
        /// The cast to MappedRow throws InvalidCastException for a row that did not come from a
        /// TabularMapped.
        /// </summary>
        public void Delete(ITabularRow row) => this.original.Delete(((MappedRow)row).OriginalRow);

        /// <summary>
        /// The index counts rows of the filtered view, which can differ from the original row
        /// index.
        /// </summary>
        public void DeleteAt(int index) => Delete(this[index]);

        public TabularMapped AddCalculatedColumn<T>(string columnName, Func<ITabularRow, T> function) =>
            AddCalculatedColumn(columnName, (mr, r) => function(mr));

        public TabularMapped AddCalculatedColumn<T>(string columnName, Func<ITabularRow, ITabularRow, T> function)
        {
            // The wrapping lambda boxes the typed result to object as CalculatedColumn expects.
            columns.AddColumn(new CalculatedColumn(columnName, typeof(T), (mr, r) => function(mr, r)));
            // Rebuilt so view positions and the original positions of mapped columns stay matched
            // after the column set changes.
            InitColumnIndexMap();
            return this;
        }


        public Task EnsureLoadedAsync(TabularLoadScope scope, IProgressObserver progress)
        {
            return original.EnsureLoadedAsync(scope, progress);
        }

        #endregion

        public IEnumerator<ITabularRow> GetEnumerator() => Rows.GetEnumerator();

        public ITabularRow AddRow()
        {
            var originalRow = original.AddRow();
            return MapRow(originalRow);
        }

        /// <summary>
        /// The index goes to the wrapped table unchanged, so it counts original rows, not rows of
        /// the filtered view.
        /// </summary>
        public ITabularRow InsertAt(int index)
        {
            ITabularRow originalRow = original.InsertAt(index);
            return MapRow(originalRow);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public TabularMapped SkipColumns(params string[] columnNames)
        {
            foreach (var c in columnNames) columns.RemoveColumn(c);
            InitColumnIndexMap();
            return this;
        }
        
        public TabularMapped SkipColumns(Func<ITabularColumn, bool> predicate)
        {
            // Iterates a copy of the columns so that removing one does not change the sequence
            // being walked.
            foreach (var c in columns.ToArray())
                if (predicate(c)) columns.RemoveColumn(c);

            InitColumnIndexMap();
            return this;
        }

        public TabularMapped SelectColumns(params string[] columnNames)
        {
            columns.SelectColumns(columnNames);
            InitColumnIndexMap();
            return this;
        }

        public TabularMapped SetName(string newName)
        {
            this.Name = newName;
            return this;
        }

        public TabularMapped ConfigureColumn<T>(string columnName, string newName = null) => ConfigureColumn(columnName, c =>
        {
            c.SetType(typeof(T));
            if (newName != null) c.SetName(newName);
        });

        public TabularMapped ConfigureColumn(string columnName, Action<MappedColumn> columnConfigurationAction)
        {
            // The cast throws InvalidCastException when the name refers to a calculated column.
            columnConfigurationAction((MappedColumn)this.columns[columnName]);
            return this;
        }

        public TabularMapped ConfigureColumns<T>(Func<ITabularColumn, bool> filter, string newName = null)
        {
            // Each matching column is configured by its current name through the generic
            // ConfigureColumn.
            Columns.Where(filter).ForEach(c => ConfigureColumn<T>(c.Name, newName));
            return this;
        }

        public TabularMapped ConfigureColumns(Func<ITabularColumn, bool> filter, Action<MappedColumn> columnConfigurationAction)
        {
            Columns.Where                        (filter)         .ForEach(c => ConfigureColumn(c.Name, columnConfigurationAction));
            return this;
        }

        public void Reset() => original.Reset();

        public void SaveChanges() => original.SaveChanges();

        public Task SaveChangesAsync(IProgressObserver progress) => original.SaveChangesAsync(progress);

        public IEnumerable<ITabularRow> Query(IEnumerable<FilterCriterion> criteria)
        {
            // Criteria on calculated columns have no entry in the index map, so they are dropped
            // here and never reach the wrapped table.
            IEnumerable<FilterCriterion> mappedCriteria = MapCriteria(criteria);
            var rows = original.Query(mappedCriteria);
            rows = rows
                .Select(MapRow)
                .Where(rowFilterPredicate)
                 .ToArray();
            // Criteria on calculated columns are grouped per column and checked in memory against
            // each row's computed value. Example: view columns B, C and a calculated column at
            // position 2; a criterion on column 2 is left out of the original query and applied
            // here.
            criteria.Select(c => new{
                criterion = c,
                column = columns[c.Column]
            }).Where(x => x.column is CalculatedColumn).GroupBy(x => x.column)
                .ForEach(group => rows = rows.Where(r => @group.Key.CalculatedValueMeetsCriteria(r[group.Key], @group.Select(x => x.criterion))));
            return rows;
        }

        private IEnumerable<FilterCriterion> MapCriteria(IEnumerable<FilterCriterion> criteria)
        {
            return criteria
                .Where(c => columnIndexMap.ContainsKey(c.Column))
                .Select(c => new FilterCriterion(columnIndexMap[c.Column], c.Value, c.Operation));
        }

        /// <summary>
        /// Calculated-column criteria are dropped by MapCriteria, so their cost is not included.
        /// </summary>
        public double? EstimateQueryCost(IEnumerable<FilterCriterion> criteria) =>
            original.EstimateQueryCost(MapCriteria(criteria));

        /// <summary>
        /// The returned row is not checked against the row filter, so it can be one that Rows would
        /// hide.
        /// </summary>
        public ITabularRow GetRowById(long id) => MapRow(original.GetRowById(id));
    }
}
