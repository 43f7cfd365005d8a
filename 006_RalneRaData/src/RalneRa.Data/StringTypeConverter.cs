/*
 * Converts values to and from strings through the type's TypeDescriptor converter. TryCreate
 * builds one only when that converter supports both directions.
 */
using System;
using System.ComponentModel;

namespace RalneRa.Data
{
	class StringTypeConverter : ITabularColumnTypeConverter
	{
		private TypeConverter typeConverter;

		private StringTypeConverter(TypeConverter converter)
		{
			this.typeConverter = converter;
		}

		public object Back(object value)
		{
			// The value is cast to string, so any other non-null type throws InvalidCastException
			// before conversion.
			return typeConverter.ConvertFromString((string)value);
		}

		public object From(object value)
		{
			return typeConverter.ConvertToString(value);
		}

		public static bool TryCreate(Type t, out StringTypeConverter stringConverter)
		{
			var converter = TypeDescriptor.GetConverter(t);
			if (converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string)))
			{
				stringConverter = new StringTypeConverter(converter);
				return true;
			}
			else
			{
				stringConverter = null;
				return false;
			}
		}
	}
}
