/*
 * Wraps a sequence of payload objects of type T as an editable table: columns map each payload to
 * typed cell values, rows hold the payloads, and a diff records inserts, deletes and first-time
 * cell edits until changes are saved. Columns and rows are created on first use, either
 * synchronously through CreateColumns and GetData or ahead of time through EnsureLoadedAsync, and
 * rows always need the columns to exist first. Each column keeps a value index that is rebuilt
 * only when the diff's change token for that column is gone, and Query combines these indexes to
 * filter rows by position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Data
{
	public abstract class TabularBase<T> : ITabular
	{
		/// <summary>
		/// Reset sets up both lazy holders, so columns and rows stay unloaded until something reads
		/// them.
		/// </summary>
		public TabularBase()
		{
			Reset();
		}

		protected PayloadRow GetRow(int index) => rowsLazy.Value.GetRow(index);
		/// <summary>
		/// InsertAt and AddRow call this, so a subclass that keeps SupportsAddingItems true must
		/// override it or adding a row throws.
		/// </summary>
		protected virtual T CreateNewItem(int index) { throw new NotImplementedException(); }

		protected abstract IEnumerable<T> GetData();
		protected abstract Task<IEnumerable<T>> GetDataAsync(IProgressObserver progressObserver);

		public virtual string Id => Name;
		public abstract string Name { get; }
		public IColumnsCollection Columns => columnsLazy.Value;
		/// <summary>
		/// Reading Rows before EnsureLoadedAsync makes the lazy run GetData synchronously on the
		/// calling thread.
		/// </summary>
		public IReadOnlyList<ITabularRow> Rows => rowsLazy.Value.Rows;

		public ITabularDiff Diff => diff;

		TabularDiff diff = new TabularDiff();

		private Lazy<PayloadRowsCollection> rowsLazy;
		private Lazy<ColumnsCollection<IPayloadColumn>> columnsLazy;

		public ITabularRow this[int index] => rowsLazy.Value.GetRow(index);
		public virtual bool SupportsDeletingItems { get; } = true;
		public virtual bool SupportsAddingItems { get; } = true;
		/// <summary>
		/// When deleting is not supported, the call does nothing and throws nothing; otherwise the
		/// row leaves the collection and is recorded as deleted, which also drops any pending
		/// updates for it.
		/// </summary>
		public void Delete(ITabularRow row)
		{
			if (SupportsDeletingItems)
			{
				rowsLazy.Value.RemoveRow(row as PayloadRow);
				diff.RegisterRowDeleted(row);
			}
		}
		public void DeleteAt(int index) => Delete(rowsLazy.Value.GetRow(index));

		public bool IsInitialized { get; private set; }

		/// <summary>
		/// Row ids come from this counter and are never reset, so ids stay unique across Reset
		/// calls and inserted rows.
		/// </summary>
		long nextId = 0;

		private object key = new object();

		private TaskCompletionSource<ColumnsCollection<IPayloadColumn>> columnsTask = null;
		private TaskCompletionSource<PayloadRowsCollection> rowsTask = null;

		/// <summary>
		/// Loads columns and then, for the full scope, rows, so that later synchronous reads find
		/// ready values instead of blocking. Concurrent callers share one TaskCompletionSource per
		/// stage: the first caller runs the load and the others await the same task.
		/// </summary>
		public async Task EnsureLoadedAsync(TabularLoadScope scope, IProgressObserver progress)
		{
			Trace.WriteLine($"Ensure table {Name} loaded");

			//load schema
			if (!columnsLazy.IsValueCreated)
            {
				//lazy uses locks internally and we'll be using async/await and would possibly have dead-locks
				//prevent by manual synchronization
				bool alreadyStarted = false;
				TaskCompletionSource<ColumnsCollection<IPayloadColumn>> columnsSource;
				lock(key)
                {
					// Deciding and creating the shared task under one lock ensures exactly one
					// caller runs CreateColumnsAsync while all others only await.
					alreadyStarted = columnsTask != null;
					if (columnsTask == null) columnsTask = new TaskCompletionSource<ColumnsCollection<IPayloadColumn>>();
					columnsSource = columnsTask;
                }

				//if we're not running the function CreateColumnsAsync, we need to start it
				if (!alreadyStarted)
				{
					try
                    {
						Trace.WriteLine($"Loading table {Name} columns");
						var x = await CreateColumnsAsync(progress);
						columnsSource.SetResult(x);
					}
					catch(Exception ex)
                    {
						// The exception reaches every awaiting caller through the task, and
						// clearing the field lets a later call start a new attempt.
						columnsSource.SetException(ex);
						columnsTask = null;
                    }
				}

				var columns = await columnsSource.Task;

				// Replacing the lazy with one that returns the loaded value makes IsValueCreated
				// true after forcing, so later calls skip this whole block.
				columnsLazy = new Lazy<ColumnsCollection<IPayloadColumn>>(() => columns);
				columnsLazy.Value.ToString(); //force 
			}

			// Rows are only loaded when the full scope is asked for, after the columns block
			// above, because each PayloadRow needs the finished column collection.
			if (scope == TabularLoadScope.Full && !rowsLazy.IsValueCreated)
			{
				bool alreadyStarted = false;
				TaskCompletionSource<PayloadRowsCollection> rowsSource;
				lock(key)
                {
					alreadyStarted = rowsTask != null;
					if (rowsTask == null) rowsTask = new TaskCompletionSource<PayloadRowsCollection>();
					rowsSource = rowsTask;
                }

				//if we're not running the function GetDataAsync, we need to start it
				if(!alreadyStarted)
				{
					try
                    {
						Trace.WriteLine($"Loading table {Name} rows");
						// ToList runs the projection once, so each payload gets one id from nextId
						// in the order GetDataAsync returned them.
						var payloadRows = (await GetDataAsync(progress)).Select(payload => new PayloadRow(this, payload, nextId++, columnsLazy.Value)).ToList();
						rowsSource.SetResult(new PayloadRowsCollection(payloadRows));
					}
					catch(Exception ex)
                    {
						rowsSource.SetException(ex);
						rowsTask = null;
                    }
				}

				var rows = await rowsSource.Task;
				rowsLazy = new Lazy<PayloadRowsCollection>(() => rows);
				rowsLazy.Value.ToString(); //force 

			}
			IsInitialized = true;
			Trace.WriteLine($"Table {Name} loaded");
		}

		protected abstract ColumnsCollection<IPayloadColumn> CreateColumns();
		protected abstract Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver);

		/// <summary>
		/// Adds to a public column the ability to read and write a payload and to give a value
		/// index over the current rows.
		/// </summary>
		protected interface IPayloadColumn : ITabularColumn
		{
			ValuesIndex GetIndex();
			object ReadValue(T payload);
			void WriteValue(T payload, object value);
		}

		protected abstract class PayloadColumnBase : IPayloadColumn
		{
			private TabularBase<T> tabular;
			private ITabularColumnTypeConverter converter;

			public string Name { get; protected set; }
            public bool Nullable { get; protected set; }

            public virtual BaseDataType DataType { get; protected set; }

			public bool IsHidden { get; protected set; }

			public virtual bool IsReadOnly => false;

			public ITabular Tabular => tabular;

			public virtual bool AllowNonSuggestedValues => true;
			

			public PayloadColumnBase(TabularBase<T> tabular, string name, BaseDataType baseDataType, bool nullable, ITabularColumnTypeConverter converter, IEnumerable<object> suggestedValues, bool isHidden = false)
			{
				this.tabular = tabular;
				this.Name = name;
				this.converter = converter;
				this.Nullable = nullable;
				this.suggestedValues = suggestedValues;
				this.DataType = baseDataType;
				this.IsHidden = isHidden;
			}

			/// <summary>
			/// Derives nullability, data type and converter from a CLR type. Nullable wrappers are
			/// unwrapped first and tests run in order, so int? gives Nullable true and then Number
			/// with a NumberConverter; an enum becomes Text with every enum member as a suggested
			/// value; a type matching no branch throws NotSupportedException.
			/// </summary>
			public PayloadColumnBase(TabularBase<T> tabular, string name, Type originalDataType, bool isHidden = false)
			{
				this.tabular = tabular;
				this.Name = name;
				this.Nullable = originalDataType.IsNullable();
				this.IsHidden = isHidden;
				originalDataType = originalDataType.FromNullable();

				if (originalDataType.IsEnum)
				{
					DataType = BaseDataType.Text;
					converter = new EnumStringConverter(originalDataType);
					suggestedValues = Enum.GetValues(originalDataType).OfType<object>();
				}
				else if (originalDataType.IsNumeric())
				{
					DataType = BaseDataType.Number;
					converter = new NumberConverter(originalDataType);
				}
				else if (originalDataType == typeof(bool))
				{
					DataType = BaseDataType.Boolean;
					converter = new AssertTypeConverter(typeof(bool));
				}
				else if (originalDataType == typeof(DateTime))
				{
					DataType = BaseDataType.DateTime;
					converter = new AssertTypeConverter(typeof(DateTime));
				}
				else if (originalDataType == typeof(DateTimeOffset))
				{
					DataType = BaseDataType.DateTime;
					converter = new DateTimeOffsetConverter();
				}
				else if (originalDataType == typeof(string))
				{
					DataType = BaseDataType.Text;
					converter = new AssertTypeConverter(typeof(string));
				}
				else if (originalDataType == typeof(object))
				{
					DataType = BaseDataType.Any;
					converter = new UnknownTypeConverter();
				}
				else if (StringTypeConverter.TryCreate(originalDataType, out var sConverter))
				{
					DataType = BaseDataType.Text;
					converter = sConverter;
				}
				else if (StringOneWayTypeConverter.TryCreate(originalDataType, out var soConverter))
				{
					DataType = BaseDataType.Text;
					converter = soConverter;
				}
				else
				{
					throw new NotSupportedException($"Type '{originalDataType.Name}' cannot be automatically converted to one of the supported {nameof(ITabular)} column types.");
				}
			}


			object key = new object();

			System.Guid changeToken;
			ValuesIndex index;
			/// <summary>
			/// Returns the cached index unless the diff reports this column changed. On the first
			/// call no token exists, so the index is built and a new token G1 is stored. Later
			/// calls see G1 and reuse the index, until an edit to this column or any insert or
			/// delete removes the token and forces a rebuild with a fresh token.
			/// </summary>
			public ValuesIndex GetIndex()
			{
				lock (key)
				{
					if (tabular.diff.HasChangedSince(this.Name, changeToken))
					{
						index = CreateIndex();
						changeToken = tabular.diff.GetChangeToken(this.Name);
					}
					return index;
				}
			}

			private ValuesIndex CreateIndex()
			{
				// Values are read in row order, so a position in the index array equals the row's
				// position in Rows, which Query depends on.
				return new ValuesIndex(Tabular.Rows.Select(r => r[this]).ToArray());
			}

			IEnumerable<object> suggestedValues = Array.Empty<object>();
			public override string ToString() => $"{Name} ({DataType.Name})";

			protected abstract object ReadPayloadValue(T payload);
			protected abstract void WritePayloadValue(T payload, object value);

			/// <summary>
			/// The null check comes before conversion, so the converter never receives null, and a
			/// non-nullable column that finds null throws instead of returning it.
			/// </summary>
			public object ReadValue(T payload)
			{
				var value = ReadPayloadValue(payload);
				if (value == null)
				{
					if (Nullable)
						return null;
					throw new InvalidOperationException($"Non-nullable column {Name} attempting to return null!");
				}
				value = converter.From(value);
				return value;
			}

			/// <summary>
			/// Non-null values go back through the converter into payload form before being stored,
			/// while null is passed through unchanged for nullable columns.
			/// </summary>
			public void WriteValue(T payload, object value)
			{
				if (value == null)
				{
					if (!Nullable)
						throw new ArgumentException($"Non-nullable column '{Name}' cannot accept null value");
				}
				else
				{
					value = converter.Back(value);
				}
				WritePayloadValue(payload, value);
			}

			public virtual IEnumerable<object> GetSuggestedValues() => suggestedValues;
		}

		protected class PayloadRow : ITabularRow
		{
			private readonly TabularBase<T> tabular;
			private readonly long id;
			private readonly ColumnsCollection<IPayloadColumn> columnsCollection;
			/// <summary>
			/// The payload is the only storage for cell values; every getter and setter reads or
			/// writes it through a column.
			/// </summary>
			public T Payload { get; set; }

			public PayloadRow(TabularBase<T> tabular, T payload, long id, ColumnsCollection<IPayloadColumn> columnsCollection)
			{
				this.tabular = tabular;
				this.Payload = payload;
				this.id = id;
				this.columnsCollection = columnsCollection;
			}

			public object Get(string columnName)
			{
				return columnsCollection[columnName].ReadValue(Payload);
			}

			public void Set(string columnName, object value)
			{
				var payloadColumn = columnsCollection[columnName];
				WriteValue(value, payloadColumn);
			}

			public object this[int columnIndex]
			{
				get
				{
					return columnsCollection[columnIndex].ReadValue(Payload);
				}

				set
				{
					var payloadColumn = columnsCollection[columnIndex];
					WriteValue(value, payloadColumn);
				}
			}

			public object this[ITabularColumn column]
			{
				get
				{
					return (column as IPayloadColumn).ReadValue(Payload);
				}

				set
				{
					var payloadColumn = column as IPayloadColumn;
					WriteValue(value, payloadColumn);
				}
			}

			/// <summary>
			/// The old value is read in column form and compared with object.Equals, so writing an
			/// equal value neither touches the payload nor adds anything to the diff.
			/// </summary>
			private void WriteValue(object value, IPayloadColumn payloadColumn)
			{
				if (payloadColumn.IsReadOnly)
					throw new System.AccessViolationException($"Column {payloadColumn.Name} is readonly and cannot be written to.");
				object oldValue = payloadColumn.ReadValue(Payload);
				if (!object.Equals(oldValue, value))
				{
					payloadColumn.WriteValue(Payload, value);
					tabular.diff.RegisterRowUpdate(this, payloadColumn.Name, oldValue, value);
				}
			}

			public ITabular Tabular => tabular;
			public long RowId => id;
		}

		/// <summary>
		/// Keeps a list for positional access and a dictionary for lookup by RowId, and every
		/// insert and remove updates both so they describe the same rows.
		/// </summary>
		private class PayloadRowsCollection
		{
			public PayloadRowsCollection(ICollection<PayloadRow> rows)
			{
				this.rows = rows.ToList();
				// ToDictionary throws if two rows share a RowId, which the unique counter normally
				// prevents.
				this.rowsById = rows.ToDictionary(r => r.RowId, r => r);
			}

			List<PayloadRow> rows = new List<PayloadRow>();
			Dictionary<long, PayloadRow> rowsById = new Dictionary<long, PayloadRow>();

			public int Count => rows.Count;
			public IReadOnlyList<ITabularRow> Rows => rows;

			public PayloadRow GetRow(int index) => rows[index];
			public PayloadRow GetRowById(long id) => rowsById[id];

			public void InsertRow(int position, PayloadRow row)
			{
				rows.Insert(position, row);
				rowsById[row.RowId] = row;
			}

			public void AddRow(PayloadRow row)
			{
				InsertRow(rows.Count, row);
			}

			public void RemoveRowAt(int position)
			{
				RemoveRow(rows[position]);
			}
			public void RemoveRow(PayloadRow row)
			{
				rowsById.Remove(row.RowId);
				rows.Remove(row);
			}
		}

		/// <summary>
		/// Records pending changes since the last save, along with per-column change tokens that
		/// tell column indexes when to rebuild.
		/// </summary>
		private class TabularDiff : ITabularDiff
		{
			List<RowDiff> updatedRows;
			HashSet<ITabularRow> insertedRows, deletedRows;

			IReadOnlyList<ITabularRow> ITabularDiff.DeletedRows => deletedRows.AsReadonly();

			IReadOnlyList<ITabularRow> ITabularDiff.InsertedRows => insertedRows.AsReadonly();

			IReadOnlyList<IRowDiff> ITabularDiff.UpdatedRows => updatedRows;

			System.Collections.Concurrent.ConcurrentDictionary<string, System.Guid> columnChangeTokens = new System.Collections.Concurrent.ConcurrentDictionary<string, System.Guid>();
			public System.Guid GetChangeToken(string column)
			{
				// GetOrAdd stores a new token only when none exists, so repeated calls return the
				// same token until it is removed.
				return columnChangeTokens.GetOrAdd(column, System.Guid.NewGuid());
			}
			public bool HasChangedSince(string column, System.Guid token)
			{
				//by default we have no change tokens and therefore have changed
				return !columnChangeTokens.TryGetValue(column, out var previousToken) || previousToken != token;
			}

			Dictionary<ITabularRow, RowDiff> rowDiffs = new Dictionary<ITabularRow, RowDiff>();

			public TabularDiff()
			{
				updatedRows = new List<RowDiff>();
				insertedRows = new HashSet<ITabularRow>();
				deletedRows = new HashSet<ITabularRow>();
			}

			/// <summary>
			/// An insert or delete shifts row positions, so every column token is cleared and all
			/// indexes are rebuilt on their next use.
			/// </summary>
			public void RegisterRowInserted(ITabularRow row)
			{
				insertedRows.Add(row);
				ClearRowFromUpdatesIfPreset(row);
				ResetAllChangeTokens();
			}

			public void RegisterRowDeleted(ITabularRow row)
			{
				deletedRows.Add(row);
				ClearRowFromUpdatesIfPreset(row);
				ResetAllChangeTokens();
			}

			private void ResetAllChangeTokens()
			{
				columnChangeTokens.Clear();
			}

			private void ClearRowFromUpdatesIfPreset(ITabularRow row)
			{
				if (rowDiffs.TryGetValue(row, out var existingDiff))
					updatedRows.Remove(existingDiff);
				rowDiffs.Remove(row);
			}

			/// <summary>
			/// Edits to rows already inserted or deleted are ignored, since those rows are reported
			/// whole. Only the first old value per column is kept, so editing A to B and then to C
			/// records A.
			/// </summary>
			public void RegisterRowUpdate(ITabularRow row, string column, object oldValue, object newValue)
			{
				if (insertedRows.Contains(row) || deletedRows.Contains(row))
					return;
				columnChangeTokens.TryRemove(column, out var _);
				if (!rowDiffs.TryGetValue(row, out var rowDiff))
				{
					rowDiff = new RowDiff(row, new Dictionary<string, RowChange>());
					rowDiffs[row] = rowDiff;
					updatedRows.Add(rowDiff);
				}

				if (!rowDiff.ChangesDict.TryGetValue(column, out var _))
					rowDiff.ChangesDict[column] = new RowChange(column, oldValue);
			}

			public bool ColumnHasChanges(string columnName) => throw new System.NotImplementedException();
		}

		/// <summary>
		/// A copy of Rows is taken because Delete removes entries from the list being enumerated.
		/// </summary>
		public void Clear()
		{
			foreach (var r in Rows.ToArray())
				Delete(r);
		}

		public IEnumerator<ITabularRow> GetEnumerator() => Rows.GetEnumerator();

		public ITabularRow AddRow() => InsertAt(rowsLazy.Value.Count);

		/// <summary>
		/// The new row gets a fresh id, goes into the row collection at the given position, and is
		/// recorded as inserted, which clears every column change token.
		/// </summary>
		public ITabularRow InsertAt(int index)
		{
			if (!SupportsAddingItems)
				throw new System.InvalidOperationException("This kind of tabular does not support adding items");
			var newPayload = CreateNewItem(index);
			var payloadRow = new TabularBase<T>.PayloadRow(this, newPayload, nextId++, columnsLazy.Value);
			rowsLazy.Value.InsertRow(index, payloadRow);
			diff.RegisterRowInserted(payloadRow);
			return payloadRow;
		}

		protected void ResetDiff()
		{
			diff = new TabularDiff();
		}
		/// <summary>
		/// Drops pending changes and loaded data and sets up fresh lazies. OnReset runs only when
		/// rows had already been created before this call.
		/// </summary>
		public void Reset()
		{
			//if we've loaded the data first, then we're having Refresh calls, we want to clear the loaded data make fields lazy again
			bool requireOnReset = rowsLazy?.IsValueCreated == true;
			ResetDiff();
			lock (key)
			{
				columnsTask = null;
				rowsTask = null;
			}
			columnsLazy = new Lazy<ColumnsCollection<IPayloadColumn>>(() => CreateColumns());
			rowsLazy = new Lazy<PayloadRowsCollection>(() => {
				var rows = GetData().Select(payload => new TabularBase<T>.PayloadRow(this, payload, nextId++, columnsLazy.Value)).ToList();
				// Set inside the factory because synchronous loading through Rows never passes
				// through EnsureLoadedAsync.
				IsInitialized = true;
				return new PayloadRowsCollection(rows);
			});
			IsInitialized = false;

			if (requireOnReset)
				OnReset();
		}

		public virtual long? RowCountEstimate => null;

		protected virtual void OnReset()
		{
		}

		protected abstract void DoSaveChanges(ITabularDiff diff);
		/// <summary>
		/// The diff is replaced only after DoSaveChanges returns, so if it throws, the pending
		/// changes are still there.
		/// </summary>
		public void SaveChanges()
		{
			//no special implementation, just calculate the diff and tell the deriving classes
			DoSaveChanges(diff);
			ResetDiff();
		}

		protected abstract Task DoSaveChangesAsync(ITabularDiff tabularDiff, IProgressObserver progress);
        public async Task SaveChangesAsync(IProgressObserver progress)
        {
			await DoSaveChangesAsync(diff, progress);
			ResetDiff();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// Executes the query, applying operations in the order given
		/// </summary>
		public IEnumerable<ITabularRow> Query(IEnumerable<FilterCriterion> criteria)
		{
			// Without criteria, every row is returned in its current order.
			if (criteria.Count() == 0) //shortcut
				return rowsLazy.Value.Rows;

			IEnumerable<int> agg = null;
			// Grouping by column means each column's index is fetched once however many criteria
			// name it.
			foreach (var critGroup in criteria.GroupBy(x => x.Column))
			{
				ValuesIndex index = columnsLazy.Value[critGroup.Key].GetIndex();
				// Within a column, NotEqualTo criteria are applied last, so they subtract from
				// rows already narrowed by the other criteria.
				foreach (var crit in critGroup.OrderBy(x => x.Operation == FilterCriterion.Operator.NotEqualTo ? 1 : 0))
				{
					switch (crit.Operation)
					{
						case FilterCriterion.Operator.EqualTo:
							agg = Intersect(agg, index.GetRowsForKey(crit.Value, noNullEquality: true));
							break;
						case FilterCriterion.Operator.NotEqualTo:
							// With nothing narrowed yet, the subtraction starts from every row
							// position. For example, Age > 30 giving {1,3,5} followed by Age != 40
							// matching {3} yields {1,5}.
							agg = agg ?? Enumerable.Range(0, rowsLazy.Value.Count);
							agg = agg.Except(index.GetRowsForKey(crit.Value, noNullEquality: true));
							break;
						case FilterCriterion.Operator.GreaterThan:
							agg = Intersect(agg, index.GetRowsGT(crit.Value, orEqual: false));
							break;
						case FilterCriterion.Operator.GreaterThanOrEqualTo:
							agg = Intersect(agg, index.GetRowsGT(crit.Value, orEqual: true));
							break;
						case FilterCriterion.Operator.LessThan:
							agg = Intersect(agg, index.GetRowsLT(crit.Value, orEqual: false));
							break;
						case FilterCriterion.Operator.LessThanOrEqualTo:
							agg = Intersect(agg, index.GetRowsLT(crit.Value, orEqual: true));
							break;
						default:
							throw new ArgumentException("Unsupported querying operation");
					}
				}
			}
			// Positions are turned into rows lazily, so the rows are looked up only when the
			// caller enumerates the result.
			return agg.Select(i => rowsLazy.Value.GetRow(i));
		}

		/// <summary>
		/// A null agg means no criterion has narrowed the set yet, so the first result is taken as
		/// it is.
		/// </summary>
		private IEnumerable<int> Intersect(IEnumerable<int> agg, IEnumerable<int> x)
		{
			if (agg == null)
				return x;
			return agg.Intersect(x);
		}

		/// <summary>
		/// Starts from double.MaxValue and scales it by one factor per criterion: 0.1 for EqualTo,
		/// 0.9 for NotEqualTo, 0.5 for strict ranges and 0.6 for inclusive ones. One EqualTo plus
		/// one LessThan gives MaxValue × 0.05, and an empty list returns MaxValue.
		/// </summary>
		public double? EstimateQueryCost(IEnumerable<FilterCriterion> criteria)
		{
			double estimatedCost = double.MaxValue;
			foreach (var c in criteria)
			{
				switch (c.Operation)
				{
					case FilterCriterion.Operator.EqualTo:
						estimatedCost *= 0.1;
						break;
					case FilterCriterion.Operator.NotEqualTo:
						estimatedCost *= 0.9;
						break;
					case FilterCriterion.Operator.GreaterThan:
					case FilterCriterion.Operator.LessThan:
						estimatedCost /= 2;
						break;
					case FilterCriterion.Operator.GreaterThanOrEqualTo:
					case FilterCriterion.Operator.LessThanOrEqualTo:
						estimatedCost = estimatedCost * 0.1 + estimatedCost / 2;
						break;
				}
			}
			return estimatedCost;

		}

		/// <summary>
		/// Looks up by RowId rather than position, so the lookup still works after inserts or
		/// deletes shift row positions.
		/// </summary>
		public ITabularRow GetRowById(long id) => rowsLazy.Value.GetRowById(id);
	}
}
