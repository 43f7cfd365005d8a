/*
 * Presents a sequence of rows as typed RowAccessor objects, passing the same RelationshipNavigator
 * to each so accessors can follow relations. Enumeration stays lazy, and MoveNext, Reset and
 * Dispose are forwarded to the underlying row enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RalneRa.Data
{
    public class RelatedRowsEnumerable<T> : IEnumerable<T> where T : RowAccessor
    {
        private readonly IEnumerable<ITabularRow> rows;
        private readonly RelationshipNavigator navigator;

        public RelatedRowsEnumerable(IEnumerable<ITabularRow> rows, RelationshipNavigator navigator)
        {
            this.rows = rows;
            this.navigator = navigator;
        }

        public IEnumerator<T> GetEnumerator() => new RowEnumerator(rows.GetEnumerator(), navigator);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private class RowEnumerator : IEnumerator<T>
        {
            private readonly IEnumerator<ITabularRow> rowsEnumerator;
            private readonly RelationshipNavigator navigator;

            /// <summary>
            /// A new T is built on every read of Current, so two reads for the same row give
            /// different objects.
            /// </summary>
            public T Current => CreateItem(rowsEnumerator.Current);
            object IEnumerator.Current => Current;

            /// <summary>
            /// T must have a public constructor taking the row and the navigator; otherwise
            /// Activator throws MissingMethodException when an item is first read.
            /// </summary>
            private T CreateItem(ITabularRow row) => (T)Activator.CreateInstance(typeof(T), row, navigator);

            public RowEnumerator(IEnumerator<ITabularRow> rowsEnumerator, RelationshipNavigator navigator)
            {
                this.rowsEnumerator = rowsEnumerator;
                this.navigator = navigator;
            }

            public void Dispose() => rowsEnumerator.Dispose();
            public bool MoveNext() => rowsEnumerator.MoveNext();
            public void Reset() => rowsEnumerator.Reset();
        }
    }
}
