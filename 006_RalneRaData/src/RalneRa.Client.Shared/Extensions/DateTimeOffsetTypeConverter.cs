/*
 * Converts column values between DateTimeOffset and local DateTime, in both directions.
 */
using System;

namespace RalneRa.Data
{
	internal class DateTimeOffsetConverter : ITabularColumnTypeConverter
	{
		public object From(object value)
		{
			return ((DateTimeOffset)value).LocalDateTime;
		}

		public object Back(object value)
		{
			// A Local or Unspecified Kind takes the machine's local offset; a Utc Kind takes zero.
			return new DateTimeOffset((DateTime)value);
		}
	}
}
