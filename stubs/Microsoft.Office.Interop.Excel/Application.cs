// Stand-in for the Excel primary interop assembly (Excel is the host and is not available here):
// the interfaces the code names, backed by a plain in-memory Excel (see InMemory/).
// This file: the Application object, its events, the Workbooks collection and windows.
using Microsoft.Office.Core;
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        Application Application { get; }
        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        dynamic ActiveSheet { get; }
        Window ActiveWindow { get; }
        dynamic Selection { get; }
        Names Names { get; }
        dynamic StatusBar { get; set; }
        RTD RTD { get; }
        bool Ready { get; }
        bool ScreenUpdating { get; set; }
        bool Interactive { get; set; }
        int Hwnd { get; }
        CommandBars CommandBars { get; }
        Range Intersect(Range Arg1, Range Arg2, object Arg3 = null, object Arg4 = null);
        Range Union(Range Arg1, Range Arg2, object Arg3 = null, object Arg4 = null);
        double InchesToPoints(double Inches);
        void Calculate();
        dynamic Run(object Macro = null, object Arg1 = null, object Arg2 = null, object Arg3 = null, object Arg4 = null, object Arg5 = null,
            object Arg6 = null, object Arg7 = null, object Arg8 = null, object Arg9 = null, object Arg10 = null, object Arg11 = null,
            object Arg12 = null, object Arg13 = null, object Arg14 = null, object Arg15 = null, object Arg16 = null, object Arg17 = null,
            object Arg18 = null, object Arg19 = null, object Arg20 = null, object Arg21 = null, object Arg22 = null, object Arg23 = null,
            object Arg24 = null, object Arg25 = null, object Arg26 = null, object Arg27 = null, object Arg28 = null, object Arg29 = null,
            object Arg30 = null);
    }

    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookDeactivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookAfterSaveEventHandler(Workbook Wb, bool Success);
    public delegate void AppEvents_SheetActivateEventHandler(object Sh);
    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);

    public interface AppEvents_Event
    {
        event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
        event AppEvents_SheetActivateEventHandler SheetActivate;
        event AppEvents_SheetChangeEventHandler SheetChange;
        event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
    }

    public interface Application : _Application, AppEvents_Event
    {
    }

    public interface Workbooks : IEnumerable
    {
        Workbook Add(object Template = null);
        Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null);
    }

    public interface RTD
    {
        int ThrottleInterval { get; set; }
    }

    public interface Window
    {
        dynamic Zoom { get; set; }
        int Hwnd { get; }
        int PointsToScreenPixelsX(int Points);
        int PointsToScreenPixelsY(int Points);
    }

    public interface Windows : IEnumerable
    {
    }
}
