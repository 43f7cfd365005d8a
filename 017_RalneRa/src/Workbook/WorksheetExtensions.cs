/*
 * Small extensions on an Excel worksheet: its whole cell grid as a range, its tables as a
 * sequence, and its parent workbook, which is null when Parent is not a Workbook.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Tools.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    public static class WorksheetExtensions
    {
        public static Excel.Range Range(this Excel.Worksheet sheet)
        {
            return sheet.Cells;
        }

        public static IEnumerable<Excel.ListObject> ListObjects(this Excel.Worksheet sheet)
        {
            return sheet.ListObjects.OfType<Excel.ListObject>();
        }

        public static Excel.Workbook Workbook(this Excel.Worksheet sheet)
        {
            return sheet.Parent as Excel.Workbook;
        }
    }
}
