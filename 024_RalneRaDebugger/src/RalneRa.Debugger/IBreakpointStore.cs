using System;
using System.Collections.Generic;
using RalneRa.Tools;

namespace RalneRa.Debugger
{
    public interface IBreakpointStore
    {
        IEnumerable<Breakpoint> Breakpoints { get; }
        event EventHandler<BreakpointEventArgs> BreakpointAdded;
        event EventHandler<BreakpointEventArgs> BreakpointRemoved;
        void Add(string path, int line);
        void Remove(Breakpoint b);
        void ClearAllBreakpoints();
    }

    public class BreakpointEventArgs : EventArgs
    {
        public BreakpointEventArgs(Breakpoint breakpoint)
        {
            Breakpoint = breakpoint;
        }

        public Breakpoint Breakpoint { get; }
    }

    public static class IBreakpointStoreExtensions
    {
        public static void ToggleBreakpointAt(this IBreakpointStore store, string path, int line)
        {
            store.Breakpoints.SingleOptional(b => b.Path == path && b.Line == line).Do(b => store.Remove(b), () => store.Add(path, line));
        }
    }
}
