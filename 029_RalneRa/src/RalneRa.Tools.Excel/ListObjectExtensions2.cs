using Microsoft.Office.Interop.Excel;
using RalneRa.Tools.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Data
{
    public static class ListObjectExtensions2
    {
        public static ListObject Overwrite(this ListObject listObject, ITabular data)
        {
            var currentRange = listObject.Range;
            listObject.Delete();
            return currentRange.WriteTable(data, data.Name);
        }
        public static void UpdateData(this ListObject listObject, ITabular data)
        {
            listObject.AutoFilter?.ShowAllData();
            try
            {
                listObject.Application.ScreenUpdating = false;

                var rows = data.Rows.ToArray();

                var range = (listObject.DataBodyRange ?? listObject.InsertRowRange).Resize(rows.Count(), listObject.ListColumns.Count);

                if (rows.Count() > 0)
                {
                    var columns = listObject.ListColumns.OfType<ListColumn>().ToArray();

                    var firstColumnIndex = Int32.MinValue;
                    var columnNames = new List<string>();
                    ITabularColumn column = null;
                    for (int i = 0; i < columns.Count(); i++)
                    {
                        var col = columns[i];
                        column = null;

                        if (col.HasFormula() == false) // skip calculated columns
                        {
                            column = data.Columns.Where(c => string.Equals(c.Name, col.Name, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();

                            if (column != null)
                            {
                                if (columnNames.Count == 0) firstColumnIndex = i + 1; // 1 based

                                columnNames.Add(column.Name);
                            }
                        }


                        if (column == null || i == columns.Count() - 1) // flush
                        {
                            if (columnNames.Count > 0)
                            {
                                range.GetRelativeRange(1, firstColumnIndex, rows.Count(), firstColumnIndex + columnNames.Count - 1).WriteData(columnNames.Select(c => data.Columns[c]).ToArray(), data, includeHeader: false, overwriteNumberFormats: false);
                                columnNames.Clear();
                            }
                        }
                    }
                }
            }
            finally
            {
                listObject.Application.ScreenUpdating = true;
            }
        }
    }
}
