using System;
using RalneRa.Data;
using RalneRa.Tools;

namespace RalneRa.Apps
{
    static class DataExtensions
    {
        public static object[,] ToExcelValues2DArray(this ITabular tabular)
        {
            var rows = tabular.Rows;
            var values = new object[rows.Count + 1, tabular.Columns.Count];
            for (int j = 0; j < tabular.Columns.Count; j++)
            {
                values[0, j] = tabular.Columns[j].Name;
                for (int i = 0; i < rows.Count; i++)
                    values[i + 1, j] = rows[i][j].ToExcelFriendlyValueRaw();
            }
            return values;
        }

        public static object ToType(this object value, Type type) => new ConcreteTypeConverter(type).ConvertValue(value);
    }
}
