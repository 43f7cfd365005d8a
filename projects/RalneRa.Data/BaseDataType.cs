using System;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public sealed class BaseDataType
    {
        public static BaseDataType Text { get; } = new BaseDataType(nameof(Text), typeof(string));
        public static BaseDataType Number { get; } = new BaseDataType(nameof(Number), typeof(double));
        public static BaseDataType Boolean { get; } = new BaseDataType(nameof(Boolean), typeof(bool));
        public static BaseDataType DateTime { get; } = new BaseDataType(nameof(DateTime), typeof(System.DateTime));
        public static BaseDataType Any { get; } = new BaseDataType(nameof(Any), typeof(object));

        public string Name { get; }
        public Type BclType { get; }

        private BaseDataType(string name, Type bclType)
        {
            Name = name;
            BclType = bclType;
        }

        public static BaseDataType FromBcl(Type type)
        {
            type = type.FromNullable();
            if (type.IsNumeric())
                return Number;
            if (type == typeof(bool))
                return Boolean;
            if (type == typeof(System.DateTime))
                return DateTime;
            if (type == typeof(string) || type == typeof(char))
                return Text;
            return Any;
        }

        public static void VerifyTypeAllowed(object value)
        {
            if (value != null && FromBcl(value.GetType()) == Any)
                throw new ArgumentException($"Value '{value}' is of type '{value.GetType().Name}' which is not one of the supported tabular column data types!");
        }

        public override string ToString() => Name;
    }
}
