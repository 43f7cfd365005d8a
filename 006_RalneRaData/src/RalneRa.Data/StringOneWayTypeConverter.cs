/*
 * Turns values into their string form through the type's TypeDescriptor converter, for a column
 * that only reads. Converting back always throws. Instances come only from TryCreate, which first
 * checks that the converter can produce strings.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace RalneRa.Data
{
	/// <summary>
	/// String (field value) -> T (binding value)
	/// </summary>
	class StringOneWayTypeConverter : ITabularColumnTypeConverter
	{
		private TypeConverter typeConverter;

		private StringOneWayTypeConverter(TypeConverter converter)
		{
			this.typeConverter = converter;
		}

		public object Back(object value)
		{
			throw new NotSupportedException("Converting back from string is not supported for this column type!");
		}
		public object From(object value)
		{
			return typeConverter.ConvertToString(value);
		}

		public static bool TryCreate(Type t, out StringOneWayTypeConverter stringConverter)
		{
			var converter = TypeDescriptor.GetConverter(t);
			if (converter.CanConvertTo(typeof(string)))
			{
				stringConverter = new StringOneWayTypeConverter(converter);
				return true;
			}
			else
			{
				// On failure the out value is null, so callers must check the returned bool before
				// using it.
				stringConverter = null;
				return false;
			}
		}
	}
}
