using System;
using System.Linq;
using RalneRa.Data;

namespace RalneRa.Engines
{
    public static class Helpers
    {
        private const double JulianDayOfOADateZero = 2415018.5;

        public static DateTime JulianDateTime(double julianDate) => DateTime.FromOADate(julianDate - JulianDayOfOADateZero);

        public static double ToJulianDateTime(this DateTime dateTime) => dateTime.ToOADate() + JulianDayOfOADateZero;

        public static ITabular WithAutoDetectedTypes(this ITabular tabular)
        {
            if (!tabular.Columns.Any(c => c.DataType == BaseDataType.Any))
                return tabular;
            return new TabularMapped(tabular).ConfigureColumns(c => c.DataType == BaseDataType.Any, c => c.AutoDetectType());
        }
    }
}
