/*
 * Extension helpers for workbooks, ranges and row or cell accessors. They deduplicate rows by
 * content hash and resolve a selection or address into a CellsAccessor. They format and update
 * groups of cells, find pivot tables by name, set interior colours and read a range's value as a
 * typed result. Format and Update hand their Excel work to Application.WhenReady and AsyncHelper
 * rather than touching Excel directly, and both return the items they were given.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace RalneRa.Data
{
    public static class StaticExtensions
    {
        /// <summary>
        /// Distinct by Content
        /// </summary>
        public static IEnumerable<ITabularRow> DistinctData(this IEnumerable<ITabularRow> rows)
        {
            // Rows with equal content hashes count as duplicates. The first row of each hash group
            // is kept, in order of first appearance.
            return rows.GroupBy(r => r.GetContentHashCode()).Select(g => g.First());
        }
        public static IEnumerable<RowAccessor> DistinctData(this IEnumerable<RowAccessor> rows)
        {
            // Same rule, hashing the row behind each accessor.
            return rows.GroupBy(r => r.GetRow().GetContentHashCode()).Select(g => g.First());
        }
        public static void Delete<T>(this IEnumerable<T> items) where T : RowAccessor
        {
            items.ForEach(i => i.Delete());
        }
        public static CellsAccessor Cells(this Workbook workbook, string address = "")
        {
            Microsoft.Office.Interop.Excel.Range range = null;

            // With no address, the current selection is used only if its workbook's FullName
            // equals this workbook's; otherwise range stays null.
            if (string.IsNullOrEmpty(address))
            {
                var selection = workbook.Application.Selection as Microsoft.Office.Interop.Excel.Range;
                if (selection != null)
                {
                    var selectionWorkbook = selection.Sheet().Workbook();
                    if (selectionWorkbook.FullName == workbook.FullName)
                    {
                        range = selection;
                    }
                }
            }
            else
            {
                range = workbook.GetRange(address);
            }

            // A null range yields a null result rather than an empty accessor.
            return range == null ? null : new CellsAccessor(range);
        }
        public static IEnumerable<CellAccessor> Format(this IEnumerable<CellAccessor> items, Action<Microsoft.Office.Interop.Excel.Range> rangeAction)
        {
            // The first non-null item supplies the workbook. A null or empty sequence skips all
            // work and returns items unchanged.
            var firstItem = items?.OfType<CellAccessor>().FirstOrDefault(i => i != null);
            if (firstItem != null)
            {
                var workbook = firstItem.GetRange().Workbook();

                workbook.Application.WhenReady(() =>
                {
                    AsyncHelper.Post(() =>
                    {
                        // Cells are grouped by column, and each group becomes an AddressGroup of
                        // single-cell addresses (start row equals end row) passed to rangeAction.
                        // For example, cells B2, B5 and C3 form two groups, column B with two
                        // addresses and column C with one.
                        items.GroupBy(i => i.Column)
                            .ForEach(g =>
                            {
                                var addressGroup = new RalneRa.Tools.Excel.AddressGroup(g.Select(c => new RalneRa.Tools.Excel.AddressInfo(c.GetRangeAccessor().SheetName, c.Row, c.Row, c.ColumnName, c.ColumnName)));

                                addressGroup.Process(workbook, rangeAction);
                            });
                    });
                });
            }
            return items;
        }

        public static IEnumerable<CellAccessor> Update(this IEnumerable<CellAccessor> items, Func<CellAccessor, object> getNewValueFunc)
        {
            // Materialised once so getNewValueFunc runs over a fixed set even when items is lazily
            // built.
            var itemsArray = items.ToArray();
            var firstItem = itemsArray.OfType<CellAccessor>().FirstOrDefault(i => i != null);

            if (firstItem != null)
            {
                var workbook = firstItem.GetRange().Sheet().Workbook();

                try
                {
                    // All values are assigned before any commit. An AggregateException from this
                    // step is unwrapped and only its first inner exception is thrown.
                    itemsArray.ForEach(i => i.Value = getNewValueFunc.Invoke(i));
                }
                catch (AggregateException ex)
                {
                    throw ex.InnerExceptions.First();
                }

                workbook.Application.WhenReady(() =>
                {
                    AsyncHelper.Send(() =>
                    {
                        // One Commit on the first item's range accessor follows all assignments;
                        // it runs once per call, not once per item.
                        firstItem.GetRangeAccessor().Commit();
                    });
                });
            }

            return items;
        }

        public static PivotTable GetPivotTable(this Workbook workbook, string pivotTableName)
        {
            // Sheets are scanned in order and the first pivot table whose name matches exactly
            // (case-sensitive) is returned; null if none matches.
            foreach (Worksheet worksheet in workbook.Worksheets)
            {
                foreach (PivotTable pivotTable in (IEnumerable)worksheet.PivotTables(System.Type.Missing))
                {
                    if (pivotTable.Name == pivotTableName)
                    {
                        return pivotTable;
                    }
                }
            }

            return null;
        }
        public static PivotTable GetPivotTable(this Workbook workbook, string pivotTableName, string sheetName)
        {
            // The search is limited to the sheet with this name.
            var worksheet = workbook.Worksheets[sheetName] as Worksheet;
            foreach (PivotTable pivotTable in (IEnumerable)worksheet.PivotTables(System.Type.Missing))
            {
                if (pivotTable.Name == pivotTableName)
                {
                    return pivotTable;
                }
            }

            return null;
        }
        public static PivotTable GetPivotTable(this Worksheet worksheet, string pivotTableName)
        {
            foreach (PivotTable pivotTable in (IEnumerable)worksheet.PivotTables(System.Type.Missing))
            {
                if (pivotTable.Name == pivotTableName)
                {
                    return pivotTable;
                }
            }

            return null;
        }
        public static void SetInteriorColor(this Microsoft.Office.Interop.Excel.Range range, int argb)
        {
            // The int is read as ARGB, so unchecked((int)0xFFFF0000) is opaque red.
            SetInteriorColor(range, Color.FromArgb(argb));
        }
        public static void SetInteriorColor(this Microsoft.Office.Interop.Excel.Range range, string colorName)
        {
            // A leading "#" selects HTML parsing such as "#FF0000"; any other string is taken as a
            // known colour name.
            var color = colorName.StartsWith("#")
                ? System.Drawing.ColorTranslator.FromHtml(colorName)
                : System.Drawing.Color.FromName(colorName);

            SetInteriorColor(range, color);
        }
        public static void SetInteriorColor(this Microsoft.Office.Interop.Excel.Range range, System.Drawing.Color color)
        {
            // ExcelHelpers.Color turns the System.Drawing colour into the numeric value that
            // Interior.Color takes.
            var numericColor = RalneRa.Tools.Excel.ExcelHelpers.Color(color);
            range.Interior.Color = numericColor;
        }
        public static void SetInteriorColor(this Microsoft.Office.Interop.Excel.Range range, int r, int g, int b)
        {
            // Alpha is fixed at 255, fully opaque, when only red, green and blue are given.
            SetInteriorColor(range, Color.FromArgb(255, r, g, b));
        }
        public static object ValueDynamic(this Microsoft.Office.Interop.Excel.Range range)
        {
            return range.Value;
        }
        public static int ValueInt(this Microsoft.Office.Interop.Excel.Range range)
        {
            // Each typed reader passes range.Value straight to Convert, so a null value becomes 0
            // here under Convert's null rule and a non-convertible value throws.
            return Convert.ToInt32(range.Value);
        }
        public static double ValueDouble(this Microsoft.Office.Interop.Excel.Range range)
        {
            return Convert.ToDouble(range.Value);
        }
        public static decimal ValueDecimal(this Microsoft.Office.Interop.Excel.Range range)
        {
            return Convert.ToDecimal(range.Value);
        }
        public static string ValueString(this Microsoft.Office.Interop.Excel.Range range)
        {
            return Convert.ToString(range.Value);
        }
        public static bool ValueBool(this Microsoft.Office.Interop.Excel.Range range)
        {
            return Convert.ToBoolean(range.Value);
        }
        public static DateTime ValueDateTime(this Microsoft.Office.Interop.Excel.Range range)
        {
            return Convert.ToDateTime(range.Value);
        }
        public static Microsoft.Office.Interop.Excel.Range Cell(this Microsoft.Office.Interop.Excel.Range range, int row, int col)
        {
            // Row and column are 1-based and relative to the range's top-left cell, so Cell(1, 1)
            // is that corner.
            return range.Cells[row, col];
        }
    }
}
