/*
 * Fluent helpers that attach value converters to a mapped column and return the same column, so
 * calls can chain.
 */
using System;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public static class MappedColumnExtensions 
    {
        public static TabularMapped.MappedColumn SetType(this TabularMapped.MappedColumn column, Type type)
        {
            // Conversion starts from the column's stored BCL type; for typeof(int?) the converter
            // targets int and the column becomes nullable.
            column.SetConverter(new CoerceTypeValueConverter(column.DataType.BclType, type.FromNullable()));
            column.SetNullable(type.IsNullable());
            return column;
        }

        /// <summary>
        /// One converter instance is shared by every column that calls UseOADateConverter.
        /// </summary>
        static OADateTimeColumnValueConverter OADateTimeColumnValueConverter = new OADateTimeColumnValueConverter();

        public static TabularMapped.MappedColumn UseOADateConverter(this TabularMapped.MappedColumn column)
        {
            column.SetConverter(OADateTimeColumnValueConverter);
            return column;
        }

        public static TabularMapped.MappedColumn UseDateStringConverter(this TabularMapped.MappedColumn column, string format, 
            IFormatProvider formatProvider = null, bool allowNull = true)
        {
            column.SetConverter(new DateParseColumnValueConverter(format, formatProvider, allowNull));
            return column;
        }

        
    }
}
