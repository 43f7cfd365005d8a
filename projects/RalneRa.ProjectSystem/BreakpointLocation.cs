using System;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public class BreakpointLocation
    {
        public BreakpointLocation(int line)
        {
            Line = line;
        }

        public int Line { get; }

        public override bool Equals(object obj) => obj is BreakpointLocation other && other.Line == Line;

        public override int GetHashCode() => Line;
    }

    public class BreakpointLocationEventArgs : EventArgs
    {
        public BreakpointLocationEventArgs(BreakpointLocation location)
        {
            Location = location;
        }

        public BreakpointLocation Location { get; }
    }
}
