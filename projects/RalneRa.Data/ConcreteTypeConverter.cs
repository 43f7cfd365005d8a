using System;
using System.Globalization;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public class ConcreteTypeConverter
    {
        private readonly Type type;

        public ConcreteTypeConverter(Type type)
        {
            this.type = type.FromNullable();
        }

        public object ConvertValue(object value)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            if (type == typeof(DateTime) && value.GetType().IsNumeric())
                return DateTime.FromOADate(Convert.ToDouble(value));
            if (value is DateTime dateTime && type.IsNumeric())
                return Convert.ChangeType(dateTime.ToOADate(), type);
            if (type == typeof(Guid))
                return Guid.Parse(value.ToString());
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
