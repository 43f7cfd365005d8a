/*
 * Maps numbers of one numeric type, fixed at construction, to double for the column and back to
 * that type for the other side.
 */
using System;
using RalneRa.Tools;

namespace RalneRa.Data
{
	class NumberConverter : ITabularColumnTypeConverter
	{
		private readonly Type otherSideType;

		public NumberConverter(Type otherSideType)
		{
			if (!otherSideType.IsNumeric())
				throw new ArgumentException($"Type {otherSideType} cannot be converted to a numeric type automatically!");
			this.otherSideType = otherSideType;
		}

		public object Back(object value)
		{
			// Only a boxed double is accepted; Convert.ChangeType then converts it to the stored
			// type, so with an int target 3.7 becomes 4.
			if (value is double doubleValue)
				return Convert.ChangeType(doubleValue, otherSideType);
			else
				throw new ArgumentException($"Value '{value}' of type {value.GetType()} is not acceptable in a number colum (which only allows values of type double)");
		}

		public object From(object value)
		{
			if (value.GetType().IsNumeric())
				return Convert.ChangeType(value, typeof(double));
			else
				throw new ArgumentException($"Value {value} is not a valid value for a numeric column!");
		}
	}
}
