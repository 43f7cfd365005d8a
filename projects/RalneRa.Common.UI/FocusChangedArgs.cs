using System;

namespace RalneRa.Common.UI
{
    public class FocusChangedArgs : EventArgs
    {
        public FocusChangedArgs(IntPtr hwnd)
        {
            Hwnd = hwnd;
        }

        public IntPtr Hwnd { get; }
    }
}
