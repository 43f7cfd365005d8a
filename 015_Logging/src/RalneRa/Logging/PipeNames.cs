/*
 * Pipe names built once from the current process id; for example, id 4242 gives IDE_4242 and
 * Runtime_4242.
 */
using System.Diagnostics;

namespace RalneRa.Logging
{
    public static class PipeNames
    {
        public static readonly string IDEPipeName = $"IDE_{Process.GetCurrentProcess().Id}";
        public static readonly string RuntimePipeName = $"Runtime_{Process.GetCurrentProcess().Id}";
    }
}
