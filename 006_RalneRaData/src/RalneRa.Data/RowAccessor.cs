using System;
using System.Collections.Generic;
using System.Linq;
using Humanizer;
using RalneRa.Tools;

namespace RalneRa.Data
{
    /// <summary>
    /// Wraps an item of a collection (table), i.e. a table row.
    /// </summary>
    public class RowAccessor : IAccessPropertiesByName
    {
        private readonly ITabularRow row;
        protected readonly RelationshipNavigator relationshipNavigator;

        #region Internal API for helper classes
        public ITabularRow GetRow()
        {
            return row;
        }
        #endregion

        public object this[string prop]
        {
            get => row.Get(prop);
            set => row.Set(prop, value);
        }

        Type IAccessPropertiesByName.GetColumnType(string name)
        {
            return row.GetColumn(name).DataType.BclType;
        }

        protected ITabularRow GetRelatedRow(string relationshipProperty)
        {
            return relationshipNavigator.GetRelatedRows(row, relationshipProperty).SingleOrDefault();
        }

        protected IEnumerable<ITabularRow> GetRelatedRows(string relationshipProperty)
        {
            return relationshipNavigator.GetRelatedRows(row, relationshipProperty);
        }

        public RowAccessor(ITabularRow row, RelationshipNavigator relationshipNavigator)
        {
            this.row = row ?? throw new ArgumentException("Source row cannot be null", nameof(row));
            this.relationshipNavigator = relationshipNavigator;
        }

        /// <summary>
        /// Deletes the row.
        /// </summary>
        public void Delete()
        {
            this.row.Tabular.Delete(this.row);
        }

        /// <summary>
        /// Single related row.
        /// </summary>
        /// <param name="accessor">Related table accessor.</param>
        /// <typeparam name="T">Type of related tabular data.</typeparam>
        /// <typeparam name="R">Type of related row accessor.</typeparam>
        /// <returns>Related row.</returns>
        public R Related<T, R>(TableAccessor<T, R> accessor) where T : ITabular where R : RowAccessor
        {
            string localColumnName = (accessor.Name.Singularize(true, false) ?? accessor.Name) + "Id";
            string relatedColumnName = "Id";
            return RelatedRows(accessor, localColumnName, relatedColumnName).SingleOrDefault();
        }

        /// <summary>
        /// Single related row.
        /// </summary>
        /// <param name="accessor">Related table accessor.</param>
        /// <param name="thisColumnName">Local column name.</param>
        /// <param name="relatedColumnName">Related column name.</param>
        /// <typeparam name="T">Type of related tabular data.</typeparam>
        /// <typeparam name="R">Type of related row accessor.</typeparam>
        /// <returns>Related row.</returns>
        public R Related<T, R>(TableAccessor<T, R> accessor, string thisColumnName, string relatedColumnName) where T : ITabular where R : RowAccessor
        {
            return RelatedRows(accessor, thisColumnName, relatedColumnName).SingleOrDefault();
        }

        /// <summary>
        /// Many related rows.
        /// </summary>
        /// <param name="accessor">Related table accessor.</param>
        /// <typeparam name="T">Type of related tabular data.</typeparam>
        /// <typeparam name="R">Type of related row accessor.</typeparam>
        /// <returns>Collection of related rows.</returns>
        public IEnumerable<R> RelatedRows<T, R>(TableAccessor<T, R> accessor) where T : ITabular where R : RowAccessor
        {
            string thisColumnName = "Id";
            string relatedColumnName = (row.Tabular.Name.Singularize(true, false) ?? row.Tabular.Name) + "Id";
            return RelatedRows(accessor, thisColumnName, relatedColumnName);
        }

        /// <summary>
        /// Many related rows.
        /// </summary>
        /// <param name="accessor">Related table accessor.</param>
        /// <param name="thisColumnName">Local column name.</param>
        /// <param name="relatedColumnName">Related column name.</param>
        /// <typeparam name="T">Type of related tabular data.</typeparam>
        /// <typeparam name="R">Type of related row accessor.</typeparam>
        /// <returns>Collection of related rows.</returns>
        public IEnumerable<R> RelatedRows<T, R>(TableAccessor<T, R> accessor, string thisColumnName, string relatedColumnName) where T : ITabular where R : RowAccessor
        {
            List<R> rows = accessor.ToList();
            return row.RelatedRowsIndexes(accessor.Source, thisColumnName, relatedColumnName)
                .Select(i => rows[i]);
        }

        public override bool Equals(object obj)
        {
            RowAccessor other = obj as RowAccessor;
            return other != null && this.row.Equals(other.row);
        }

        public override int GetHashCode()
        {
            return HashHelper.GetCompositeHashCode(this.GetType(), this.row);
        }
    }
}
