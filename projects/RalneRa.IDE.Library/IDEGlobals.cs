using System;

namespace RalneRa.IDE.Library
{
    public static class IDEGlobals
    {
        public static string AddInName => "RalneRa";

        public static Version CurrentVersion => typeof(IDEGlobals).Assembly.GetName().Version;
    }
}
