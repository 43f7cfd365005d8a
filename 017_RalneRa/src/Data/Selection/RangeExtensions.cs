/*
 * Extension helpers over Excel interop ranges: reading values and formulas into 2-D arrays,
 * writing transformed values back, inserting or deleting rows to reshape a range, turning a range
 * into a table, selecting it, and mapping it to screen pixels. GetDataSelection links the
 * workbook's tables to the current selection by intersecting sheet-qualified addresses built by
 * GetAddressInfo. Several methods reach the worksheet and workbook through Sheet and Workbook,
 * which cast Parent. GetScreenPosition combines the desktop's DPI, read through the gdi32/user32
 * imports, with the active window's zoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace RalneRa.Tools.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    public static class RangeExtensions
    {
        const int LOGPIXELSX = 88;    /* Logical pixels/inch in X                 */
        const int LOGPIXELSY = 90;    /* Logical pixels/inch in Y                 */

        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDC);

        public static DataSelection GetDataSelection(this Excel.Application excel)
        {
            var selectedRange = excel.Selection as Excel.Range;
            // Anything selected that is not a cell range, such as a shape, yields an empty
            // selection rather than null.
            if (selectedRange == null)
            {
                return new DataSelection(Array.Empty<TableSelection>());
            }

            // Tables with no data rows have no DataBodyRange and are skipped; results are keyed by
            // table name, so ToDictionary would throw on a repeated name.
            var tableAddresses = WorkbookExtensions.GetTables(selectedRange.Workbook())
                .Where(t => t.DataBodyRange != null)
                .ToDictionary(t => t.Name, t => t.DataBodyRange.GetAddressInfo());

            // A multi-area selection gives one address per area; the query is lazy, so it is run
            // again for every table.
            IEnumerable<AddressInfo> selectedAreas = selectedRange.Areas.OfType<Excel.Range>().Select(r => r.GetAddressInfo());

            var tableSelections = new List<TableSelection>();
            // Each table with a data body gets a TableSelection, even one the selection misses,
            // whose area list is then empty.
            foreach (var table in tableAddresses)
            {
                var tableAreas = new List<SheetArea>();
                foreach (var selectedArea in selectedAreas)
                {
                    table.Value.Intersect(selectedArea).Do(ia =>
                    {
                        // Offsets are zero-based from the table's data body: a body starting at
                        // row 5, column 3 and an overlap starting at row 7, column 4 give
                        // SheetArea(2, 1, rows, cols).
                        int startRow = ia.StartRow.Value - table.Value.StartRow.Value;
                        int startCol = ia.StartColIndex.Value - table.Value.StartColIndex.Value;
                        tableAreas.Add(new SheetArea(startRow, startCol, ia.Rows.Value, ia.Columns.Value));
                    });
                }
                tableSelections.Add(new TableSelection(table.Key, tableAreas));
            }

            return new DataSelection(tableSelections);
        }

        public static void GoTo(this Excel.Range range)
        {
            // The sheet is activated first because Excel cannot select a range on an inactive
            // sheet.
            range.Sheet().Activate();
            range.Select();
        }

        public static AddressInfo GetAddressInfo(this Excel.Range range)
        {
            var sheetName = range.Sheet().Name;
            // The address is absolute by default; with the sheet name it reads like
            // Data!$B$2:$D$10.
            var cellsAddress = range.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1);
            return new AddressInfo($"{sheetName}!{cellsAddress}");
        }

        public static object[,] GetData(this Excel.Range range)
        {
            if (range == null)
                return null;

            object[,] data;

            // Excel returns a 1-based 2-D array for several cells but a bare value for one cell;
            // that value is wrapped in a 1x1 zero-based array, so callers always get object[,].
            if (range.Cells.Count > 1)
                data = range.get_Value(Type.Missing) as object[,];
            else
                data = new object[,] { { range.get_Value(Type.Missing) } };

            return data;
        }

        public static void UpdateValues(this Excel.Range range, Func<object, object> transformation)
        {
            if (range == null)
                return;

            // Areas are handled one at a time because Value of a multi-area range covers only its
            // first area; the same array is written back, so the transformation must change it in
            // place.
            foreach (Excel.Range area in range.Areas)
            {
                var data = area.GetData();
                Extensions.UpdateValues(data, transformation);
                area.set_Value(Type.Missing, data);
            }
        }

        public static object[,] GetFormulas(this Excel.Range range)
        {
            object[,] res;
            dynamic formulas = range.Formula;
            // Multi-cell formulas arrive 1-based; Array.Copy into a new array of equal size
            // rebases them so [0,0] is the top-left cell, matching the single-cell branch.
            if (formulas is object[,] formulaArray)
            {
                res = new object[formulaArray.GetLength(0), formulaArray.GetLength(1)];
                Array.Copy(formulaArray, res, formulaArray.Length);
            }
            else
            {
                res = new object[,] { { formulas } };
            }

            return res;
        }

        public static Excel.Range PushDown(this Excel.Range range, int numberOfRowsToInsert)
        {
            var sheet = (Excel.Worksheet)range.Parent;

            // Both addresses are taken before the insert because the range moves down with its
            // cells.
            var rangeStartAddress = (range.Cells[1, 1] as Excel.Range).get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1);
            var rangeEndAddress = (range.Cells[numberOfRowsToInsert, range.Columns.Count] as Excel.Range).get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1);

            var insertRow = range.Rows[numberOfRowsToInsert] as Excel.Range;
            // For B5:D20 and 3 rows this inserts B5:D7, shifting the old content to B8, and
            // returns the new blank B5:D7.
            sheet.get_Range(rangeStartAddress, insertRow.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1)).Insert(Excel.XlInsertShiftDirection.xlShiftDown);

            return sheet.get_Range(rangeStartAddress, rangeEndAddress);
        }

        public static Excel.Range Resize(this Excel.Range range, int newRowCount, int newColCount)
        {
            // A zero dimension deletes the whole range, shifting cells up, and returns null.
            if(newRowCount == 0 || newColCount == 0)
            {
                range.Delete(Excel.XlDeleteShiftDirection.xlShiftUp);
                return null;
            }

            // Only rows are inserted or deleted; the column count only sets the width of those
            // rows and of the returned range, read from addresses fixed before the change.
            var rowCountDiff = newRowCount - range.Rows.Count;
            var rangeStartAddress = (range.Cells[1, 1] as Excel.Range).get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1);
            var rangeEndAddress = (range.Cells[newRowCount, newColCount] as Excel.Range).get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1);

            if(rowCountDiff != 0)
            {
                if(rowCountDiff > 0)
                {
                    // Growing A1:C10 to 12 rows inserts A11:C12 below the last row, so the result
                    // is A1:C12.
                    var insertStart = range.Cells[range.Rows.Count + 1, 1] as Excel.Range;
                    var insertEnd = range.Cells[range.Rows.Count + rowCountDiff, newColCount] as Excel.Range;
                    range.Sheet().get_Range(insertStart.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1), insertEnd.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1)).Insert(Excel.XlInsertShiftDirection.xlShiftDown);
                }
                else if(rowCountDiff < 0)
                {
                    // Shrinking deletes the surplus rows below newRowCount, only across the new
                    // width.
                    var deleteStart = range.Cells[newRowCount + 1, 1] as Excel.Range;
                    var deleteEnd = range.Cells[range.Rows.Count, newColCount] as Excel.Range;
                    range.Sheet().get_Range(deleteStart.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1), deleteEnd.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1)).Delete(Excel.XlDeleteShiftDirection.xlShiftUp);
                }
            }

            return range.Sheet().get_Range(rangeStartAddress, rangeEndAddress);
        }

        public static void AutoFit(this Excel.Range range)
        {
            foreach (Excel.Range column in range.Columns)
            {
                column.AutoFit();
            }
        }

        public static void Select(this Excel.Range range)
        {
            range.Sheet().Select();
            // An instance method wins over an extension in C#, so this calls Excel's Range.Select,
            // not this method again.
            range.Select();
        }

        /// <summary>
        /// Indices are 1-based relative to the range's top-left cell and inclusive; they may reach
        /// past the range, and reversed bounds return null.
        /// </summary>
        public static Excel.Range GetRelativeRange(this Excel.Range range, int startRow, int startCol, int endRow, int endCol)
        {
            if (endRow < startRow || endCol < startCol)
            {
                return null;
            }

            var sheet = range.Sheet();

            var from = range.Cells[startRow, startCol] as Excel.Range;
            var to = range.Cells[endRow, endCol] as Excel.Range;

            return sheet.get_Range(from.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1), to.get_Address(ReferenceStyle: Excel.XlReferenceStyle.xlA1));
        }

        public static int GetRowCount(this Excel.Range range)
        {
            return range.Rows.Count;
        }

        public static int GetColCount(this Excel.Range range)
        {
            return range.Columns.Count;
        }

        public static Excel.ListObject ConvertToTable(this Excel.Range range, string name, bool hasHeaders = true)
        {
            return range.ConvertToTable(name, hasHeaders, null);
        }

        public static Excel.ListObject ConvertToTable(this Excel.Range range, string name, bool hasHeaders, object style)
        {
            // hasHeaders maps to an explicit yes or no so Excel does not guess whether the first
            // row is a header.
            var table = range.Worksheet.ListObjects.AddEx(Excel.XlListObjectSourceType.xlSrcRange, range, Type.Missing, hasHeaders ? Excel.XlYesNoGuess.xlYes : Excel.XlYesNoGuess.xlNo);
            // With an empty name Excel's default table name stays.
            if (!string.IsNullOrEmpty(name))
            {
                table.Name = name;
            }

            if (style != null)
            {
                table.TableStyle = style;
            }

            return table;
        }

        public static Excel.Worksheet Sheet(this Excel.Range range)
        {
            // Returns null when the parent is not a worksheet.
            return range.Parent as Excel.Worksheet;
        }

        public static Excel.Workbook Workbook(this Excel.Range range)
        {
            return range.Sheet().Parent as Excel.Workbook;
        }

        public static Excel.Range Row(this Excel.Range range, int row)
        {
            return range.Rows[row] as Excel.Range;
        }

        public static System.Drawing.Point GetScreenPosition(this Excel.Range range)
        {
            var desk = GetDC(IntPtr.Zero);
            long dpiX = GetDeviceCaps(desk, LOGPIXELSX);
            long dpiY = GetDeviceCaps(desk, LOGPIXELSY);
            // The desktop device context is released as soon as both DPI values are read.
            ReleaseDC(IntPtr.Zero, desk);

            double zoom = range.Application.ActiveWindow.Zoom;
            double pointsPerInch = range.Application.InchesToPoints(1);
            double zoomFactor = zoom / 100.0;

            // Points become pixels as points × zoom/100 × DPI / points-per-inch, added to the
            // window's screen pixel for point 0; Left 144pt at 100% zoom, 96 DPI and 72 points per
            // inch lands 192 pixels right of that origin.
            var x = Convert.ToInt32(range.Application.ActiveWindow.PointsToScreenPixelsX(0) + range.Left * zoomFactor * dpiX / pointsPerInch);
            var y = range.Application.ActiveWindow.PointsToScreenPixelsY(0);
            y = Convert.ToInt32(y + range.Top * zoomFactor * dpiY / pointsPerInch);

            return new System.Drawing.Point(x, y);
        }
    }
}
