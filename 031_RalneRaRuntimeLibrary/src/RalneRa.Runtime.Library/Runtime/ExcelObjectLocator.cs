/*
 * Converts Excel COM objects into serializable kind/id pairs (TargetIdentifier) and resolves such
 * pairs back into live objects. Wrap tests the object's runtime type and builds the id: an A1
 * address for a range, the sheet name, the workbook's full name, null for the application, and
 * "sheet!name" for shapes and command buttons. Unwrap uses a switch and FindTarget uses the
 * finders table to send an id to the matching Find method. Each lookup runs inside Eval on the
 * workbook accessor or the Excel accessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Tools.Excel;
using ExcelApplication = Microsoft.Office.Interop.Excel.Application;
using ExcelWorkbook = Microsoft.Office.Interop.Excel.Workbook;
using ExcelWorksheet = Microsoft.Office.Interop.Excel.Worksheet;
using ExcelRange = Microsoft.Office.Interop.Excel.Range;
using ExcelShape = Microsoft.Office.Interop.Excel.Shape;
using ExcelCommandButton = Microsoft.Vbe.Interop.Forms.CommandButton;
using System.Text.RegularExpressions;

namespace RalneRa.Runtime.Library
{
    /// <summary>
    /// A helper that turns Excel objects into serializable identifiers (kind and id)
    /// and finds the current Excel objects for such identifiers, so that they can be passed between AppDomains.
    /// </summary>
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
        /// Kind-to-lookup table filled by the constructor and read only by FindTarget; a kind with
        /// no entry makes FindTarget throw ArgumentException.
        /// </summary>
        private Dictionary<string, Func<string, object>> finders = new Dictionary<string, Func<string, object>>();

        public ExcelObjectLocator(IExcelAccessor excelAccessor, IWorkbookAccessor workbookAccessor)
        {
            this.excelAccessor = excelAccessor;
            this.workbookAccessor = workbookAccessor;
            finders[TargetKindButton] = id => FindButton(id);
            finders[TargetKindRange] = id => FindRange(id);
            finders[TargetKindSheet] = id => FindSheet(id);
            finders[TargetKindWorkbook] = id => FindWorkbook(id);
            finders[TargetKindApplication] = id => FindApplication(id);
        }

        /// <summary>
        /// Only TargetIdentifier instances are resolved; any other value, including null, is
        /// returned unchanged, so the method can be applied to every value. An unknown kind throws
        /// NotSupportedException.
        /// </summary>
        public object Unwrap(object obj)
        {
            // "de-wrap" an instance of TargetIdentifier back to a native Excel COM object
            if (obj is TargetIdentifier target)
            {
                switch (target.Kind)
                {
                    case TargetKindRange:
                        return FindRange(target.Id);
                    case TargetKindSheet:
                        return FindSheet(target.Id);
                    case TargetKindWorkbook:
                        return FindWorkbook(target.Id);
                    case TargetKindApplication:
                        return FindApplication(target.Id);
                    case TargetKindButton:
                        return FindButton(target.Id);
                    case TargetKindShape:
                        return FindShape(target.Id);
                    default:
                        throw new NotSupportedException($"Target kind not supported ({target.Kind})!");
                }
            }
            return obj;
        }

        private object FindShape(string id)
        {
            // The sheet group takes the characters before the first '!' (none may be '^' or '!'),
            // and ctrl takes the rest: "Sheet1!Oval 2" gives sheet "Sheet1" and ctrl "Oval 2". A
            // null id becomes "", which fails the match, so the method returns null.
            var m = Regex.Match(id ?? "", @"(?'sheet'[^^!]+)!(?'ctrl'.*)$");
            if (m.Success)
            {
                // A sheet name that is not found gives null through the ?. operator; otherwise the
                // first shape with the matching name is returned.
                return workbookAccessor.Eval(w => w.Worksheets.OfType<ExcelWorksheet>()
                    .SingleOrDefault(sh => sh.Name == m.Groups["sheet"].Value)?.Shapes.OfType<ExcelShape>()
                    .FirstOrDefault(ctrl => ctrl.Name == m.Groups["ctrl"].Value));
            }
            return null;
        }

        private object FindButton(string id)
        {
            var m = Regex.Match(id ?? "", @"(?'sheet'[^^!]+)!(?'ctrl'.*)$");
            if (m.Success)
            {
                // The control is looked up among the sheet's OLE objects, and its inner Object is
                // returned only if it is a Forms CommandButton; any other control, or a missing
                // one, gives null.
                return workbookAccessor.Eval(_ => (_.Worksheets.OfType<ExcelWorksheet>()
                    .SingleOrDefault(sh => sh.Name == m.Groups["sheet"].Value)?.OLEObjects() as OLEObjects)?.OfType<OLEObject>()
                    .FirstOrDefault(ctrl => ctrl.Name == m.Groups["ctrl"].Value)?.Object as ExcelCommandButton);
            }

            return null;
        }

        /// <summary>
        /// A null kind makes TryGetValue throw ArgumentNullException before the lookup happens.
        /// </summary>
        public object FindTarget(string kind, string id)
        {
            if (finders.TryGetValue(kind, out var f))
                return f(id);

            throw new ArgumentException($"Unsupported target kind ('{kind}')!", nameof(kind));
        }

        /// <summary>
        /// The range id comes from get_Address with default arguments, so it is an absolute address
        /// such as "$A$1:$B$2" with no sheet name. The shape and button ids are read through
        /// dynamic calls to Parent.Name and Name, which yield the "sheet!name" form that FindShape
        /// and FindButton parse.
        /// </summary>
        public object Wrap(object target)
        {
            // "wrap" a native Excel COM object in a serializable TargetIdentifier
            return target is ExcelRange rng ? new TargetIdentifier(TargetKindRange, rng.get_Address(ReferenceStyle: XlReferenceStyle.xlA1)) :
                target is ExcelWorksheet sh ? new TargetIdentifier(TargetKindSheet, sh.Name) :
                target is ExcelWorkbook wb ? new TargetIdentifier(TargetKindWorkbook, wb.FullName) :
                target is ExcelApplication ? new TargetIdentifier(TargetKindApplication, null) :
                target is ExcelShape shape ? new TargetIdentifier(TargetKindShape, $"{((dynamic)shape.Parent).Name}!{shape.Name}") :
                target is ExcelCommandButton btn ? new TargetIdentifier(TargetKindButton, $"{((dynamic)btn).Parent.Name}!{((dynamic)btn).Name}") :
                target;
        }

        private object FindRange(string id)
        {
            return workbookAccessor.Eval(w => w.GetRange(id));
        }

        private object FindSheet(string id)
        {
            return workbookAccessor.Eval(w => w.GetSheet(id));
        }

        private object FindWorkbook(string id)
        {
            // A null id returns the accessor's own workbook. Any other id, which is the full name
            // when it comes from Wrap, is passed to GetWorkbook.
            return id == null ? workbookAccessor.Eval(w => w) : excelAccessor.Eval(e => e.GetWorkbook(id));
        }

        private object FindApplication(string id)
        {
            // The id is ignored, which matches Wrap storing null as the application's id.
            return excelAccessor.Eval(e => e.Application);
        }
    }
}
