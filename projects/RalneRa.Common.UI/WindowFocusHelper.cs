using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace RalneRa.Common.UI
{
    public static class WindowFocusHelper
    {
        private delegate void WinEventDelegate(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, WinEventDelegate lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);

        [DllImport("user32.dll")]
        private static extern bool UnhookWinEvent(IntPtr hWinEventHook);

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

        private const uint EVENT_OBJECT_FOCUS = 0x8005;
        private const uint WINEVENT_OUTOFCONTEXT = 0;
        private const uint GA_ROOT = 2;

        private static WinEventDelegate winEventProc;
        private static IntPtr hook;
        private static EventHandler<FocusChangedArgs> focusChanged;

        public static event EventHandler<FocusChangedArgs> FocusChanged
        {
            add
            {
                focusChanged += value;
                if (hook == IntPtr.Zero)
                {
                    winEventProc = OnFocusEvent;
                    hook = SetWinEventHook(EVENT_OBJECT_FOCUS, EVENT_OBJECT_FOCUS, IntPtr.Zero, winEventProc, (uint)Process.GetCurrentProcess().Id, 0, WINEVENT_OUTOFCONTEXT);
                }
            }
            remove
            {
                focusChanged -= value;
            }
        }

        private static void OnFocusEvent(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            focusChanged?.Invoke(null, new FocusChangedArgs(GetAncestor(hwnd, GA_ROOT)));
        }

        public static void Unhook()
        {
            if (hook != IntPtr.Zero)
            {
                UnhookWinEvent(hook);
                hook = IntPtr.Zero;
            }
        }
    }
}
