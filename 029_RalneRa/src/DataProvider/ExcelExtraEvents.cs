using RalneRa.Native;
using System;
using System.Diagnostics;
using System.Text;

namespace RalneRa.Data {
    class ExcelExtraEvents : IDisposable {

        // These constants represent various event types that can be detected
        // https://docs.microsoft.com/en-us/windows/win32/winauto/object-identifiers?redirectedfrom=MSDN
        // https://docs.microsoft.com/en-us/windows/win32/winauto/event-constants
        private const uint EVENT_OBJECT_NAMECHANGE = 0x8005;
        private const uint WINEVENT_OUTOFCONTEXT = 0x0000; // Events are ASYNC

        private IntPtr lastHwnd = IntPtr.Zero;

        public event EventHandler PossibleTableChange;
        public event EventHandler NamedRangeTextBoxLostFocusClosed;

        private NativeMethods.WinEventDelegate procDelegate;
        private SetWinEventHookHandle handle;

        private string originalText;
        private static bool dialogOpened = false;

        public virtual void Hook(int processId) {
            this.procDelegate = new RalneRa.Native.NativeMethods.WinEventDelegate(WinEventProc);

            // tests fail without a message pump to get the call backs
            // we don't need this for tests, so bail out
            if (Process.GetCurrentProcess().ProcessName.Equals("testhost.net472"))
                return;

            this.handle = RalneRa.Native.NativeMethods.SetWinEventHook(
                EVENT_OBJECT_NAMECHANGE, EVENT_OBJECT_NAMECHANGE, IntPtr.Zero, this.procDelegate,
                (uint)processId, 0, WINEVENT_OUTOFCONTEXT);

            handle.DebugName = "Excel extra events";
        }

        public void Unhook() {
            this.handle?.Dispose();
        }

        private void WinEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime) {
            var lastText = GetWindowText(lastHwnd);
            var currentClass = GetWindowClass(hwnd);
            var lastClass = GetWindowClass(lastHwnd);


            if (lastClass == "Edit") {
                // this could be an Excel table being renmaed using the QS name box
                // https://www.itpro.com/devops/excel/363697/excel-naming-cells-and-ranges
                FirePossibleVariableAdded();
            } else if (lastClass == "RICHEDIT60W" && !string.IsNullOrEmpty(lastText) && lastText != originalText) {
                // the rename ribbon input box has changed
                // this may or may not be a table rename, naming a range, etc
                FirePossibleTableChange();
            }

            if (currentClass == "bosa_sdm_XL9" || currentClass == "NUIDialog"
                    || currentClass == "NetUIHWND") {
                // a modal ribbon Excel window is open
                dialogOpened = true;
            } else if (currentClass == "EXCEL7" && dialogOpened) {
                // actually closed
                // this happens after we receive an event with lastHwnd pointing at the "ribbon" box
                // so all handlers (including the ribbon box change) will have been called at this time
                // we thus know the previous ribbon box string
                FirePossibleTableChange();
                dialogOpened = false;
            }

            lastHwnd = hwnd;
            originalText = lastText;
        }

        private void FirePossibleVariableAdded() {
            NamedRangeTextBoxLostFocusClosed?.Invoke(null, EventArgs.Empty);
        }

        private void FirePossibleTableChange() {
            PossibleTableChange?.Invoke(null, EventArgs.Empty);
        }
        static string GetWindowClass(IntPtr hWnd) {
            var sb = new StringBuilder();
            // max class name length 15 (https://social.msdn.microsoft.com/Forums/azure/en-US/9d087a20-08fe-4f6a-bb82-6d1be8c9be69/maximum-length-of-winform-class-names-in-pinvokes?forum=csharpgeneral)
            NativeMethods.GetClassName(hWnd, sb, 15);
            return sb.ToString();
        }
        static string GetWindowText(IntPtr hWnd) {
            int size = RalneRa.Native.NativeMethods.GetWindowTextLength(hWnd);
            if (size > 0) {
                var stringBuilder = new StringBuilder(size + 1);
                RalneRa.Native.NativeMethods.GetWindowText(hWnd, stringBuilder, stringBuilder.Capacity);
                return stringBuilder.ToString();
            }
            return string.Empty;
        }

        public void Dispose() {
            this.Unhook();
        }
    }
}
