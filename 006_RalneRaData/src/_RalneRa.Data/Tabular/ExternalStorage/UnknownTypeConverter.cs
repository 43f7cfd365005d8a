/*
 * Normalizes values of unknown origin into a few types: any numeric becomes double (int 5 gives
 * 5.0), and bool, string and DateTime pass through unchanged. DateTimeOffset drops its offset
 * through .DateTime, and anything else throws ArgumentException. Back only verifies the type and
 * returns the value.
 */
using System;
using RalneRa.Tools;

namespace RalneRa.Data
{
    internal class UnknownTypeConverter: ITabularColumnTypeConverter
    {
        public object From(object value)
        {
            if (value.GetType().IsNumeric())
                return Convert.ChangeType(value, typeof(double));
            if (value is bool || value is string || value is DateTime)
                return value;
            if (value is DateTimeOffset)
                return ((DateTimeOffset) value).DateTime;

            throw new ArgumentException(
                $"Value '{value}' is of type '{value.GetType().Name}' which cannot be automatically converted to one of the supported tabular column data types!");
        }

        public object Back(object value)
        {
            BaseDataType.VerifyTypeAllowed(value);
            return value;
        }
    }
}
