/*
 * Keeps an ordered list of columns and resolves them by position or by name, comparing names with
 * the given comparer or, by default, ordinally ignoring case. The name-to-column and
 * name-to-position dictionaries are lazy and are recreated after every change to the list, so each
 * is built on the first name lookup that follows a change. Adding a column first drops any column
 * with the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Data
{
    public class ColumnsCollection<T> : IColumnsCollection, IEnumerable<ITabularColumn>
        where T : ITabularColumn
    {
        private Lazy<Dictionary<string, int>> indexMap;
        private Lazy<Dictionary<string, T>> map;
        List<T> columns;
        StringComparer nameComparer;

        public IEnumerable<T> Columns => columns.AsEnumerable();

        public ColumnsCollection(IEnumerable<T> columns, StringComparer nameComparer = null)
        {
            this.nameComparer = nameComparer ?? StringComparer.OrdinalIgnoreCase;

            this.columns = columns.ToList();

            RefreshNameMappings();
        }

        public T this[int i] => columns[i];

        public T this[string name]
        {
            get
            {
                try
                {
                    // With the default comparer, "id" finds a column named "ID"; a missing name
                    // comes out as ArgumentException rather than KeyNotFoundException.
                    return map.Value[name];
                }
                catch (KeyNotFoundException e)
                {
                    throw new ArgumentException($"Column '{name}' not found!", e);
                }
            }
        }

        public int GetColumnNumber(string name)
        {
            // Unlike the name indexer, a missing name lets KeyNotFoundException through unchanged.
            return indexMap.Value[name];
        }

        public int Count => columns.Count;

        ITabularColumn IColumnsCollection.this[string name] => this[name];

        ITabularColumn IColumnsCollection.this[int i] => this[i];

        public void AddColumn(T column)
        {
            // For [A, B, C], adding a new "b" leaves [A, C, b], so "B" now maps to position 2.
            RemoveColumn(column.Name);

            columns.Add(column);

            RefreshNameMappings();
        }

        public void RemoveColumn(string columnName)
        {
            columns.RemoveAll((c) => nameComparer.Equals(c.Name, columnName));

            RefreshNameMappings();
        }

        public bool HasColumn(string columnName)
        {
            return map.Value.ContainsKey(columnName);
        }

        public void RemoveColumn(T column)
        {
            // Matches by the column's own equality, not by name, and removes only the first match.
            columns.Remove(column);

            RefreshNameMappings();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return columns.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void RefreshNameMappings()
        {
            map = new Lazy<Dictionary<string, T>>(() =>
                columns.ToDictionary(c => c.Name, c => c, nameComparer)
                );

            indexMap = new Lazy<Dictionary<string, int>>(() =>
                columns.Select((col, index) => new { col, index }).ToDictionary(x => x.col.Name, c => c.index, nameComparer)
            );
        }

        IEnumerator<ITabularColumn> IEnumerable<ITabularColumn>.GetEnumerator()
        {
            return columns.Cast<ITabularColumn>().GetEnumerator();
        }

        internal void SelectColumns(string[] columnNames)
        {
            // Every name is resolved before the list is replaced, so an unknown name throws and
            // leaves the collection unchanged.
            columns = columnNames.Select(c => this[c]).ToList();

            RefreshNameMappings();
        }
    }
}
