/*
 * Extension helpers that turn address strings, workbook names, sheets and tables of an Excel
 * workbook into interop objects. An address first goes to AddressGroup.TryParseAddressGroupString:
 * when it parses, each range the group yields is either merged with Union (GetRange) or handed to
 * a callback (ProcessRange). Otherwise GetWorkbookRange resolves it as a sheet-qualified address,
 * a workbook name, or an address on the active sheet. GetUsedSelectionRange uses the current
 * selection when no address is given. Table lookups scan the ListObjects of every worksheet and
 * match names ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace RalneRa.Tools.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    public static class WorkbookExtensions
    {
        public static bool IsActive(this Excel.Workbook workbook)
        {
            // A null workbook gives false; otherwise the FullName of the workbook is compared with
            // the FullName of the application's active workbook.
            return workbook != null && workbook.FullName == workbook.Application.ActiveWorkbook.FullName;
        }

        public static Excel.Range GetUsedSelectionRange(this Excel.Workbook workbook, string address)
        {
            try
            {
                var application = workbook.Application;
                if (address == null)
                {
                    var selection = application.GetSelectedRange();
                    var sheet = application.ActiveSheet as Excel.Worksheet;
                    // A whole-row or whole-column selection spans every row or column of the
                    // sheet, so it is trimmed to the used range; for example, selecting column A
                    // when the used range is A1:C10 gives A1:A10.
                    if (selection.Rows.Count == sheet.Rows.Count || selection.Columns.Count == sheet.Columns.Count)
                    {
                        return application.Intersect(sheet.UsedRange, selection);
                    }
                    return selection;
                }
                else
                {
                    return workbook.GetRange(address);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a null sheet when the active sheet is not a Worksheet, is
                // rethrown as an ArgumentException that carries the address.
                throw new ArgumentException($"Unable to resolve range with address '{address}'", e);
            }
        }

        public static Excel.Worksheet GetSheet(this Excel.Workbook workbook, object index)
        {
            // Gives null when the item at the index is not a Worksheet.
            return workbook.Worksheets[index] as Excel.Worksheet;
        }

        public static IEnumerable<Excel.Worksheet> Sheets(this Excel.Workbook workbook)
        {
            return workbook.Worksheets.OfType<Excel.Worksheet>();
        }

        public static void ProcessRange(this Excel.Workbook workbook, string address, Action<Excel.Range> action)
        {
            // The whole lookup and the callback run inside Application.WhenReady.
            workbook.Application.WhenReady(() =>
            {
                AddressGroup addressGroup;
                if (AddressGroup.TryParseAddressGroupString(address, out addressGroup))
                {
                    addressGroup.Process(workbook, action);
                }
                else
                {
                    // An address that is not a group is resolved once, and the action is run
                    // through AsyncHelper.Send.
                    AsyncHelper.Send(() => action(GetWorkbookRange(workbook, address)));
                }
            }, null);
        }

        public static Excel.Range GetRange(this Excel.Workbook workbook, string address)
        {
            Excel.Range res = null;

            AddressGroup addressGroup;
            if (AddressGroup.TryParseAddressGroupString(address, out addressGroup))
            {
                addressGroup.Process(workbook, (range) =>
                {
                    // The first range is kept as it is, and each later one is merged with Union;
                    // if the group yields no range, the result stays null.
                    if (res == null)
                    {
                        res = range;
                    }
                    else
                    {
                        res = range.Application.Union(range, res);
                    }
                });

                return res;
            }
            else
            {
                return GetWorkbookRange(workbook, address);
            }
        }

        public static Excel.Range GetWorkbookRange(Excel.Workbook workbook, string excelAddress)
        {
            if (excelAddress.Contains('!'))
            {
                // "Sheet1!A1:B2" gives sheet "Sheet1" and range "A1:B2"; quotes at the ends are
                // trimmed, so "'My Sheet'!A1" looks up "My Sheet".
                return ((Excel.Worksheet)workbook.Sheets[excelAddress.Substring(0, excelAddress.IndexOf("!")).Trim('\'')])
                    .Range[excelAddress.Substring(excelAddress.IndexOf("!") + 1)];
            }

            // is it workbook-workbook range name?
            var name = workbook.Names.OfType<Excel.Name>().SingleOrDefault(n => string.Equals(n.Name, excelAddress, StringComparison.OrdinalIgnoreCase));
            // SingleOrDefault throws when two names match ignoring case.
            if (name == null)
            {
                // The address must be a local address on the active worksheet.
                return ((Excel.Worksheet)workbook.ActiveSheet).Range[excelAddress];
            }
            //  RefersToRange can return null if it does not refer to a range.  The name may refer to a string constant, for example.
            return name.RefersToRange;
        }

        public static Excel.ListObject GetTable(this Excel.Workbook workbook, string name)
        {
            // Gives null when no table matches, and throws when more than one does.
            return workbook.GetTables().SingleOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static Option<Excel.ListObject> GetTableOptional(this Excel.Workbook workbook, string name)
        {
            return workbook.GetTables().SingleOptional(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static IEnumerable<Excel.ListObject> GetTables(this Excel.Workbook workbook)
        {
            try
            {
                if (workbook == null)
                {
                    return Array.Empty<Excel.ListObject>();
                }

                // Sheets is read here, but each sheet's ListObjects is read only as the caller
                // enumerates the result.
                return workbook.Sheets.OfType<Excel.Worksheet>()
                    .SelectMany(sp => sp.ListObjects.OfType<Excel.ListObject>());
            }
            catch (COMException)
            {
                // can happen if workbook is already disposed
                return Array.Empty<Excel.ListObject>();
            }
        }
    }
}
