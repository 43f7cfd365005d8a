using System;
using System.Diagnostics;

namespace RalneRa.Tools
{
    public class ModuleTraceListener : TraceListener
    {
        private readonly Action<string> write;

        public ModuleTraceListener(Action<string> write)
        {
            this.write = write;
        }

        public override void Write(string message) => write(message);

        public override void WriteLine(string message) => write(message);
    }
}
