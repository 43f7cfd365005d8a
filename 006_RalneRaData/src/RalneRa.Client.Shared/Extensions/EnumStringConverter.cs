/*
 * Converts values of one enum type to their names and back again. From accepts only values of
 * exactly that enum type and returns ToString. Back accepts only strings.
 */
using System;

namespace RalneRa.Data
{
	internal class EnumStringConverter : ITabularColumnTypeConverter
	{
		private readonly Type enumType;

		public EnumStringConverter(Type enumType)
		{
			this.enumType = enumType;
		}

		public object From(object value)
		{
			if (value.GetType() != enumType)
			{
				throw new ArgumentException($"Value '{value}' is not of expected enum type '{enumType.Name}'!");
			}
			return value.ToString();
		}

		public object Back(object value)
		{
			if (!(value is string))
			{
				throw new ArgumentException($"Expecting a string value for conversion to enum, but got {value.GetType()}");
			}
			// Enum.Parse is case-sensitive here and also accepts numeric strings. It throws for
			// names it cannot match.
			return Enum.Parse(enumType, (string)value);
		}
	}
}
