/*
 * Writes tabular data into a worksheet range as one two-dimensional array and can turn the range
 * into a table. WriteTable sizes the target from the row count plus a header row. WriteData sets
 * or remembers per-column formatting, fills the array and assigns it. ConvertToTable then builds
 * the table. CreateTable follows the same path but first clears formats.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Data
{
    public static class RangeExtensions2
    {
        public static ListObject WriteTable<T>(this Microsoft.Office.Interop.Excel.Range startCell, IEnumerable<T> data, string tableName = null, string style = null)
        {
            return startCell.WriteTable(TabularBuilder.Instance.From(data, tableName), tableName, style);
        }
        public static ListObject WriteTable(this Microsoft.Office.Interop.Excel.Range startCell, ITabular tabular, string tableName = null, string style = null)
        {
            // Height is rows plus one header row, so 3 rows and 4 columns give a 4×4 range from
            // startCell.
            var range = startCell.Resize(tabular.Rows.Count() + 1, tabular.Columns.Count);

            range.WriteData(tabular.Columns, tabular, true, true);

            // An explicit tableName wins over the tabular's own name.
            return range.ConvertToTable(tableName ?? tabular.Name);
        }
        public static void WriteData(this Microsoft.Office.Interop.Excel.Range range, IEnumerable<ITabularColumn> columns, ITabular data, bool includeHeader, bool overwriteNumberFormats)
        {
            var columnArray = columns.ToArray();

            if (data != null)
            {
                // When formats are kept, each column's wrap state is recorded here and restored
                // after the value write below.
                bool[] wraps = new bool[columnArray.Length];
                for (int j = 0; j < columnArray.Length; j++)
                {
                    var dataType = columnArray[j].DataType;

                    var column = range.Columns[j + 1, Type.Missing] as Microsoft.Office.Interop.Excel.Range;

                    if (overwriteNumberFormats)
                    {
                        // DateTime columns get the helper's local date format, Text columns get
                        // "@" so values stay text, and every other column gets an empty format.
                        if (dataType == BaseDataType.DateTime)
                            column.NumberFormatLocal = RalneRa.Tools.Excel.ExcelHelpers.GetDateTimeFormat();
                        else if (dataType == BaseDataType.Text)
                            column.NumberFormatLocal = "@";
                        else
                            column.NumberFormatLocal = "";
                    }
                    else
                    {
                        // Anything other than an exact false, including a non-boolean result, is
                        // recorded as wrap on.
                        wraps[j] = Object.Equals(column.WrapText, false) == false;
                    }
                }

                var rows = data.Rows.ToList();

                object[,] values;
                // With a header, array row 0 holds the column names and data starts at row 1.
                if (includeHeader)
                {
                    values = new object[rows.Count() + 1, columnArray.Length];
                    for (int col = 0; col < columnArray.Length; col++)
                    {
                        values[0, col] = columnArray[col].Name;
                    }
                }
                else
                {
                    values = new object[rows.Count(), columnArray.Length];
                }

                if (rows.Count() > 0)
                {
                    for (int row = 0; row < rows.Count(); row++)
                    {
                        for (int col = 0; col < columnArray.Length; col++)
                        {
                            var column = columnArray[col];
                            // Each cell is read by column and converted to an Excel-storable
                            // value. It is shifted down one row when the header takes row 0.
                            var value = rows[row][column];
                            value = value.ToExcelFriendlyValueRaw();
                            values[row + (includeHeader ? 1 : 0), col] = value;
                        }
                    }
                }

                // A single assignment writes the whole block in one interop call instead of cell
                // by cell.
                range.Value = values;

                // post Value assignment because assigning strings to a text column does not remove the wrap setting true assignment
                if (overwriteNumberFormats == false)
                {
                    for (int j = 0; j < columnArray.Length; j++)
                    {
                        var column = range.Columns[j + 1, Type.Missing] as Microsoft.Office.Interop.Excel.Range;
                        column.WrapText = wraps[j];
                    }
                }
            }
        }
        public static ListObject CreateTable(this Microsoft.Office.Interop.Excel.Range startCell, ITabular tabular, string name)
        {
            // Height comes from tabular.Count() plus one for the header row.
            var range = startCell.GetRelativeRange(1, 1, tabular.Count() + 1, tabular.Columns.Count);

            // Clearing formats first keeps leftover styling out of the new table.
            range.ClearFormats();

            range.WriteData(tabular.Columns.ToArray(), tabular, true, true);

            return range.ConvertToTable(name);
        }
    }
}
