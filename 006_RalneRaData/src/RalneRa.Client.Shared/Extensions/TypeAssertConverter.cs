/*
 * Passes values through unchanged in both directions, but only when the runtime type equals the
 * given type exactly. A derived type fails the check.
 */
using System;

namespace RalneRa.Data
{
	internal class AssertTypeConverter : ITabularColumnTypeConverter
	{
		private readonly Type type;

		public AssertTypeConverter(Type otherSideType)
		{
			type = otherSideType;
		}

		public object From(object value)
		{
			if (value.GetType() != type)
			{
				throw new ArgumentException($"Value '{value}' is not of the expected type '{type}'!");
			}
			return value;
		}

		public object Back(object value)
		{
			return From(value);
		}
	}
}
