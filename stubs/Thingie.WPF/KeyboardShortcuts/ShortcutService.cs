// Stand-in for the Thingie.WPF library (not served here): runs the registered shortcuts from a keyboard hook on the
// thread that calls Start (the UI thread), swallowing the keystrokes it handles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Thingie.WPF.KeyboardShortcuts
{
    public class ShortcutService
    {
        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        private const int WH_KEYBOARD = 2;
        private HookProc hookProc;
        private IntPtr hook;

        public List<ShortcutHandle> Shortcuts { get; } = new List<ShortcutHandle>();

        public void AddShortcut(ShortcutHandle shortcut) => Shortcuts.Add(shortcut);

        public void RemoveShortcut(ShortcutHandle shortcut) => Shortcuts.Remove(shortcut);

        public void Start()
        {
            hookProc = OnKey;
            hook = SetWindowsHookEx(WH_KEYBOARD, hookProc, IntPtr.Zero, GetCurrentThreadId());
            OnStarted();
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void BeforeExecuteShortcut(ShortcutHandle shortcutHandle)
        {
        }

        private IntPtr OnKey(int nCode, IntPtr wParam, IntPtr lParam)
        {
            var keyDown = ((long)lParam & 0x80000000) == 0;
            if (nCode >= 0 && keyDown)
            {
                var key = KeyInterop.KeyFromVirtualKey((int)wParam);
                var modifiers = (IsDown(0x11) ? ModifierKeys.Control : 0) | (IsDown(0x10) ? ModifierKeys.Shift : 0)
                    | (IsDown(0x12) ? ModifierKeys.Alt : 0) | (IsDown(0x5B) || IsDown(0x5C) ? ModifierKeys.Windows : 0);
                var shortcut = Shortcuts.ToList().FirstOrDefault(s => s.Key == key && s.ModifierKeys == modifiers && s.IsInScope() && s.CanExecute());
                if (shortcut != null)
                {
                    BeforeExecuteShortcut(shortcut);
                    shortcut.Execute();
                    return (IntPtr)1;
                }
            }
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }

        private static bool IsDown(int virtualKey) => (GetKeyState(virtualKey) & 0x8000) != 0;
    }
}
