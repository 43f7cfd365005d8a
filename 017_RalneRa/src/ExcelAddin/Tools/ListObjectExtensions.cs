/*
 * Extension helpers on an Excel table (ListObject) that read its column names, compare the
 * selection of its owning Application against its range, and build a key from the table name plus
 * the workbook's full name.
 */
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Linq;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace RalneRa.Tools.Excel
{
    public static class ListObjectExtensions
    {
        public static IEnumerable<string> GetHeaders(this ListObject listObject)
        {
            return listObject.ListColumns.OfType<ListColumn>().Select(c => c.Name).ToArray();
        }

        public static int GetSelectedColumnIndex(this ListObject listObject)
        {
            // Zero-based offset from the table's first column: a table starting in column C (3)
            // with the selection in column E (5) gives 2, and a selection left of the table gives
            // a negative number.
            return listObject.Application.GetSelectedRange().Column - listObject.Range.Column;
        }

        public static bool IsSelected(this ListObject listObject)
        {
            var listRange = listObject.Range;

            var selection = listObject.Application.Selection;
            if (selection is Range)
            {
                var rng = (Range)selection;
                return (Worksheet)listRange.Parent == rng.Sheet() && listObject.Application.Intersect(listRange, rng) != null;
            }

            return false;
        }

        public static Worksheet Sheet(this ListObject listObject)
        {
            return (Worksheet)listObject.Parent;
        }

        public static string GetUniqueName(this ListObject listObject)
        {
            return $"{listObject.Name}#{listObject.Sheet().Workbook().FullName}";
        }
    }
}
