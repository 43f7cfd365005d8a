/*
 * Detects workbook object edits from window events instead of Excel's object model. Start reads
 * the Excel window's process id on the accessor and installs an out-of-context hook for
 * name-change events in that process. Each callback compares the class and text of the previous
 * window with the current one: leaving an edit control, changing a rich-edit box's text, or
 * returning to the sheet window after a dialog queues a WorkbookObjectsListChanged event on the
 * accessor. Dispose queues removal of the hook.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Native;
using System;
using System.Diagnostics;
using System.Text;

namespace RalneRa.Data
{
    public class WorkbookWinApiEventsSource : IWorkbookDataEventsSource
    {
        private readonly RalneRa.Apps.Contract.IWorkbookAccessor workbookAccessor;

        // https://learn.microsoft.com/en-us/windows/win32/winauto/event-constants
        const uint EVENT_OBJECT_NAMECHANGE = 0x8005;
        const uint WINEVENT_OUTOFCONTEXT = 0;
        /// <summary>
        /// Kept in a field so the delegate passed to native code is not garbage-collected while the
        /// hook is installed.
        /// </summary>
        private NativeMethods.WinEventDelegate procDelegate;
        private SetWinEventHookHandle handle;

        /// <summary>
        /// Window seen on the previous callback; its class and text are read again on the next one.
        /// </summary>
        private IntPtr lastHwnd = IntPtr.Zero;

        public event EventHandler<SheetAreasChangedEventArgs> SheetAreasChanged;
        public event EventHandler WorkbookObjectsListChanged;

        /// <summary>
        /// Static, so an open dialog noticed by any instance sets the flag for all of them.
        /// </summary>
        static bool dialogOpened = false;

        /// <summary>
        /// Text of the previous window captured on the last callback, compared against the
        /// rich-edit text to detect a change.
        /// </summary>
        string originalText;

        public WorkbookWinApiEventsSource(RalneRa.Apps.Contract.IWorkbookAccessor workbookAccessor)
        {
            this.workbookAccessor = workbookAccessor;
        }

        public void Hook(int processId)
        {
            this.procDelegate = new NativeMethods.WinEventDelegate(WinEventProc);

            // no hook is installed when running in the test host outside Excel
            if (Process.GetCurrentProcess().ProcessName.Equals("testhost.net472"))
            {
                return;
            }

            // The minimum and maximum event are equal, so only name-change events are hooked, for
            // every thread (0) of the Excel process.
            handle = NativeMethods.SetWinEventHook(
              EVENT_OBJECT_NAMECHANGE, EVENT_OBJECT_NAMECHANGE,
              IntPtr.Zero, procDelegate, (uint)processId, 0, WINEVENT_OUTOFCONTEXT);
            handle.DebugName = "Excel extra events";
        }

        private void Unhook()
        {
            handle?.Dispose();
        }

        private void WinEventProc(IntPtr hWinEventHook, uint eventType,
                  IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            var oldText = GetWindowText(lastHwnd);
            var newClass = GetWindowClass(hwnd);
            var oldClass = GetWindowClass(lastHwnd);
            // Leaving an Edit control always counts as a possible edit, even when its text is
            // unchanged.
            if (oldClass == "Edit")
            {
                Fire();
            } else if (oldClass == "RICHEDIT60W" && !string.IsNullOrEmpty(oldText) && oldText != originalText)
            {
                Fire();
            }

            if (newClass == "bosa_sdm_XL9" || newClass =="NUIDialog" || newClass == "NetUIHWND") // The Ribbon Control dialog class with centering and movability or the DataTab.Connections;
            {
                dialogOpened = true;
            }
            else if (newClass == "EXCEL7" && dialogOpened)
            {
                Fire();
                dialogOpened = false;
            }

            lastHwnd = hwnd;
            originalText = oldText;
        }

        private void Fire()
        {
            // Raised on the accessor queue rather than inside the hook callback, with a null
            // sender and without running immediately.
            workbookAccessor.Enqueue(_ => { this.WorkbookObjectsListChanged?.Invoke(null, EventArgs.Empty); }, false);
        }

        private static String GetWindowClass(IntPtr hWnd)
        {
            StringBuilder ClassName = new StringBuilder();
            // At most 14 characters are read, enough for every class name compared in
            // WinEventProc.
            NativeMethods.GetClassName(hWnd, ClassName, 15);
            return ClassName.ToString();
        }

        private static string GetWindowText(IntPtr hWnd)
        {
            // A zero length gives an empty string without calling GetWindowText; the buffer holds
            // the text plus its terminating null.
            int length = NativeMethods.GetWindowTextLength(hWnd);
            if (length > 0)
            {
                StringBuilder sb = new StringBuilder(length + 1);
                NativeMethods.GetWindowText(hWnd, sb, sb.Capacity);
                return sb.ToString();
            }
            return string.Empty;
        }

        public void Dispose()
        {
            // Queued on the accessor so the hook is removed there; a hook never installed leaves
            // the handle null and nothing to dispose.
            workbookAccessor.Enqueue(_ => { this.Unhook(); }, true);
        }

        public void Start()
        {
            workbookAccessor.Run(wb =>
            {
                // The process id comes from Excel's main window handle, read inside the accessor's
                // Run.
                NativeMethods.GetWindowThreadProcessId((IntPtr)wb.Application.Hwnd, out var processId);
                this.Hook(processId);
            });
        }
    }
}
