/*
 * Extension helpers over the Excel interop Application. They find open workbooks and tables by
 * name, wait for Excel to be ready before running an action, read the active sheet and selection,
 * call macros with a fixed-width argument list, and map the selection onto table columns. Table
 * lookups start from GetTables, which flattens the tables of every open workbook. GetTable and
 * GetTableSelections build on it, and the latter intersects GetSelectedRange with each table.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RalneRa.Tools.Excel
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// A workbook matches when either its full path or its short name equals workbookName under
        /// the ordinal, case-sensitive string comparison, so callers may pass either form.
        /// </summary>
        public static Option<Workbook> GetWorkbookOptional(this Application excel, string workbookName)
        {
            return excel.Workbooks.OfType<Workbook>().SingleOptional(w => w.FullName == workbookName || w.Name == workbookName);
        }

        public static Workbook GetWorkbook(this Application excel, string workbookName)
        {
            // The fallback lambda throws ArgumentException naming the requested workbook, so a
            // missing workbook surfaces as an exception rather than a null.
            return excel.GetWorkbookOptional(workbookName).Reduce(() =>
            {
                throw new ArgumentException($"Unable to find workbook {workbookName}. Ensure that you don't have multipe insntaces of the EXCEL.EXE process runnning.");
            });
        }

        /// <summary>
        /// Polls Application.Ready every millisecond and runs the action once it is true. As async
        /// void, it returns to the caller at the first await, and the caller cannot await
        /// completion. If Ready is already true, the action runs before the call returns.
        /// Exceptions from the action go to the handler, or are dropped when no handler is given.
        /// </summary>
        public static async void WhenReady(this Application application, Action a, Action<Exception>? exceptionHanlder = null)
        {
#pragma warning disable VSTHRD200 // Use "Async" suffix for async methods
            var ctx = AsyncHelper.CaptureContext();
#pragma warning restore VSTHRD200 // Use "Async" suffix for async methods

            while (!application.Ready)
            {
                await Task.Delay(1);
            }

            try
            {
                a();
            }
            catch (Exception ex)
            {
                exceptionHanlder?.Invoke(ex);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException when the active sheet is not a worksheet, such as a
        /// chart sheet.
        /// </summary>
        public static Worksheet ActiveSheet(this Application application)
        {
            return (Worksheet)application.ActiveSheet;
        }

        public static Range? GetSelectedRange(this Application application)
        {
            return application.Selection as Range;
        }

        public static IEnumerable<ListObject> GetTables(this Application application)
        {
            return application.Workbooks.OfType<Workbook>().SelectMany(wb => wb.GetTables());
        }

        /// <summary>
        /// Searches the active workbook first, case-insensitively. Only if nothing matches there
        /// does it take the first match across all open workbooks, and it returns null when no
        /// table matches anywhere.
        /// </summary>
        public static ListObject? GetTable(this Application application, string name)
        {
            return application.ActiveWorkbook.GetTables().SingleOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? application.GetTables().FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// Fills Excel's 30 positional macro arguments: parameter i goes to position i and the rest
        /// get Type.Missing. With two parameters, positions 0 and 1 are filled and 2 to 29 are
        /// Type.Missing, and parameters past the thirtieth are ignored. The sequence is enumerated
        /// again for each position, so it must yield the same items every time.
        /// </summary>
        public static object? Run(this Application excel, string name, IEnumerable<object?> parameters)
        {
            return excel.Run(name, parameters.Count() > 0 ? parameters.ElementAt(0) : Type.Missing,
                parameters.Count() > 1 ? parameters.ElementAt(1) : Type.Missing,
                parameters.Count() > 2 ? parameters.ElementAt(2) : Type.Missing,
                parameters.Count() > 3 ? parameters.ElementAt(3) : Type.Missing,
                parameters.Count() > 4 ? parameters.ElementAt(4) : Type.Missing,
                parameters.Count() > 5 ? parameters.ElementAt(5) : Type.Missing,
                parameters.Count() > 6 ? parameters.ElementAt(6) : Type.Missing,
                parameters.Count() > 7 ? parameters.ElementAt(7) : Type.Missing,
                parameters.Count() > 8 ? parameters.ElementAt(8) : Type.Missing,
                parameters.Count() > 9 ? parameters.ElementAt(9) : Type.Missing,
                parameters.Count() > 10 ? parameters.ElementAt(10) : Type.Missing,
                parameters.Count() > 11 ? parameters.ElementAt(11) : Type.Missing,
                parameters.Count() > 12 ? parameters.ElementAt(12) : Type.Missing,
                parameters.Count() > 13 ? parameters.ElementAt(13) : Type.Missing,
                parameters.Count() > 14 ? parameters.ElementAt(14) : Type.Missing,
                parameters.Count() > 15 ? parameters.ElementAt(15) : Type.Missing,
                parameters.Count() > 16 ? parameters.ElementAt(16) : Type.Missing,
                parameters.Count() > 17 ? parameters.ElementAt(17) : Type.Missing,
                parameters.Count() > 18 ? parameters.ElementAt(18) : Type.Missing,
                parameters.Count() > 19 ? parameters.ElementAt(19) : Type.Missing,
                parameters.Count() > 20 ? parameters.ElementAt(20) : Type.Missing,
                parameters.Count() > 21 ? parameters.ElementAt(21) : Type.Missing,
                parameters.Count() > 22 ? parameters.ElementAt(22) : Type.Missing,
                parameters.Count() > 23 ? parameters.ElementAt(23) : Type.Missing,
                parameters.Count() > 24 ? parameters.ElementAt(24) : Type.Missing,
                parameters.Count() > 25 ? parameters.ElementAt(25) : Type.Missing,
                parameters.Count() > 26 ? parameters.ElementAt(26) : Type.Missing,
                parameters.Count() > 27 ? parameters.ElementAt(27) : Type.Missing,
                parameters.Count() > 28 ? parameters.ElementAt(28) : Type.Missing,
                parameters.Count() > 29 ? parameters.ElementAt(29) : Type.Missing);
        }

        /// <summary>
        /// Pairs a table with the selected column positions, counted from the table's first column
        /// rather than the sheet's.
        /// </summary>
        public class TableSelectionInfo
        {
            public ListObject SelectedTable { get; private set; }

            public IReadOnlyCollection<int> SelectedColumnIndexes { get; private set; } // 0-based

            public TableSelectionInfo(ListObject selectedTable, IReadOnlyCollection<int> selectedColumnIndexes)
            {
                this.SelectedTable = selectedTable;
                this.SelectedColumnIndexes = selectedColumnIndexes;
            }
        }

        /// <summary>
        /// Intersects each table's range with the selection and records the overlap's columns as
        /// offsets from the table's left edge. For a table starting in column C (3) with D:E
        /// selected, the offsets are 1 and 2. Tables with no overlap get null from Intersect and
        /// are left out.
        /// </summary>
        public static IEnumerable<TableSelectionInfo> GetTableSelections(this Application excel)
        {
            var results = new List<TableSelectionInfo>();
            var tables = GetTables(excel);

            foreach (ListObject t in tables)
            {

                try
                {
                    var x = excel.Intersect(t.Range, excel.GetSelectedRange());
                    if (x != null)
                    {
                        List<int> selectedColumns = new List<int>();
                        foreach (Range col in x.Columns)
                        {
                            selectedColumns.Add(col.Column - t.Range.Column);
                        }
                        results.Add(new TableSelectionInfo(t, selectedColumns.AsReadonly()));
                    }
                }
                catch
                {
                    // Not on the same sheet throws
                }
            }

            return results;

        }
    }
}
