/*
 * Converts column values between a column's declared type and primitive storage values. Reading
 * converts any value to the column type, while writing keeps primitives, decimal, DateTime, string
 * and char as they are and sends anything else to a string converter.
 */
using RalneRa.Data;
using RalneRa.Tools;
using System;

namespace RalneRa.Data
{
    public interface ITabularColumnPrimitiveTypeConverter
    {
        object FromPrimitive(object value);
        object ToPrimitive(object value);
    }

    public class CoerceTypeConverter : ITabularColumnPrimitiveTypeConverter
    {
        private ConcreteTypeConverter conv;

        private ConcreteTypeConverter coerceTypeToStringConv = new ConcreteTypeConverter(typeof(string));

        public CoerceTypeConverter(Type columnType)
        {
            this.conv = new ConcreteTypeConverter(columnType);
        }

        public object FromPrimitive(object value)
        {
            return this.conv.ConvertValue(value);
        }

        public object ToPrimitive(object value)
        {
            // A null is returned as null without reaching either converter.
            if (value == null)
                return null;

            Type sourceType = value.GetType();

            var primitiveType = sourceType.IsPrimitive; // also bool
            var dateTime = value is DateTime;
            var dec = value is decimal;
            var str = value is string;
            var ch = value is char;

            // For example, a Guid matches none of these checks, so it goes to the string
            // converter.
            if (primitiveType || dateTime || dec || str || ch)
                return value;

            return this.coerceTypeToStringConv.ConvertValue(value);
        }
    }
}
