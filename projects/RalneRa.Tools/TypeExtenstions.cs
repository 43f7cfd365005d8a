using System;

namespace RalneRa.Tools
{
    public static class TypeExtenstions
    {
        public static object ToExcelFriendlyValueRaw(this object value)
        {
            switch (value)
            {
                case null:
                case string _:
                case bool _:
                case double _:
                    return value;
                case DateTime dateTime:
                    return dateTime.ToOADate();
                case TimeSpan timeSpan:
                    return timeSpan.TotalDays;
            }
            return value.GetType().IsNumeric() ? Convert.ToDouble(value) : value.ToString();
        }
    }
}
