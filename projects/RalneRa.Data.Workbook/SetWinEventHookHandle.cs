using Microsoft.Win32.SafeHandles;

namespace RalneRa.Native
{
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
