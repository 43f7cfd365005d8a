using Microsoft.Win32.SafeHandles;

namespace RalneRa.Native
{
    /// <summary>
    /// Handle of a WinEvent hook; releasing it removes the hook.
    /// </summary>
    internal class SetWinEventHookHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SetWinEventHookHandle() : base(true)
        {
        }

        public string DebugName { get; set; }

        protected override bool ReleaseHandle()
        {
            return NativeMethods.UnhookWinEvent(handle);
        }
    }
}
