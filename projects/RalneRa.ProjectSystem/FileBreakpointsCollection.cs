using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Debugger;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.ProjectServices
{
    /// <summary>
    /// A project's breakpoints, by item path and 1-based line as the editor's margin and the debugger count them. The debugger
    /// engine sets them when it attaches and follows their changes; it moves one that lands on an empty line.
    /// </summary>
    public class BreakpointsStore : IBreakpointStore
    {
        private readonly List<Breakpoint> breakpoints = new List<Breakpoint>();

        public IEnumerable<Breakpoint> Breakpoints
        {
            get { lock (breakpoints) return breakpoints.ToList(); }
        }

        public event EventHandler<BreakpointEventArgs> BreakpointAdded;
        public event EventHandler<BreakpointEventArgs> BreakpointRemoved;

        public void Add(string path, int line)
        {
            var breakpoint = new Breakpoint(path, line);
            lock (breakpoints)
            {
                if (breakpoints.Contains(breakpoint))
                    return;
                breakpoints.Add(breakpoint);
            }
            BreakpointAdded?.Invoke(this, new BreakpointEventArgs(breakpoint));
        }

        public void Remove(Breakpoint b)
        {
            lock (breakpoints)
            {
                if (!breakpoints.Remove(b))
                    return;
            }
            BreakpointRemoved?.Invoke(this, new BreakpointEventArgs(b));
        }

        public void ClearAllBreakpoints() => Breakpoints.ForEach(Remove);
    }

    /// <summary>
    /// The breakpoints of one code file, kept in its project's store.
    /// </summary>
    public class FileBreakpointsCollection : IFileBreakpointsCollection
    {
        private readonly IBreakpointStore store;
        private readonly CodeFile file;

        public FileBreakpointsCollection(IBreakpointStore store, CodeFile file)
        {
            this.store = store;
            this.file = file;
            store.BreakpointAdded += (s, e) => Raise(BreakpointAdded, e.Breakpoint);
            store.BreakpointRemoved += (s, e) => Raise(BreakpointRemoved, e.Breakpoint);
        }

        public event EventHandler<BreakpointLocationEventArgs> BreakpointAdded;
        public event EventHandler<BreakpointLocationEventArgs> BreakpointRemoved;

        public IEnumerable<BreakpointLocation> Breakpoints => store.Breakpoints.Where(b => b.Path == file.Path).Select(b => new BreakpointLocation(b.Line));

        public void ToggleBreakpointAt(int line) => store.ToggleBreakpointAt(file.Path, line);

        private void Raise(EventHandler<BreakpointLocationEventArgs> handler, Breakpoint breakpoint)
        {
            if (breakpoint.Path == file.Path)
                handler?.Invoke(this, new BreakpointLocationEventArgs(new BreakpointLocation(breakpoint.Line)));
        }
    }
}
