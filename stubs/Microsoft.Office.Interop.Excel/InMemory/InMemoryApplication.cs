// Part of the in-memory Excel stand-in (Excel is not available here): the Application. Create one with
// `new InMemoryApplication()`; `Workbooks.Add()` makes a workbook, `Workbook.SaveAs(path)` writes its state to a file,
// `Workbooks.Open(path)` reads it back. Events are raised as the state changes, on the thread that changes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Office.Core;
using Microsoft.Office.Core.InMemory;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ExcelDna.Integration")]

namespace Microsoft.Office.Interop.Excel.InMemory
{
    public class InMemoryApplication : Application
    {
        private static int nextHwnd = 0x10010;
        private readonly InMemoryWorkbooks workbooks;
        private readonly InMemoryWindow window;

        public InMemoryApplication()
        {
            workbooks = new InMemoryWorkbooks(this);
            Hwnd = Interlocked.Increment(ref nextHwnd);
            window = new InMemoryWindow(Interlocked.Increment(ref nextHwnd));
            CommandBars = new InMemoryCommandBars("Cell", "Row", "Column", "Ply", "List Range Popup");
        }

        internal Dictionary<string, Func<object[], object>> Functions { get; } = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);

        public Application Application => this;
        public Workbooks Workbooks => workbooks;
        public Workbook ActiveWorkbook => workbooks.Active;
        public dynamic ActiveSheet => workbooks.Active?.ActiveSheet;
        public Window ActiveWindow => workbooks.Active == null ? null : window;
        public dynamic Selection => workbooks.Active?.ActiveWorksheet.Selection;
        public Names Names => workbooks.Active?.Names;
        public RTD RTD { get; } = new InMemoryRtd();

        public dynamic StatusBar { get; set; } = false;
        public bool Ready => true;
        public bool ScreenUpdating { get; set; } = true;
        public bool Interactive { get; set; } = true;
        public int Hwnd { get; }
        public CommandBars CommandBars { get; }

        public Range Intersect(Range Arg1, Range Arg2, object Arg3 = null, object Arg4 = null)
        {
            var ranges = new[] { Arg1, Arg2, Arg3 as Range, Arg4 as Range }.Where(r => r != null).Cast<InMemoryRange>().ToArray();
            var sheet = SameSheet(ranges, "Intersect");
            IEnumerable<Area> areas = ranges[0].AreaList;
            foreach (var other in ranges.Skip(1))
            {
                areas = areas.SelectMany(a => other.AreaList.Select(b => a.Intersect(b))).Where(a => a != null).Select(a => a.Value).ToArray();
            }
            return areas.Any() ? new InMemoryRange(sheet, areas) : null;
        }

        public Range Union(Range Arg1, Range Arg2, object Arg3 = null, object Arg4 = null)
        {
            var ranges = new[] { Arg1, Arg2, Arg3 as Range, Arg4 as Range }.Where(r => r != null).Cast<InMemoryRange>().ToArray();
            return new InMemoryRange(SameSheet(ranges, "Union"), ranges.SelectMany(r => r.AreaList));
        }

        public double InchesToPoints(double Inches)
        {
            return Inches * 72;
        }

        public void Calculate()
        {
        }

        public dynamic Run(object Macro = null, object Arg1 = null, object Arg2 = null, object Arg3 = null, object Arg4 = null, object Arg5 = null,
            object Arg6 = null, object Arg7 = null, object Arg8 = null, object Arg9 = null, object Arg10 = null, object Arg11 = null,
            object Arg12 = null, object Arg13 = null, object Arg14 = null, object Arg15 = null, object Arg16 = null, object Arg17 = null,
            object Arg18 = null, object Arg19 = null, object Arg20 = null, object Arg21 = null, object Arg22 = null, object Arg23 = null,
            object Arg24 = null, object Arg25 = null, object Arg26 = null, object Arg27 = null, object Arg28 = null, object Arg29 = null,
            object Arg30 = null)
        {
            var args = new[] { Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17,
                Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30 };
            var count = args.Length;
            while (count > 0 && (args[count - 1] == null || args[count - 1] is Missing))
            {
                count--;
            }
            return CallFunction(Macro as string, args.Take(count).ToArray());
        }

        internal object CallFunction(string name, object[] args)
        {
            if (name == null || !Functions.TryGetValue(name, out var function))
            {
                throw new COMException($"Cannot run the macro '{name}'. The macro may not be available in this workbook or all macros may be disabled.", unchecked((int)0x800A03EC));
            }
            return function(args);
        }

        private static InMemoryWorksheet SameSheet(InMemoryRange[] ranges, string method)
        {
            var sheet = ranges[0].Sheet;
            if (ranges.Any(r => r.Sheet != sheet))
            {
                throw new COMException($"{method} method of Application class failed", unchecked((int)0x800A03EC));
            }
            return sheet;
        }

        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
        public event AppEvents_SheetActivateEventHandler SheetActivate;
        public event AppEvents_SheetChangeEventHandler SheetChange;
        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;

        internal void OnWorkbookActivate(Workbook wb) => Events.Raise(WorkbookActivate, h => h(wb));
        internal void OnWorkbookDeactivate(Workbook wb) => Events.Raise(WorkbookDeactivate, h => h(wb));
        internal void OnWorkbookAfterSave(Workbook wb, bool success) => Events.Raise(WorkbookAfterSave, h => h(wb, success));
        internal void OnSheetActivate(object sheet) => Events.Raise(SheetActivate, h => h(sheet));
        internal void OnSheetChange(object sheet, Range target) => Events.Raise(SheetChange, h => h(sheet, target));
        internal void OnSheetSelectionChange(object sheet, Range target) => Events.Raise(SheetSelectionChange, h => h(sheet, target));

        internal bool OnWorkbookBeforeClose(Workbook wb)
        {
            bool cancel = false;
            Events.Raise(WorkbookBeforeClose, h => h(wb, ref cancel));
            return cancel;
        }

        internal bool OnWorkbookBeforeSave(Workbook wb)
        {
            bool cancel = false;
            Events.Raise(WorkbookBeforeSave, h => h(wb, false, ref cancel));
            return cancel;
        }
    }

    public class InMemoryWorkbooks : Workbooks
    {
        private readonly InMemoryApplication application;
        private readonly List<InMemoryWorkbook> workbooks = new List<InMemoryWorkbook>();
        private int created;

        internal InMemoryWorkbooks(InMemoryApplication application)
        {
            this.application = application;
        }

        internal InMemoryWorkbook Active { get; private set; }

        public Workbook Add(object Template = null)
        {
            var workbook = new InMemoryWorkbook(application, "Book" + ++created);
            workbook.AddSheet(null);
            workbooks.Add(workbook);
            Activate(workbook);
            return workbook;
        }

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null)
        {
            var fullName = System.IO.Path.GetFullPath(Filename);
            var workbook = workbooks.FirstOrDefault(w => string.Equals(w.FullName, fullName, StringComparison.OrdinalIgnoreCase));
            if (workbook == null)
            {
                workbook = InMemoryWorkbook.Load(application, fullName);
                workbooks.Add(workbook);
            }
            Activate(workbook);
            return workbook;
        }

        internal void Activate(InMemoryWorkbook workbook)
        {
            if (Active == workbook)
            {
                return;
            }
            var previous = Active;
            Active = workbook;
            if (previous != null)
            {
                previous.OnDeactivate();
                application.OnWorkbookDeactivate(previous);
            }
            if (workbook != null)
            {
                workbook.OnActivate();
                application.OnWorkbookActivate(workbook);
            }
        }

        internal void Remove(InMemoryWorkbook workbook)
        {
            workbooks.Remove(workbook);
            if (Active == workbook)
            {
                Activate(workbooks.LastOrDefault());
            }
        }

        public IEnumerator GetEnumerator()
        {
            return workbooks.ToList().GetEnumerator();
        }

        internal static COMException BadIndex()
        {
            return new COMException("Invalid index. (Exception from HRESULT: 0x8002000B (DISP_E_BADINDEX))", unchecked((int)0x8002000B));
        }
    }

    public class InMemoryRtd : RTD
    {
        public int ThrottleInterval { get; set; } = 2000;
    }

    public class InMemoryWindow : Window
    {
        public InMemoryWindow(int hwnd)
        {
            Hwnd = hwnd;
        }

        public dynamic Zoom { get; set; } = 100.0;
        public int Hwnd { get; }

        public int PointsToScreenPixelsX(int Points)
        {
            return (int)(Points * 96 / 72.0 * Zoom / 100.0);
        }

        public int PointsToScreenPixelsY(int Points)
        {
            return (int)(Points * 96 / 72.0 * Zoom / 100.0);
        }
    }
}
