/*
 * Gives ordered access to a table's columns by position or by name, with lookups for a column's
 * number and whether a column exists.
 */
using System.Collections.Generic;

namespace RalneRa.Data
{
    public interface IColumnsCollection : IEnumerable<ITabularColumn>
    {
        ITabularColumn this[int i] { get; }
        ITabularColumn this[string name] { get; }
        int Count { get; }
        int GetColumnNumber(string name);
        bool HasColumn(string columnName);
    }
}
