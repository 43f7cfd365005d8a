namespace RalneRa.Native
{
#pragma warning disable IDE1006
    internal struct RECT
    {
        public int Left;        // x position of upper-left corner
        public int Top;         // y position of upper-left corner
        public int Right;       // x position of lower-right corner
        public int Bottom;      // y position of lower-right corner
    }
}
#pragma warning restore IDE1006
