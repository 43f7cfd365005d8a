/*
 * Converts Excel COM objects into serializable TargetIdentifier pairs of kind and id string, and
 * resolves such pairs back into live objects. Wrap turns a range into its A1 address, a worksheet
 * into its name, a workbook into its full name, the application into a null id, and a shape or
 * command button into "sheet!name". Unwrap and FindTarget reverse this through the private Find
 * methods. Those methods reach Excel through the two accessors' Eval calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Tools.Excel;
using Microsoft.Vbe.Interop.Forms;

namespace RalneRa.Tools.Excel
{
    /// <summary>
    /// Holds only strings, so it can be copied by value where a live COM object cannot be passed.
    /// </summary>
    [Serializable]
    public class TargetIdentifier
    {
        public TargetIdentifier(string kind, string id)
        {
            this.Kind = kind;
            this.Id = id;
        }

        public string Kind { get; }
        public string Id { get; }
    }

    public class ExcelObjectLocator
    {
        public const string TargetKindButton = "Button";
        public const string TargetKindShape = "Shape";
        public const string TargetKindRange = "Range";
        public const string TargetKindSheet = "Worksheet";
        public const string TargetKindWorkbook = "Workbook";
        public const string TargetKindApplication = "Application";

        private readonly IExcelAccessor excelAccessor;
        private readonly IWorkbookAccessor workbookAccessor;
        /// <summary>
        /// Maps five kinds to finders for FindTarget; Shape has no entry, so only Unwrap resolves
        /// shapes.
        /// </summary>
        private Dictionary<string, Func<string, object>> finders = new Dictionary<string, Func<string, object>>();

        public ExcelObjectLocator(IExcelAccessor excelAccessor, IWorkbookAccessor workbookAccessor)
        {
            this.excelAccessor = excelAccessor;
            this.workbookAccessor = workbookAccessor;
            this.finders[TargetKindButton] = id => this.FindButton(id);
            this.finders[TargetKindRange] = id => this.FindRange(id);
            this.finders[TargetKindSheet] = id => this.FindSheet(id);
            this.finders[TargetKindWorkbook] = id => this.FindWorkbook(id);
            this.finders[TargetKindApplication] = id => this.FindApplication(id);
        }

        /// <summary>
        /// Objects that are not a TargetIdentifier pass through unchanged, so this can be applied
        /// to every value in a mixed parameter list.
        /// </summary>
        public object Unwrap(object obj)
        {
            return obj is TargetIdentifier ti
                ? ti.Kind switch
                {
                    TargetKindRange => this.FindRange(ti.Id),
                    TargetKindSheet => this.FindSheet(ti.Id),
                    TargetKindWorkbook => this.FindWorkbook(ti.Id),
                    TargetKindApplication => this.FindApplication(ti.Id),
                    TargetKindButton => this.FindButton(ti.Id),
                    TargetKindShape => this.FindShape(ti.Id),
                    _ => throw new NotSupportedException($"Target kind not supported ({ti.Kind})!"),
                }
                : obj;
        }

        private object FindShape(string id)
        {
            // The id is split at the first '!' after a sheet name that has no '^' or '!':
            // "Sheet1!Rect 2" gives sheet "Sheet1" and ctrl "Rect 2". A null or '!'-less id fails
            // to match and yields null.
            var m = Regex.Match(id ?? "", "(?'sheet'[^^!]+)!(?'ctrl'.*)$");
            return m.Success
                ? this.workbookAccessor.Eval<Microsoft.Office.Interop.Excel.Shape>(wb =>
                {
                    var theDamnSheet = wb.Worksheets.OfType<Microsoft.Office.Interop.Excel.Worksheet>().SingleOrDefault(sh => sh.Name == m.Groups["sheet"].Value);
                    if (theDamnSheet != null)
                    {
                        // Returns the first shape with a matching name, or null if the sheet or
                        // shape is missing.
                        foreach (Microsoft.Office.Interop.Excel.Shape shp in theDamnSheet.Shapes)
                        {
                            if (shp.Name == m.Groups["ctrl"].Value)
                                return shp;
                        }
                    }
                    return null;
                })
                : null;
        }

        private object FindButton(string id)
        {
            var m = Regex.Match(id ?? "", "(?'sheet'[^^!]+)!(?'ctrl'.*)$");
            // If no sheet matches, the null-conditional chain yields null, but once the sheet is
            // found, Single throws unless exactly one command button has the name.
            return m.Success
                ? this.workbookAccessor.Eval<CommandButton>((wb) =>
                (wb.Worksheets.OfType<Microsoft.Office.Interop.Excel.Worksheet>()
                .SingleOrDefault(sh => sh.Name == m.Groups["sheet"].Value)
                ?.OLEObjects() as System.Collections.IEnumerable)
                ?.Cast<Microsoft.Office.Interop.Excel.OLEObject>()
                .Where(x => x.Object is CommandButton)
                .Where(x => x.Name == m.Groups["ctrl"].Value)
                .Single()
                .Object as CommandButton)
                : null;
        }

        /// <summary>
        /// Unlike Unwrap, an unknown kind here raises ArgumentException rather than
        /// NotSupportedException.
        /// </summary>
        public object FindTarget(string kind, string id)
        { return this.finders.TryGetValue(kind, out var finder) ? finder(id) : throw new ArgumentException($"Unsupported target kind ('{kind}')!", nameof(kind)); }

        public object Wrap(object target)
        {
            return target is Microsoft.Office.Interop.Excel.Range range
            ? new TargetIdentifier(TargetKindRange, range.get_Address(Missing.Value, Missing.Value, XlReferenceStyle.xlA1))
            : target is Microsoft.Office.Interop.Excel.Worksheet worksheet
            ? new TargetIdentifier(TargetKindSheet, worksheet.Name)
            : target is Microsoft.Office.Interop.Excel.Workbook workbook
            ? new TargetIdentifier(TargetKindWorkbook, workbook.FullName)
            : target is Microsoft.Office.Interop.Excel.Application
            ? new TargetIdentifier(TargetKindApplication, null)
            : target is Microsoft.Office.Interop.Excel.Shape shp
            ? new TargetIdentifier(TargetKindShape, $"{((dynamic)shp.Parent).Name}!{shp.Name}")
            : target is CommandButton btn
            ? new TargetIdentifier(TargetKindButton, $"{((dynamic)btn).Parent.Name}!{((dynamic)btn).Name}")
            : (object)target;
        }

        private object FindRange(string id)
        {
            return this.workbookAccessor.Eval<Range>(w => w.GetRange(id));
        }

        private object FindSheet(string id)
        {
            return this.workbookAccessor.Eval<Worksheet>(w => w.GetSheet(id));
        }

        private object FindWorkbook(string id)
        {
            // A null id, as Wrap produces for the application, resolves to the workbook held by
            // workbookAccessor; otherwise the full name is looked up through excelAccessor.
            return id != null
                ? this.excelAccessor.Eval<Workbook>(a => a.GetWorkbook(id))
                : this.workbookAccessor.Eval<Workbook>(w => w);
        }

        private object FindApplication(string id)
        {
            // The id is ignored, because Wrap stores none for the application.
            return this.excelAccessor.Eval<Microsoft.Office.Interop.Excel.Application>(e => e.Application);
        }
    }
}
