using System.Runtime.InteropServices;

namespace RalneRa.Native
{
    [StructLayout(LayoutKind.Sequential)]
    struct RECT
    {
        public int Left;        // x position of upper-left corner
        public int Top;         // y position of upper-left corner
        public int Right;       // x position of lower-right corner
        public int Bottom;      // y position of lower-right corner
    }
}
