using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Humanizer;
using RalneRa.Tools;

namespace RalneRa.Data
{
    /// <summary>
    /// Wraps a table as a generic collection. Supports mapping between strongly typed rows and
    /// any implementation of <see cref="ITabular"/> aka "Source". 
    /// </summary>
    /// <typeparam name="TTabular">Type of source tabular. The return type of <see cref="Source"/>.</typeparam>
    /// <typeparam name="TRow">Type of row to be returned in the enumerations. Necessarily child of <see cref="RowAccessor"/>.</typeparam>
    public abstract class TableAccessor<TTabular, TRow> : IEnumerable<TRow> where TTabular : ITabular where TRow : RowAccessor
    {
        /// <summary>
        /// Name of the underlying table.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Underlying tabular data.
        /// </summary>
        public TTabular Source { get; }
        private readonly RelationshipNavigator navigator;

        /// <summary>
        /// Returns a row of a given type.
        /// </summary>
        /// <param name="tabularRow">Underlying tabular row.</param>
        /// <param name="navigator">Navigator instance.</param>
        /// <returns>Strongly typed row.</returns>
        protected abstract TRow CreateRow(ITabularRow tabularRow, RelationshipNavigator navigator);

        private TRow WrapRow(ITabularRow tabularRow)
        {
            return CreateRow(tabularRow, this.navigator);
        }

        public TableAccessor(TTabular tabular, RelationshipNavigator navigator)
        {
            Name = tabular.Name;
            Source = tabular;
            this.navigator = navigator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new RowEnumerator(Source.GetEnumerator(), WrapRow);
        }

        IEnumerator<TRow> IEnumerable<TRow>.GetEnumerator()
        {
            return new RowEnumerator(Source.GetEnumerator(), WrapRow);
        }

        private class RowEnumerator : IEnumerator<TRow>
        {
            private readonly IEnumerator<ITabularRow> rowsEnumerator;
            private readonly Func<ITabularRow, TRow> itemCreatorFunc;

            public RowEnumerator(IEnumerator<ITabularRow> rowsEnumerator, Func<ITabularRow, TRow> itemCreatorFunc)
            {
                this.rowsEnumerator = rowsEnumerator;
                this.itemCreatorFunc = itemCreatorFunc;
            }

            public TRow Current => itemCreatorFunc(rowsEnumerator.Current);
            object IEnumerator.Current => Current;
            public void Dispose()
            {
                this.rowsEnumerator.Dispose();
            }

            public bool MoveNext()
            {
                return this.rowsEnumerator.MoveNext();
            }

            public void Reset()
            {
                this.rowsEnumerator.Reset();
            }
        }

        #region Modifications
        /// <summary>
        /// Adds a new row to the end of the table. Optionally sets the row data.
        /// </summary>
        /// <param name="setRowDataAction">Sets the data of the new row.</param>
        /// <returns>Added row.</returns>
        public TRow AddRow(Action<TRow> setRowDataAction = null)
        {
            ITabularRow tabularRow = Source.AddRow();
            TRow row = WrapRow(tabularRow);
            setRowDataAction?.Invoke(row);
            return row;
        }

        /// <summary>
        /// Adds a new row at a specified index. Optionally sets the row data.
        /// </summary>
        /// <param name="rowIndex">Zero-based index of a row to be inserted.</param>
        /// <param name="setRowDataAction">Sets the data of the new row.</param>
        /// <returns>Added row.</returns>
        public TRow InsertRow(int rowIndex, Action<TRow> setRowDataAction = null)
        {
            ITabularRow tabularRow = Source.InsertAt(rowIndex);
            TRow row = WrapRow(tabularRow);
            setRowDataAction?.Invoke(row);
            return row;
        }

        /// <summary>
        /// Appends rows to this table based on the provided collection. Each item from the collection will by mapped to a row
        /// using <paramref name="mapAction"/>.
        /// </summary>
        /// <param name="items">Collection of items.</param>
        /// <param name="mapAction">Action to map an item to a new row.</param>
        /// <typeparam name="T">Type of collection item. This type is opaque to <see cref="TableAccessor{TTabular,TRow}"/>.</typeparam>
        public void AddRows<T>(IEnumerable<T> items, Action<T, TRow> mapAction)
        {
            foreach (T item in items)
            {
                AddRow(r => mapAction(item, r));
            }
        }

        /// <summary>
        /// Insert rows at the specified index. Important: this can incur a performance penalty, depending on <see cref="ITabular"/>
        /// implementation.
        /// </summary>
        /// <param name="index">Index to insert at.</param>
        /// <param name="items">Items to insert.</param>
        /// <param name="setRowDataAction">Set data for the added rows.</param>
        public void InsertRows(int index, IEnumerable<TTabular> items, Action<TTabular, TRow> setRowDataAction)
        {
            var reversedItems = items.Reverse();
            foreach (TTabular item in reversedItems)
            {
                InsertRow(index, r => setRowDataAction(item, r));
            }
        }

        #endregion

        /// <summary>
        /// Searches a uniqueColumn index for a single value.
        /// </summary>
        public TRow Find(object uniqueValue, string columnName = "Id")
        {
            return WrapRow(Source.Find(uniqueValue, columnName));
        }

        /// <summary>
        /// Searches a uniqueColumn index for a single value.
        /// </summary>
        public Option<TRow> FindOptional(object uniqueValue, string columnName = "Id")
        {
            return Source.FindOptional(uniqueValue, columnName).Map(WrapRow);
        }

        /// <summary>
        /// If match is found, returns the row. Otherwise adds a new row and returns it.
        /// </summary>
        public TRow FindOrAdd(object uniqueValue, string columnName = "Id")
        {
            Option<ITabularRow> match = Source.FindOptional(uniqueValue, columnName);
            TRow row = match.Map(WrapRow).Reduce(() => AddRow(r => r[columnName] = uniqueValue));

            return row;
        }

        /// <summary>
        /// Searches nonunique indexed string column for a key, and returns all ocurrences.
        /// </summary>
        public IEnumerable<TRow> FindAll(object value, string columnName)
        {
            IEnumerable<ITabularRow> rows = Source.FindAll(value, columnName);
            return rows.Select(WrapRow);
        }

        public void SaveChanges()
        {
            Source.SaveChanges();
        }
        public void Clear()
        {
            Source.Clear();
        }
    }
}
