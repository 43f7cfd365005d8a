// Stand-in for Excel-DNA's ExcelDna.IntelliSense assembly (in-sheet function tips; Excel is not available here):
// the server is installed once, then refreshed when functions change (nothing to show here), and uninstalled.
using System;

namespace ExcelDna.IntelliSense
{
    public static class IntelliSenseServer
    {
        public static bool IsInstalled { get; private set; }

        public static void Install()
        {
            IsInstalled = true;
        }

        public static void Refresh()
        {
            if (!IsInstalled)
            {
                throw new InvalidOperationException("IntelliSense server is not installed.");
            }
        }

        public static void Uninstall()
        {
            IsInstalled = false;
        }
    }
}
