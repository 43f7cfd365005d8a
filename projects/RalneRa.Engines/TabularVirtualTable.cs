using System;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using RalneRa.Data;
using RalneRa.Tools;

namespace RalneRa.Engines
{
    public class TabularVirtualTable : SQLiteVirtualTable
    {
        private readonly SQLiteDateFormats dateTimeFormat;

        public TabularVirtualTable(ITabular data, string[] arguments, SQLiteDateFormats dateTimeFormat) : base(arguments)
        {
            Data = data;
            this.dateTimeFormat = dateTimeFormat;
            SetValueActions = data.Columns
                .Select(c => c.DataType == BaseDataType.Text ? (ctx, v) => ctx.SetString(Convert.ToString(v, CultureInfo.InvariantCulture)) : (Action<SQLiteContext, object>)SetValue)
                .ToArray();
        }

        public ITabular Data { get; }

        public Action<SQLiteContext, object>[] SetValueActions { get; }

        private void SetValue(SQLiteContext context, object value)
        {
            if (value is bool b) context.SetInt(b ? 1 : 0);
            else if (value is DateTime dt)
            {
                if (dateTimeFormat == SQLiteDateFormats.JulianDay) context.SetDouble(dt.ToJulianDateTime());
                else context.SetString(dt.ToString("s"));
            }
            else if (value is double || value is float || value is decimal) context.SetDouble(Convert.ToDouble(value));
            else if (value.GetType().IsNumeric()) context.SetInt64(Convert.ToInt64(value));
            else context.SetString(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public void InsertRow(object[] values)
        {
            var row = Data.AddRow();
            for (int i = 0; i < values.Length; i++)
                row[i] = ConvertValue(i, values[i]);
        }

        public void Update(ITabularRow row, int column, object value)
        {
            value = ConvertValue(column, value);
            if (!Equals(row[column], value))
                row[column] = value;
        }

        private object ConvertValue(int column, object value)
        {
            var type = Data.Columns[column].DataType;
            if (value == null || value == DBNull.Value)
                return null;
            if (type == BaseDataType.DateTime && value is double julianDate)
                return Helpers.JulianDateTime(julianDate);
            if (type == BaseDataType.Any)
                return value;
            return Convert.ChangeType(value, type.BclType, CultureInfo.InvariantCulture);
        }

        public void CommitChanges()
        {
            if (Data.Diff.HasChanges())
                Data.SaveChanges();
        }

        public void Destroy()
        {
            Dispose();
        }
    }
}
