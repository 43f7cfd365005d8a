/*
 * Attributes placed on properties to declare bindings: to a cell or path (Bind), to a choice drawn
 * from a table column (BindChoice), or to a whole table (BindTable).
 */
using System;

namespace RalneRa.Apps
{
    /// <summary>
    /// A property can carry several Bind attributes. Every constructor argument is optional, and
    /// mode defaults to TwoWay.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Property, AllowMultiple = true)]
    public sealed class BindAttribute : Attribute
    {
        public BindAttribute(
            string cellRef = null,
            string propertyPath = null,
            BindingMode mode = BindingMode.TwoWay,
            bool autoTransaction = false)
        {
            CellRef = cellRef;
            PropertyPath = propertyPath;
            Mode = mode;
            AutoTransaction = autoTransaction;
        }

        public string CellRef { get; }

        public string PropertyPath { get; }

        public BindingMode Mode { get; }
        public bool AutoTransaction { get; }
    }

    /// <summary>
    /// Only one per property is allowed. The cell, table and column must all be given, while mode
    /// and autoTransaction default as in Bind.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class BindChoiceAttribute : Attribute
    {
        public BindChoiceAttribute(
            string cellRef,
            string table,
            string column,
            BindingMode mode = BindingMode.TwoWay,
            bool autoTransaction = false)
        {
            CellRef = cellRef;
            Table = table;
            Column = column;
            Mode = mode;
            AutoTransaction = autoTransaction;
        }

        public string CellRef { get; }
        public string Table { get; }
        public string Column { get; }
        public BindingMode Mode { get; }
        public bool AutoTransaction { get; }
    }

    /// <summary>
    /// One per property. The table name may be left null.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class BindTableAttribute : Attribute
    {
        public BindTableAttribute(string tableName = null)
        {
            TableName = tableName;
        }

        public string TableName { get; }
    }
}
