/*
 * Maps string columns to DateTime with a single exact format and formats DateTime back to string
 * with that same format. The constructor picks a pair of delegates depending on allowNull, and
 * Convert and ConvertBack only cast the value and call them. When no format provider is given, the
 * invariant culture is used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RalneRa.Data
{
    public class DateParseColumnValueConverter : IMappedColumnValueConverter
    {
        System.Func<string, DateTime?> convertFunc;
        System.Func<DateTime?, string> convertBackFunc;


        public DateParseColumnValueConverter(string exactFormat, IFormatProvider formatProvider = null, bool allowNull = false)
        {

            if (allowNull)
            {
                convertFunc = x =>
                {
                    // With allowNull, an empty string gives null instead of reaching ParseExact,
                    // which would throw FormatException.
                    if (string.IsNullOrEmpty(x))
                    {
                        return null;
                    }
                    DateTime result = DateTime.ParseExact(x,exactFormat, formatProvider ?? System.Globalization.CultureInfo.InvariantCulture);
                    return result;
                };
                convertBackFunc = x =>
                {
                    if (x.HasValue==false)
                    {
                        return null;
                    }
                    string result = x.GetValueOrDefault().ToString(exactFormat, formatProvider ?? System.Globalization.CultureInfo.InvariantCulture);
                    return result;
                };


            }
            else
            {
                // Without allowNull, empty strings reach ParseExact and throw FormatException.
                convertFunc = x => DateTime.ParseExact(x,exactFormat, formatProvider ?? System.Globalization.CultureInfo.InvariantCulture);
                convertBackFunc = x => x.Value.ToString(exactFormat, formatProvider ?? System.Globalization.CultureInfo.InvariantCulture);
            }

            this.OriginalType = typeof(string);
            // The destination is nullable only in allowNull mode.
            this.DestinationType= allowNull?typeof(DateTime?):typeof(DateTime);
        }
        public Type OriginalType { get; }

        public Type DestinationType { get; }


        public object Convert(object value)
        {
            // Null is handled here before the delegates, so the non-nullable delegates never
            // receive null.
            if (value is null)
            {
                return null;
            }
            // Input that is not a string throws InvalidCastException at this cast.
            return convertFunc( (string)value);
        }

        public object ConvertBack(object value)
        {
            if (value is null)
            {
                return null;
            }
            return convertBackFunc((DateTime?)value);
        }
    }
}
